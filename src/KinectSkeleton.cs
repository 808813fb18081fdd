/*
 * Binds skeleton tracking in native runtime code to static C# methods. These cover switches for
 * smoothing, tilt and sensor-offset correction and hand refinement; per-slot skeleton and hand
 * queries; the floor and gravity vectors; and conversions between depth-image and skeleton
 * coordinates. Vector results come from private internal calls that write through an out
 * parameter, and small public wrappers turn that into a return value. No state is kept on the C#
 * side, so every call goes straight to native code.
 */
namespace UnityEngine
{
	using System.Runtime.CompilerServices;

	public sealed class KinectSkeleton
	{
		// All Variables
		public const int LimitMaxSkeletons = 6;
		/// <summary>
		/// There are six skeleton slots, and two of them can be fully tracked at once;
		/// SetTrackedSkeletons likewise takes two tracking ids.
		/// </summary>
		public const int LimitMaxTrackedSkeletons = 2;

		/// <summary>
		/// Zero is the reserved invalid tracking id.
		/// </summary>
		public const uint InvalidTrackingId = 0;
		/// <summary>
		/// These special enrollment values sit at the very top of the uint range, from all bits set
		/// downward, so they stay apart from small real indices. They share the uint type of
		/// KinectSkeletonData.enrollmentIndex.
		/// </summary>
		public const uint EnrollmentIndexCallIdentify = 0xffffffff;
		public const uint EnrollmentIndexUnknown = 0xfffffffe;
		public const uint EnrollmentIndexBusy = 0xfffffffc;
		public const uint EnrollmentIndexFailure = 0xfffffffb;

		// Methods
		[MethodImpl(MethodImplOptions.InternalCall), WrapperlessIcall]
		public static extern bool IsSmoothingSkeleton();
		[MethodImpl(MethodImplOptions.InternalCall), WrapperlessIcall]
		public static extern void SetSmoothingSkeleton(bool onOff);
		[MethodImpl(MethodImplOptions.InternalCall), WrapperlessIcall]
		public static extern bool IsTiltCorrecting();
		[MethodImpl(MethodImplOptions.InternalCall), WrapperlessIcall]
		public static extern void SetTiltCorrection(bool onOff);
		[MethodImpl(MethodImplOptions.InternalCall), WrapperlessIcall]
		public static extern bool IsSensorOffsetCorrecting();
		[MethodImpl(MethodImplOptions.InternalCall), WrapperlessIcall]
		public static extern void SetSensorOffsetCorrection(bool onOff);
		/// <summary>
		/// Sets all five smoothing parameters in one call. The values go to native code unchanged,
		/// and nothing here checks their range.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall), WrapperlessIcall]
		public static extern void SetSmoothingParams(float fSmoothing, float fCorrection, float fPrediction, float fJitterRadius, float fMaxDeviationRadius);
		[MethodImpl(MethodImplOptions.InternalCall), WrapperlessIcall]
		public static extern bool GetHandRefinement();
		[MethodImpl(MethodImplOptions.InternalCall), WrapperlessIcall]
		public static extern void SetHandRefinement(bool value);
		[MethodImpl(MethodImplOptions.InternalCall), WrapperlessIcall]
		public static extern void SetHandRefinementPatchHands(bool enabled);
		/// <summary>
		/// Returns one hand's position and tracking state by value, for the given skeleton slot and
		/// hand.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall), WrapperlessIcall]
		public static extern KinectHandSpecificData GetHandSpecificData(uint skeletonIdx, KinectHand hand);
		/// <summary>
		/// These private calls return vectors through out parameters; the wrappers further down
		/// turn them into return values.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall), WrapperlessIcall]
		private static extern void INTERNAL_CALL_GetFloorClipPlane_INTERNAL(out Vector4 value);
		[MethodImpl(MethodImplOptions.InternalCall), WrapperlessIcall]
		private static extern void INTERNAL_CALL_GetNormalToGravity_INTERNAL(out Vector3 value);
		[MethodImpl(MethodImplOptions.InternalCall), WrapperlessIcall]
		private static extern KinectSkeletonData GetSkeletonData_INTERNAL(uint skeletonIdx);
		[MethodImpl(MethodImplOptions.InternalCall), WrapperlessIcall]
		private static extern void INTERNAL_CALL_TransformDepthImageToSkeleton(long depthX, long depthY, ushort depthValue, out Vector3 value);
		[MethodImpl(MethodImplOptions.InternalCall), WrapperlessIcall]
		private static extern void INTERNAL_CALL_TransformSkeletonToDepthImage(ref Vector3 point, out float depthX, out float depthY);
		[MethodImpl(MethodImplOptions.InternalCall), WrapperlessIcall]
		private static extern void INTERNAL_CALL_TransformSkeletonToDepthImageValue(ref Vector3 point, out int depthX, out int depthY, out ushort depthValue);
		/// <summary>
		/// Returns the native result as a bool.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall), WrapperlessIcall]
		public static extern bool SetTrackedSkeletons(uint trackingId1, uint trackindId2);

