using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Texts by key, from the tables StreamingAssets/Localization/&lt;language&gt;/&lt;table&gt;.txt: one
/// "key=value" a line, "\n" in a value for a line break, lines starting with "#" left out. A key
/// missing in the active language is taken from English, else the key itself is returned.
/// </summary>
public static class Localization
{
	private const string LanguageKey = "Language";
	private const string DefaultTable = "main";
	private const string Fallback = "en";

	private static string active;
	private static readonly Dictionary<string, Dictionary<string, string>> tables = new Dictionary<string, Dictionary<string, string>>();

	/// <summary>The device's language as a language code.</summary>
	public static string systemLanguage
	{
		get
		{
			switch (Application.systemLanguage)
			{
				case SystemLanguage.Russian: return "ru";
				case SystemLanguage.German: return "de";
				case SystemLanguage.Spanish: return "es";
				case SystemLanguage.French: return "fr";
				case SystemLanguage.Italian: return "it";
				case SystemLanguage.Japanese: return "ja";
				case SystemLanguage.Korean: return "ko";
				case SystemLanguage.ChineseSimplified: return "zh_CN";
				case SystemLanguage.ChineseTraditional: return "zh";
				case SystemLanguage.Portuguese: return "pt";
				default: return "en";
			}
		}
	}

	/// <summary>The language chosen by the user, kept between runs; the device's until one is chosen.</summary>
	public static string activeLanguage
	{
		get
		{
			if (active == null)
			{
				active = PlayerPrefs.GetString(LanguageKey, systemLanguage);
			}
			return active;
		}
		set
		{
			active = value;
			PlayerPrefs.SetString(LanguageKey, value);
			PlayerPrefs.Save();
			Debug.Log("Localization: language " + value);
		}
	}

	/// <summary>Forgets the user's choice, so the device's language is used.</summary>
	public static void SetDefaultLanguage()
	{
		PlayerPrefs.DeleteKey(LanguageKey);
		PlayerPrefs.Save();
		active = systemLanguage;
		Debug.Log("Localization: language of the device, " + active);
	}

	public static string Localize(string key, string table = DefaultTable)
	{
		string value;
		if (Table(activeLanguage, table).TryGetValue(key, out value) || Table(Fallback, table).TryGetValue(key, out value))
		{
			return value;
		}
		return key;
	}

	private static Dictionary<string, string> Table(string language, string table)
	{
		string key = language + "/" + table;
		Dictionary<string, string> entries;
		if (tables.TryGetValue(key, out entries))
		{
			return entries;
		}
		entries = new Dictionary<string, string>();
		string text = Utils.LoadTextFromStreamingAssets(Path.Combine(Application.streamingAssetsPath, "Localization", language, table + ".txt"));
		if (text != null)
		{
			foreach (string line in text.Split('\n'))
			{
				int at = line.IndexOf('=');
				if (at > 0 && !line.StartsWith("#"))
				{
					entries[line.Substring(0, at)] = line.Substring(at + 1).TrimEnd('\r').Replace("\\n", "\n");
				}
			}
		}
		tables[key] = entries;
		return entries;
	}
}
