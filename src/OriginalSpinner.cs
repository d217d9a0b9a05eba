/*
 * Drives a vertically spinning strip drawn as one textured quad. Dragging, flinging, the wheel and
 * a steady speed all move _sliderPos, which wraps at repeat_height and is applied as a texture
 * offset in each LateUpdate. With a value provider set, each movement changes the provider's value
 * by the pixel distance divided by _sliderScale. When the provider holds the value at a limit, the
 * strip overshoots with damping and then springs back through a fictive animation. High speeds
 * shift the texture sideways to a blurred column.
 */
using System;
using UnityEngine;
using Evrerel;
using Evrerel.Interface;
using Evrerel.MathLib;

public class OriginalSpinner : SpriteBase
{
    public float repeat_height = 80f;

    public float back_uv_width = 48f;

    public float back_uv_height = 640f;

    public OnSpinnerDelegate OnChanged;

    public IValueProvider valueProvider;

    public int uv_blur_levels;

    public float back_uv_left;

    public float back_uv_top;

    public float offset_x;

    public float offset_y;

    public float texWidth;

    public float texHeight;

    private Vector3[] vertices = new Vector3[4];

    /// <summary>
    /// Two triangles cover the quad: 0-1-2 and 3-2-1.
    /// </summary>
    private int[] triIndices = new int[6] { 0, 1, 2, 3, 2, 1 };

    private Vector2[] UVs = new Vector2[4];

    private Vector2[] UV2s = new Vector2[4];

    private float _touchSliderSpeed;

    private float _touchSliderSpeedMem;

    private bool _sliderMeActual;

    private float _sliderSpeed;

    private float _sliderSpeedMem;

    private float _sliderScale;

    private float _sliderPos;

    private float _fictiveSliderPosDelta;

    private float _fictiveSliderSpeed;

    private bool _isFictiveScrollAnimationOn;

    private bool _isMouseDown;

    /// <summary>
    /// Speed thresholds paired with _blurDisplacement: the first threshold the speed is below picks
    /// the displacement, and a speed above all of them uses the last entry.
    /// </summary>
    private int[] _blurSpeeds = new int[4] { -400, -100, 100, 400 };

    private int[] _blurDisplacement = new int[5] { -4, -3, 0, -1, -2 };

    public Vector2 insetMin = Vector3.zero;

    public Vector2 insetMax = Vector3.zero;

    public delegate void OnSpinnerDelegate();

    public float SpinnerPixelScale => uvScale;

    /// <summary>
    /// Saves both speeds and zeroes them; Resume restores them only when a Pause came first.
    /// </summary>
    public void Pause()
    {
        _touchSliderSpeedMem = _touchSliderSpeed;
        _touchSliderSpeed = 0f;
        _sliderSpeedMem = SliderSpeed;
        SliderSpeed = 0f;
        _sliderMeActual = true;
    }

    public void Resume()
    {
        if (_sliderMeActual)
        {
            _touchSliderSpeed = _touchSliderSpeedMem;
            SliderSpeed = _sliderSpeedMem;
        }
        _sliderMeActual = false;
    }

    /// <summary>
    /// Clearing the saved speeds before Resume leaves the spinner stopped and unpaused.
    /// </summary>
    public void Stop()
    {
        _touchSliderSpeedMem = 0f;
        _sliderSpeedMem = 0f;
        Resume();
    }

    private void Start()
    {
        UpdateSliderBlur();
    }

    /// <summary>
    /// Takes the larger of the touch speed and the absolute steady speed, converted to value units
    /// per second.
    /// </summary>
    public double getTouchJDPerSec()
    {
        return Mathf.Max(_touchSliderSpeed, Mathf.Abs(SliderSpeed)) / _sliderScale;
    }

    public double getJDPerSec()
    {
        return SliderSpeed / _sliderScale;
    }

    /// <summary>
    /// Also resets the Pause memory, so a later Resume keeps this new speed.
    /// </summary>
    public void setJDPerSec(double jdPerSec, float sliderScale)
    {
        _sliderScale = sliderScale;
        SliderSpeed = (float)(_sliderScale * jdPerSec);
        _sliderSpeedMem = SliderSpeed;
        _touchSliderSpeedMem = 0f;
    }

