/*
 * Drives the cameras of a solar-system view. Awake looks up the main, HUD, interface, sky, star
 * and star-label cameras by scene path and wraps several of them in SolarCamera. It also derives
 * field-of-view trigonometry that later feeds the distance and projection math. The camera's place
 * is kept as the angles Alpha and Theta plus Distance. Callers fill MainPosition and MainRotation,
 * and UpdateCameras pushes them to the transforms, placing left and right eye cameras around a
 * convergence point in the stereo modes. UpdateDisplayMode swaps between the normal, anaglyph and
 * stereo-TV setups, keeping _externalCameras and _deviceCameras in step. SetZNear rebuilds the
 * projection matrices whenever the orientation changes or a mode is switched on.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Evrerel.Interface;
using Evrerel.MathLib;
using Evrerel.SolarWalk;

using lib;

public class CameraManager : BaseCameraManager
{
	/// <summary>
	/// Queried by IsPlanetMode; while no delegate is assigned, planet mode is assumed.
	/// </summary>
	public delegate bool PlanetModeDelegate ();

	/// <summary>
	/// Used in place of MAX_CAMERA_DISTANCE when vertex programs are unsupported; this one applies
	/// in orrery mode and the next one otherwise.
	/// </summary>
	private const float MAX_CAMERA_DISTANCE_OLD_DEVICE_ORRERY = 30000.0f;

	private const float MAX_CAMERA_DISTANCE_OLD_DEVICE_PROPOTIONAL = 3000000.0f;


	/// <summary>
	/// Distance ceiling in planet mode on capable devices; also the divisor that spreads Distance
	/// over 0..1 for the stereo-TV star focus.
	/// </summary>
	public const float MAX_CAMERA_DISTANCE = 200000000000000.0f;

	/// <summary>
	/// Scales the object radius to get the atlas-mode minimum distance, so a radius of 100 gives
	/// 105.
	/// </summary>
	private const float MIN_DISTANCE_ATLAS_COEFFICIENT = 1.05f;
	
	public PlanetModeDelegate PlanetMode;

	public Transform MainCameraTransform { get; private set; }

	public Vector3 MainCameraForward { get; private set; }

	public SolarCamera Sky { get; private set; }

	/// <summary>
	/// The anaglyph eye cameras exist only while anaglyph mode is on: TurnAnaglyphOn creates them,
	/// and TurnAnaglyphOff destroys them and sets these fields back to null.
	/// </summary>
	public Camera LeftAnaglyphMainCamera;
	public Camera RightAnaglyphMainCamera;

	// Camera to render interface elements and buttons
	public Camera InterfaceCamera;

	// Camera to render the sky and stars (level 2 & 3)
	public Camera SkyCamera;

	// Camera to render star labels
	public Camera StarLabelCamera;

	public float Alpha;							// Angle around the vertical (y) axis
	public float Theta;							// Angle above the horizontal (xz) plane
	
	public float Distance;						// From the origin.
	/// <summary>
	/// Natural log of Distance, written by UpdateInfoAnimation, which then sets Distance to its
	/// exponent.
	/// </summary>
	public float DistanceLn;
	/// <summary>
	/// Progress of the info animation. This class only resets it to 0; UpdateInfoAnimation eases
	/// it, and Mathf.Lerp clamps the eased value to 0..1.
	/// </summary>
	public float AnimatedDistance;
	/// <summary>
	/// Log-space endpoints, so the animation zooms by equal ratios rather than equal steps.
	/// </summary>
	private float _animatedDistanceLnStart;
	private float _animatedDistanceLnEnd;

	// Current Up vector
	public Vector3 MainUp;
	/// <summary>
	/// Target pose that UpdateCameras copies onto the camera transforms; nothing here derives it
	/// from Alpha, Theta or Distance.
	/// </summary>
	public Quaternion MainRotation;
	public Vector3 MainPosition;

	public Vector3 UpdatedPosition;

	public float PreviousAlpha;
	public float PreviousTheta;
	public float PreviousDistance;
	public Vector3 PreviousUp;

	/// <summary>
	/// Tan of half the vertical field of view. InverseTangent and InverseSin are its reciprocal and
	/// 1/sin of the same angle; InverseSin feeds GetDistanceToObjectByScreenSize.
	/// </summary>
	public float Tangent { get; private set; }
	public float InverseTangent { get; private set; }
    public float InverseSin { get; private set; }

    // What the camera's near vewing plane is
    public float ZNear { get; private set; }

	public float InfoRotation;

	public float InfoRotationCoefficient;

	public bool IsStereoTV { get; private set;}
	/// <summary>
	/// Holds the left and right stereo-TV render textures. It exists only if an external texture
	/// was present when stereo TV was switched on.
	/// </summary>
	private StereoTVCameras stereoTVRenderObject;


	/// <summary>
	/// Caps the stereo convergence distance in UpdateCameras.
	/// </summary>
	public float MaxFocusPointsDistance { get; set; }  // Could be set by other manager

	/// <summary>
	/// Distance at which the focused object fills its target share of the screen; outside planet
	/// mode it also acts as MaxDistance.
	/// </summary>
	public float OptimalDistance { get; private set; }


	/// <summary>
	/// MainToHud is built in Awake. LeftToHud and RightToHud exist only while stereo TV is on.
	/// </summary>
	private ConvertWorldToScreen MainToHud{ get; set; }
	private ConvertWorldToScreen LeftToHud{ get; set; }
	private ConvertWorldToScreen RightToHud{ get; set; }

	private float _minDistance;
	private float _maxDistance;
	private float _minDistanceAtlas;

	/// <summary>
	/// Minimal distance camera could be from object
	/// </summary>
	public float MinDistance
	{
		get
		{
			// In planet mode the minimum comes from UpdateDistanceLimits, otherwise from
			// UpdateMinDistance.
			return IsPlanetMode ? _minDistance : _minDistanceAtlas;
		}
	}

	/// <summary>
	/// Maximal distance camera could be from object
	/// </summary>
	public float MaxDistance
	{
		get
		{
			// Outside planet mode the camera can't back off past OptimalDistance.
			return IsPlanetMode ? _maxDistance : OptimalDistance;
		}
	}

	private PanelManager panelManager;

	public bool IsPlanetMode
	{
		get
		{
			if (PlanetMode != null)
				return PlanetMode ();
			return true;
		}
	}

	public Vector3 PositionFromAlphaTheta
	{
		get
		{
			// Spherical to Cartesian. Alpha 0, Theta 0 gives (0, 0, Distance), and Theta π/2 gives
			// (0, Distance, 0). Because sin(-Alpha) is used, Alpha π/2 gives (-Distance, 0, 0).
			float phiCos = Mathf.Cos (Theta);
			return new Vector3 (
					Mathf.Sin (-Alpha) * phiCos,
					Mathf.Sin (Theta),
					Mathf.Cos (-Alpha) * phiCos
				) * Distance;
		}
	}

	#region Events

	public event Action StereoAnaglyphChanged;

	public event Action<bool> StereoTVChanged;

	#endregion

	#region UnityEvents

	private void Awake ()
	{
		Debug.Log ("CameraManager: AWAKE");

		// Projection width depends on the screen aspect, so the matrices are rebuilt on every
		// orientation change.
		Orientation.Instance.OrientationChanged += SetZNear;
		// Each lookup assumes the object exists; if one is missing, the GetComponent call that
		// follows throws a NullReferenceException.
		panelManager = GameObject.Find ("PanelManager").GetComponent<PanelManager> ();

		var mc = GameObject.Find ("/SolarAnimator/MainCamera");
		MainCamera = mc.GetComponent<Camera> ();
		Main = new SolarCamera (MainCamera);
		MainCameraTransform = MainCamera.transform;

		var hud = GameObject.Find ("/HudCamera");
		HudCamera = hud.GetComponent<Camera> ();
		Hud = new SolarCamera (HudCamera);

		var ic = GameObject.Find ("/InterfaceCamera");
		InterfaceCamera = ic.GetComponent<Camera> ();


		var sky = GameObject.Find ("/SkyCamera");
		SkyCamera = sky.GetComponent<Camera> ();
		Sky = new SolarCamera (SkyCamera);

		var star = GameObject.Find ("/StarCamera");
		StarCamera = star.GetComponent<Camera> ();
		Stars = new SolarCamera (StarCamera);
		
		var starLabel = GameObject.Find ("/StarLabelCamera");
		StarLabelCamera = starLabel.GetComponent<Camera> ();

		// Half of the vertical field of view, in radians. For a 60° camera this is 30°, giving
		// Tangent ≈ 0.577, InverseTangent ≈ 1.732 and InverseSin = 2.
		float fieldOfView = MainCamera.fieldOfView * Mathf.Deg2Rad / 2.0f;
		
		Tangent = Mathf.Tan (fieldOfView);
		InverseTangent = 1.0f / Tangent;
		InverseSin = 1.0f / Mathf.Sin( fieldOfView );
		
		// Default near plane; nothing is applied to the cameras until SetZNear runs.
		ZNear = 0.1f;

		MainUp = Vector3.up;
		MainRotation = Quaternion.identity;

		InfoRotationCoefficient = 1.0f;

        MainToHud = new ConvertWorldToScreen(MainCamera, HudCamera);
		// The device list is a separate copy that adds InterfaceCamera. Anaglyph eyes are added to
		// both lists, while stereo-TV eyes go only into the external one.
		_externalCameras = new List<Camera>{MainCamera, SkyCamera, StarCamera, StarLabelCamera, HudCamera};
		_deviceCameras = new List<Camera> (_externalCameras);
		_deviceCameras.Add (InterfaceCamera);
	}

	// Subscribed on each enable, since OnDisable removes the handlers.
	void OnEnable ()
	{
        SunEffectManager.Instance.EffectActive += EnableSunEffect;
		SunEffectManager.Instance.ObjectChanged += SetSurfaceEffectParams;
	}

	public virtual void OnDestroy ()
	{
		// Orientation is checked with HasInstance before unsubscribing; SunEffectManager is not
		// checked.
		if (Orientation.HasInstance) {
			Orientation.Instance.OrientationChanged -= SetZNear;
		}

		SunEffectManager.Instance.EffectActive -= EnableSunEffect;
		SunEffectManager.Instance.ObjectChanged -= SetSurfaceEffectParams;
	}

	#endregion

	#region Public

	public void PrepareForInfoAnimation (float newDistance)
	{
		// Going from Distance 10 to 1000, an eased value of 0.5 yields exp of the midpoint of ln
		// 10 and ln 1000, which is 100.
		_animatedDistanceLnStart = Mathf.Log (Distance);
		_animatedDistanceLnEnd = Mathf.Log (newDistance);
		AnimatedDistance = 0.0f;
	}

	public void UpdateInfoAnimation ()
	{
		float animatedDistance = AnimatedDistance;
		// Smoothstep 3t² − 2t³ for ease-in and ease-out: t = 0.25 becomes 0.15625, and t = 0.5
		// stays 0.5.
		animatedDistance = -2.0f * animatedDistance * animatedDistance * animatedDistance + 3.0f * animatedDistance * animatedDistance;
		DistanceLn = Mathf.Lerp (_animatedDistanceLnStart, _animatedDistanceLnEnd, animatedDistance);
		Distance = Mathf.Exp (DistanceLn);
	}

	public void UpdateCameras ()
	{
		MainCameraTransform.position = MainPosition;
		MainCameraForward = MainCameraTransform.forward;
		// The star camera moves by a factor of 1e-10 of the main position, so stars barely shift.
		// Without vertex program support it stays at the origin.
		StarCamera.transform.position = FeaturesAvailability.SupportVertexProgram ? MainPosition * 1e-10f : Vector3.zero;

        MainCameraTransform.rotation = MainRotation;
		SkyCamera.transform.rotation = MainRotation;
		StarCamera.transform.rotation = MainRotation;
		// Eye-camera placement runs only for a non-default display mode.
		if(cameraManagerDisplayMode != default(States.DisplayMode))
		{
			// Eye separation as a fraction of the convergence distance. With Distance 100 and
			// MaxFocusPointsDistance 1000, convergence is 200, so separation is 0.5 for stereo TV
			// and 0.4 for anaglyph.
			float depth = 0.0025f;
			if(States.DisplayMode.Anaglyph == cameraManagerDisplayMode)
				depth = 0.002f;
			
			// Calculate the convergence distance.
			float convergenceDistance = Mathf.Min (Distance * 2.0f, MaxFocusPointsDistance);

			float separation = convergenceDistance * depth;
			// Both eyes aim at this point straight ahead of the main camera.
			Vector3 focusPoint = MainCameraTransform.position + (MainCameraTransform.TransformDirection (Vector3.forward) * convergenceDistance);

			if (cameraManagerDisplayMode == States.DisplayMode.Anaglyph) 
			{
				BaseCameraManager.UpdateSideCamera (LeftAnaglyphMainCamera.gameObject, MainCamera.gameObject, separation, focusPoint, MainUp, true);
				BaseCameraManager.UpdateSideCamera (RightAnaglyphMainCamera.gameObject, MainCamera.gameObject, separation, focusPoint, MainUp, false);
			}
			else if (cameraManagerDisplayMode == States.DisplayMode.StereoTV)
			{
				BaseCameraManager.UpdateSideCamera (Main.Left.gameObject, MainCamera.gameObject, separation, focusPoint, MainUp, true);
				BaseCameraManager.UpdateSideCamera (Main.Right.gameObject, MainCamera.gameObject, separation, focusPoint, MainUp, false);
				// The star eyes converge farther away as the camera recedes. At Distance = MAX/2
				// the lerp gives about 2e14, the separation is 7e11, and both are scaled by 1e-10
				// to fit the star camera's shrunken space, giving 70.
				float distance = Mathf.Lerp (200000f, 
											 400000000000000f, 
											 this.Distance / CameraManager.MAX_CAMERA_DISTANCE);
				float signCoef = distance * 0.0035f;
				Vector3 stereoPointToLook = MainPosition + StarCamera.transform.TransformDirection (Vector3.forward) * distance;
				// The star camera's up axis is passed as the eye cameras' up vector.
				Vector3 stereoForward = StarCamera.transform.TransformDirection (Vector3.up);
				BaseCameraManager.UpdateSideCamera (Stars.Left.gameObject, StarCamera.gameObject, signCoef * 1e-10f, stereoPointToLook * 1e-10f, stereoForward, true);
				BaseCameraManager.UpdateSideCamera (Stars.Right.gameObject, StarCamera.gameObject, signCoef * 1e-10f, stereoPointToLook * 1e-10f, stereoForward, false);
				// Sky eyes only copy the rotation, with no separation, since the sky has no
				// parallax.
				Sky.Left.transform.rotation = MainRotation;
				Sky.Right.transform.rotation = MainRotation;
			}
		}

		MainToHud.Calculate ();
		// The eye converters exist only in stereo TV, so they are refreshed only then.
		if (cameraManagerDisplayMode == States.DisplayMode.StereoTV) {
			LeftToHud.Calculate ();
			RightToHud.Calculate ();
		} 
	}

	public void SetSizeChangedEvents (Action<GameObject, int, int> onInterfaceCameraSizeChanged, Action<GameObject, int, int> onHudCameraSizeChanged)
	{
		SetSizeChangedForCamera (InterfaceCamera.gameObject, onInterfaceCameraSizeChanged);
		SetSizeChangedForCamera (HudCamera.gameObject, onHudCameraSizeChanged);
	}

	public void SetZNear (float zNear)
	{
		// Frustum half-extents at the near plane. With Tangent 0.577, zNear 0.1 and a 1920×1080
		// camera, halfHeight ≈ 0.0577 and halfWidth ≈ 0.1026.
		float halfHeight = Tangent * zNear;
		float halfWidth = Tangent * zNear * ((float)MainCamera.pixelWidth / MainCamera.pixelHeight);

		var matrix = lib.Utils.GetInfiniteMatrix (halfWidth * 2, halfHeight * 2, zNear);
		// The same view angles with every extent and the near plane divided by 10, used by the
		// star and sky cameras.
		var matrix10 = lib.Utils.GetInfiniteMatrix (halfWidth * 2/10, halfHeight * 2/10, zNear/10);
		float far = 1e10f;
		if (States.DisplayMode.Anaglyph == cameraManagerDisplayMode) 
		{
			// Unity's object bool check skips eye cameras that are absent or already destroyed.
			if (LeftAnaglyphMainCamera) 
			{
				BaseCameraManager.UpdateCameraView (LeftAnaglyphMainCamera, matrix, zNear, far);
			}
			if (RightAnaglyphMainCamera) 
			{
				BaseCameraManager.UpdateCameraView (RightAnaglyphMainCamera, matrix, zNear, far);
			}
		} 
		else if (cameraManagerDisplayMode == States.DisplayMode.StereoTV) 
		{
			if (Main.Left) 
			{
				BaseCameraManager.UpdateCameraView (Main.Left, matrix, zNear, far);
				Main.Left.projectionMatrix = matrix10;
			}
			if (Main.Right) 
			{
				BaseCameraManager.UpdateCameraView (Main.Right, matrix, zNear, far);
				Main.Right.projectionMatrix = matrix10;
			}
			if (Stars.Left)
				Stars.Left.projectionMatrix = matrix10;
			if (Stars.Right)
				Stars.Right.projectionMatrix  = matrix10;
		}

		BaseCameraManager.UpdateCameraView (MainCamera, matrix, zNear, far);
		StarCamera.projectionMatrix = matrix10;
		SkyCamera.projectionMatrix = matrix10;

		// Stored last so the parameterless overload can reapply the same near plane after a mode
		// switch.
		ZNear = zNear;
	}

	public void SetZNear ()
	{
		SetZNear (ZNear);
	}

	public void SetAlphaTheta (Vector3 v)
	{
		double alpha, theta;
		// Converts the direction vector into longitude and latitude in radians, which become Alpha
		// and Theta.
		Evrerel.MathLib.MathEx.OldDecartToLonLatRad (v, out alpha, out theta);
		Alpha = (float)alpha;
		Theta = (float)theta;
	}

	public void NormalizeAlphaTheta ()
	{
		bool thetaGtHalfPi = Theta > Mathf.PI / 2.0f;
		bool thetaLtHalfPi = Theta < -Mathf.PI / 2.0f;
		// Theta out of range, so fix!
		if (thetaGtHalfPi || thetaLtHalfPi) {
			// A Theta past a pole is folded back to the other side. 100° becomes 80°, and -100°
			// becomes -80°; in both cases Alpha turns by 180° to face the same way.
			Theta = (thetaGtHalfPi ? 1 : -1) * Mathf.PI - Theta;
			Alpha += Mathf.PI;
		}
		// Wraps Alpha with MathEx.CircleRemainder after any half-turn added above.
		Alpha = MathEx.CircleRemainder (Alpha);
	}

	public void UpdateMinDistance (float radius)
	{
		_minDistanceAtlas = MIN_DISTANCE_ATLAS_COEFFICIENT * radius;
	}

	/// <summary>
	/// Updates the limits of the distance from camera to object
	/// </summary>
	/// <param name="minDistanceToObject"> min distance to object </param>
	/// <param name="radius">radius of object which put into the camera</param>
	public void UpdateDistanceLimits (float minDistanceToObject, float radius, float screenSize)
	{
		// The minimum is a multiple of the radius: 1.2 × 50 = 60.
		_minDistance = minDistanceToObject * radius;

		_maxDistance = CameraManager.MAX_CAMERA_DISTANCE;
		if (!FeaturesAvailability.SupportVertexProgram) {
			_maxDistance = States.isOrreryMode ? MAX_CAMERA_DISTANCE_OLD_DEVICE_ORRERY : MAX_CAMERA_DISTANCE_OLD_DEVICE_PROPOTIONAL;
		}

		// OptimalDistance uses the requested screen fraction scaled by TARGET_SCREEN_SIZE and is
		// never closer than _minDistance.
		OptimalDistance = GetDistanceToObjectByScreenSize (screenSize * Planet.TARGET_SCREEN_SIZE, radius);
		OptimalDistance = Mathf.Max (OptimalDistance, _minDistance);
	}

	public float GetDistanceToObjectByScreenSize (float screenSize, float radius)
	{
		// In portrait the fraction is scaled by width/height, so the narrower side governs. With
		// radius 1, InverseSin 2 and fraction 0.5, landscape gives 4; a 1080×1920 portrait gives
		// 0.28125 and so ≈ 7.11.
		float screenSizeMin = (Screen.height < Screen.width) ? 
				screenSize : screenSize * Screen.width / Screen.height;
		return InverseSin * radius / screenSizeMin;
	}

	/// <summary>
	/// switch between displaymodes
	/// </summary>
	public void UpdateDisplayMode ()
	{
		States.DisplayMode mode = States.displayMode;
		// The old mode is torn down before the new one is built. The new mode is stored between,
		// so SetZNear at the end of the build already sets the new eye cameras.
		if (mode == cameraManagerDisplayMode) return;
		// Only anaglyph and stereo TV need teardown; the default mode has none.
		if (cameraManagerDisplayMode == States.DisplayMode.Anaglyph)
			TurnAnaglyphOff ();
		else if (cameraManagerDisplayMode == States.DisplayMode.StereoTV)
			TurnStereoTvOff ();
		cameraManagerDisplayMode = mode;
		if (mode == States.DisplayMode.Anaglyph)
			TurnAnaglyphOn ();
		else if (mode == States.DisplayMode.StereoTV)
			TurnStereoTvOn ();
	}

	#endregion

	#region Private
	private void PrepareAnaglyphCamera (ref Camera sideCamera, bool isLeftSide)
	{
		// Assumes an object named SolarAnimator exists. The eye camera first copies every setting
		// of the main camera.
		sideCamera.gameObject.transform.parent = GameObject.Find ("SolarAnimator").transform;
		sideCamera.CopyFrom (MainCamera);
		sideCamera.depth = isLeftSide ? 11 : 12;
		// The left eye draws first at depth 11 and clears nothing. The right eye draws at 12 and
		// clears only depth, so its image blends over the left one instead of being hidden by it.
		sideCamera.clearFlags = isLeftSide ? CameraClearFlags.Nothing : CameraClearFlags.Depth;
		// Each eye renders only its own layer, 20 or 21.
		sideCamera.cullingMask = 1 << (isLeftSide ? 20 : 21);
		var glLineRenderer = sideCamera.gameObject.AddComponent<GLLineRenderer>();
		glLineRenderer.material = new Material (Shader.Find ("GLLine_" + (isLeftSide ? "L" : "R")));


		//create list with anaglyph GLLines data based on Main Camera GLLines data
		glLineRenderer.Lines.AddRange (MainCamera.GetComponent<GLLineRenderer>().Lines);

		//attach GLPointRenderer to the left camera only
		if (isLeftSide) 
		{
			var glPointRenderer = sideCamera.gameObject.AddComponent<GLPointRenderer>();
			glPointRenderer.ListPointsData.AddRange (MainCamera.GetComponent<GLPointRenderer>().ListPointsData);
		}

		//correct camera settings to render texture instead of screen
		bool textureExist = false;
		// The external texture wins. CurrentTexture is always null here, so without an external
		// texture the eyes render to the screen.
		if (ExternalScreenManager.externalTexture)
		{
			sideCamera.targetTexture = ExternalScreenManager.externalTexture;
			textureExist = true;
		}
		else
		{
			var texture = CurrentTexture;
			if (texture != null) 
			{
				sideCamera.targetTexture = texture;
				textureExist = true;
			}
		}
		if (textureExist) 
		{
			// Reset after taking a target texture so the aspect and matrices follow the texture
			// size.
			sideCamera.ResetAspect();
			sideCamera.ResetProjectionMatrix();
			sideCamera.ResetWorldToCameraMatrix();
		}
	}

	private void TurnAnaglyphOn ()
	{
				
		// While the eyes draw, the main camera is off and its line renderer is flagged to ignore.
		MainCamera.enabled = false;
		var GLLineMainCamera = MainCamera.GetComponent<GLLineRenderer>();
		GLLineMainCamera.ignore = true;
		GameObject obL = new GameObject("MainCameraAnaglyphLeft", typeof(Camera));
		GameObject obR = new GameObject("MainCameraAnaglyphRight", typeof(Camera));
		LeftAnaglyphMainCamera = obL.GetComponent<Camera>();
		RightAnaglyphMainCamera = obR.GetComponent<Camera>();

		PrepareAnaglyphCamera (ref LeftAnaglyphMainCamera, true);
		PrepareAnaglyphCamera (ref RightAnaglyphMainCamera, false);

		_externalCameras.Add (LeftAnaglyphMainCamera);
		_externalCameras.Add (RightAnaglyphMainCamera);
		_deviceCameras.Add (LeftAnaglyphMainCamera);
		_deviceCameras.Add (RightAnaglyphMainCamera);

		CamerasEffectsManager.Instance.AddPreBlurCamera (LeftAnaglyphMainCamera);
		CamerasEffectsManager.Instance.AddPreBlurCamera (RightAnaglyphMainCamera);

		StereoAnaglyphChanged.Raise ();
	}
	private void TurnAnaglyphOff ()
	{
		// Unregistering from the effects manager comes first, before the eye cameras are destroyed
		// below.
		CamerasEffectsManager.Instance.RemovePreBlurCamera (LeftAnaglyphMainCamera);
		CamerasEffectsManager.Instance.RemovePreBlurCamera (RightAnaglyphMainCamera);

		UpdateExternalCameras (null);
		LeftAnaglyphMainCamera.targetTexture = null;
		RightAnaglyphMainCamera.targetTexture = null;
		MainCamera.enabled = true;

		_externalCameras.Remove (LeftAnaglyphMainCamera);
		_externalCameras.Remove (RightAnaglyphMainCamera);
		_deviceCameras.Remove (LeftAnaglyphMainCamera);
		_deviceCameras.Remove (RightAnaglyphMainCamera);

		// DestroyImmediate removes the eyes right away, so the collection and unload that follow
		// can reclaim them.
		UnityEngine.Object.DestroyImmediate (LeftAnaglyphMainCamera.gameObject);
		LeftAnaglyphMainCamera = null;
		UnityEngine.Object.DestroyImmediate (RightAnaglyphMainCamera.gameObject);
		RightAnaglyphMainCamera = null;
		var GLLineMainCamera = MainCamera.GetComponent<GLLineRenderer>();
		GLLineMainCamera.ignore = false;
		//clear the memory
		GC.Collect ();
		Resources.UnloadUnusedAssets ();

		StereoAnaglyphChanged.Raise ();
	}

	private void TurnStereoTvOn ()
	{
        Debug.Log("Turn stereo tv on");

        IsStereoTV = true;
        Debug.Log("Is stereo");
        Hud.IsStereo = true;
        Main.IsStereo = true;
		Stars.IsStereo = true;
        Sky.IsStereo = true;

        Debug.Log("External cameras");
        // Every camera of the four SolarCamera wrappers goes into the external list only;
        // TurnStereoTvOff later removes the eight eye cameras one by one.
        _externalCameras.AddRange (Hud.Cameras);
		_externalCameras.AddRange (Main.Cameras);
		_externalCameras.AddRange (Stars.Cameras);
		_externalCameras.AddRange (Sky.Cameras);
        Debug.Log("Sun surface");
        // Once Main.IsStereo is true, EnableSunEffect and SetSurfaceEffectParams target these eye
        // components instead of the main camera's.
        Main.Left.gameObject.AddComponent<SunSurfaceEffect> ();
        Main.Right.gameObject.AddComponent<SunSurfaceEffect> ();
        EnableSunEffect (SunEffectManager.Instance.EffectEnabled);
		if (SunEffectManager.Instance.EffectEnabled && SunEffectManager.Instance.EffectPlanet != null)
		{
			SetSurfaceEffectParams (SunEffectManager.Instance.EffectPlanet.SurfaceTransform,
				                    SunEffectManager.Instance.MainColor,
				                    SunEffectManager.Instance.GlowColor,
				                    SunEffectManager.Instance.BlurEnabled);
		}

        // The eye effects inherit the shaders and settings of the main camera's effect, which must
        // therefore exist.
        SunSurfaceEffect mainCameraSunEffect = MainCamera.gameObject.GetComponent<SunSurfaceEffect>();
        SunSurfaceEffect leftCameraSunEffect = Main.Left.gameObject.GetComponent<SunSurfaceEffect>();
        SunSurfaceEffect rightCameraSunEffect = Main.Right.gameObject.GetComponent<SunSurfaceEffect>();

        leftCameraSunEffect.maskShader = mainCameraSunEffect.maskShader;
        leftCameraSunEffect.screenBlendShader = mainCameraSunEffect.screenBlendShader;
        leftCameraSunEffect.blurShader = mainCameraSunEffect.blurShader;
        leftCameraSunEffect.downsampleShader = mainCameraSunEffect.downsampleShader;
        leftCameraSunEffect.sunShaftsShader = mainCameraSunEffect.sunShaftsShader;
        leftCameraSunEffect.sunTransform = mainCameraSunEffect.sunTransform;
        leftCameraSunEffect.enableBlur = mainCameraSunEffect.enableBlur;
        leftCameraSunEffect.enableShaft = mainCameraSunEffect.enableShaft;
        leftCameraSunEffect.sunColor = mainCameraSunEffect.sunColor;

        rightCameraSunEffect.maskShader = mainCameraSunEffect.maskShader;
        rightCameraSunEffect.screenBlendShader = mainCameraSunEffect.screenBlendShader;
        rightCameraSunEffect.blurShader = mainCameraSunEffect.blurShader;
        rightCameraSunEffect.downsampleShader = mainCameraSunEffect.downsampleShader;
        rightCameraSunEffect.sunShaftsShader = mainCameraSunEffect.sunShaftsShader;
        rightCameraSunEffect.sunTransform = mainCameraSunEffect.sunTransform;
        rightCameraSunEffect.enableBlur = mainCameraSunEffect.enableBlur;
        rightCameraSunEffect.enableShaft = mainCameraSunEffect.enableShaft;
        rightCameraSunEffect.sunColor = mainCameraSunEffect.sunColor;

        // The star-label and sky cameras are turned off for stereo TV; TurnStereoTvOff turns them
        // back on.
        StarLabelCamera.enabled = false;
        SkyCamera.enabled = false;

        Debug.Log("Lines");
        Main.Left.gameObject.AddComponent<GLLineRenderer>().material = MainCamera.GetComponent<GLLineRenderer>().material;
		Main.Right.gameObject.AddComponent<GLLineRenderer>().material = MainCamera.GetComponent<GLLineRenderer>().material;
		Main.Left.gameObject.AddComponent<GLPointRenderer>().ListPointsData.AddRange (Main.Main.gameObject.GetComponent<GLPointRenderer>().ListPointsData);
		Main.Right.gameObject.AddComponent<GLPointRenderer>().ListPointsData.AddRange (Main.Main.gameObject.GetComponent<GLPointRenderer>().ListPointsData);
		Main.Left.gameObject.GetComponent<GLLineRenderer>().Lines.AddRange (Main.Main.gameObject.GetComponent<GLLineRenderer>().Lines);
		Main.Right.gameObject.GetComponent<GLLineRenderer>().Lines.AddRange (Main.Main.gameObject.GetComponent<GLLineRenderer>().Lines);

		// Each HUD eye renders only its own named layer.
		Hud.Left.cullingMask = 1 << LayerMask.NameToLayer("HudL");
		Hud.Right.cullingMask = 1 << LayerMask.NameToLayer("HudR");

        Debug.Log("Stars");
        Stars.Left.projectionMatrix = Stars.Main.projectionMatrix;
		Stars.Right.projectionMatrix = Stars.Main.projectionMatrix;
		Stars.Left.gameObject.AddComponent<GLPointRenderer>().ListPointsData.AddRange (Stars.Main.gameObject.GetComponent<GLPointRenderer>().ListPointsData);
		Stars.Right.gameObject.AddComponent<GLPointRenderer>().ListPointsData.AddRange (Stars.Main.gameObject.GetComponent<GLPointRenderer>().ListPointsData);

        Debug.Log("External texture");
        // With an external screen, the eyes render into StereoTVCameras textures and the device
        // shows the left one.
        if (ExternalScreenManager.externalTexture != null)
		{
            var cameraTexture = ExternalScreenManager.deviceTextureScript;
			stereoTVRenderObject = gameObject.AddComponent<StereoTVCameras>();
            stereoTVRenderObject.Init();
						
			cameraTexture.activeTexture = stereoTVRenderObject.LeftTexture;
			List<Camera> allCameras = new List<Camera>(){ Hud.Left, Hud.Right, Main.Left, Main.Right, Stars.Left, Stars.Right, Sky.Left, Sky.Right };
			List<Camera> leftCameras = new List<Camera>(){ Hud.Left, Main.Left, Stars.Left, Sky.Left };
			List<Camera> rightCameras = new List<Camera>(){ Hud.Right, Main.Right, Stars.Right, Sky.Right };
			foreach (Camera camera in allCameras) 
			{
				// Every camera is in exactly one side list, so each receives a texture before the
				// reset.
				if (leftCameras.Contains (camera))
					camera.targetTexture = stereoTVRenderObject.LeftTexture;
				else if (rightCameras.Contains (camera))
					camera.targetTexture = stereoTVRenderObject.RightTexture;
				camera.ResetAspect ();
				camera.ResetProjectionMatrix ();
				camera.ResetWorldToCameraMatrix ();
			}

		}
        Debug.Log("Convert pos");
		// Screen converters for the eye projections, used by LeftToScreen and RightToScreen.
		LeftToHud = new ConvertWorldToScreen (Main.Left, HudCamera);
		RightToHud = new ConvertWorldToScreen (Main.Right, HudCamera);

        Debug.Log("Raise");
        StereoTVChanged.Raise (IsStereoTV);
        Debug.Log("Set z near");

        // UpdateDisplayMode stores StereoTV before calling this method, so this call already gives
        // the eye cameras their matrices.
        SetZNear ();
	}

	/// <summary>
	/// In stereo it toggles both eye effects, otherwise the main camera's; a camera without the
	/// component is skipped.
	/// </summary>
	private void EnableSunEffect(bool enabled)
	{
		if(Main.IsStereo)
		{
			SunSurfaceEffect effectL = Main.Left.gameObject.GetComponent<SunSurfaceEffect>();
			SunSurfaceEffect effectR = Main.Right.gameObject.GetComponent<SunSurfaceEffect>();

			if(effectL != null)
			{
				effectL.enabled = enabled;
			}

			if(effectR != null)
			{
				effectR.enabled = enabled;
			}
		}
		else
		{
			SunSurfaceEffect effect = MainCamera.gameObject.GetComponent<SunSurfaceEffect>();
			if(effect != null)
			{
				effect.enabled = enabled;
			}
		}
	}

	private void SetSurfaceEffectParams(Transform sunTransform, Color sunColor, 
	                                    Color glowTint, bool blur)
	{
		// Forwards the sun's transform, colours and blur flag to whichever effects currently
		// render the main view.
		if (Main.IsStereo) 
		{
			var effectL = Main.Left.gameObject.GetComponent<SunSurfaceEffect>();
			var effectR = Main.Right.gameObject.GetComponent<SunSurfaceEffect>();
			SunEffectManager.SetSurfaceEffectParams(effectL, sunTransform, sunColor, glowTint, blur);
			SunEffectManager.SetSurfaceEffectParams(effectR, sunTransform, sunColor, glowTint, blur);
		}
		else
		{
			var effect = MainCamera.gameObject.GetComponent<SunSurfaceEffect>();
			SunEffectManager.SetSurfaceEffectParams(effect, sunTransform, sunColor, glowTint, blur);	
		}
	}

	private void TurnStereoTvOff ()
	{
        // Copies the left eye's settings back to the main effect, so changes made during stereo
        // are kept.
        SunSurfaceEffect mainCameraSunEffect = MainCamera.gameObject.GetComponent<SunSurfaceEffect>();
        SunSurfaceEffect stereoCameraSunEffect = Main.Left.gameObject.GetComponent<SunSurfaceEffect>();

        mainCameraSunEffect.maskShader = stereoCameraSunEffect.maskShader;
        mainCameraSunEffect.screenBlendShader = stereoCameraSunEffect.screenBlendShader;
        mainCameraSunEffect.blurShader = stereoCameraSunEffect.blurShader;
        mainCameraSunEffect.downsampleShader = stereoCameraSunEffect.downsampleShader;
        mainCameraSunEffect.sunShaftsShader = stereoCameraSunEffect.sunShaftsShader;
        mainCameraSunEffect.sunTransform = stereoCameraSunEffect.sunTransform;
        mainCameraSunEffect.enableBlur = stereoCameraSunEffect.enableBlur;
        mainCameraSunEffect.enableShaft = stereoCameraSunEffect.enableShaft;
        mainCameraSunEffect.sunColor = stereoCameraSunEffect.sunColor;

        // Release the stereoTV render textures
        if (stereoTVRenderObject != null)
        {
            // The textures are released before the component is destroyed.
            stereoTVRenderObject.Cleanup();
            GameObject.Destroy(stereoTVRenderObject);
            stereoTVRenderObject = null;    // No more rendering to second texture
        }

        IsStereoTV = false;

        _externalCameras.Remove(Main.Left);
        _externalCameras.Remove(Main.Right);
        _externalCameras.Remove(Hud.Left);
        _externalCameras.Remove(Hud.Right);
        _externalCameras.Remove(Sky.Left);
        _externalCameras.Remove(Sky.Right);
        _externalCameras.Remove (Stars.Left);
        _externalCameras.Remove (Stars.Right);

        Main.IsStereo = false;
        Hud.IsStereo = false;
        Sky.IsStereo = false;
        Stars.IsStereo = false;
        // Reactivate cameras
        StarLabelCamera.enabled = true;
        SkyCamera.enabled = true;

        // The device goes back to showing the external texture instead of the stereo left texture.
        if (ExternalScreenManager.externalTexture != null)
        {
            var cameraTexture = ExternalScreenManager.deviceTextureScript;
            cameraTexture.activeTexture = ExternalScreenManager.externalTexture;
        }

		// From here on, only MainToScreen has a converter to use.
		LeftToHud = null;
		RightToHud = null;

        StereoTVChanged.Raise(IsStereoTV);
	}
	
	public Vector3 MainToScreen (Vector3 worldPosition)
	{
		// Uses the projection cached by the last MainToHud.Calculate in UpdateCameras.
		return MainToHud.TransformPosition (worldPosition);
	}

	public Vector3 LeftToScreen (Vector3 worldPosition)
	{
		return LeftToHud.TransformPosition (worldPosition);
	}

	public Vector3 RightToScreen (Vector3 worldPosition)
	{
		return RightToHud.TransformPosition (worldPosition);
	}

	#endregion


	#region IInstance implementation

	public RenderTexture CurrentTexture
	{
		// Always null, so PrepareAnaglyphCamera falls back to the screen when there is no external
		// texture.
		get { return null; }
	}

	#endregion

	void OnDisable ()
	{
		// Mirrors OnEnable, so the handlers aren't called while the manager is disabled.
		SunEffectManager.Instance.EffectActive -= EnableSunEffect;
		SunEffectManager.Instance.ObjectChanged -= SetSurfaceEffectParams;
	}
}
