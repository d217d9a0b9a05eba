// Part of the engine stand-in (replaces UnityEngine's Object, GameObject, Component, Behaviour and MonoBehaviour).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	[Flags]
	public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }

	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public class Object
	{
		static int lastId;
		internal int id = ++lastId;
		internal bool destroyed;
		string objectName = "";

		public virtual string name { get { return objectName; } set { objectName = value; } }
		public HideFlags hideFlags { get; set; }
		public int GetInstanceID() { return id; }

		internal static bool Alive(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
		public static implicit operator bool(Object o) { return Alive(o); }
		public static bool operator ==(Object a, Object b)
		{
			if (ReferenceEquals(a, null)) return !Alive(b);
			if (ReferenceEquals(b, null)) return !Alive(a);
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object other) { return other is Object o ? this == o : other == null && !Alive(this); }
		public override int GetHashCode() { return id; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		internal virtual Object CloneAsset()
		{
			// MemberwiseClone is a shallow copy, so lists, arrays and class instances held in
			// fields are shared between the original and the copy. Unity's Instantiate of a
			// non-GameObject asset copies its serialized data into new instances instead.
			Object copy = (Object)MemberwiseClone();
			copy.id = ++lastId;
			copy.destroyed = false;
			copy.name = name + "(Clone)";
			return copy;
		}

		public static void Destroy(Object obj) { Player.DestroyLater(obj); }
		public static void DestroyImmediate(Object obj) { Player.DestroyNow(obj); }
		public static void DestroyObject(Object obj) { Player.DestroyLater(obj); }

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target is Component c ? c.gameObject : target as GameObject;
			// A child's object walks up to its root, and the whole hierarchy is kept. Unity's
			// DontDestroyOnLoad works only for root objects and warns when given a child.
			if (go != null)
				go.transform.root.gameObject.keepOnLoad = true;
		}

		public static Object Instantiate(Object original) { return Player.Clone(original); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Player.Clone(original); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Instantiate<Object>(original, position, rotation); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			T copy = (T)Player.Clone(original, true, position, rotation);
			return copy;
		}

		public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
		public static Object[] FindObjectsOfType(Type type)
		{
			var found = new List<Object>();
			foreach (GameObject go in Player.objects.ToArray())
			{
				if (!go || !go.activeInHierarchy)
					continue;
				if (type.IsInstanceOfType(go))
					found.Add(go);
				found.AddRange(go.components.Where(c => c && type.IsInstanceOfType(c)));
			}
			return found.ToArray();
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool selfActive = true;
		internal bool isAsset;
		internal bool keepOnLoad;
		public int layer;
		/// <summary>
		/// Any string is accepted as a tag here. Unity's tag setter throws when the tag is not
		/// defined in the project.
		/// </summary>
		public string tag = "Untagged";

		public Transform transform { get; private set; }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return selfActive; } }
		public bool activeInHierarchy
		{
			get { return selfActive && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public GameObject() : this("New Game Object") { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			isAsset = Player.building > 0;
			transform = new Transform();
			transform.gameObject = this;
			this.components.Add(transform);
			if (!isAsset)
				Player.objects.Add(this);
			foreach (Type t in components)
				AddComponent(t);
		}

		public void SetActive(bool value)
		{
			if (selfActive == value)
				return;
			selfActive = value;
			Player.Refresh(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type componentType)
		{
			foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				foreach (Type t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
				{
					if (t != null && GetComponent(t) == null)
						AddComponent(t);
				}
			}
			var c = (Component)Activator.CreateInstance(componentType, true);
			Player.Attach(this, c);
			return c;
		}

		public Component GetComponent(Type type) { return components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c)); }
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public T[] GetComponents<T>() { return components.Where(c => !c.destroyed && c is T).Cast<T>().ToArray(); }
		public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>(false).FirstOrDefault(); }
		public T GetComponentInChildren<T>(bool includeInactive) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var found = new List<T>();
			Collect(found, includeInactive);
			return found.ToArray();
		}
		void Collect<T>(List<T> found, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy)
				return;
			found.AddRange(GetComponents<T>());
			foreach (Transform child in transform.children)
				child.gameObject.Collect(found, includeInactive);
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (Component c in components.ToArray())
			{
				if (c is MonoBehaviour && c)
					received |= Player.Call(c, methodName, value);
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		// A name with '/' is a path: "/a/b" starts at a root, "a/b" at any object named a.
		public static GameObject Find(string name)
		{
			string[] parts = name.Trim('/').Split('/');
			foreach (GameObject go in Player.objects.ToArray())
			{
				if (!go || !go.activeInHierarchy || go.name != parts[parts.Length - 1])
					continue;
				Transform t = go.transform;
				int i = parts.Length - 1;
				while (i > 0 && t.parent != null && t.parent.name == parts[i - 1])
				{
					t = t.parent;
					i--;
				}
				if (i == 0 && (!name.StartsWith("/") || t.parent == null))
					return go;
			}
			return null;
		}
	}

	public class Component : Object
	{
		internal GameObject go;

		public GameObject gameObject { get { return go; } internal set { go = value; } }
		public Transform transform { get { return go.transform; } }
		public override string name { get { return go.name; } set { go.name = value; } }
		public string tag { get { return go.tag; } set { go.tag = value; } }

		public Component GetComponent(Type type) { return go.GetComponent(type); }
		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public T[] GetComponents<T>() { return go.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive) { return go.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return go.GetComponentsInChildren<T>(includeInactive); }
		public void SendMessage(string methodName) { go.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { go.SendMessage(methodName, value); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { go.SendMessage(methodName, value, options); }
	}

	public class Behaviour : Component
	{
		[SerializeField] bool m_Enabled = true;
		internal bool awoken, started, enabledState;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value)
					return;
				m_Enabled = value;
				if (go != null)
					Player.Refresh(this);
			}
		}
		public bool isActiveAndEnabled { get { return m_Enabled && go.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			// A null routine is not rejected here. It is pushed, its first MoveNext in Player.Step
			// throws, and Step logs the NullReferenceException and ends the coroutine. Unity's
			// StartCoroutine throws a NullReferenceException at once.
			return Player.StartCoroutine(this, routine);
		}
	}
}
