/*
 * Interpolates linearly between float keys and returns the result boxed. PreBehave and PostBehave
 * control times outside the key span: CONSTANT returns the end value, REPEAT wraps the time into
 * the span, and OSCILLATE wraps it and runs odd cycles backwards. Keys must be sorted by time.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Dalmetec {
    public class EnvelopeLinearFloat : IEnvelope {
    	/// <summary>
    	/// Linear animation envelope for floats (one value)
    	/// </summary>
    	public EnvelopeLinearFloat() {
    	}
        public Behavior PreBehave;
        public Behavior PostBehave;
        public List<SimpleKey<float>> Keys = new List<SimpleKey<float>>();

        public float Length
        {
            // No keys gives length 0, as Evaluate accepts an empty list.
            get { return Keys.Count == 0 ? 0 : Keys[Keys.Count - 1].Time; }
        }

        public object Evaluate(float time) {
            // This path returns a boxed int 0. A single key returns its float value for any time.
            if (Keys.Count == 0) {
                return 0;
            }
            if (Keys.Count == 1) {
                return Keys[0].Value;
            }
            int first = 0;
            int last = Keys.Count - 1;
            int count = 0;
            // Behaviours other than constant, repeat and oscillate fall through with time
            // unwrapped, so the scan below stops at the end segment and Lerp clamps to the end
            // key's value.
            if (time < Keys[first].Time) {
                switch (PreBehave) {
                    case Behavior.CONSTANT: return Keys[first].Value;
                    case Behavior.REPEAT:
                        // REPEAT example: with keys 0@1 and 10@3, time 4 wraps to 2 with count 1,
                        // and the count is dropped, giving a value of 5.
                        time = Helper.Range(time, Keys[first].Time, Keys[last].Time, ref count);
                        count = 0;
                        break;
                    case Behavior.OSCILLATE:
                        time = Helper.Range(time, Keys[first].Time, Keys[last].Time, ref count);
                        // Odd cycle counts mirror the wrapped time within the span, so the
                        // envelope runs backwards on alternate passes.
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

            // The scan stops at the segment before the last key even when time lies past it.
            while (prevIndex + 1 < last && time > Keys[prevIndex + 1].Time) {
                ++prevIndex;
            }
            int nextIndex = prevIndex + 1;
            // interpolate
            float interpolation = (time - Keys[prevIndex].Time) / (Keys[nextIndex].Time - Keys[prevIndex].Time);
            // Mathf.Lerp clamps the fraction to 0..1. With keys 0@0, 4@2 and 10@4, time 3 selects
            // segment 1 with fraction 0.5 and gives 7.
            return Mathf.Lerp(Keys[prevIndex].Value, Keys[nextIndex].Value, interpolation);
        }

    }
}
