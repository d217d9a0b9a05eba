using UnityEngine;

namespace Evrerel.Interface
{
	/// <summary>
	/// A control that calls OnButtonClick when tapped. While touched it shows its pressed look:
	/// the "pressed" child (or the one given to SetButtonStates) instead of the "normal" one.
	/// </summary>
	public class Button : Control
	{
		public delegate void OnClickDelegate(Button obj);

		public OnClickDelegate OnButtonClick;

		Transform normalState;
		Transform pressedState;
		bool pressed;

		public override void Awake()
		{
			base.Awake();
			MouseControl = true;
			SetButtonStates(transform.Find("normal"), transform.Find("pressed"));
		}

		/// <summary>Objects shown when the button is up and when it is held down.</summary>
		public void SetButtonStates(Transform normal, Transform pressed)
		{
			normalState = normal;
			pressedState = pressed;
			ShowState();
		}

		/// <summary>True shows the pressed look.</summary>
		protected virtual bool LooksPressed
		{
			get { return pressed; }
		}

		protected void ShowState()
		{
			if (normalState != null)
				normalState.gameObject.SetActive(!LooksPressed);
			if (pressedState != null)
				pressedState.gameObject.SetActive(LooksPressed);
		}

		public override void OnBegin(Vector2 pos)
		{
			pressed = true;
			ShowState();
		}

		public override void OnEnd()
		{
			pressed = false;
			ShowState();
		}

		public override void OnClick(Vector2 clickPos)
		{
			if (OnButtonClick != null)
				OnButtonClick(this);
		}
	}
}
