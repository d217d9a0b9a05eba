using UnityEngine;

namespace Evrerel.Interface
{
	/// <summary>
	/// A control drawn in a colour. colorTag names the style colour (Styles) that UIUtils gives it
	/// when the interface is restyled.
	/// </summary>
	public class Colored : Control
	{
		public Color color = Color.white;
		public string colorTag;

		/// <summary>The colour as drawn: color with its alpha times the control's opacity.</summary>
		public Color DrawColor
		{
			get
			{
				Color c = color;
				c.a *= WorldAlpha;
				return c;
			}
		}
	}
}
