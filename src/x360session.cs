/*
 * Wraps a native session handle. A static factory asks native code for a single-player session,
 * wraps a non-zero handle in an X360Session and returns null otherwise. Instance internal calls
 * act on the object, and Join, Leave and WriteStats unwrap X360PlayerId to its raw ulong. The
 * finalizer calls Dispose, so Dispose runs either when called directly or when the collector
 * finalizes the object.
 */
namespace UnityEngine
{
	using System;
	using System.Runtime.CompilerServices;

	public sealed class X360Session
	{
		/// <summary>
		/// Assigned in the constructor; the factory passes only non-zero handles here.
		/// </summary>
		internal IntPtr m_session;

		[MethodImpl(MethodImplOptions.InternalCall), ThreadAndSerializationSafe, WrapperlessIcall]
		public extern void Dispose();
		[MethodImpl(MethodImplOptions.InternalCall), WrapperlessIcall]
		private static extern void INTERNAL_CALL_CreateSinglePlayerSessionWithStats_INTERNAL(uint userIndex, uint publicSlots, uint privateSlots, out IntPtr value);
		[MethodImpl(MethodImplOptions.InternalCall), WrapperlessIcall]
		private extern bool Join_INTERNAL(ulong playerId, bool occupyPrivateSlot);
		[MethodImpl(MethodImplOptions.InternalCall), WrapperlessIcall]
		private extern void Leave_INTERNAL(ulong playerId);
		[MethodImpl(MethodImplOptions.InternalCall), WrapperlessIcall]
		public extern void Start();
		[MethodImpl(MethodImplOptions.InternalCall), WrapperlessIcall]
		public extern void End();
		[MethodImpl(MethodImplOptions.InternalCall), WrapperlessIcall]
		public extern void Delete();
		[MethodImpl(MethodImplOptions.InternalCall), WrapperlessIcall]
		public extern void FlushStats();
		[MethodImpl(MethodImplOptions.InternalCall), WrapperlessIcall]
		private extern bool WriteStats_INTERNAL(ulong xuid, X360StatsViewProperties[] viewProps);
		[MethodImpl(MethodImplOptions.InternalCall), WrapperlessIcall]
		public extern bool IsIdle();
		[MethodImpl(MethodImplOptions.InternalCall), WrapperlessIcall]
		public extern bool IsDead();
		[MethodImpl(MethodImplOptions.InternalCall), WrapperlessIcall]
		public extern bool LastFunctionFailed();

		internal X360Session(IntPtr session)
		{
			m_session = session;
		}

		/// <summary>
		/// Runs Dispose when the garbage collector finalizes the object.
		/// </summary>
		~X360Session()
		{
			Dispose();
		}

		public static X360Session CreateSinglePlayerSessionWithStats(uint userIndex, uint publicSlots, uint privateSlots)
		{
			// A zero pointer from native code means no session was created, so callers get null
			// and must check for it.
			IntPtr ptr = CreateSinglePlayerSessionWithStats_INTERNAL(userIndex, publicSlots, privateSlots);
			if (ptr != IntPtr.Zero)
			{
				return new X360Session(ptr);
			}
			return null;
		}

		private static IntPtr CreateSinglePlayerSessionWithStats_INTERNAL(uint userIndex, uint publicSlots, uint privateSlots)
		{
			IntPtr session;
			INTERNAL_CALL_CreateSinglePlayerSessionWithStats_INTERNAL(userIndex, publicSlots, privateSlots, out session);
			return session;
		}

		public bool Join(X360PlayerId playerId, bool occupyPrivateSlot)
		{
			return Join_INTERNAL(playerId.Raw, occupyPrivateSlot);
		}

		/// <summary>
		/// Unlike Join, this checks IsIdle first and throws an Exception when the session is not
		/// idle, instead of returning a result.
		/// </summary>
		public void Leave(X360PlayerId playerId, bool occupyPrivateSlot)
		{
			if (!IsIdle())
			{
				throw new Exception("Session is busy.");
			}
			Leave_INTERNAL(playerId.Raw);
		}

		/// <summary>
		/// viewProps goes to native code as given, with one X360StatsViewProperties entry per view.
		/// </summary>
		public bool WriteStats(X360PlayerId playerId, X360StatsViewProperties[] viewProps)
		{
			return WriteStats_INTERNAL(playerId.Raw, viewProps);
		}
	}
}
