// Part of the engine stand-in (replaces UnityEngine's Application, Debug, Screen, Display, SystemInfo, LayerMask and
// the Android bridge, which only logs what it is asked).
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
	public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }
	public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }
	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }
	public enum SystemLanguage { English = 10, French = 14, German = 15, Italian = 21, Japanese = 22, Korean = 23, Portuguese = 28, Russian = 30, Spanish = 34, ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42 }
	public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		public static event LogCallback logMessageReceived;
		internal static void RaiseLog(string condition, string stackTrace, LogType type) { logMessageReceived?.Invoke(condition, stackTrace, type); }

		internal static string persistentPath;
		static string Made(string path)
		{
			Directory.CreateDirectory(path);
			return path;
		}

		public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }
		public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }
		public static string persistentDataPath { get { return Made(persistentPath ?? Path.Combine(AppContext.BaseDirectory, "persistent")); } }
		public static string temporaryCachePath { get { return Made(Path.Combine(persistentDataPath, "cache")); } }
		/// <summary>
		/// Fixed value: this stub always reports LinuxPlayer, where Unity reports the platform the
		/// player actually runs on.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static bool isEditor { get { return false; } }
		public static string productName { get { return "Orrery"; } }
		public static string identifier { get { return "com.example.orrery"; } }
		public static string version { get { return "1.0"; } }
		/// <summary>
		/// Settable here with a fixed default, whereas Unity's systemLanguage is read-only and
		/// comes from the device.
		/// </summary>
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
		public static int targetFrameRate { get; set; } = -1;
		public static bool runInBackground { get; set; }
		public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.BelowNormal;
		/// <summary>
		/// Settable here, whereas Unity's is read-only and reflects the device's actual connection.
		/// </summary>
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

		/// <summary>
		/// Unity closes the player here; this stub only logs and sets Player.QuitRequested.
		/// </summary>
		public static void Quit()
		{
			Debug.Log("Application.Quit");
			Player.QuitRequested = true;
		}

		/// <summary>
		/// Only logs the address, whereas Unity opens it with the system's browser or handler.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }
	}

	public class Logger
	{
		public bool logEnabled { get; set; } = true;
	}

	public static class Debug
	{
		public static Logger unityLogger { get; } = new Logger();
		/// <summary>
		/// Always false here; in Unity it is true in the editor and in development builds.
		/// </summary>
		public static bool isDebugBuild { get { return false; } }

		public static void Log(object message) { Write(LogType.Log, "Log", message, ""); }
		public static void LogWarning(object message) { Write(LogType.Warning, "Warning", message, ""); }
		public static void LogError(object message) { Write(LogType.Error, "Error", message, ""); }
		public static void LogException(Exception exception) { Write(LogType.Exception, "Exception", exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? ""); }

		static void Write(LogType type, string label, object message, string stackTrace)
		{
			string text = message == null ? "Null" : message.ToString();
			if (unityLogger.logEnabled)
				Console.Out.WriteLine("[" + label + "] " + text + (type == LogType.Exception ? "\n" + stackTrace : ""));
			Application.RaiseLog(text, stackTrace, type);
		}
	}

	public struct Resolution
	{
		public int width, height, refreshRate;
	}

	public static class Screen
	{
		static int w = 1280, h = 720;
		static ScreenOrientation chosen = ScreenOrientation.AutoRotation;

		public static int width { get { return w; } }
		public static int height { get { return h; } }
		/// <summary>
		/// Fixed at 160, whereas Unity reports the device's screen density.
		/// </summary>
		public static float dpi { get { return 160f; } }
		public static Rect safeArea { get { return new Rect(0f, 0f, w, h); } }
		public static Resolution currentResolution { get { return new Resolution { width = w, height = h, refreshRate = 60 }; } }
		public static bool autorotateToPortrait { get; set; } = true;
		public static bool autorotateToPortraitUpsideDown { get; set; } = true;
		public static bool autorotateToLandscapeLeft { get; set; } = true;
		public static bool autorotateToLandscapeRight { get; set; } = true;

		// Under auto-rotation the orientation follows the screen's shape.
		public static ScreenOrientation orientation
		{
			get { return chosen != ScreenOrientation.AutoRotation ? chosen : w >= h ? ScreenOrientation.LandscapeLeft : ScreenOrientation.Portrait; }
			set { chosen = value; }
		}

		/// <summary>
		/// Only stores the size and ignores fullscreen, whereas Unity changes the real window or
		/// display mode.
		/// </summary>
		public static void SetResolution(int width, int height, bool fullscreen)
		{
			w = width;
			h = height;
		}

		internal static void Reset()
		{
			w = 1280;
			h = 720;
			chosen = ScreenOrientation.AutoRotation;
		}
	}

	public class Display
	{
		readonly int width, height;
		readonly bool isMain;

		Display(int width, int height, bool isMain)
		{
			this.width = width;
			this.height = height;
			this.isMain = isMain;
			active = isMain;
		}

		public static readonly Display main = new Display(0, 0, true);
		public static Display[] displays = { main };
		public static event Action onDisplaysUpdated;

		public bool active { get; private set; }
		public int renderingWidth { get { return isMain ? Screen.width : width; } }
		public int renderingHeight { get { return isMain ? Screen.height : height; } }
		public RenderBuffer colorBuffer { get { return new RenderBuffer(); } }
		public RenderBuffer depthBuffer { get { return new RenderBuffer(); } }

		public void Activate()
		{
			active = true;
			Debug.Log("Display.Activate " + renderingWidth + "x" + renderingHeight);
		}

		// Host API: plugs in or removes a second display.
		public static void Connect(int width, int height)
		{
			displays = displays.Append(new Display(width, height, false)).ToArray();
			onDisplaysUpdated?.Invoke();
		}

		public static void Disconnect()
		{
			displays = new[] { main };
			onDisplaysUpdated?.Invoke();
		}

		internal static void Reset() { displays = new[] { main }; }
	}

	public static class SystemInfo
	{
		public static bool supportsVertexPrograms { get { return true; } }
		public static string deviceModel { get { return "Stand-in device"; } }
		public static string operatingSystem { get { return "Android OS"; } }
		public static int systemMemorySize { get { return 2048; } }
		/// <summary>
		/// Answers true for any format, whereas Unity asks the graphics device.
		/// </summary>
		public static bool SupportsRenderTextureFormat(RenderTextureFormat format) { return true; }
	}

	public struct LayerMask
	{
		static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, "Interface", "Hud", "HudL", "HudR" };
		int mask;

		public int value { get { return mask; } set { mask = value; } }
		public static implicit operator int(LayerMask m) { return m.mask; }
		public static implicit operator LayerMask(int i) { return new LayerMask { mask = i }; }
		public static int NameToLayer(string layerName) { return layerName == null ? -1 : Array.IndexOf(names, layerName); }
	}

	public class AndroidJavaObject : IDisposable
	{
		readonly string className;

		public AndroidJavaObject(string className, params object[] args)
		{
			this.className = className;
			Debug.Log("AndroidJavaObject new " + className + "(" + string.Join(", ", args) + ")");
		}

		/// <summary>
		/// No Java code is reached: the calls only log, and the generic forms return default(T),
		/// whereas Unity invokes the Java method through JNI.
		/// </summary>
		public void Call(string methodName, params object[] args) { Log(methodName, args); }
		public T Call<T>(string methodName, params object[] args) { Log(methodName, args); return default(T); }
		public void CallStatic(string methodName, params object[] args) { Log(methodName, args); }
		public T CallStatic<T>(string methodName, params object[] args) { Log(methodName, args); return default(T); }
		public void Dispose() { }

		void Log(string methodName, object[] args) { Debug.Log("AndroidJavaObject " + className + "." + methodName + "(" + string.Join(", ", args) + ")"); }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
