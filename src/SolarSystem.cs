using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using SSystem;

using Evrerel;
using Evrerel.Astronomy;
using Evrerel.Interface;
using Evrerel.MathLib;
using Evrerel.SolarWalk;
using lib;

public class SolarSystem : Control {

	/// <summary>
	/// Recomputed every Update: true while a SolarAnimator clip plays or the camera animator has a
	/// flight pending.
	/// </summary>
	public static bool IsAnimating = false;
	/// <summary>
	/// Set in Awake and cleared in OnDisableImplEvrerel and OnDestroy; the static accessors below
	/// return fallback values while it is null.
	/// </summary>
	public static SolarSystem Instance = null;
	public static System.Random rnd = new System.Random ();

	public static string currentSceneName = "Scene4";

	/// <summary>
	/// Mirrors whether theOnlyPlanet is set; SetSinglePlanetMode rewrites it after every call.
	/// </summary>
	public static bool SinglePlanetMode = false;

	/// <summary>
	/// StartOnSinglePlanetMode only enters single-planet mode while this is 0.
	/// </summary>
	public static int VersionType = 0;
	public static string VersionPlanet = string.Empty;

	/// <summary>
	/// Awake sets this to true and SetSinglePlanetMode clears it, so StartOnSinglePlanetMode does
	/// nothing until SetSinglePlanetMode has run at least once.
	/// </summary>
	private static bool NeedUpdateInterface = true;

	/// <summary>
	/// WantTimeMachine allows the time machine only while the camera is no farther than this from
	/// the world origin.
	/// </summary>
	public const float SOLAR_SYSTEM_SIZE = 1.5e7f;
	/// <summary>
	/// Used in degrees: the step of each collision-avoidance rotation, and the floor that the fling
	/// speed in Update decays toward so a slide keeps turning slowly instead of stopping.
	/// </summary>
	private const float MIN_ANGLE_SPEED = 0.1f;
	private const float MAX_ANGLE_SPEED = 7f;
	private const float BREAK_K = 2f;

	/// <summary>
	/// Four point-cloud rotators built in Awake; Update calls each one with the current Julian
	/// date.
	/// </summary>
	private RotatePoints[] rotatePoints;
	/// <summary>
	/// When true, Update treats the selected body's frame rotation as identity and skips the
	/// orbit-following camera turn; Update resets it to false near the end of every frame.
	/// </summary>
	private bool _waitForPlanetPositioning;
	private Planet _selectedPlanet;

	/// <summary>
	/// Gesture targets for the five eased motions: camera distance shift, body rotation on the info
	/// screen, up-vector swirl, extra look rotation and orbit rotation. Input handlers write
	/// Target; the Recalc methods keep the remaining motion in End and the base pose in Start.
	/// </summary>
	private AnimatedValue<double> anCameraDistance;
	private AnimatedValue<Quaternion> anRotPlanet;
	private AnimatedValue<Quaternion> anCameraUpQ;
	private AnimatedValue<Quaternion> anQAdd;
	private AnimatedValue<Quaternion> anRotCam;

	/// <summary>
	/// Degrees the extra look rotation may reach before it is damped or sprung back; Update
	/// recomputes it every frame from the selected body's screen size.
	/// </summary>
	private float _qAddLimitAngle;
	/// <summary>
	/// Screen size of the selected body cached by Update, read by OnMove2 to scale look-rotation
	/// speed.
	/// </summary>
	private float _selectedPlanetScreenSize;

	public SunGlowFake sunGlowFake;
	public double JDPerSecond;

	/// <summary>
	/// Fling state: OnSlide sets it, while OnMove, StopAutoMove and UITouched clear it; Update only
	/// turns the camera by _slideAngle while it is true.
	/// </summary>
	private bool _autoMove;
	private bool _prevAutoMove;

	public PointsManager pointsManager;

	/// <summary>
	/// Axis of the fling in camera space with a non-negative y component; Update passes it to
	/// RotateCamera with transformOrtho set.
	/// </summary>
	private Vector3 _slideAxe;
	/// <summary>
	/// Degrees per frame of the fling; decays toward plus or minus MIN_ANGLE_SPEED in Update and is
	/// zeroed by StopCameraMovement.
	/// </summary>
	public float _slideAngle;
	private float _cameraUpToUpAngle;
	private float _slideAxeToUpAngle;

	[SerializeField]
	private GameObject _sunLight;
	private GameObject _galaObject;
	private GameObject _ui;
	private GameObject _galaTexture;
	private GameObject _stereoInfo;
	private float _stereoInfoTimer;

	private Planet theOnlyPlanet;

	[SerializeField]
	private SolarAnimator _solarAnimator;
	private CameraAnimator _cameraAnimator;
	private GalaxyModel _galaxyModel;
	public StarLabels StarLabels;

	/// <summary>
	/// Only changed here, by SetViewMode, ToggleViewMode, InfoAppear and the state transitions at
	/// the end of Update.
	/// </summary>
	private State _currentState;
	/// <summary>
	/// Written together with _currentState whenever the view settles into OrreryMode or
	/// ProportionalMode.
	/// </summary>
	public State StateInViewModeAnimation;

	[HideInInspector]
	public Planet[] primaryPlanets;

	/// <summary>
	/// An x of -1 marks the press as no longer a candidate click; drags and pinches reset it.
	/// </summary>
	private Vector2 _clickPosition;
	/// <summary>
	/// Julian date seen at the previous Update; the difference drives the orbit-following camera
	/// turn and JDPerSecond.
	/// </summary>
	private double _previousJD;
	/// <summary>
	/// Screen size at the end of the last Update, compared by UpdateStereoInfo to close the hint
	/// label after a resize.
	/// </summary>
	private int _prevScreenWidth;
	private int _prevScreenHeight;

	[HideInInspector]
	public Planet sun;
	[HideInInspector]
	public Planet neptune;
	[HideInInspector]
	public Planet uranus;
	[HideInInspector]
	public Planet saturn;
	[HideInInspector]
	public Planet jupiter;
	[HideInInspector]
	public Planet mars;
	[HideInInspector]
	public Planet earth;
	[HideInInspector]
	public Planet moon;
	[HideInInspector]
	public Planet venus;
	[HideInInspector]
	public Planet mercury;
	[HideInInspector]
	public Planet pluto;

	[SerializeField]
	private CameraManager _solarCameraManager;

	/// <summary>
	/// SmoothDamp velocity for the look-rotation spring-back in Update.
	/// </summary>
	private float rotAngleSpeed;
	/// <summary>
	/// SmoothDamp velocity for the distance spring-back; zeroed wherever the distance is set
	/// another way so the next damp starts from rest.
	/// </summary>
	private float distanceSpeed;
	/// <summary>
	/// SmoothDamp velocity for the fling decay; zeroed once the fling reaches its floor speed.
	/// </summary>
	private float slideAngleSpeed;

	/// <summary>
	/// Every body under the sun in depth-first order, each parent before its children (see
	/// AddPlanet), plus the satellites that Start adds through TleOrbits.
	/// </summary>
	public List<Planet> AllPlanets = new List<Planet>();
	/// <summary>
	/// At most two star bodies created by LoadNamedStars; selecting another named star reloads and
	/// swaps these two slots instead of creating new objects.
	/// </summary>
	public List<Planet> AllStars = new List<Planet>();

	public bool HiEarthExists = true;

	/// <summary>
	/// Gain on the look-rotation angle for a one-finger drag; Awake sets the five gains to 1, 0.2,
	/// 1, 0.5 and 0.5.
	/// </summary>
	private float moveCoef = 1f;
	private float swirlCoef = 1f;
	private float slideCoef = 1f;
	private float zoomCoef = 1f;
	private float rotCoef = 1f;

	/// <summary>
	/// Kind of the last two-finger gesture: 0 look rotation, 1 zoom, 2 swirl. A different kind
	/// within 0.2 s is ignored, and one-finger drags and flings are ignored for 0.6 s after any of
	/// them.
	/// </summary>
	private int _lastMove2Kind = -1;
	private float _lastMove2Time = -1f;

	/// <summary>
	/// Camera offset from the selected body and camera up captured when a move animation starts or
	/// is rebased; RecalcCameraOnMoveTarget rotates these, not the live pose.
	/// </summary>
	private Vector3 anRotCam_StartPos = Vector3.zero;
	private Vector3 anRotCam_StartUp = Vector3.zero;

	/// <summary>
	/// One timer per AnimatedValue; handlers set New to Time.time and PhysicalCalc turns it into an
	/// eased progress from 0 to 1.
	/// </summary>
	private AnimationTimeErmit MoveTime = new AnimationTimeErmit(0.5f, 0.7f, 0.8f, 0.9f);
	private AnimationTimeErmit ZoomTime = new AnimationTimeErmit(0.4f, 0.7f, 0.8f, 0.9f);
	private AnimationTimeErmit SwirlTime = new AnimationTimeErmit(0.4f, 0.7f, 0.8f, 0.9f);
	private AnimationTimeErmit QAddTime = new AnimationTimeErmit(0.4f, 0.7f, 0.8f, 0.9f);
	private AnimationTimeErmit RotPlanetTime = new AnimationTimeErmit(0.4f, 0.7f, 0.8f, 0.9f);

	/// <summary>
	/// Extra rotation multiplied onto the camera's look rotation after it is aimed at the selected
	/// body; it tilts the view without moving the camera.
	/// </summary>
	private Quaternion QAddRotation = Quaternion.identity;
	/// <summary>
	/// Scale of the main bodies in the orrery view; taken from the main body's BaseGlobalMultiplier
	/// and, during a flight, from the camera animator.
	/// </summary>
	public float TotalMultiplier = 1f;

	/// <summary>
	/// Whether the last camera action was a zoom rather than a rotation; SetActionKindToMove flips
	/// it and AvoidCameraCollisions picks its strategy from it.
	/// </summary>
	private bool _actionIsZoom = true;
	/// <summary>
	/// Makes the next fling frame in Update recompute its axis angles once before rotating.
	/// </summary>
	private bool _autoMoveJustStarted = true;

	/// <summary>
	/// Bodies whose GlobalMultiplier fades in, fades out or is rescaled during an orrery flight;
	/// filled by SelectPlanetAndMoveCamera, driven by AnimateSatellites and emptied by
	/// CleanAnimationLists.
	/// </summary>
	private List<Planet> _animateOnSatellites = new List<Planet>();
	private List<Planet> _animateOffSatellites = new List<Planet>();
	private List<Planet> _animateMainPlanets = new List<Planet>();

	/// <summary>
	/// Scratch buffers for CalcOrthoAndAngle, reused on every call: index 0 and 1 are the two
	/// screen points and index 2 is their midpoint.
	/// </summary>
	private Vector2[] _pos = new Vector2[3];
	private double[] _posx = new double[3];
	private double[] _posy = new double[3];
	private double[] _posz = new double[3];

	/// <summary>
	/// ProportionalMode and OrreryMode are the resting views where IsPlanetMode is true;
	/// TurnOrreryOn and TurnOrreryOff last until the list_planets clip ends, and the three Info
	/// states follow the info panel in and out.
	/// </summary>
	public enum State {
		ProportionalMode = 0,
		OrreryMode = 1,
		TurnOrreryOn = 2,
		TurnOrreryOff = 3,
		InfoScreen = 4,
		InfoDisappear = 5,
		InfoAppear = 6,
	}

	/// <summary>
	/// Spins a point cloud about the world y axis once per period of 100 times rotationSpeed days,
	/// with the phase taken from the Julian date so the angle follows the time machine instead of
	/// frame time.
	/// </summary>
	private class RotatePoints {
		public delegate void RotateDelegate(double currentJD);

		public RotateDelegate Rotate;

		public RotatePoints(GLPointsData pointsData, float rotationSpeed, Quaternion baseRotation) {
			Rotate = (double currentJD) => {
				// Example: rotationSpeed 8 gives a period of 800 days; at JD 2451545 the remainder
				// is 345, the phase is 1 - 345/800 = 0.56875 and the angle is 204.75 degrees.
				double period = 100f * rotationSpeed;
				double phase = 1 - currentJD % period / period;
				// The optional base rotation is applied after the spin, so the cloud spins about
				// its own tilted axis.
				pointsData.PointsDataRotation = baseRotation * Quaternion.AngleAxis((float)(phase * 360), Vector3.up);
			};
		}

		public RotatePoints(GLPointsData pointsData, float rotationSpeed) {
			Rotate = (double currentJD) => {
				double period = 100f * rotationSpeed;
				double phase = 1 - currentJD % period / period;
				// Without a base rotation the cloud's rotation is replaced outright on every call.
				pointsData.PointsDataRotation = Quaternion.AngleAxis((float)(phase * 360), Vector3.up);
			};
		}
	}

	public Planet SelectedPlanet {
		get {
			return _selectedPlanet;
		}
	}

	public SolarAnimator CurrentSolarAnimator {
		get {
			return _solarAnimator;
		}
	}

	public CameraManager SolarCameraManager {
		get {
			return _solarCameraManager;
		}
	}

	public State CurrentState {
		get {
			return _currentState;
		}
	}

	public Vector2 ClickPosition {
		get {
			return _clickPosition;
		}
		set {
			_clickPosition = value;
		}
	}

	public void ResetClickPosition() {
		_clickPosition.x = -1;
	}

	/// <summary>
	/// Static check used by other code; reports false when no scene instance exists.
	/// </summary>
	public static bool CameraAnimatorPending {
		get {
			if (Instance == null)
				return false;
			return Instance._cameraAnimator.Pending;
		}
	}

	public bool AutoMove {
		get {
			return _autoMove;
		}
		set {
			_autoMove = value;
		}
	}

	public bool PrevAutoMove {
		get {
			return _prevAutoMove;
		}
		set {
			_prevAutoMove = value;
		}
	}

	/// <summary>
	/// Falls back to true when no instance exists, so callers behave as in the normal view.
	/// </summary>
	public static bool PlanetModeOn {
		get {
			if (Instance == null)
				return true;
			return Instance.IsPlanetMode;
		}
	}

	public bool IsPlanetMode {
		get {
			// Only the two resting views count; transitions and the info screen do not.
			return _currentState == State.ProportionalMode || _currentState == State.OrreryMode;
		}
	}

	private bool PlanetMode() {
		return IsPlanetMode;
	}

	/// <summary>
	/// Outside the resting views a zoom is allowed only once the selected body reports
	/// IsAtlasOnTarget.
	/// </summary>
	public bool CanZoom {
		get {
			return IsPlanetMode || SelectedPlanet.IsAtlasOnTarget;
		}
	}

	/// <summary>
	/// Creates up to two star bodies from the first entries of PlanetLoader.StarInfos using the sun
	/// prefab; these two objects are later reused for any named star picked by touch or search.
	/// </summary>
	public void LoadNamedStars() {
		List<StarInfo> starInfos = PlanetLoader.StarInfos;
		UnityEngine.Object sunPrefab = Resources.Load("_Planets/Sun");
		Transform planetsParent = GameObject.Find("/SolarAnimator/planets").transform;

		for (int i = 0; i < Mathf.Min(2, starInfos.Count); i++) {
			StarInfo starInfo = starInfos[i];
			Planet star = Planet.CreatePlanet(sunPrefab);
			star.IsStar = true;
			// High-performance stars get their own shader; the anaglyph shader is always the low
			// variant.
			star.ShaderString = FeaturesAvailability.UseHighPerformanceStars ? "Surface/Stars" : "Surface/StarsLo";
			star.ShaderStringFor3DAnaglyph = "Surface/StarsLo";

			// The star's color comes from the same index in the star point cloud's byte colors,
			// converted from 0–255 to 0–1 per channel.
			ColorByte colorByte = pointsManager.starsPointsData.Colors[i];
			Color color = new Color(colorByte.r / 255f, colorByte.g / 255f, colorByte.b / 255f);

			// The stored star radius is multiplied by 109 before it becomes the body radius; the
			// same factor is used in LoadStarData so a reloaded slot matches.
			star.Init(sun, starInfo.Name, new StarBodyMath(starInfo.Position), starInfo.Radius * 109f, color, color, 1f, 1f, true, null);
			star.HasProtos = false;
			star.gameObject.transform.parent = planetsParent;
			star.maxJDPerSecond = 5000f;
			star.StarIndex = i;

			AllStars.Add(star);
		}
	}

