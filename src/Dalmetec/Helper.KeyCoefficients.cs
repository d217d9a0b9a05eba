/*
 * Fills per-key polynomial coefficients, Value + Linear·x + Quadratic·x² + Cubic·x³ with x the
 * time since the segment's key. Two methods fit constant-acceleration segments, one from values
 * and times and one from values and speeds. Two more convert tangent-angle keys into cubic
 * segments.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace Dalmetec {
	public partial class Helper {
		public static void CalculateKeysByTimeAndValue(List<Key<float>> keys, int begin, int end) {
			int i;
			float dTm;
			float dVal;
			float vk;
			float ak;
			for (i = begin + 1; i <= end; ++i) {
				dTm = keys[i].Time - keys[i - 1].Time;
				dVal = keys[i].Value - keys[i - 1].Value;
				// The start speed v0 comes from the previous key, and vk = 2Δv/Δt − v0 makes the
				// average speed cover the change. For v0=0 and a change of 10 over 2, vk=10 and
				// Quadratic is 2.5, since 2.5·2² = 10. vk seeds the next segment, so keys are
				// solved in order.
				vk = (2 * dVal) / dTm - keys[i - 1].Linear;
				ak = (vk - keys[i - 1].Linear) / (2 * dTm);
				keys[i - 1] = new Key<float>(keys[i - 1].Time, keys[i - 1].Value, keys[i - 1].Linear, ak, 0);
				keys[i] = new Key<float>(keys[i].Time, keys[i].Value, vk, 0, 0);
			}
		}

		public static void CalculateKeysByTimeAndValue(List<Key<Vector3>> keys, int begin, int end) {
			int i;
			float dTm;
			Vector3 dVal;
			Vector3 vk;
			Vector3 ak;
			for (i = begin + 1; i <= end; ++i) {
				dTm = keys[i].Time - keys[i - 1].Time;
				dVal = keys[i].Value - keys[i - 1].Value;
				vk = (2 * dVal) / dTm - keys[i - 1].Linear;
				ak = (vk - keys[i - 1].Linear) / (2 * dTm);
				keys[i - 1] = new Key<Vector3>(keys[i - 1].Time, keys[i - 1].Value, keys[i - 1].Linear, ak, Vector3.zero);
				keys[i] = new Key<Vector3>(keys[i].Time, keys[i].Value, vk, Vector3.zero, Vector3.zero);
			}
		}

		public static void CalculateKeysByValueAndSpeed(List<Key<float>> keys) {
			int i;
			float dTm;
			float dVel;
			float dVal;
			for (i = 0; i < keys.Count - 1; ++i) {
				dVel = keys[i + 1].Linear - keys[i].Linear;
				dVal = keys[i + 1].Value - keys[i].Value;
				// Time is the value change over the average speed. Speeds 2 and 4 over a change of
				// 6 give Δt=2 and Quadratic 0.5, and a zero average speed gives an infinite or NaN
				// step. Each next key's Time is rebuilt from the previous one, so only the first
				// key's Time is kept.
				dTm = dVal / (keys[i].Linear + dVel * 0.5f);
				keys[i] = new Key<float>(keys[i].Time, keys[i].Value, keys[i].Linear, dVel / (2 * dTm), keys[i].Cubic);
				keys[i + 1] = new Key<float>(keys[i].Time + dTm, keys[i + 1].Value, keys[i + 1].Linear, keys[i + 1].Quadratic, keys[i +1].Cubic);
			}
		}

		public static List<Key<float>> TangentToEquationsOfMotionFloat(TangentKey<float>[] tangentKeys) {
			List<Key<float>> keys = new List<Key<float>>();
			int i;
			Key<float> tmp;
			float a;
			double dVal;
			float dt, out_tan, in_tan, _dda, _da;
			for (i = 0; i < tangentKeys.Length; ++i) {
				tmp = new Key<float>();
				tmp.Time = tangentKeys[i].Time;
				if (i + 1 == tangentKeys.Length) {
					// The last key keeps only Time and Value; its coefficients stay at their
					// defaults.
					tmp.Value = tangentKeys[i].Value;
				} else {
					// Step keys get zero coefficients, so the segment holds the key's value until
					// the next key.
					if (tangentKeys[i].Type == TangentType.Step) {
						_da = _dda = a = 0;
					} else {
						dVal = tangentKeys[i + 1].Value - tangentKeys[i].Value;
						dt = tangentKeys[i + 1].Time - tangentKeys[i].Time;
						out_tan = Mathf.Tan(tangentKeys[i].TangentOut * Mathf.Deg2Rad);
						_da = out_tan;
						in_tan= Mathf.Tan(tangentKeys[i + 1].TangentIn * Mathf.Deg2Rad);
						// Tangent angles in degrees become slopes, and these coefficients make the
						// cubic reach the next value with the next key's in-slope. Flat tangents
						// with Δt=1 and a change of 1 give 3x²−2x³.
						_dda = (float)((3 * dVal / dt - 3 * out_tan - (in_tan - out_tan)) / dt);
						a = (float)(dVal / (dt * dt * dt) - out_tan / (dt * dt) - _dda / dt);
					}
					tmp.Cubic = a;
					tmp.Quadratic = _dda;
					tmp.Linear = _da;
					tmp.Value = tangentKeys[i].Value;
				}
				keys.Add(tmp);
			}
			return keys;
		}

		public static List<Key<Vector3>> TangentToEquationsOfMotionVector3(
			TangentKey<float>[] X, TangentKey<float>[] Y, TangentKey<float>[] Z, bool isRotation
		) {
			if (X.Length != Y.Length || X.Length != Z.Length) {
				// Returns null unless the three axis arrays have equal length and identical key
				// times.
				return null;
			}
			for (int i = 0; i < X.Length; i++) {
				if (X[i].Time != Y[i].Time || X[i].Time != Z[i].Time) {
					return null;	
				}
			}
			List<Key<Vector3>> keys = new List<Key<Vector3>>();
			int j;
			Key<Vector3> tmp;
			double dVal;
			int k;
			float[] a = new float[3];
			float[] dt = new float[3];
			float[] out_tan = new float[3];
			float[] in_tan = new float[3];
			float[] _da = new float[3];
			float[] _dda = new float[3];
			float[] _val = new float[3];
			TangentKey<float>[][] arr;
			for (j = 0; j < X.Length; ++j) {
				tmp = new Key<Vector3>();
				tmp.Time = X[j].Time;
				if (j + 1 == X.Length) {
					tmp.Value = new Vector3(X[j].Value, Y[j].Value, Z[j].Value);
				} else {
					arr = new TangentKey<float>[][]{ X, Y, Z };
					for (k = 0; k < 3; ++k) {
						if (arr[k][j].Type == TangentType.Step) {
							_da[k] = _dda[k] = a[k] = 0;
						} else {
							dVal = arr[k][j + 1].Value - arr[k][j].Value;
							dt[k] = arr[k][j + 1].Time - arr[k][j].Time;
							out_tan[k] = Mathf.Tan(arr[k][j].TangentOut * Mathf.Deg2Rad);
							_da[k] = out_tan[k];
							in_tan[k] = Mathf.Tan(arr[k][j + 1].TangentIn * Mathf.Deg2Rad);
							_dda[k] = (float)((3 * dVal / dt[k] - 3 * out_tan[k] - (in_tan[k] - out_tan[k])) / dt[k]);
							a[k] = (float)(dVal / (dt[k] * dt[k] * dt[k]) - out_tan[k] / (dt[k] * dt[k]) - _dda[k] / dt[k]);
						}
						_val[k] = arr[k][j].Value;
					}
					for (k = 0; k < 3; k++) {
						tmp.Cubic[k] = a[k];
						tmp.Quadratic[k] = _dda[k];
						tmp.Linear[k] = _da[k];
						tmp.Value[k] = _val[k];
					}
				}
				keys.Add(tmp);
			}
			return keys;
		}
	}
}
