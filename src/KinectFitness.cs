/*
 * Wraps fitness tracking. Start and Stop take a tracking ID, and GetFitnessLevels reports average
 * MET, duration in milliseconds and joules for one tracked body. Two summary wrappers report
 * totals per user index and turn the runtime's UInt64 timestamp into a DateTime. Body-profile get
 * and set calls and two UI calls complete the set.
 */
using System;

namespace UnityEngine
{
	public sealed class KinectFitness
	{
		internal KinectFitness()
		{
		}

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[WrapperlessIcall]
		extern public static Boolean Start(UInt32 trackingID, UInt32 userIndex);

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[WrapperlessIcall]
		extern public static Boolean Stop(UInt32 trackingID);

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[WrapperlessIcall]
		extern public static Boolean GetFitnessLevels(UInt32 trackingID, out Single averageMET, out UInt32 durationMS, out UInt32 joules);

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[WrapperlessIcall]
		extern static private Boolean GetOverallSummary_INTERNAL(UInt32 userIndex, out UInt64 time, out Single averageMET, out UInt32 durationSec, out UInt32 joules);

		/// <summary>
		/// Calls the runtime first, then converts ts whatever the returned flag is. A value of 0
		/// becomes DateTime.MinValue. Any other value goes through DateTime.FromFileTime, which
		/// reads it as Windows file time in 100-nanosecond ticks and returns local time. For
		/// example, ts = 864,000,000,000 is one day past the file-time epoch.
		/// </summary>
		public static Boolean GetOverallSummary(UInt32 userIndex, out DateTime time, out Single averageMET, out UInt32 durationSec, out UInt32 joules)
		{
			UInt64 ts;
			Boolean ret = GetOverallSummary_INTERNAL(userIndex, out ts, out averageMET, out durationSec, out joules);

			// The cast to Int64 turns values above Int64.MaxValue negative, and FromFileTime
			// throws ArgumentOutOfRangeException for negative input.
			time = (ts == 0L) ? DateTime.MinValue : DateTime.FromFileTime((Int64)ts);

			return ret;
		}

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[WrapperlessIcall]
		extern static private Boolean GetCurrentTitleSummary_INTERNAL(UInt32 userIndex, out UInt64 time, out Single averageMET, out UInt32 durationSec, out UInt32 joules);

		public static Boolean GetCurrentTitleSummary(UInt32 userIndex, out DateTime time, out Single averageMET, out UInt32 durationSec, out UInt32 joules)
		{
			UInt64 ts;
			Boolean ret = GetCurrentTitleSummary_INTERNAL(userIndex, out ts, out averageMET, out durationSec, out joules);

			// Same conversion as GetOverallSummary, applied to the current title's totals, so the
			// two should change together.
			time = (ts == 0L) ? DateTime.MinValue : DateTime.FromFileTime((Int64)ts);

			return ret;
		}

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[WrapperlessIcall]
		extern public static Boolean GetBodyProfileRecord(UInt32 userIndex, out Single height, out Single weight, out UInt16 yearOfBirth, out KinectGender gender);

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[WrapperlessIcall]
		extern public static Boolean SetBodyProfileRecord(UInt32 userIndex, Single height, Single weight, UInt16 yearOfBirth, KinectGender gender);

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[WrapperlessIcall]
		extern public static void ShowBodyProfileUI(UInt32 userIndex);

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[WrapperlessIcall]
		extern public static void ShowPrivacySettingsUI(UInt32 userIndex);
	}

	public enum KinectGender
	{
		Unknown,
		Male,
		Female
	}
}
