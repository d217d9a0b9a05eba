using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Evrerel
{
	public static class Device
	{
		/// <summary>1 low, 2 medium, 3 high, by the memory the device has.</summary>
		public static int Quality
		{
			get
			{
				int megabytes = SystemInfo.systemMemorySize;
				return megabytes >= 3000 ? 3 : megabytes >= 1500 ? 2 : 1;
			}
		}

		public static bool IsPortrait
		{
			get { return Screen.height > Screen.width; }
		}

		/// <summary>A screen of 7 inches or more across; false when the density is unknown.</summary>
		public static bool IsTablet
		{
			get
			{
				if (Screen.dpi <= 0)
				{
					return false;
				}
				float inches = Mathf.Sqrt(Screen.width * Screen.width + Screen.height * Screen.height) / Screen.dpi;
				return inches >= 7f;
			}
		}

		public static bool Is12HourFormat
		{
			get { return CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern.Contains("h"); }
		}

		/// <summary>The Android API level, or null on other platforms.</summary>
		public static int? GetAndroidSDKInt()
		{
			if (Application.platform != RuntimePlatform.Android)
			{
				return null;
			}
			Match level = Regex.Match(SystemInfo.operatingSystem, @"API-(\d+)");
			return level.Success ? int.Parse(level.Groups[1].Value) : (int?)null;
		}

		/// <summary>The device lines a support e-mail starts with.</summary>
		public static string GetDeviceDescription()
		{
			return "\n\n\n" +
				"App: " + Application.productName + " " + Application.version + "\n" +
				"Device: " + SystemInfo.deviceModel + "\n" +
				"OS: " + SystemInfo.operatingSystem + "\n" +
				"Screen: " + Screen.width + "x" + Screen.height + ", " + Screen.dpi + " dpi\n" +
				"Language: " + Localization.activeLanguage;
		}
	}
}
