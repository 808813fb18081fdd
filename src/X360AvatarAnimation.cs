/*
 * Wraps a native avatar animation handle. LoadStock loads one of three stock animations, and
 * LoadBuffer loads one from a caller-supplied buffer. Both return a wrapper only for a non-zero
 * handle, and null otherwise. The wrapper exposes the handle through Raw, reports load status and
 * duration through internal calls, and calls Dispose from its finalizer.
 */
using System;

namespace UnityEngine
{
	public sealed class X360AvatarAnimation
	{
		internal X360AvatarAnimation(IntPtr anim)
		{
			m_anim = anim;
		}

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[WrapperlessIcall]
		[ThreadAndSerializationSafe]
		extern public void Dispose();

		~X360AvatarAnimation()
		{
			Dispose();
		}

		/// <summary>
		/// The finalizer calls Dispose, so a caller using this raw pointer must keep the wrapper
		/// reachable for as long as the pointer is in use.
		/// </summary>
		public IntPtr Raw
		{
			get
			{
				return m_anim;
			}
		}

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[WrapperlessIcall]
		extern static private void INTERNAL_CALL_LoadStock_INTERNAL(X360AvatarStockAnim animId, out IntPtr value);

		static private IntPtr LoadStock_INTERNAL(X360AvatarStockAnim animId)
		{
			IntPtr value;
			INTERNAL_CALL_LoadStock_INTERNAL(animId, out value);
			return value;
		}

		public static X360AvatarAnimation LoadStock(X360AvatarStockAnim animId)
		{
			IntPtr anim = LoadStock_INTERNAL(animId);
			// A non-null wrapper only means a handle came back. GetStatus separately reports
			// Loading, Loaded or Failed.
			if (anim != IntPtr.Zero)
				return new X360AvatarAnimation(anim);

			return null;
		}

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[WrapperlessIcall]
		extern static private void INTERNAL_CALL_LoadBuffer_INTERNAL(IntPtr buffer, UInt32 size, out IntPtr value);

		static private IntPtr LoadBuffer_INTERNAL(IntPtr buffer, UInt32 size)
		{
			IntPtr value;
			INTERNAL_CALL_LoadBuffer_INTERNAL(buffer, size, out value);
			return value;
		}

		public static X360AvatarAnimation LoadBuffer(IntPtr buffer, UInt32 size)
		{
			// buffer and size are forwarded to the runtime without any check.
			IntPtr anim = LoadBuffer_INTERNAL(buffer, size);
			if (anim != IntPtr.Zero)
				return new X360AvatarAnimation(anim);

			return null;
		}

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[WrapperlessIcall]
		extern public X360AvatarLoadStatus GetStatus();

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[WrapperlessIcall]
		extern public Single Duration();

		internal IntPtr m_anim;
	}

	public enum X360AvatarStockAnim
	{
		Idle,
		Wave,
		Clap
	}

	public enum X360AvatarLoadStatus
	{
		Loading,
		Loaded,
		Failed
	}
}
