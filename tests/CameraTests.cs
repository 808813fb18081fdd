/*
 * Exercises KinectCamera and KinectImageStream after Scene.Play has started the sensor: property
 * batches, depth-to-colour pixel mapping, elevation limits, asynchronous tilt requests and image
 * streams. It also tests KinectSpeech grammar matching. Requests that answer through a callback
 * are awaited with Scene.Await, and a second request while one is pending is expected to be
 * refused.
 */
using System;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

public class CameraTests
{
	/// <summary>
	/// Tagged Sensor=off so it can be picked out by trait; Create is expected to return null while
	/// no scene has started the sensor.
	/// </summary>
	[Fact, Trait("Sensor", "off")]
	public void NoImageStreamBeforeTheSensorRuns()
	{
		Assert.Null(KinectImageStream.Create(KinectImageStreamType.Color));
	}

	[Fact]
	public void PropertiesAndExposureRegion()
	{
		// Begin succeeds once and fails while a batch is already open. End likewise succeeds once,
		// and the values set inside the batch are read back after it closes.
		Assert.True(KinectCamera.SynchronizePropertyChangesBegin());
		Assert.False(KinectCamera.SynchronizePropertyChangesBegin());
		KinectCameraPropertyValue value;
		float gain;
		Rect region = new Rect { x = 1, y = 2, width = 30, height = 40 };
		Assert.False(KinectCamera.GetProperty(KinectCameraType.Depth, KinectCameraProperty.AutoWhiteBalance, out value));
		Assert.True(KinectCamera.SetProperty(KinectCameraType.Color, KinectCameraProperty.AutoExposure, KinectCameraPropertyValue.On));
		Assert.True(KinectCamera.SetPropertyF(KinectCameraType.Depth, KinectCameraPropertyF.Gain, 2.5f));
		Assert.True(KinectCamera.SetExposureRegionOfInterest(KinectCameraType.Color, region));
		Assert.True(KinectCamera.SynchronizePropertyChangesEnd());
		Assert.False(KinectCamera.SynchronizePropertyChangesEnd());

		Assert.True(KinectCamera.GetProperty(KinectCameraType.Color, KinectCameraProperty.AutoExposure, out value));
		Assert.Equal(KinectCameraPropertyValue.On, value);
		Assert.True(KinectCamera.GetPropertyF(KinectCameraType.Depth, KinectCameraPropertyF.Gain, out gain));
		Assert.Equal(2.5f, gain);
		Rect kept;
		Assert.True(KinectCamera.GetExposureRegionOfInterest(KinectCameraType.Color, out kept));
		Assert.Equal(region, kept);
	}

	[Fact]
	public void DepthPixelToColourPixel()
	{
		int x, y;
		// The colour pixel here is double the depth pixel, (10, 20) giving (20, 40), and a depth
		// of 0 cannot be mapped.
		Assert.True(KinectCamera.GetColorPixelCoordinatesFromDepthPixel(10, 20, 1500, out x, out y));
		Assert.Equal(20, x);
		Assert.Equal(40, y);
		Assert.False(KinectCamera.GetColorPixelCoordinatesFromDepthPixel(10, 20, 0, out x, out y));

		KinectImageViewArea area = new KinectImageViewArea { DigitalZoom = 1, CenterX = 100, CenterY = 50 };
		Assert.True(KinectCamera.SetColorImageViewArea(area));
		KinectImageViewArea kept;
		Assert.True(KinectCamera.GetColorImageViewArea(out kept));
		Assert.Equal(area, kept);
		Assert.True(KinectCamera.GetColorPixelCoordinatesFromDepthPixelEx(kept, 100, 60, 1000, out x, out y));
		Assert.Equal(200, x);
		Assert.Equal(140, y);
	}

	[Fact]
	public void ElevationAngleWithinItsRange()
	{
		int angle;
		uint moving;
		// ElevationMax itself is accepted while one step outside either end is refused, and the
		// read-back angle is still ElevationMax, so a refused set leaves the angle as it was.
		Assert.True(KinectCamera.SetElevationAngle(KinectCamera.ElevationMax));
		Assert.False(KinectCamera.SetElevationAngle(KinectCamera.ElevationMax + 1));
		Assert.False(KinectCamera.SetElevationAngle(KinectCamera.ElevationMin - 1));
		Assert.True(KinectCamera.GetElevationAngle(out angle, out moving));
		Assert.Equal(KinectCamera.ElevationMax, angle);
		Assert.Equal(0u, moving);
	}

