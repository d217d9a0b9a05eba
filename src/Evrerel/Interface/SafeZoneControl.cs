using UnityEngine;

namespace Evrerel.Interface
{
	/// <summary>
	/// A control whose borders keep its children out of the screen's unsafe margins: each border
	/// is the screen's inset on that side, in points. It stretches over its parent unless anchored
	/// otherwise.
	/// </summary>
	public class SafeZoneControl : Control
	{
		public SafeZoneControl()
		{
			Anchor = new anchor[] { anchor.BOTH_SIDE, anchor.BOTH_SIDE };
		}

		public override void OnLayout()
		{
			SafeZones.Insets insets = SafeZones.GetInterfaceSafeZoneInsets();
			BorderMin = new Vector2(insets.left, insets.bottom) / PixelScale;
			BorderMax = new Vector2(insets.right, insets.top) / PixelScale;
		}
	}
}
