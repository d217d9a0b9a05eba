// Part of the engine stand-in: the player loop (Player is the host's API, not Unity's), Time, coroutines,
// Instantiate's deep copy and Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public class YieldInstruction { }
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public class AsyncOperation : YieldInstruction
	{
		internal bool done;
		public bool isDone { get { return done; } }
		/// <summary>
		/// Progress jumps straight from 0 to 1 when done is set. Unity's AsyncOperation reports
		/// intermediate values while loading proceeds.
		/// </summary>
		public float progress { get { return done ? 1f : 0f; } }
	}
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object wait;
		internal int waitFrame;
		internal double resumeAt;
		internal bool done;
	}

	public static class Time
	{
		internal const float step = 1f / 60f;
		internal static double now, unscaledNow;
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; internal set; }
		/// <summary>
		/// deltaTime is a fixed 1/60 s step times timeScale. Frame advances time by it and
		/// realtimeSinceStartup by the unscaled step. Unity measures both from the real clock, so
		/// frame length varies there.
		/// </summary>
		public static float deltaTime { get { return step * timeScale; } }
		public static float time { get { return (float)now; } }
		public static float realtimeSinceStartup { get { return (float)unscaledNow; } }
	}

	public static class Player
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Behaviour> behaviours = new List<Behaviour>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<Object> doomed = new List<Object>();
		static readonly HashSet<MethodInfo> booted = new HashSet<MethodInfo>();
		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
		internal static int building, suspend;
		static bool quitSent;

		public static bool QuitRequested { get; internal set; }

		public static void SetPaths(string persistentDataPath) { Application.persistentPath = persistentDataPath; }

		// Calls every static [RuntimeInitializeOnLoadMethod] method of the loaded assemblies and of what they reference, once.
		public static void Boot()
		{
			var seen = new HashSet<string>();
			var queue = new Queue<Assembly>(AppDomain.CurrentDomain.GetAssemblies());
			while (queue.Count > 0)
			{
				Assembly a = queue.Dequeue();
				if (a.IsDynamic || !seen.Add(a.GetName().Name))
					continue;
				AssemblyName[] refs = a.GetReferencedAssemblies();
				foreach (AssemblyName r in refs)
				{
					if (!seen.Contains(r.Name) && !r.Name.StartsWith("System") && !r.Name.StartsWith("Microsoft") && r.Name != "netstandard" && r.Name != "mscorlib")
					{
						try { queue.Enqueue(Assembly.Load(r)); }
						catch (Exception) { }
					}
				}
				if (!refs.Any(r => r.Name == "UnityEngine"))
					continue;
				Type[] types;
				try { types = a.GetTypes(); }
				catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
				foreach (Type t in types)
				{
					foreach (MethodInfo m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						// The attribute's RuntimeInitializeLoadType is not consulted: every marked
						// method runs here, in discovery order, when Boot is called. Unity runs
						// each at the phase it names, by default after the first scene has loaded.
						if (m.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute), false) && booted.Add(m))
							m.Invoke(null, null);
					}
				}
			}
		}

		// One frame of 1/60 s.
		public static void Frame()
		{
			Time.frameCount++;
			Time.now += Time.deltaTime;
			Time.unscaledNow += Time.step;
			Compact();
			SceneManager.LoadPending();
			foreach (Behaviour b in behaviours.ToArray())
			{
				if (b is MonoBehaviour && !b.started && b && b.awoken && b.isActiveAndEnabled)
				{
					b.started = true;
					Send(b, "Start");
				}
			}
			Each("Update");
			RunCoroutines(false);
			foreach (Behaviour b in behaviours.ToArray())
			{
				if (b is Animation a && a && a.isActiveAndEnabled)
					a.Advance(Time.deltaTime);
			}
			Each("LateUpdate");
			RunCoroutines(true);
			while (doomed.Count > 0)
			{
				Object[] list = doomed.ToArray();
				doomed.Clear();
				foreach (Object o in list)
					DestroyNow(o);
			}
			if (QuitRequested && !quitSent)
			{
				quitSent = true;
				Each("OnApplicationQuit");
				PlayerPrefs.Save();
			}
			Input.EndFrame();
		}

		// For tests: destroys every object and forgets the state of the run (not the registered scenes and prefab builders).
		public static void Reset()
		{
			suspend = building = 0;
			foreach (GameObject g in objects.ToArray())
			{
				if (g && g.transform.parent == null)
					DestroyNow(g);
			}
			objects.Clear();
			behaviours.Clear();
			coroutines.Clear();
			doomed.Clear();
			SceneManager.pending.Clear();
			Resources.Forget();
			PlayerPrefs.Forget();
			Input.Reset();
			Screen.Reset();
			Display.Reset();
			Time.frameCount = 0;
			Time.now = Time.unscaledNow = 0;
			Time.timeScale = 1f;
			QuitRequested = quitSent = false;
		}

		static void Compact()
		{
			objects.RemoveAll(o => o.destroyed);
			behaviours.RemoveAll(b => b.destroyed);
		}

		static void Each(string message)
		{
			foreach (Behaviour b in behaviours.ToArray())
			{
				if (b.started && b && b.isActiveAndEnabled)
					Send(b, message);
			}
		}

		// --- messages ---

		static MethodInfo Method(Type type, string name, int maxParameters)
		{
			if (!methods.TryGetValue((type, name, maxParameters), out MethodInfo m))
			{
				for (Type t = type; m == null && t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
				{
					m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= maxParameters);
				}
				methods[(type, name, maxParameters)] = m;
			}
			return m;
		}

		static object Invoke(Component c, MethodInfo m, object arg)
		{
			try
			{
				return m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { arg });
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				return null;
			}
		}

		static void Send(Behaviour b, string message)
		{
			MethodInfo m = b is MonoBehaviour ? Method(b.GetType(), message, 0) : null;
			if (m != null && Invoke(b, m, null) is IEnumerator routine && b && b.gameObject.activeInHierarchy)
				StartCoroutine((MonoBehaviour)b, routine);
		}

		internal static bool Call(Component c, string name, object value)
		{
			MethodInfo m = Method(c.GetType(), name, 1);
			if (m != null)
				Invoke(c, m, value);
			return m != null;
		}

		internal static void Attach(GameObject go, Component c)
		{
			c.gameObject = go;
			go.components.Add(c);
			if (!go.isAsset && c is Behaviour b)
			{
				behaviours.Add(b);
				Refresh(b);
			}
		}

		// Sends Awake/OnEnable/OnDisable to match the active and enabled state of the object and its children.
		internal static void Refresh(GameObject go)
		{
			if (go.isAsset || go.destroyed || suspend > 0)
				return;
			foreach (Component c in go.components.ToArray())
			{
				if (c is Behaviour b)
					Refresh(b);
			}
			foreach (Transform t in go.transform.children.ToArray())
				Refresh(t.gameObject);
		}

		internal static void Refresh(Behaviour b)
		{
			if (b.gameObject.isAsset || b.destroyed || suspend > 0)
				return;
			if (!b.awoken && b.gameObject.activeInHierarchy)
			{
				b.awoken = true;
				Send(b, "Awake");
			}
			bool on = b.awoken && !b.destroyed && b.isActiveAndEnabled;
			if (on != b.enabledState)
			{
				b.enabledState = on;
				Send(b, on ? "OnEnable" : "OnDisable");
			}
		}

		// --- coroutines ---

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			var c = new Coroutine { owner = owner };
			c.stack.Push(routine);
			coroutines.Add(c);
			Step(c);
			return c;
		}

		static void Step(Coroutine c)
		{
			while (!c.done)
			{
				if (c.stack.Count == 0)
				{
					c.done = true;
					break;
				}
				IEnumerator top = c.stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					c.done = true;
					break;
				}
				if (!more)
				{
					c.stack.Pop();
					continue;
				}
				if (top.Current is IEnumerator inner)
				{
					c.stack.Push(inner);
					continue;
				}
				c.wait = top.Current;
				c.waitFrame = Time.frameCount;
				if (c.wait is WaitForSeconds w)
					c.resumeAt = Time.now + w.seconds;
				return;
			}
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (!c.done && (!c.owner || !c.owner.gameObject.activeInHierarchy))
					c.done = true;
				if (c.done)
					continue;
				object w = c.wait;
				bool ready = w is WaitForEndOfFrame ? endOfFrame
					: !endOfFrame && (w is WaitForSeconds ? Time.now >= c.resumeAt
					: w is AsyncOperation op ? op.isDone
					: w is Coroutine other ? other.done
					: Time.frameCount > c.waitFrame);
				if (ready)
					Step(c);
			}
			coroutines.RemoveAll(c => c.done);
		}

		// --- destruction ---

		internal static void DestroyLater(Object obj)
		{
			if (Object.Alive(obj))
				doomed.Add(obj);
		}

		internal static void DestroyNow(Object obj)
		{
			// A Transform passed here is left in place without any message. Unity also refuses to
			// destroy a Transform, but it logs an error saying to destroy the GameObject instead.
			if (!Object.Alive(obj) || obj is Transform)
				return;
			var gameObjects = new List<GameObject>();
			if (obj is GameObject root)
			{
				Subtree(root, gameObjects);
				root.transform.SetParentRaw(null);
			}
			var dying = obj is Component single ? new List<Component> { single } : gameObjects.SelectMany(g => g.components).ToList();
			foreach (Behaviour b in dying.OfType<Behaviour>())
			{
				if (b.enabledState)
				{
					b.enabledState = false;
					Send(b, "OnDisable");
				}
			}
			foreach (Behaviour b in dying.OfType<Behaviour>())
			{
				if (b.awoken && !b.destroyed)
					Send(b, "OnDestroy");
			}
			foreach (Component c in dying)
			{
				c.destroyed = true;
				if (obj is Component)
					c.gameObject.components.Remove(c);
			}
			foreach (GameObject g in gameObjects)
				g.destroyed = true;
			obj.destroyed = true;
		}

		static void Subtree(GameObject go, List<GameObject> list)
		{
			list.Add(go);
			foreach (Transform t in go.transform.children)
				Subtree(t.gameObject, list);
		}

		// --- Instantiate ---

		internal static Object Clone(Object original, bool place = false, Vector3 position = default(Vector3), Quaternion rotation = default(Quaternion))
		{
			if (ReferenceEquals(original, null))
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null)
				return original.CloneAsset();
			var map = new Dictionary<Object, Object>();
			GameObject copy;
			suspend++;
			try
			{
				copy = CopyTree(source, null, map);
				foreach (KeyValuePair<Object, Object> pair in map.ToArray())
				{
					if (pair.Key is Component && !(pair.Key is Transform))
						CopyFields(pair.Key, pair.Value, map, 0);
				}
			}
			finally
			{
				suspend--;
			}
			copy.name = source.name + "(Clone)";
			if (place)
			{
				copy.transform.localPosition = position;
				copy.transform.localRotation = rotation;
			}
			Refresh(copy);
			return map[original];
		}

		static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			var go = new GameObject(source.name) { layer = source.layer, tag = source.tag, hideFlags = source.hideFlags };
			go.selfActive = source.selfActive;
			map[source] = go;
			map[source.transform] = go.transform;
			Transform from = source.transform, to = go.transform;
			to.SetParentRaw(parent);
			to.localPosition = from.localPosition;
			to.localRotation = from.localRotation;
			to.localScale = from.localScale;
			foreach (Component c in source.components.ToArray())
			{
				if (c is Transform || c.destroyed)
					continue;
				var n = (Component)Activator.CreateInstance(c.GetType(), true);
				Attach(go, n);
				map[c] = n;
			}
			foreach (Transform child in from.children.ToArray())
				CopyTree(child.gameObject, to, map);
			return go;
		}

		// Copies what Unity serializes: public fields without [NonSerialized] and fields with [SerializeField].
		static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
		{
			for (Type t = from.GetType(); t != null && t != typeof(Object) && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || (f.Attributes & FieldAttributes.NotSerialized) != 0 || (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)))
						continue;
					if (CopyValue(f.GetValue(from), f.FieldType, map, depth, out object v))
						f.SetValue(to, v);
				}
			}
		}

		static bool CopyValue(object value, Type type, Dictionary<Object, Object> map, int depth, out object result)
		{
			result = value;
			if (typeof(Object).IsAssignableFrom(type))
			{
				if (value is Object o && map.TryGetValue(o, out Object mapped))
					result = mapped;
				return true;
			}
			if (type.IsPrimitive || type.IsEnum || type == typeof(string) || (type.IsValueType && type.Namespace == "UnityEngine"))
				return true;
			// A null array, List or [Serializable] class field is copied as null. Unity's
			// serializer, which keeps no null for these outside SerializeReference, gives the copy
			// an empty array or list or a default-constructed instance.
			if (depth > 10 || value == null)
				return depth <= 10;
			if (type == typeof(AnimationCurve))
			{
				result = new AnimationCurve(((AnimationCurve)value).keys);
				return true;
			}
			bool isList = type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);
			if ((type.IsArray && type.GetArrayRank() == 1) || isList)
			{
				Type element = isList ? type.GetGenericArguments()[0] : type.GetElementType();
				var items = new List<object>();
				foreach (object item in (IList)value)
				{
					if (!CopyValue(item, element, map, depth + 1, out object x))
						return false;
					items.Add(x);
				}
				IList copy = isList ? (IList)Activator.CreateInstance(type) : Array.CreateInstance(element, items.Count);
				for (int i = 0; i < items.Count; i++)
				{
					if (isList)
						copy.Add(items[i]);
					else
						copy[i] = items[i];
				}
				result = copy;
				return true;
			}
			if (!type.IsDefined(typeof(SerializableAttribute), false) || type.IsGenericType || type.IsAbstract
				|| typeof(Delegate).IsAssignableFrom(type) || (type.Namespace ?? "").StartsWith("System"))
				return false;
			object clone = type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
			CopyFields(value, clone, map, depth + 1);
			result = clone;
			return true;
		}
	}
}
