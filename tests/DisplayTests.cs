using System;
using System.IO;
using Evrerel.SolarWalk;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// A second display: ExternalScreenManager follows Display.onDisplaysUpdated, moves the cameras
	/// to a texture of the display's size and back; stereo TV makes the eye pairs on that texture.
	/// </summary>
	public class DisplayTests : IDisposable
	{
		public DisplayTests()
		{
			Player.Reset();
			Debug.unityLogger.logEnabled = false;
			Player.SetPaths(Directory.CreateTempSubdirectory().FullName);
		}

		// The manager's state is static: leave it with one display for the next test.
		public void Dispose()
		{
			Display.Disconnect();
		}

		static CameraManager StartMain()
		{
			Fingers.StartMain(7);
			return SolarSystem.Instance.SolarCameraManager;
		}

		[Fact]
		public void ADisplayTakesTheSceneCamerasUntilItIsRemoved()
		{
			CameraManager cameras = StartMain();
			Display.Connect(1920, 1080);
			Assert.Equal(ScreenStatus.External, States.screenStatus);
			Assert.Same(ExternalScreenManager.externalTexture, cameras.MainCamera.targetTexture);
			Assert.Equal(1920, cameras.HudCamera.pixelWidth);
			Assert.Null(cameras.InterfaceCamera.targetTexture);
			Assert.Same(ExternalScreenManager.externalTexture, ExternalScreenManager.deviceTextureScript.activeTexture);

			Display.Disconnect();
			Assert.Equal(ScreenStatus.Primary, States.screenStatus);
			Assert.Null(ExternalScreenManager.externalTexture);
			Assert.Null(ExternalScreenManager.deviceCamera);
			Assert.Null(cameras.MainCamera.targetTexture);
			Assert.Equal(1280, cameras.HudCamera.pixelWidth);
		}

		[Fact]
		public void StereoTvMakesEyePairsOnTheDisplayAndEndsWithIt()
		{
			CameraManager cameras = StartMain();
			Display.Connect(1920, 1080);
			States.displayMode = States.DisplayMode.StereoTV;
			cameras.UpdateDisplayMode();
			Assert.True(cameras.IsStereoTV);
			Assert.False(cameras.MainCamera.enabled);
			StereoTVCameras tv = cameras.GetComponent<StereoTVCameras>();
			Assert.Same(tv.LeftTexture, cameras.Main.Left.targetTexture);
			Assert.Equal(cameras.StarCamera.projectionMatrix, cameras.Main.Left.projectionMatrix);
			Assert.Same(tv.RightTexture, cameras.Hud.Right.targetTexture);
			Assert.Same(tv.LeftTexture, ExternalScreenManager.deviceTextureScript.activeTexture);
			Assert.Equal(1 << LayerMask.NameToLayer("HudL"), cameras.Hud.Left.cullingMask);
			Transform earthL = SolarSystem.Instance.AllPlanets.Find(p => p.name == "earth").Hud.transform.Find("targetL");
			Assert.Equal(LayerMask.NameToLayer("HudL"), earthL.gameObject.layer);
			Player.Frame();

			// Without the display the mode falls back to plain and the pairs go.
			Display.Disconnect();
			Assert.Equal(States.DisplayMode.Plain, States.displayMode);
			Assert.False(cameras.IsStereoTV);
			Assert.True(cameras.MainCamera.enabled);
			Assert.Null(cameras.Main.Left);
		}

		[Fact]
		public void TouchesMapOntoTheCroppedTexture()
		{
			Player.Boot();
			// Same shape, 1.5 times larger: a plain scale.
			Display.Connect(1920, 1080);
			Assert.Equal(new Vector2(960, 540), ExternalScreenManager.ConvertPosition(new Vector2(640, 360)));
			Assert.Equal(new Vector2(1920, 1080), ExternalScreenManager.ConvertPosition(new Vector2(1280, 720)));
			// A square display on the 1280x720 device: the device shows rows 224 to 800 of it.
			Display.Disconnect();
			Display.Connect(1024, 1024);
			Assert.Equal(new Vector2(0, 224), ExternalScreenManager.ConvertPosition(Vector2.zero));
			Assert.Equal(new Vector2(1024, 800), ExternalScreenManager.ConvertPosition(new Vector2(1280, 720)));
		}
	}
}
