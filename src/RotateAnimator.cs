/*
 * Turns the object about its local forward axis in jumps of step degrees, at most one jump per
 * frame and step_time seconds apart.
 */
using UnityEngine;

public class RotateAnimator : MonoBehaviour
{
    public int step = 45;
    public float step_time = 0.1f;
    private float next_step;

    void Update()
    {
        if (Time.time > next_step) {
            transform.localRotation *= Quaternion.AngleAxis(step, Vector3.forward);
            next_step = Time.time + step_time;
        }
    }
}
