using UnityEngine;

namespace Evrerel.Interface
{
	/// <summary>The screen's unsafe margins (notches, rounded corners), from Screen.safeArea.</summary>
	public static class SafeZones
	{
		/// <summary>Widths in pixels of the unsafe strips along each screen edge.</summary>
		public struct Insets
		{
			public float left;
			public float right;
			public float top;
			public float bottom;
		}

		public static Insets GetInterfaceSafeZoneInsets()
		{
			Rect safe = Screen.safeArea;
			Insets insets = new Insets();
			insets.left = safe.xMin;
			insets.bottom = safe.yMin;
			insets.right = Screen.width - safe.xMax;
			insets.top = Screen.height - safe.yMax;
			return insets;
		}
	}
}
