/*
 * Forwards one boolean switch straight to native runtime code through a static internal call.
 */
namespace UnityEngine
{
	using System.Runtime.CompilerServices;

	public sealed class X360Auth
	{
		[MethodImpl(MethodImplOptions.InternalCall), WrapperlessIcall]
		public static extern void EnableSecurityBypass(bool enable);

		internal X360Auth()
		{
		}
	}
}
