/*
 * Keeps the screen status in States in step with how many displays are connected and with the
 * mirroring flag, and builds or removes a pair of cameras that draw to a second display. The
 * static constructor subscribes to Unity display updates and to three States events, then runs
 * three of the handlers once so the status and display mode are set before any event fires. When
 * the status becomes External, HandleScreenStatusChanged activates the second display, creates the
 * cameras and a shared render texture, and raises ExternalScreenChanged(true). Any other status
 * destroys them and raises ExternalScreenChanged(false). The ConvertPosition helpers need that
 * texture and the device camera to exist.
 */
using Evrerel.SolarWalk;
using UnityEngine;

public static class ExternalScreenManager
{
    public static RenderTexture externalTexture;
    public static Camera externalCamera;
    public static Camera deviceCamera;
    public static CameraRenderTexture externalTextureScript;
    public static CameraRenderTexture deviceTextureScript;

    /// <summary>
    /// A 1x1 render texture with a 24-bit depth buffer. DisableExternalCameras points both cameras
    /// at it so they stop writing into a display's buffers before they are destroyed.
    /// </summary>
    private static RenderTexture dummy;

    static ExternalScreenManager()
    {
        dummy = new RenderTexture(1, 1, 24);

        Display.onDisplaysUpdated += HandleUnityDisplaysChanged;
        States.OnMirroringChanged += HandleMirroringChanged;
        States.OnScreenStatusChanged += HandleScreenStatusChanged;
        States.OnDisplayModeChanged += HandleDisplayModeChanged;

        // HandleScreenStatusChanged is not called here. It runs only through
        // States.OnScreenStatusChanged, so no cameras are created in this constructor.
        HandleUnityDisplaysChanged();
        HandleMirroringChanged();
        HandleDisplayModeChanged();
    }

    /// <summary>
    /// DisplaysChanged carries HasMultipleDisplays. ExternalScreenChanged carries true after the
    /// cameras are enabled and false after they are torn down.
    /// </summary>
    public static event System.Action<bool> DisplaysChanged;
    public static event System.Action<bool> ExternalScreenChanged;

    private static void HandleScreenStatusChanged()
    {
        Debug.Log($"HandleScreenStatusChanged screenStatus = {States.screenStatus}, displayMode = {States.displayMode}");
        // Primary and Mirroring both count as "not External" here. Either one removes the cameras
        // and texture.
        if (States.screenStatus != ScreenStatus.External)
        {
            DisableExternalCameras();

            if (States.displayMode == States.DisplayMode.StereoTV)
            {
                // stereo mode requires external screen
                States.displayMode = States.DisplayMode.Plain;
            }
        }
        else
        {
            if (Display.displays.Length > 1)
            {
                Display.displays[1].Activate();
            }
            EnableExternalCameras();
        }
    }

    private static void HandleMirroringChanged()
    {
        // Status rule: a single display gives Primary. Two or more displays give Mirroring when
        // States.isMirroring is set, and External otherwise.
        States.screenStatus =
            HasMultipleDisplays ?
                (States.isMirroring ? ScreenStatus.Mirroring : ScreenStatus.External) :
                ScreenStatus.Primary;
    }

    private static void HandleUnityDisplaysChanged()
    {
        // The event is raised before screenStatus is recomputed, so subscribers still see the
        // previous status when it fires.
        DisplaysChanged.Raise(HasMultipleDisplays);
        States.screenStatus =
            HasMultipleDisplays ?
                (States.isMirroring ? ScreenStatus.Mirroring : ScreenStatus.External) :
                ScreenStatus.Primary;
    }

    private static void HandleDisplayModeChanged()
    {
        Debug.Log("ExternalScreenManager HandleDisplayModeChanged");
        // This is the same guard as in HandleScreenStatusChanged, applied when the mode changes.
        // Picking StereoTV while the status is not External reverts the mode to Plain.
        if (States.screenStatus != ScreenStatus.External && States.displayMode == States.DisplayMode.StereoTV)
        {
            // stereo mode requires external screen
            States.displayMode = States.DisplayMode.Plain;
        }
    }

    public static bool HasExternalTexture => externalTexture != null;
    public static bool HasMultipleDisplays => Display.displays.Length > 1;

    #region Cameras & Render Textures

    /// <summary>
    /// Reuses any texture or camera that already exists, so repeated calls create no duplicates.
    /// Both camera scripts get the same externalTexture. The texture takes its size from the second
    /// display's rendering resolution.
    /// </summary>
    private static void EnableExternalCameras()
    {
        Debug.Log("Enable external cameras, external texture is " + (externalTexture == null ? " NULL" : "NOT NULL"));

        Display mainDisplay = Display.main;
        Display externalDisplay = Display.displays[1];

        if (externalTexture == null)
        {
            externalTexture = new RenderTexture(externalDisplay.renderingWidth, externalDisplay.renderingHeight, 24, RenderTextureFormat.Default);
        }
        // This runs on every call, including when the texture already existed.
        Object.DontDestroyOnLoad(externalTexture);

        if (deviceCamera == null)
        {
            deviceCamera = new GameObject("DeviceCamera", typeof(Camera)).GetComponent<Camera>();
            Object.DontDestroyOnLoad(deviceCamera);
            deviceTextureScript = deviceCamera.gameObject.AddComponent<CameraRenderTexture>();
        }
        if (externalCamera == null)
        {
            externalCamera = new GameObject("ExternalCamera", typeof(Camera)).GetComponent<Camera>();
            Object.DontDestroyOnLoad(externalCamera);
            externalTextureScript = externalCamera.gameObject.AddComponent<CameraRenderTexture>();
        }

        // The external camera writes straight into the second display's buffers and clears to
        // yellow. Its depth of 100 makes it render after cameras with lower depth. The device
        // camera below renders to the main display at depth 19 and clears to black.
        if (externalCamera != null)
        {
            externalCamera.SetTargetBuffers(externalDisplay.colorBuffer, externalDisplay.depthBuffer);
            externalTextureScript.activeTexture = externalTexture;
            externalCamera.clearFlags = CameraClearFlags.SolidColor;
            externalCamera.backgroundColor = Color.yellow;
            externalCamera.depth = 100f;
        }
        if (deviceCamera != null)
        {
            deviceCamera.SetTargetBuffers(mainDisplay.colorBuffer, mainDisplay.depthBuffer);
            deviceTextureScript.activeTexture = externalTexture;
            deviceCamera.clearFlags = CameraClearFlags.SolidColor;
            deviceCamera.backgroundColor = Color.black;
            deviceCamera.depth = 19f;
        }

        ExternalScreenChanged.Raise(true);
    }

