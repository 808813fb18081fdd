/*
 * Starts asynchronous leaderboard and player-stat reads in native code and routes the results to a
 * single C# callback. Each public read returns false without starting if IsBusy reports a read in
 * progress. Otherwise it stores onRead in the static m_OnLeaderboardsRead and calls the internal
 * read. The private TriggerOnLeaderboardsRead passes a view id, total row count and rows to
 * whichever callback was stored last, and does nothing if none is stored. Also defines the player
 * id wrapper and the row and property structs shared with sessions.
 */
namespace UnityEngine
{
	using System;
	using System.Runtime.CompilerServices;

	public sealed class X360Stats
	{
		/// <summary>
		/// There is only one callback slot for all read kinds. Assigning it after the IsBusy check
		/// leaves a running read's callback in place.
		/// </summary>
		private static BasicDelegateView m_OnLeaderboardsRead;

		[MethodImpl(MethodImplOptions.InternalCall), WrapperlessIcall]
		private static extern bool ReadLeaderboardByIndex_INTERNAL(uint viewId, ushort[] columnIds, uint startIndex, uint maxRows);
		[MethodImpl(MethodImplOptions.InternalCall), WrapperlessIcall]
		private static extern bool ReadLeaderboardPlayerPivot_INTERNAL(uint viewId, ushort[] columnIds, ulong playerId, uint maxRows);
		[MethodImpl(MethodImplOptions.InternalCall), WrapperlessIcall]
		private static extern bool ReadPlayerStats_INTERNAL(uint viewId, ushort[] columnIds, X360PlayerId[] playerIds);
		[MethodImpl(MethodImplOptions.InternalCall), WrapperlessIcall]
		private static extern bool IsBusy();

		internal X360Stats()
		{
		}

		private static void TriggerOnLeaderboardsRead(uint viewId, uint totalRows, X360StatsRow[] rows)
		{
			if (m_OnLeaderboardsRead != null)
			{
				m_OnLeaderboardsRead(viewId, totalRows, rows);
			}
		}

		public static bool ReadLeaderboardByIndex(uint viewId, ushort[] columnIds, uint startIndex, uint maxRows, BasicDelegateView onRead)
		{
			// startIndex is 1-based. A value of 0 throws before the busy check, so it throws even
			// while another read is running.
			if (startIndex == 0)
			{
				throw new Exception("X360Stats.ReadLeaderboardByIndex param 'startIndex' must be >= 1");
			}
			if (IsBusy())
			{
				return false;
			}
			// The callback is stored before the internal call, so it replaces the previous one
			// even if that call returns false.
			m_OnLeaderboardsRead = onRead;
			return ReadLeaderboardByIndex_INTERNAL(viewId, columnIds, startIndex, maxRows);
		}

		public static bool ReadLeaderboardPlayerPivot(uint viewId, ushort[] columnIds, X360PlayerId playerId, uint maxRows, BasicDelegateView onRead)
		{
			if (IsBusy())
			{
				return false;
			}
			m_OnLeaderboardsRead = onRead;
			return ReadLeaderboardPlayerPivot_INTERNAL(viewId, columnIds, playerId.Raw, maxRows);
		}

		public static bool ReadPlayerStats(uint viewId, ushort[] columnIds, X360PlayerId playerId, BasicDelegateView onRead)
		{
			if (IsBusy())
			{
				return false;
			}
			m_OnLeaderboardsRead = onRead;
			// Wraps the single id in a one-element array so that both overloads share
			// ReadPlayerStats_INTERNAL.
			X360PlayerId[] playerIds = new X360PlayerId[] { playerId };
			return ReadPlayerStats_INTERNAL(viewId, columnIds, playerIds);
		}

		public static bool ReadPlayerStats(uint viewId, ushort[] columnIds, X360PlayerId[] playerIds, BasicDelegateView onRead)
		{
			if (IsBusy())
			{
				return false;
			}
			m_OnLeaderboardsRead = onRead;
			return ReadPlayerStats_INTERNAL(viewId, columnIds, playerIds);
		}

		public delegate void BasicDelegateView(uint viewId, uint totalRows, X360StatsRow[] rows);
	}

	/// <summary>
	/// Wraps a raw 64-bit id; default(X360PlayerId) has a Raw value of 0.
	/// </summary>
	public struct X360PlayerId
	{
		internal ulong m_raw;

		public X360PlayerId(ulong raw)
		{
			m_raw = raw;
		}

		public ulong Raw
		{
			get { return m_raw; }
		}
	}

	/// <summary>
	/// One view's property values for a player, as WriteStats sends them; PropertyIds and Values
	/// are indexed alike.
	/// </summary>
	public struct X360StatsViewProperties
	{
		public uint ViewId;
		public ushort[] PropertyIds;
		public X360UserData[] Values;
	}

	/// <summary>
	/// One leaderboard row; Columns follow the columnIds of the read.
	/// </summary>
	public struct X360StatsRow
	{
		public X360PlayerId PlayerId;
		public uint Rank;
		public long Rating;
		public X360UserData[] Columns;
	}
}
