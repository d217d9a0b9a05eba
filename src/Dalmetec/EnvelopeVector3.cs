/*
 * Interpolates linearly between Vector3 keys and returns the result boxed. PreBehave and
 * PostBehave handle times outside the key span: CONSTANT returns the end value, REPEAT wraps the
 * time into the span, and OSCILLATE wraps it and runs odd cycles backwards. Any other behavior
 * leaves the time as it is, and Vector3.Lerp's clamping then holds the nearest end value. Keys
 * must be sorted by time.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Dalmetec {
    /// <summary>
    /// Envelope of a Vector3 animation
    /// </summary>
    public class EnvelopeVector3 : IEnvelope {
    	/// <summary>
    	/// The Vector3 envelope constructor
    	/// </summary>
    	public EnvelopeVector3() {
    	}
    	/// <summary>
    	/// Behavior before animation starts
    	/// </summary>
    	public Behavior PreBehave;
    	/// <summary>
    	/// Behavior after animation has finished
    	/// </summary>
    	public Behavior PostBehave;
        /// <summary>
        /// Keys must be sorted by ascending time, because both the end checks and the segment scan
        /// rely on that order.
        /// </summary>
        public List<SimpleKey<Vector3>> Keys = new List<SimpleKey<Vector3>>();

        /// <summary>
        /// The length of the animation
        /// </summary>
        public float Length
        {
            // Unlike Evaluate, Length needs at least one key.
            get { return Keys[Keys.Count - 1].Time; }
        }
        /// <summary>
        /// Gets the animation value at the time specified
        /// </summary>
        /// <param name="time">Time to get the animation value at (should be within 0 and Length)</param>
        public object Evaluate(float time) {
            // An empty list yields the zero vector, and a single key yields its value at any time.
            if (Keys.Count == 0) {
                return Vector3.zero;
            }
            if (Keys.Count == 1) {
                return Keys[0].Value;
            }
            int first = 0;
            int last = Keys.Count - 1;
            int count = 0;
            if (time < Keys[first].Time) {
                switch (PreBehave) {
                    case Behavior.CONSTANT: return Keys[first].Value;
                    case Behavior.REPEAT:
                        // Wraps into the key span and drops the count, so the motion restarts from
                        // the first key on each cycle.
                        time = Helper.Range(time, Keys[first].Time, Keys[last].Time, ref count);
                        count = 0;
                        break;
                    case Behavior.OSCILLATE:
                        time = Helper.Range(time, Keys[first].Time, Keys[last].Time, ref count);
                        // With keys at 0 and 2 and time -0.5, Range gives 1.5 with count -1, which
                        // is odd, so the time mirrors to 0 + 2 - 1.5 = 0.5.
                        if (count % 2 != 0) {
                            time = Keys[first].Time + Keys[last].Time - time;
                        }
                        count = 0;
                        break;
                }
            } else if (time >= Keys[last].Time) {
                switch (PostBehave) {
                    // Returns the last key's value unchanged for any time at or after it.
                    case Behavior.CONSTANT: return Keys[last].Value;
                    case Behavior.REPEAT:
                        time = Helper.Range(time, Keys[first].Time, Keys[last].Time, ref count);
                        count = 0;
                        break;
                    case Behavior.OSCILLATE:
                        time = Helper.Range(time, Keys[first].Time, Keys[last].Time, ref count);
                        if (count % 2 != 0) {
                            time = Keys[first].Time + Keys[last].Time - time;
                        }
                        count = 0;
                        break;
                }
            }
            int prevIndex = 0;

            // The scan is bounded by last, so prevIndex stops at the final segment even for times
            // beyond it.
            while (prevIndex + 1 < last && time > Keys[prevIndex + 1].Time) {
                ++prevIndex;
            }
            int nextIndex = prevIndex + 1;

            // interpolate
            float interpolation = (time - Keys[prevIndex].Time) / (Keys[nextIndex].Time - Keys[prevIndex].Time);
            // Vector3.Lerp clamps the fraction to 0..1. With keys (0,0,0)@0 and (2,4,0)@2, time
            // 0.5 gives a fraction of 0.25 and the vector (0.5,1,0).
            return Vector3.Lerp(Keys[prevIndex].Value, Keys[nextIndex].Value, interpolation);
        }

    }
}
