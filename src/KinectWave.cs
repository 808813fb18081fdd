/*
 * Reads wave-gesture state. SetEnabled toggles detection, GetState fills two KinectWavePlayerState
 * structs as out parameters, and GetGestureOwnerProgress returns a tracking ID with its progress.
 */
using System;

namespace UnityEngine
{
	/// <summary>
	/// Filled as an out parameter by GetState, so the declared order and types of its fields set
	/// the layout that call writes into.
	/// </summary>
	public struct KinectWavePlayerState
	{
		public Single LeftHandProgress;

		/// <summary>
		/// Kept as a 4-byte Int32 and exposed as a Boolean by the getter below. Any non-zero value,
		/// such as 1 or -1, reads as true.
		/// </summary>
		private Int32 _LeftHandLastMotionToLeft;

		public Boolean LeftHandLastMotionToLeft
		{
			get
			{
				return _LeftHandLastMotionToLeft != 0;
			}
		}

		public Single RightHandProgress;

		private Int32 _RightHandLastMotionToLeft;

		public Boolean RightHandLastMotionToLeft
		{
			get
			{
				return _RightHandLastMotionToLeft != 0;
			}
		}

		public UInt32 TrackingId;
	}

	public sealed class KinectWave
	{
		internal KinectWave()
		{
		}

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[WrapperlessIcall]
		extern public static Boolean SetEnabled(Boolean enabled);

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[WrapperlessIcall]
		extern public static Boolean GetState(out KinectWavePlayerState tracked1, out KinectWavePlayerState tracked2);

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[WrapperlessIcall]
		extern public static Boolean GetGestureOwnerProgress(out UInt32 trackingId, out Single progress);
	}
}
