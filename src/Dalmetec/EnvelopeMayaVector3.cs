using System.Collections.Generic;
using UnityEngine;
using System;

namespace Dalmetec {
	/// <summary>
	/// Animation envelope of Vector3 values created by Maya
	/// </summary>
	public class EnvelopeMayaVector3 : IEnvelope {
 
		/// <summary>
		/// Initializes a new instance of the <see cref="Dalmetec.EnvelopeMayaVector3"/> class.
		/// </summary>
		/// <param name="keys">Specifies the values of the envelope</param>
		public EnvelopeMayaVector3(List<Key<Vector3>> keys) {
			Keys = keys;
		}
		public EnvelopeMayaVector3() {
			Keys = new List<Key<Vector3>>();
		}
		/// <summary>
		/// Behavior before the envelope has started (time less than 0)
		/// Set to Constant by default
		/// </summary>
		public Behavior PreBehave;
		/// <summary>
		/// Behavior after the envelope has finished (time larger than the lenth of this envelope)
		/// Set to constant by default
		/// </summary>
		public Behavior PostBehave;
		
		public List<Key<Vector3>> Keys = new List<Key<Vector3>>();
		
		/// <summary>
		/// Gets the length of the animation envelope
		/// </summary>
		/// <value>The length of this animation envelope</value>
		public float Length {
			get {
				// Throws when there are no keys.
				return Keys[Keys.Count - 1].Time;
			}
		}
		/// <summary>
		/// Evaluate the specified time.
		/// </summary>
		/// <param name="time">Time</param>
		public object Evaluate(float time) {
			if (Keys.Count == 0) {
				return Vector3.zero;
			}
			if (Keys.Count == 1) {
				return Keys[0].Value;
			}
			int first = 0;
			int last = Keys.Count - 1;
			int count = 0;
			// All five behaviours are handled; offset keeps count for the step added after
			// evaluation.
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
					// Extends along the first key's linear coefficient vector.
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
			
			while (time > Keys[prevIndex + 1].Time) {
				++prevIndex;
			}
			
			float range = time - Keys[prevIndex].Time;
			// Cubic per component in Horner form, with range the time since the previous key.
			Vector3 value =  Keys[prevIndex].Value + 
				(Keys[prevIndex].Linear + 
				 (Keys[prevIndex].Quadratic + 
				  Keys[prevIndex].Cubic * range) * range) * range;
			
			if (count != 0) {
				// Offset adds the whole span change once per cycle, e.g. (0,0,0) to (1,2,0) with
				// count 2 adds (2,4,0).
				value += (Keys[last].Value - Keys[first].Value) * count;
			}
			return value;
		}		
	}
}
