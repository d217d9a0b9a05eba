/*
 * Builds a Vector3 from three Curves, evaluating each axis independently at the same time. Length
 * is the latest last-key time among the three, computed once in the constructor.
 */
using UnityEngine;

namespace Dalmetec {
	/// <summary>
	/// Envelope of a Vector3 animation built from one curve per axis
	/// </summary>
	public class EnvelopeVec3 : IEnvelope {
		private float _length;
		public Curve X;
		public Curve Y;
		public Curve Z;

		public EnvelopeVec3(Curve x, Curve y, Curve z) {
			X = x;
			Y = y;
			Z = z;
			// Each curve needs at least one key. Keys added or changed later do not update
			// _length.
			_length = Mathf.Max(_length, X.Keys[X.Keys.Count - 1].Time);
			_length = Mathf.Max(_length, Y.Keys[Y.Keys.Count - 1].Time);
			_length = Mathf.Max(_length, Z.Keys[Z.Keys.Count - 1].Time);
		}

		public float Length {
			get {
				return _length;
			}
		}

		public object Evaluate(float time) {
			return new Vector3(X.Evaluate(time), Y.Evaluate(time), Z.Evaluate(time));
		}
	}
}