	[Fact]
	public void TiltRequestsReachTheirHandlers()
	{
		// The two skeletons in this scene become the two objects GetTiltObjects reports, alongside
		// the elevation set just before.
		Scene.Play("skeleton 0 1 0 0 0 0 2\nskeleton 1 2 0 0 0 0 3\nframe\n");
		KinectCamera.SetElevationAngle(5);
		var done = new ManualResetEventSlim();
		KinectTiltObjects result = new KinectTiltObjects();
		Assert.True(KinectCamera.GetTiltObjects(objects => { result = objects; done.Set(); }));
		Assert.True(KinectCamera.IsTiltBusy());
		Assert.False(KinectCamera.GetTiltObjects(objects => Assert.Fail("a refused request was answered")));
		Scene.Await(done);
		Assert.Equal(2u, result.ObjectCount);
		Assert.Equal(5, result.ElevationAngle);

		done.Reset();
		// A head space just above TiltHeadSpaceMax is refused at once, so its null callback is
		// never needed.
		Assert.False(KinectCamera.AdjustTilt(0, KinectCamera.TiltHeadSpaceMax + 0.1f, KinectCamera.TiltDefaultFarSpaceDistance, 2, result, null));
		Assert.True(KinectCamera.AdjustTilt(0, KinectCamera.TiltHeadSpaceUpperBody, KinectCamera.TiltDefaultFarSpaceDistance, 2,
			result, objects => done.Set()));
		Scene.Await(done);
	}

	[Fact]
	public void ImageStreams()
	{
		Scene.Play("frame\n");
		KinectImageStream color = KinectImageStream.Create(KinectImageStreamType.Color);
		KinectImageStream depth = KinectImageStream.Create(KinectImageStreamType.Depth);
		Assert.Equal(KinectImageStreamResolution.Res640x480, color.Resolution);
		Assert.Equal(KinectImageStreamResolution.Res320x240, depth.Resolution);
		Assert.NotNull(color.GetTexture());
		// GetTexture hands back the same texture object on each call, and Dispose may be called
		// twice.
		Assert.Same(color.GetTexture(), color.GetTexture());
		color.Dispose();
		color.Dispose();
		depth.Dispose();
	}

	[Fact]
	public void SpeechFromGrammarToPhrase()
	{
		string grammar = Path.GetTempFileName();
		File.WriteAllText(grammar, "play the game\nquit now\n");
		uint heardGrammar = 0;
		string phrase = null;
		float confidence = 0;
		KinectSpeech.OnRecognitionEvent = id => heardGrammar = id;
		KinectSpeech.OnRecognitionPhrase = (text, level) => { phrase = text; confidence = level; };

		KinectSpeech.SetEnabled(false);
		Assert.False(KinectSpeech.SetStarted(true));
		Assert.True(KinectSpeech.SetEnabled(true));
		Assert.True(KinectSpeech.SetStarted(true));
		Assert.True(KinectSpeech.SetLanguage(KinectSpeechLanguage.EnglishGB));
		Assert.False(KinectSpeech.LoadGrammarFile(grammar + ".missing", 2));
		Assert.True(KinectSpeech.LoadGrammarFile(grammar, 3));
		// The expected numbers fit a confidence equal to the share of a phrase's words heard. With
		// a 0.6 floor, 'quit' covers half of 'quit now' and is dropped. 'please PLAY game' matches
		// play and game regardless of case, two of the three words in 'play the game', which gives
		// 2/3 and grammar id 3.
		KinectSpeech.SetMinimumConfidenceLevel(0.6f);

		KinectSpeech.Emulate("quit", 0);
		Assert.Null(phrase);
		KinectSpeech.Emulate("please PLAY game", 0);
		Assert.Equal(3u, heardGrammar);
		Assert.Equal("play the game", phrase);
		Assert.Equal(2f / 3, confidence, 4);
	}
}
