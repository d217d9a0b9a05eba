/*
 * Builds legacy animation clips at runtime and plays them on the attached Animation component to
 * drive camera moves, planet size and orbit scaling, and text fades. Clips target objects by path,
 * such as CameraManager, planets/<name>, StereoInfo and DemoText, and PlayAnimation registers each
 * under a state name. Most carry an event just after their last key that calls StopAnimation here
 * with that name, which snaps the state to its end. The two orrery clips also fire ViewModeMiddle
 * halfway to switch the system's mode state. Instance methods that play or stop clips use the
 * component cached in Awake.
 */
using UnityEngine;
using Evrerel.MathLib;

public class SolarAnimator : MonoBehaviour
{
    Animation _animation;
    public Animation Animation
    {
        get { return _animation; }
    }

	
	void Awake () {
        _animation = GetComponent<Animation>();
	}

    public void DemoTextShow()
    {
        var aclip = new AnimationClip();
        aclip.legacy = true;
        // Alpha rises to 0.8 in the first second, holds until 9 s, falls to 0 by 10 s and stays
        // there to the 60 s key; ClampForever keeps it at 0 afterwards, and no stop event is
        // added.
        aclip.SetCurve("DemoText", typeof(Material), "_Color.a",
                       new AnimationCurve(new Keyframe(0.0f, 0.0f, 0, 0),
                                          new Keyframe(1.0f, 0.8f, 0, 0),
                                          new Keyframe(9.0f, 0.8f, 0, 0),
                                          new Keyframe(10.0f, 0.0f, 0, 0),
                                          new Keyframe(60.0f, 0.0f, 0, 0)));
        PlayAnimation("demo_text_show", 3, aclip, WrapMode.ClampForever);
    }

    void PlayAnimationLoop(string animationName, int layer, AnimationClip clip)
    {
        _animation.AddClip(clip, animationName);
        AnimationState state = _animation[animationName];
        state.layer = layer;
        state.wrapMode = WrapMode.Loop;
        _animation.Play(animationName);
    }

    public void CameraInfoAnimation(SolarSystem ss, float toDistance)
    {
        const float start = 0f;
        const float end = 2f;

        var aClip = new AnimationClip();
        aClip.legacy = true;
        // Only AnimatedDistance is animated, from 0 to 1 over two seconds; the target distance
        // goes to PrepareForInfoAnimation first, so CameraManager has it before sampling starts.
        AnimationCurve curveDist = new AnimationCurve(new Keyframe(start, 0f, 0, 0),
           new Keyframe(end, 1f, 0, 0));
        ss.SolarCameraManager.PrepareForInfoAnimation(toDistance);
        aClip.SetCurve("/CameraManager", typeof(CameraManager), "AnimatedDistance", curveDist);
        const string animationName = "info_camera_state";
        // The stop event sits at 2.1 s, just past the final key, so the whole curve has played
        // before StopAnimation pins it at its end.
        AddEvent(aClip, end + 0.1f, "StopAnimation", animationName);
        PlayAnimation(animationName, 3, aClip, WrapMode.ClampForever);
    }

