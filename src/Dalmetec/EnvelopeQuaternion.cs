using UnityEngine;
using System;
using System.Collections.Generic;

namespace Dalmetec {
    /// <summary>
    /// Envelope holding the animation of a quaternion
    /// </summary>
    public class EnvelopeQuaternion : IEnvelope {
    	/// <summary>
    	/// Creates a new quaternion envelope (to animate quaternions)
    	/// </summary>
    	public EnvelopeQuaternion() {
    	}
    	/// <summary>
    	/// Length of animation
    	/// </summary>
    	public float Length {
    		get {
    			// Throws when there are no keys.
    			return Keys[Keys.Count - 1].Time;
    		}
    	}
    	/// <summary>
    	/// Behavior before animation begins
    	/// </summary>
    	public Behavior PreBehave;
    	/// <summary>
    	/// Behavior after animation finished
    	/// </summary>
    	public Behavior PostBehave;
        public List<SimpleKey<Quaternion>> Keys = new List<SimpleKey<Quaternion>>();
        /// <summary>
        /// Same wrapping as Helper.Range, e.g. v=5, lo=0, hi=2 gives count 2 and returns 1.
        /// </summary>
        float range(float v, float lo, float hi, ref int count) {
		    float r = hi - lo;
		    if (r == 0) {
		        count = 0;
		        return lo;
		    }
		    count = (int)Math.Floor(((v - lo) / r));
		    return v - (r * count);
		}

        /// <summary>
        /// Returns the value of this angle vector 
        /// gets a quaternion between the angle vectors of the keys
        /// using lerp (slerp would be salah)
        /// </summary>
        /// <param name="time">Time of angle vector.</param>
        public object Evaluate(float time) {
            if (Keys.Count == 0) {
                // No keys gives the identity rotation.
                return Quaternion.identity;
            }
            if (Keys.Count == 1) {
                return Keys[0].Value;
            }
            int first = 0;
            int last = Keys.Count - 1;
            int count = 0;
            if (time < Keys[first].Time) {
                // Offset and linear are not handled here; they fall through with time outside the
                // keys.
                switch (PreBehave) {
                    case Behavior.CONSTANT: return Keys[first].Value;
                    case Behavior.REPEAT:
                        time = range(time, Keys[first].Time, Keys[last].Time, ref count);
                        count = 0;
                        break;
                    case Behavior.OSCILLATE:
                        time = range(time, Keys[first].Time, Keys[last].Time, ref count);
                        if (count % 2 != 0) {
                            time = Keys[first].Time + Keys[last].Time - time;
                        }
                        count = 0;
                        break;
                }
            } else if (time >= Keys[last].Time) {
                switch (PostBehave) {
                    case Behavior.CONSTANT: return Keys[last].Value;
                    case Behavior.REPEAT:
                        time = range(time, Keys[first].Time, Keys[last].Time, ref count);
                        count = 0;
                        break;
                    case Behavior.OSCILLATE:
                        time = range(time, Keys[first].Time, Keys[last].Time, ref count);
                        if (count % 2 != 0) {
                            time = Keys[first].Time + Keys[last].Time - time;
                        }
                        count = 0;
                        break;
                }
            }
            int prevIndex = 0;

            while (prevIndex + 1 < last && time > Keys[prevIndex + 1].Time) {
                ++prevIndex;
            }
            int nextIndex = prevIndex + 1;
            // interpolate
            float interpolation = (time - Keys[prevIndex].Time) / (Keys[nextIndex].Time - Keys[prevIndex].Time);

            // Quaternion.Lerp clamps the fraction and normalises the result.
            return Quaternion.Lerp(Keys[prevIndex].Value, Keys[nextIndex].Value, interpolation);
        }

    }
}
