using System;
using UnityEngine;

/// <summary>
/// One shared T, made on first use. A MonoBehaviour T lives on a GameObject of its own, made
/// again if that object was destroyed.
/// </summary>
public static class Singleton<T> where T : class
{
	private static T instance;

	public static T Instance
	{
		get
		{
			UnityEngine.Object unityObject = instance as UnityEngine.Object;
			if (instance == null || (unityObject is object && unityObject == null))
			{
				if (typeof(Component).IsAssignableFrom(typeof(T)))
				{
					instance = new GameObject(typeof(T).Name).AddComponent(typeof(T)) as T;
				}
				else
				{
					instance = Activator.CreateInstance<T>();
				}
			}
			return instance;
		}
	}
}