    /// <summary>
    /// delta is in strip pixels, and a positive delta lowers the value by delta / _sliderScale. A
    /// fictive step only moves the strip and sends the current value again.
    /// </summary>
    public void Spin(float delta, bool fictive)
    {
        bool heldAtLimit = false;
        if (valueProvider != null)
        {
            double value = valueProvider.GetValue();
            if (!fictive)
            {
                value -= delta / _sliderScale;
            }
            // When the provider holds the value at a limit, the
            // strip keeps moving in a damped way and the overshoot builds up in
            // _fictiveSliderPosDelta.
            heldAtLimit = valueProvider.UpdateValue(value);
        }
        if (heldAtLimit)
        {
            _touchSliderSpeed = 0f;
            // Example with repeat_height 80 and 40 px of overshoot: share = 0.75*40/80 = 0.375.
            // Real input keeps 0.625 of its step, and its speed loses 10% per step; the
            // spring-back step keeps 0.375.
            float share = Mathf.Clamp01(0.75f * Mathf.Abs(_fictiveSliderPosDelta) / repeat_height);
            if (!fictive)
            {
                share = 1f - share;
                SliderSpeed *= 0.9f;
            }
            delta *= share;
            _fictiveSliderPosDelta += delta;
        }
        else
        {
            // Once the provider accepts values again, the overshoot is discarded.
            _fictiveSliderPosDelta = 0f;
        }
        // Below half a pixel of overshoot, the spring-back is finished.
        if (Math.Abs(_fictiveSliderPosDelta) < 0.5f)
        {
            _fictiveSliderSpeed = 0f;
            _isFictiveScrollAnimationOn = false;
        }
        if (Mathf.Abs(delta) < 0.1f && !fictive && SliderSpeed != 0f)
        {
            // Keeps tiny steady-speed steps moving: with repeat_height 80 at 60 fps, each step is
            // about 0.027 px in the sign of delta, and zero counts as negative.
            delta = ((!(delta > 0f)) ? (-1f) : 1f) * repeat_height * Time.deltaTime / 50f;
        }
        _sliderPos += delta;
        _sliderPos = (float)MathEx.Remainder(_sliderPos, repeat_height);
    }

    /// <summary>
    /// A steady speed takes precedence over the spring-back; after either one, the position is
    /// snapped and the blur column is chosen.
    /// </summary>
    public void Update()
    {
        if (SliderSpeed != 0f)
        {
            Spin(SliderSpeed * Time.deltaTime, fictive: false);
        }
        else if (_isFictiveScrollAnimationOn)
        {
            Spin(_fictiveSliderSpeed * Time.deltaTime, fictive: true);
        }
        UpdateSliderPos(updateValue: true);
        UpdateSliderBlur();
    }

    public void UpdateSliderPos(bool updateValue)
    {
        // Snaps to a whole unit only when nothing is moving the strip: no speed, no spring-back
        // and no finger down.
        if (updateValue && SliderSpeed == 0f && !_isFictiveScrollAnimationOn && !_isMouseDown)
        {
            _sliderPos = Mathf.Floor(_sliderPos);
        }
    }

    private void UpdateSliderBlur()
    {
        float blurOffset = 0f;
        if (uv_blur_levels > 0)
        {
            int i;
            // The empty loop body only advances i. For example, speed 0 stops at i=2 (displacement
            // 0), speed 150 at i=3 (-1 column), and speed 500 runs to i=4 (-2 columns).
            for (i = 0; i < _blurSpeeds.Length && !(SliderSpeed < _blurSpeeds[i]); i++)
            {
            }
            blurOffset = _blurDisplacement[i] * uv_width;
        }
        // offset_x is in texture coordinates: the pixel offset times SpinnerPixelScale, divided by
        // the scaled texture width.
        offset_x = (uv_left + blurOffset) * SpinnerPixelScale / texWidth;
    }

    public override void OnBegin(Vector2 pos)
    {
        _isMouseDown = true;
        _touchSliderSpeed = 0f;
        OnChanged?.Invoke();
        _isFictiveScrollAnimationOn = false;
    }

    public override void OnEnd()
    {
        _isMouseDown = false;
        _touchSliderSpeed = 0f;
        if (_fictiveSliderPosDelta != 0f)
        {
            _isFictiveScrollAnimationOn = true;
            // The spring-back speed points against the overshoot and is three times its size, so
            // the steps shrink as the overshoot shrinks.
            _fictiveSliderSpeed = (0f - _fictiveSliderPosDelta) * 3f;
        }
        UpdateSliderBlur();
    }

    public override void OnMove(Vector2 pos, Vector2 deltaPos)
    {
        if (_isMouseDown)
        {
            SliderSpeed = 0f;
            Spin(deltaPos.y / SpinnerPixelScale, fictive: false);
            UpdateSliderBlur();
        }
    }

    public override void OnSlide(Vector2 pos, Vector2 deltaPos, float deltaTime)
    {
        deltaPos /= SpinnerPixelScale;
        if (_fictiveSliderPosDelta != 0f)
        {
            _isFictiveScrollAnimationOn = true;
            _fictiveSliderSpeed = (0f - _fictiveSliderPosDelta) * 3f;
        }
        else
        {
            // The fling speed is half the gesture's pixel velocity.
            SliderSpeed = deltaPos.y / (2f * deltaTime);
        }
    }

    public override void OnWheel(float deltaY)
    {
        deltaY /= SpinnerPixelScale;
        if (_fictiveSliderPosDelta != 0f)
        {
            _isFictiveScrollAnimationOn = true;
            _fictiveSliderSpeed = (0f - _fictiveSliderPosDelta) * 3f;
            return;
        }
        // A wheel turn against the current direction stops it first. The speed then becomes the
        // larger of the wheel rate and the current speed, with the wheel's sign.
        if (deltaY * SliderSpeed < 0f)
        {
            SliderSpeed = 0f;
        }
        SliderSpeed = Mathf.Sign(deltaY) * Mathf.Max(Mathf.Abs(deltaY / (2f * Time.deltaTime)), Mathf.Abs(SliderSpeed));
    }