	/// <summary>
	/// Reuses an existing star object for the star at index i, applying the same color and radius
	/// rules as LoadNamedStars and updating StarIndex so later hits can tell which star the slot
	/// holds.
	/// </summary>
	public void LoadStarData(Planet star, int i) {
		StarInfo starInfo = PlanetLoader.StarInfos[i];
		ColorByte colorByte = pointsManager.starsPointsData.Colors[i];
		Color color = new Color(colorByte.r / 255f, colorByte.g / 255f, colorByte.b / 255f);

		star.ReinitStar(sun, starInfo.Name, new StarBodyMath(starInfo.Position), starInfo.Radius * 109f, color, color, 1f, 1f, true);
		star.StarIndex = i;
	}

	private void SetResolution() {
	}

	/// <summary>
	/// Adds a body and then its children recursively, so each parent precedes its subtree; a null
	/// body is ignored.
	/// </summary>
	private void AddPlanet(Planet p) {
		if (p == null)
			return;

		AllPlanets.Add(p);

		foreach (Planet child in p.Children)
			AddPlanet(child);
	}

	/// <summary>
	/// Startup order matters: the camera animator and Instance exist before anything else, planets
	/// load before the point clouds, and star points load before LoadNamedStars reads their colors.
	/// </summary>
	public override void Awake() {
		Utils.PrintPixelScale();
		Debug.Log ("SolarSystem.Awake step 1");
		
		// Unsubscribed in OnDestroy.
		Orientation.Instance.OrientationChanged += OnOrientationChanged;
		SolarCameraManager.MaxFocusPointsDistance = 7.5e6f;
		_sunLight = GameObject.Find ("/SunLight");
		
		NeedUpdateInterface = true;
		
		Application.runInBackground = true;
		Application.backgroundLoadingPriority = ThreadPriority.Low;
		
		_cameraAnimator = new CameraAnimator (this);
		
		SolarSystem.Instance = this;
		Screen.autorotateToPortrait = true;
		Screen.autorotateToPortraitUpsideDown = true;
		Screen.autorotateToLandscapeLeft = true;
		Screen.autorotateToLandscapeRight = true;

		if (Utils.autorotateActive) {
			Screen.orientation = ScreenOrientation.AutoRotation;
		} else {
			// Assigning the current orientation keeps the screen where it is instead of allowing
			// auto-rotation.
			Screen.orientation = Screen.orientation;
		}
		
		SolarCameraManager.SetZNear(10.0f);
		
		
		moveCoef = 1.0f;
		rotCoef = 0.2f;
		zoomCoef = 1.0f;
		slideCoef = 0.5f;
		swirlCoef = 0.5f;
		
		PlanetLoader.LoadPlanets ();
		// Flattens whatever body tree hangs off sun after loading; if sun is still null nothing is
		// added.
		AddPlanet (sun);
		
		pointsManager = new PointsManager ();
		
		pointsManager.LoadBelts ();
		pointsManager.LoadGala ();
		pointsManager.LoadStars ();
		
		// Periods follow from 100 times the speed: 800 and 500 days for the asteroid clouds, 40000
		// and 25000 days for the Kuiper clouds.
		rotatePoints = new RotatePoints[] { 
			new RotatePoints(pointsManager.asteroidPointsData1, 8.0f),
			new RotatePoints(pointsManager.asteroidPointsData2, 5.0f),
			new RotatePoints(pointsManager.kuiperPointsData1, 400.0f),
			new RotatePoints(pointsManager.kuiperPointsData2, 250.0f)
		};
		
		// Star labels, the galaxy model, the galaxy object and named stars are created only when
		// vertex programs are supported.
		if (FeaturesAvailability.SupportVertexProgram) {
			GameObject starLabels = (GameObject)GameObject.Instantiate (Resources.Load("_Labels/StarLabels", typeof(GameObject)));
			StarLabels = starLabels.GetComponent<StarLabels> ();
			
			GameObject galaxyModelObj = (GameObject)GameObject.Instantiate (Resources.Load("GalaxyModel", typeof(GameObject)));
			_galaxyModel = galaxyModelObj.GetComponent<GalaxyModel> ();

			// The galaxy object is placed at the origin with a fixed rotation composed of z, then
			// x, then y turns (applied right to left).
			GameObject galaNew = (GameObject)GameObject.Instantiate (Resources.Load ("Gala", typeof(GameObject)), Vector3.zero, Quaternion.AngleAxis (44.47f, Vector3.up) * Quaternion.AngleAxis (45.16f, Vector3.right) * Quaternion.AngleAxis (120.9f, Vector3.forward));
			
			galaNew.name = "Gala";
			_galaObject = galaNew;
			
			LoadNamedStars();
		}

		// Without a galaxy object the star camera clears to plain black instead.
		if (!_galaObject) {
			SolarCameraManager.StarCamera.clearFlags = CameraClearFlags.SolidColor;
			SolarCameraManager.StarCamera.backgroundColor = Color.black;
		}

		pointsManager.LoadHuds();
		pointsManager.ApplyTextures(false);
		
		// The star camera renders the first point set and the main camera the second.
		BaseCameraManager.SetPoints(SolarCameraManager.StarCamera, pointsManager.AllPoints1);
		BaseCameraManager.SetPoints(SolarCameraManager.MainCamera, pointsManager.AllPoints2);

		// These subscriptions are removed again in OnDestroy.
		SolarCameraManager.StereoAnaglyphChanged += OnStereoAnaglyphChanged;
		SolarCameraManager.StereoTVChanged += OnStereoTVChanged;
		SolarCameraManager.PlanetMode += PlanetMode;
	}
	
	/// <summary>
	/// Cancels a fling and stops a camera flight, except in the orrery view, where the flight also
	/// drives the satellite fades.
	/// </summary>
	private void StopCameraMovement() {
		_slideAngle = 0;
		_slideAxe = Vector3.zero;
		
		if (_cameraAnimator.Pending && _currentState != State.OrreryMode)
			_cameraAnimator.StopAnimation ();
	}

	/// <summary>
	/// Switches the view instantly, without the SolarAnimator clip. It climbs from the selected
	/// body to its main body, takes that body's base multiplier as the scene scale, then rescales
	/// every body and star for the chosen view.
	/// </summary>
	private void SetViewMode(bool isOrrery) {
		if (SelectedPlanet == null)
			return;

		distanceSpeed = 0;
		
		Planet mainPlanet = SelectedPlanet;
		
		// Climbs parent links until a main body is reached.
		while (!mainPlanet.IsMainPlanet)
			mainPlanet = mainPlanet.ParentPlanet;
		
		TotalMultiplier = mainPlanet.BaseGlobalMultiplier;
		
		// Orrery: main bodies take the shared scale, artificial satellites of the main body keep
		// their own base scale, and non-main bodies outside the main body's system are hidden with
		// a multiplier of 0; natural moons of the main body keep their current multiplier.
		if (isOrrery) {
			foreach (Planet planet in AllPlanets) {
				if (planet.IsMainPlanet)
					planet.GlobalMultiplier = TotalMultiplier;
				
				if (planet.IsArtificialSatellite && planet.ParentPlanet == mainPlanet) {
					planet.GlobalMultiplier = planet.BaseGlobalMultiplier;
				}
				
				if (!planet.IsMainPlanet && planet.ParentPlanet != mainPlanet) {
					planet.GlobalMultiplier = 0.0f;
				}
				
				// Orbits and radii use the orrery multipliers, and rings are rescaled to match the
				// new radius.
				planet.LocalMultiplier = planet.MultOrbit;
				planet.Radius = planet.MultRadius * planet.RealRadius;
				planet.UpdateRings (planet.MultRadius);
			}
			
			foreach (Planet starPlanet in AllStars)
			{
				starPlanet.LocalMultiplier = starPlanet.MultOrbit;
				starPlanet.Radius = starPlanet.MultRadius * starPlanet.RealRadius;
			}
			
			_currentState = StateInViewModeAnimation = State.OrreryMode;
		} else {
			// Proportional: every body returns to a multiplier of 1, its base orbit scale and its
			// real radius.
			foreach (Planet planet in AllPlanets) {
				planet.GlobalMultiplier = 1.0f;
				planet.LocalMultiplier = planet.BaseMultOrbit;
				planet.Radius = planet.RealRadius;
				planet.UpdateRings (1.0f);
			}
			
			foreach (Planet starPlanet in AllStars)
			{
				starPlanet.GlobalMultiplier = 1.0f;
				starPlanet.LocalMultiplier = starPlanet.BaseMultOrbit;
				starPlanet.Radius = starPlanet.RealRadius;
			}
			
			_currentState = StateInViewModeAnimation = State.ProportionalMode;
		}

		States.isOrreryMode = isOrrery;
		// The camera's minimum distance is recomputed from the radius just set, then the chosen
		// view is saved.
		SolarCameraManager.UpdateMinDistance(SelectedPlanet.Radius);
		States.Save ();
	}
	
	/// <summary>
	/// Static entry point for callers without a reference; does nothing when no instance exists.
	/// </summary>
	public static void TryToToggleViewMode() {
		if (Instance == null)
			return;

		Instance.ToggleViewMode ();
	}

	/// <summary>
	/// Starts an animated switch between the two views. The target state is only reached when
	/// Update sees the list_planets clip finish; from any non-resting state neither branch runs and
	/// the saved view is written back unchanged.
	/// </summary>
	public void ToggleViewMode() {
		distanceSpeed = 0;
		
		StopCameraMovement ();
		
		bool isOrrery = States.isOrreryMode;
		
		// In single-planet mode a 4-second label names the view being entered.
		if (IsPlanetMode && SinglePlanetMode) {
			CloseStereoInfo();
			_stereoInfo = (GameObject)Instantiate(Resources.Load("StereoInfo"));
			_stereoInfo.name = "StereoInfo";
			_stereoInfoTimer = 4;
			_stereoInfo.transform.position = new Vector3 (0, 0, 5);
			_stereoInfo.transform.localScale = new Vector3 (1.5f, 1.5f, 1.5f);
			_stereoInfo.transform.parent = _solarAnimator.transform;

			TextMesh info = _stereoInfo.GetComponent<TextMesh>();
			int linesCount;

			// The text names the view being switched to: leaving the orrery shows the proportional
			// label.
			info.text = Strings.AlignText(Localization.Localize(_currentState == State.OrreryMode ? "PROPORTIONAL_VIEW_MODE" : "ORRERY_VIEW_MODE"), 50, out linesCount);
		}
		
		// The orrery check runs first and changes the state, so the proportional check below
		// cannot also fire in the same call.
		if (_currentState == State.OrreryMode) {
			isOrrery = false;
			_currentState = State.TurnOrreryOff;
			_solarAnimator.TurnOrreryOff(this);
		}
		
		if (_currentState == State.ProportionalMode) {
			isOrrery = true;
			_currentState = State.TurnOrreryOn;
			_solarAnimator.TurnOrreryOn(this);
		}
		
		States.isOrreryMode = isOrrery;
		States.Save();
		SolarCameraManager.UpdateMinDistance(SelectedPlanet.Radius);
	}
	
	/// <summary>
	/// Runs the activation handler once right away and then on each later activation; a screen
	/// already connected is handled immediately.
	/// </summary>
	public override void OnEnableImplEvrerel() {
		OnApplicationDidBecomeActive();
		Platform.UIEventsDispatcher.applicationDidBecomeActive += OnApplicationDidBecomeActive;

		ExternalScreenManager.ExternalScreenChanged += HandleExternalScreenChanged;
		if (ExternalScreenManager.HasExternalTexture)
			OnScreenConnected();
	}
	
	/// <summary>
	/// Routes the external-screen event to the connect or disconnect path.
	/// </summary>
	private void HandleExternalScreenChanged(bool hasExternalScreen) {
		if (hasExternalScreen)
			OnScreenConnected();
		else
			OnScreenDisconnected();
	}

	/// <summary>
	/// Detaches the device camera from its render texture and clears Instance, so static accessors
	/// fall back while the object is disabled.
	/// </summary>
	public override void OnDisableImplEvrerel() {
		if (ExternalScreenManager.deviceCamera != null)
			ExternalScreenManager.deviceCamera.targetTexture = null;
		
		Instance = null;
		Platform.UIEventsDispatcher.applicationDidBecomeActive -= OnApplicationDidBecomeActive;
		
		ExternalScreenManager.ExternalScreenChanged -= HandleExternalScreenChanged;
	}
	
	/// <summary>
	/// Empties the body lists and removes every subscription made in Awake and OnEnableImplEvrerel;
	/// the orientation handler is only removed while the Orientation singleton still exists.
	/// </summary>
	private void OnDestroy() {
		Debug.Log("SolarSystem OnDestroy");
		AllPlanets.Clear();
		AllStars.Clear();
		Instance = null;
		
		if(Orientation.HasInstance)
			Orientation.Instance.OrientationChanged -= OnOrientationChanged;
		SolarCameraManager.StereoAnaglyphChanged -= OnStereoAnaglyphChanged;
		SolarCameraManager.StereoTVChanged -= OnStereoTVChanged;
		SolarCameraManager.PlanetMode -= PlanetMode;
		Platform.UIEventsDispatcher.applicationDidBecomeActive -= OnApplicationDidBecomeActive;
		
		ExternalScreenManager.ExternalScreenChanged -= HandleExternalScreenChanged;
	}

	~SolarSystem() {
		Debug.Log("SolarSystem destructor");
	}
	
	/// <summary>
	/// On resume, consumes a planet name passed by launch URL and flies to that body. The name is
	/// reset at once so it is used only once, and an unavailable item leaves the selection
	/// unchanged.
	/// </summary>
	public void OnApplicationPause(Boolean pause)
	{
		if (!pause) {
			string planetName = LaunchByURL.LaunchURLplanetName();
			LaunchByURL.ResetLaunchURLplanetName();
			if (!string.IsNullOrEmpty(planetName)) {
				Planet newPlanet = null;
				foreach (Planet p in AllPlanets)
				{
					if (p.name != planetName)
						continue;
						
					if (!SolarWalkUI.Instance.CheckItemAvailability(planetName))
						break;
					
					newPlanet = p;
					break;
				}
				if (newPlanet != null) {
					SetSelectedPlanet(newPlanet, true, false);
				}
			}
		}
	}

	/// <summary>
	/// Chooses the starting body and view and starts the opening fade. Start runs after Awake, so
	/// the body fields and AllPlanets are already filled here.
	/// </summary>
	void Start() {
		Debug.Log ("Screen resolution = " + Screen.dpi);
		primaryPlanets = new Planet[] { sun, mercury, venus, earth, mars, jupiter, saturn, uranus, neptune, pluto };

		LightmapSettings.lightmapsMode = LightmapsMode.Single;

		// Baseline for the per-frame Julian date difference in Update.
		_previousJD = TimeMachineManager.JD;
		
		TleOrbits.LoadAllSatellites (AllPlanets);
		GameObject cameraFade = null;

		// Without an active RunApplication the fade uses a splash texture chosen by screen
		// proportions and orientation; otherwise it is a plain fade.
		if (!RunApplication.IsActive() ) {
			cameraFade = iTween.CameraFadeAdd( (Texture2D) Resources.Load( "InterfaceTextures/solarwalk" + lib.Utils.ScreenProportionsAndOrientation));
		} else {
			cameraFade = iTween.CameraFadeAdd();
		}
		if (cameraFade)
		{
			cameraFade.layer = LayerMask.NameToLayer("Interface");
			cameraFade.GetComponent<GUITexture>().color = new Color(0.5f, 0.5f, 0.5f, 1.0f);
		} else {
			Debug.LogError("CameraFade is null");
		}
		
		if (SolarWalkUI.Instance != null)
		{
			SolarWalkUI.Instance.PrepareUI();
		}

		// Callbacks for the two overlay cameras: each sets the orthographic size to half the
		// height and resets the camera position; the second also moves the 3D-glasses object to
		// the horizontal center at 128 pixels up.
		SolarCameraManager.SetSizeChangedEvents(
			(camera, width, height) => {
				Debug.Log("Interface camera changed");
				var cam = camera.GetComponent<Camera>();
				cam.orthographicSize = height/2;
				camera.transform.position = new Vector3(0,0,0);
			},
			(camera, width, height) => {
				float z = 10f;
				
				GameObject glasses3D = GameObject.Find("Glasses3D");
				if (glasses3D)
				{
					glasses3D.transform.position = new Vector3(width/2, 128, z);
				}

				var cam = camera.GetComponent<Camera>();
				cam.orthographicSize = height/2;
				camera.transform.position = new Vector3(0,0,0);
			});

		string planetName = LaunchByURL.LaunchURLplanetName();
		LaunchByURL.ResetLaunchURLplanetName();
		Planet startingPlanet = null;
		
		// Preffered starting planet if not null
		if (theOnlyPlanet != null) {
			startingPlanet = theOnlyPlanet;
		} else if (!string.IsNullOrEmpty(planetName)) {
			foreach (Planet p in AllPlanets)
			{
				if (p.name != planetName)
					continue;

				if (!SolarWalkUI.Instance.CheckItemAvailability(planetName))
					break;

				startingPlanet = p;
				break;
			}
		}
		
		if (startingPlanet == null)
			startingPlanet = earth;

		// The saved view is applied after selection so it uses the new selected body's main body
		// for the scale.
		SetSelectedPlanet (startingPlanet, true, false);
		SetViewMode (States.isOrreryMode);

		TimeMachineManager.Now = true;
		
		Application.targetFrameRate = 60;
	
		RunApplication.Step();
		StartCoroutine(WaitTexturesPrepared());

		UpdateDisplayMode ();
	}

