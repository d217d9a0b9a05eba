/*
 * Renders registered Unity cameras by hand into temporary render textures when visual effects are
 * on, then blits the result to the screen and can publish it as a global shader texture. Update
 * calls UpdateVisualEffectSupport every frame to decide which mode should be active, to release
 * textures for modes being turned off, and to switch the cameras between manual and automatic
 * rendering only when the overall on/off state changes. OnPreRender then runs the render path for
 * the active mode. Awake registers the single instance and resets the capability flags. Add and
 * Remove methods keep both camera lists sorted by depth.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using SSystem;

public class CamerasEffectsManager : MonoBehaviour
{
    /// <summary>
    /// rtHDR and rtLDR are always allocated and released together, while rt is used only by the
    /// blur-only path. All three come from the temporary render texture pool.
    /// </summary>
    public RenderTexture rtHDR;
    public RenderTexture rtLDR;
    public RenderTexture rt;

    /// <summary>
    /// These flags hold the mode applied on the previous update, so changes can be detected against
    /// the new request.
    /// </summary>
    private bool isVisualEffectsActiveHDR = false;
    private bool isVisualEffectsActiveBlur = false;

    private bool canUseBloomEffect = false;
    private bool canUseTonemappingEffect = false;
    private bool canUseBlurEffect = false;

    /// <summary>
    /// Set in Awake, so Instance returns null until the component has woken.
    /// </summary>
    private static CamerasEffectsManager instance;

    public Material simpleMat;

    public List<Camera> mainCameras = new List<Camera>();
    public List<Camera> preBlurCameras = new List<Camera>();

	public CamerasEffectsManager ()
	{
	}
	
	/// <summary>
	/// All three capability flags are set to false, so the blur path stays unavailable until
	/// something else sets canUseBlurEffect.
	/// </summary>
	public void CheckVisualEffectSupport()
	{
        canUseBloomEffect = false;
        canUseTonemappingEffect = false;
        canUseBlurEffect = false;
    }

    public void UpdateVisualEffectSupport ()
    {
        // activateHDR is fixed at false here, which leaves blur as the only mode that can become
        // active.
        bool activateHDR = false;
        bool activateBlur = !activateHDR && FeaturesAvailability.UseBlur > 0 && canUseBlurEffect;

        // Textures for a mode that is switching off are released first, before the cameras are
        // reconfigured.
        if (!activateHDR && isVisualEffectsActiveHDR)
        {
            DisableHDREffects();
        }

        if (!activateBlur && isVisualEffectsActiveBlur)
        {
            DisableBlurEffects();
        }

        // Cameras are toggled only when moving between "some effect on" and "all effects off"; a
        // change from one effect to another leaves them as they are.
        if ((activateHDR || activateBlur) != (isVisualEffectsActiveHDR || isVisualEffectsActiveBlur))
        {
            if (activateHDR || activateBlur)
            {
                EnableEffects();
            }
            else
            {
                DisableAllEffects();
            }
        }

        isVisualEffectsActiveBlur = activateBlur;
        isVisualEffectsActiveHDR = activateHDR;
    }

    public static CamerasEffectsManager Instance
    {
        get
        {
            return instance;
        }
    }

    /// <summary>
    /// Determines whether HDR rendering is supported.
    /// </summary>
    public static bool HDRSupported
    {
        get
        {
            return SystemInfo.SupportsRenderTextureFormat(RenderTextureFormat.ARGBHalf);
        }
    }

    private void Awake()
    {
        instance = this;
        CheckVisualEffectSupport();
    }
    
    // Update is called once per frame
    void Update ()
    {
        UpdateVisualEffectSupport();
	}

    /// <summary>
    /// The cameras are disabled so Unity stops rendering them automatically, since OnPreRender
    /// renders them manually instead. Sorting by depth makes lower-depth cameras render first, and
    /// BLUR_ON is enabled for shaders.
    /// </summary>
    private void EnableEffects()
    {
        foreach (Camera cam in mainCameras)
        {
            cam.enabled = false;
        }

        foreach (Camera cam in preBlurCameras)
        {
            cam.enabled = false;
        }

        mainCameras.Sort((x, y) => x.depth.CompareTo(y.depth));
        preBlurCameras.Sort((x, y) => x.depth.CompareTo(y.depth));

        Shader.EnableKeyword("BLUR_ON");
    }

    private void DisableHDREffects()
    {
        // rtLDR is released without its own check because it is only ever allocated alongside
        // rtHDR.
        if (rtHDR != null)
        {
            RenderTexture.ReleaseTemporary(rtHDR);
            RenderTexture.ReleaseTemporary(rtLDR);

            rtHDR = null;
            rtLDR = null;
        }
    }

    private void DisableBlurEffects()
    {
        if (rt != null)
        {
            RenderTexture.ReleaseTemporary(rt);

            rt = null;
        }
    }

    /// <summary>
    /// Each camera is re-enabled and its target texture is cleared so it draws straight to the
    /// screen again. The null checks skip cameras that have been destroyed but are still listed.
    /// </summary>
    private void DisableAllEffects()
    {
        foreach (Camera cam in mainCameras)
        {
            if (cam != null)
            {
                cam.enabled = true;
                cam.targetTexture = null;
            }
        }

        foreach (Camera cam in preBlurCameras)
        {
            if (cam != null)
            {
                cam.enabled = true;
                cam.targetTexture = null;
            }
        }

        Shader.DisableKeyword("BLUR_ON");
    }

    private void RenderCamerasOnlyBlur()
    {
        int width = Screen.width;
        int height = Screen.height;

        // The texture is reallocated when the screen size changes and reused otherwise.
        if (rt != null)
        {
            if (width != rt.width || height != rt.height)
            {
                RenderTexture.ReleaseTemporary(rt);
                rt = RenderTexture.GetTemporary(width, height, 24);
            }
        }
        else
        {
            rt = RenderTexture.GetTemporary(width, height, 24);
        }

        rt.DiscardContents(true, true);
        rt.DiscardContents();

        foreach (Camera cam in mainCameras)
        {
            cam.targetTexture = rt;
            cam.Render();
        }

        Rect fullscreenRect = new Rect(0, 0, width, height);
        // A pre-blur camera whose pixel rect is smaller than the screen is first rendered at full
        // viewport into a texture of its own pixel size. That texture is then drawn as a quad at
        // the camera's original rect on top of rt.
        foreach (Camera cam in preBlurCameras)
        {
            if (cam.pixelRect != fullscreenRect)
            {
                RenderTexture rttex = RenderTexture.GetTemporary(cam.pixelWidth, cam.pixelHeight, 0);
                rttex.DiscardContents(true, false);

                Rect originalRect = cam.pixelRect;
                Rect originalViewportRect = cam.rect;
                // The viewport rect is saved and restored around the render, so the camera's
                // on-screen layout is unchanged afterwards.
                cam.rect = new Rect(0, 0, 1, 1);
                cam.targetTexture = rttex;
                cam.Render();
                cam.rect = originalViewportRect;
                cam.targetTexture = null;

                Graphics.SetRenderTarget(rt.colorBuffer, rt.depthBuffer);
                GL.PushMatrix();
                // Pixel-space projection, so the original pixelRect can be used directly as the
                // quad's coordinates.
                GL.LoadPixelMatrix(0, width, 0, height);
                simpleMat.mainTexture = rttex;
                simpleMat.SetPass(0);

                GLExt.DrawQuad(originalRect);

                GL.PopMatrix();

                RenderTexture.ReleaseTemporary(rttex);
            }
            else
            {
                // A full-screen camera renders directly into rt's colour and depth buffers, so it
                // depth-tests against what the main cameras drew.
                cam.SetTargetBuffers(rt.colorBuffer, rt.depthBuffer);
                cam.Render();
                cam.targetTexture = null;
            }
        }

        // A null destination blits to the screen.
        Graphics.Blit(rt, null);

        if (canUseBlurEffect)
        {
            Shader.SetGlobalTexture("_BluredTargetTexture", rt);
        }
    }

    /// <summary>
    /// Works like RenderCamerasOnlyBlur, but the main cameras render into a half-float HDR texture.
    /// Pre-blur cameras draw into the LDR colour buffer while sharing the HDR depth buffer, and the
    /// LDR texture is what is blitted and published.
    /// </summary>
    private void RenderCameras()
    {
        int width = Screen.width;
        int height = Screen.height;

        if (rtHDR != null)
        {
            if (width != rtHDR.width || height != rtHDR.height)
            {
                RenderTexture.ReleaseTemporary(rtHDR);
                RenderTexture.ReleaseTemporary(rtLDR);

                rtHDR = RenderTexture.GetTemporary(width, height, 24, RenderTextureFormat.ARGBHalf);
                rtLDR = RenderTexture.GetTemporary(width, height, 0);
            }
        }
        else
        {
            rtHDR = RenderTexture.GetTemporary(width, height, 24, RenderTextureFormat.ARGBHalf);
            rtLDR = RenderTexture.GetTemporary(width, height, 0);
        }

        rtHDR.DiscardContents(true, true);
        rtLDR.DiscardContents();

        foreach (Camera cam in mainCameras)
        {
            cam.targetTexture = rtHDR;
            cam.Render();
        }

        Rect fullscreenRect = new Rect(0, 0, width, height);
        foreach (Camera cam in preBlurCameras)
        {
            if (cam.pixelRect != fullscreenRect)
            {
                RenderTexture rttex = RenderTexture.GetTemporary(cam.pixelWidth, cam.pixelHeight, 0);
                rttex.DiscardContents();

                Rect originalRect = cam.pixelRect;
                Rect originalViewportRect = cam.rect;
                cam.rect = new Rect(0, 0, 1, 1);
                cam.targetTexture = rttex;
                cam.Render();
                cam.rect = originalViewportRect;
                cam.targetTexture = null;

                Graphics.SetRenderTarget(rtLDR.colorBuffer, rtHDR.depthBuffer);
                GL.PushMatrix();
                GL.LoadPixelMatrix(0, width, 0, height);
                simpleMat.mainTexture = rttex;
                simpleMat.SetPass(0);

                GLExt.DrawQuad(originalRect);

                GL.PopMatrix();

                RenderTexture.ReleaseTemporary(rttex);
            }
            else
            {
                cam.SetTargetBuffers(rtLDR.colorBuffer, rtHDR.depthBuffer);
                cam.Render();
                cam.targetTexture = null;
            }
        }

        Graphics.Blit(rtLDR, null);

        if (canUseBlurEffect)
        {
            Shader.SetGlobalTexture("_BluredTargetTexture", rtLDR);
        }
    }

    /// <summary>
    /// HDR takes precedence; the blur-only path runs only when HDR is off.
    /// </summary>
    private void OnPreRender()
    {
        if (isVisualEffectsActiveHDR)
        {
            RenderCameras();
        }
        else
        {
            if (isVisualEffectsActiveBlur)
            {
                RenderCamerasOnlyBlur();
            }
        }
    }

    public void AddMainCamera(Camera camera)
    {
        // While effects are on, the manager renders this camera, so Unity must not render it as
        // well; otherwise EnableEffects disables it later. The list is re-sorted so depth order
        // holds after every add.
        if (isVisualEffectsActiveHDR || isVisualEffectsActiveBlur)
            camera.enabled = false;
        mainCameras.Add(camera);
        mainCameras.Sort((x, y) => x.depth.CompareTo(y.depth));
    }

    /// <summary>
    /// Re-enabled so Unity renders it automatically once the manager no longer manages it.
    /// </summary>
    public void RemoveMainCamera (Camera camera)
    {
        camera.enabled = true;
        mainCameras.Remove(camera);
    }

    /// <summary>
    /// Keeps the list in depth order after every add, matching the order EnableEffects establishes.
    /// </summary>
    public void AddPreBlurCamera(Camera camera)
    {
        preBlurCameras.Add(camera);
        preBlurCameras.Sort((x, y) => x.depth.CompareTo(y.depth));
    }

    public void RemovePreBlurCamera(Camera camera)
    {
        preBlurCameras.Remove(camera);
    }
}