    public void TurnNowMode(bool on)
    {
        if (on)
        {
            // Spin subtracts delta / _sliderScale from the value, so this speed advances it by
            // Time.deltaTime / 86400 per frame. Passing false changes nothing.
            SliderSpeed = (0f - _sliderScale) / 86400f;
            _touchSliderSpeed = 0f;
        }
    }

    private void UpdateSpeeds()
    {
        // A GetMaxSpeed of -1 means no limit. The fields are clamped directly, so the SliderSpeed
        // setter is not called back from here.
        if (valueProvider != null && valueProvider.GetMaxSpeed() != -1)
        {
            float maxSpeed = Mathf.Abs(valueProvider.GetMaxSpeed() * _sliderScale);
            _sliderSpeed = Mathf.Clamp(_sliderSpeed, 0f - maxSpeed, maxSpeed);
            _touchSliderSpeed = Mathf.Clamp(_touchSliderSpeed, 0f - maxSpeed, maxSpeed);
        }
        UpdateSliderBlur();
    }

    public float SliderSpeed
    {
        get
        {
            return _sliderSpeed;
        }
        set
        {
            _sliderSpeed = value;
            UpdateSpeeds();
        }
    }

    public void UpdateSliderScale(float sliderScaleValue)
    {
        float oldScale = _sliderScale;
        _sliderScale = sliderScaleValue;
        // Rescales the speed so the value units per second stay the same: scale 2 to 4 with speed
        // 10 gives 20, still 5 per second.
        SliderSpeed *= _sliderScale / oldScale;
    }

    public override void UpdateMesh()
    {
        GenerateMesh();
    }

    /// <summary>
    /// Converts a pixel rectangle measured from the texture's top into UVs measured from its
    /// bottom: with hh 640, top 0 and height 80, v runs from 0.875 to 1.
    /// </summary>
    private static void FillUV(Vector2[] uvs, float uv_left, float uv_top, float uv_width, float uv_height, float ww, float hh)
    {
        uvs[0] = new Vector2(uv_left / ww, (hh - uv_height - uv_top) / hh);
        uvs[1] = new Vector2((uv_left + uv_width) / ww, (hh - uv_height - uv_top) / hh);
        uvs[2] = new Vector2(uv_left / ww, (hh - uv_top) / hh);
        uvs[3] = new Vector2((uv_left + uv_width) / ww, (hh - uv_top) / hh);
    }

    public void LateUpdate()
    {
        float repeatY = (float)MathEx.Remainder(WholePixel(_sliderPos), repeat_height);
        offset_y = (uv_top - repeatY) * SpinnerPixelScale / texHeight;
        GetComponent<Renderer>().material.SetTextureOffset("_MainTex", new Vector2(offset_x, offset_y));
    }

    public void GenerateMesh()
    {
        Mesh mesh = meshFilter.mesh;
        mesh.Clear();
        Texture mainTexture = meshRenderer.sharedMaterial.mainTexture;
        if (mainTexture == null)
        {
            Debug.Log("spinner:" + base.gameObject.name + " no _MainTex_ texture");
            return;
        }
        // Repeat wrapping lets the scrolled offset run past the texture edge and wrap around.
        mainTexture.wrapMode = TextureWrapMode.Repeat;
        float repeatY = (float)MathEx.Remainder(_sliderPos, repeat_height);
        Vector2 scaledSize = ScaledUVSize();
        texWidth = scaledSize.x;
        texHeight = scaledSize.y;
        // Building stops when the scaled texture size is zero, because the UV math divides by it.
        if (texWidth == 0f || texHeight == 0f)
        {
            Debug.Log("spinner:" + base.gameObject.name + " zero size texture");
            return;
        }
        float halfWidth = 0.5f * size.x;
        float halfHeight = 0.5f * size.y;
        // The first UV set covers the moving strip, and the second covers the fixed background
        // area.
        FillUV(UVs, 0f, (uv_top + repeatY) * SpinnerPixelScale, uv_width * SpinnerPixelScale, uv_height * SpinnerPixelScale, texWidth, texHeight);
        FillUV(UV2s, back_uv_left * SpinnerPixelScale, back_uv_top * SpinnerPixelScale, back_uv_width * SpinnerPixelScale, back_uv_height * SpinnerPixelScale, texWidth, texHeight);
        // The insets shrink the quad from each edge, scaled by PixelScale.
        float left = (0f - halfWidth) + insetMin.x * PixelScale;
        float right = halfWidth - insetMax.x * PixelScale;
        float bottom = (0f - halfHeight) + insetMin.y * PixelScale;
        float top = halfHeight - insetMax.y * PixelScale;
        vertices[0] = new Vector3(left, bottom, 0f);
        vertices[1] = new Vector3(right, bottom, 0f);
        vertices[2] = new Vector3(left, top, 0f);
        vertices[3] = new Vector3(right, top, 0f);
        mesh.vertices = vertices;
        mesh.uv = UVs;
        mesh.uv2 = UV2s;
        mesh.triangles = triIndices;
        UpdateColors();
        mesh.RecalculateBounds();
    }
}
