/*
 * Holds the main, HUD and star cameras and offers helpers for stereo side placement, projection
 * and clip planes, point rendering and render-texture targets. While
 * ExternalScreenManager.externalCamera is set, both device camera lists collapse to
 * ExternalScreenManager.deviceCamera alone.
 */
using static Evrerel.SolarWalk.States;
using System;
using System.Collections.Generic;
using UnityEngine;

public class BaseCameraManager : MonoBehaviour {
	public DisplayMode cameraManagerDisplayMode;

	public SolarCamera Main { get; protected set; }
	public SolarCamera Hud { get; protected set; }
	public SolarCamera Stars { get; protected set; }
	
	protected List<Camera> _externalCameras;
	protected List<Camera> _deviceCameras;

	/// <summary>
	/// Cameras used for blur
	/// </summary>
	public List<Camera> DeviceCamerasForBlur {
		get {
			// With no external camera this returns _externalCameras, not _deviceCameras. Otherwise
			// a fresh one-item list is built on every read.
			return ExternalScreenManager.externalCamera == null ? _externalCameras : new List<Camera> { ExternalScreenManager.deviceCamera };
		}
	}

	/// <summary>
	/// Device cameras for rendering
	/// </summary>
	public List<Camera> DeviceCameras {
		get {
			return ExternalScreenManager.externalCamera == null ? _deviceCameras : new List<Camera> { ExternalScreenManager.deviceCamera };
		}
	}

	#region Cameras
	/// <summary>
	/// HUD
	/// </summary>
	public Camera HudCamera;

	/// <summary>
	/// Star background
	/// </summary>
	public Camera StarCamera;

	/// <summary>
	/// Main camera
	/// </summary>
	public Camera MainCamera;

	public float HudCameraPixelWidth {
		get {
			return HudCamera.pixelWidth;
		}
	}

	public float HudCameraPixelHeight {
		get {
			return HudCamera.pixelHeight;
		}
	}

	#endregion

	public void SetMainCameraPoints(IEnumerable<GLPointsData> points) {
		// Main.Left and Main.Right hold cameras only while Main is in stereo mode; outside it both
		// are null.
		SetPoints(Main.Left, points);
		SetPoints(Main.Right, points);
	}

	public void SetStarCameraPoints(IEnumerable<GLPointsData> points) {
		SetPoints(Stars.Left, points);
		SetPoints(Stars.Right, points);
	}

	public static void SetPoints(Camera camera, IEnumerable<GLPointsData> points) {
		// Each call adds another GLPointRenderer component, so two calls on one camera leave two
		// renderers.
		camera.gameObject.AddComponent<GLPointRenderer>().ListPointsData.AddRange(points);
	}

	public static void UpdateSideCamera(GameObject camera, GameObject baseCamera, float distanceBetweenCameras, Vector3 camerasFocalPosition, Vector3 UpVector, bool isLeftSide) {
		// Offsets along the base camera's local X axis. With distance 0.5, the left camera sits
		// 0.5 units to its left and the right camera 0.5 to its right, then each turns to the
		// shared focal point.
		camera.transform.position = baseCamera.transform.position + 
			baseCamera.transform.TransformDirection((isLeftSide ? -distanceBetweenCameras : distanceBetweenCameras), 0, 0);
		camera.transform.LookAt(camerasFocalPosition, UpVector);
	}

	public static void UpdateCameraView(Camera camera, Matrix4x4 matrixMain, float zNear, float zFar) {
		camera.projectionMatrix = matrixMain;
		camera.nearClipPlane = zNear;
		camera.farClipPlane = zFar;
	}

	protected static void SetSizeChangedForCamera(GameObject camera, Action<GameObject, int, int> onSizeChanged) {
		var sizeChangedScript = camera.GetComponent<CameraSizeChanged>();
		// Each call adds another handler. Check runs after subscribing, so any size report it
		// raises already reaches onSizeChanged.
		sizeChangedScript.onSizeChanged += (width, height) => { onSizeChanged(camera, width, height); };
		sizeChangedScript.Check();
	}

	public void UpdateExternalCameras(RenderTexture texture) {
		foreach (var camera in _externalCameras) {
			camera.targetTexture = texture;
			// Resetting aspect and matrices drops any projection set through UpdateCameraView, so
			// the camera recomputes them for the new target.
			camera.ResetAspect();
			camera.ResetProjectionMatrix();
			camera.ResetWorldToCameraMatrix();
		}
	}

	public void UpdateDeviceCameras(RenderTexture texture) {
		foreach (var camera in DeviceCameras) {
			camera.targetTexture = texture;
			camera.ResetAspect();
			camera.ResetProjectionMatrix();
			camera.ResetWorldToCameraMatrix();
		}
	}
}
