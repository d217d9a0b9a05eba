// Part of the engine stand-in (replaces UnityEngine's legacy Animation, AnimationClip, AnimationState and AnimationEvent).
// The player advances playing states each frame, sets the bound values from the curves and sends the events crossed.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

	public sealed class AnimationEvent
	{
		public float time;
		public string functionName;
		public string stringParameter;
		public float floatParameter;
		public int intParameter;
		public Object objectReferenceParameter;
	}

	public sealed class AnimationClip : Object
	{
		internal readonly List<(string path, Type type, string property, AnimationCurve curve)> curves = new List<(string, Type, string, AnimationCurve)>();
		internal readonly List<AnimationEvent> events = new List<AnimationEvent>();

		public bool legacy { get; set; }
		public WrapMode wrapMode { get; set; }
		public float length { get { return curves.Select(c => c.curve.length == 0 ? 0f : c.curve[c.curve.length - 1].time).DefaultIfEmpty(0f).Max(); } }

		/// <summary>
		/// The legacy flag is stored but never checked in this stub, so SetCurve takes effect on
		/// any clip, while Unity applies SetCurve at runtime only to legacy clips.
		/// </summary>
		public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
		{
			curves.RemoveAll(c => c.path == relativePath && c.type == type && c.property == propertyName);
			if (curve != null)
				curves.Add((relativePath, type, propertyName, curve));
		}

		public void AddEvent(AnimationEvent evt)
		{
			events.Add(evt);
			events.Sort((a, b) => a.time.CompareTo(b.time));
		}
	}

	public sealed class AnimationState
	{
		internal List<(Action<float> set, AnimationCurve curve)> bindings;

		public AnimationClip clip { get; internal set; }
		public string name { get; set; }
		public float time { get; set; }
		public float speed { get; set; } = 1f;
		public int layer { get; set; }
		public float weight { get; set; } = 1f;
		public bool enabled { get; set; }
		public WrapMode wrapMode { get; set; }
		public float length { get { return clip.length; } }
		public float normalizedTime
		{
			get { return length == 0f ? 0f : time / length; }
			set { time = value * length; }
		}

		public static implicit operator bool(AnimationState state) { return !ReferenceEquals(state, null); }
	}

	public sealed class Animation : Behaviour
	{
		[SerializeField] List<AnimationClip> m_Clips = new List<AnimationClip>();
		[SerializeField] List<string> m_Names = new List<string>();
		List<AnimationState> states;

		[field: SerializeField] public AnimationClip clip { get; set; }
		[field: SerializeField] public WrapMode wrapMode { get; set; }

		List<AnimationState> States
		{
			get
			{
				if (states == null)
					states = m_Clips.Select((c, i) => new AnimationState { clip = c, name = m_Names[i] }).ToList();
				return states;
			}
		}

		public AnimationState this[string name] { get { return States.FirstOrDefault(s => s.name == name); } }
		public AnimationClip GetClip(string name) { AnimationState s = this[name]; return s ? s.clip : null; }
		public bool isPlaying { get { return States.Any(s => s.enabled); } }
		public bool IsPlaying(string name) { AnimationState s = this[name]; return s && s.enabled; }

		public void AddClip(AnimationClip clip, string newName)
		{
			if (clip == null)
			{
				Debug.LogError("AddClip failed: the clip is null.");
				return;
			}
			var state = new AnimationState { clip = clip, name = newName };
			int i = m_Names.IndexOf(newName);
			if (i >= 0)
			{
				States[i] = state;
				m_Clips[i] = clip;
			}
			else
			{
				States.Add(state);
				m_Clips.Add(clip);
				m_Names.Add(newName);
			}
		}

		public bool Play() { return Play(PlayMode.StopSameLayer); }
		public bool Play(PlayMode mode)
		{
			if (clip == null)
				return false;
			AnimationState s = States.FirstOrDefault(x => x.clip == clip);
			if (!s)
				AddClip(clip, clip.name);
			return Play(s ? s.name : clip.name, mode);
		}
		public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }
		public bool Play(string animation, PlayMode mode)
		{
			AnimationState s = this[animation];
			if (!s)
			{
				Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
				return false;
			}
			foreach (AnimationState other in States)
			{
				if (other != s && (mode == PlayMode.StopAll || other.layer == s.layer))
					Stop(other);
			}
			s.enabled = true;
			return true;
		}

		static void Stop(AnimationState s)
		{
			s.enabled = false;
			s.time = 0f;
		}
		public void Stop() { States.ForEach(Stop); }
		public void Stop(string name) { AnimationState s = this[name]; if (s) Stop(s); }

		/// <summary>
		/// Each state's weight is stored but never read. The enabled states are applied one after
		/// another in layer order, and in list order within a layer, so the last one to set a
		/// property wins. Unity instead blends the states' values by weight.
		/// </summary>
		AnimationState[] Playing()
		{
			return States.Where(x => x.enabled).OrderBy(x => x.layer).ToArray();
		}

		public void Sample()
		{
			foreach (AnimationState s in Playing())
				Apply(s, s.time);
		}

		internal void Advance(float dt)
		{
			foreach (AnimationState s in Playing())
			{
				if (!s.enabled)
					continue;
				float len = s.length, before = s.time;
				s.time += dt * s.speed;
				WrapMode mode = s.wrapMode != WrapMode.Default ? s.wrapMode : s.clip.wrapMode != WrapMode.Default ? s.clip.wrapMode : wrapMode;
				bool once = mode == WrapMode.Once || mode == WrapMode.Default;
				bool ended = once && (s.speed >= 0f ? s.time >= len : s.time <= 0f);
				Apply(s, len <= 0f ? 0f : mode == WrapMode.Loop ? Mathf.Repeat(s.time, len) : mode == WrapMode.PingPong ? Mathf.PingPong(s.time, len) : Mathf.Clamp(s.time, 0f, len));
				// Events are matched against the unwrapped state time. In Loop or PingPong mode
				// that time passes the clip length after the first pass, so each event fires only
				// on that first pass. Unity fires the events on every loop.
				foreach (AnimationEvent e in s.clip.events.ToArray())
				{
					if (s.time >= before ? e.time > before && e.time <= s.time : e.time < before && e.time >= s.time)
						gameObject.SendMessage(e.functionName, e);
				}
				if (ended)
					Stop(s);
			}
		}

		void Apply(AnimationState s, float t)
		{
			if (s.bindings == null)
				s.bindings = s.clip.curves.Select(c => (Bind(c.path, c.type, c.property), c.curve)).ToList();
			foreach (var b in s.bindings)
				b.set?.Invoke(b.curve.Evaluate(t));
		}

		// Turns a curve's path, type and property ("localPosition.x", "m_LocalScale.z", "_Color.a", a field name) into a setter.
		Action<float> Bind(string path, Type type, string property)
		{
			Transform t = transform.Find(path);
			if (t == null && path.StartsWith("/"))
			{
				GameObject g = GameObject.Find(path);
				t = g ? g.transform : null;
			}
			if (t == null)
				return null;
			string[] parts = property.Split('.');
			int channel = parts.Length > 1 ? "rgbaxyzw".IndexOf(parts[1][0]) % 4 : -1;
			if (type == typeof(Material))
			{
				Renderer r = t.GetComponent<Renderer>();
				if (r == null)
					return null;
				if (channel < 0)
					return v => r.material.SetFloat(parts[0], v);
				return v =>
				{
					Color c = r.material.GetColor(parts[0]);
					c[channel] = v;
					r.material.SetColor(parts[0], c);
				};
			}
			object target = type == typeof(GameObject) ? t.gameObject : (object)t.GetComponent(type);
			string name = parts[0].StartsWith("m_") ? char.ToLowerInvariant(parts[0][2]) + parts[0].Substring(3) : parts[0];
			MemberInfo m = target == null ? null : Member(target.GetType(), name);
			if (m == null)
				return null;
			if (parts.Length == 1)
				return v => SetValue(m, target, v);
			MemberInfo sub = null;
			return v =>
			{
				object box = GetValue(m, target);
				sub = sub ?? Member(box.GetType(), parts[1]);
				if (sub != null)
					SetValue(sub, box, v);
				SetValue(m, target, box);
			};
		}

		static MemberInfo Member(Type type, string name)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type t = type; t != null; t = t.BaseType)
			{
				MemberInfo m = (MemberInfo)t.GetField(name, flags) ?? t.GetProperty(name, flags);
				if (m != null)
					return m;
			}
			return null;
		}

		static object GetValue(MemberInfo m, object target) { return m is FieldInfo f ? f.GetValue(target) : ((PropertyInfo)m).GetValue(target); }

		static void SetValue(MemberInfo m, object target, object value)
		{
			Type type = m is FieldInfo f ? f.FieldType : ((PropertyInfo)m).PropertyType;
			if (value is float v)
				value = type == typeof(bool) ? v != 0f : type == typeof(int) ? (int)v : type == typeof(double) ? (double)v : (object)v;
			if (m is FieldInfo field)
				field.SetValue(target, value);
			else
				((PropertyInfo)m).SetValue(target, value);
		}
	}
}
