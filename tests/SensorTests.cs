/*
 * Tests KinectCore's start-up and frame events, and KinectSkeleton's data, tracking choice,
 * settings and coordinate transforms. Each test plays a small scene. Where a test changes the
 * pause delay, it sets it back to 0 so later tests see every pause.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class SensorTests
{
	[Fact, Trait("Sensor", "off")]
	public void BeforeStartTheSensorIsOff()
	{
		// Before any start the status reads 1 and KinectCore is not initialized; once a scene has
		// played, it reads 0.
		Assert.Equal(1u, KinectCore.GetSensorStatus());
		Assert.False(KinectCore.IsInitialized());
	}

	[Fact]
	public void StartPlaysTheSceneWithItsEvents()
	{
		int frames = 0;
		var paused = new List<uint>();
		var bound = new List<uint>();
		KinectCore.OnNewFrameEvent = () => frames++;
		KinectCore.OnPauseGesture = paused.Add;
		KinectCore.OnNuiBindingChanged = bound.Add;
		KinectCore.DelayPauseGesture(0);

		// Text after # on a scene line is expected to be ignored. The pause and binding events
		// land between the two frames, and DelayPauseGesture(0) above lets the pause through.
		Scene.Play("skeleton 0 7 0 0 0 1 2\nframe\npause 7  # raised after the second frame\nbinding 1\nframe\n");

		Assert.True(KinectCore.IsInitialized());
		Assert.Equal(0u, KinectCore.GetSensorStatus());
		Assert.Equal(2, frames);
		Assert.Equal(new uint[] { 7 }, paused);
		Assert.Equal(new uint[] { 1 }, bound);
		Assert.InRange(KinectCore.GetMillisecondsPassedSinceLastSkeletonUpdate(), 0u, 5000u);
		Assert.True(KinectCore.ShowTroubleshooterUI());
	}

	[Fact]
	public void APauseInsideTheDelayIsDropped()
	{
		var paused = new List<uint>();
		KinectCore.OnPauseGesture = paused.Add;
		KinectCore.DelayPauseGesture(50);
		try
		{
			// With a delay of 50 the first pause is dropped and the second, after a frame, is
			// kept. The finally block resets the delay even if playing fails.
			Scene.Play("pause 1\nframe\npause 2\nframe\n");
		}
		finally
		{
			KinectCore.DelayPauseGesture(0);
		}
		Assert.Equal(new uint[] { 2 }, paused);
	}

	[Fact]
	public void SkeletonDataFollowsTheTrackedChoice()
	{
		Scene.Play("skeleton 0 11 1 5 0.1 0.2 2\njoint 0 7 -0.3 0.1 1.9\nskeleton 2 12 2 0 0 0 3\nskeleton 3 13 3 0 0 0 4\n" +
			"floor 0 1 0 0.7\ngravity 0 -1 0\nframe\n");

		KinectSkeletonData first = KinectSkeleton.GetSkeletonData(0);
		Assert.Equal(11u, first.trackingId);
		Assert.Equal(1u, first.userIndex);
		Assert.Equal(5u, first.enrollmentIndex);
		Assert.Equal(2f, first.position.z);
		Assert.Equal(-0.3f, first.skeletonPositions[7].x);
		Assert.Equal(KinectSkeletonPositionTrackingState.Tracked, first.skeletonPositionTrackingState[7]);
		Assert.Equal(KinectSkeletonPositionTrackingState.NotTracked, first.skeletonPositionTrackingState[0]);
		Assert.Equal(KinectSkeleton.InvalidTrackingId, KinectSkeleton.GetSkeletonData(1).trackingId);
		Assert.Equal(KinectSkeletonTrackingState.Tracked, first.trackingState);
		Assert.Equal(KinectSkeletonTrackingState.Tracked, KinectSkeleton.GetSkeletonData(2).trackingState);
		Assert.Equal(KinectSkeletonTrackingState.PositionOnly, KinectSkeleton.GetSkeletonData(3).trackingState);

		// By default slots 0 and 2 are Tracked and slot 3 only PositionOnly. Choosing id 13 moves
		// Tracked to slot 3 and drops slot 0 to PositionOnly, while an unknown id 99 makes the
		// call fail.
		Assert.True(KinectSkeleton.SetTrackedSkeletons(13, KinectSkeleton.InvalidTrackingId));
		Assert.Equal(KinectSkeletonTrackingState.PositionOnly, KinectSkeleton.GetSkeletonData(0).trackingState);
		Assert.Equal(KinectSkeletonTrackingState.Tracked, KinectSkeleton.GetSkeletonData(3).trackingState);
		Assert.False(KinectSkeleton.SetTrackedSkeletons(99, 11));

		Assert.Equal(0.7f, KinectSkeleton.GetFloorClipPlane().w);
		Assert.Equal(-1f, KinectSkeleton.GetNormalToGravity().y);
	}

	[Fact]
	public void SkeletonSettingsAreKept()
	{
		// Each setter is run with both values, so a getter that only returns its default fails one
		// pass.
		foreach (bool on in new[] { true, false })
		{
			KinectSkeleton.SetSmoothingSkeleton(on);
			KinectSkeleton.SetTiltCorrection(!on);
			KinectSkeleton.SetSensorOffsetCorrection(on);
			KinectSkeleton.SetHandRefinement(!on);
			Assert.Equal(on, KinectSkeleton.IsSmoothingSkeleton());
			Assert.Equal(!on, KinectSkeleton.IsTiltCorrecting());
			Assert.Equal(on, KinectSkeleton.IsSensorOffsetCorrecting());
			Assert.Equal(!on, KinectSkeleton.GetHandRefinement());
		}
	}

	[Fact]
	public void DepthPixelToSkeletonPointAndBack()
	{
		Vector3 point = KinectSkeleton.TransformDepthImageToSkeleton(260, 20, 2000);
		Assert.Equal(2f, point.z);
		// A depth of 2000 gives z 2, and x and y are each 100 × 2 / 285.63 ≈ 0.7002.
		Assert.Equal(100 * 2f / 285.63f, point.x, 4);
		Assert.Equal(100 * 2f / 285.63f, point.y, 4);

		float x, y;
		KinectSkeleton.TransformSkeletonToDepthImage(point, out x, out y);
		Assert.Equal(260f, x, 2);
		Assert.Equal(20f, y, 2);

		int pixelX, pixelY;
		ushort depth;
		point.x += 0.004f;
		// At z 2 and the same scale, adding 0.004 to x moves it about 0.57 pixel, to about 260.57.
		// The expected 261 means the pixel is rounded, not truncated.
		KinectSkeleton.TransformSkeletonToDepthImageValue(point, out pixelX, out pixelY, out depth);
		Assert.Equal(261, pixelX);
		Assert.Equal(20, pixelY);
		Assert.Equal(2000, depth);
	}
}
