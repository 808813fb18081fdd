/*
 * Exposes the sensor's camera controls as static calls implemented in the runtime. These cover
 * exposure, gain and the automatic modes for the color or depth camera, the exposure region of
 * interest, the color view area, the tilt motor, and mapping depth pixels to color pixels. Each
 * public method returns a Boolean. The two tilt requests, GetTiltObjects and AdjustTilt, refuse to
 * start while IsTiltBusy reports true. Otherwise they store their callback in the one shared slot
 * m_OnTiltResult, and TriggerOnTiltResult invokes that slot with a KinectTiltObjects result.
 */
using System;

namespace UnityEngine
{
	public sealed class KinectCamera
	{
		public delegate void TiltResult(KinectTiltObjects tiltObjects);

		/// <summary>
		/// Elevation limits in degrees, a span of 55 whole values from -27 to 27. SetElevationAngle
		/// forwards angleDegrees as given, and nothing in this class clamps it to these bounds.
		/// </summary>
		public const Int32 ElevationMin = -27;
		public const Int32 ElevationMax = 27;

		/// <summary>
		/// Range for head-space values such as AdjustTilt's spaceAboveHeadMeters. The three presets
		/// below (0.0, 0.15 and 0.30) all lie inside -0.15 to 0.5, and AdjustTilt forwards its
		/// value without checking it against this range.
		/// </summary>
		public const Single TiltHeadSpaceMin = -0.15f;
		public const Single TiltHeadSpaceMax = 0.5f;

		public const Single TiltHeadSpaceFullSkeleton = 0.0f;
		public const Single TiltHeadSpaceUpperBody = 0.15f;
		public const Single TiltHeadSpaceHandsOverHead = 0.30f;
		/// <summary>
		/// A value callers can pass as AdjustTilt's farSpaceDistanceMeters. AdjustTilt never
		/// substitutes it on its own.
		/// </summary>
		public const Single TiltDefaultFarSpaceDistance = 2.1336f;

		internal KinectCamera()
		{
		}

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[WrapperlessIcall]
		extern public static Boolean SynchronizePropertyChangesBegin();

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[WrapperlessIcall]
		extern public static Boolean SynchronizePropertyChangesEnd();

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[WrapperlessIcall]
		extern public static Boolean SetPropertyF(KinectCameraType type, KinectCameraPropertyF property, Single value);

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[WrapperlessIcall]
		extern public static Boolean GetPropertyF(KinectCameraType type, KinectCameraPropertyF property, out Single value);

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[WrapperlessIcall]
		extern public static Boolean SetProperty(KinectCameraType type, KinectCameraProperty property, KinectCameraPropertyValue value);

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[WrapperlessIcall]
		extern public static Boolean GetProperty(KinectCameraType type, KinectCameraProperty property, out KinectCameraPropertyValue value);

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[WrapperlessIcall]
		extern static private Boolean INTERNAL_CALL_SetExposureRegionOfInterest(KinectCameraType type, ref Rect roi);

		/// <summary>
		/// The runtime call takes the Rect by ref. Because roi is this method's own copy, the
		/// caller's Rect is not written back.
		/// </summary>
		public static Boolean SetExposureRegionOfInterest(KinectCameraType type, Rect roi)
		{
			return INTERNAL_CALL_SetExposureRegionOfInterest(type, ref roi);
		}

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[WrapperlessIcall]
		extern public static Boolean GetExposureRegionOfInterest(KinectCameraType type, out Rect roi);

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[WrapperlessIcall]
		extern public static Boolean GetColorImageViewArea(out KinectImageViewArea viewArea);

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[WrapperlessIcall]
		extern public static Boolean SetColorImageViewArea(KinectImageViewArea viewArea);

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[WrapperlessIcall]
		extern public static Boolean GetElevationAngle(out Int32 angleDegrees, out UInt32 movingFlags);

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[WrapperlessIcall]
		extern public static Boolean SetElevationAngle(Int32 angleDegrees);

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[WrapperlessIcall]
		extern public static Boolean StopElevationMovement();

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[WrapperlessIcall]
		extern public static Boolean IsTiltBusy();

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[WrapperlessIcall]
		extern static private Boolean GetTiltObjects_INTERNAL();

