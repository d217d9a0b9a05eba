/*
 * Make builds one set of three keys into one of eight envelope kinds chosen by name: seven named
 * kinds and, for any other name, an EnvelopeVec3 that uses one Curve on all three axes. Read turns
 * any Evaluate result into a single float. Together they let the same theory assertions run
 * against every kind. The last fact checks Helper.CalculateKeysByValueAndSpeed by evaluating a
 * Curve built from the keys it solves.
 */
using System.Collections.Generic;
using Dalmetec;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The animation envelopes beyond their keys, on keys at 1, 2 and 3 s with values 0, 10, 10
	/// (x of a vector, z angle of a rotation), and the keys Helper solves from values and speeds.
	/// </summary>
	public class AnimationTests
	{
		/// <summary>
		/// Pre and post behaviour are set to the same value, so one behaviour covers both ends of
		/// the keys. The simple kinds take only each key's time and z value, while the Maya kinds
		/// and the Curve also take its linear z.
		/// </summary>
		static IEnvelope Make(string kind, Behavior behave)
		{
			float[] t = { 1, 2, 3 }, v = { 0, 10, 10 };
			var keys = new List<Key<Vector3>>();
			for (int i = 0; i < 3; i++)
			{
				// The value sits on z, so Quaternion.Euler makes z rotations of 0, 10 and 10
				// degrees. Only the first key gets a linear z of 10.
				keys.Add(new Key<Vector3>(t[i], new Vector3(0, 0, v[i]), new Vector3(0, 0, i == 0 ? 10 : 0), Vector3.zero, Vector3.zero));
			}
			switch (kind)
			{
				case "LinearFloat":
					var lf = new EnvelopeLinearFloat { PreBehave = behave, PostBehave = behave };
					keys.ForEach(k => lf.Keys.Add(new SimpleKey<float>(k.Time, k.Value.z)));
					return lf;
				case "Double":
					var d = new EnvelopeDouble { PreBehave = behave, PostBehave = behave };
					keys.ForEach(k => d.Keys.Add(new SimpleKey<double>(k.Time, k.Value.z)));
					return d;
				case "Vector3":
					var v3 = new EnvelopeVector3 { PreBehave = behave, PostBehave = behave };
					keys.ForEach(k => v3.Keys.Add(new SimpleKey<Vector3>(k.Time, k.Value)));
					return v3;
				case "Quaternion":
					var q = new EnvelopeQuaternion { PreBehave = behave, PostBehave = behave };
					keys.ForEach(k => q.Keys.Add(new SimpleKey<Quaternion>(k.Time, Quaternion.Euler(k.Value))));
					return q;
				case "MayaFloat":
					var mf = new EnvelopeMayaFloat { PreBehave = behave, PostBehave = behave };
					keys.ForEach(k => mf.Keys.Add(new Key<float>(k.Time, k.Value.z, k.Linear.z, 0, 0)));
					return mf;
				case "MayaVector3":
					// These two kinds take the whole Key<Vector3> list as it is.
					return new EnvelopeMayaVector3(keys) { PreBehave = behave, PostBehave = behave };
				case "MayaQuaternion":
					return new EnvelopeMayaQuaternion(keys) { PreBehave = behave, PostBehave = behave };
				default:
					var c = new Curve { PreBehave = behave, PostBehave = behave };
					keys.ForEach(k => c.Keys.Add(new Key<float>(k.Time, k.Value.z, k.Linear.z, 0, 0)));
					return new EnvelopeVec3(c, c, c);
			}
		}

		static float Read(object value)
		{
			switch (value)
			{
				case float f: return f;
				case double d: return (float)d;
				case Vector3 v: return v.z;
				// DeltaAngle maps the 0 to 360 Euler angle into −180 to 180, so a rotation read as
				// 350 degrees comes back as −10.
				default: return Mathf.DeltaAngle(0, ((Quaternion)value).eulerAngles.z);
			}
		}

		[Theory]
		[InlineData("LinearFloat")]
		[InlineData("Double")]
		[InlineData("Vector3")]
		[InlineData("Quaternion")]
		[InlineData("MayaFloat")]
		[InlineData("MayaVector3")]
		[InlineData("MayaQuaternion")]
		[InlineData("Curve")]
		public void OscillateMirrorsTheOddCycleWithinTheKeys(string kind)
		{
			IEnvelope envelope = Make(kind, Behavior.OSCILLATE);

			// 1 s before the first key and 1 s after the last both play the keys back to 2 s.
			Assert.Equal(10, Read(envelope.Evaluate(0)), 3);
			Assert.Equal(10, Read(envelope.Evaluate(4)), 3);
			// 4.5 s is 1.5 s past the last key and mirrors to 1.5 s, halfway between 0 at 1 s and
			// 10 at 2 s, which gives 5.
			Assert.Equal(5, Read(envelope.Evaluate(4.5f)), 3);
		}

		[Theory]
		[InlineData("LinearFloat")]
		[InlineData("Double")]
		[InlineData("Vector3")]
		[InlineData("Quaternion")]
		public void OffsetAndLinearAfterTheLastKeyGiveItsValue(string kind)
		{
			// These checks run only on the four simple kinds. For LINEAR, the slope between the
			// last two keys is zero (10 to 10), so the value stays at 10.
			Assert.Equal(10, Read(Make(kind, Behavior.OFFSET).Evaluate(3.5f)), 3);
			Assert.Equal(10, Read(Make(kind, Behavior.LINEAR).Evaluate(3.5f)), 3);
		}

		[Fact]
		public void KeysByValueAndSpeedAccelerateEachSegmentFromItsStart()
		{
			// From rest to 10/s over 10, then 10/s on to 30: 2 s each.
			var keys = new List<Key<float>>
			{
				new Key<float>(0, 0, 0, 0, 0),
				new Key<float>(0, 10, 10, 0, 0),
				new Key<float>(0, 30, 10, 0, 0)
			};
			// All three times are passed as 0, and the solver fills them in from the values and
			// speeds.
			Helper.CalculateKeysByValueAndSpeed(keys);
			var curve = new Curve(keys);

			// At 1 s the curve accelerates from rest to 10/s over 2 s, so a = 5 and the value is
			// 0.5 × 5 × 1² = 2.5. At 3 s it is 1 s into the steady 10/s segment that starts at 10,
			// so the value is 10 + 10 × 1 = 20.
			Assert.Equal(2.5f, curve.Evaluate(1), 3);
			Assert.Equal(20, curve.Evaluate(3), 3);
		}
	}
}
