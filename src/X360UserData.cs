/*
 * Lays out a 16-byte tagged value: Type sits at offset 0, and a shared payload starts at offset 8,
 * where the numeric fields overlap each other and DataSize. String and binary values keep a native
 * pointer at offset 12, which GetString and GetBinary read through Marshal.
 */
namespace UnityEngine
{
	using System;
	using System.Runtime.InteropServices;

	[StructLayout(LayoutKind.Explicit, Size=16)]
	public struct X360UserData
	{
		[FieldOffset(0)]
		public X360UserDataType Type;
		[FieldOffset(8)]
		private int DataSize;
		[FieldOffset(8)]
		public int ValueInt32;
		[FieldOffset(8)]
		public long ValueInt64;
		[FieldOffset(8)]
		public double ValueDouble;
		[FieldOffset(8)]
		public float ValueFloat;
		/// <summary>
		/// Address overlaps the upper four bytes of ValueInt64 and ValueDouble, so only the field
		/// that matches Type gives a meaningful value.
		/// </summary>
		[FieldOffset(12)]
		private IntPtr Address;

		public string GetString()
		{
			return Marshal.PtrToStringAuto(Address);
		}

		public byte[] GetBinary()
		{
			// Copies DataSize bytes from the native address into a new managed array; a DataSize
			// of 0 gives an empty array.
			byte[] destination = new byte[DataSize];
			Marshal.Copy(Address, destination, 0, DataSize);
			return destination;
		}
	}

	public enum X360UserDataType
	{
		Int32,
		Int64,
		Double,
		Float,
		String,
		Binary
	}
}