		/// <summary>
		/// Single callback slot shared by GetTiltObjects and AdjustTilt. Each accepted request
		/// overwrites it, so TriggerOnTiltResult calls only the handler of the most recent accepted
		/// request.
		/// </summary>
		internal static TiltResult m_OnTiltResult = null;
		static void TriggerOnTiltResult(KinectTiltObjects tiltObjects)
		{
			// Reads the field directly. With no stored callback, the result is dropped.
			if (m_OnTiltResult != null)
				m_OnTiltResult(tiltObjects);
		}

		// a convenience function that handles delegate busy state
		public static Boolean GetTiltObjects(TiltResult onComplete)
		{
			// While the tilt is busy, this returns false before touching m_OnTiltResult, so a
			// pending request keeps its callback. Otherwise the callback is stored before the
			// runtime call starts.
			if (IsTiltBusy())
				return false;

			m_OnTiltResult = onComplete;
			return GetTiltObjects_INTERNAL();
		}

		// external access is through the helper function in order to handle delegate busy state

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[WrapperlessIcall]
		extern static private Boolean AdjustTilt_INTERNAL(UInt32 tiltFlags, Single spaceAboveHeadMeters, Single farSpaceDistanceMeters, Single preferredPlayspaceDistanceMeters, ref KinectTiltObjects tiltObjects);

		// a convenience function that handles delegate busy state
		public static Boolean AdjustTilt(UInt32 tiltFlags, Single spaceAboveHeadMeters, Single farSpaceDistanceMeters, Single preferredPlayspaceDistanceMeters, KinectTiltObjects tiltObjects, TiltResult onComplete)
		{
			// Same busy check and callback hand-off as GetTiltObjects.
			if (IsTiltBusy())
				return false;

			m_OnTiltResult = onComplete;
			// tiltObjects is a by-value struct parameter, so the ref passes this method's copy and
			// the caller's variable is unchanged afterwards.
			return AdjustTilt_INTERNAL(tiltFlags, spaceAboveHeadMeters, farSpaceDistanceMeters, preferredPlayspaceDistanceMeters, ref tiltObjects);
		}

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[WrapperlessIcall]
		extern public static Boolean GetColorPixelCoordinatesFromDepthPixel(Int32 depthX, Int32 depthY, UInt16 depthValue, out Int32 colorX, out Int32 colorY);

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[WrapperlessIcall]
		extern public static Boolean GetColorPixelCoordinatesFromDepthPixelEx(KinectImageViewArea viewArea, Int32 depthX, Int32 depthY, UInt16 depthValue, out Int32 colorX, out Int32 colorY);
	}

	public enum KinectCameraType
	{
		Color,
		Depth
	}

	public enum KinectCameraProperty
	{
		AutoExposure,
		AutoWhiteBalance
	}

	public enum KinectCameraPropertyValue
	{
		Off,
		On
	}

	public enum KinectCameraPropertyF
	{
		Exposure,
		Gain
	}

	/// <summary>
	/// Passed by value to SetColorImageViewArea and filled as an out parameter by
	/// GetColorImageViewArea. Its field order and types therefore form the layout exchanged with
	/// the runtime.
	/// </summary>
	public struct KinectImageViewArea
	{
		public Int32 DigitalZoom;
		public Int32 CenterX;
		public Int32 CenterY;
	}

	/// <summary>
	/// Carried by TiltResult callbacks and passed into AdjustTilt. ElevationAngle is signed, like
	/// the ElevationMin to ElevationMax range.
	/// </summary>
	public struct KinectTiltObjects
	{
		public UInt32 ObjectCount;
		public Int32 ElevationAngle;
	}
}
