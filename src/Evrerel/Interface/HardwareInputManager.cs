using System;
using UnityEngine;

namespace Evrerel.Interface
{
	/// <summary>Hardware keys: the Escape key (Android's back key) raises BackPressed.</summary>
	public static class HardwareInputManager
	{
		public static event Action BackPressed;

		public static void Update()
		{
			if (Input.GetKeyDown(KeyCode.Escape) && BackPressed != null)
				BackPressed();
		}
	}
}
