/*
 * Evaluates a piecewise cubic curve. Each key stores a value plus linear, quadratic and cubic
 * coefficients for the segment that starts at that key, and keys must be sorted by time. Times
 * before the first key or at or after the last are handled by PreBehave and PostBehave: hold the
 * end value, repeat, oscillate, offset (repeat plus the value change accumulated per cycle), or
 * extrapolate linearly.
 */
using System.Collections.Generic;
using System;
using UnityEngine;


namespace Dalmetec {
	/// <summary>
	/// Encapsualtes the animation of a floating point (one value) animation
	/// </summary>
	public class Curve {
		
		public Behavior PreBehave;
		public Behavior PostBehave;
		public List<Key<float>> Keys = new List<Key<float>>();

		public Curve() {
			Keys = new List<Key<float>>();
		}
		public Curve(List<Key<float>> keys) {
			Keys = keys;
		}

		public Curve(Key<float>[] keys) {
			Keys = new List<Key<float>>(keys);
		}
		/// <summary>
		/// Gets the value of the animation at the specific time
		/// </summary>
		public float Evaluate(float time) {
			// With no keys the result is 0, and with one key it is that key's value for any time.
			if (Keys.Count == 0) {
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
					// REPEAT wraps the time into the key span and discards the cycle count, so no
					// value offset is added.
					time = Helper.Range(time, Keys[first].Time, Keys[last].Time, ref count);
					count = 0;
					break;
				case Behavior.OSCILLATE:
					time = Helper.Range(time, Keys[first].Time, Keys[last].Time, ref count);
					// Odd cycles run mirrored. With keys at 0 and 4 and time -1, Range gives 3
					// with count -1; -1 % 2 is nonzero, so the time becomes 0 + 4 - 3 = 1.
					if (count % 2 != 0) {
						time = Keys[first].Time + Keys[last].Time - time;
					}
					count = 0;
					break;
				case Behavior.OFFSET:
					// OFFSET keeps the count, so the value shift further down is applied.
					time = Helper.Range(time, Keys[first].Time, Keys[last].Time, ref count);
					break;
				case Behavior.LINEAR:
					// Extrapolates from the first key, using its linear coefficient as the slope.
					return Keys[first].Value + Keys[first].Linear * (time - Keys[first].Time);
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
				case Behavior.OFFSET:
					time = Helper.Range(time, Keys[first].Time, Keys[last].Time, ref count);
					break;
				case Behavior.LINEAR:
					return Keys[last].Value + Keys[last].Linear * (time - Keys[last].Time);
				}
			}
			int prevIndex = 0;
			
			// A linear scan finds the segment whose start key is the last one at or before time.
			while (time > Keys[prevIndex + 1].Time) {
				++prevIndex;
			}
			
			// Horner form of value + linear·r + quadratic·r² + cubic·r³. For a key at 1 with value
			// 2, linear 1 and cubic 0.5, time 3 gives r = 2 and 2 + (1 + 0.5·2)·2 = 8.
			float range = time - Keys[prevIndex].Time;
			float value =  Keys[prevIndex].Value + 
				(Keys[prevIndex].Linear + 
				 (Keys[prevIndex].Quadratic + 
				  Keys[prevIndex].Cubic * range) * range) * range;
			
			if (count != 0) {
				// Only OFFSET reaches this with a nonzero count. With values 0 at time 0 and 10 at
				// time 4, time 9 gives count 2, so 20 is added to the value at wrapped time 1.
				value += (Keys[last].Value - Keys[first].Value) * count;
			}
			return value;
		}		
	}
}
