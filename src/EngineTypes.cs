using System;

namespace UnityEngine
{
	public struct Vector3
	{
		public Single x;
		public Single y;
		public Single z;
	}

	public struct Vector4
	{
		public Single x;
		public Single y;
		public Single z;
		public Single w;
	}

	public struct Rect
	{
		public Single x;
		public Single y;
		public Single width;
		public Single height;
	}

	public struct Color32
	{
		public Byte r;
		public Byte g;
		public Byte b;
		public Byte a;
	}

	/// <summary>
	/// An image that the engine owns; it has no managed members.
	/// </summary>
	public class Texture
	{
	}
}
