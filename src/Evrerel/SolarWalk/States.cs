using System;
using UnityEngine;
using System.IO;

using Evrerel.Network;

namespace Evrerel.SolarWalk
{
	/// <summary>
	/// Holds the user settings in static fields. The static constructor loads them from PlayerPrefs
	/// on first use.
	/// </summary>
	public class States
	{
		#region fields
		static string serverURLFileURL = "http://appserver.example/static.txt";
		static Uri serverURL;

		private static bool _isNow = true;
		private static DisplayMode _displayMode;
		static ScreenStatus _screenStatus;
		private static bool _isOrreryMode = true;

		private static bool _isSounds = true;
		
		private static bool _isMusic = true;

		private static bool _isMirroring = true;

		/// <summary>
		/// Delegate on change display mode
		/// </summary>
		public delegate void OnChangedDelegate();
		
		/// <summary>
		/// Event on change display mode
		/// </summary>
		public static event OnChangedDelegate OnDisplayModeChanged;

		/// <summary>
		/// Event on change orrery mode
		/// </summary>
		public static event OnChangedDelegate OnOrreryChanged;

		/// <summary>
		/// Event on change sounds
		/// </summary>
		public static event OnChangedDelegate OnSoundChanged;

		/// <summary>
		/// Event on change music
		/// </summary>
		public static event OnChangedDelegate OnMusicChanged;
		
		/// <summary>
		/// Event on change screen status
		/// </summary>
		public static event OnChangedDelegate OnScreenStatusChanged;

		/// <summary>
		/// Event on change mirroring
		/// </summary>
		public static event OnChangedDelegate OnMirroringChanged;
		#endregion

		static States()
		{
			// Load goes through the property setters. Styles.Instance is therefore touched here
			// only when the loaded display mode differs from the default Plain.
			Load();
		}

		#region properties
		/// <summary>
		/// Gets the planet fixed name.
		/// </summary>
		/// <value>The name of the planet fixed.</value>
		public static string PlanetFixedName
		{
			get
			{
				return "none";
			}
		}

		/// <summary>
		/// Gets the get version type.
		/// </summary>
		/// <value>The get version type.</value>
		public static int GetVersionType
		{
			get
			{
				return 0;
			}
		}

		/// <summary>
		/// Gets the get version planet.
		/// </summary>
		/// <value>The get version planet.</value>
		public static string GetVersionPlanet
		{
			get
			{
				return "saturn";
			}
		}
		
