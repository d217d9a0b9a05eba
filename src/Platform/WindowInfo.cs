/*
 * Reports and controls the main window through a static facade that picks an implementation once:
 * on the macOS player or editor it calls the native window extension, and elsewhere it answers
 * with fixed values. The native side reports fullscreen changes to OnFullscreenPrivate, which
 * resizes Unity's screen to match the window when the heights differ and stores the state in
 * PlayerPrefs. Entering fullscreen also arms a countdown that UpdateMainWindow works off, toggling
 * fullscreen once it runs out.
 */
using UnityEngine;
using SystemStringBuilder = System.Text.StringBuilder;
using System.Runtime.InteropServices;

namespace Platform
	{
	public static class WindowInfo
	{
		/// <summary>
		/// Private to WindowInfo, so only the static methods below are visible outside it.
		/// </summary>
		interface IWindowInfoImpl
		{
		bool InputTrackingByOtherWindow();
		bool IsFullscreen();
		void ToggleFullscreen();
		void UpdateMainWindow();
		float YDisplacement();
		void ExitApplication();
		Vector2 GetWindowResolution();
		bool MouseOnWindowHeader();
		bool Miniaturizing();
		void LogMessage(string str);
		}
		
		/// <summary>
		/// The constructor registers the fullscreen callback and tells the extension whether it
		/// runs in the editor, so both happen as soon as WindowInfo is first used on macOS.
		/// </summary>
		private class DesktopWindowInfo : IWindowInfoImpl
		{
		
		private const string ExtLib = "UnityGLExtension";
		
		[DllImport(ExtLib)] private static extern bool __searchWindowsHitTest();
		[DllImport(ExtLib)] private static extern bool __moviesWindowsHitTest();
		[DllImport(ExtLib)] private static extern bool __bookmarksWindowsHitTest();
		[DllImport(ExtLib)] private static extern bool __optionsWindowsHitTest();
		[DllImport(ExtLib)] private static extern bool __sharingWindowsHitTest();
		[DllImport(ExtLib)] private static extern void __toggleFullscreen();
		[DllImport(ExtLib)] private static extern void __updateMainWindow();
		[DllImport(ExtLib)] private static extern bool __isFullscreen();
		[DllImport(ExtLib)] private static extern void __registerOnFullscreenCallback(OnFullscreenDelegate del);
		[DllImport(ExtLib)] private static extern float __getYDisplacement();
		[DllImport(ExtLib)] private static extern void __exitApplication();
		[DllImport(ExtLib)] private static extern void __registerOnResizeCallback(OnResizeDelegate del);
		[DllImport(ExtLib)] private static extern NSRect __getMainWindowContentFrame();
		[DllImport(ExtLib)] private static extern bool __mouseOnWindowHeader();
		[DllImport(ExtLib)] private static extern bool __isMiniaturazing();
		[DllImport(ExtLib)] private static extern void __SetIsEditor (bool isEditor);
		
		private delegate void OnFullscreenDelegate(bool fullscreen);
		/// <summary>
		/// Held here, so the native side never calls a collected delegate.
		/// </summary>
		private static readonly OnFullscreenDelegate onFullscreen = OnFullscreenPrivate;
		private delegate void OnResizeDelegate(float width, float height);
		[DllImport (ExtLib)] private static extern bool __logMessage(string str);
		
		/// <summary>
		/// Returned by value from native code, so its field order, origin then size, must match the
		/// native layout.
		/// </summary>
		struct NSRect {
				public Vector2 origin;
				public Vector2 size;
		}
		
		public DesktopWindowInfo()
		{
			__registerOnFullscreenCallback(onFullscreen);
			__SetIsEditor(Application.platform == RuntimePlatform.OSXEditor);
		}
		
		/// <summary>
		/// Only the frame's size is used; its origin is ignored.
		/// </summary>
		private static Vector2 GetWindowResolutionPrivate()
		{
			NSRect frame = __getMainWindowContentFrame();
			return new Vector2(frame.size.x, frame.size.y);
		}
		
		public virtual bool Miniaturizing()
		{
			return __isMiniaturazing();
		}
		
		public virtual Vector2 GetWindowResolution()
		{
			return GetWindowResolutionPrivate();
		}

		/// <summary>
		/// Countdown set to 3 on entering fullscreen, where 0 means nothing is pending. Each
		/// UpdateMainWindow lowers it by one, and the call that reaches 0 toggles fullscreen: 3
		/// becomes 2, then 1, then 0 on the third call.
		/// </summary>
		static private int shouldToggleFullscreen = 0;
		
		public static void OnFullscreenPrivate(bool fullscreen)
		{
			WindowInfo.LogMessage("OnFullscreenPrivate " + fullscreen);
			if (fullscreen)
				{
					Resolution res = Screen.currentResolution;
					// Only the heights are compared, and when they already match, no resize or
					// window update happens.
					if (Screen.height != res.height)
					{
						WindowInfo.LogMessage("Screen.SetResolution " + res.width + " " + res.height);
						// The false argument asks Unity for windowed mode at the display's
						// resolution.
						Screen.SetResolution(res.width, res.height, false);
						__updateMainWindow();
					}
					shouldToggleFullscreen = 3;
					// The state is stored under IsLionFullscreen as 1 or 0 and written to disk
					// immediately by Save.
					PlayerPrefs.SetInt("IsLionFullscreen", 1);
					PlayerPrefs.Save();
				}
			else
				{
					Vector2 size = GetWindowResolutionPrivate();
					// Casting truncates, so a frame 1279.6 wide gives 1279.
					int width = (int)size.x;
					int height = (int)size.y;
					if (Screen.height != height)
					{
						WindowInfo.LogMessage("Screen.SetResolution " + width + " " + height);
						Screen.SetResolution(width, height, false);
						__updateMainWindow();
					}
					PlayerPrefs.SetInt("IsLionFullscreen", 0);
					PlayerPrefs.Save();
				}
		}
		
		public virtual bool MouseOnWindowHeader()
		{
			return __mouseOnWindowHeader();
		}

		public virtual bool InputTrackingByOtherWindow()
		{
			// Short-circuits at the first hit test that returns true.
			return
			__searchWindowsHitTest() ||
			__moviesWindowsHitTest() ||
			__bookmarksWindowsHitTest() ||
			__optionsWindowsHitTest() ||
			__sharingWindowsHitTest();
		}
		
		public virtual bool IsFullscreen()
		{
			return __isFullscreen();
		}
		
		public virtual float YDisplacement()
		{
			return __getYDisplacement();
		}
		
		public virtual void UpdateMainWindow()
		{
			__updateMainWindow();
			
			if (shouldToggleFullscreen > 0)
				{
					--shouldToggleFullscreen;
					if (shouldToggleFullscreen == 0)
					{
						__toggleFullscreen();
					}
				}
		}
		
		public virtual void ToggleFullscreen()
		{
			__toggleFullscreen();
		}

		public virtual void ExitApplication()
		{
			__exitApplication();
		}

		public virtual void LogMessage(string str)
		{
			__logMessage(str);
		}
		}
		
		/// <summary>
		/// Used on every platform other than the macOS player or editor, with fixed answers: always
		/// fullscreen, no overlapping windows or header, zero displacement, and actions that do
		/// nothing.
		/// </summary>
		class IOSWindowInfo : IWindowInfoImpl
		{
		public IOSWindowInfo()
		{
		}

		public virtual bool InputTrackingByOtherWindow()
		{
			return false;
		}

		public virtual bool IsFullscreen()
		{
			return true;
		}

		public virtual void ToggleFullscreen()
		{
		}

		public virtual void UpdateMainWindow()
		{
		}

		public virtual float YDisplacement()
		{
			return 0.0f;
		}

		public virtual void ExitApplication()
		{
		}

		public virtual Vector2 GetWindowResolution()
		{
			// Reports Unity's current screen size.
			return new Vector2(Screen.width, Screen.height);
		}

		public virtual bool MouseOnWindowHeader()
		{
			return false;
		}

		public virtual bool Miniaturizing()
		{
			return false;
		}

		public virtual void LogMessage(string str)
		{
		}
		}

		private static IWindowInfoImpl _impl;

		static WindowInfo()
		{
			if (Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXEditor)
				{
					_impl = new DesktopWindowInfo();
				}
			else
				{
					_impl = new IOSWindowInfo();
				}
		}

		public static bool InputTrackingByOtherWindow()
		{
			return _impl.InputTrackingByOtherWindow();
		}

		public static bool IsFullscreen()
		{
			return _impl.IsFullscreen();
		}

		public static void UpdateMainWindow()
		{
			_impl.UpdateMainWindow();
		}

		public static float YDisplacement()
		{
			return _impl.YDisplacement();
		}
		
		public static void ExitApplication()
		{
			_impl.ExitApplication();
		}
		
		public static Vector2 GetWindowResolution()
		{
			return _impl.GetWindowResolution();
		}
		
		public static bool MouseOnWindowHeader()
		{
			return _impl.MouseOnWindowHeader();
		}
		
		public static bool Miniaturizing()
		{
			return _impl.Miniaturizing();
		}

		public static void LogMessage(string str)
		{
			_impl.LogMessage(str);
		}
		
		public static void OnFullscreenPrivate(bool fullscreen)
		{
			// Goes straight to the desktop handler, whichever implementation _impl holds.
			DesktopWindowInfo.OnFullscreenPrivate(fullscreen);
		}
	}
	}
