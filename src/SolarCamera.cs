/*
 * Wraps one camera. Switching IsStereo on clones it into Left and Right under the same parent and
 * disables it, and switching off destroys the clones and re-enables it. Cameras yields whichever
 * set is active.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SolarCamera {

	private bool _isStereo;

	public SolarCamera(Camera plainCamera) {
		MainCameras = new Camera[] { plainCamera };
		// Both stereo slots stay null until stereo is turned on.
		StereoCameras = new Camera[2];
	}

	public IEnumerable<Camera> Cameras {
		get {
			return IsStereo ? StereoCameras : MainCameras;
		}
	}

	public bool IsStereo {
		get { return _isStereo; }
		set {
			// Acting only on a change keeps repeated sets from creating extra clones or destroying
			// cleared slots.
			if (_isStereo != value) {
				_isStereo = value;
				if (_isStereo) {
					TurnStereoOn();
				} else {
					TurnStereoOff();
				}
			}
		}
	}

	public Camera Main {
		get { return MainCameras[0]; }
	}

	public Camera Left {
		get { return StereoCameras[0]; }
		private set { StereoCameras[0] = value; }
	}

	public Camera Right {
		get { return StereoCameras[1]; }
		private set { StereoCameras[1] = value; }
	}

	/// <summary>
	/// Switches to stereo mode
	/// </summary>
	private void TurnStereoOn() {
		Left = CreateCamera(Main, "Left");
		Right = CreateCamera(Main, "Right");

		Main.enabled = false;
	}

	/// <summary>
	/// Switches from stereo mode
	/// </summary>
	private void TurnStereoOff() {
		// The target texture is detached before destroying, and each slot is cleared at once.
		Left.targetTexture = null;
		GameObject.Destroy(Left.gameObject);
		Left = null;

		Right.targetTexture = null;
		GameObject.Destroy(Right.gameObject);
		Right = null;

		Main.enabled = true;
	}

	/// <summary>
	/// Copies given camera and give it a name with suffix `nameSuffix`
	/// </summary>
	private Camera CreateCamera(Camera original, string nameSuffix) {
		var camera = new GameObject(original.name + nameSuffix).AddComponent<Camera>();
		camera.gameObject.transform.parent = original.gameObject.transform.parent;
		camera.CopyFrom(original);
		camera.gameObject.layer = original.gameObject.layer;
		return camera;
	}

	private Camera[] MainCameras { get; set; }

	private Camera[] StereoCameras { get; set; }
  }
