using UnityEngine;
using System;

/// <summary>
/// Value with start and end for interpolation; it is a struct, so only fields reached through a ref
/// or a field change in place.
/// </summary>
public struct AnimatedValue<T> {
	public T Current;
	public T Start;
	public T End;
	public bool IsLogarithmic;

	public void StartAnimation(T target) {
		// Starts from wherever Current is, so a running animation continues smoothly.
		Start = Current;
		End = target;
	}

	public void Restart(T target) {
		Start = target;
		Current = target;
	}

	public void Restart() {
		Start = Current;
	}

	public T Target {
		get { return Current; }
		set { Current = value; }
	}
}

public struct AnimationTimeErmit {
	public float Start;
	public float End;
	public float New;
	public float StartDT;
	public float Delay;
	public float Tm;
	public float EndTm;
	public float EndDTm;

	public AnimationTimeErmit(float delay, float tm, float endTm, float endDTm) {
		Start = End = 0;
		New = 0;
		StartDT = 0;
		Delay = delay;
		Tm = tm;
		EndTm = endTm;
		EndDTm = endDTm;
	}

	public bool IsActive() {
		return Start != End;
	}

	public bool IsUpdated() {
		return New != 0;
	}

	public void Reset() {
		Start = End = 0;
	}
}

public class CameraAnimator {
	/// <summary>
	/// Camera associated with animation
	/// </summary>
	public CameraManager CameraManager { get; private set; }

	#region Instances
	/// <summary>
	/// Solar System instance
	/// </summary>
	private SolarSystem _ss;
	#endregion

	#region Animations
	/// <summary>
	/// Alpha angle animation
	/// </summary>
	private AnimatedValue<float> _alpha;

	/// <summary>
	/// Theta angle animation
	/// </summary>
	private AnimatedValue<float> _theta;

	/// <summary>
	/// Distance animation
	/// </summary>
	private AnimatedValue<float> _distance;

	/// <summary>
	/// Camera total scale animation
	/// </summary>
	private AnimatedValue<float> _totalMultiplier;

	/// <summary>
	/// Aim position animation
	/// </summary>
	private AnimatedValue<Vector3> _aim;
	
	/// <summary>
	/// Camera up vector animation
	/// </summary>
	private AnimatedValue<Vector3> _cameraUp;

	private AnimatedValue<Quaternion> _cameraUpQuaternion;

	/// <summary>
	/// Camera rotation animation
	/// </summary>
	private AnimatedValue<Quaternion> _rotation;

	/// <summary>
	/// If true then camera looks to its center
	/// </summary>
	private bool _lookAtCenter;
	#endregion

	#region Timing
	/// <summary>
	/// Current step coefficient
	/// </summary>
	private float _coef;

	/// <summary>
	/// Progress coefficient
	/// </summary>
	private float _progress;

	/// <summary>
	/// Animation time
	/// </summary>
	public float AnimationTime = 1.0f;

	/// <summary>
	/// Animation start time
	/// </summary>
	private float _animationStartTime = -1.0f;

	/// <summary>
	/// Current animation time
	/// </summary>
	private float _animationCurrentTime = -1.0f;
	#endregion

	/// <summary>
	/// Handler to call to notify observers that animation stopped
	/// </summary>
	public OnStopAnimationDelegate OnStopAnimation;

	public bool FastRotation;

	public CameraAnimator(SolarSystem ss) {
		_ss = ss;
		CameraManager = ss.SolarCameraManager;
	}

	public void OnDestroy() {
		_ss = null;
		CameraManager = null;
	}

	~CameraAnimator() {
	}

	#region Public methods
	/// <summary>
	/// Captures current frame
	/// </summary>
	public void SetCurrentFrame() {
		Alpha = CameraManager.Alpha;
		Theta = CameraManager.Theta;
		Distance = CameraManager.Distance;
		Aim = _ss.SelectedPlanet.LastPosition;
		Rotation = CameraManager.MainRotation;
		TotalMultiplier = _ss.TotalMultiplier;
		CameraUp = CameraManager.MainUp;
		CameraUpQuaternion = Quaternion.identity;
	}

