using UnityEngine;

namespace Evrerel.Interface
{
	/// <summary>
	/// A control whose borders keep it inside the screen's safe area: each border is the part of
	/// its parent's area that lies in the unsafe margin on that side.
	/// </summary>
	public class SafeZoneControl : Control
	{
		public override void OnLayout()
		{
			Control p = parent;
			Rect area = p != null ? p.ScreenRect : new Rect(0, 0, Screen.width, Screen.height);
			Rect safe = Screen.safeArea;
			BorderMin.x = Mathf.Max(0, safe.xMin - area.xMin) / PixelScale;
			BorderMin.y = Mathf.Max(0, safe.yMin - area.yMin) / PixelScale;
			BorderMax.x = Mathf.Max(0, area.xMax - safe.xMax) / PixelScale;
			BorderMax.y = Mathf.Max(0, area.yMax - safe.yMax) / PixelScale;
		}
	}
}
