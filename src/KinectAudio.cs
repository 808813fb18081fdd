/*
 * Binds microphone capture to static calls implemented inside the runtime. Start takes a single-
 * or multi-channel KinectAudioType and returns a success flag, and Stop ends capture. Sample
 * buffers are handed as Single arrays to TriggerOnMicData, which raises OnMicData.
 */
using System;

namespace UnityEngine
{
	public sealed class KinectAudio
	{
		internal KinectAudio()
		{
		}

		public delegate void MicDataDelegate(Single[] data);

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[WrapperlessIcall]
		extern public static Boolean Start(KinectAudioType audioType);

		public static MicDataDelegate OnMicData;

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[WrapperlessIcall]
		extern public static void Stop();

		static void TriggerOnMicData(Single[] data)
		{
			// The delegate is copied to a local before the null check, so a handler removed
			// between the check and the call is never invoked as null.
			MicDataDelegate handler = OnMicData;
			if (handler != null)
				handler(data);
		}
	}

	public enum KinectAudioType
	{
		SingleChannel,
		MultiChannel
	}
}
