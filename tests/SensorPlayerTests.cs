/*
 * Covers per-player sensor features: head orientation, identity, wave detection, hand cursors,
 * fitness tracking, microphone samples and gesture databases. Each is driven by a scene played
 * through Scene.Play. TestGesture is the type KinectGesture.Load is expected to find from a
 * database file named TestGesture.bin. Its two static methods record that Start and Stop reached
 * it, and FRAME is the layout each gesture result is read back as.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// The game's gesture type that KinectGesture.Load finds by the database file's name.
/// </summary>
public static class TestGesture
{
	public static UInt32[] DIGEST = { 1, 2 };
	public static UInt32 SIGNATURE = 0x47;
	public static bool Initialized, Terminated;

	public static void INITIALIZE_NUI_GESTURE_FRAME() { Initialized = true; }
	public static void TERM_NUI_GESTURE_FRAME() { Terminated = true; }

	/// <summary>
	/// Sequential layout of two 32-bit ints, so each result pointer is read as 8 bytes with A
	/// first.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct FRAME
	{
		public Int32 A;
		public Int32 B;
	}
}

public class SensorPlayerTests
{
	/// <summary>
	/// Tagged Sensor=off: before any scene starts the sensor, hand cursors cannot start and the
	/// arms pointer is zero.
	/// </summary>
	[Fact, Trait("Sensor", "off")]
	public void HandCursorsWaitForTheSensor()
	{
		Assert.False(KinectHandles.Start());
		Assert.Equal(IntPtr.Zero, KinectHandles.GetArmsPtr());
	}

	[Fact]
	public void HeadOrientationAndIdentity()
	{
		Scene.Play("head 1 21 2 0.1 0.2 0.3\nidentity 21 1 6 2\nframe\n");

		KinectHeadOrientationData head = KinectHeadOrientation.GetHeadOrientationData(1);
		Assert.Equal(21u, head.trackingId);
		Assert.Equal(KinectHeadOrientationQuality.Occluded, head.qualityFlags);
		Assert.Equal(0.3f, head.orientation.z);

		uint flags;
		KinectAutoIdentityPlayerState state;
		// Tracking id 21 from the identity line shows intent to play, quality flags 6 and the
		// Identified state. Id 22 never appeared, so GetPlayerState fails for it.
		Assert.True(KinectIdentity.DetectedIntentToPlay(21));
		Assert.True(KinectIdentity.GetQualityFlags(21, out flags));
		Assert.Equal(6u, flags);
		Assert.True(KinectIdentity.GetPlayerState(21, out state));
		Assert.Equal(KinectAutoIdentityPlayerState.Identified, state);
		Assert.False(KinectIdentity.GetPlayerState(22, out state));
		KinectIdentity.SetPaused(true);
		Assert.True(KinectIdentity.IsPaused());
	}

	[Fact]
	public void WaveStateAndOwner()
	{
		Scene.Play("wave 21 0.2 1 0.9 0\nwave 22 0.5 0 0 1\nframe\n");
		KinectWavePlayerState first, second;
		// SetEnabled(false) itself succeeds, but GetState fails while wave detection is off.
		Assert.True(KinectWave.SetEnabled(false));
		Assert.False(KinectWave.GetState(out first, out second));

		KinectWave.SetEnabled(true);
		Assert.True(KinectWave.GetState(out first, out second));
		Assert.Equal(21u, first.TrackingId);
		Assert.Equal(0.9f, first.RightHandProgress);
		Assert.True(first.LeftHandLastMotionToLeft);
		Assert.False(first.RightHandLastMotionToLeft);
		Assert.True(second.RightHandLastMotionToLeft);

		uint owner;
		float progress;
		Assert.True(KinectWave.GetGestureOwnerProgress(out owner, out progress));
		Assert.Equal(21u, owner);
		Assert.Equal(0.9f, progress);
	}

	[Fact]
	public void HandCursorsAndHandData()
	{
		Scene.Play("skeleton 1 31 0 0 0 0 2\njoint 1 7 -0.4 0.1 2\njoint 1 11 0.4 0.2 2\nframe\n");
		Assert.True(KinectHandles.Start());
		KinectHandles.SetSkeletonIndex(1);
		IntPtr arms = KinectHandles.GetArmsPtr();
		Assert.Equal(-0.4f, Marshal.PtrToStructure<Vector3>(arms).x);
		// The arms buffer holds Vector3 values back to back. The second one starts 12 bytes in,
		// past three 4-byte floats, and carries joint 11's y of 0.2, while the first carries joint
		// 7's x of -0.4.
		Assert.Equal(0.2f, Marshal.PtrToStructure<Vector3>(arms + 12).y);

		KinectHandlesTuningParamsGlobal tuning;
		Assert.True(KinectHandles.GlobalGetDefaultTuningParam(out tuning));
		tuning.Sensitivity += 1;
		Assert.True(KinectHandles.GlobalSetTuningParams(tuning));
		KinectHandlesTuningParamsGlobal kept;
		Assert.True(KinectHandles.GlobalGetTuningParams(out kept));
		Assert.Equal(tuning.Sensitivity, kept.Sensitivity);

		KinectHandSpecificData right = KinectSkeleton.GetHandSpecificData(1, KinectHand.Right);
		Assert.Equal(0.4f, right.position.x);
		Assert.Equal(KinectSkeletonPositionTrackingState.Tracked, right.trackingState);
		// Slot 0 has no skeleton in this scene, so its hand reads as NotTracked.
		Assert.Equal(KinectSkeletonPositionTrackingState.NotTracked, KinectSkeleton.GetHandSpecificData(0, KinectHand.Left).trackingState);
	}

	[Fact]
	public void FitnessLevelsThenTheSummary()
	{
		Assert.True(KinectFitness.SetBodyProfileRecord(0, 1.8f, 70, 1990, KinectGender.Male));
		float height, weight;
		ushort year;
		KinectGender gender;
		Assert.True(KinectFitness.GetBodyProfileRecord(0, out height, out weight, out year, out gender));
		Assert.Equal(KinectGender.Male, gender);

		Scene.Play("skeleton 0 41 0 0 0 0 2\nmet 41 4\nframe\n");
		// Id 42 is not in the scene; only 41, the skeleton's tracking id, can start.
		Assert.False(KinectFitness.Start(42, 0));
		Assert.True(KinectFitness.Start(41, 0));
		// Sleeping 200 ms keeps the measured time at least 200 ms, which the range below relies
		// on.
		Thread.Sleep(200);
		float met;
		uint ms, joules;
		Assert.True(KinectFitness.GetFitnessLevels(41, out met, out ms, out joules));
		Assert.Equal(4f, met);
		Assert.InRange(ms, 200u, 5000u);
		// Joules are MET × weight × hours × 4184. At 200 ms that is 4 × 70 × 200 / 3600000 ≈
		// 0.01556, and times 4184 it is 65.08, rounded to 65.
		Assert.Equal(Math.Round(4 * 70 * ms / 3600000.0 * 4184), joules);
		Assert.True(KinectFitness.Stop(41));

		DateTime time;
		uint seconds;
		Assert.True(KinectFitness.GetOverallSummary(0, out time, out met, out seconds, out joules));
		Assert.InRange(time, DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
		Assert.Equal(4f, met);
		Assert.True(KinectFitness.GetCurrentTitleSummary(0, out time, out met, out seconds, out joules));
	}

	[Fact]
	public void NoSummaryReadsAsMinValue()
	{
		DateTime time;
		float met;
		uint seconds, joules;
		// User 3 has no summary, so the call fails and the time reads DateTime.MinValue.
		Assert.False(KinectFitness.GetOverallSummary(3, out time, out met, out seconds, out joules));
		Assert.Equal(DateTime.MinValue, time);
	}

	[Fact]
	public void MicrophoneSamplesReachTheGame()
	{
		var buffers = new List<float[]>();
		KinectAudio.OnMicData = buffers.Add;
		Assert.True(KinectAudio.Start(KinectAudioType.SingleChannel));
		// A second Start while audio is running is refused.
		Assert.False(KinectAudio.Start(KinectAudioType.SingleChannel));
		Scene.Play("mic 0.5 -0.25\nframe\nframe\n");
		KinectAudio.Stop();
		Scene.Play("mic 1\nframe\n");

		// Only one buffer arrives although the first scene has two frames, and the mic line played
		// after Stop is not delivered.
		Assert.Equal(new[] { new[] { 0.5f, -0.25f } }, buffers);
	}

	[Fact]
	public void GestureResultsFromLoadToStop()
	{
		string path = Path.Combine(Path.GetTempPath(), "TestGesture.bin");
		File.WriteAllText(path, "gestures");
		var frames = new List<TestGesture.FRAME>();
		KinectGesture.OnGestureResult = data => frames.Add(Marshal.PtrToStructure<TestGesture.FRAME>(data));

		Assert.True(KinectGesture.Load(path));
		KinectGesture.Start();
		Assert.True(TestGesture.Initialized);
		Scene.Play("gesture 0100000002\nframe\n");
		// After Stop the next gesture line is not delivered. Stop has also reached
		// TERM_NUI_GESTURE_FRAME, and a further Start throws.
		KinectGesture.Stop();
		Scene.Play("gesture 03\nframe\n");

		Assert.Single(frames);
		Assert.Equal(1, frames[0].A);
		Assert.Equal(2, frames[0].B);
		Assert.True(TestGesture.Terminated);
		Assert.Throws<Exception>(() => KinectGesture.Start());
	}

	[Fact]
	public void GestureLoadNeedsTheFileAndItsType()
	{
		string path = Path.Combine(Path.GetTempPath(), "NoSuchGesture.bin");
		File.WriteAllText(path, "gestures");
		// A missing file throws FileNotFoundException. An existing file whose name matches no
		// gesture type throws ArgumentException, and Start then throws because nothing was loaded.
		Assert.Throws<FileNotFoundException>(() => KinectGesture.Load(path + ".missing"));
		Assert.Throws<ArgumentException>(() => KinectGesture.Load(path));
		Assert.Throws<Exception>(() => KinectGesture.Start());
	}
}
