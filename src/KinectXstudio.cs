/*
 * Holds one static frame record with plane vectors, skeleton slots and four stream textures.
 */
namespace UnityEngine
{
	internal struct KinectXstudioData
	{
		internal Vector4 FloorClipPlane { get; set; }
		internal Vector3 NormalToGravity { get; set; }
		internal KinectSkeletonData[] SkeletonData { get; set; }
		internal Texture ColourStream { get; set; }
		internal Texture DepthStream { get; set; }
		internal Texture ColorInDepthSpaceStream { get; set; }
		internal Texture DepthInColorSpaceStream { get; set; }
	}

	/// <summary>
	/// frameEvent is a struct held in a static field. Setting its properties through
	/// KinectXstudio.frameEvent updates the shared value, while a local copy shares only the
	/// SkeletonData array.
	/// </summary>
	internal sealed class KinectXstudio
	{
		public KinectXstudio()
		{
		}

		/// <summary>
		/// One slot per skeleton the sensor can report.
		/// </summary>
		internal static KinectXstudioData frameEvent = new KinectXstudioData() { SkeletonData = new KinectSkeletonData[KinectSkeleton.LimitMaxSkeletons] };
	}
}