	/// <summary>
	/// Coroutine for the opening shot. It first aims the camera at the scene center; with
	/// RunApplication active and a body selected it starts a 5-second flight from very far out and
	/// fades in one frame later. Otherwise it waits until a body is selected before fading.
	/// </summary>
	private IEnumerator WaitTexturesPrepared()
	{
		SolarCameraManager.MainRotation = Quaternion.LookRotation (LookAtCenter (SolarCameraManager.Alpha, SolarCameraManager.Theta), Vector3.up);
		
		if (SelectedPlanet == null)
		{
			SolarCameraManager.MainPosition = Vector3.zero;
		}
		else
		{
			SolarCameraManager.MainPosition = SelectedPlanet.SurfaceTransform.position + SolarCameraManager.PositionFromAlphaTheta;
		}
		
		bool tweenStarted = false;
		if (RunApplication.IsActive () ) {
			if (SelectedPlanet != null)
			{
				RunApplication.Step();
				SolarCameraManager.UpdateDistanceLimits (SelectedPlanet.MinCameraDistanceToPlanet, SelectedPlanet.Radius, SelectedPlanet.IsArtificialSatellite ? 1.5f : 1.0f);
				
				// Starting distance for the opening flight before the animator brings the camera
				// to the optimal distance.
				SolarCameraManager.Distance = 2e14f;
				
				Vector3 planetPosition = SelectedPlanet.LastPosition;
				
				// The start angle is 90 degrees past the body's direction in the x-z plane; e.g. a
				// body at x = 0, z = 1 gives atan2 = 0 and alpha = π/2.
				SolarCameraManager.Alpha = Mathf.Atan2(planetPosition.x, planetPosition.z) + Mathf.PI / 2;
				SolarCameraManager.Theta = 0;
				
				_cameraAnimator.SetCurrentFrame ();
				_cameraAnimator.AnimationTime = 5;
				_cameraAnimator.SetDistanceLn (true);
				_cameraAnimator.StartAnimation (SolarCameraManager.Alpha, SolarCameraManager.Theta, SolarCameraManager.OptimalDistance, planetPosition, TotalMultiplier, SolarCameraManager.MainUp, true, false);
				
				yield return new WaitForEndOfFrame();
				RunApplication.Step();
				// iTween calls StartShow on this object when the fade completes, which removes the
				// fade overlay.
				iTween.CameraFadeTo (iTween.Hash("name", "FadeScreen",
				                                 "amount", 0f,
				                                 "time", 0.8f,
				                                 "easetype", "easeInOutCubic",
				                                 "oncomplete", "StartShow",
				                                 "oncompletetarget", gameObject
				                                 ));
				tweenStarted = true;
			}
		}
		while (SelectedPlanet == null)
		{
			yield return new WaitForEndOfFrame();
		}
		
		// The fallback fade runs only if the flight branch did not start one.
		if (!tweenStarted)
		{
			iTween.CameraFadeTo (iTween.Hash("name", "FadeScreen",
			                                 "amount", 0f,
			                                 "time", 0.8f,
			                                 "easetype", "easeInOutCubic",
			                                 "oncomplete", "StartShow",
			                                 "oncompletetarget", gameObject
			                                 ));
		}
	}
	
	/// <summary>
	/// Sends rendering to the external screen's texture and removes the device camera targets.
	/// </summary>
	private void OnScreenConnected() {
		SolarCameraManager.UpdateExternalCameras( ExternalScreenManager.externalTexture);
		SolarCameraManager.UpdateDeviceCameras(null);
	}
	
	/// <summary>
	/// Stereo TV mode is dropped when the external screen goes away.
	/// </summary>
	private void OnScreenDisconnected() {
		if(SolarCameraManager.IsStereoTV)
			States.IsStereoTv = false;
		 
		SolarCameraManager.UpdateExternalCameras( null);
	}

	private void StartShow()
	{
		iTween.CameraFadeDestroy();
	}

	/// <summary>
	/// Starts a 2-second flight to the given spherical camera values around the selected body,
	/// interpolating distance on a log scale.
	/// </summary>
	void MoveCameraToAlphaThetaDistance( float targetAlpha, float targetTheta, float distance, bool lookAtCenter) {
		_cameraAnimator.SetCurrentFrame();
		
		_cameraAnimator.AnimationTime = 2.0f;
		_cameraAnimator.SetDistanceLn(true);
		
		_cameraAnimator.StartAnimation(targetAlpha, targetTheta, distance, SelectedPlanet.LastPosition, TotalMultiplier, Vector3.up, lookAtCenter, false);
	}
	
	public void UpdateDisplayMode() {
		SolarCameraManager.UpdateDisplayMode();
	}
	
	/// <summary>
	/// Keeps the camera out of bodies other than the selected one. It finds the first visible body
	/// closer than its clearance and moves the camera around the selected body until the clearance
	/// holds. Returns true only when it moved the camera and wants the flight restarted.
	/// </summary>
	private bool AvoidCameraCollisions() {
		if (SelectedPlanet == null || !FeaturesAvailability.SupportVertexProgram) {
			SolarCameraManager.UpdatedPosition = SolarCameraManager.MainPosition;
			return false;
		}

		Vector3 mainPlanetPos = SelectedPlanet.SurfaceTransform.position;
		Vector3 planetPos = Vector3.zero;
		Vector3 toPlanet = Vector3.zero;
		
		float distanceToPlanet = 0;
		float minDistanceToPlanet = 0;
		bool needRotate = false;
		
		foreach (Planet planet in AllPlanets) {
			// Skipped: the selected body, bodies smaller than 0.01 on screen, bodies without a
			// surface, and bodies whose radius is exactly 1e-6.
			if (planet == SelectedPlanet)
				continue;
			if (planet.PlanetScreenSize < 0.01f)
				continue;
			if (planet.SurfaceTransform == null)
				continue;
			if (planet.Radius == 1e-6f)
				continue;
			
			// Clearance is 1.2 radii, or 1.03 radii for the earth when an artificial satellite is
			// selected; the orrery adds the near-plane distance.
			float coefToRadius = SelectedPlanet.IsArtificialSatellite && (planet == earth) ? 1.03f : 1.2f;
			
			planetPos = planet.SurfaceTransform.position;
			minDistanceToPlanet = planet.Radius * coefToRadius + (_currentState == State.OrreryMode ? SolarCameraManager.ZNear : 0);
			toPlanet = planetPos - SolarCameraManager.MainPosition;
			distanceToPlanet = toPlanet.magnitude;
			
			// Only the first offending body in list order is handled.
			if (distanceToPlanet < minDistanceToPlanet) {
				needRotate = true;
				break;
			}
		}
		
		// Three strategies: during a flight, step the camera pose; during a zoom, step the camera
		// and re-aim it; during a rotation, jump straight to the boundary.
		if (needRotate) {
			if (_cameraAnimator.Pending) {
				// Rotation happens in the plane through the selected body, the camera and the
				// obstacle; if the three are on one line there is no plane and nothing moves.
				Vector3 normal = Vector3.Cross(SolarCameraManager.MainPosition - mainPlanetPos, planetPos - mainPlanetPos);
				if (normal.magnitude == 0) return false;
				
				Quaternion qRotationPos = Quaternion.AngleAxis (MIN_ANGLE_SPEED, normal);
				Quaternion qRotationNeg = Quaternion.AngleAxis (-MIN_ANGLE_SPEED, normal);
				
				Vector3 rotatedPosPos = qRotationPos * (SolarCameraManager.MainPosition - mainPlanetPos) + mainPlanetPos;
				Vector3 rotatedPosNeg = qRotationNeg * (SolarCameraManager.MainPosition - mainPlanetPos) + mainPlanetPos;
				
				float distancePosPos = Vector3.Distance(rotatedPosPos, planetPos);
				float distanceNegPos = Vector3.Distance(rotatedPosNeg, planetPos);
				
				// Picks the 0.1-degree turn direction that increases the distance to the obstacle.
				Quaternion qRotation = distancePosPos > distanceNegPos ? qRotationPos : qRotationNeg;
				
				// Up to 900 steps of 0.1 degrees, i.e. 90 degrees; if still too close after that,
				// the code falls through and returns false.
				for (int i = 0; i < 900; i++) {
					if (distanceToPlanet >= minDistanceToPlanet)
						return true;
					
					SolarCameraManager.MainPosition = qRotation * (SolarCameraManager.MainPosition - mainPlanetPos) + mainPlanetPos;
					// During a flight both position and rotation turn together so the framed view
					// is kept.
					SolarCameraManager.MainRotation = qRotation * SolarCameraManager.MainRotation;
					SolarCameraManager.SetAlphaTheta (SolarCameraManager.MainPosition - mainPlanetPos);
					
					toPlanet = planetPos - SolarCameraManager.MainPosition;
					distanceToPlanet = toPlanet.magnitude;
				}
			} else if (_actionIsZoom) {
				Vector3 normal = Vector3.Cross(SolarCameraManager.MainPosition - mainPlanetPos, planetPos - mainPlanetPos);
				if (normal.magnitude == 0) return false;
				
				Quaternion qRotationPos = Quaternion.AngleAxis (MIN_ANGLE_SPEED, normal);
				Quaternion qRotationNeg = Quaternion.AngleAxis (-MIN_ANGLE_SPEED, normal);
				
				Vector3 rotatedPosPos = qRotationPos * (SolarCameraManager.MainPosition - mainPlanetPos) + mainPlanetPos;
				Vector3 rotatedPosNeg = qRotationNeg * (SolarCameraManager.MainPosition - mainPlanetPos) + mainPlanetPos;
				
				float distancePosPos = Vector3.Distance(rotatedPosPos, planetPos);
				float distanceNegPos = Vector3.Distance(rotatedPosNeg, planetPos);
				
				Quaternion qRotation = distancePosPos > distanceNegPos ? qRotationPos : qRotationNeg;
				
				for (int i = 0; i < 900; i++) {
					if (distanceToPlanet >= minDistanceToPlanet)
						return true;
					
					SolarCameraManager.MainPosition = qRotation * (SolarCameraManager.MainPosition - mainPlanetPos) + mainPlanetPos;
					SolarCameraManager.UpdatedPosition = SolarCameraManager.MainPosition;
					// In zoom mode the camera is re-aimed at the selected body after each step,
					// and UpdatedPosition follows so later frames start from the cleared pose.
					SolarCameraManager.MainRotation = Quaternion.LookRotation (mainPlanetPos - SolarCameraManager.MainPosition, SolarCameraManager.MainUp);
					
					toPlanet = planetPos - SolarCameraManager.MainPosition;
					distanceToPlanet = toPlanet.magnitude;
				}
				
				return false;
			} else {
				
				/*
 * A * x * x - 2 A * x + (A - d) * (A - d) - e * e = 0
 * 
 * впрочем есть два решения:
 * 
 * x1 = {1 / (X1 * X1 + Y1 * Y1 + Z1 * Z1 - 2 * (X1 * X0 + Y1 * Y0 + Z1 * Z0) + X0 * X0 + Y0 * Y0 + Z0 * Z0)} * {X1 * A + Y1 * B + Z1 * C - (
 * X1 * X0 + Y1 * Y0 + Z1 * Z0 + |e^2(X1 * X1 + Y1 * Y1 + Z1 * Z1 - 2 * (X1 * X0 + Y1 * Y0 + Z1 * Z0) + X0 * X0 + Y0 * Y0 + Z0 * Z0) - (Z0 * X1 - X0 * Z1)^2 - (Y0 * X1 - X0 * Y1)^2 - (Y0 * Z1 - Z0 * Y1)^2| )}
 * x2 = {1 / (X1 * X1 + Y1 * Y1 + Z1 * Z1 - 2 * (X1 * X0 + Y1 * Y0 + Z1 * Z0) + X0 * X0 + Y0 * Y0 + Z0 * Z0)} * {X1 * A + Y1 * B + Z1 * C - (
 * X1 * X0 + Y1 * Y0 + Z1 * Z0 - |e^2(X1 * X1 + Y1 * Y1 + Z1 * Z1 - 2 * (X1 * X0 + Y1 * Y0 + Z1 * Z0) + X0 * X0 + Y0 * Y0 + Z0 * Z0) - (Z0 * X1 - X0 * Z1)^2 - (Y0 * X1 - X0 * Y1)^2 - (Y0 * Z1 - Z0 * Y1)^2| )}
 * х
 * */
				
				Vector3 dMinusO = SolarCameraManager.MainPosition - mainPlanetPos; //(X1-X0, Y1-Y0, Z1-Z0)
				// Finds the factor x for which the point selected + x·(camera - selected) lies
				// exactly at the clearance from the obstacle, by solving A2·x² + B2·x + C2 = 0
				// from |selected + x·d - obstacle|² = clearance².
				float A2 = dMinusO.sqrMagnitude;
				float B2 = 2 * Vector3.Dot (dMinusO, mainPlanetPos - planetPos);
				float C2 = (mainPlanetPos - planetPos).sqrMagnitude - minDistanceToPlanet * minDistanceToPlanet;
				float D = B2 * B2 - 4 * A2 * C2;
				float sqrtD = Mathf.Sqrt(D);
				float x1 = (- B2 + sqrtD) / (2 * A2);
				float x2 = (- B2 - sqrtD) / (2 * A2);
				
				Vector3 Pos1 = mainPlanetPos + x1 * dMinusO;
				Vector3 Pos2 = mainPlanetPos + x2 * dMinusO;
				
				// Of the two boundary points, the one nearer the last adjusted position wins, so
				// the camera makes the smallest jump.
				if ((Pos1 - SolarCameraManager.UpdatedPosition).magnitude < (Pos2 - SolarCameraManager.UpdatedPosition).magnitude)
					SolarCameraManager.MainPosition = Pos1;
				else
					SolarCameraManager.MainPosition = Pos2;
					
				SolarCameraManager.SetAlphaTheta (SolarCameraManager.MainPosition - mainPlanetPos);
				SolarCameraManager.MainRotation = Quaternion.LookRotation (mainPlanetPos - SolarCameraManager.MainPosition, SolarCameraManager.MainUp);
				SolarCameraManager.UpdatedPosition = SolarCameraManager.MainPosition;
				return true;
			}
		}
		
		// With no collision the adjusted position is simply the raw one.
		SolarCameraManager.UpdatedPosition = SolarCameraManager.MainPosition;
		return false;
	}
	
