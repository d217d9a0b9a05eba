/*
 * Range wraps a value into [lo, hi) by whole periods of hi - lo and reports how many periods were
 * removed. Mirror negates the value and all coefficients of float keys in place.
 */
using System;

namespace Dalmetec {
	/// <summary>
	/// Helper functions shared by the animation envelopes
	/// </summary>
	public partial class Helper {
		public static float Range(float v, float lo, float hi, ref int count) {
			float r = hi - lo;
			// A zero-width span returns lo with a count of 0.
			if (r == 0) {
				count = 0;
				return lo;
			}
			// Example: v 8, lo 1, hi 3 gives count floor(7/2) = 3, so the result is 8 - 6 = 2.
			count = (int)Math.Floor(((v - lo) / r));
			return v - (r * count);
		}

		private Key<float>[] Mirror(Key<float>[] keys) {
			for (int i = 0; i < keys.Length; i++) {
				// The keys are changed in place, and the same array is returned.
				keys[i].Value *= -1f;
				keys[i].Linear *= -1f;
				keys[i].Cubic *= -1f;
				keys[i].Quadratic *= -1f;
			}
			return keys;
		}
	}
}