    public void InfoAnimation(SolarSystem ss, bool appear)
    {
        float alphaTo;
        // On appear, the target Alpha comes from the horizontal direction from the selected planet
        // to the sun, via Atan2 of its x and z, negated and shifted by a fixed angle; on
        // disappear, the saved previous alpha is used.
        if (appear)
        {
            Vector3 d = ss.sun.LastPosition - ss.SelectedPlanet.LastPosition;
            alphaTo = MathEx.CircleRemainder(-Mathf.Atan2(d.x, d.z) - 0.62831855f);
        }
        else
        {
            alphaTo = ss.SolarCameraManager.PreviousAlpha;
        }
        float alphaCurrent = MathEx.CircleRemainder(ss.SolarCameraManager.Alpha);
        // The Alpha curve ends at the value FindNearestAngle returns, not at alphaTo itself.
        float clockWise = Mathfx.FindNearestAngle(alphaCurrent, MathEx.CircleRemainder(alphaTo));
        float thetaCurrent = ss.SolarCameraManager.Theta;
        // Appear tilts Theta to 0.05 and the up vector to world up; disappear uses the saved
        // previous theta, up vector and distance.
        float thetaTo = appear ? 0.05f : ss.SolarCameraManager.PreviousTheta;

        AnimationClip infoClip = new AnimationClip();
        infoClip.legacy = true;
        const float timeStart = 0.0f;
        const float timeEnd = 2.0f;

        AnimationCurve curveDist = new AnimationCurve(new Keyframe(timeStart, 0.0f, 0, 0),
           new Keyframe(timeEnd, 1.0f, 0, 0));

        Vector3 upCurrent = ss.SolarCameraManager.MainUp;
        Vector3 upTo = appear ? Vector3.up : ss.SolarCameraManager.PreviousUp;
        // The selected planet is framed at a screen size of 1.0 when an external texture exists,
        // otherwise 0.8.
        float s = ExternalScreenManager.HasExternalTexture ? 1.0f : 0.8f;
        var planetDistTo = appear ? SolarSystem.Instance.SolarCameraManager.GetDistanceToObjectByScreenSize(s, ss.SelectedPlanet.Radius) 
                                  : ss.SolarCameraManager.PreviousDistance;
        ss.SolarCameraManager.PrepareForInfoAnimation(planetDistTo);
        infoClip.SetCurve("/CameraManager", typeof(CameraManager), "AnimatedDistance", curveDist);
        infoClip.SetCurve("/CameraManager", typeof(CameraManager), "Alpha",
                            AnimationCurve.EaseInOut(timeStart, alphaCurrent, timeEnd, clockWise));
        infoClip.SetCurve("/CameraManager", typeof(CameraManager), "Theta",
                            AnimationCurve.EaseInOut(timeStart, thetaCurrent, timeEnd, thetaTo));

        // A clip curve drives a single float, so each component of MainUp eases on its own curve.
        infoClip.SetCurve("/CameraManager", typeof(CameraManager), "MainUp.x",
                            AnimationCurve.EaseInOut(timeStart, upCurrent.x, timeEnd, upTo.x));
        infoClip.SetCurve("/CameraManager", typeof(CameraManager), "MainUp.y",
                            AnimationCurve.EaseInOut(timeStart, upCurrent.y, timeEnd, upTo.y));
        infoClip.SetCurve("/CameraManager", typeof(CameraManager), "MainUp.z",
                            AnimationCurve.EaseInOut(timeStart, upCurrent.z, timeEnd, upTo.z));

        // InfoRotation eases back to 0 in both directions.
        infoClip.SetCurve("/CameraManager", typeof(CameraManager), "InfoRotation",
                            AnimationCurve.EaseInOut(timeStart,
                                                     ss.SolarCameraManager.InfoRotation,
                                                     timeEnd, 0.0f));

        var animationName = appear
                                ? "info_appear_state"
                                : "info_disappear_state";
        AddEvent(infoClip, timeEnd + 0.1f, "StopAnimation", animationName);
        // Plays on layer 1, the same layer as the orrery clips; the demo text and camera-only
        // clips use layer 3.
        PlayAnimation(animationName, 1, infoClip, WrapMode.ClampForever);
    }