	/// <summary>
	/// Plans the camera move for a new selection. It finds the main bodies of the new and old
	/// selection, chooses the point to fly to, rebuilds spherical camera values around that point
	/// from the current camera, then either animates or jumps; in the orrery it also queues which
	/// satellite systems fade in, fade out or rescale.
	/// </summary>
	void SelectPlanetAndMoveCamera(Planet previousPlanet, bool animated)
	{
		distanceSpeed = 0;

		Planet mainPlanet = SelectedPlanet;
		
		while (!mainPlanet.IsMainPlanet)
			mainPlanet = mainPlanet.ParentPlanet;

		
		Planet previousMainPlanet = previousPlanet;
		
		// The loop tests previousPlanet, which is null exactly when previousMainPlanet starts
		// null.
		while (previousPlanet != null && !previousMainPlanet.IsMainPlanet)
			previousMainPlanet = previousMainPlanet.ParentPlanet;
		
		
		Vector3 mainPlanetPosition = SelectedPlanet.LastPosition;
		float animationTime = 2;
		
		// Moving into another main body's system, or onto a star: the orrery flies to the main
		// body, and the proportional view does so only for artificial satellites, with a 3-second
		// flight.
		if (((mainPlanet != SelectedPlanet) && (mainPlanet != previousMainPlanet)) || SelectedPlanet.IsStar) {
			if (_currentState == State.OrreryMode) {
				mainPlanetPosition = mainPlanet.LastPosition;
			} else {
				if (SelectedPlanet.IsArtificialSatellite) {
					mainPlanetPosition = mainPlanet.LastPosition;
					animationTime = 3;
				}
			}
		}
		
		// Distance and angles are recomputed from where the camera is now, so the flight starts
		// from the visible pose.
		Vector3 prevPosition = SolarCameraManager.MainCamera.transform.position;
		SolarCameraManager.Distance = Vector3.Distance(mainPlanetPosition, prevPosition);
		
		prevPosition -= mainPlanetPosition;
		
		SolarCameraManager.SetAlphaTheta(prevPosition);
		
		SolarCameraManager.UpdateDistanceLimits (SelectedPlanet.MinCameraDistanceToPlanet, SelectedPlanet.Radius, SelectedPlanet.IsArtificialSatellite ? 1.5f : 1.0f);
		
		if (_currentState != State.OrreryMode) {
		
			_cameraAnimator.SetCurrentFrame ();
			if (animated) {
				_cameraAnimator.AnimationTime = animationTime;
			} else {
				_cameraAnimator.AnimationTime = 0f;
			}
			
			if (animated) {
				// Distance is interpolated on a log scale only when staying within the same main
				// body's system.
				_cameraAnimator.SetDistanceLn (mainPlanet == previousMainPlanet);
				_cameraAnimator.StartAnimation (SolarCameraManager.Alpha, 0, SolarCameraManager.OptimalDistance, mainPlanetPosition, TotalMultiplier, Vector3.up, previousPlanet == SelectedPlanet, true);
			} else {
				// Without animation the camera takes its final angle, distance and up at once and
				// the extra look rotation is dropped.
				SolarCameraManager.Theta = 0f;
				SolarCameraManager.Distance = SolarCameraManager.OptimalDistance;
				SolarCameraManager.MainUp = Vector3.up;
				
				QAddRotation = Quaternion.identity;
			}
			
		} else {
			
			// Orrery view tilt is half the vertical field of view, converted to radians; a
			// 60-degree field gives about 0.524.
			float neededTheta = 0.5f * Mathf.Deg2Rad * SolarCameraManager.MainCamera.fieldOfView;
			float neededDistance = SolarCameraManager.OptimalDistance;
			
			_cameraAnimator.SetCurrentFrame ();
			if (animated) {
				if (SelectedPlanet.IsArtificialSatellite && previousMainPlanet != earth) {
					_cameraAnimator.AnimationTime = animationTime;
				} else {
					_cameraAnimator.AnimationTime = 1;
				}
			} else {
				_cameraAnimator.AnimationTime = 0f;
			}
			
			if (animated) {
				_cameraAnimator.SetDistanceLn (true);
				_cameraAnimator.StartAnimation (SolarCameraManager.Alpha, neededTheta, neededDistance, mainPlanetPosition, mainPlanet.BaseGlobalMultiplier, Vector3.up, previousPlanet == SelectedPlanet, false);
			} else {
				SolarCameraManager.Theta = neededTheta;
				SolarCameraManager.Distance = neededDistance;
				SolarCameraManager.MainUp = Vector3.up;
				TotalMultiplier = mainPlanet.BaseGlobalMultiplier;
				QAddRotation = Quaternion.identity;
			}
			
			// Children of the new main body that are not fully shown fade in, unless the sun is
			// selected.
			if (SelectedPlanet != sun) {
				foreach (Planet child in mainPlanet.Children) {
					if (child.GlobalMultiplier != 1)
						_animateOnSatellites.Add (child);
				}
			}
			
			// Children of the previous main body fade out when leaving its system, unless the
			// previous selection was the sun.
			if (previousPlanet != sun && previousMainPlanet != mainPlanet) {
				foreach (Planet child in previousMainPlanet.Children) {
					_animateOffSatellites.Add (child);
				}
			}
			
			// Main bodies whose scale differs from the new main body's base scale follow the
			// animator's multiplier.
			foreach (Planet planet in AllPlanets) {
				if (planet.IsMainPlanet && planet.GlobalMultiplier != mainPlanet.BaseGlobalMultiplier) {
					_animateMainPlanets.Add (planet);
				}
			}
			
			// Without animation the fades are applied at their end values at once and the lists
			// are emptied.
			if (!animated) {
				foreach (Planet p in _animateOnSatellites) {
					p.GlobalMultiplier = 1;
				}
				
				foreach (Planet p in _animateOffSatellites) {
					p.GlobalMultiplier = 0;
				}
				
				foreach (Planet p in _animateMainPlanets) {
					p.GlobalMultiplier = TotalMultiplier;
				}
				
				CleanAnimationLists();
			}
		}
	}
	
	/// <summary>
	/// Central selection path used by touch, search, URL launch and single-planet mode. In
	/// single-planet mode only that body, its direct children, or charon when the body is pluto may
	/// be chosen; anything else is ignored.
	/// </summary>
	public void SetSelectedPlanet(Planet planet, bool animated, bool ignoreSave) {	
		if (planet == null)
			return;

		if (theOnlyPlanet != null && planet != theOnlyPlanet && planet.ParentPlanet != theOnlyPlanet) {
			if (planet.name != "charon" || theOnlyPlanet.name != "pluto")
				return;
		}

		Analytics.LogEvent("SelectObject", planet.CategoryString, planet.name, true);

		// An orrery flight already running is finished at its current progress, with the fades
		// applied, so the new plan starts from settled multipliers.
		if (_currentState == State.OrreryMode && _cameraAnimator.Pending) {
			_cameraAnimator.StopAnimationImmediately();
			AnimateSatellites();
			CleanAnimationLists();
		}
		
		// The old body is deselected before the new one is stored; the camera plan below needs the
		// old body as previousPlanet.
		if (SelectedPlanet != null)
			SelectedPlanet.Selected = false;
		
		Planet previousPlanet = SelectedPlanet;
		_selectedPlanet = planet;
		
		SelectedPlanet.Selected = true;
		
		if (_cameraAnimator.Pending)
			_cameraAnimator.StopAnimation();
		
		SelectPlanetAndMoveCamera(previousPlanet, animated);
		
		// Time speed is capped by the new body; a missing body gives -1.
		TimeMachineManager.MaxJDPerSec = (SelectedPlanet ? SelectedPlanet.maxJDPerSecond : -1f);
		
		TimeMachineManager.SetDateLimits(SelectedPlanet.MinValidDate, SelectedPlanet.MaxValidDate);
		
		StopAutoMove();
		
		SolarCameraManager.UpdateMinDistance(SelectedPlanet.Radius);
		
		// Stars are placed again relative to the new selection.
		foreach (Planet planetStar in AllStars)
		{
			planetStar.UpdatePosition(TimeMachineManager.JD, SelectedPlanet);
		}

		if (SolarWalkUI.Instance != null)
			SolarWalkUI.Instance.UpdateDynamicLabel(planet.Title);
	}
	
	// for searching
	public bool GoToObject(string objectName)
	{
		Planet findedPlanet = null;
		foreach (Planet planet in AllPlanets)
		{
			if (planet.name == objectName)
			{
				findedPlanet = planet;
				break;
			}
		}
		
		if (findedPlanet != null) {
			Debug.Log("GoToObject->SetSelectedPlanet");
			SetSelectedPlanet(findedPlanet, false, false);
			return true;
		}
		
		return false;
	}
	
	public bool IsPlace(string itemId) {
		
		foreach (var p in AllPlanets) {
			if (HasPlace(p, itemId))
				return true;
		}
			
		return false;
	}

	public bool HasPlace(Planet p, string itemId) {
		
		return false;
	}

	/// <summary>
	/// Returns false as soon as an artificial satellite of the earth has a trajectory valid at the
	/// current date, and true otherwise, including when there are none.
	/// </summary>
	bool IsSatellitesEnabled() {
		foreach (Planet p in earth.Children) {
			if (p.IsArtificialSatellite  && p.Trajectory.IsValid(TimeMachineManager.JD))
				return false;
		}
		
		return true;
	}

	/// <summary>
	/// Turns the star label camera on or off when it exists.
	/// </summary>
	public void SetStarLabelActive (bool active) {
		if (SolarCameraManager.StarLabelCamera != null)
			SolarCameraManager.StarLabelCamera.enabled = active;
	}

	/// <summary>
	/// Starts the info panel animation in or out. Going in stores the camera's alpha, theta,
	/// distance and up so the camera can return afterward, and Update moves to InfoScreen when the
	/// clip ends. Going out is allowed only from InfoScreen.
	/// </summary>
	public void InfoAppear(bool appear) {
		if (appear) {
			distanceSpeed = 0;
			StopCameraMovement();
			
			SolarCameraManager.PreviousAlpha = SolarCameraManager.Alpha;
			SolarCameraManager.PreviousTheta = SolarCameraManager.Theta;
			SolarCameraManager.PreviousDistance = SolarCameraManager.Distance;
			SolarCameraManager.PreviousUp = SolarCameraManager.MainUp;
			
			this._currentState = State.InfoAppear;
			_solarAnimator.InfoAnimation(this, true);
			SelectedPlanet.ShowChild = false;
		} else {
			if (this._currentState != State.InfoScreen)
				return;
			
			this._currentState = State.InfoDisappear;
			_solarAnimator.InfoAnimation(this, false);
			SelectedPlanet.CloseInfo();
			SelectedPlanet.ShowChild = true;
		}
	}

	public void ShowInterior(bool on) {
		SelectedPlanet.ShowInterior(on);
	}
	
	/// <summary>
	/// Maps coef 0 to 1 and coef of 1 or more to 0; Update multiplies the info rotation by this
	/// value.
	/// </summary>
	public void CenterPlanet(float coef) {
		SolarCameraManager.InfoRotationCoefficient = Mathf.Clamp01(1.0f - coef);
	}
	
	/// <summary>
	/// Turns a screen drag into a rotation axis and angle with a virtual trackball. Both points are
	/// lifted onto a sphere of radius R around the screen center; the axis is the screen-plane
	/// normal of the drag and the angle is the arc between the lifted points. Returns false when
	/// either point lies outside the sphere or the drag has zero length.
	/// </summary>
	bool CalcOrthoAndAngle(Vector2 screenPos1, Vector2 screenPos2, ref Vector3 ortho, ref float angle) {
		Vector2 center = new Vector2(Screen.width / 2, Screen.height / 2);
		
		// The trackball grows with the selected body's screen size, capped at 7 screens, but never
		// shrinks below half the larger screen side.
		float speedCoef = Mathf.Min(7, SelectedPlanet.PlanetScreenSize);
		
		double R = speedCoef * Math.Min (Screen.width, Screen.height) / 2;
		
		Vector2[] basePostions = new Vector2[] { screenPos1, screenPos2, (screenPos1 + screenPos2) / 2 };
		
		for (int i = 0; i < 3; i++)
			_pos[i] = basePostions[i] - center;
		
		R = Math.Max(R, Math.Max(Screen.width, Screen.height) / 2.0);
		
		// Example: a 1000×1000 screen with screen size 1 gives R = 500; a drag from (500,500) to
		// (550,500) maps to (0,0) and (0.1,0) and stays inside.
		if (_pos[0].magnitude > R || _pos[1].magnitude > R)
			return false;
		
		for (int i = 0; i < 3; i++) {
			_posx[i] = _pos[i].x / R;
			_posy[i] = _pos[i].y / R;
			// The sphere's front face has negative z, so points nearer the center lie deeper.
			_posz[i] = -Math.Sqrt(1- (_posx[i] * _posx[i]) - (_posy[i] * _posy[i]));
		}
		
		// (A, B) is the drag direction turned 90 degrees; after normalizing it is the rotation
		// axis in camera space.
		double A = screenPos1.y - screenPos2.y;
		double B = screenPos2.x - screenPos1.x;
		double C = Math.Sqrt(A * A + B * B);
		
		double Xv = screenPos2.x - screenPos1.x;
		double Yv = screenPos2.y - screenPos1.y;
		double l = Math.Sqrt(Xv * Xv + Yv * Yv);
		
		Xv = Xv / l;
		Yv = Yv / l;
		
		if (C == 0)
			return false;
		
		A = A / C;
		B = B / C;
		
		ortho.x = (float)A;
		ortho.y = (float)B;
		ortho.z = 0;
		
		// Because (A, B) is exactly perpendicular to the unit drag direction, d is 1 and cycle is
		// the offset of the first point across the drag line.
		double d = A * (-Yv) + B * Xv; //vector[0]*(-v[1])+vector[1]*v[0];
		double np = _posx[0] * (-Yv) + _posy[0] * Xv; //newPos[0][0]*(-v[1])+newPos[0][1]*v[0];
		double cycle = np/d;
		
		double Dx_O = A * cycle;
		double Dy_O = B * cycle;
		
		// Both points are shifted by that offset, so they lie on a line through the center
		// parallel to the drag; z is left as is.
		_posx[0] -= Dx_O;
		_posy[0] -= Dy_O;
		
		_posx[1] -= Dx_O;
		_posy[1] -= Dy_O;
		
		double L0 = Math.Sqrt(_posx[0] * _posx[0] + _posy[0] * _posy[0] + _posz[0] * _posz[0]);
		double L1 = Math.Sqrt(_posx[1] * _posx[1] + _posy[1] * _posy[1] + _posz[1] * _posz[1]);
		
		_posx[0] /= L0;
		_posy[0] /= L0;
		_posz[0] /= L0;
		
		_posx[1] /= L1;
		_posy[1] /= L1;
		_posz[1] /= L1;
		
		// Angle between the two unit vectors in degrees; the 50-pixel drag in the earlier example
		// gives acos(0.995) ≈ 5.7 degrees.
		angle = (float)(Math.Acos(_posx[0] * _posx[1] + _posy[0] * _posy[1] + _posz[0] * _posz[1]) * 180 / Math.PI);
		
		float sizeCoef = 1.0f;
		// For bodies larger than one screen the angle is damped by a quadratic in the screen size;
		// at 7 screens it is about 0.396, or about 0.146 on the macOS player.
		if (speedCoef > 1) {
			// y = 0.0369x^2 - 0.3958x + 1.3589, x on [1..7]
			float a = 0.0369f, b = -0.3958f, c = 1.3589f;
			float x = speedCoef;
			float x2 = x * x;
			
			if (Application.platform != RuntimePlatform.OSXPlayer)
				sizeCoef = a * x2 + b * x + c;
			else
				sizeCoef = -0.0168f * speedCoef * speedCoef - 0.008f * speedCoef + 1.0247f;
		}
		
		angle = angle * sizeCoef;
		
		// Artificial satellites larger than half a screen turn faster, by twice their screen size.
		if (SelectedPlanet.IsArtificialSatellite && speedCoef > 0.5f) {
			angle = angle * (2 * speedCoef);
		}

		return true;
	}

	/// <summary>
	/// Remembers the press position so a later click can be recognized, and notifies the UI in the
	/// resting views.
	/// </summary>
	public override void OnBegin(Vector2 pos) {
		_clickPosition = pos;

		if (IsPlanetMode)
		if (SolarWalkUI.Instance) {
			SolarWalkUI.Instance.SolarSystemTouchBegin();
		}
	}

