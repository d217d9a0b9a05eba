/*
 * Lays out a caption button between a left and a right button whose widths animate when they are
 * shown or hidden. Caption changes run as a queued animation: fade out, resize to the new text
 * width, swap the text, fade back in. Update advances the widths and the animation each frame.
 * OnLayout turns the current widths into button sizes, caption borders and the control's total
 * width. Click handlers for the three buttons are forwarded straight to them.
 */
using System;
using UnityEngine;
using Evrerel.Interface;
using Sprite = Evrerel.Interface.Sprite;
using Animator = Evrerel.Animator;
using MathLib = Evrerel.MathLib;

public class DynamicLabel : Control
{
    /// <summary>
    /// The caption most recently requested; it can differ from the shown text while an animation
    /// runs, and repeated requests for it are ignored.
    /// </summary>
    private string targetText = string.Empty;

    private const float BUTTON_WIDTH = 48;
    private const float SPRITE_WIDTH = 32;
    private const float BUTTON_SHOW_TIME = 0.3f;
    private const float BUTTON_HIDE_TIME = 0.3f;

    Button _leftButton;
    Button _rightButton;

    Sprite _leftSprite;
    Sprite _rightSprite;

    Button _caption;
    SpriteText _text;
    Sprite9 _background;

    public string LeftButtonPrefab;
    public string RightButtonPrefab;

    public float CaptionLimit;

    Animator _animator;

    /// <summary>
    /// Animated widths of the side buttons, read by OnLayout; Awake sets both targets to the full
    /// BUTTON_WIDTH.
    /// </summary>
    MathLib.AnimatedFloat _leftButtonSize;
    MathLib.AnimatedFloat _rightButtonSize;

    public override void Awake()
    {
        base.Awake();

        _caption = this.GetChild<Button>("caption", false);
        _text = _caption.GetChild<SpriteText>("text", false);
        _text.Text = string.Empty;

        _background = this.GetChild<Sprite9>("background", false);

        // The button prefabs are loaded by name here, so LeftButtonPrefab and RightButtonPrefab
        // must be set before Awake.
        _leftButton = CreateButton(LeftButtonPrefab, true);
        _rightButton = CreateButton(RightButtonPrefab, false);

        _leftSprite = _leftButton.GetChild<Sprite>("icon", false);
        _rightSprite = _rightButton.GetChild<Sprite>("icon", false);

        _leftButtonSize = new MathLib.AnimatedFloat();
        _leftButtonSize.target = BUTTON_WIDTH;

        _rightButtonSize = new MathLib.AnimatedFloat();
        _rightButtonSize.target = BUTTON_WIDTH;

        // set up colors
        UIUtils.ChangeStyleRecursively(transform, Styles.Instance.ColorByKey, Styles.Instance.FontSizeByKey);
    }

    public void Update()
    {
        float dt = Time.deltaTime;

        _leftButtonSize.Update(dt);
        _rightButtonSize.Update(dt);

        if (_animator != null)
        {
            // The animator is dropped once it ends; IsCaptionAnimating reads this, so OnLayout
            // resumes measuring the caption itself.
            _animator.Update(dt);

            if (_animator.HasEnded)
            {
                _animator = null;
            }
        }
        else
        {
            // While idle with a zero width, the caption is re-applied; once its text measures
            // non-zero, the setter sets the width and full alpha.
            if (CaptionWidth == 0)
            {
                Caption = _text.Text;
            }
        }
    }

    /// <summary>
    /// Hides the base property, so the side buttons follow only when set through a DynamicLabel
    /// reference, and only on an actual change.
    /// </summary>
    public new bool MouseControl
    {
        get
        {
            return base.MouseControl;
        }
        set
        {
            if (base.MouseControl != value)
            {
                base.MouseControl = value;
                _leftButton.MouseControl = value;
                _rightButton.MouseControl = value;
            }
        }
    }

    /// <summary>
    /// Handlers go straight to the button; CreateButton gives each one an empty handler at first.
    /// </summary>
    public Button.OnClickDelegate LeftButtonClicked
    {
        get
        {
            return _leftButton.OnButtonClick;
        }
        set
        {
            _leftButton.OnButtonClick = value;
        }
    }

    public Button.OnClickDelegate RightButtonClicked
    {
        get
        {
            return _rightButton.OnButtonClick;
        }
        set
        {
            _rightButton.OnButtonClick = value;
        }
    }

    public Button.OnClickDelegate TextClicked
    {
        get
        {
            return _caption.OnButtonClick;
        }
        set
        {
            _caption.OnButtonClick = value;
        }
    }

    public void ShowLeftButton()
    {
        ShowButton(_leftButton);
    }

    public void ShowRightButton()
    {
        ShowButton(_rightButton);
    }

    public void HideLeftButton()
    {
        HideButton(_leftButton);
    }

    public void HideRightButton()
    {
        HideButton(_rightButton);
    }

    private void ShowButton(Button button)
    {
        MathLib.AnimatedFloat animatedSize = GetAnimatedSize(button);
        // Animates toward the full 48 units over 0.3 seconds, passing the width the button has
        // now.
        animatedSize.StartAnimation(BUTTON_WIDTH, GetButtonSize(button), MathLib.Curve.NonLinear, BUTTON_SHOW_TIME);
    }

    private void HideButton(Button button)
    {
        MathLib.AnimatedFloat animatedSize = GetAnimatedSize(button);
        // Animates toward 0 over 0.3 seconds; at 0, SetButtonSize deactivates the button.
        animatedSize.StartAnimation(0, GetButtonSize(button), MathLib.Curve.NonLinear, BUTTON_HIDE_TIME);
    }

    private MathLib.AnimatedFloat GetAnimatedSize(Button button)
    {
        return button == _leftButton ? _leftButtonSize : _rightButtonSize;
    }

