/*
 * Computes per-frame opacities for stars, the asteroid and Kuiper belts, galaxy particles and the
 * galaxy texture from camera distance and viewing angle. The results go to public fields and to
 * the galaxy renderer and skybox faces. Start places and scales the model once. A caller then
 * drives UpdateFix with the camera, sun and Jupiter positions. The skybox faces are the children
 * of the root object "Gala" and dim together as stars fade.
 */
using UnityEngine;
using Evrerel.MathLib;
using Evrerel.Astronomy;

public class GalaxyModel : MonoBehaviour
{
    private const float _defaultParticleAlpha = 1f;
    private const float _defaultGalaTextureAlpha = 0.5f;
    private MeshRenderer[] _galaFaceRenderers;
    private Color _skyboxColor = Color.black;

    /// <summary>
    /// GalaxyDisplacement is a const, so using it before its declaration is fine.
    /// </summary>
    public static readonly Vector3 SunPos = AstroConstants.GalaxyRotation * new Vector3(-GalaxyDisplacement * AstroConstants.StarDistance, 0, 0);
    private const float GalaxyDisplacement = 15000f;

    /// <summary>
    /// Stars fade out from a camera distance of 1e11 over a 2e12 path. Galaxy particles fade in
    /// from 2e11 over the same path.
    /// </summary>
    private float _hideStarsCamDistance = 1e11f;
    private float _showGalaxyCamDistance = 2e11f;
    private float _showHidePath = 2e12f;

    private float _colorCoef = 0.3f;
    private float _minDotProduct = 0.05f;
    private float _maxDotProduct = 0.25f;

    public float StarsOpacity;
    public float AsteroidsOpacity;
    public float GalaxyParticlesOpacity;
    public float KuiperOpacity;

    /// <summary>
    /// Forces re-creation of galaFaceRenderers array
    /// </summary>
    public void DropGalaFaceRenderers()
    {
        _galaFaceRenderers = null;
    }

    private void SetGalaxySkyboxAlpha(float alpha)
    {
        // Face renderers are looked up from the root object "Gala" once and cached;
        // DropGalaFaceRenderers forces a new lookup.
        if (_galaFaceRenderers == null)
        {
            GameObject gala = GameObject.Find("/Gala");
            if (gala == null)
            {
                return;
            }

            Transform t = gala.transform;
            int faceCount = t.childCount;
            _galaFaceRenderers = new MeshRenderer[faceCount];
            for (int i = 0; i < faceCount; i++)
            {
                _galaFaceRenderers[i] = t.GetChild(i).GetComponent<MeshRenderer>();
            }

            // The base colour comes from the first face, so "Gala" needs at least one child with a
            // MeshRenderer.
            _skyboxColor = _galaFaceRenderers[0].material.color;
        }

        // The cached base colour is scaled by alpha and 0.3, so full stars give 30% of it. Alpha
        // is forced to 1.
        Color color = _skyboxColor * alpha * _colorCoef;
        color.a = 1f;
        foreach (MeshRenderer r in _galaFaceRenderers)
            r.material.color = color;
    }

    /// <summary>
    /// Uses the absolute dot product of a direction and the galaxy's forward axis, remapped from
    /// the range 0.05..0.25 onto 0..1. Viewing edge-on gives a dot near 0.
    /// </summary>
    public float GetAngleFadeForTexture(Vector3 cameraPosition, Vector3 fwd)
    {
        float dot = Mathf.Abs(Vector3.Dot(cameraPosition, fwd));
        return MathEx.RemapToRange(dot, _minDotProduct, _maxDotProduct, 0, 1);
    }

    void Start()
    {
        transform.localRotation = AstroConstants.GalaxyRotation * Quaternion.AngleAxis(100, Vector3.up) * Quaternion.AngleAxis(-90, Vector3.right);
        transform.localScale = new Vector3(1.5f, 1.4f, 1.5f) * 10 * 1e-5f;
        transform.position = SunPos * 10 * 1e-10f;
    }

    public void UpdateFix(Vector3 cameraPosition, float planetScreenSize, Vector3 sunPos, Vector3 jupiterPos)
    {
        float camDist = cameraPosition.magnitude;
        // Example: camDist 1.1e12 gives clamp(1e12, 0, 2e12)/2e12 = 0.5. Up to 1e11 the value is
        // 1, and from 2.1e12 on it is 0.
        float starsOpacity = 1 - Mathf.Clamp(camDist - _hideStarsCamDistance, 0, _showHidePath) / _showHidePath;
        StarsOpacity = starsOpacity * _defaultParticleAlpha;
        SetGalaxySkyboxAlpha(starsOpacity);

        float angleAlpha = GetAngleFadeForTexture((cameraPosition - SunPos * 10).normalized, transform.forward);

        float angleFade = 1;
        float kuiperBeltVisibility = 1;
        // Hidden once planetScreenSize reaches 0.1; also fades as the sun grows distant (full until 7.5e7).
        kuiperBeltVisibility = 1 - Mathf.Clamp01(10 * planetScreenSize);
        float minPixelToHide = 15000000;
        float cameraSunDistance = Vector3.Distance(cameraPosition, sunPos);
        // Example: a sun distance of 1.5e8 gives 5*1.5e7/1.5e8 = 0.5.
        float pixels = Mathf.Clamp01(5 * minPixelToHide / cameraSunDistance);
        kuiperBeltVisibility = Mathf.Min(kuiperBeltVisibility, pixels);

        KuiperOpacity = StarsOpacity * angleFade * kuiperBeltVisibility;

        // A zero Jupiter position skips this block, so AsteroidsOpacity keeps its previous value.
        // Example: with Jupiter 100 from the sun, endt is 400 and startt is 1200. Opacity is full
        // up to a sun distance of 400 and reaches 0 at 1600.
        if (jupiterPos != Vector3.zero)
        {
            float sunDistance = Vector3.Distance(cameraPosition, sunPos);
            float endt = 4 * Vector3.Distance(jupiterPos, sunPos);
            float startt = 3 * endt;
            AsteroidsOpacity = 1 - Mathf.Clamp(sunDistance - endt, 0, startt) / startt;
            AsteroidsOpacity *= angleFade * kuiperBeltVisibility;
        }

        camDist = cameraPosition.magnitude;
        // Rises from 0 at 2e11 to 1 at 2.2e12, the reverse of the star fade.
        float galaParticleOpacity = Mathf.Clamp(camDist - _showGalaxyCamDistance, 0, _showHidePath) / _showHidePath;
        GalaxyParticlesOpacity = galaParticleOpacity * _defaultParticleAlpha;
        Color c = GetComponent<Renderer>().material.color;
        // Example: angleAlpha 1 and particle opacity 1 give (0.9)*0.5*1 = 0.45. Any angleAlpha at
        // or below 0.1 gives 0.
        c.a = Mathf.Max(((angleAlpha - 0.1f) * _defaultGalaTextureAlpha * galaParticleOpacity * galaParticleOpacity), 0);
        GetComponent<Renderer>().material.color = c;

        bool enableGalaxies = c.a > 0;

        // The renderer is switched off whenever the texture alpha is 0, and only written when its
        // state changes.
        if (GetComponent<Renderer>().enabled != enableGalaxies)
            GetComponent<Renderer>().enabled = enableGalaxies;
    }

    public void OnDestroy()
    {
    }
}