	/// <summary>
	/// Picks what a tap selects. It casts a ray against every body's collider and also asks the
	/// sun's tree for the body nearest on screen; if both find something, the one nearer the camera
	/// wins. Failing that, star labels are hit-tested, and an empty tap goes to the UI.
	/// </summary>
	public override void OnClick(Vector2 clickPos) {
		if (!IsPlanetMode)
			return;
		
		CloseStereoInfo();

		// Taps on the external screen are converted before any hit test.
		if (ExternalScreenManager.HasExternalTexture)
			clickPos = ExternalScreenManager.ConvertPosition(clickPos);
		
		var clickPos3d = SolarCameraManager.HudCamera.ScreenToScreenCenteredPoint(clickPos);
		
		// calculate touched planet
		float closestHitDistance = 1e10f;
		Planet closestPlanet = null;
		
		// closestPlanet is still null here, so the collider test always runs.
		if (closestPlanet == null) {
			Ray testRay = SolarCameraManager.MainCamera.ScreenPointToRay(clickPos);
			RaycastHit hit = new RaycastHit();
			
			foreach (Planet planet in AllPlanets) {
				if (planet.ColliderHitTest(testRay, ref hit)) {
					if (hit.distance < closestHitDistance) {
						closestHitDistance = hit.distance;
						closestPlanet = planet;
					}
				}
			}
		}
		
		float closestOnScreenDistance = 1e10f;
		Planet closestOnScreen = null;
		sun.FindClosest(clickPos3d, ref closestOnScreen, ref closestOnScreenDistance);
		
		if (closestOnScreen != null) {
			Debug.Log("Closest planet = "  + closestOnScreen.name + " on distance " + closestOnScreenDistance);
		}
		
		if (closestPlanet == null) {
			closestPlanet = closestOnScreen;
		} else if (closestOnScreen != null) {
			float distance1 = Vector3.Distance(closestOnScreen.LastPosition, SolarCameraManager.MainCameraTransform.position);
			float distance2 = Vector3.Distance(closestPlanet.LastPosition, SolarCameraManager.MainCameraTransform.position);
			if (distance1 < distance2) {
				closestHitDistance = distance1;
				closestPlanet = closestOnScreen;
			}
		}
		
		if (closestPlanet != null) {
			// With an artificial satellite selected, bodies filling more than 3 screens cannot be
			// selected by tap; tapping the already selected body falls through to the star test.
			if (!SelectedPlanet.IsArtificialSatellite || !(closestPlanet.PlanetScreenSize > 3)) {
				if (closestPlanet != SelectedPlanet && SolarWalkUI.Instance) {
					if (!SolarWalkUI.Instance.CheckItemAvailability(closestPlanet.name))
						return;

					Analytics.LogEvent("Hit", closestPlanet.IsArtificialSatellite ? "SelectSatellite" : "SelectPlanet", closestPlanet.objectTag, true);

					SetSelectedPlanet(closestPlanet, true, false);
					return;
				}
			}
		}
		
		if (StarLabels) {
			int starId = StarLabels.HitTest(clickPos, SolarCameraManager.StarLabelCamera);
			if (starId != -1) {
				Planet fixedStar = null;
				
				// Two star slots are kept: the hit star is loaded into the slot not shown first,
				// and that slot is moved to the front of AllStars.
				if (AllStars[0].StarIndex != starId) {
					fixedStar = AllStars[1];
					AllStars[1] = AllStars[0];
					AllStars[0] = fixedStar;
					LoadStarData(fixedStar, starId);
				} else {
					fixedStar = AllStars[0];
				}
				
				if (!SolarWalkUI.Instance.CheckItemAvailability(fixedStar.name))
					return;
				
				Analytics.LogEvent("Hit", "SelectStar", fixedStar.objectTag ?? "null", true);
				SetSelectedPlanet(fixedStar, true, false);
				return;
			}
		}
		
		SolarWalkUI.Instance.SolarSystemClicked();
	}
	
	/// <summary>
	/// Notifies the UI that the touch ended, in the resting views.
	/// </summary>
	public override void OnEnd() {
		if (IsPlanetMode)
		if (SolarWalkUI.Instance) {
			SolarWalkUI.Instance.SolarSystemTouchEnd();
		}
	}
	
	/// <summary>
	/// Turns the camera around the selected body by angle degrees about ortho, together with its up
	/// vector, and recomputes alpha and theta. With transformOrtho the axis is taken from camera
	/// space to world space and the current position is the start; otherwise the axis is already in
	/// world space and the start is rebuilt from alpha and theta, unless the body sits at the
	/// origin.
	/// </summary>
	public void RotateCamera(Vector3 ortho, float angle, bool transformOrtho) {
		Vector3 axe;
		Vector3 origin;
		
		Vector3 mainPlanetPos = SelectedPlanet.SurfaceTransform.position;
		
		// fixing move of planet
		if (transformOrtho) {
			axe = SolarCameraManager.MainCameraTransform.TransformDirection(ortho);
			origin = SolarCameraManager.MainPosition;
		} else {
			axe = ortho;
			origin = mainPlanetPos != Vector3.zero ? (mainPlanetPos + SolarCameraManager.PositionFromAlphaTheta) : SolarCameraManager.MainPosition;
		}
		
		Quaternion qRotation = Quaternion.AngleAxis (angle, axe);
		
		origin = qRotation * (origin - mainPlanetPos) + mainPlanetPos;
		SolarCameraManager.MainPosition = origin;
		
		SolarCameraManager.MainUp = qRotation * SolarCameraManager.MainUp;
		
		SolarCameraManager.SetAlphaTheta (origin - mainPlanetPos);

	}

	/// <summary>
	/// One-finger drag. Alt simulates a parallel two-finger drag (look rotation) and Ctrl pairs the
	/// pointer with a fixed screen center (zoom or swirl). Otherwise it orbits the camera, or spins
	/// the body on the info screen, through the move animation.
	/// </summary>
	public override void OnMove(Vector2 pos, Vector2 deltaPos) {
		if (_cameraAnimator.Pending)
			return;

		if (Input.GetKey(KeyCode.LeftAlt)) {
			var positions = new Vector2[2] { pos, pos + Vector2.right };
			var deltaPositions = new Vector2[2] { deltaPos, deltaPos };
			OnMove2(positions, deltaPositions);
			
			return;
		} else if (Input.GetKey(KeyCode.LeftControl)) {
			var positions = new Vector2[2] { pos, new Vector2(Screen.width / 2, Screen.height / 2) };
			var deltaPositions = new Vector2[2] { deltaPos, Vector2.zero };
			OnMove2(positions, deltaPositions);
			
			return;
		}
		
		if (!IsPlanetMode && _currentState != State.InfoScreen)
			return;

		// Lifting one finger of a pinch would otherwise register as a drag, so drags are ignored
		// for 0.6 s after any two-finger gesture.
		if (Time.time - _lastMove2Time < 0.6f)
			return;
		
		_clickPosition.x=-1;
		
		StopCameraMovement();
		
		// A running flight is finished at its current progress so the drag starts from a settled
		// pose.
		if (_cameraAnimator.Pending) {
			_cameraAnimator.StopAnimationImmediately();
			AnimateSatellites();
			CleanAnimationLists();
		}
		
		SetActionKindToMove(true);

		Vector3 ortho = new Vector3();
		float angle = 0;
		
		bool result = CalcOrthoAndAngle(pos - deltaPos, pos, ref ortho, ref angle);
		
		if (!result)
			return;
		
		angle *= moveCoef;
		
		if (_currentState == State.InfoScreen) {
			// On the info screen the axis is turned by the camera's orbit angle so the body spins
			// the way the finger moves.
			ortho = Quaternion.AngleAxis (-Mathf.Rad2Deg * SolarCameraManager.Alpha + 180f, Vector3.up) * ortho;
			
			anRotPlanet.Target = Quaternion.AngleAxis (-angle, ortho);
			
			RotPlanetTime.New = Time.time;
			
		} else {
			Vector3 vrot = SolarCameraManager.MainCamera.transform.TransformDirection(ortho);
			
			anRotCam.Target = Quaternion.AngleAxis (angle, vrot);
			
			MoveTime.New = Time.time;
		}

		_autoMove = false;
	}
	
	/// <summary>
	/// Eases the orbit rotation toward its target. When input arrives with no run in progress, End
	/// takes the target and the start pose is captured. Each frame the camera is placed at the
	/// start offset rotated by a slerp from identity toward End. When input arrives mid-run, End
	/// becomes the new target combined with the rotation still remaining, and the start pose is
	/// rebased to the current one.
	/// </summary>
	public void RecalcCameraOnMoveTarget ()
	{
		bool apm = MoveTime.IsActive ();
		bool apu = MoveTime.IsUpdated ();
		
		if (!apm && !apu)
			return;
		
		float t = PhysicalCalc (ref MoveTime);
		
		bool slerp = true;
		
		if (!apm && apu) {
			
			anRotCam.End = anRotCam.Target; // End Rot.
			
			anRotCam_StartPos = SolarCameraManager.MainPosition - SelectedPlanet.SurfaceTransform.position;
			anRotCam_StartUp = SolarCameraManager.MainUp;
		}

		Quaternion q = slerp ? Quaternion.Slerp (Quaternion.identity, anRotCam.End, t) : 
			Quaternion.Lerp (Quaternion.identity, anRotCam.End, t);
		
		Vector3 SelectedPlanetPos = SelectedPlanet.SurfaceTransform.position;
		
		Vector3 newPos = (q * anRotCam_StartPos) + SelectedPlanetPos;
		SolarCameraManager.MainPosition = newPos;
		
		SolarCameraManager.MainUp = q * anRotCam_StartUp;
		
		SolarCameraManager.SetAlphaTheta (newPos - SelectedPlanetPos);
		
		if (apm && apu) {
			// Target · End · q⁻¹ keeps the part of End not yet applied and adds the new gesture on
			// top.
			anRotCam.End = anRotCam.Target * anRotCam.End * Quaternion.Inverse (q); // End Rot.
			
			anRotCam_StartPos = SolarCameraManager.MainPosition - SelectedPlanet.SurfaceTransform.position;
			anRotCam_StartUp = SolarCameraManager.MainUp;
		}
	}

	/// <summary>
	/// Eases the camera distance linearly along a shift. Example: Start 100, End -40 at t 0.25
	/// gives 90; a new -10 target then makes End = -40 + 10 - 10 = -40 from Start 90, which is the
	/// 30 still remaining plus the new 10.
	/// </summary>
	public void RecalcCameraOnZoomTarget ()
	{
		bool apm = ZoomTime.IsActive ();
		bool apu = ZoomTime.IsUpdated ();
		
		if (!apm && !apu)
			return;
		
		// Stops the distance spring-back so it does not fight the zoom.
		distanceSpeed = 0f;
		
		float t = PhysicalCalc (ref ZoomTime);
		
		if (!apm && apu) {
			anCameraDistance.End = anCameraDistance.Current; // End shift
			
			anCameraDistance.Start = SolarCameraManager.Distance; //End Dist
		}
		
		double step = anCameraDistance.End * t;
		double newDistance = (anCameraDistance.Start + step);
		SolarCameraManager.Distance = (float)newDistance;
		
		if (apm && apu) {
			anCameraDistance.End = anCameraDistance.End - step + anCameraDistance.Target; // End shift
			anCameraDistance.Start = newDistance; //End Dist
		}
	}

	/// <summary>
	/// Eases the camera up vector by the swirl rotation, with the same start and rebase scheme as
	/// the orbit rotation; the start is stored as the rotation from world up to the current up.
	/// </summary>
	public void RecalcCameraOnSwirlTarget ()
	{
		bool apm = SwirlTime.IsActive ();
		bool apu = SwirlTime.IsUpdated ();
		
		if (!apm && !apu)
			return;
		
		float t = PhysicalCalc (ref SwirlTime);
		
		bool slerp = true;
		
		if (!apm && apu) {
			anCameraUpQ.End = anCameraUpQ.Target; // End Rot.
			
			anCameraUpQ.Start = Quaternion.FromToRotation (Vector3.up, SolarCameraManager.MainUp);
		}
		
		Quaternion q = slerp ? Quaternion.Slerp (Quaternion.identity, anCameraUpQ.End, t) : 
			Quaternion.Lerp (Quaternion.identity, anCameraUpQ.End, t);
		
		SolarCameraManager.MainUp = (q * anCameraUpQ.Start * Vector3.up);
		
		if (apm && apu) {
			anCameraUpQ.End = anCameraUpQ.Target * anCameraUpQ.End * Quaternion.Inverse (q); // End Rot.
			
			anCameraUpQ.Start = Quaternion.FromToRotation (Vector3.up, SolarCameraManager.MainUp);
		}
	}
	
	/// <summary>
	/// Eases the selected body's rotation on the info screen, with the same start and rebase
	/// scheme; the base is the body's surface rotation.
	/// </summary>
	public void RecalcCameraOnRotPlanetTarget ()
	{
		bool apm = RotPlanetTime.IsActive ();
		bool apu = RotPlanetTime.IsUpdated ();
		
		if (!apm && !apu)
			return;
		
		float t = PhysicalCalc (ref RotPlanetTime);
		
		bool slerp = true;
		
		if (!apm && apu) {
			anRotPlanet.End = anRotPlanet.Target; // End Rot.
			
			anRotPlanet.Start = SelectedPlanet.SurfaceTransform.rotation;
		}
		
		Quaternion q = slerp ? Quaternion.Slerp (Quaternion.identity, anRotPlanet.End, t) : 
			Quaternion.Lerp (Quaternion.identity, anRotPlanet.End, t);
		
		SelectedPlanet.RotatePlanetInInfo((q * anRotPlanet.Start));
		
		if (apm && apu) {
			anRotPlanet.End = anRotPlanet.Target * anRotPlanet.End * Quaternion.Inverse (q); // End Rot.
			
			anRotPlanet.Start = SelectedPlanet.SurfaceTransform.rotation;
		}
	}

	/// <summary>
	/// Eases QAddRotation toward the extra look rotation, with the same start and rebase scheme.
	/// </summary>
	public void RecalcCameraOnQAddTarget ()
	{
		bool apm = QAddTime.IsActive ();
		bool apu = QAddTime.IsUpdated ();
		
		if (!apm && !apu)
			return;
		
		float t = PhysicalCalc (ref QAddTime);
		
		bool slerp = true;
		
		if (!apm && apu) {
			anQAdd.End = anQAdd.Target; // End Rot.
			
			anQAdd.Start = QAddRotation;
		}
		
		Quaternion q = slerp ? Quaternion.Slerp (Quaternion.identity, anQAdd.End, t) : 
			Quaternion.Lerp (Quaternion.identity, anQAdd.End, t);
		
		QAddRotation = q * anQAdd.Start;
		
		if (apm && apu) {
			anQAdd.End = anQAdd.Target * anQAdd.End * Quaternion.Inverse (q); // End Rot.
			
			anQAdd.Start = QAddRotation;
		}
	}
	
	/// <summary>
	/// Turns a wheel step into a pinch of two points 200 pixels apart moving in opposite
	/// directions; dy = 1 shortens the previous span to 180, which is read as spreading and zooms
	/// in.
	/// </summary>
	public override void OnWheel(float dy) {
		Vector2 prevPos = new Vector2(100, 0);
		Vector2 pos = new Vector2(dy * 10, 0);
		
		OnMove2 (new Vector2[] { prevPos , -prevPos }, new Vector2[] { pos, -pos });

	}
	
	/// <summary>
	/// Turns a right-button drag into two points 10 pixels apart moving together at twice the
	/// speed, which OnMove2 reads as a look rotation.
	/// </summary>
	public override void OnMoveRight(Vector2 pos, Vector2 delta) {
		Vector2 pos2 = pos + new Vector2(10, 0);
		
		delta.x *= 2;
		delta.y *= 2;
		
		OnMove2(new Vector2[] { pos, pos2 }, new Vector2[] { delta, delta });
	}
	