    public void TurnOrreryOn(SolarSystem ss)
    {
        Planet startPlanet = ss.SelectedPlanet;
        float timeStart = 2f;
        float timeEnd = 4f;
        float currentDist = ss.SolarCameraManager.Distance;
        float distTo = SolarSystem.Instance.SolarCameraManager.GetDistanceToObjectByScreenSize(Planet.TARGET_SCREEN_SIZE, startPlanet.RealRadius*startPlanet.MultRadius);
        Planet selected = startPlanet;
        // Walks up ParentPlanet until it reaches a main planet, so a moon resolves to the planet
        // it orbits; the loop depends on such an ancestor existing.
        for (; !selected.IsMainPlanet; selected = selected.ParentPlanet)
        {
        }
        AnimationClip clip = new AnimationClip();
        clip.legacy = true;
        var distCurve = new AnimationCurve();
        // Distances are keyed as natural logs so the zoom changes evenly in scale: with flat
        // tangents, keys of ln 10 and ln 1000 pass through ln 100 halfway, giving a distance of
        // 100 rather than 505.
        distCurve.AddKey(new Keyframe(0.0f, Mathf.Log(currentDist), 0, 0));
        if (startPlanet.ParentPlanet)
        {
            // For a body with a parent, the camera first moves by 2 s to the largest of two kinds
            // of distance. One is where the main planet fills 0.1 of the screen. The others are
            // InverseTangent × OrbitSize × LocalMultiplier / 0.2 for each body in the group; a
            // product of 10, for example, gives 50.
            var parent = SolarSystem.Instance.SolarCameraManager.GetDistanceToObjectByScreenSize(0.1f, selected.Radius);
            // When the parent is not the sun, the group is the parent's children, meaning the
            // start planet and its siblings; when it is the sun, the group is the start planet's
            // own children.
            var sibling = startPlanet.ParentPlanet != ss.sun ? startPlanet.ParentPlanet : startPlanet;
            foreach (var p in sibling.Children)
            {
                parent =
                    Mathf.Max(parent,
                              SolarSystem.Instance.SolarCameraManager.InverseTangent * p.OrbitSize *
                              p.LocalMultiplier/0.2f);
            }
            distCurve.AddKey(new Keyframe(timeStart, Mathf.Log(parent), 0, 0));
        }
        distCurve.AddKey(new Keyframe(timeEnd, Mathf.Log(distTo), 0, 0));
        clip.SetCurve("/CameraManager", typeof(CameraManager), "DistanceLn", distCurve);

        // Between 2 s and 4 s, main planets ease to the selected main planet's base multiplier and
        // every non-main body not orbiting it eases to 0; children of the selected main planet get
        // no multiplier curve.
        foreach (Planet p in ss.AllPlanets)
        {
            if (p.IsMainPlanet)
            {
                clip.SetCurve("planets/" + p.name, typeof (Planet), "GlobalMultiplier",
                              AnimationCurve.EaseInOut(timeStart, p.GlobalMultiplier,
                                                       timeEnd, selected.BaseGlobalMultiplier));
            }
            if (!p.IsMainPlanet && p.ParentPlanet != selected)
            {
                clip.SetCurve("planets/" + p.name, typeof(Planet), "GlobalMultiplier",
                              AnimationCurve.EaseInOut(timeStart, p.GlobalMultiplier,
                                                       timeEnd, 0f));
            }
            AnimatePlanet(clip, p, true, timeStart, timeEnd);
        }
        // StereoInfo fades from fully opaque to transparent over the whole 4 s.
        clip.SetCurve("StereoInfo", typeof(Material), "_Color.a",
                      AnimationCurve.EaseInOut(0.0f, 1f, timeEnd, 0.0f));
        // At 2 s ViewModeMiddle switches the state to OrreryMode; the clip's curves end at 4 s and
        // the stop event follows at 4.1 s.
        AddEvent(clip, timeEnd / 2.0f, "ViewModeMiddle", "orrery_on_middle");
        AddEvent(clip, timeEnd + 0.1f, "StopAnimation", "list_planets_appear_state");
        PlayAnimation("list_planets_appear_state", 1, clip, WrapMode.ClampForever);
    }

