/*
 * Keeps a planet's HUD marker, a target sprite with a text caption, tracking the planet on screen,
 * with optional left and right copies for stereo TV output. Construct must run first: it finds the
 * target and caption children, sizes the caption and binds the owner planet. FixUpdate is then
 * called each frame with a visibility factor. It fades the marker, places it and its copies
 * through the camera manager's screen mappings, and fades and offsets the caption.
 * UpdateVisibility switches the objects on and off.
 */
using UnityEngine;
using Evrerel;
using Evrerel.MathLib;

public class HudObject : MonoBehaviour
{
    public bool usePoints = true;

    GameObject _hudTargetObject;
    /// <summary>
    /// Copies of the target for the left and right eye, on the HudL and HudR layers; null outside
    /// stereo TV mode.
    /// </summary>
    GameObject _hudTargetObjectL;
    GameObject _hudTargetObjectR;

    Transform _captionTransformL;
    Transform _captionTransformR;

    Vector3 _lastHudPosition;

    private Planet _owner;

    /// <summary>
    /// Current and target fade of the marker, used to fade it out when the planet is large on
    /// screen.
    /// </summary>
    float _hudFadeTarget = 1;
    float _hudFade = 1;

    private bool _hidden = false;
    /// <summary>
    /// A value of -1 means no slot in the shared points data, so FixUpdate skips point updates.
    /// </summary>
    private int _pointIndex = -1;

    public void Construct(Planet owner)
    {
        usePoints = false;

        if (_hudTargetObject == null)
        {
            // Find returns null when there is no child named target, and reading gameObject from
            // it then throws.
            _hudTargetObject = transform.Find("target").gameObject;
        }

        if (_captionTransform == null)
        {
            _captionTransform = transform.Find("target/caption");

            if (_captionTransform)
            {
                GameObject captionObject = _captionTransform.gameObject;

                // Renderer.material gives this caption its own material instance, so fading it
                // leaves other captions alone.
                _captionMaterial = captionObject.GetComponent<Renderer>().material;
                _caption = captionObject.GetComponent<TextMesh>();
                // Character size is divided by font size to scale with pixels: size 1 at font 20
                // becomes 0.5 times PixelScale(1). It only runs while the caption is unset, so
                // repeated Construct calls do not rescale it.
                _caption.characterSize = _caption.characterSize / _caption.fontSize * 10 * Utils.PixelScale(1);

                // The prefab's caption height, used later as the highest the caption may sit.
                _captionOffsetY = _captionTransform.localPosition.y;
            }
        }

        if (_caption != null)
        {
            _caption.text = owner.Title;
        }

        _owner = owner;

        if (usePoints)
        {
            _pointIndex = PlanetLoader.Points.Count;
            PlanetLoader.Points.Add(_owner.LastPosition);
            Color c = _owner.TargetColor;
            c.a = 0;
            PlanetLoader.Colors.Add(new ColorByte(c));
            PlanetLoader.Sizes.Add(100000);
            if (_hudTargetObject)
                _hudTargetObject.SetActive(false);
            if (_hudTargetObjectL)
            {
                _hudTargetObjectL.SetActive(false);
                _hudTargetObjectR.SetActive(false);
            }
            _hidden = true;
        }
    }

    GameObject CloneTarget()
    {
        if (_hudTargetObject == null)
        {
            return null;
        }

        // The copy is placed under the same parent so the screen positions set later mean the same
        // thing.
        GameObject clone = Instantiate(_hudTargetObject);
        clone.transform.parent = _hudTargetObject.transform.parent;

        if (!_hudTargetObject.activeSelf)
        {
            clone.SetActive(false);
        }

        return clone;
    }

    public void SetStereoModeTV(bool enabled)
    {
        if (!usePoints)
        {
            if (enabled)
            {
                if (_hudTargetObject != null)
                {
                    _hudTargetObjectL = CloneTarget();
                    _hudTargetObjectR = CloneTarget();

                    // The suffixes tell the copies apart from the original in the hierarchy.
                    _hudTargetObjectL.name = _hudTargetObject.name + "L";
                    _hudTargetObjectR.name = _hudTargetObject.name + "R";

                    _captionTransformL = _hudTargetObjectL.transform.Find("caption");
                    _captionTransformR = _hudTargetObjectR.transform.Find("caption");

                    Utils.SetLayerRecursively(_hudTargetObjectL, LayerMask.NameToLayer("HudL"));
                    Utils.SetLayerRecursively(_hudTargetObjectR, LayerMask.NameToLayer("HudR"));
                }
            }
            else if (_hudTargetObject != null)
            {
                // Disabling drops the caption references first, so FixUpdate stops positioning
                // them before the copies are destroyed.
                _captionTransformL = null;
                _captionTransformR = null;

                GameObject.Destroy(_hudTargetObjectL);
                _hudTargetObjectL = null;

                GameObject.Destroy(_hudTargetObjectR);
                _hudTargetObjectR = null;
            }
        }
    }

    Vector3 ConvertZ(Camera c, Vector3 v)
    {
        float near = c.nearClipPlane;
        float far = c.farClipPlane;
        float add = (far - near) * 0.5f;
        float mul = (far + near) * 0.5f;

        if (v.z < 0)
        {
            v.z = -1;
        }
        else
        {
            v.z = add * v.z + mul;
            float max = far - near;

            if (v.z > max)
            {
                v.z = max;
            }
        }

        return v;
    }

