/*
 * Snapshot of one skeleton slot as returned by KinectSkeleton.GetSkeletonData: tracking state,
 * ids, overall position, quality flags and per-joint arrays. The scalar properties have internal
 * setters, but the two joint arrays have public setters. Because they are arrays, a copy of the
 * struct shares them by reference.
 */
namespace UnityEngine
{
	public struct KinectSkeletonData
	{
		private KinectSkeletonTrackingState m_state;
		private uint m_trackingId;
		private uint m_enrollmentIdx;
		private uint m_userIndex;
		private Vector3 m_position;
		/// <summary>
		/// Kept as a raw uint here, unlike the enum-typed flags in KinectHeadOrientationData.
		/// </summary>
		private uint m_qualityFlags;
		private Vector3[] m_skeletonPositions;
		private KinectSkeletonPositionTrackingState[] m_skeletonPositionTrackingState;
		public KinectSkeletonTrackingState trackingState
		{
			get { return m_state; }
			internal set { m_state = value; }
		}
		public Vector3 position
		{
			get { return m_position; }
			internal set { m_position = value; }
		}
		public uint qualityFlags
		{
			get { return m_qualityFlags; }
			internal set { m_qualityFlags = value; }
		}
		public uint userIndex
		{
			get { return m_userIndex; }
			internal set { m_userIndex = value; }
		}
		public uint trackingId
		{
			get { return m_trackingId; }
			internal set { m_trackingId = value; }
		}
		public uint enrollmentIndex
		{
			get { return m_enrollmentIdx; }
			internal set { m_enrollmentIdx = value; }
		}
		public Vector3[] skeletonPositions
		{
			get { return m_skeletonPositions; }
			set { m_skeletonPositions = value; }
		}
		public KinectSkeletonPositionTrackingState[] skeletonPositionTrackingState
		{
			get { return m_skeletonPositionTrackingState; }
			set { m_skeletonPositionTrackingState = value; }
		}
	}

	/// <summary>
	/// This state describes the whole skeleton, while the enum below describes single joints. Both
	/// use 0 for NotTracked, so a default struct reads as not tracked.
	/// </summary>
	public enum KinectSkeletonTrackingState
	{
		NotTracked,
		PositionOnly,
		Tracked
	}

	public enum KinectSkeletonPositionTrackingState
	{
		NotTracked,
		Inferred,
		Tracked
	}
}
