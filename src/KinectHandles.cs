/*
 * Static internal calls drive hand tracking. Start begins it, SetSkeletonIndex selects a skeleton,
 * and GetArmsPtr returns a raw pointer. Three Global calls read the default tuning values, read
 * the current ones, or write the Smoothing and Sensitivity pair.
 */
using System;

namespace UnityEngine
{
	public sealed class KinectHandles
	{
		internal KinectHandles()
		{
		}

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[WrapperlessIcall]
		extern public static Boolean Start();

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[WrapperlessIcall]
		extern public static void SetSkeletonIndex(UInt32 index);

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[WrapperlessIcall]
		extern static private void INTERNAL_CALL_GetArmsPtr(out IntPtr value);

		/// <summary>
		/// Turns the runtime's out parameter into a return value. The pointer is returned as is,
		/// with no zero check and no wrapper.
		/// </summary>
		static public IntPtr GetArmsPtr()
		{
			IntPtr value;
			INTERNAL_CALL_GetArmsPtr(out value);
			return value;
		}

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[WrapperlessIcall]
		extern public static Boolean GlobalGetDefaultTuningParam(out KinectHandlesTuningParamsGlobal globalParams);

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[WrapperlessIcall]
		extern public static Boolean GlobalGetTuningParams(out KinectHandlesTuningParamsGlobal globalParams);

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[WrapperlessIcall]
		extern public static Boolean GlobalSetTuningParams(KinectHandlesTuningParamsGlobal globalParams);
	}

	/// <summary>
	/// Passed by value to GlobalSetTuningParams and filled as an out parameter by both getters, so
	/// field order and types form its layout.
	/// </summary>
	public struct KinectHandlesTuningParamsGlobal
	{
		public Single Smoothing;
		public Single Sensitivity;
	}
}