    private float GetButtonSize(Button button)
    {
        MathLib.AnimatedFloat animatedSize = GetAnimatedSize(button);
        return animatedSize.Current;
    }

    private bool IsButtonHidden(Button button)
    {
        return GetButtonSize(button) == 0;
    }

    private bool IsButtonAnimating(Button button)
    {
        MathLib.AnimatedFloat animatedSize = GetAnimatedSize(button);
        return animatedSize.Processing;
    }

    public string Caption
    {
        get
        {
            return _text.Text;
        }
        set
        {
            // An empty or unmeasurable caption is set at once, and any running animation is
            // dropped, so its queued text swap cannot bring the old caption back.
            if (GetCaptionWidth(value) == 0)
            {
                Text = value;
                targetText = value;
                _animator = null;
                return;
            }
            // When inactive or not yet sized, the caption is applied at once at full width and
            // alpha, with no animation.
            if (!gameObject.activeInHierarchy || CaptionWidth == 0)
            {
                Text = value;
                targetText = value;
                _animator = null;

                CaptionWidth = GetCaptionWidth(value);
                CaptionAlpha = 1.0f;
            }
            else if (value != targetText)
            {
                // The start alpha and width are read now; a new request replaces any running
                // animator and starts from wherever the caption was left.
                targetText = value;
                _animator = Animator.Queue(
                    Animator.Lerp(CaptionAlpha, 0.0f, 5, (float x) => this.CaptionAlpha = x),
                    Animator.Lerp(CaptionWidth, GetCaptionWidth(value), 100, (float x) => this.CaptionWidth = x),
                    Animator.Single(() => this.Text = value),
                    Animator.Lerp(0, 1.0f, 5, (float x) => this.CaptionAlpha = x)
                );
            }
        }
    }

    private string Text
    {
        set
        {
            _text.Text = value;
        }
    }

    private float CaptionWidth
    {
        get
        {
            return _caption.DesignSize.x;
        }
        set
        {
            _caption.DesignSize.x = value;
        }
    }

    private float CaptionAlpha
    {
        get
        {
            return _caption.alpha;
        }
        set
        {
            _caption.alpha = value;
        }
    }

    public override void OnLayout()
    {
        // The animator owns the width while it runs; otherwise the width follows the current text.
        if (!IsCaptionAnimating)
        {
            CaptionWidth = GetCaptionWidth(_text.Text);
        }

        SetButtonSize(_leftButton, _leftSprite, _leftButtonSize, true);
        SetButtonSize(_rightButton, _rightSprite, _rightButtonSize, false);

        // Borders are at least half a button (24), so the caption keeps a margin even with a side
        // button hidden.
        _caption.BorderMin.x = Mathf.Max(_leftButton.DesignSize.x, BUTTON_WIDTH / 2);
        _caption.BorderMax.x = Mathf.Max(_rightButton.DesignSize.x, BUTTON_WIDTH / 2);

        // Example: caption 100 wide, left button 48, right hidden gives borders 48 and 24 and a
        // total width of 172.
        DesignSize.x = _caption.DesignSize.x + _caption.BorderMin.x + _caption.BorderMax.x;
    }

    private void SetButtonSize(Button button, Sprite sprite, MathLib.AnimatedFloat width, bool isLeft)
    {
        float value = width.Current;

        button.DesignSize.x = value;
        // The icon keeps the 32:48 ratio, so a 24-wide button gets a 16x16 icon.
        sprite.DesignSize.x = sprite.DesignSize.y = value * SPRITE_WIDTH / BUTTON_WIDTH;

        // Below half width the button is padded on its outer side by half the gap: width 12 gives
        // (24 - 12) / 2 = 6.
        float dif = (BUTTON_WIDTH / 2 - button.DesignSize.x) / 2;

        if (dif > 0)
        {
            if (isLeft)
            {
                button.BorderMin.x = dif;
            }
            else
            {
                button.BorderMax.x = dif;
            }
        }
        else
        {
            button.BorderMax.x = button.BorderMin.x = 0;
        }

        // A width of exactly 0 deactivates the button, and any width above it shows it.
        button.gameObject.SetActive(value > 0);
    }

    public bool IsCaptionAnimating
    {
        get
        {
            return _animator != null;
        }
    }

    private Button CreateButton(string prefabName, bool isLeft)
    {
        // Loaded from Resources under Prefabs/Interface/Buttons/ and named after the prefab.
        GameObject p = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Interface/Buttons/" + prefabName));
        p.name = prefabName;
        Button b = p.GetComponent<Button>();
        // Placed one unit along -Z from the label before parenting, then anchored to the left or
        // right edge and centred vertically.
        b.transform.position = transform.position - Vector3.forward;
        b.transform.parent = transform;
        b.Anchor = new anchor[] { isLeft ? anchor.LEFT : anchor.RIGHT, anchor.CENTER };
        b.OnButtonClick = (Button x) =>
        {

        };

        // The button gets the label's layer, so cameras that cull by layer treat it the same.
        Utils.SetLayerRecursively(p, gameObject.layer);

        return b;
    }

    private float GetCaptionWidth(string caption)
    {
        // The measured width is capped at CaptionLimit; a limit left at 0 caps every width at 0 or
        // below.
        return Mathf.Min(EvenSize(_text.GetTextWidth(caption)), CaptionLimit);
    }

    /// <summary>
    /// Returns the background's shared material, or null when there is no background or renderer.
    /// </summary>
    public Material GetInterfaceMaterial()
    {
        if (_background != null && _background.GetComponent<Renderer>() != null)
        {
            return _background.GetComponent<Renderer>().sharedMaterial;
        }

        return null;
    }
}
