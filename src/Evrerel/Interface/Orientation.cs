using System;
using UnityEngine;

namespace Evrerel.Interface
{
	/// <summary>
	/// Watches the screen and raises OrientationChanged when it turns: when its width and height
	/// swap between landscape and portrait, or Screen.orientation turns to another side. Made on
	/// first use as a hidden object that checks every frame.
	/// </summary>
	public class Orientation : MonoBehaviour
	{
		static Orientation _instance;

		public static bool HasInstance
		{
			get { return _instance != null; }
		}

		public static Orientation Instance
		{
			get
			{
				if (_instance == null)
				{
					GameObject go = new GameObject("Orientation");
					DontDestroyOnLoad(go);
					_instance = go.AddComponent<Orientation>();
				}
				return _instance;
			}
		}

		public event Action OrientationChanged;

		bool landscape;
		ScreenOrientation orientation;

		void Awake()
		{
			landscape = Screen.width > Screen.height;
			orientation = Screen.orientation;
		}

		void Update()
		{
			bool nowLandscape = Screen.width > Screen.height;
			ScreenOrientation nowOrientation = Screen.orientation;
			// AutoRotation is a request, not a way the screen is turned.
			if (nowOrientation == ScreenOrientation.AutoRotation || nowOrientation == ScreenOrientation.Unknown)
				nowOrientation = orientation;
			if (nowLandscape == landscape && nowOrientation == orientation)
				return;
			landscape = nowLandscape;
			orientation = nowOrientation;
			if (OrientationChanged != null)
				OrientationChanged();
		}
	}
}