		/// <summary>
		/// Gets a value indicating whether this <see cref="Evrerel.SolarWalk.States"/> show stereo info.
		/// </summary>
		/// <value><c>true</c> if show stereo info; otherwise, <c>false</c>.</value>
		public static bool ShowStereoInfo
		{
			get
			{
				// One-shot flag. The first read returns true and clears the stored value, so every
				// later read returns false.
				bool result = PlayerPrefs.GetInt("NeedShowStereoInfo", 1) != 0;
				PlayerPrefs.SetInt("NeedShowStereoInfo", 0);
				PlayerPrefs.Save();
				return result;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="Evrerel.SolarWalk.States"/> is now.
		/// </summary>
		/// <value><c>true</c> if is now; otherwise, <c>false</c>.</value>
		public static bool isNow
		{
			get
			{
				return _isNow;
			}
			set
			{
				_isNow = value;
			}
		}

		/// <summary>
		/// Gets or sets the display mode.
		/// </summary>
		/// <value>The display mode.</value>
		public static DisplayMode displayMode
		{
			get
			{
				return _displayMode;
			}
			set
			{
				// Equal values return early, so subscribers hear only real changes. isOrreryMode,
				// isSounds and isMusic raise their events on every set instead.
				if (_displayMode == value) return;
				
				_displayMode = value;

				Styles.Instance.CurrentModeTag = (_displayMode == DisplayMode.Anaglyph) ? "anaglyph" : "normal";
				
				if (OnDisplayModeChanged != null) OnDisplayModeChanged();
			}
		}

		/// <summary>
		/// Gets or sets the screen status.
		/// </summary>
		/// <value>The screen status.</value>
		public static ScreenStatus screenStatus
		{
			get
			{
				return _screenStatus;
			}
			set
			{
				if (_screenStatus == value) return;
				
				_screenStatus = value;
				
				if (OnScreenStatusChanged != null) OnScreenStatusChanged();
			}
		}

		/// <summary>
		/// Gets a value indicating whether this <see cref="Evrerel.SolarWalk.States"/> is anaglyph display mode.
		/// </summary>
		/// <value><c>true</c> if is anaglyph display mode; otherwise, <c>false</c>.</value>
		public static bool IsAnaglyphDisplayMode
		{
			get
			{
				return displayMode == DisplayMode.Anaglyph;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="Evrerel.SolarWalk.States"/> is orrery mode.
		/// </summary>
		/// <value><c>true</c> if is orrery mode; otherwise, <c>false</c>.</value>
		public static bool isOrreryMode
		{
			get
			{
				return _isOrreryMode;
			}
			set
			{
				_isOrreryMode = value;

				if (OnOrreryChanged != null) OnOrreryChanged();
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="Evrerel.SolarWalk.States"/> is sounds.
		/// </summary>
		/// <value><c>true</c> if is sounds; otherwise, <c>false</c>.</value>
		public static bool isSounds
		{
			get
			{
				return _isSounds;
			}
			set
			{
				_isSounds = value;
				if (OnSoundChanged != null) OnSoundChanged();
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="Evrerel.SolarWalk.States"/> is music.
		/// </summary>
		/// <value><c>true</c> if is music; otherwise, <c>false</c>.</value>
		public static bool isMusic
		{
			get
			{
				return _isMusic;
			}
			set
			{
				_isMusic = value;

				if (OnMusicChanged != null) OnMusicChanged();
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="Evrerel.SolarWalk.States"/> is mirroring.
		/// </summary>
		/// <value><c>true</c> if is mirroring; otherwise, <c>false</c>.</value>
		public static bool isMirroring
		{
			get
			{
				return _isMirroring;
			}
			set
			{
				if (_isMirroring != value)
				{
					_isMirroring = value;
					if (OnMirroringChanged != null) OnMirroringChanged();
				}
			}
		}


		/// <summary>
		/// Gets or sets a value indicating whether this instance is stereo tv.
		/// </summary>
		/// <value><c>true</c> if this instance is stereo tv; otherwise, <c>false</c>.</value>
		public static bool IsStereoTv
		{
			get; set;
		}
		
		#endregion
		
		#region properties
		
		/// <summary>
		/// Gets the server URL.
		/// </summary>
		/// <value>The server URL.</value>
		public static Uri ServerURL
		{
			get
			{
				// Built lazily from the cached PlayerPrefs value, with a default host as fallback.
				// new Uri throws if the stored string is not a valid URI.
				if (null == serverURL)
					serverURL = new Uri(PlayerPrefs.GetString(serverURLKey, "http://static.appserver.example"));
				
				return serverURL;
			}
		}
		#endregion

		static void UpdateServerURL()
		{
			string filename = Path.Combine(Application.temporaryCachePath, Path.GetFileName(serverURLFileURL));
			
			// When the download returns data, the file content becomes the server URL and is
			// cached for the next launch. A read or parse failure keeps the previous value.
			DownloadFile.LoadWithDate(new Uri(serverURLFileURL), filename, (DownloadFile.DownloadStatus status) =>
			                          {
				
				if (status == DownloadFile.DownloadStatus.data)
				{
					try
					{
						serverURL = new Uri(File.ReadAllText(filename));
						Debug.Log("serverURL updated: " + serverURL);
						PlayerPrefs.SetString(serverURLKey, serverURL.ToString());
					}
					catch
					{
						Debug.Log("can't update serverURL");
					}
				}
			}, false);
		}

		#region static vars
		static string JDKey = "JD";
		static string JD2Key = "JD2";

		static string serverURLKey = "ServerUrl";
		static string isNowKey = "Now";
		static string isOrreryModeKey = "OrreryMode";
		static string isSoundsKey = "Sound";
		static string isMusicKey = "Music";
		static string isMirroringKey = "Mirroring";
		#endregion

		#region save & load methods
		static bool LoadBool(string key, bool defaultValue)
		{
			// Only a stored 1 reads as true. Any other integer reads as false.
			return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) == 1;
		}
		
		static void SaveBool(string key, bool value)
		{
			PlayerPrefs.SetInt(key, value ? 1 : 0);
		}
		
		public static void Load()
		{
			isMirroring = LoadBool(isMirroringKey, false);
			
			// A missing key reads as 0. Any status other than Device needs a second display, so
			// without one it falls back to Device.
			ScreenStatus SS = (ScreenStatus)PlayerPrefs.GetInt("ScreenStatus");
			if (ScreenStatus.Device != SS && !ExternalScreenManager.HasMultipleDisplays)
			{
				screenStatus = ScreenStatus.Device;
			}
			else
			{
				screenStatus = SS;
			}
			
			// A missing key reads as 0, which is Plain. StereoTV needs a second display, so
			// without one it falls back to Plain.
			DisplayMode dm = (DisplayMode)PlayerPrefs.GetInt("DisplayMode");
			
			if (DisplayMode.StereoTV == dm && !ExternalScreenManager.HasMultipleDisplays)
			{
				displayMode = DisplayMode.Plain;
			}
			else
			{
				displayMode = dm;
			}
			
			isNow = LoadBool(isNowKey, true);
			
			isOrreryMode = LoadBool(isOrreryModeKey, true);
			
			isSounds = LoadBool(isSoundsKey, true);
			
			isMusic = LoadBool(isMusicKey, true);
		}
		
		public static void Save()
		{
			PlayerPrefs.SetInt("ScreenStatus", (int)screenStatus);
			PlayerPrefs.SetInt("DisplayMode", (int)displayMode);
			
			SaveBool(isNowKey, isNow);
			SaveBool(isOrreryModeKey, isOrreryMode);
			SaveBool(isSoundsKey, isSounds);
			SaveBool(isMusicKey, isMusic);
			SaveBool(isMirroringKey, isMirroring);
			
			// The date is saved only once the UI exists. Otherwise the stored date stays as it
			// was.
			if (null != SolarWalkUI.Instance)
			{
				SaveJD(SolarWalkUI.Instance.timeManager.JD);
			}
		}
		
		public static double LoadJD()
		{
			// With nothing stored, the date defaults to 2456401 + 0.5.
			double result = PlayerPrefs.GetFloat(JDKey, 2456401f);
			result += PlayerPrefs.GetFloat(JD2Key, 0.5f);
			
			return result;
		}

		public static void SaveJD(double JD)
		{
			// A float keeps only about 7 significant digits, so the whole days and the fraction
			// are stored apart. For example, 2456401.75 is saved as 2456401 and 0.75.
			PlayerPrefs.SetFloat(JDKey, (float)Math.Floor(JD));
			PlayerPrefs.SetFloat(JD2Key,(float)(JD - Math.Floor(JD)));
		}
		#endregion
		
		/// <summary>
		/// Display mode of main application screen
		/// </summary>
		public enum DisplayMode
		{
			/// <summary>
			/// Saved to PlayerPrefs as an int, so reordering these values changes the meaning of
			/// stored settings.
			/// </summary>
			Plain,
			Anaglyph,
			StereoTV,
		}
	}
}
