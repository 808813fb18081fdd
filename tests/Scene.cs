using System;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

// The stand-in is one console: its tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Writes a test's scene file and plays it through KinectCore.Start; waits for the stand-in's late callbacks.
/// </summary>
static class Scene
{
	public static void Play(string text)
	{
		string path = Path.GetTempFileName();
		File.WriteAllText(path, text);
		Environment.SetEnvironmentVariable("KINECT_SCENE", path);
		KinectCore.Start(KinectSyncMode.Unsynchronized);
		File.Delete(path);
	}

	public static void Await(ManualResetEventSlim done)
	{
		Assert.True(done.Wait(5000), "the stand-in never completed the request");
	}
}