	/// <summary>
	/// Starts interpolation to given angles, distance, aim position and target scale
	/// </summary>
	/// <param name="fastRotation">If true then will rotate with double speed</param>
	public void StartAnimation(float alphaTarget, float thetaTarget, float distanceTarget, Vector3 aimTarget, float totalMultiplierTarget, Vector3 cameraUpTarget, bool lookAtAim, bool fastRotation) {
		SetCurrentFrame();
		FastRotation = fastRotation;

		// Picks the equivalent target angle nearest the current one, so the camera turns the short
		// way round.
		alphaTarget = Evrerel.MathLib.Mathfx.FindNearestAngle(_alpha.Current, alphaTarget); // Разворот камеры происходит по ближайшей оси!!!
		_alpha.StartAnimation(alphaTarget);
		_theta.StartAnimation(thetaTarget);
		_distance.StartAnimation(distanceTarget);
		// Distance is interpolated in log space, so zooming over large scale changes looks even.
		// Start and end must be greater than zero.
		_distance.IsLogarithmic = true;
		_aim.StartAnimation(aimTarget);
		_rotation.StartAnimation(Quaternion.LookRotation(SolarSystem.LookAtCenter(alphaTarget, thetaTarget), cameraUpTarget));
		_totalMultiplier.StartAnimation(totalMultiplierTarget);
		_cameraUp.StartAnimation(cameraUpTarget);
		// Up is animated as a rotation from the current up to the target up, not as a straight
		// lerp of vectors.
		_cameraUpQuaternion.StartAnimation(Quaternion.FromToRotation(CameraUp, cameraUpTarget));
		_animationStartTime = Time.time;
		_animationCurrentTime = Time.time;
		_lookAtCenter = lookAtAim;
		_coef = 0;
	}

	/// <summary>
	/// Resumes current animation from current position 
	/// </summary>
	public void RestartAnimation() {
		_alpha.Restart(CameraManager.Alpha);
		_theta.Restart(CameraManager.Theta);
		_distance.Restart(CameraManager.Distance);
		_aim.Restart(_ss.SelectedPlanet.LastPosition);
		_rotation.Restart(CameraManager.MainRotation);
		_totalMultiplier.Restart();
		// Total multiplier and the up rotation keep their current value as the new start.
		_cameraUpQuaternion.Restart();
		_animationCurrentTime = Time.time;
	}

	public void SetDistanceLn(bool val) {
		_distance.IsLogarithmic = val;
	}

	private void AnimateProp(ref AnimatedValue<float> prop, float coef, bool fast) {
		if (fast) {
			// Fast mode finishes in half the time: coef 0.3 becomes 0.6, then stays at 1.
			coef = Mathf.Clamp01(2 * coef);
		}
		if (prop.IsLogarithmic) {
			float x = Mathf.Log(prop.Start);
			float y = Mathf.Log(prop.End); 
			// Smoothstep easing 3c² - 2c³: zero slope at both ends; c 0.5 gives 0.5.
			prop.Current = Mathf.Exp(Mathf.Lerp(x, y, -2f * coef * coef * coef + 3f * coef * coef));
		} else {
			prop.Current = Mathf.Lerp(prop.Start, prop.End, -2f * coef * coef * coef + 3f * coef * coef);
		}
	}

	private void AnimateProp(ref AnimatedValue<Vector3> prop, float coef, bool fast) {
		if (fast) {
			coef = Mathf.Clamp01(2 * coef);
		}
		// Vectors and quaternions are not eased and move linearly in coef.
		prop.Current = Vector3.Lerp(prop.Start, prop.End, coef);
	}

	private void AnimateProp(ref AnimatedValue<Quaternion> prop, float coef, bool fast) {
		if (fast) {
			coef = Mathf.Clamp01(2 * coef);
		}
		prop.Current = Quaternion.Slerp(prop.Start, prop.End, coef);
	}

