/*
 * Drives one channel of the Light on this GameObject from an AnimationCurve. Bind stores the curve
 * and chooses the setter, Start caches the Light, and ChangeTime evaluates the curve and writes
 * the clamped result through that setter. Bind and Start must both have run before ChangeTime is
 * called.
 */
using UnityEngine;
using Evrerel.MathLib;
using Dalmetec;

/// <summary>
/// Animates Light properties using AnimationCurves.
/// </summary>
public class AnimateLight : MonoBehaviour, AnimateComponent, IAnimationObject {

	Light light_;
		
	/// <summary>
	/// Holds the setter chosen by Bind. It stays null until Bind is given Red, Green, Blue or
	/// Intensity.
	/// </summary>
	private delegate void SetChannelDelegate(float channelValue);
    SetChannelDelegate SetChannel;

    void SetR(float R) {
        Color c = light_.color;
        c.r = Mathf.Clamp01(R);
        light_.color = c;
    }

    void SetG(float G) {
        Color c = light_.color;
        c.g = Mathf.Clamp01(G);
        light_.color = c;
    }

    void SetB(float B) {
        Color c = light_.color;
        c.b = Mathf.Clamp01(B);
        light_.color = c;
    }

    void SetIntensity(float I) {
        // Intensity is kept within 0 to 8, so a curve value of 10 sets 8 and a value of -1 sets 0.
        light_.intensity = Mathf.Clamp(I, 0f, 8f);
    }

	public AnimationCurve curve = new AnimationCurve();
    public void Bind(AnimateChannel channel, AnimationCurve env) {
        curve = env;
        switch (channel) {
            case AnimateChannel.Red: SetChannel = SetR; break;
            case AnimateChannel.Green: SetChannel = SetG; break;
            case AnimateChannel.Blue: SetChannel = SetB; break;
            case AnimateChannel.Intensity: SetChannel = SetIntensity; break;
        }
    }

    void Start () {
		light_ = transform.gameObject.GetComponent<Light>();
	}

    public void ChangeTime(float time) {
        SetChannel(curve.Evaluate(time));
    }

    public float Length { 
        get { 
            // The length is the time of the last key, so the curve needs at least one key.
            return curve.keys[curve.length - 1].time; 
        } 
    }
}
