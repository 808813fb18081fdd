/*
 * Wraps a native image stream handle. Create asks the runtime for a stream of the given
 * KinectImageStreamType and returns a wrapper only for a non-zero handle, or null otherwise. The
 * wrapper keeps the handle in m_stream and exposes the stream's texture and resolution through
 * internal calls. Its finalizer calls Dispose.
 */
using System;

namespace UnityEngine
{
	public sealed class KinectImageStream
	{
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[WrapperlessIcall]
		[ThreadAndSerializationSafe]
		extern public void Dispose();

		internal KinectImageStream(IntPtr stream)
		{
			m_stream = stream;
		}

		~KinectImageStream()
		{
			Dispose();
		}

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[WrapperlessIcall]
		extern private Texture GetTexture_INTERNAL();

		/// <summary>
		/// Public wrapper over the internal call that adds no checks of its own.
		/// </summary>
		public Texture GetTexture()
		{
			return GetTexture_INTERNAL();
		}

		extern public KinectImageStreamResolution Resolution
		{
			[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
			[WrapperlessIcall]
			get;
		}

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[WrapperlessIcall]
		extern static private void INTERNAL_CALL_Create_INTERNAL(KinectImageStreamType type, out IntPtr value);

		static private IntPtr Create_INTERNAL(KinectImageStreamType type)
		{
			IntPtr value;
			INTERNAL_CALL_Create_INTERNAL(type, out value);
			return value;
		}

		public static KinectImageStream Create(KinectImageStreamType type)
		{
			IntPtr stream = Create_INTERNAL(type);
			// IntPtr.Zero means no stream was created, so callers of Create must test the result
			// for null.
			if (stream != IntPtr.Zero)
				return new KinectImageStream(stream);

			return null;
		}

		internal IntPtr m_stream;
	}

	public enum KinectImageStreamType
	{
		Color,
		Depth,
		ColorInDepthSpace,
		DepthInColorSpace
	}

	public enum KinectImageStreamResolution
	{
		Res320x240,
		Res640x480
	}
}
