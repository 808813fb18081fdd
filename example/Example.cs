using System;
using UnityEngine;

/// <summary>
/// Stands in the game's place: starts the sensor on the scene that KINECT_SCENE names and prints each tracked
/// skeleton's id and position at every new frame.
/// </summary>
static class Example
{
	static int frame;

	static void Main()
	{
		KinectCore.OnNewFrameEvent = PrintSkeletons;
		KinectCore.Start(KinectSyncMode.Unsynchronized);
	}

	static void PrintSkeletons()
	{
		Console.WriteLine("frame {0}", ++frame);
		for (uint slot = 0; slot < KinectSkeleton.LimitMaxSkeletons; slot++)
		{
			KinectSkeletonData skeleton = KinectSkeleton.GetSkeletonData(slot);
			if (skeleton.trackingState == KinectSkeletonTrackingState.Tracked)
				Console.WriteLine("  skeleton {0} at ({1:0.00}, {2:0.00}, {3:0.00})", skeleton.trackingId,
					skeleton.position.x, skeleton.position.y, skeleton.position.z);
		}
	}
}
