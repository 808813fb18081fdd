using System;

namespace UnityEngine
{
	/// <summary>
	/// Marks an internal call that the engine binds without a managed wrapper.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method)]
	public sealed class WrapperlessIcall : Attribute
	{
	}

	/// <summary>
	/// Marks a member that may be called from any thread and during serialization.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method)]
	public sealed class ThreadAndSerializationSafe : Attribute
	{
	}
}
