using System;
using UnityEngine;

namespace Evrerel.Interface
{
	public static class UIUtils
	{
		/// <summary>Gives every tagged control in the subtree its style colour and font size.</summary>
		public static void ChangeStyleRecursively(Transform root, Func<string, Color> colorByKey, Func<string, float> fontSizeByKey)
		{
			SpriteText text = root.GetComponent<SpriteText>();
			if (text != null && !string.IsNullOrEmpty(text.fontTag))
				text.FontSize = fontSizeByKey(text.fontTag);
			Colorize(root, colorByKey);
			foreach (Transform child in root)
				ChangeStyleRecursively(child, colorByKey, fontSizeByKey);
		}

		/// <summary>Gives every tagged control in the subtree its style colour.</summary>
		public static void ColorizeRecursively(Transform root, Func<string, Color> colorByKey)
		{
			Colorize(root, colorByKey);
			foreach (Transform child in root)
				ColorizeRecursively(child, colorByKey);
		}

		static void Colorize(Transform t, Func<string, Color> colorByKey)
		{
			Colored colored = t.GetComponent<Colored>();
			if (colored != null && !string.IsNullOrEmpty(colored.colorTag))
				colored.color = colorByKey(colored.colorTag);
		}
	}
}
