/*
 * Declares static internal calls for automatic player identity, each keyed by a skeleton tracking
 * id, plus a global pause switch. All the logic runs in native runtime code, and the C# side keeps
 * no state.
 */
namespace UnityEngine
{
	using System.Runtime.CompilerServices;

	public sealed class KinectIdentity
	{
		[MethodImpl(MethodImplOptions.InternalCall), WrapperlessIcall]
		public static extern bool DetectedIntentToPlay(uint trackingId);
		/// <summary>
		/// The bool result and the flags travel separately: the flags come back only through the
		/// out parameter.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall), WrapperlessIcall]
		public static extern bool GetQualityFlags(uint trackingId, out uint flags);
		[MethodImpl(MethodImplOptions.InternalCall), WrapperlessIcall]
		public static extern bool GetPlayerState(uint trackingId, out KinectAutoIdentityPlayerState state);
		[MethodImpl(MethodImplOptions.InternalCall), WrapperlessIcall]
		public static extern void SetPaused(bool paused);
		[MethodImpl(MethodImplOptions.InternalCall), WrapperlessIcall]
		public static extern bool IsPaused();

		/// <summary>
		/// Every member is static, and the internal constructor stops code outside the assembly
		/// from creating instances.
		/// </summary>
		internal KinectIdentity()
		{
		}
	}

	public enum KinectAutoIdentityPlayerState
	{
		Unknown,
		Identifying,
		Identified,
		NotIdentified
	}
}
