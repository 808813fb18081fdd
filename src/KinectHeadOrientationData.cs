/*
 * Holds one head's orientation as a value struct that native code fills. Public getters read the
 * fields, but the setters are internal, so code outside this assembly can only read them.
 */
namespace UnityEngine
{
	public struct KinectHeadOrientationData
	{
		// All Variables
		private uint m_trackingId;
		private KinectHeadOrientationQuality m_qualityFlags;
		private uint m_reserved0;
		private uint m_reserved1;
		private Vector3 m_orientation;

		// Properties
		public uint trackingId
		{
			get { return m_trackingId; }
			internal set { m_trackingId = value; }
		}
		public KinectHeadOrientationQuality qualityFlags
		{
			get { return m_qualityFlags; }
			internal set { m_qualityFlags = value; }
		}
		public Vector3 orientation
		{
			get { return m_orientation; }
			internal set { m_orientation = value; }
		}
	}

	/// <summary>
	/// The values are powers of two, so they combine bitwise: 3 means NotTracked and Occluded
	/// together, and None (0) means neither flag is set.
	/// </summary>
	[System.Flags]
	public enum KinectHeadOrientationQuality
	{
		None = 0,
		NotTracked = 1,
		Occluded = 2
	}
}