    /// <summary>
    /// Cameras are first pointed at the dummy target and then destroyed with the texture. The
    /// fields are nulled so the next EnableExternalCameras builds fresh objects.
    /// </summary>
    private static void DisableExternalCameras()
    {
        Debug.Log("Disable external cameras, external texture is " + (externalTexture == null ? " NULL" : "NOT NULL"));

        if (externalCamera != null)
        {
            externalCamera.SetTargetBuffers(dummy.colorBuffer, dummy.depthBuffer);
            externalCamera.depth = 100f;
        }
        if (deviceCamera != null)
        {
            deviceCamera.SetTargetBuffers(dummy.colorBuffer, dummy.depthBuffer);
            deviceCamera.depth = 19f;
        }

        if (deviceCamera != null && deviceCamera.gameObject != null)
        {
            // The script reference is cleared because the script sits on the same game object that
            // is destroyed next.
            deviceTextureScript = null;
            Object.DestroyImmediate(deviceCamera.gameObject);
            deviceCamera = null;
        }
        if (externalCamera != null && externalCamera.gameObject != null)
        {
            externalTextureScript = null;
            Object.DestroyImmediate(externalCamera.gameObject);
            externalCamera = null;
        }

        if (externalTexture != null)
        {
            Object.DestroyImmediate(externalTexture);
            externalTexture = null;
        }

        ExternalScreenChanged.Raise(false);
    }

    #endregion

    #region Convert Positions

    /// <summary>
    /// Maps a pixel position on the device camera to a pixel position in the external texture. One
    /// axis is matched by scale and the other is centred with an offset. Example: texture
    /// 1920x1080, device 1024x768. The texture aspect 1.78 exceeds 1.33, so deltaX = (1920*768/1080
    /// - 1024)/2 = 170.67 and stretch = 1080/768 = 1.40625. Device x 0 then maps to 240 and device
    /// x 1024 maps to 1680.
    /// </summary>
    public static Vector2 ConvertPosition(Vector2 v)
    {
        float imageWidth = externalTexture.width;
        float imageHeight = externalTexture.height;
        float imageAspect = imageWidth / imageHeight;

        float deltaX = 0, deltaY = 0;
        float stretch;
        // When the texture aspect is larger, heights are matched and the horizontal offset is
        // applied. Otherwise widths are matched and the offset goes on y.
        if (imageAspect > deviceCamera.aspect)
        {
            // TALL image
            deltaX = (imageWidth * deviceCamera.pixelHeight / imageHeight - deviceCamera.pixelWidth) / 2f;
            stretch = imageHeight / deviceCamera.pixelHeight;
        }
        else
        {
            // WIDE image
            deltaY = (imageHeight * deviceCamera.pixelWidth / imageWidth - deviceCamera.pixelHeight) / 2f;
            stretch = imageWidth / deviceCamera.pixelWidth;
        }

        return new Vector2((v.x + deltaX) * stretch, (v.y + deltaY) * stretch);
    }

    /// <summary>
    /// Normalises v by the device camera's pixel size, adds an offset derived from the two aspect
    /// ratios, then scales by the texture size. Example: texture 1920x1080 and device 1024x768 give
    /// normalizedX = (0.5 - 1.333/1.778)/4 = -0.0625. So the device centre (512, 384) maps to
    /// (0.4375*1920, 0.5*1080) = (840, 540).
    /// </summary>
    public static Vector2 ConvertPositionForStereo(Vector2 v)
    {
        float imageWidth = externalTexture.width;
        float imageHeight = externalTexture.height;
        float imageAspect = imageWidth / imageHeight;

        Vector2 normalizedPos = new Vector2(v.x / deviceCamera.pixelWidth, v.y / deviceCamera.pixelHeight);

        float normalizedX = 0, normalizedY = 0;

        if (imageAspect > deviceCamera.aspect) //IMAGE TALL
        {
            normalizedX = (0.5f - (deviceCamera.aspect) / imageAspect) / 2f / 2f;
        }
        else //IMAGE WIDE
        {
            normalizedY = (0.5f - (imageAspect) / deviceCamera.aspect) / 2f / 2f;
        }

        return new Vector2((normalizedPos.x + normalizedX) * imageWidth, (normalizedPos.y + normalizedY) * imageHeight);
    }
    #endregion
}
