/*
 * Exposes per-head orientation data from native runtime code. The public GetHeadOrientationData
 * passes the head index straight to the internal call and returns its struct unchanged.
 */
namespace UnityEngine
{
	using System.Runtime.CompilerServices;

	public sealed class KinectHeadOrientation
	{
		// Methods
		[MethodImpl(MethodImplOptions.InternalCall), WrapperlessIcall]
		private static extern KinectHeadOrientationData GetHeadOrientationData_INTERNAL(uint headIdx);

		internal KinectHeadOrientation()
		{
		}

		public static KinectHeadOrientationData GetHeadOrientationData(uint headIdx)
		{
			return GetHeadOrientationData_INTERNAL(headIdx);
		}
	}
}
