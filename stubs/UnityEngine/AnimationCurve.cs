// Part of the engine stand-in (replaces UnityEngine's AnimationCurve, Keyframe and WrapMode).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode
	{
		Once = 1,
		Loop = 2,
		PingPong = 4,
		Default = 0,
		ClampForever = 8,
		Clamp = 1
	}

	public struct Keyframe
	{
		public float time { get; set; }
		public float value { get; set; }
		public float inTangent { get; set; }
		public float outTangent { get; set; }

		public Keyframe(float time, float value)
			: this(time, value, 0f, 0f)
		{
		}

		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			this.time = time;
			this.value = value;
			this.inTangent = inTangent;
			this.outTangent = outTangent;
		}
	}

	public class AnimationCurve
	{
		private readonly List<Keyframe> _keys = new List<Keyframe>();

		public AnimationCurve(params Keyframe[] keys)
		{
			this.keys = keys;
		}

		public Keyframe[] keys
		{
			get { return _keys.ToArray(); }
			set
			{
				_keys.Clear();
				if (value != null)
				{
					_keys.AddRange(value);
				}
				_keys.Sort((a, b) => a.time.CompareTo(b.time));
			}
		}

		public int length { get { return _keys.Count; } }

		public Keyframe this[int index] { get { return _keys[index]; } }

		// Returns the index of the new key, or -1 when a key already sits at that time.
		public int AddKey(Keyframe key)
		{
			int i = 0;
			while (i < _keys.Count && _keys[i].time < key.time)
			{
				i++;
			}
			if (i < _keys.Count && _keys[i].time == key.time)
			{
				return -1;
			}
			_keys.Insert(i, key);
			return i;
		}

		// Cubic Hermite between neighbouring keys using their tangents; held flat outside the keys.
		public float Evaluate(float time)
		{
			if (_keys.Count == 0)
			{
				return 0f;
			}
			if (time <= _keys[0].time)
			{
				return _keys[0].value;
			}
			int last = _keys.Count - 1;
			if (time >= _keys[last].time)
			{
				return _keys[last].value;
			}
			int i = 1;
			while (_keys[i].time < time)
			{
				i++;
			}
			Keyframe k0 = _keys[i - 1];
			Keyframe k1 = _keys[i];
			if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent))
			{
				return k0.value;
			}
			float dt = k1.time - k0.time;
			float s = (time - k0.time) / dt;
			float s2 = s * s;
			float s3 = s2 * s;
			return (2f * s3 - 3f * s2 + 1f) * k0.value + (s3 - 2f * s2 + s) * k0.outTangent * dt
				+ (-2f * s3 + 3f * s2) * k1.value + (s3 - s2) * k1.inTangent * dt;
		}

		public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			if (timeStart == timeEnd)
			{
				return new AnimationCurve(new Keyframe(timeStart, valueStart));
			}
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
		}
	}
}