    public void TurnOrreryOff(SolarSystem ss)
    {
        Planet startPlanet = ss.SelectedPlanet;
        float timeStart = 2f;
        float timeEnd = 4f;
        float currentDist = ss.SolarCameraManager.Distance;
        // Unlike TurnOrreryOn, the target distance uses RealRadius without MultRadius, framing the
        // planet at its unscaled size.
        float distTo = SolarSystem.Instance.SolarCameraManager.GetDistanceToObjectByScreenSize(Planet.TARGET_SCREEN_SIZE, startPlanet.RealRadius);
        Planet selected = startPlanet;
        for (; !selected.IsMainPlanet; selected = selected.ParentPlanet)
        {
        }
        AnimationClip clip = new AnimationClip();
        clip.legacy = true;
        var distCurve = new AnimationCurve();
        distCurve.AddKey(new Keyframe(0.0f, Mathf.Log(currentDist), 0, 0));
        if (startPlanet.ParentPlanet)
        {
            var parent = SolarSystem.Instance.SolarCameraManager.GetDistanceToObjectByScreenSize(0.1f, selected.Radius);
            var sibling = startPlanet.ParentPlanet != ss.sun ? startPlanet.ParentPlanet : startPlanet;
            foreach (var p in sibling.Children)
            {
                parent =
                    Mathf.Max(parent,
                              SolarSystem.Instance.SolarCameraManager.InverseTangent * p.OrbitSize *
                              p.LocalMultiplier/0.2f);
            }
            distCurve.AddKey(new Keyframe(timeStart, Mathf.Log(parent), 0, 0));
        }
        distCurve.AddKey(new Keyframe(timeEnd, Mathf.Log(distTo), 0, 0));
        clip.SetCurve("/CameraManager", typeof(CameraManager), "DistanceLn", distCurve);

        // Here the multiplier and AnimatePlanet curves run from 0 to 2 s, back to 1 and to real
        // sizes, while the camera is still moving; main planets start from the selected planet's
        // base multiplier rather than their current value.
        foreach (Planet p in ss.AllPlanets)
        {
            if (p.IsMainPlanet)
            {
                clip.SetCurve("planets/" + p.name, typeof(Planet), "GlobalMultiplier",
                              AnimationCurve.EaseInOut(0.0f, selected.BaseGlobalMultiplier,
                                                       timeStart, 1f));
            }
            if (!p.IsMainPlanet && p.ParentPlanet != selected)
            {
                clip.SetCurve("planets/" + p.name, typeof(Planet), "GlobalMultiplier",
                              AnimationCurve.EaseInOut(0.0f, p.GlobalMultiplier,
                                                       timeStart, 1f));
            }
            AnimatePlanet(clip, p, false, 0.0f, timeStart);
        }
        clip.SetCurve("StereoInfo", typeof(Material), "_Color.a",
                      AnimationCurve.EaseInOut(0.0f, 1f, timeEnd, 0.0f));
        // This middle event's string differs from orrery_on_middle, so ViewModeMiddle sets
        // ProportionalMode.
        AddEvent(clip, timeEnd / 2.0f, "ViewModeMiddle", "orrery_off_middle");
        AddEvent(clip, timeEnd + 0.1f, "StopAnimation", "list_planets_disappear_state");
        PlayAnimation("list_planets_disappear_state", 1, clip, WrapMode.ClampForever);
    }

    public void PlayAnimation(string animationName, int layer, AnimationClip clip, WrapMode mode)
    {
        _animation.AddClip(clip, animationName);
        AnimationState state = _animation[animationName];
        // If the lookup yields no state, an error is logged and nothing plays.
        if (state)
        {
            state.layer = layer;
            state.wrapMode = mode;
            _animation.Play(animationName);
        }
        else
        {
            Debug.LogError("PlayAnimation null state");
        }
    }

    public void ViewModeMiddle(AnimationEvent animEvent)
    {
        // Any string other than orrery_on_middle, not only orrery_off_middle, selects
        // ProportionalMode.
        if (animEvent.stringParameter == "orrery_on_middle")
        {
            SolarSystem.Instance.StateInViewModeAnimation = SolarSystem.State.OrreryMode;
        }
        else
        {
            SolarSystem.Instance.StateInViewModeAnimation = SolarSystem.State.ProportionalMode;
        }
    }