	/// <summary>
	/// Classifies a two-finger gesture from the current and previous finger line. Fingers moving
	/// together at similar speed give a look rotation; otherwise a span change larger than half the
	/// twist gives a zoom, and a twist larger than half the span change gives a swirl. Each kind is
	/// ignored within 0.2 s of a different kind.
	/// </summary>
	public override void OnMove2(Vector2[] pos, Vector2[] deltaPos) {
		Vector3 mainPlanetPosOld = SelectedPlanet.SurfaceTransform.position;
		
		StopCameraMovement();
		SetActionKindToMove (false);

		_clickPosition = new Vector2(-1, -1);

		Vector2 screenLineDelta = pos[0] - pos[1];
		// The previous line is rebuilt by undoing both deltas.
		Vector2 invPrevScreenLineDelta = screenLineDelta - deltaPos[0] + deltaPos[1];
		
		float screenLineMagnitude = screenLineDelta.magnitude;
		float invPrevScreenLineDeltaMag = invPrevScreenLineDelta.magnitude;
		
		screenLineDelta /= screenLineMagnitude;
		invPrevScreenLineDelta /= invPrevScreenLineDeltaMag;
		
		//OrientateAngle
		float zRotAngle = screenLineDelta.x * invPrevScreenLineDelta.y - screenLineDelta.y * invPrevScreenLineDelta.x;
		float angle = (float)(2 * Math.Asin(-zRotAngle));
		
		//ForwardDelta
		float forwardMagnitude = Math.Abs(screenLineMagnitude - invPrevScreenLineDeltaMag);
		// Twist angle times span approximates how far the fingers moved sideways, to compare with
		// the span change.
		float forwardChange = Math.Abs(angle * screenLineMagnitude);
		
		Vector2[] delta = new Vector2[] { deltaPos[0].normalized, deltaPos[1].normalized }; 
		
		float sumDelta = Vector2.Dot (delta[0], delta[1]);
		
		float[] deltaPosMag = new float[] { deltaPos[0].magnitude, deltaPos[1].magnitude };
		// Relative difference of the two finger speeds; 1 or more means one finger moves at least
		// twice as far as the other.
		float deltaPosMagDif = Math.Abs(deltaPosMag[0] - deltaPosMag[1]) / (deltaPosMag[0] + 0.00001f);
		
		if (sumDelta > 0.5f && deltaPosMagDif < 1) {
			if (!IsPlanetMode)
				return;
			
			if (Time.time - _lastMove2Time < 0.2 && _lastMove2Kind != 0)
				return;
				
			Vector2 posDelta = (deltaPos[0] + deltaPos[1]) / 2;
			Vector2 pos1 = (pos[0] + pos[1]) / 2;
			
			SetActionKindToMove (true);
			
			Vector3 ortho = new Vector3();
			float angle2 = 0;
			
			bool result = CalcOrthoAndAngle(pos1 - posDelta, pos1, ref ortho, ref angle2);
			
			if (!result)
				return;
			
			angle2 *= rotCoef;

			float velCoef = 1.0f;
			// Look rotation speeds up with the selected body's screen size: 1 to 7 times between
			// sizes 1 and 2, and 7 to 30 times between 2 and 7.
			if (_selectedPlanetScreenSize > 1) {
				if (_selectedPlanetScreenSize < 2) {
					velCoef = MathEx.RemapToRange(_selectedPlanetScreenSize, 1, 2, 1, 7);
				} else {
					velCoef = MathEx.RemapToRange(_selectedPlanetScreenSize, 2, 7, 7, 30);
				}
			}

			anQAdd.Target = Quaternion.AngleAxis (-angle2 * velCoef, ortho);
			
			Quaternion currRotation = anQAdd.Target;

			//На одном и том же жесте мультитача, ментальный столп QAddRotation - точка (0,0) - т.е. смотрит прямо в центр объекта
			
			if (QAddTime.IsActive())
				currRotation = currRotation * anQAdd.End * anQAdd.Start; // Это добавляет дельту к вычисленному алгоритмом углу, чтобы тот не начинался с 0 при повторном жесте.
			 
			float currAngle = Mathf.Abs(Quaternion.Angle (Quaternion.identity, currRotation));
			
			// Past the limit the new step shrinks by the square of a ratio that falls to 0 when
			// the total reaches 2.5 × limit + 1; e.g. limit 80 and total 100 give ratio 1 - 20/121
			// ≈ 0.835, squared ≈ 0.70.
			if (currAngle > _qAddLimitAngle) {
				float currRatio = 1f - Mathf.Clamp01((currAngle - _qAddLimitAngle) / (_qAddLimitAngle*1.5f + 1.0f));
				anQAdd.Target = Quaternion.Slerp(Quaternion.identity, anQAdd.Target, currRatio * currRatio);
			}
			
			QAddTime.New = Time.time;
			
			_lastMove2Time = Time.time;
			_lastMove2Kind = 0;
		} else if (forwardMagnitude > forwardChange * 0.5f) {
			if (!CanZoom)
				return;
			
			if (Time.time - _lastMove2Time < 0.2 && _lastMove2Kind != 1)
				return;
			
			// Span change in pixels becomes a step in log distance; 20 pixels of spread give 0.2
			// before the gains.
			float forwardSpeed = (screenLineMagnitude - invPrevScreenLineDeltaMag) * 0.01f;
			
			forwardSpeed *= zoomCoef;
			
			// Smooth close end for zoom
			double baseDistance = SolarCameraManager.Distance;
			
			// During a running zoom the base is where that zoom will end, so repeated pinches add
			// up.
			if (ZoomTime.IsActive())
				baseDistance = anCameraDistance.Start + anCameraDistance.End;
			
			float planetCircleSizeForDistance = GetCircleScreenSizeByDistance(SelectedPlanet.Radius, (float)baseDistance);
			
			// Close to 1 when the body is tiny on screen, falling toward 0 as it fills the screen,
			// so zooming slows near the surface.
			float relativeScreenSize = 1.0f / (1+ planetCircleSizeForDistance); // 1 is good for closeup
			float speedCoef = relativeScreenSize * relativeScreenSize;
			forwardSpeed *= speedCoef;
			
			// For a body almost invisible on screen the step is multiplied by about 2.5.
			if (1 - relativeScreenSize < 0.0001)
				forwardSpeed *= 2.5f + (-0.00015f) * (1 - relativeScreenSize);
			
			// Below 0.35 (squared 0.1225) the coefficient is renormalized to 1 at the threshold
			// and the step is scaled by 4 - 3·coefficient, rising from 1 to 4 as the body fills
			// the screen.
			if (relativeScreenSize < 0.35f)
			{
				speedCoef /= 0.1225f;
				forwardSpeed *= speedCoef + (float)(4 * (1 - speedCoef));
			}
			
			float mindist = SolarCameraManager.MinDistance;
			float mindistBuffer = mindist * 0.97f;
			
			float maxdist = SolarCameraManager.MaxDistance;
			float maxdistBuffer = maxdist * 1.4f;
			
			// Zooming is exponential: the new distance is base · e^(-speed).
			double movedDistance = Math.Exp(Math.Log(baseDistance) - forwardSpeed);
			
			// The target may overshoot the limits only into buffers of 3% below the minimum and
			// 40% above the maximum; Update springs the distance back once fingers lift.
			if (movedDistance < mindistBuffer)
				movedDistance = mindistBuffer;
			else if (movedDistance > maxdistBuffer)
				movedDistance = maxdistBuffer;
			
			double T = movedDistance - baseDistance;
			
			// Inside a buffer the step shrinks by (1 - p)², where p reaches 0.5 at the buffer's
			// edge; e.g. minimum 100, target 98.5 gives p = 0.25 and a factor of about 0.56.
			if (movedDistance < mindist)
			{
				double dxmod = mindist - movedDistance;
				float percentToStop = Mathf.Clamp01(0.5f * (float)(dxmod / (mindist - mindistBuffer)));
				
				T *= (1 - percentToStop) * (1 - percentToStop);
			}
			
			if (movedDistance > maxdist)
			{
				double dxmod = movedDistance - maxdist;
				float percentToStop = Mathf.Clamp01(0.5f * (float)(dxmod / (maxdistBuffer - maxdist)));
				
				T *= (1 - percentToStop) * (1 - percentToStop);
			}
			
			anCameraDistance.Target = T;
			
			ZoomTime.New = Time.time;
			
			_lastMove2Time = Time.time;
			_lastMove2Kind = 1;
			
		} else if (forwardChange > 0.5f * forwardMagnitude) {
			if (Time.time - _lastMove2Time < 0.2 && _lastMove2Kind != 2)
				return;
			
			// Twist in degrees; outside the info screen it rolls the up vector around the line
			// from the body to the camera.
			float angle2 = angle * Mathf.Rad2Deg;

			angle2 *= swirlCoef;
			
			if (_currentState == State.InfoScreen) {
				anRotPlanet.Target = Quaternion.AngleAxis (-angle2, SolarCameraManager.MainPosition - mainPlanetPosOld);
				
				RotPlanetTime.New = Time.time;
				
			} else {
				anCameraUpQ.Target = Quaternion.AngleAxis (angle2, SolarCameraManager.MainPosition - mainPlanetPosOld);
				SwirlTime.New = Time.time;
			}

			_lastMove2Time = Time.time;
			_lastMove2Kind = 2;
		}
	}

	private bool StopSlideOnJDPerSecond() {
		return false;
	}

	/// <summary>
	/// Starts an inertial slide from a fling. The drag is measured backward, turned into degrees
	/// per second clamped to ±180, remapped to ±7 degrees per frame, and Update keeps applying it
	/// while AutoMove is true.
	/// </summary>
	public override void OnSlide(Vector2 pos, Vector2 deltaPos, float deltaTime) {
		if (_cameraAnimator.Pending)
			return;

		if (!IsPlanetMode)
			return;
		
		if (SelectedPlanet != null && SelectedPlanet.IsArtificialSatellite)
			return;

		if (StopSlideOnJDPerSecond())
			return;

		if (Time.time - _lastMove2Time < 0.6f)
			return;

		Vector3 ortho = new Vector3();
		float angle = 0;
		
		bool result = CalcOrthoAndAngle(pos, pos - deltaPos, ref ortho, ref angle);
		angle *= slideCoef;

		if (!result)
			return;

		float speed = Mathf.Clamp(-angle/deltaTime, -180, 180);

		StopCameraMovement();
		
		_slideAngle = MathEx.RemapToRange(speed, -180, 180, -7, 7);
		_slideAxe = ortho;
		
		// Negating both axis and angle describes the same rotation, so the axis is kept pointing
		// upward.
		if (_slideAxe.y < 0) {
			_slideAxe *= -1;
			_slideAngle *= -1;
		}

		_autoMoveJustStarted = true;
		_autoMove = true;
		MoveTime.Reset();
	}

	/// <summary>
	/// Switches all bodies and stars between anaglyph and normal rendering, shows or hides the
	/// stereo hint, reloads the UI and refreshes the sun effect.
	/// </summary>
	void OnStereoAnaglyphChanged() {
		Debug.Log("SolarSystem OnStereoAnaglyphChanged");
		
		if (States.ShowStereoInfo && States.IsAnaglyphDisplayMode)
			ShowStereoInfo();
		if (!States.IsAnaglyphDisplayMode)
			CloseStereoInfo();
		
		foreach (Planet planet in AllPlanets) {
			planet.SetStereoModeAnaglyph(States.IsAnaglyphDisplayMode);
		}
		
		foreach (Planet planet in AllStars) {
			planet.SetStereoModeAnaglyph(States.IsAnaglyphDisplayMode);
		}
		
		SolarWalkUI.Instance.ReloadInterface();
		
		UpdateSunEffect();

		// With high-performance stars the fake glow is shown only in anaglyph mode; otherwise it
		// refreshes itself.
		if (FeaturesAvailability.UseHighPerformanceStars)
			sunGlowFake.enabled = States.IsAnaglyphDisplayMode;
		else
			sunGlowFake.UpdateObject();
	}

	void OnStereoTVChanged(bool isStereoTV) {
		Debug.Log("Solar system stereo tv changed");
		foreach (Planet planet in AllPlanets) {
			planet.SetStereoModeTV(isStereoTV);
		}
	}

	/// <summary>
	/// Shows a 4-second hint label 5 units in front of the origin, replacing any previous one; the
	/// font is 40 in landscape and 15 × PixelScale in portrait.
	/// </summary>
	void ShowStereoInfo() {
		CloseStereoInfo();

		_stereoInfo = (GameObject)Instantiate(Resources.Load("StereoInfo"));
		_stereoInfo.name = "StereoInfo";
		_stereoInfo.transform.position = new Vector3 (0, 0, 5);
		_stereoInfoTimer = 4;

		TextMesh info = _stereoInfo.GetComponent<TextMesh>();

		info.fontSize = (int) (Screen.width > Screen.height ? 40 : 15 * PixelScale);

		int linesCount;
		info.text = Strings.AlignText(Localization.Localize("StereoInfoBody"), 50, out linesCount);
	}
	
	/// <summary>
	/// Destroys the hint label if present and resets its timer; safe to call when none is shown.
	/// </summary>
	public void CloseStereoInfo() {
		if (_stereoInfo != null) {
			
			Destroy(_stereoInfo);
			_stereoInfo = null;
			_stereoInfoTimer = 0;
		}
	}
	
	/// <summary>
	/// The time machine is offered only while the camera is within SOLAR_SYSTEM_SIZE of the origin
	/// and the selection is not a star.
	/// </summary>
	public bool WantTimeMachine()
	{
		bool between = SolarCameraManager.MainPosition.magnitude <= SOLAR_SYSTEM_SIZE;
		if (!between)
			return false;
		
		return !SelectedPlanet.IsStar;
	}
	
	/// <summary>
	/// Ends a fling and marks the current action as a zoom.
	/// </summary>
	void StopAutoMove () {
		SetActionKindToMove (false);
		
		_autoMove = false;
	}
	
	/// <summary>
	/// Runs only when the action kind actually changes. Outside the info screen it commits the
	/// collision-adjusted position and rebuilds alpha, theta and distance from it, so the next
	/// motion starts from the pose the user sees.
	/// </summary>
	void SetActionKindToMove(bool isMove) {
		if (_actionIsZoom != isMove)
			return;
		
		_actionIsZoom = !isMove;
		
		if (_currentState != State.InfoScreen)
			SolarCameraManager.MainPosition = SolarCameraManager.UpdatedPosition;
		
		Vector3 mainPlanetPosition = SelectedPlanet.SurfaceTransform.position;

		SolarCameraManager.SetAlphaTheta(SolarCameraManager.MainPosition - mainPlanetPosition);
		SolarCameraManager.Distance = (SolarCameraManager.MainPosition - mainPlanetPosition).magnitude;
	}
	
	/// <summary>
	/// Drives the fade lists from the flight's progress p in 0..1: artificial satellites reach full
	/// size at p = 0.25, moons grow linearly, the old system shrinks as 1 - p, and main bodies
	/// follow the animator's scale.
	/// </summary>
	private void AnimateSatellites()
	{
		foreach (var planet in _animateOnSatellites) {
			if(planet.IsArtificialSatellite)
				planet.GlobalMultiplier = Mathf.Min(1, 4f * _cameraAnimator.Progress);
			else
				planet.GlobalMultiplier = _cameraAnimator.Progress;
		}
		
		foreach (var planet in _animateOffSatellites) {
			planet.GlobalMultiplier = 1 - _cameraAnimator.Progress;
		}
		
		foreach (var planet in _animateMainPlanets) {
			planet.GlobalMultiplier = _cameraAnimator.TotalMultiplier;
		}
	}
	
	private void CleanAnimationLists() {
		_animateOnSatellites.Clear();
		_animateOffSatellites.Clear();
		_animateMainPlanets.Clear();
	}

	/// <summary>
	/// Drops any prefix up to the first slash (e.g. "group/item" becomes "item"), then selects the
	/// first body with that tag; a slash at position 0 is kept.
	/// </summary>
	public void SolarObjectSelectedFromSearch(string itemName) {
		int slash = itemName.IndexOf('/');
		if (slash > 0)
			itemName = itemName.Substring(slash + 1, itemName.Length - slash - 1);

		foreach (var p in AllPlanets) {
			if (p.objectTag == itemName) {

				Analytics.LogEvent("Search", "SelectPlanet", p.objectTag, true);
				SetSelectedPlanet(p, true, true);
				break;
			}
		}
	}
	
	/// <summary>
	/// Searches only the earth's non-star children by tag, and resets the time machine to now
	/// before selecting.
	/// </summary>
	public void SatelliteSelectedFromSearch(string itemName) {
		bool found = false;
		
		foreach (var p in earth.Children) {
			if (p.IsStar)
				continue;
			
			if (p.objectTag == itemName) {
				TimeMachineManager.Now = true;

				Analytics.LogEvent("Search", "SelectSatellite", p.objectTag, true);
				SetSelectedPlanet(p, true, true);
				found = true;
				break;
			}
		}
	}
	
	/// <summary>
	/// Finds a named star by exact name and selects it through the same two-slot swap used by
	/// tapping a star label; an unknown name does nothing.
	/// </summary>
	public void StarSelectedFromSearch (string itemName) {
		int starId = -1;
		for( var i=0; i < PlanetLoader.StarInfos.Count; i++ )
		{
			if (PlanetLoader.StarInfos[i].Name==itemName)
			{
				starId= i;
				break;
			}
		}
		
		if( starId!=-1 )
		{
			Planet fixedStar = null;
			if (AllStars[0].StarIndex != starId) {
				fixedStar = AllStars[1];
				AllStars[1] = AllStars[0];
				AllStars[0] = fixedStar;
				LoadStarData(fixedStar, starId);
			} else {
				fixedStar = AllStars[0];
			}
			
			if (!SolarWalkUI.Instance.CheckItemAvailability(fixedStar.name))
				return;

			Analytics.LogEvent("Search", "SelectStar", fixedStar.objectTag, true);
			SetSelectedPlanet(fixedStar, true, true);
			return;
		}
	}

