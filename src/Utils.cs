using System.IO;
using UnityEngine;

/// <summary>
/// Screen scale, StreamingAssets reading, layers and prefab instances.
/// </summary>
public static class Utils
{
	/// <summary>
	/// Whether the screen may follow the device's rotation. The device's rotation lock can only be
	/// read on a phone; elsewhere rotation is left on.
	/// </summary>
	public static bool autorotateActive
	{
		get { return true; }
	}

	/// <summary>points in pixels, at the interface's pixels per point.</summary>
	public static float PixelScale(float points)
	{
		return points * Evrerel.Interface.Control.ScreenPixelScale;
	}

	public static float PixelScale(PixelScaleMode mode)
	{
		return Evrerel.Interface.Control.ScreenPixelScale;
	}

	public static void PrintPixelScale()
	{
		Debug.Log("PixelScale: screen " + Screen.width + "x" + Screen.height + ", " + Screen.dpi + " dpi, " + PixelScale(1) + " pixels per point");
	}

	/// <summary>The bytes of a file under StreamingAssets (a full path), or null when it is missing.</summary>
	public static byte[] LoadBinaryFromStreamingAssets(string path)
	{
		if (!File.Exists(path))
		{
			Debug.LogError("No file " + path);
			return null;
		}
		return File.ReadAllBytes(path);
	}

	/// <summary>The text of a file under StreamingAssets (a full path), or null when it is missing.</summary>
	public static string LoadTextFromStreamingAssets(string path)
	{
		return File.Exists(path) ? File.ReadAllText(path) : null;
	}

	public static void SetLayerRecursively(GameObject obj, int layer)
	{
		obj.layer = layer;
		foreach (Transform child in obj.transform)
		{
			SetLayerRecursively(child.gameObject, layer);
		}
	}

	/// <summary>An instance of the prefab at path (the whole Resources path), and its T.</summary>
	public static T CreateComponent<T>(string path) where T : Component
	{
		return ((GameObject)Object.Instantiate(Resources.Load(path))).GetComponent<T>();
	}
}
