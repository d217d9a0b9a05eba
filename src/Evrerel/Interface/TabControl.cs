using System;
using UnityEngine;

namespace Evrerel.Interface
{
	/// <summary>
	/// A row of check boxes (its children) of which one is selected; tapping one selects it and
	/// calls OnElementSelected.
	/// </summary>
	public class TabControl : Control
	{
		public Action<TabControl, CheckBox> OnElementSelected;

		CheckBox selected;

		public override void Awake()
		{
			base.Awake();
			foreach (Transform child in transform)
			{
				CheckBox box = child.GetComponent<CheckBox>();
				if (box != null)
					box.OnButtonClick = OnTabClick;
			}
		}

		void OnTabClick(Button who)
		{
			SelectElement(who.name);
			if (OnElementSelected != null)
				OnElementSelected(this, selected);
		}

		public CheckBox GetSelected()
		{
			return selected;
		}

		public void SelectElement(string name)
		{
			selected = null;
			foreach (Transform child in transform)
			{
				CheckBox box = child.GetComponent<CheckBox>();
				if (box == null)
					continue;
				box.SetOn(box.name == name);
				if (box.name == name)
					selected = box;
			}
		}

		/// <summary>
		/// The size that holds the active children where their borders place them (BorderMin is
		/// a child's offset from this control's min side), in points; an axis not asked for keeps
		/// the design size.
		/// </summary>
		public Vector2 get_sufficient_size(bool width, bool height)
		{
			Vector2 s = new Vector2(width ? 0 : DesignSize.x, height ? 0 : DesignSize.y);
			foreach (Transform child in transform)
			{
				Control c = child.GetComponent<Control>();
				if (c == null || !child.gameObject.activeSelf)
					continue;
				if (width)
					s.x = Mathf.Max(s.x, c.BorderMin.x + c.DesignSize.x + c.BorderMax.x);
				if (height)
					s.y = Mathf.Max(s.y, c.DesignSize.y + c.BorderMin.y + c.BorderMax.y);
			}
			return s;
		}
	}
}
