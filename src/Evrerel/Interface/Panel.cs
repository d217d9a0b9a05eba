using UnityEngine;

namespace Evrerel.Interface
{
	/// <summary>
	/// The side a panel slides in from; a Custom panel moves its parts itself in UpdateAppearanceProgress.
	/// </summary>
	public enum PanelAnchorType
	{
		Left,
		Right,
		Custom
	}

	/// <summary>
	/// A screen of the interface that PanelManager makes from its prefab, opens and closes. Opening
	/// and closing run the appearance from 0 to 1 and back over AnimationTime; a Left or Right panel
	/// slides in by its DesignSize.x from that side.
	/// </summary>
	public class Panel : Control
	{
		public const float AnimationTime = 0.3f;

		enum State
		{
			Closed,
			Opening,
			Opened,
			Closing
		}

		State _state = State.Closed;
		float _progress;
		float _width;

		public PanelManager Manager { get; set; }

		/// <summary>Open or opening.</summary>
		public bool Opened
		{
			get { return _state == State.Opening || _state == State.Opened; }
		}

		public bool Animating
		{
			get { return _state == State.Opening || _state == State.Closing; }
		}

		public virtual PanelAnchorType PanelAnchorX
		{
			get { return PanelAnchorType.Left; }
		}

		public override void Awake()
		{
			base.Awake();
			if (PanelAnchorX != PanelAnchorType.Custom)
			{
				Anchor = new anchor[] { PanelAnchorX == PanelAnchorType.Left ? anchor.MIN_SIDE : anchor.MAX_SIDE, anchor.BOTH_SIDE };
				MouseControl = true;
				_width = DesignSize.x > 0 ? DesignSize.x : 320;
			}
		}

		/// <summary>A sliding panel is as wide as its prefab says, or as the screen when that is narrower.</summary>
		public override void OnLayout()
		{
			if (PanelAnchorX != PanelAnchorType.Custom && parent != null)
			{
				DesignSize.x = Mathf.Min(_width, parent.size.x);
			}
		}

		/// <summary>Starts the opening; PanelManager calls it.</summary>
		public void BeginOpen()
		{
			if (Opened)
			{
				return;
			}
			gameObject.SetActive(true);
			WillOpen();
			_state = State.Opening;
			UpdateAppearanceProgress(MathLib.AnimatedFloat.Smooth(_progress));
		}

		/// <summary>Starts the closing; the panel goes inactive when it ends.</summary>
		public void Close()
		{
			if (!Opened)
			{
				return;
			}
			WillClose();
			_state = State.Closing;
		}

		public virtual void Update()
		{
			if (!Animating)
			{
				return;
			}
			bool opening = _state == State.Opening;
			_progress = Mathf.Clamp01(_progress + (opening ? 1 : -1) * Time.deltaTime / AnimationTime);
			UpdateAppearanceProgress(MathLib.AnimatedFloat.Smooth(_progress));
			if (opening && _progress >= 1)
			{
				_state = State.Opened;
				DidOpen();
				if (Manager != null)
				{
					Manager.PanelDidOpen(this);
				}
			}
			else if (!opening && _progress <= 0)
			{
				_state = State.Closed;
				gameObject.SetActive(false);
				DidClose();
				if (Manager != null)
				{
					Manager.PanelDidClose(this);
				}
			}
		}

		public virtual void UpdateAppearanceProgress(float animationState)
		{
			if (PanelAnchorX == PanelAnchorType.Left)
			{
				BorderMin.x = (animationState - 1) * DesignSize.x;
			}
			else if (PanelAnchorX == PanelAnchorType.Right)
			{
				BorderMax.x = (animationState - 1) * DesignSize.x;
			}
		}

		public virtual void WillOpen()
		{
		}

		public virtual void DidOpen()
		{
		}

		public virtual void WillClose()
		{
		}

		public virtual void DidClose()
		{
		}

		/// <summary>The back key while this panel is on top; closes it unless a panel knows better.</summary>
		public virtual void OnBackButtonPressed()
		{
			Close();
		}
	}
}
