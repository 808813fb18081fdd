/*
 * Exercises X360Storage in a directory unique to this run: device selection, save games, buffer
 * reads and writes, and player prefs. Operations report through a callback. Op asserts that one
 * was accepted, waits for its answer and returns the result and buffer. Mount selects user 2's
 * device and creates a save game whose mount name it returns.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

public class StorageTests
{
	static readonly string Root = Path.Combine(Path.GetTempPath(), "storage-" + Guid.NewGuid());

	static StorageTests()
	{
		// Runs before any test touches X360Storage, so storage is pointed at this run's own Root.
		Environment.SetEnvironmentVariable("X360_STORAGE", Root);
	}

	class Completion
	{
		public X360StorageOpResult Result;
		public byte[] Buffer;
	}

	static Completion Op(Func<X360Storage.DelegateResult, bool> start)
	{
		var done = new ManualResetEventSlim();
		var completion = new Completion();
		Assert.True(start((result, error, buffer) => { completion.Result = result; completion.Buffer = buffer; done.Set(); }));
		Scene.Await(done);
		return completion;
	}

	/// <summary>Selects user 2's device and mounts the save game NAME as NAME.</summary>
	static string Mount(string name)
	{
		Assert.True(X360Storage.SelectSaveGameStorageDeviceForUser(2, false, 0));
		// The name is passed for all three strings; the last one is the mount name that later
		// operations use.
		Assert.Equal(X360StorageOpResult.Success, Op(done => X360Storage.CreateSaveGame(2, name, name, name, done)).Result);
		return name;
	}

	[Fact]
	public void SelectADevice()
	{
		int listChanged = 0;
		X360Storage.OnStorageDeviceListChanged = () => listChanged++;
		Assert.Equal(X360UserStorageStatus.NoDevice, X360Storage.GetUserStorageStatus(3));
		// No device offers ulong.MaxValue bytes, so that selection fails. The two accepted
		// selections raise OnStorageDeviceListChanged only once.
		Assert.False(X360Storage.SelectSaveGameStorageDeviceForUser(3, false, ulong.MaxValue));
		Assert.True(X360Storage.SelectSaveGameStorageDeviceForUser(3, false, 1024));
		Assert.True(X360Storage.SelectSaveGameStorageDeviceForUser(3, true, 1024));

		Assert.Equal(1, listChanged);
		Assert.Equal(X360UserStorageStatus.Ready, X360Storage.GetUserStorageStatus(3));
		// Free space must be at least the 1024 bytes asked for and at most the device size.
		Assert.InRange(X360Storage.GetUserDeviceFreeSpace(3), 1024ul, X360Storage.GetUserDeviceSize(3));
		Assert.Equal(4ul, X360Storage.GetSelectedDeviceId());
		Assert.False(X360Storage.IsStorageUIVisible());
		Assert.False(X360Storage.IsCurrentDeviceCorrupt(3));
	}

	[Fact]
	public void SaveGamesCountedAndDescribed()
	{
		Assert.True(X360Storage.SelectSaveGameStorageDeviceForUser(1, false, 0));
		int updated = 0;
		X360Storage.OnUserSaveGameContentUpdated = user => updated++;
		Op(done => X360Storage.CreateSaveGame(1, "First", "first", "one", done));
		Op(done => X360Storage.CreateSaveGameEx(1, "Second", "second", "two", 0, done));
		// Creating First again raises no content update, so only the two new games count, giving
		// 2.
		Op(done => X360Storage.CreateSaveGame(1, "First", "first", "one", done));
		Assert.Equal(2, updated);

		Assert.True(X360Storage.ReenumerateSaveGames(1));
		Assert.Equal(2u, X360Storage.GetSaveGameCount(1));
		// Indexes start at 0: with two save games, index 1 exists and index 2 returns null.
		Assert.NotNull(X360Storage.GetSaveGameDesc(1, 1));
		Assert.Null(X360Storage.GetSaveGameDesc(1, 2));
		Assert.True(X360Storage.Unmount("two"));
		// A second Unmount of the same name fails.
		Assert.False(X360Storage.Unmount("two"));
	}

	[Fact]
	public void BufferWrittenAppendedAndReadBack()
	{
		string mount = Mount("buffers");
		Op(done => X360Storage.WriteBufferEx(mount, "level", Encoding.ASCII.GetBytes("ab"), done));
		Op(done => X360Storage.WriteAppendBufferEx(mount, "level", Encoding.ASCII.GetBytes("cd"), done));
		Assert.Equal("abcd", Encoding.ASCII.GetString(Op(done => X360Storage.ReadBufferEx(mount, "level", done)).Buffer));

		// Buffer calls without a file name use unity.buf, as the ReadBufferEx below shows.
		Op(done => X360Storage.WriteBuffer(mount, new byte[] { 1 }, done));
		Op(done => X360Storage.WriteAppendBuffer(mount, new byte[] { 2 }, done));
		Assert.Equal(new byte[] { 1, 2 }, Op(done => X360Storage.ReadBufferEx(mount, "unity.buf", done)).Buffer);
		Assert.Equal(new byte[] { 1, 2 }, Op(done => X360Storage.ReadBuffer(mount, done)).Buffer);
	}

	[Fact]
	public void MissingBufferAndUnknownMountFail()
	{
		string mount = Mount("failures");
		Completion missing = Op(done => X360Storage.ReadBufferEx(mount, "missing", done));
		Assert.Equal(X360StorageOpResult.Failure, missing.Result);
		Assert.Null(missing.Buffer);
		// A write to an unmounted name is still accepted at start and reports Failure through its
		// callback.
		Assert.Equal(X360StorageOpResult.Failure, Op(done => X360Storage.WriteBuffer("nowhere", new byte[1], done)).Result);
	}

	[Fact]
	public void AnOperationWhileOneIsActiveIsRefused()
	{
		string mount = Mount("busy");
		Completion first = Op(done =>
		{
			bool started = X360Storage.WriteBuffer(mount, new byte[] { 5 }, done);
			Assert.True(X360Storage.IsStorageOpActive());
			// While the write is active, a second operation is refused at once and its callback
			// never runs.
			Assert.False(X360Storage.ReadBuffer(mount, (result, error, buffer) => Assert.Fail("a refused operation was answered")));
			return started;
		});
		Assert.Equal(X360StorageOpResult.Success, first.Result);
	}

	[Fact]
	public void PlayerPrefsWrittenAndReadBack()
	{
		string mount = Mount("prefs"), prefs = Path.Combine(Root, "playerprefs");
		File.WriteAllText(prefs, "volume=3");
		// The space needed equals the 8 bytes of the prefs file. Writing saves its contents, so
		// after the file is overwritten, reading restores volume=3.
		Assert.Equal(8ul, X360Storage.GetSpaceReqForPlayerPrefs());
		Assert.Equal(X360StorageOpResult.Success, Op(done => X360Storage.WritePlayerPrefs(mount, done)).Result);
		File.WriteAllText(prefs, "volume=0");
		Assert.Equal(X360StorageOpResult.Success, Op(done => X360Storage.ReadPlayerPrefs(mount, done)).Result);
		Assert.Equal("volume=3", File.ReadAllText(prefs));
	}
}
