using System.Collections.Generic;
using UnityEngine;
using System;

namespace Dalmetec {
	/// <summary>
	/// Animation envelope of floating point values (created by AutoDesk Maya)
	/// </summary>
	public class EnvelopeMayaFloat : IEnvelope {
		/// <summary>
		/// Initializes a new instance of the <see cref="Dalmetec.EnvelopeMayaFloat"/> class.
		/// </summary>
		/// <param name="keys">Keys to be animated</param>
		public EnvelopeMayaFloat(List<Key<float>> keys) {
			Keys = keys;
		}
		public EnvelopeMayaFloat() {
			Keys = new List<Key<float>>();
		}

		public EnvelopeMayaFloat(Key<float>[] keys) {
			Keys = new List<Key<float>>(keys);
		}
		/// <summary>
		/// Behavior before animation has started
		/// Constant by default
		/// </summary>
		public Behavior PreBehave;
		/// <summary>
		/// Behavior after animation has ended
		/// Constant by default
		/// </summary>
		public Behavior PostBehave;
		
		public List<Key<float>> Keys = new List<Key<float>>();
		
		/// <summary>
		/// The length (in seconds) of the animation based on the given keys
		/// </summary>
		public float Length {
			get {
				// Throws when there are no keys.
				return Keys[Keys.Count - 1].Time;
			}
		}
		/// <summary>
		/// Gets a value between the animation envelope
		/// </summary>
		/// <param name="time">Time to evalute the animation at</param>
		public object Evaluate(float time) {
			if (Keys.Count == 0) {
				// Returns 0f so the boxed value is a float like the other results.
				return 0f;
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
						time = Keys[first].Time + Keys[last].Time - time;
					}
					count = 0;
					break;
				case Behavior.OFFSET:
					time = Helper.Range(time, Keys[first].Time, Keys[last].Time, ref count);
					break;
				case Behavior.LINEAR:
					// e.g. first key value 1, linear 2, time 0.5 before the key gives 0.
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
			
			// Keys must be in ascending time order; the wrapped time keeps the scan within the
			// list.
			while (time > Keys[prevIndex + 1].Time) {
				++prevIndex;
			}
			
			float range = time - Keys[prevIndex].Time;
			float value =  Keys[prevIndex].Value + 
				(Keys[prevIndex].Linear + 
				 (Keys[prevIndex].Quadratic + 
				  Keys[prevIndex].Cubic * range) * range) * range;
			
			if (count != 0) {
				// e.g. first value 1, last value 4, count -1 subtracts 3.
				value += (Keys[last].Value - Keys[first].Value) * count;
			}
			return value;
		}		
	}
}
