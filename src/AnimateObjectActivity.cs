/*
 * Switches this GameObject on or off from a boolean envelope, using the value at the given time.
 */
using UnityEngine;
using Dalmetec;

/// <summary>
/// Animates whether the game object is active
/// </summary>
public class AnimateObjectActivity : MonoBehaviour, IAnimationObject {

    public EnvelopeBoolean curve;
	
    public void ChangeTime(float time) {
        bool value = (bool)curve.Evaluate(time);
        // Activation is skipped while the parent is inactive, but deactivation is always applied.
        // The object must have a parent transform.
        if (value && !gameObject.transform.parent.gameObject.activeSelf) {
            return;
        }
        if (value != gameObject.activeSelf) {
            gameObject.SetActive(value);
        }
    }

    public float Length { 
        get { 
            return curve.Length; 
        } 
    }
}
