/*
 * Connects the sensor runtime to managed code through static internal calls. These start the
 * sensor with a KinectSyncMode, report sensor status and initialization, show the troubleshooter
 * UI, report the milliseconds since the last skeleton update, and delay the pause gesture. Three
 * public delegate fields, OnPauseGesture, OnNewFrameEvent and OnNuiBindingChanged, are each raised
 * by a matching private Trigger method.
 */
using System;

namespace UnityEngine
{
	public sealed class KinectCore
	{

		public delegate void NewFrameEvent();
		public delegate void GestureEvent(UInt32 trackingId);
		public delegate void UserEvent(UInt32 userIndex);

		internal KinectCore()
		{
		}

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[WrapperlessIcall]
		extern public static UInt32 GetSensorStatus();

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[WrapperlessIcall]
		extern public static void Start(KinectSyncMode syncMode);

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[WrapperlessIcall]
		extern public static bool IsInitialized();

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[WrapperlessIcall]
		extern public static bool ShowTroubleshooterUI();

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[WrapperlessIcall]
		extern public static UInt32 GetMillisecondsPassedSinceLastSkeletonUpdate();

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[WrapperlessIcall]
		extern public static void DelayPauseGesture(UInt32 milliseconds);

		public static GestureEvent OnPauseGesture;
		static void TriggerOnPauseGesture(UInt32 trackingId)
		{
			// Each Trigger method copies its field to a local before the null check, so a handler
			// cleared between the check and the call is not invoked as null.
			GestureEvent handler = OnPauseGesture;
			if (handler != null)
				handler(trackingId);
		}

		public static NewFrameEvent OnNewFrameEvent;
		static void TriggerOnNewFrameEvent()
		{
			NewFrameEvent handler = OnNewFrameEvent;
			if (handler != null)
				handler();
		}

		public static UserEvent OnNuiBindingChanged;
		static void TriggerOnNuiBindingChanged(UInt32 userIndex)
		{
			UserEvent handler = OnNuiBindingChanged;
			if (handler != null)
				handler(userIndex);
		}
	}

	public enum KinectSyncMode
	{
		Unsynchronized,
		Synchronized
	}
}