	/// <summary>
	/// Pauses a fling while the UI is used, remembering it in PrevAutoMove, and closes the stereo
	/// hint.
	/// </summary>
	public void UITouched() {
		PrevAutoMove = AutoMove;
		AutoMove = false;
		CloseStereoInfo();
	}

	/// <summary>
	/// Counts down the hint label's lifetime and also closes it when the screen size changed since
	/// the last frame.
	/// </summary>
	void UpdateStereoInfo() {
		if (_stereoInfo != null) {
			_stereoInfoTimer -= Time.deltaTime;
			if (_stereoInfoTimer <= 0)
				CloseStereoInfo();
			
			if (Screen.width != _prevScreenWidth || Screen.height != _prevScreenHeight)
				CloseStereoInfo();
		}
	}

	/// <summary>
	/// After rotation, divides the distance by the new width/height ratio, keeping at least the
	/// minimum; e.g. a 750×1334 portrait screen turns distance 100 into about 178. The log distance
	/// is kept in step.
	/// </summary>
	void OnOrientationChanged() {
		Debug.Log("Orientation changed!");
		if (SelectedPlanet != null){
			SolarCameraManager.Distance = Mathf.Max(SolarCameraManager.MinDistance, SolarCameraManager.Distance / ((float)Screen.width / (float)Screen.height));
			SolarCameraManager.DistanceLn = Mathf.Log(SolarCameraManager.Distance);
		}

		SolarWalkUI.Instance.OnOrientationChanged();
	}
	
	/// <summary>
	/// Per-frame driver. The order matters: gesture easing, then the camera flight, then the bodies
	/// at the new date, then the camera pose rebuilt around the selected body, collision avoidance,
	/// final rotation, then the state transitions and the background point clouds.
	/// </summary>
	void Update() {
		Layout(null);

		FullScreen.CheckFullScreen();

		UpdateStereoInfo();
		UpdateSunEffect();

		Platform.WindowInfo.UpdateMainWindow();
		
		// A fling decays over about 1 s toward ±MIN_ANGLE_SPEED but never to zero, so the camera
		// keeps turning slowly until something stops it.
		if (_slideAngle != 0 && !MoveTime.IsActive()) {
			float minAngle = _slideAngle < 0 ? -MIN_ANGLE_SPEED : MIN_ANGLE_SPEED;
			
			if (Math.Abs(_slideAngle) > MIN_ANGLE_SPEED) {
				_slideAngle = Mathf.SmoothDamp(_slideAngle, minAngle, ref slideAngleSpeed, 1f);
				SetActionKindToMove (true);
			}
			
			if (Mathf.Approximately(_slideAngle, minAngle)) {
				_slideAngle = minAngle;
				slideAngleSpeed = 0;
			}
		}

		if (ExternalFunctions.HasMemoryWarning()) {
			Debug.Log("Run garbage collector on MemoryWarning");
			Resources.UnloadUnusedAssets();
			GC.Collect();
		}
		
		// Mouse and hardware input is polled only in the resting views and on the info screen; if
		// that input deactivated this object, the rest of the frame is skipped.
		if (IsPlanetMode || _currentState == State.InfoScreen) {
			Evrerel.Interface.MouseManager.Update();
			Evrerel.Interface.HardwareInputManager.Update();
			
			if (!this.gameObject.activeSelf)
				return;
		}

	
		
		// Gesture easing runs before the flight step so a flight in progress has the last word on
		// the pose.
		RecalcCameraOnMoveTarget ();
		RecalcCameraOnZoomTarget ();
		RecalcCameraOnSwirlTarget ();
		RecalcCameraOnQAddTarget ();
		RecalcCameraOnRotPlanetTarget();

		bool cameraAnimated = false;
		
		if (_cameraAnimator.Pending)	{
			_cameraAnimator.AnimationStep();
			cameraAnimated = true;
		}
		
		if (SelectedPlanet != null) {
			SolarCameraManager.UpdateDistanceLimits (SelectedPlanet.MinCameraDistanceToPlanet, SelectedPlanet.Radius, SelectedPlanet.IsArtificialSatellite ? 1.5f : 1.0f);
		}
		
		// Satellites animator
		if(cameraAnimated)
			AnimateSatellites();
		
		if (!cameraAnimated)
			CleanAnimationLists();
		
		JDPerSecond = TimeMachineManager.JDPerSec;
		JDPerSecond = Math.Abs(JDPerSecond);
		// Touch-driven time speed counts only while the time machine is running.
		double touchJdPerSecond = TimeMachineManager.TouchJDPerSec;
		if (JDPerSecond == 0)
			touchJdPerSecond = 0;

		double deltaJD = TimeMachineManager.JD - _previousJD;
		_previousJD = TimeMachineManager.JD;
		
		// Actual rate from the date change this frame; e.g. 0.5 days over 0.016 s is 31.25 days
		// per second.
		JDPerSecond = Math.Abs(deltaJD / Time.deltaTime);

		float forPhasesDependence = Mathf.Clamp01(Mathf.Abs (SolarCameraManager.Theta));
		float forPhaseDisable = 1;
		
		// Captures the selected body's rotation before the bodies move; after the move it becomes
		// the change during this frame.
		Quaternion primaryRotation = Quaternion.identity;
		
		if (SelectedPlanet != null)
			primaryRotation = SelectedPlanet.SurfaceTransform.rotation;
		
		// Climbs to the body orbiting the sun directly, e.g. from the moon to the earth; the sun
		// itself stays the sun.
		Planet mainPlanet = SelectedPlanet;

		while (mainPlanet != null &&
		       mainPlanet.ParentPlanet != null && mainPlanet.ParentPlanet != sun)
			mainPlanet = mainPlanet.ParentPlanet;
		
		IsAnimating = _solarAnimator.Animation.isPlaying || _cameraAnimator.Pending;

		// Moves the whole tree to the current date, passing the negated real position of the main
		// body as an offset along with the camera position.
		if (sun != null)
			sun.Move(_previousJD, touchJdPerSecond, forPhaseDisable, forPhasesDependence, -mainPlanet.GetRealPositionByJD(_previousJD), SolarCameraManager.MainPosition);

		if (SelectedPlanet != null && !SelectedPlanet.IsMainPlanet) {
			foreach (Planet planet in AllPlanets)
				planet.RotateArt(Vector3.zero, _previousJD);
		}

		// A tail points away from the sun: its particles move opposite the body's heliocentric
		// direction, and the orrery emitter is also scaled by the orrery radius factor.
		if (SelectedPlanet != null && SelectedPlanet.pEmTail != null) {
			Vector3 moveVector = (Vector3)(SelectedPlanet.Trajectory.GetSplinedPosition(_previousJD) - sun.Trajectory.GetSplinedPosition(_previousJD));
			SelectedPlanet.pEmTail.worldVelocity = -moveVector.normalized * SelectedPlanet.tailVelocityCoef;
			SelectedPlanet.pEmTailOrrery.worldVelocity = -moveVector.normalized * SelectedPlanet.tailVelocityCoef * SelectedPlanet.MultRadius;
		}

		// SUN

		if (sun != null) {
			_sunLight.transform.position = sun.LastPosition;
		}
		
		if (SelectedPlanet == null || _waitForPlanetPositioning) {
			primaryRotation = Quaternion.identity;
		} else {
			// Rotation of the selected body's surface during this frame, used below to carry the
			// camera with an artificial satellite.
			primaryRotation = SelectedPlanet.SurfaceTransform.rotation * Quaternion.Inverse (primaryRotation);
		}
		
		// Near plane: half the smaller gap between the camera and the selected or main body's
		// surface, kept between 0.001 and 10; e.g. distance 50 and radius 20 give 15.
		float predictedNear = 10;
		
		if (mainPlanet != null)
			predictedNear = Mathf.Min (SolarCameraManager.Distance - SelectedPlanet.Radius, SolarCameraManager.MainPosition.magnitude - mainPlanet.Radius) / 2;
		
		if (predictedNear < 0)
			predictedNear = 0.001f;
		
		predictedNear = Mathf.Min (predictedNear, 10);
		
		SolarCameraManager.SetZNear(predictedNear);
		
		Animation anim = _solarAnimator.Animation;
		
		// During a flight with nonzero duration the camera values come from the animator, and the
		// extra look rotation eases back to identity with its progress.
		if ((cameraAnimated) && (_cameraAnimator.AnimationTime != 0)) {
			SolarCameraManager.Alpha = _cameraAnimator.Alpha;
			SolarCameraManager.Theta = _cameraAnimator.Theta;
			SolarCameraManager.Distance = _cameraAnimator.Distance;

			SolarCameraManager.MainRotation = _cameraAnimator.Rotation;
			SolarCameraManager.MainUp = _cameraAnimator.CameraUp;
			
			QAddRotation = Quaternion.Slerp(QAddRotation, Quaternion.identity, _cameraAnimator.Progress);

			TotalMultiplier = _cameraAnimator.TotalMultiplier;
		} else {
			if (anim.IsPlaying("list_planets_appear_state") || anim.IsPlaying( "list_planets_disappear_state")) {
				SolarCameraManager.Distance = Mathf.Exp(SolarCameraManager.DistanceLn);
			} else if (anim.IsPlaying("info_appear_state") || anim.IsPlaying("info_disappear_state") || anim.IsPlaying("info_camera_state")) {
				SolarCameraManager.UpdateInfoAnimation ();
			} else {
				// In the normal view the camera orbits with the main body so the lit side stays
				// put: it turns about world up by the angle swept this frame, 2π·ΔJD/period; one
				// day on a 365.25-day orbit is about 0.986 degrees.
				if ((SolarCameraManager.Distance < 1e10f) && IsPlanetMode
				    && SelectedPlanet != null && !SelectedPlanet.IsStar && mainPlanet.Trajectory.OrbitPeriod != 0 
				    && !MoveTime.IsActive() && !_autoMove && !_waitForPlanetPositioning) {
					float alphaShift = (float)(2 * Mathf.PI * deltaJD / mainPlanet.Trajectory.OrbitPeriod);
					RotateCamera(Vector3.up, -alphaShift * Mathf.Rad2Deg, false);
				}

				// The log distance is kept in step with the distance for code that animates it.
				SolarCameraManager.DistanceLn = Mathf.Log (SolarCameraManager.Distance);
			}
		}

		SolarCameraManager.NormalizeAlphaTheta ();

		// NEW Q_ADD_LIMIT SCHEME
		if (SelectedPlanet != null) {
			// Tilt limit from the selected body's screen size: 14 to 15 degrees below one screen,
			// 15 to 40 between one and two screens, 80 above, and 1 degree on the info screen.
			_qAddLimitAngle = 1f;

			_selectedPlanetScreenSize = SelectedPlanet.PlanetScreenSize;
			
			_qAddLimitAngle = 80;
			
			if (_selectedPlanetScreenSize < 1)
				_qAddLimitAngle = MathEx.RemapToRange(_selectedPlanetScreenSize, 0f, 1f, 14, 15);
			else if (_selectedPlanetScreenSize < 2)
				_qAddLimitAngle = MathEx.RemapToRange(_selectedPlanetScreenSize, 1f, 2f, 15, 40);
			else
				_qAddLimitAngle = 80;
			
			if (_currentState == State.InfoScreen || _currentState == State.InfoAppear)
				_qAddLimitAngle = 1;
		}
		
		// END NEW Q_ADD_LIMIT SCHEME

		if (Input.touchCount == 0) {
			if (!ZoomTime.IsActive()) {
				if (CanZoom) {
					bool userCanForward = false;
					
					float distanceMinThreshold = SolarCameraManager.MinDistance;
					float distanceMaxThreshold = SolarCameraManager.MaxDistance;
					
					// Force min distance
					if (SolarCameraManager.Distance < distanceMinThreshold) {
						SolarCameraManager.Distance = Mathf.SmoothDamp(SolarCameraManager.Distance, distanceMinThreshold, ref distanceSpeed, 0.5f);
						userCanForward = true;
					}
					
					// Force max distance
					if (SolarCameraManager.Distance > distanceMaxThreshold) {
						SolarCameraManager.Distance = Mathf.SmoothDamp(SolarCameraManager.Distance, distanceMaxThreshold, ref distanceSpeed, 0.5f);
						userCanForward = true;
					}
					
					if (userCanForward && Mathf.Approximately(distanceSpeed, 0)) {
						SolarCameraManager.Distance = Mathf.Clamp(SolarCameraManager.Distance, distanceMinThreshold, distanceMaxThreshold);
					}
				}
			}
			
			// Likewise, a tilt past the limit springs back over about 0.6 s by rotating
			// QAddRotation toward identity.
			if (!QAddTime.IsActive()) {
				float currAngle = Mathf.Abs(Quaternion.Angle (Quaternion.identity, QAddRotation));
				// Force rotation angle limit?
				if (currAngle > _qAddLimitAngle) {
					currAngle = Mathf.SmoothDamp(currAngle, _qAddLimitAngle, ref rotAngleSpeed, 0.6f);
					if (Mathf.Approximately(rotAngleSpeed, 0))
						currAngle = _qAddLimitAngle;

					QAddRotation = Quaternion.RotateTowards(Quaternion.identity, QAddRotation, currAngle);
				}
			}
		}
		
		Vector3 mainPlanetPosition = Vector3.zero;
		
		if (SelectedPlanet != null) {
			mainPlanetPosition = SelectedPlanet.SurfaceTransform.position;
		}
		
		// The camera position is rebuilt from the body's position and alpha, theta and distance
		// every frame, so moving the camera elsewhere only lasts if those values are updated too.
		SolarCameraManager.MainPosition = (mainPlanetPosition + SolarCameraManager.PositionFromAlphaTheta);
		
		// An artificial satellite carries the camera with its own rotation; during a move
		// animation the captured start pose is rotated instead of the live one.
		if (SelectedPlanet != null && SelectedPlanet.IsArtificialSatellite && !cameraAnimated && IsPlanetMode) {
			if (MoveTime.IsActive()) {
				anRotCam_StartPos = primaryRotation * anRotCam_StartPos;
				anRotCam_StartUp = primaryRotation * anRotCam_StartUp;
			} else {
				
				Vector3 newPos = primaryRotation * (SolarCameraManager.MainPosition - mainPlanetPosition);
				SolarCameraManager.MainPosition = mainPlanetPosition + newPos;

				SolarCameraManager.MainUp = primaryRotation * SolarCameraManager.MainUp;
				SolarCameraManager.SetAlphaTheta(newPos);
			}
		}
		
		// A collision push during a flight restarts the flight from the pushed pose.
		if (IsPlanetMode) {
			bool changedCamera = AvoidCameraCollisions();
			if (changedCamera)
				_cameraAnimator.RestartAnimation();
		}
		
		// By operator precedence this is true while a flight runs, or while a SolarAnimator clip
		// other than the two named ones plays.
		bool isPrimaryRotation = _solarAnimator.Animation.isPlaying &&
			!_solarAnimator.Animation.IsPlaying("GlassesSmouthShow") &&
				!_solarAnimator.Animation.IsPlaying("demo_text_show") || cameraAnimated;

		// A fling turns the camera only when no drag animation or touch is active, nothing else
		// animates the camera, and a non-satellite body is selected in a resting view.
		if (!MoveTime.IsActive() && Input.touchCount == 0 && !StopSlideOnJDPerSecond() && !isPrimaryRotation && _autoMove && SelectedPlanet != null && !SelectedPlanet.IsArtificialSatellite && IsPlanetMode && _slideAngle != 0) {
			if (_autoMoveJustStarted) {
				_slideAxeToUpAngle = Mathf.Rad2Deg * Mathf.Acos (_slideAxe.y / _slideAxe.magnitude);
				_autoMoveJustStarted = false;
				_cameraUpToUpAngle = 0;
			}
			
			RotateCamera (_slideAxe, _slideAngle, true);
			
			SetActionKindToMove(true);
		}

		// Outside a flight the camera is aimed at the selected body and the extra look rotation is
		// applied on top; the info rotation about up is applied in every case.
		if (!cameraAnimated) {
			SolarCameraManager.MainRotation = Quaternion.LookRotation (mainPlanetPosition - SolarCameraManager.MainPosition, SolarCameraManager.MainUp);
			SolarCameraManager.MainRotation *= QAddRotation;
		}
		
		SolarCameraManager.MainRotation *= Quaternion.AngleAxis(SolarCameraManager.InfoRotation * SolarCameraManager.InfoRotationCoefficient, SolarCameraManager.MainUp);
		
		SolarCameraManager.UpdateCameras();
		
		if (sun != null)
			sun.MoveTarget(_previousJD, JDPerSecond, sun.LastPosition, SolarCameraManager.MainPosition);
		
		// When the list_planets clip ends the view settles. Entering the orrery returns at once,
		// so star labels, point clouds, belt rotations and the stored screen size are not updated
		// in that frame.
		if (_currentState == State.TurnOrreryOn) {
			if (!anim.IsPlaying("list_planets_appear_state")) {
				this._currentState = StateInViewModeAnimation = State.OrreryMode;
				CloseStereoInfo();

				SolarCameraManager.UpdateMinDistance(SelectedPlanet.Radius);
				return;
			}
		} else if (_currentState == State.TurnOrreryOff) {
			if (!anim.IsPlaying("list_planets_disappear_state")) {
				this._currentState = StateInViewModeAnimation = State.ProportionalMode;
				SolarCameraManager.UpdateMinDistance(SelectedPlanet.Radius);
				CloseStereoInfo();
			}
		}
		
		if (_currentState == State.InfoAppear) {
			if (!anim.IsPlaying("info_appear_state")) {
				_currentState = State.InfoScreen;
				SolarWalkUI.Instance.ShowInfoPanel();
			}
		}
		
		// Leaving the info screen returns to the saved view, resumes time and shows the children
		// again.
		if (_currentState == State.InfoDisappear) {
			if (!anim.IsPlaying("info_disappear_state")) {
				if (States.isOrreryMode) {
					this._currentState = StateInViewModeAnimation = State.OrreryMode;
				} else {
					this._currentState = StateInViewModeAnimation = State.ProportionalMode;
				}
				
				TimeMachineManager.Resume();
				SelectedPlanet.ShowChild = true;
			}
		}
		
		if (StarLabels && sun != null && SelectedPlanet != null) {
			StarLabels.UpdateFix(SolarCameraManager.MainCameraTransform.position.magnitude, SolarCameraManager.MainCamera, SolarCameraManager.StarLabelCamera);
		}
		
		// The galaxy model sets the opacity of stars, galaxy, belts and Kuiper clouds from the
		// camera position and the body size on screen; a satellite uses its parent's size when
		// larger.
		if (_galaxyModel && sun != null && SelectedPlanet != null) {
			float planetScreenSize = SelectedPlanet.PlanetScreenSize;
			if (SelectedPlanet.IsArtificialSatellite && SelectedPlanet.ParentPlanet != null)
				planetScreenSize = Mathf.Max(planetScreenSize, SelectedPlanet.ParentPlanet.PlanetScreenSize);
			
			if (jupiter != null) {
				_galaxyModel.UpdateFix(SolarCameraManager.MainPosition, planetScreenSize, sun.LastPosition, jupiter.LastPosition);
			} else {
				// Without a jupiter body a point next to the sun stands in as the second reference
				// position.
				_galaxyModel.UpdateFix(SolarCameraManager.MainPosition, planetScreenSize, sun.LastPosition, sun.LastPosition + Vector3.one);
			}

			if (pointsManager.starsPointsData != null) {
				pointsManager.starsPointsData.Params.MaxAlpha = _galaxyModel.StarsOpacity;
			}

			if (pointsManager.galaxyPointsData != null) {
				pointsManager.galaxyPointsData.Params.MaxAlpha = _galaxyModel.GalaxyParticlesOpacity;
				
				if (pointsManager.galaxyFogPointsData != null) {
					pointsManager.galaxyFogPointsData.Params.MaxAlpha = _galaxyModel.GalaxyParticlesOpacity;
				}
				
				pointsManager.asteroidPointsData1.Params.MaxAlpha = _galaxyModel.AsteroidsOpacity;
				pointsManager.asteroidPointsData2.Params.MaxAlpha = _galaxyModel.AsteroidsOpacity;
				pointsManager.kuiperPointsData1.Params.MaxAlpha = _galaxyModel.KuiperOpacity;
				pointsManager.kuiperPointsData2.Params.MaxAlpha = _galaxyModel.KuiperOpacity;
				
				if (mars != null && jupiter != null) {
					float marsDistance = Vector3.Distance(mars.LastPosition, sun.LastPosition);
					float jupiterDistance = Vector3.Distance(jupiter.LastPosition, sun.LastPosition);
					float neptuneDistance = Vector3.Distance(neptune.LastPosition, sun.LastPosition);
					
					// The asteroid belt radius is weighted toward mars: (2·mars + jupiter) / 3;
					// e.g. distances 1.5 and 5.2 give about 2.73. The Kuiper radius is twice
					// neptune's distance.
					float beltRadius = (marsDistance * 2 + jupiterDistance) / 3;
					float kuiperRadius = 2 * neptuneDistance;
					
					// Scale belts to planets
					pointsManager.asteroidPointsData1.Params.SizeScale = pointsManager.asteroidPointsData2.Params.SizeScale = beltRadius / AstroConstants.AsteroidBeltRadius;
					pointsManager.kuiperPointsData1.Params.SizeScale = pointsManager.kuiperPointsData2.Params.SizeScale = kuiperRadius / AstroConstants.KuiperBeltRadiusForScale;
				}
				
				// Point sets are drawn only while their opacity exceeds 0.05.
				foreach (var pd in pointsManager.AllPoints1) {
					pd.Active = pd.Params.MaxAlpha > 0.05f;
				}
				
				foreach (var pd in pointsManager.AllPoints2) {
					pd.Active = pd.Params.MaxAlpha > 0.05f;
				}
			}
		}
		
		_waitForPlanetPositioning = false;

		if (sun != null) {
			// Star and galaxy clouds follow the sun scaled by 1e-10, while the belts sit at the
			// sun's position.
			pointsManager.starsPointsData.PointsDataPosition = sun.LastPosition * 1e-10f;
			pointsManager.kuiperPointsData1.PointsDataPosition = sun.LastPosition;
			pointsManager.kuiperPointsData2.PointsDataPosition = sun.LastPosition;
			pointsManager.asteroidPointsData1.PointsDataPosition = sun.LastPosition;
			pointsManager.asteroidPointsData2.PointsDataPosition = sun.LastPosition;
			pointsManager.galaxyPointsData.PointsDataPosition = sun.LastPosition * 1e-10f;
		}

		if (pointsManager.hudPointsData != null)
			pointsManager.hudPointsData.PointsDataPosition = Vector3.zero;
		
		if (sun != null)
			pointsManager.kuiperPointsData2.PointsDataRotation = Quaternion.AngleAxis(3, sun.gameObject.transform.forward) * pointsManager.kuiperPointsData2.PointsDataRotation;
		
		foreach (var rotPoints in rotatePoints) {
			rotPoints.Rotate(GetCurrentJD());
		}

		// Stored for the next frame's resize check in UpdateStereoInfo.
		_prevScreenWidth = Screen.width;
		_prevScreenHeight = Screen.height;
	}

