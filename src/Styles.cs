using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// The interface's named colours and font sizes, read from StreamingAssets/styles.txt. Each line
/// is "mode key value": a colour as RRGGBB or RRGGBBAA, or a font size in points. Keys missing in
/// the current mode are taken from mode "normal".
/// </summary>
public class Styles
{
	const string DefaultMode = "normal";

	static Styles _instance;

	public static Styles Instance
	{
		get
		{
			if (_instance == null)
				_instance = new Styles();
			return _instance;
		}
	}

	readonly Dictionary<string, string> values = new Dictionary<string, string>();
	string currentModeTag = DefaultMode;

	public event Action OnModeChanged;

	Styles()
	{
		string path = Path.Combine(Application.streamingAssetsPath, "styles.txt");
		if (!File.Exists(path))
		{
			Debug.Log("Styles: no " + path);
			return;
		}
		foreach (string line in File.ReadAllLines(path))
		{
			string[] parts = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length == 3 && !parts[0].StartsWith("#"))
				values[parts[0] + "/" + parts[1]] = parts[2];
		}
	}

	public string CurrentModeTag
	{
		get { return currentModeTag; }
		set
		{
			if (currentModeTag == value)
				return;
			currentModeTag = value;
			if (OnModeChanged != null)
				OnModeChanged();
		}
	}

	string Value(string key)
	{
		string v;
		if (values.TryGetValue(currentModeTag + "/" + key, out v) || values.TryGetValue(DefaultMode + "/" + key, out v))
			return v;
		Debug.Log("Styles: no value for " + key);
		return null;
	}

	public Color ColorByKey(string key)
	{
		string v = Value(key);
		uint rgba;
		if (v == null || (v.Length != 6 && v.Length != 8) || !uint.TryParse(v, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out rgba))
			return Color.white;
		if (v.Length == 6)
			rgba = (rgba << 8) | 0xFF;
		return new Color((rgba >> 24) / 255f, ((rgba >> 16) & 0xFF) / 255f, ((rgba >> 8) & 0xFF) / 255f, (rgba & 0xFF) / 255f);
	}

	public float FontSizeByKey(string key)
	{
		string v = Value(key);
		float size;
		if (v == null || !float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out size))
			return 16;
		return size;
	}
}
