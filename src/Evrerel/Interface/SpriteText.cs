using System.Collections.Generic;
using UnityEngine;

namespace Evrerel.Interface
{
	/// <summary>
	/// A control showing text. Its design size follows the text: the widest line by the number of
	/// lines. Lines wrap at word breaks to the width set by SetExpectedWidth (none while it is 0).
	/// Glyphs are measured at a fixed advance of CharWidth font sizes, lines are LineHeight font
	/// sizes apart. fontTag names the style font size (Styles) that UIUtils gives it.
	/// </summary>
	public class SpriteText : Colored
	{
		const float CharWidth = 0.55f;
		const float LineHeight = 1.25f;

		[SerializeField]
		string text = string.Empty;

		[SerializeField]
		float fontSize = 16;

		public string fontTag;

		float expectedWidth;
		readonly List<string> lines = new List<string>();

		public override void Awake()
		{
			base.Awake();
			Measure();
		}

		public string Text
		{
			get { return text; }
			set
			{
				if (text == (value ?? string.Empty))
					return;
				text = value ?? string.Empty;
				Measure();
			}
		}

		/// <summary>Font size in points.</summary>
		public float FontSize
		{
			get { return fontSize; }
			set
			{
				fontSize = value;
				Measure();
			}
		}

		/// <summary>Width in points of the widest line of s, unwrapped.</summary>
		public float GetTextWidth(string s)
		{
			float w = 0;
			foreach (string line in (s ?? string.Empty).Split('\n'))
				w = Mathf.Max(w, LineWidth(line));
			return w;
		}

		/// <summary>Wraps the text to this width in points.</summary>
		public void SetExpectedWidth(float width)
		{
			expectedWidth = width;
			Measure();
		}

		float LineWidth(string line)
		{
			return line.Length * CharWidth * fontSize;
		}

		void Measure()
		{
			lines.Clear();
			if (text.Length > 0)
			{
				foreach (string paragraph in text.Split('\n'))
					Wrap(paragraph);
			}
			float w = 0;
			foreach (string line in lines)
				w = Mathf.Max(w, LineWidth(line));
			DesignSize = new Vector2(w, lines.Count * LineHeight * fontSize);
		}

		void Wrap(string paragraph)
		{
			if (expectedWidth <= 0)
			{
				lines.Add(paragraph);
				return;
			}
			string line = null;
			foreach (string word in paragraph.Split(' '))
			{
				string longer = line == null ? word : line + " " + word;
				if (line != null && LineWidth(longer) > expectedWidth)
				{
					lines.Add(line);
					line = word;
				}
				else
					line = longer;
			}
			lines.Add(line ?? string.Empty);
		}
	}
}
