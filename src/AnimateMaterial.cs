/*
 * Animates one channel of this renderer's material (red, green, blue or alpha) from an
 * AnimationCurve. Bind stores the curve and pairs a setter with the getter for the same channel.
 * ChangeTime evaluates the curve, clamps the result to 0..1 and writes it only if the getter
 * reports a different value. The material is looked up lazily on first use and Start does nothing,
 * so ChangeTime works whether or not Start has run.
 */
using UnityEngine;
using Dalmetec;

/// <summary>
/// Animates properties of a material or its color
/// </summary>
public class AnimateMaterial : MonoBehaviour, AnimateComponent, IAnimationObject {

    Material _material;
    Material material {
        get {
            // The material is fetched once, on first access, and cached in _material after that.
            if (_material == null) {
                _material = GetComponent<Renderer>().material;
            }
            return _material;

        }
    }

    private delegate void SetChannelDelegate(float channelValue);
    private delegate float GetChannelDelegate();

    SetChannelDelegate SetChannel;
    GetChannelDelegate GetChannel;

    #region Set channel functions

    void SetR(float R) {
        Color c = material.color;
        c.r = R;
        material.color = c;
    }

    void SetG(float G) {
        Color c = material.color;
        c.g = G;
        material.color = c;
    }

    void SetB(float B) {
        Color c = material.color;
        c.b = B;
        material.color = c;
    }

    void SetA(float A) {
        Color c = material.color;
        c.a = A;
        material.color = c;
        // Alpha also switches the object on or off. ChangeTime clamps to 0..1, so an alpha of
        // exactly 0 deactivates the object and anything above 0 reactivates it.
        bool active = A > 0;
        if (gameObject.activeSelf != active) {
            gameObject.SetActive(active);
        }
    }


    #endregion

    #region Get channel functions

    private float GetR() {
        return material.color.r;
    }
    private float GetG() {
        return material.color.g;
    }
    private float GetB() {
        return material.color.b;
    }
    private float GetA() {
        if (material == null) {
            Debug.LogError(gameObject.name + " has no material");
        }
        return material.color.a;
    }
    #endregion


    public AnimationCurve curve = new AnimationCurve();
    /// <summary>
    /// Bind must be given one of the four handled channels before ChangeTime is called; otherwise
    /// both delegates stay unset.
    /// </summary>
    public void Bind(AnimateChannel channel, AnimationCurve env) {
        curve = env;
        switch (channel) {
            case AnimateChannel.Red: SetChannel = SetR; GetChannel = GetR; break;
            case AnimateChannel.Green: SetChannel = SetG; GetChannel = GetG; break;
            case AnimateChannel.Blue: SetChannel = SetB; GetChannel = GetB; break;
            case AnimateChannel.Alpha: SetChannel = SetA; GetChannel = GetA; break;
        }
    }

    void Start () {
    }

    public void ChangeTime(float time) {
        // Clamps to 0..1, so a curve value of 1.3 is written as 1.
        float currentValue = Mathf.Clamp01(curve.Evaluate(time));
        // Compares with the current channel value and skips the write, including any SetActive
        // call for alpha, when nothing would change.
        if (GetChannel() != currentValue) {
            SetChannel(currentValue);
        }
    }

    public float Length { 
        get { 
            return curve.keys[curve.length - 1].time; 
        } 
    }
}
