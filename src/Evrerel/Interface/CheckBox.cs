using UnityEngine;

namespace Evrerel.Interface
{
	/// <summary>
	/// A button that stays on or off; a tap turns it on or off, then calls OnButtonClick. It shows
	/// its pressed look while on.
	/// </summary>
	public class CheckBox : Button
	{
		public bool On;

		/// <summary>Design size from the prefab, kept before layouts change it.</summary>
		public Vector2 InitialSize { get; private set; }

		public override void Awake()
		{
			InitialSize = DesignSize;
			base.Awake();
		}

		public bool GetOn()
		{
			return On;
		}

		public void SetOn(bool on)
		{
			On = on;
			ShowState();
		}

		protected override bool LooksPressed
		{
			get { return On || base.LooksPressed; }
		}

		public override void OnClick(Vector2 clickPos)
		{
			SetOn(!On);
			base.OnClick(clickPos);
		}
	}
}