    public void UpdateVisibility(bool showTarget)
    {
        if (_hudTargetObject != null)
        {
            if (!usePoints)
            {
                // Objects are only touched when the state changes, and the caption and copies
                // follow the target's state.
                if (_hudTargetObject.activeSelf != showTarget)
                {
                    _hudTargetObject.SetActive(showTarget);

                    if (_caption)
                    {
                        _caption.gameObject.SetActive(_hudTargetObject.activeSelf);
                    }

                    if (_hudTargetObjectL)
                    {
                        _hudTargetObjectL.SetActive(_hudTargetObject.activeSelf);
                        _hudTargetObjectR.SetActive(_hudTargetObject.activeSelf);
                    }
                }
            }
            else if (_hidden == showTarget)
            {
                _hidden = !showTarget;
                Color colortarget = _owner.TargetColor;
                colortarget.a = 0;
                SolarSystem.Instance.pointsManager.hudPointsData.SetPointColor(_pointIndex, colortarget);
            }
        }
    }

    public Vector3 HudPosition
    {
        get
        {
            return _lastHudPosition;
        }
    }

    TextMesh _caption;
    Transform _captionTransform;
    Material _captionMaterial;
    float _captionFade;
    float _captionOffsetY;

    public void FixUpdate(float visibility)
    {
        if (_hudTargetObject != null && !_hidden)
        {
            float ovisibility = visibility;

            float planetScreenSize = _owner.PlanetScreenSize;
            Color targetColor = _owner.TargetColor;

            // The marker fades out once the planet's screen size reaches the first LOD threshold,
            // and back in below it.
            _hudFadeTarget = planetScreenSize >= Planet.LOD[0] ? 0 : 1;

            if (_hudFade != _hudFadeTarget)
            {
                // Fading in steps at 4 per second and fading out at 2 per second, each scaled by
                // the frame time.
                float k = _hudFadeTarget == 1 ? 4 : 2;
                MathEx.go_to(ref _hudFade, _hudFadeTarget, k * Time.deltaTime);
            }

            // Example: visibility 0.8 with the fade halfway gives alpha 0.4.
            ovisibility = visibility * _hudFade;

            Color color = new Color(targetColor.r, targetColor.g, targetColor.b, ovisibility);
            // Each renderer's material is an instance, so colouring this marker leaves other
            // planets' markers unchanged.
            _hudTargetObject.GetComponent<Renderer>().material.color = color;
            if (_hudTargetObjectL)
            {
                _hudTargetObjectL.GetComponent<Renderer>().material.color = color;
                _hudTargetObjectR.GetComponent<Renderer>().material.color = color;
            }

            if (SolarSystem.Instance != null && SolarSystem.Instance.pointsManager != null && SolarSystem.Instance.pointsManager.hudPointsData != null)
            {
                if (_pointIndex != -1)
                {
                    Vector3 pos = _owner.LastPosition;

                    SolarSystem.Instance.pointsManager.hudPointsData.SetPointColor(_pointIndex, color);
                    SolarSystem.Instance.pointsManager.hudPointsData.SetPointPosition(_pointIndex, pos);
                }
                CameraManager cameraManager = SolarSystem.Instance.SolarCameraManager;

                // Screen positions come only from the SolarSystem camera manager, so without it
                // the marker keeps its last position.
                _lastHudPosition = cameraManager.MainToScreen(_owner.LastPosition);
                _hudTargetObject.transform.localPosition = _lastHudPosition;

                if (_hudTargetObjectL)
                {
                    _hudTargetObjectL.transform.localPosition = cameraManager.LeftToScreen(_owner.LastPosition);
                    _hudTargetObjectR.transform.localPosition = cameraManager.RightToScreen(_owner.LastPosition);
                }
            }

            // update caption
            if (_caption)
            {
                float visibilityMax = visibility;
                Color captionColor = _owner.CaptionColor;

                if (_owner.Selected)
                {
                    // A selected planet's caption follows the marker's fade target, hiding when
                    // the planet is large; others use visibility alone.
                    visibilityMax = Mathf.Min(_hudFadeTarget, visibilityMax);
                }

                if (!SolarSystem.Instance || !SolarSystem.Instance.IsPlanetMode)
                {
                    // Outside planet mode every caption fades to zero.
                    visibilityMax = 0;
                }

                // The caption fades toward its limit at 2 per second, whatever the marker does.
                MathEx.go_to(ref _captionFade, visibilityMax, 2 * Time.deltaTime);

                _captionMaterial.color = new Color(captionColor.r, captionColor.g,
                                                   captionColor.b, captionColor.a * _captionFade);

                float captionOffsetY = _captionOffsetY;

                if (_owner.LODIndex >= 0)
                {
                    // The scale is the smaller HUD camera side, or the screen height when there is
                    // no SolarSystem.
                    float adjust = UnityEngine.Screen.height;

                    if (SolarSystem.Instance)
                    {
                        CameraManager m = SolarSystem.Instance.SolarCameraManager;
                        adjust = Mathf.Min(m.HudCameraPixelHeight,
                                           m.HudCameraPixelWidth);
                    }

                    // The caption is pushed below the planet's disc: screen size 0.1 at 1080
                    // pixels gives -54, below a base offset of -20.
                    captionOffsetY = Mathf.Min(-planetScreenSize * adjust / 2, captionOffsetY);
                }

                _captionTransform.localPosition = Vector3.up * captionOffsetY;

                if (_captionTransformL)
                {
                    // The eye copies take the same offset so both captions line up with the main
                    // one.
                    _captionTransformL.localPosition = Vector3.up * captionOffsetY;
                    _captionTransformR.localPosition = Vector3.up * captionOffsetY;
                }
            }
        }
    }
}