		internal KinectSkeleton()
		{
		}

		// Functions
		public static Vector4 GetFloorClipPlane()
		{
			return GetFloorClipPlane_INTERNAL();
		}

		/// <summary>
		/// Declares a local, lets the internal call fill it and returns it;
		/// GetNormalToGravity_INTERNAL follows the same pattern with a Vector3.
		/// </summary>
		private static Vector4 GetFloorClipPlane_INTERNAL()
		{
			Vector4 plane;
			INTERNAL_CALL_GetFloorClipPlane_INTERNAL(out plane);
			return plane;
		}

		public static Vector3 GetNormalToGravity()
		{
			return GetNormalToGravity_INTERNAL();
		}

		private static Vector3 GetNormalToGravity_INTERNAL()
		{
			Vector3 normal;
			INTERNAL_CALL_GetNormalToGravity_INTERNAL(out normal);
			return normal;
		}

		public static KinectSkeletonData GetSkeletonData(uint skeletonIdx)
		{
			return GetSkeletonData_INTERNAL(skeletonIdx);
		}

		/// <summary>
		/// Takes depth-image pixel coordinates and a raw depth value and returns a point in
		/// skeleton space. The two TransformSkeletonToDepthImage methods go in the other direction.
		/// </summary>
		public static Vector3 TransformDepthImageToSkeleton(long depthX, long depthY, ushort depthValue)
		{
			Vector3 point;
			INTERNAL_CALL_TransformDepthImageToSkeleton(depthX, depthY, depthValue, out point);
			return point;
		}

		/// <summary>
		/// Passing point by ref gives the internal call this method's own copy of the parameter, so
		/// the caller's Vector3 stays unchanged whatever native code does.
		/// </summary>
		public static void TransformSkeletonToDepthImage(Vector3 point, out float depthX, out float depthY)
		{
			INTERNAL_CALL_TransformSkeletonToDepthImage(ref point, out depthX, out depthY);
		}

		/// <summary>
		/// Like TransformSkeletonToDepthImage, but it gives whole-pixel int coordinates and also
		/// returns the depth value.
		/// </summary>
		public static void TransformSkeletonToDepthImageValue(Vector3 point, out int depthX, out int depthY, out ushort depthValue)
		{
			INTERNAL_CALL_TransformSkeletonToDepthImageValue(ref point, out depthX, out depthY, out depthValue);
		}

		// Delegates
		public delegate void BasicDelegate();
	}

	/// <summary>
	/// Selects which hand GetHandSpecificData reports: Left is 0 and Right is 1.
	/// </summary>
	public enum KinectHand
	{
		Left,
		Right
	}

	/// <summary>
	/// A hand joint's position and tracking state, as filled by native code.
	/// </summary>
	public struct KinectHandSpecificData
	{
		private Vector3 m_position;
		private KinectSkeletonPositionTrackingState m_trackingState;

		public Vector3 position
		{
			get { return m_position; }
			internal set { m_position = value; }
		}
		public KinectSkeletonPositionTrackingState trackingState
		{
			get { return m_trackingState; }
			internal set { m_trackingState = value; }
		}
	}
}
