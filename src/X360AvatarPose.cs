/*
 * Owns one native pose, created in the constructor and exposed through Raw.
 */
using System;

namespace UnityEngine
{
	public sealed class X360AvatarPose
	{
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[WrapperlessIcall]
		[ThreadAndSerializationSafe]
		extern static private void Dispose_INTERNAL(IntPtr pose);

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[WrapperlessIcall]
		extern static private void INTERNAL_CALL_CreatePose_INTERNAL(out IntPtr value);

		static private IntPtr CreatePose_INTERNAL()
		{
			IntPtr value;
			INTERNAL_CALL_CreatePose_INTERNAL(out value);
			return value;
		}

		public X360AvatarPose()
		{
			m_pose = CreatePose_INTERNAL();
		}

		~X360AvatarPose()
		{
			Dispose();
		}

		/// <summary>
		/// Zeroes m_pose after freeing it, so Raw then returns IntPtr.Zero. A later finalizer run
		/// passes IntPtr.Zero to Dispose_INTERNAL instead of the freed handle.
		/// </summary>
		public void Dispose()
		{
			Dispose_INTERNAL(m_pose);
			m_pose = IntPtr.Zero;
		}

		public IntPtr Raw
		{
			get
			{
				return m_pose;
			}
		}

		internal IntPtr m_pose;
	}
}
