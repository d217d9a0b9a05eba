/*
 * Interpolates linearly between double keys and returns the result boxed. Before the first key or
 * from the last key onward, PreBehave and PostBehave choose the handling: CONSTANT holds the end
 * value, REPEAT wraps the time through Helper.Range, and OSCILLATE wraps and mirrors odd cycles.
 * Any other behavior leaves the time unwrapped for the segment scan.
 */
using UnityEngine;
using System.Collections.Generic;
using Evrerel.MathLib;

namespace Dalmetec {
    public class EnvelopeDouble : IEnvelope {

    	/// <summary>
    	/// An envelope holding a sequence of values animating a double presision float
    	/// </summary>
    	public EnvelopeDouble() {
    	}
        public Behavior PreBehave;
        public Behavior PostBehave;
        public List<SimpleKey<double>> Keys = new List<SimpleKey<double>>();

        public float Length
        {
            get {
                // Unlike most other envelopes, no keys gives length 0 instead of throwing.
                if(Keys.Count == 0) {
                    return 0;
                }
                return Keys[Keys.Count - 1].Time; 
            }
        }

        public object Evaluate(float time) {
            if (Keys.Count == 0) {
                // This path boxes an int 0, while the other paths box a double.
                return 0;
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
                        time = Helper.Range(time, Keys[first].Time, Keys[last].Time, ref count);
                        count = 0;
                        break;
                    case Behavior.OSCILLATE:
                        time = Helper.Range(time, Keys[first].Time, Keys[last].Time, ref count);
                        if (count % 2 != 0) {
                            // Mirrors odd cycles. With keys at 1 and 3 and time 4.5, Range gives
                            // 2.5 with count 1, which is odd, so the time becomes 1 + 3 - 2.5 =
                            // 1.5.
                            time = Keys[first].Time + Keys[last].Time - time;
                        }
                        count = 0;
                        break;
                }
            } else if (time >= Keys[last].Time) {
                switch (PostBehave) {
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

            // The scan is bounded by last, so prevIndex never passes last - 1, and a time beyond
            // the final key stays in the final segment.
            while (prevIndex + 1 < last && time > Keys[prevIndex + 1].Time) {
                ++prevIndex;
            }
            // Two keys with the same time make the divisor on the next line zero, which gives an
            // infinite or NaN fraction. For keys at 0 and 2, time 0.5 gives a fraction of 0.25.
            int nextIndex = prevIndex + 1;
            // interpolate
            float interpolation = (time - Keys[prevIndex].Time) / (Keys[nextIndex].Time - Keys[prevIndex].Time);
            // Passes the float fraction to Mathfx.Lerp together with the two double values.
            return Mathfx.Lerp(Keys[prevIndex].Value, Keys[nextIndex].Value, interpolation);
        }

    }
}
