/*
 * Checks X360Avatars and the avatar animation and pose types. Avatar requests answer through
 * callbacks, and only one request may be pending at a time. Animation and pose handles change
 * state when they are disposed.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using UnityEngine;
using Xunit;

public class AvatarTests
{
	[Fact]
	public void LocalUserAvatarWithCustomAssetsThenChanged()
	{
		var changed = new ManualResetEventSlim();
		// Starts at 9, a value no request uses, so the final assert shows that OnAvatarChanged
		// really set it.
		uint changedUser = 9;
		string assets = null;
		X360AvatarModel model = null;
		X360Avatars.OnAvatarChanged = user => { changedUser = user; changed.Set(); };
		// A fresh Guid makes the path unique, so reading it back from the data pointer shows the
		// callback carried this request's assets.
		string path = "avatars/hat-" + Guid.NewGuid();
		Assert.True(X360Avatars.RequestLocalUserAvatarEx(1, (loaded, data) => { model = loaded; assets = Marshal.PtrToStringAnsi(data); },
			path, new[] { new Color32 { r = 255, a = 255 } }));
		Scene.Await(changed);
		Assert.NotNull(model);
		Assert.Equal(path, assets);
		Assert.Equal(1u, changedUser);
	}

	[Fact]
	public void RandomAvatarWhileOneIsPending()
	{
		var loaded = new ManualResetEventSlim();
		IntPtr assets = new IntPtr(-1);
		Assert.True(X360Avatars.RequestRandomAvatar(X360AvatarBodyType.Female, (model, data) => { assets = data; loaded.Set(); }));
		// While the random request is pending, a second random request and a local-user request
		// are both refused.
		Assert.False(X360Avatars.RequestRandomAvatar(X360AvatarBodyType.Male, (model, data) => Assert.Fail("a refused request was answered")));
		Assert.False(X360Avatars.RequestLocalUserAvatar(0, null));
		X360Avatars.DebugWaitForRequestToComplete();
		Assert.True(loaded.IsSet);
		Assert.Equal(IntPtr.Zero, assets);
		Assert.False(X360Avatars.RequestCustomAvatar(IntPtr.Zero, null));
	}

	[Fact]
	public void StockAndBufferAnimations()
	{
		X360AvatarAnimation stock = X360AvatarAnimation.LoadStock(X360AvatarStockAnim.Wave);
		Assert.Equal(X360AvatarLoadStatus.Loaded, stock.GetStatus());
		Assert.Equal(0f, stock.Duration());

		IntPtr buffer = Marshal.AllocHGlobal(8);
		// Only the first four bytes are written, and they hold 2.5f, which Duration reads back; a
		// 3-byte buffer is too short to load at all.
		Marshal.Copy(BitConverter.GetBytes(2.5f), 0, buffer, 4);
		X360AvatarAnimation clip = X360AvatarAnimation.LoadBuffer(buffer, 8);
		Assert.Equal(X360AvatarLoadStatus.Loaded, clip.GetStatus());
		Assert.Equal(2.5f, clip.Duration());
		Assert.NotEqual(IntPtr.Zero, X360Avatars.LoadAnimationFromBuffer(buffer, 4));

		Assert.Null(X360AvatarAnimation.LoadBuffer(buffer, 3));
		Assert.Equal(IntPtr.Zero, X360Avatars.LoadAnimationFromBuffer(buffer, 3));
		Marshal.FreeHGlobal(buffer);
		clip.Dispose();
		Assert.Equal(X360AvatarLoadStatus.Failed, clip.GetStatus());
		stock.Dispose();
	}

	[Fact]
	public void PoseMadeAndDisposed()
	{
		X360AvatarPose pose = new X360AvatarPose();
		Assert.NotEqual(IntPtr.Zero, pose.Raw);
		pose.Dispose();
		Assert.Equal(IntPtr.Zero, pose.Raw);
		pose.Dispose();
	}
}
