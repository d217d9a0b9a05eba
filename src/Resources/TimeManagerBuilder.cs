using Evrerel.Interface;
using Evrerel.SolarWalk;
using UnityEngine;

/// <summary>
/// The time part of the main scene: a TimeManager on the SolarWalkUI object and, in its
/// SafeZoneControl, the time picker (top right: now button, the fields, the clock) and the time
/// spinner (right edge, out of sight until SolarWalkUI slides it in), wired to the manager.
/// </summary>
public static class TimeManagerBuilder
{
	const float Height = 40;

	public static void Build(GameObject uiObject)
	{
		TimeManager manager = uiObject.AddComponent<TimeManager>();
		Transform area = uiObject.GetComponentInChildren<SafeZoneControl>(true).transform;
		manager.timePicker = Picker(area);

		Spinner spinner = Add<Spinner>(area, "TimeSpinner", Control.anchor.MAX_SIDE, 0, 60);
		spinner.Anchor[1] = Control.anchor.BOTH_SIDE;
		spinner.BorderMin.y = 64;
		spinner.BorderMax = new Vector2(-60, Height + 16);
		manager.timeSpinner = spinner;
	}

	/// <summary>Built inactive, so that the picker wakes with its children in place.</summary>
	static TimePicker Picker(Transform area)
	{
		GameObject root = new GameObject("TimePicker");
		root.SetActive(false);
		UIBuild.Adopt(root.transform, area);
		Transform t = root.transform;
		Child(t, "normal");
		Child(t, "pressed").SetActive(false);
		Add<Button>(t, "now", Control.anchor.MIN_SIDE, 0, 0);
		Button clock = Add<Button>(t, "clock", Control.anchor.MAX_SIDE, 0, Height);
		Child(clock.transform, "hourArrow");
		Child(clock.transform, "minuteArrow");

		// The fields sit at their BorderMin in the switcher; its BorderMax leaves room for the clock.
		TabControl switcher = Add<TabControl>(t, "switcher", Control.anchor.BOTH_SIDE, 0, 0);
		switcher.BorderMax.x = Height;
		float x = 0;
		foreach (string field in new[] { "year", "month", "day", "hour", "minute" })
		{
			float width = field == "year" ? 52 : 32;
			CheckBox box = Add<CheckBox>(switcher.transform, field, Control.anchor.MIN_SIDE, x, width);
			UIBuild.Add<SpriteText>(box.transform, "text");
			x += width;
		}
		Add<SpriteText>(switcher.transform, "am", Control.anchor.MIN_SIDE, x, 0);

		TimePicker picker = root.AddComponent<TimePicker>();
		picker.Anchor = new[] { Control.anchor.MAX_SIDE, Control.anchor.MAX_SIDE };
		picker.DesignSize = new Vector2(Height, Height);
		picker.BorderMax = new Vector2(8, 8);
		root.SetActive(true);
		return picker;
	}

	static GameObject Child(Transform parent, string name)
	{
		GameObject go = new GameObject(name);
		UIBuild.Adopt(go.transform, parent);
		return go;
	}

	/// <summary>A control of the given width and the picker's height, placed along x.</summary>
	static T Add<T>(Transform parent, string name, Control.anchor anchorX, float x, float width) where T : Control
	{
		T c = UIBuild.Add<T>(parent, name);
		c.Anchor = new[] { anchorX, Control.anchor.CENTER };
		c.BorderMin.x = x;
		c.DesignSize = new Vector2(width, Height);
		return c;
	}
}
