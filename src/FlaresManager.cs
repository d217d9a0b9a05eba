/*
 * Builds a set of lens-flare sprites and each frame places them along a line through the sun's
 * screen position and the screen centre, fading them in and out together. Awake creates the
 * sprites only when flareMaterial is assigned. Update checks that the sun is on screen and small,
 * picks a target luminance of 0 or 1, moves the stored luminance toward it, toggles the sprites,
 * and tints the shared material. flares and positions are parallel lists that CreateFlare fills
 * together, so index i in one matches index i in the other.
 */
using System.Collections.Generic;
using UnityEngine;
using Evrerel.MathLib;

public class FlaresManager : MonoBehaviour
{
    public Material flareMaterial;
    public List<Transform> flares = new List<Transform>();
    public List<float> positions = new List<float>();
    private float flaresLastLuminance = 0;
    public Camera projCamera;
    [SerializeField]
    private SolarSystem ss;
    [SerializeField]
    private CameraManager CameraManager ;

    /// <summary>
    /// The uv_* arguments are a pixel rectangle in the flare texture. The sprite width is 4/512 of
    /// the larger screen side times xy_width, so a 1920-pixel-wide screen with xy_width 50 gives
    /// 750. position is a factor along the line from the sun to the centre: 0 sits on the sun, 1 on
    /// the screen centre, 2 at the mirror point, and negative values beyond the sun.
    /// </summary>
    void CreateFlare(int uv_left, int uv_top, int uv_width, int uv_height, float xy_width, Color color, float position)
    {
        GameObject obj = new GameObject("flare");
        obj.layer = LayerMask.NameToLayer("Hud");
        obj.transform.parent = transform;
        ConstSprite spr = obj.AddComponent<ConstSprite>();
        spr.material = flareMaterial;
        spr.uv_left = uv_left;
        spr.uv_top = uv_top;
        spr.uv_width = uv_width;
        spr.uv_height = uv_height;
        spr.xy_width = 4f / 512.0f * Mathf.Max(Screen.width, Screen.height) * xy_width;
        spr.UpdateMesh();
        spr.SetColors(color);
        positions.Add(position);
        flares.Add(obj.transform);
    }

    /// <summary>
    /// Adds nineteen sprites in this order. Every flare shares flareMaterial.
    /// </summary>
    public void Create50mmFlares()
    {
        // load 50 mm zoom
        CreateFlare(128, 448, 64, 64, 50, Color.white, 0.0f);
        CreateFlare(0, 0, 256, 256, 50, new Color(24f / 255.0f, 24f / 255.0f, 24f / 255.0f, 255f / 255.0f), 0.0f);
        CreateFlare(128, 320, 64, 64, 20, new Color(8f / 255.0f, 5f / 255.0f, 5f / 255.0f, 255f / 255.0f), 0);
        CreateFlare(128, 320, 64, 64, 36.39f, new Color(8f / 255.0f, 5f / 255.0f, 5f / 255.0f, 255f / 255.0f), -0.27f);
        CreateFlare(128, 320, 64, 64, 28.69f, new Color(8f / 255.0f, 5f / 255.0f, 5f / 255.0f, 255f / 255.0f), -0.7499999f);
        CreateFlare(128, 256, 64, 64, 10.25f, new Color(114f / 255.0f, 0f / 255.0f, 2f / 255.0f, 255f / 255.0f), 0.0f);
        CreateFlare(128, 320, 64, 64, 4.014f, new Color(3f / 255.0f, 6f / 255.0f, 10f / 255.0f, 255f / 255.0f), 0.4359998f);
        CreateFlare(128, 320, 64, 64, 2.59f, new Color(9f / 255.0f, 6f / 255.0f, 20f / 255.0f, 255f / 255.0f), 0.3359999f);
        CreateFlare(128, 320, 64, 64, 7.470001f, new Color(4f / 255.0f, 6f / 255.0f, 10f / 255.0f, 255f / 255.0f), 0.3909999f);
        CreateFlare(128, 384, 64, 64, 7.470001f, new Color(4f / 255.0f, 6f / 255.0f, 10f / 255.0f, 255f / 255.0f), 1.5f);
        CreateFlare(128, 320, 64, 64, 4.449994f, new Color(18f / 255.0f, 11f / 255.0f, 0f / 255.0f, 255f / 255.0f), 1.453f);
        CreateFlare(192, 256, 64, 64, 1.5f, new Color(69f / 255.0f, 209f / 255.0f, 146f / 255.0f, 255f / 255.0f), 1.282002f);
        CreateFlare(192, 320, 64, 64, 2.769993f, new Color(40f / 255.0f, 20f / 255.0f, 69f / 255.0f, 255f / 255.0f), 1.742002f);
        CreateFlare(128, 320, 64, 64, 2.769993f, new Color(7f / 255.0f, 24f / 255.0f, 15f / 255.0f, 255f / 255.0f), 1.723f);
        CreateFlare(128, 320, 64, 64, 2.129994f, new Color(13f / 255.0f, 8f / 255.0f, 0f / 255.0f, 255f / 255.0f), 1.523f);
        CreateFlare(192, 384, 64, 64, 4.589999f, new Color(48f / 255.0f, 38f / 255.0f, 15f / 255.0f, 255f / 255.0f), -0.239f);
        CreateFlare(0, 384, 128, 128, 25.97f, new Color(42f / 255.0f, 42f / 255.0f, 42f / 255.0f, 255f / 255.0f), 2.461f);
        CreateFlare(0, 256, 128, 128, 17.21f, new Color(42f / 255.0f, 42f / 255.0f, 42f / 255.0f, 255f / 255.0f), 2.131f);
        CreateFlare(128, 320, 64, 64, 2.659996f, new Color(13f / 255.0f, 6f / 255.0f, 0f / 255.0f, 255f / 255.0f), 0.82f);
    }

