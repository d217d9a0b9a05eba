using System;
using System.Collections.Generic;
using UnityEngine;

public static class Extensions
{
	/// <summary>Calls the handlers, if any.</summary>
	public static void Raise(this Action action)
	{
		if (action != null)
		{
			action();
		}
	}

	public static void Raise<T>(this Action<T> action, T arg)
	{
		if (action != null)
		{
			action(arg);
		}
	}

	public static TValue GetOrElse<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key, TValue otherwise = default(TValue))
	{
		TValue value;
		return dictionary.TryGetValue(key, out value) ? value : otherwise;
	}

	/// <summary>A number from min up to max.</summary>
	public static float RandomNumber(this System.Random random, float min, float max)
	{
		return min + (float)random.NextDouble() * (max - min);
	}

	/// <summary>A screen point measured from the centre of the camera's picture.</summary>
	public static Vector2 ScreenToScreenCenteredPoint(this Camera camera, Vector2 point)
	{
		return new Vector2(point.x - camera.pixelWidth * 0.5f, point.y - camera.pixelHeight * 0.5f);
	}

	public static void SetLayerRecursively(this GameObject obj, int layer)
	{
		Utils.SetLayerRecursively(obj, layer);
	}
}