    public void StopAnimation(AnimationEvent animEvent)
    {
        // Jumping to normalizedTime 1 and sampling writes every curve's final value before Stop,
        // so a coarse last frame cannot leave properties short of their end keys.
        _animation[animEvent.stringParameter].normalizedTime = 1.0f;
        _animation.Sample();
        _animation.Stop(animEvent.stringParameter);
        // Only a state with this name triggers the follow-up PostRotatePlanet call on the selected
        // planet.
        if (animEvent.stringParameter == "rotate_planet_in_info")
        {
            SolarSystem.Instance.SelectedPlanet.PostRotatePlanet();
        }
    }

    /// <summary>
    /// Legacy animation events call the named method by message on the animated object, so
    /// functionName must match a method there, such as StopAnimation or ViewModeMiddle, and data
    /// arrives as stringParameter.
    /// </summary>
    public static void AddEvent(AnimationClip clip, float time, string functionName, string data)
    {
        var eve = new AnimationEvent();
        eve.functionName = functionName;
        eve.stringParameter = data;
        eve.time = time;
        clip.AddEvent(eve);
    }

    public static void AnimatePlanet(AnimationClip clip, Planet p, bool on, float timeStart, float timeEnd)
    {
        // Turning on grows Radius from RealRadius to RealRadius × MultRadius; with RealRadius 1
        // and MultRadius 50 the curve runs 1 to 50. It also raises orbit LocalMultiplier from
        // BaseMultOrbit to MultOrbit. Turning off eases from the current Radius and MultOrbit back
        // to RealRadius and BaseMultOrbit.
        clip.SetCurve("planets/" + p.name, typeof (Planet), "Radius",
                      AnimationCurve.EaseInOut(timeStart, on ? p.RealRadius : p.Radius,
                                               timeEnd, on ? p.MultRadius*p.RealRadius : p.RealRadius));
        clip.SetCurve("planets/" + p.name, typeof (Planet), "LocalMultiplier",
                      AnimationCurve.EaseInOut(timeStart, on ? p.BaseMultOrbit : p.MultOrbit,
                                               timeEnd, on ? p.MultOrbit : p.BaseMultOrbit));
        if (p.HasRings)
        {
            // Ring radius scales by the same MultRadius; the off curve starts at time 0 rather
            // than timeStart.
            clip.SetCurve("planets/" + p.name, typeof (Planet), "RingsRadius",
                          on
                              ? AnimationCurve.EaseInOut(timeStart, p.RealRingsRadius,
                                                         timeEnd, p.RealRingsRadius*p.MultRadius)
                              : AnimationCurve.EaseInOut(0, p.RealRingsRadius*p.MultRadius,
                                                         timeEnd, p.RealRingsRadius));
        }
    }

    /// <summary>
    /// Drives Transform's serialized local scale fields, so one curve scales all three axes
    /// uniformly.
    /// </summary>
    public static void AnimateScale(AnimationClip clip, string obj, AnimationCurve curve)
    {
        clip.SetCurve(obj, typeof (Transform), "m_LocalScale.x", curve);
        clip.SetCurve(obj, typeof (Transform), "m_LocalScale.y", curve);
        clip.SetCurve(obj, typeof (Transform), "m_LocalScale.z", curve);
    }

    /// <summary>
    /// Works the same way on local position fields, with a separate curve for each axis.
    /// </summary>
    public static void AnimatePosition(AnimationClip clip, string obj, AnimationCurve curveX, 
                                       AnimationCurve curveY, AnimationCurve curveZ)
    {
        clip.SetCurve(obj, typeof (Transform), "m_LocalPosition.x", curveX);
        clip.SetCurve(obj, typeof (Transform), "m_LocalPosition.y", curveY);
        clip.SetCurve(obj, typeof (Transform), "m_LocalPosition.z", curveZ);
    }

    public void OnDestroy()
    {

    }

    ~SolarAnimator()
    {
    }
}