    /// <summary>
    /// Assigns the given value as each flare object's layer, overriding the Hud layer set in
    /// CreateFlare.
    /// </summary>
    public void ApplyCullingMask(int layer)
    {
        foreach (Transform t in flares)
        {
            t.gameObject.layer = layer;
        }
    }

    void Awake()
    {
        if (flareMaterial != null)
        {
            Create50mmFlares();
        }
    }

    void Update()
    {
        if (ss == null || ss.sun == null)
        {
            return;
        }

        float flaresLuminance = 0;
        
        // Uses the HUD camera's pixel size rather than Screen size for both the visibility test
        // and flare placement.
        float screenWidth = CameraManager.HudCameraPixelWidth;
        float screenHeight = CameraManager.HudCameraPixelHeight;
    
        Planet sun = ss.sun;
        Vector3 pos = sun.LastPosition;
        Vector3 camPos = projCamera.transform.position;
        Vector3 offset = pos - camPos;
        float distance = offset.magnitude;

        Vector3 screenPos = projCamera.WorldToViewportPoint(pos);
        screenPos.x *= screenWidth;
        screenPos.y *= screenHeight;

        // visPixels is a margin for the on-screen test and also a size cap. With screenHeight 1080
        // and PlanetScreenSize 0.05 it is 27, so flares are allowed. With 0.1 it is 54, so the
        // target stays 0.
        float visPixels = screenHeight / 2.0f * sun.PlanetScreenSize;

        // screenPos.z > 0 keeps only a sun in front of the camera.
        bool onTheScreen = screenPos.x > -visPixels && screenPos.x < screenWidth + visPixels && screenPos.y > -visPixels && screenPos.y < screenHeight + visPixels && screenPos.z > 0;

        if (onTheScreen && visPixels < 40)
        {
            // are we inside the sun ?
            flaresLuminance = sun.SunIntersection(offset, camPos, distance, sun.Radius, ref pos);

            if (flaresLuminance <= 0)
            {
                flaresLuminance = 0;
            }
            else
            {
                flaresLuminance = 1;
            }
        }

        // Beyond this distance from the camera the target is forced to 0, whatever the on-screen
        // test found.
        if (distance > 1178000f)
        {
            flaresLuminance = 0;
        }

        if (flaresLastLuminance != flaresLuminance)
        {
            // go_to is given the stored luminance, the target and a step of 2*Time.deltaTime. It
            // is skipped once the two are equal.
            Evrerel.MathLib.MathEx.go_to(ref flaresLastLuminance, flaresLuminance, 2f * Time.deltaTime);
        }

        var active = flaresLastLuminance >= Mathf.Epsilon;

        // Only the first flare's state is checked, because all of them are always toggled
        // together.
        if (flares.Count > 0 && flares[0].gameObject.activeSelf != active)
        {
            foreach (var l in flares)
            {
                l.gameObject.SetActive(active);
            }
        }

        // Recomputed as a pixel offset from the screen centre with z fixed at 10, matching middle
        // below. This puts every flare on the line between the sun's point and the centre.
        screenPos = projCamera.WorldToViewportPoint(pos);
        screenPos.x = (screenPos.x - 0.5f) * screenWidth;
        screenPos.y = (screenPos.y - 0.5f) * screenHeight;
        screenPos.z = 10;

        if (flareMaterial != null)
            flareMaterial.color = new Color(flaresLastLuminance, flaresLastLuminance, flaresLastLuminance);

        Vector3 middle = new Vector3(0, 0, 10);
        Vector3 mVec = middle - screenPos;

        for (int i = 0; i < flares.Count; i++)
        {
            flares[i].position = screenPos + mVec * positions[i];
        }
    }

    public void OnDestroy()
    {
        // Clearing ss makes any later Update return at the first check.
        ss = null;
    }
}
