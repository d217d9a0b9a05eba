/*
 * Step envelope for booleans: each key's value holds until the next key's time, and the result is
 * returned boxed. An empty list yields true, times before the first key give the first key's
 * value, and times from the last key onward give the last key's value.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Dalmetec {
    public class EnvelopeBoolean : IEnvelope {
    	/// <summary>
    	/// An envelope of a boolean value
    	/// </summary>
    	public EnvelopeBoolean() {
    	}

        public List<SimpleKey<bool>> Keys = new List<SimpleKey<bool>>();

        /// <summary>
        /// With no keys the length is 0.
        /// </summary>
        public float Length {
            get {
                if (Keys.Count > 0) {
                    return Keys[Keys.Count - 1].Time;
                }
                return 0;
            }
        }
        public object Evaluate(float time) {
			if (Keys.Count == 0) {
				return true;
			}
			if (Keys.Count == 1) {
				return Keys[0].Value;
			}
			int first = 0;
			int last = Keys.Count - 1;
			if (time < Keys[first].Time) {
				return Keys[first].Value;
			} else if (time >= Keys[last].Time) {
				return Keys[last].Value;
			}
			int prevIndex = 0;
			
			// A time equal to an inner key's time still gives the previous key's value. With keys
			// false@0, true@2 and false@5, time 2 gives false, and the switch to true takes effect
			// just after 2.
			while (time > Keys[prevIndex + 1].Time) {
				++prevIndex;
			}
			
            return Keys[prevIndex].Value;
        }
    }
}
