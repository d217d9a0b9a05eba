/*
 * Sets the alpha of this renderer's material from a curve, clamped to 0..1 and written only when
 * it differs. Start caches the material, so ChangeTime needs Start to have run first.
 */
using UnityEngine;
using Dalmetec;

/// <summary>
/// Animates the alpha of a material or its color
/// </summary>
public class AnimateMaterialAlpha : MonoBehaviour, IAnimationObject {
	
	public AnimationCurve curve;
	
	Material material;
	
	void Start () {
		material = GetComponent<Renderer>().material;
	}
	
    public void ChangeTime(float time) {
        float newAlpha = Mathf.Clamp01(curve.Evaluate(time));
        if (material.color.a != newAlpha) {
            Color c = material.color;
            c.a = newAlpha;
            material.color = c;
        }
    }

    public float Length { 
        get { 
            return curve.keys[curve.length - 1].time; 
        } 
    }
}