	/// <summary>
	/// Performs current animation step
	/// </summary>
	public void AnimationStep() {
		if (_animationStartTime == -1) {
			return;
		}
		// Normalised over the time left since the last restart, so after a restart the values
		// reach the target still at the original end time.
		_coef = (Time.time - _animationCurrentTime) / (AnimationTime - (_animationCurrentTime - _animationStartTime));
		_progress = (Time.time - _animationStartTime) / AnimationTime;
		// Ensures the last step lands exactly on the target and stops.
		if (Time.time - _animationStartTime >= AnimationTime) {
			_coef = 1;
			_progress = 1;
		}
		SetAnimationCoef(_coef);
		if (_coef == 1) {
			StopAnimation();
		}
	}

	private void SetAnimationCoef(float coef) {

		AnimateProp(ref _alpha, coef, FastRotation);
		AnimateProp(ref _theta, coef, FastRotation);
		AnimateProp(ref _distance, coef, false);
		AnimateProp(ref _aim, coef, FastRotation);
		AnimateProp(ref _cameraUpQuaternion, coef, false);
		// Rotates the starting up vector rather than lerping it, so its length is preserved.
		_cameraUp.Current = _cameraUpQuaternion.Current * _cameraUp.Start;
		
		if (!_lookAtCenter) {
			AnimateProp(ref _rotation, coef, FastRotation);
		} else {
			// In look-at mode rotation follows the eased angles instead of slerping on its own.
			_rotation.Current = Quaternion.LookRotation(SolarSystem.LookAtCenter(_alpha.Current, _theta.Current), _cameraUp.Current);
		}

		AnimateProp(ref _totalMultiplier, coef, false);
	}

	public bool Pending {
		get { return _animationStartTime != -1; }
	}

	/// <summary>
	/// Stops animation
	/// </summary>
	public void StopAnimation() {
		// The value -1 marks no animation, which is what Pending checks.
		_animationStartTime = -1;
		if (OnStopAnimation != null) {
			OnStopAnimation.Invoke();
		}
	}

	/// <summary>
	/// Stops animation with last frame
	/// </summary>
	public void StopAnimationImmediately() {
		_coef = 1;
		_progress = 1;
		// Only the total multiplier jumps to its end; the other values keep their current state.
		AnimateProp(ref _totalMultiplier, _coef, false);
		StopAnimation();
	}
	#endregion

	#region Properties
	/// <summary>
	/// Current alpha angle player
	/// </summary>
	public float Alpha {
		get { return _alpha.Current; }
		set { _alpha.Current = value; }
	}

	/// <summary>
	/// Current theta angle player
	/// </summary>
	public float Theta {
		get { return _theta.Current; }
		set { _theta.Current = value; }
	}

	/// <summary>
	/// Current distance to camera aim player
	/// </summary>
	public float Distance {
		get { return _distance.Current; }
		set { _distance.Current = value; }
	}

	/// <summary>
	/// Current camera aim position
	/// </summary>
	public Vector3 Aim {
		get { return _aim.Current; }
		set { _aim.Current = value; }
	}

	/// <summary>
	/// Current camera rotation
	/// </summary>
	public Quaternion Rotation {
		get { return _rotation.Current; }
		set { _rotation.Current = value; }
	}

	/// <summary>
	/// Current total multiplier
	/// </summary>
	public float TotalMultiplier {
		get { return _totalMultiplier.Current; }
		set { _totalMultiplier.Current = value; }
	}

	/// <summary>
	/// Current up direction
	/// </summary>
	public Vector3 CameraUp {
		get { return _cameraUp.Current; }
		set { _cameraUp.Current = value; }
	}

	public Quaternion CameraUpQuaternion {
		get { return _cameraUpQuaternion.Current; }
		set { _cameraUpQuaternion.Current = value; }
	}

	/// <summary>
	/// Animation progress
	/// </summary>
	public float Progress {
		get { return _progress; }
	}

	/// <summary>
	/// Camera look at center flag
	/// </summary>
	public bool LookAtCenter {
		get { return _lookAtCenter; }
	}
	#endregion

	/// <summary>
	/// Event handler delegate
	/// </summary>
	public delegate void OnStopAnimationDelegate();
}