	/// <summary>
	/// Anaglyph mode turns the sun effect off. Otherwise the sun's effect is used when it is
	/// visible and larger than 0.025 of the screen, else a selected visible star other than the sun
	/// gets it, else it is turned off.
	/// </summary>
	void UpdateSunEffect() {
		if (States.IsAnaglyphDisplayMode) {
			SunEffectManager.Instance.Deactivate();
			return;
		}

		bool activeSun = sun.IsAnySurfaceVisible && sun.PlanetScreenSize > 0.025;
		bool activeStar = SelectedPlanet.IsStar && SelectedPlanet.IsAnySurfaceVisible;
		if (activeSun) {
			SunEffectManager.Instance.ActivateWithSun(sun);
		} else if (activeStar && SelectedPlanet != sun) {
			SunEffectManager.Instance.ActivateWithStar(SelectedPlanet);
		} else {
			SunEffectManager.Instance.Deactivate();
		}
	}

	/// <summary>
	/// On activation, flies to a planet requested from outside and records "none" as the planetary
	/// mode when found; then either enters single-planet mode or shows the single-planet alert.
	/// </summary>
	void OnApplicationDidBecomeActive() {
		string targetPlanetName = ExternalFunctions.TargetPlanet();
		bool result = GoToObject( targetPlanetName );
		if (result) {
			PlayerPrefs.SetString("planetaryMode", "none");
		}

		if (States.PlanetFixedName.Equals("none") || ExternalScreenManager.HasExternalTexture || ExternalFunctions.PlanetariumLaunch()) {
			StartOnSinglePlanetMode();
		} else {
			ExternalFunctions.ShowSinglePlanetModeAlert();
		}
	}
	
	/// <summary>
	/// Applies the saved fixed planet only after SetSinglePlanetMode has cleared
	/// NeedUpdateInterface and only while VersionType is 0.
	/// </summary>
	public static void StartOnSinglePlanetMode() {
		if (!NeedUpdateInterface && VersionType == 0)
			SetSinglePlanetMode(States.PlanetFixedName);
	}

	public static SolarSystem.State SLWState {
		get {
			if (Instance != null)
				return Instance.CurrentState;
			return SolarSystem.State.ProportionalMode;
		}
	}

	/// <summary>
	/// Restricts selection to the named body. An unknown name gives null and leaves single-planet
	/// mode. On a change it closes the info panel and flies to the new body; SinglePlanetMode is
	/// then rewritten from the result.
	/// </summary>
	public static void SetSinglePlanetMode(string planetName) {
		Planet planet = null;
		SolarSystem instance = SolarSystem.Instance;
		foreach (Planet p in instance.AllPlanets) {
			if (p.name == planetName) {
				planet = p;
				break;
			}
		}

		if (planet != instance.theOnlyPlanet) {
			NeedUpdateInterface = true;
			instance.theOnlyPlanet = planet;

			if (instance)
				instance.InfoAppear(false);

			if (instance.theOnlyPlanet != null) {
				instance.SetSelectedPlanet(instance.theOnlyPlanet, true, false);
			}
		}

		NeedUpdateInterface = false;

		SinglePlanetMode = instance.theOnlyPlanet != null;
	}

	public static Planet CurrentPlanet {
		get {
			if (Instance != null)
				return Instance.SelectedPlanet;
			return null;
		}
	}
	
	public static Planet TheOnlyPlanet {
		get {
			if (Instance != null)
				return Instance.theOnlyPlanet;
			return null;
		}
	}

	/// <summary>
	/// First body with exactly this name, or null.
	/// </summary>
	public Planet GetPlanetByName(string name) {
		foreach (Planet p in AllPlanets) {
			if (p.name == name)
				return p;
		}
		
		return null;
	}
	
	/// <summary>
	/// Screen size of a sphere as a fraction of the screen: the tangent of its angular radius
	/// asin(r/d) over the camera's tangent; e.g. radius 1 at distance 2 gives 30 degrees and tan ≈
	/// 0.577 before the division. In portrait the value is scaled by height/width.
	/// </summary>
	public static float GetCircleScreenSizeByDistance(float radius, float distance) {
		float alpha = Mathf.Asin(radius / distance);
		float tan = Mathf.Tan(alpha) / Instance.SolarCameraManager.Tangent;
		return Screen.width > Screen.height ? tan : (tan * Screen.height) / Screen.width;
	}
	
	/// <summary>
	/// Small-angle version that skips the arcsine and tangent.
	/// </summary>
	public static float GetCircleScreenSizeByDistancePOI(float radius, float distance) {
		return radius / (distance * Instance.SolarCameraManager.Tangent);
	}
	
	public double GetCurrentJD() {
		return TimeMachineManager.JD;
	}

	public void OnApplicationQuit()
	{
		Debug.Log("SolarSystem OnApplicationQuit");
	}
	
	/// <summary>
	/// Unit vector from the spherical angles; alpha 0 and theta 0 give (0, 0, -1).
	/// </summary>
	public static Vector3 LookAtCenter(float alpha, float theta) {
		return new Vector3(Mathf.Sin(alpha) * Mathf.Cos(theta), -Mathf.Sin(theta), -Mathf.Cos(alpha) * Mathf.Cos(theta));
	}
	
	#region View mode
	
	/// <summary>
	/// True in the orrery or while turning it on; assigning switches instantly through SetViewMode.
	/// </summary>
	bool CurrentViewMode {
		get {
			return ((_currentState == State.OrreryMode) || (_currentState == State.TurnOrreryOn)) ? true : false;
		}
		set {
			SetViewMode(value);
		}
	}
	#endregion
	
	/// <summary>
	/// On iPhone the last five characters and the last folder of the data path are dropped and
	/// "/Documents" appended; elsewhere "/Assets" is removed from the data path.
	/// </summary>
	public static string GetDocumentsPath() {
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			string str  = Application.dataPath.Substring(0, Application.dataPath.Length - 5);
			str = str.Substring(0, str.LastIndexOf( '/' ));
			return str + "/Documents";
		} else {
			string path = Application.dataPath;
			path = path.Replace(@"/Assets", "");
			return path;
		}
	}

	/// <summary>
	/// Eases a timer's progress from 0 to 1 with two cubic Hermite pieces. The first piece runs to
	/// the split Tm, from 0 to EndDTm with slopes StartDT and EndDTm; the second runs from EndDTm
	/// to 1 with slopes EndDTm and 0. New input while idle opens a window of Delay seconds and
	/// falls through to the normal evaluation. New input while running evaluates the current curve,
	/// then restarts the window with StartDT set to the current slope so speed carries over.
	/// </summary>
	public static float PhysicalCalc( ref AnimationTimeErmit anTime ) {
		float d0 = anTime.Delay;
		float tm = anTime.Tm;
		float v0 = anTime.EndDTm;
		float v1 = anTime.EndDTm;

		float p0, p1, m0, m1;
		float y = 0, dy = 0;
		float dx = anTime.End - anTime.Start;

		if (anTime.IsUpdated())
		{
			if (!anTime.IsActive())
			{
				anTime.Start = anTime.New;
				anTime.End = anTime.New + d0;
				dx = d0;
				
				anTime.New = 0;
			}
			else
			{
				// Fraction of the window elapsed, clamped to 0..1, then mapped onto the piece it
				// falls in.
				float t = Mathf.Clamp01((Time.time - anTime.Start) / dx);
				
				if (t <= tm)
				{
					dx *= tm;
					t /= tm;
					p0 = 0;
					p1 = v0;
					m0 = anTime.StartDT;
					m1 = v1;
				}
				else
				{
					dx *= 1 - tm;
					t = (t - tm) / (1 - tm);
					p0 = v0;
					p1 = 1;
					m0 = v1;
					m1 = 0;
				}
				
				float t2 = t * t;
				float t3 = t2 * t;
				
				float h00 = 2 * t3 - 3 * t2 + 1;
				float h01 = 1 - h00;
				// Slopes are per second, so the tangent terms are scaled by the piece's duration.
				float h10 = (t3 - 2 * t2 + t) * dx;
				float h11 = (t3 - t2) * dx;
				
				// dy is the slope in progress per second at this instant; it seeds StartDT for the
				// restarted curve.
				float dh00 = (6 * t2 - 6 * t) / dx;
				float dh01 = (-6 * t2 + 6 * t) / dx;
				float dh10 = 3 * t2 - 4 * t + 1;
				float dh11 = 3 * t2 - 2 * t;
				
				y = p0 * h00 + p1 * h01 + m0 * h10 + m1 * h11;
				dy = p0 * dh00 + p1 * dh01 + m0 * dh10 + m1 * dh11;

				anTime.Start = anTime.New;
				anTime.End = anTime.New + d0;
				anTime.StartDT = dy;
				
				anTime.New = 0;
				
				return y;
			}
		}
		
		if (anTime.IsActive())
		{
			float t = Mathf.Clamp01((Time.time - anTime.Start) / dx);
			
			if (t <= tm)
			{
				dx *= tm;
				t /= tm;
				p0 = 0;
				p1 = v0;
				m0 = anTime.StartDT;
				m1 = v1;
			}
			else
			{
				dx *= 1 - tm;
				t = (t - tm) / (1 - tm);
				p0 = v0;
				p1 = 1;
				m0 = v1;
				m1 = 0;
			}
			
			float t2 = t * t;
			float t3 = t2 * t;
			
			float h00 = 2 * t3 - 3 * t2 + 1;
			float h01 = 1 - h00;
			float h10 = (t3 - 2 * t2 + t) * dx;
			float h11 = (t3 - t2) * dx;
			
			y = p0 * h00 + p1 * h01 + m0 * h10 + m1 * h11;
			
			// The timer resets once progress reaches 1.
			if (t == 1)
				anTime.Reset();
	
		}
		
		return y;
	}
}
