/*
 * Evaluates a keyframed curve of Euler angles at a time and returns the matching Quaternion. Each
 * key stores a cubic segment, Value + Linear·x + Quadratic·x² + Cubic·x³, with x the time since
 * that key. PreBehave and PostBehave choose how times before the first key, or from the last key
 * on, are handled.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Dalmetec {
	public class EnvelopeMayaQuaternion : IEnvelope {
		public List<Key<Vector3>> Keys = new List<Key<Vector3>>();

		public Behavior PreBehave;
		public Behavior PostBehave;

		public EnvelopeMayaQuaternion() {
			Keys = new List<Key<Vector3>>();
		}

		public EnvelopeMayaQuaternion(List<Key<Vector3>> keys) {
			Keys = keys;
		}

		public float Length {
			get {
				// Reads the last key, so Keys must not be empty.
				return Keys[Keys.Count - 1].Time;
			}
		}

		public object Evaluate(float time) {
			if (Keys.Count == 0)
				return Quaternion.identity;
			if (Keys.Count == 1)
				return Quaternion.Euler(Keys[0].Value);

			int min = 0;
			int max = Keys.Count - 1;
			int n = 0;

			if (time < Keys[min].Time) {
				switch (PreBehave) {
				case Behavior.CONSTANT:
					return Quaternion.Euler(Keys[min].Value);
				case Behavior.LINEAR:
					return Quaternion.Euler(Keys[min].Value + Keys[min].Linear * (time - Keys[min].Time));
				case Behavior.REPEAT:
					time = Helper.Range(time, Keys[min].Time, Keys[max].Time, ref n);
					n = 0;
					break;
				case Behavior.OSCILLATE:
					time = Helper.Range(time, Keys[min].Time, Keys[max].Time, ref n);
					if (n % 2 != 0) {
						// On odd n the time is mirrored within the key span, so that cycle plays
						// backwards.
						time = Keys[min].Time + Keys[max].Time - time;
					}
					n = 0;
					break;
				case Behavior.OFFSET:
					// OFFSET keeps n, so after lookup each cycle adds the first-to-last change.
					// For example, a first key of (0,0,0), a last key of (0,90,0) and n=2 add
					// (0,180,0).
					time = Helper.Range(time, Keys[min].Time, Keys[max].Time, ref n);
					break;
				}
			} else if (time >= Keys[max].Time) {
				switch (PostBehave) {
				case Behavior.CONSTANT:
					return Quaternion.Euler(Keys[max].Value);
				case Behavior.LINEAR:
					return Quaternion.Euler(Keys[max].Value + Keys[max].Linear * (time - Keys[max].Time));
				case Behavior.REPEAT:
					time = Helper.Range(time, Keys[min].Time, Keys[max].Time, ref n);
					n = 0;
					break;
				case Behavior.OSCILLATE:
					time = Helper.Range(time, Keys[min].Time, Keys[max].Time, ref n);
					if (n % 2 != 0) {
						time = Keys[min].Time + Keys[max].Time - time;
					}
					n = 0;
					break;
				case Behavior.OFFSET:
					time = Helper.Range(time, Keys[min].Time, Keys[max].Time, ref n);
					break;
				}
			}

			int i = 0;
			// Linear scan for the segment. A time exactly on a key stays in the earlier segment.
			while (time > Keys[i + 1].Time) {
				i++;
			}

			float x = time - Keys[i].Time;
			Vector3 val = Keys[i].Value + ((Keys[i].Linear + (Keys[i].Quadratic + Keys[i].Cubic * x) * x) * x);

			if (n != 0) {
				val += (Keys[max].Value - Keys[min].Value) * n;
			}

			return Quaternion.Euler(val);
		}
	}
}
