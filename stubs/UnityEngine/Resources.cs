// Part of the engine stand-in (replaces UnityEngine's Resources, PlayerPrefs and SceneManager).
// Prefabs are C# builders registered with Resources.Register; art of any path is a blank placeholder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Func<GameObject>> builders = new Dictionary<string, Func<GameObject>>();
		static readonly Dictionary<string, GameObject> built = new Dictionary<string, GameObject>();
		static readonly Dictionary<string, Object> art = new Dictionary<string, Object>();

		// Host/builder API: the prefab at path is made by build on its first Load, as an asset outside the scene.
		public static void Register(string path, Func<GameObject> build)
		{
			builders[path] = build;
			built.Remove(path);
		}

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		public static Object Load(string path, Type systemTypeInstance)
		{
			Type type = systemTypeInstance == typeof(Texture) ? typeof(Texture2D) : systemTypeInstance;
			if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				GameObject prefab = Prefab(path);
				return prefab == null || type == typeof(Object) || type == typeof(GameObject) ? prefab : prefab.GetComponent(type);
			}
			string key = type.Name + ":" + path;
			if (!art.TryGetValue(key, out Object asset))
			{
				asset = type == typeof(Texture2D) ? new Texture2D(64, 64)
					: type == typeof(Material) ? new Material(Shader.Find("Standard"))
					: (Object)Activator.CreateInstance(type, true);
				asset.name = path.Substring(path.LastIndexOf('/') + 1);
				art[key] = asset;
			}
			return asset;
		}

		static GameObject Prefab(string path)
		{
			if (built.TryGetValue(path, out GameObject go) && go)
				return go;
			if (!builders.TryGetValue(path, out Func<GameObject> build))
				return null;
			Player.building++;
			try
			{
				go = build();
			}
			finally
			{
				Player.building--;
			}
			built[path] = go;
			return go;
		}

		/// <summary>
		/// Finishes at once and frees nothing, whereas Unity unloads assets that are no longer
		/// referenced before the operation completes.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { done = true }; }

		internal static void Forget()
		{
			built.Clear();
			art.Clear();
		}
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, object> values;

		/// <summary>
		/// Values are read from and written to this tab-separated text file by Save, whereas Unity
		/// keeps them in a platform store such as the registry on Windows.
		/// </summary>
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

		static Dictionary<string, object> Values
		{
			get
			{
				if (values == null)
				{
					values = new Dictionary<string, object>();
					if (File.Exists(FilePath))
					{
						foreach (string[] p in File.ReadAllLines(FilePath).Select(l => l.Split('\t')).Where(p => p.Length == 3))
						{
							string v = Uri.UnescapeDataString(p[2]);
							values[Uri.UnescapeDataString(p[1])] = p[0] == "i" ? int.Parse(v, CultureInfo.InvariantCulture)
								: p[0] == "f" ? float.Parse(v, CultureInfo.InvariantCulture) : (object)v;
						}
					}
				}
				return values;
			}
		}

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { return Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
		public static void SetInt(string key, int value) { Values[key] = value; }
		public static void SetFloat(string key, float value) { Values[key] = value; }
		public static void SetString(string key, string value) { Values[key] = value; }
		public static void DeleteKey(string key) { Values.Remove(key); }
		public static void DeleteAll() { Values.Clear(); }

		public static void Save()
		{
			File.WriteAllLines(FilePath, Values.Select(p => (p.Value is int ? "i" : p.Value is float ? "f" : "s") + "\t" + Uri.EscapeDataString(p.Key) + "\t"
				+ Uri.EscapeDataString(p.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(p.Value, CultureInfo.InvariantCulture))));
		}

		internal static void Forget() { values = null; }
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single = 0, Additive = 1 }

	public static class SceneManager
	{
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		internal static readonly List<(Action build, LoadSceneMode mode, AsyncOperation op)> pending = new List<(Action, LoadSceneMode, AsyncOperation)>();

		// Host API: build makes the scene's objects when the scene is loaded.
		public static void RegisterScene(string name, Action build) { scenes[name] = build; }

		public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) { LoadSceneAsync(sceneName, mode); }

		// The load happens at the start of the next frame.
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
		{
			if (!scenes.TryGetValue(sceneName, out Action build))
			{
				Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
				return null;
			}
			var op = new AsyncOperation();
			pending.Add((build, mode, op));
			return op;
		}

		internal static void LoadPending()
		{
			var list = pending.ToArray();
			pending.Clear();
			foreach (var load in list)
			{
				if (load.mode == LoadSceneMode.Single)
				{
					foreach (GameObject g in Player.objects.ToArray())
					{
						if (g && g.transform.parent == null && !g.keepOnLoad)
							Player.DestroyNow(g);
					}
				}
				load.build();
				load.op.done = true;
			}
		}
	}
}
