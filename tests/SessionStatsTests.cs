/*
 * Checks X360Session's life cycle and slot rules, and X360Stats' leaderboard reads. Session calls
 * run one at a time, so Idle polls IsIdle before each next call. Read starts a stats read, waits
 * for its callback and returns the rows and the total row count.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using UnityEngine;
using Xunit;

public class SessionStatsTests
{
	static readonly X360PlayerId Ann = new X360PlayerId(10), Bob = new X360PlayerId(11);

	static X360Session Idle(X360Session session)
	{
		// Polls at most 500 times, 5 ms apart, about 2.5 s, and returns the session whether or not
		// it went idle.
		for (int wait = 0; !session.IsIdle() && wait < 500; wait++)
			Thread.Sleep(5);
		return session;
	}

	static X360StatsRow[] Read(Func<X360Stats.BasicDelegateView, bool> read, out uint total)
	{
		var done = new ManualResetEventSlim();
		X360StatsRow[] rows = null;
		uint count = 0;
		Assert.True(read((view, totalRows, result) => { count = totalRows; rows = result; done.Set(); }));
		Scene.Await(done);
		total = count;
		return rows;
	}

	static X360StatsViewProperties Stats(uint view, int rating, int column)
	{
		return new X360StatsViewProperties
		{
			ViewId = view,
			PropertyIds = new ushort[] { 1, 2 },
			Values = new[] { new X360UserData { Type = X360UserDataType.Int64, ValueInt64 = rating }, new X360UserData { ValueInt32 = column } }
		};
	}

	[Fact]
	public void SessionLife()
	{
		// A first argument of 4 is refused with null, while 0 and 1 give a session.
		Assert.Null(X360Session.CreateSinglePlayerSessionWithStats(4, 2, 0));
		X360Session session = Idle(X360Session.CreateSinglePlayerSessionWithStats(0, 2, 0));
		Assert.True(session.Join(Ann, false));
		// Leave straight after Join, without waiting for idle, is expected to throw. After Delete
		// the session is dead, and a later Start sets LastFunctionFailed.
		Assert.Throws<Exception>(() => session.Leave(Ann, false));
		Assert.True(Idle(session).Join(Bob, false));
		Idle(session).Start();
		Assert.False(session.LastFunctionFailed());
		Idle(session).End();
		Idle(session).Delete();
		Assert.True(session.IsDead());
		Idle(session).Start();
		Assert.True(session.LastFunctionFailed());
		session.Dispose();
	}

	[Fact]
	public void JoinOnAFullSlotKindFails()
	{
		X360Session session = Idle(X360Session.CreateSinglePlayerSessionWithStats(1, 1, 1));
		// There is one slot of each kind here: Ann takes the one reached with true, so Bob fails
		// there but joins with false.
		Assert.True(session.Join(Ann, true));
		Assert.False(Idle(session).Join(Bob, true));
		Assert.True(session.LastFunctionFailed());
		Assert.True(Idle(session).Join(Bob, false));
		session.Dispose();
	}

	[Fact]
	public void StatsFlushedThenReadThreeWays()
	{
		uint total;
		ushort[] columns = { 2, 3 };
		X360Session session = Idle(X360Session.CreateSinglePlayerSessionWithStats(0, 2, 0));
		Idle(session).Join(Ann, false);
		Idle(session).Join(Bob, false);
		Assert.True(Idle(session).WriteStats(Ann, new[] { Stats(700, 50, 7) }));
		Assert.True(Idle(session).WriteStats(Bob, new[] { Stats(700, 80, 9) }));
		// Written stats are not visible until FlushStats, so the read before it returns no rows.
		Assert.Empty(Read(done => X360Stats.ReadLeaderboardByIndex(700, columns, 1, 10, done), out total));
		Idle(session).FlushStats();
		Idle(session);

		X360StatsRow[] rows = Read(done => X360Stats.ReadLeaderboardByIndex(700, columns, 1, 10, done), out total);
		Assert.Equal(2u, total);
		// Rows come sorted by rating, so Bob's 80 ranks 1 and Ann's 50 ranks 2. Column 2 holds
		// property 2's value 9, and column 3, never written, reads 0.
		Assert.Equal(new ulong[] { Bob.Raw, Ann.Raw }, Array.ConvertAll(rows, row => row.PlayerId.Raw));
		Assert.Equal(new uint[] { 1, 2 }, Array.ConvertAll(rows, row => row.Rank));
		Assert.Equal(80, rows[0].Rating);
		Assert.Equal(9, rows[0].Columns[0].ValueInt32);
		Assert.Equal(0, rows[0].Columns[1].ValueInt32);

		rows = Read(done => X360Stats.ReadLeaderboardPlayerPivot(700, columns, Ann, 1, done), out total);
		Assert.Equal(Ann.Raw, Assert.Single(rows).PlayerId.Raw);
		rows = Read(done => X360Stats.ReadPlayerStats(700, columns, new[] { Ann, new X360PlayerId(99) }, done), out total);
		// Player 99 has no stats and yields no row, leaving only Ann at rank 2.
		Assert.Equal(2u, Assert.Single(rows).Rank);
		session.Dispose();
	}

	[Fact]
	public void AReadWhileOneIsPendingIsRefused()
	{
		// A read with null columns and a null callback throws.
		Assert.Throws<Exception>(() => X360Stats.ReadLeaderboardByIndex(1, null, 0, 1, null));
		uint total;
		Read(done =>
		{
			bool started = X360Stats.ReadPlayerStats(701, null, Ann, done);
			Assert.False(X360Stats.ReadPlayerStats(701, null, Ann, (view, count, rows) => Assert.Fail("a refused read was answered")));
			return started;
		}, out total);
	}

	[Fact]
	public void UserDataStringAndBinary()
	{
		IntPtr record = Marshal.AllocHGlobal(32), text = Marshal.StringToHGlobalAnsi("ten"), bytes = Marshal.AllocHGlobal(3);
		Marshal.Copy(new byte[] { 1, 2, 3 }, 0, bytes, 3);
		// The record is built by hand: type at offset 0, length at 8 and data pointer at 12,
		// offsets that X360UserData's layout has to match.
		Marshal.WriteInt32(record, 0, (int)X360UserDataType.String);
		Marshal.WriteIntPtr(record, 12, text);
		Assert.Equal("ten", Marshal.PtrToStructure<X360UserData>(record).GetString());

		Marshal.WriteInt32(record, 0, (int)X360UserDataType.Binary);
		Marshal.WriteInt32(record, 8, 3);
		Marshal.WriteIntPtr(record, 12, bytes);
		Assert.Equal(new byte[] { 1, 2, 3 }, Marshal.PtrToStructure<X360UserData>(record).GetBinary());
		Marshal.FreeHGlobal(record);
		Marshal.FreeHGlobal(text);
		Marshal.FreeHGlobal(bytes);
	}
}
