using UnityEngine;


[AddComponentMenu("Image Effects IOS/Sun Surface Effect")]
public class SunSurfaceEffect : MonoBehaviour
{

    #region - variables -

    public Shader maskShader;
    //apply bloom
    public Shader screenBlendShader;
    private Material m_ScreenBlendMaterial;
    public Shader blurShader;
    private Material m_BlurMaterial;
    public Shader downsampleShader;
    private Material m_DownsampleMaterial;
    // suns SHAFT (
    // public shaft
    public Transform sunTransform;
    public Shader sunShaftsShader;
    private Material m_SunShaftsMaterial;
    private Camera shaderCamera;

    public bool enableShaft = false;

    public Texture2D tex;
    /// <summary>
    /// optimize your perfom
    /// </summary>
    public float downsample = 1f;
    /// <summary>
    /// how match times of blur
    /// </summary>
    public int blurIterations = 3;      // about 3
    /// <summary>
    /// how match range of blur
    /// </summary>
    public float blurSpread = 0.3f;
    /// <summary>
    /// while blur picture size * 1/blurQualit，min 1，usually 4.
    /// </summary>
    public int bloorQuality = 4;
    /// <summary>
    /// glow合成时的颜色
    /// </summary>
    public Color glowTint = new Color(255f / 255f, 173 / 255f, 82 / 255f, 80f / 255f);    // default light 
    /// <summary>
    /// times of suns shaft blur
    /// </summary>
    // blur course
    public int radialBlurIterations = 2;
    /// <summary>
    ///  suns shaft's color 
    /// </summary>
    public Color sunColor = Color.white;
    /// <summary>
    /// where blur range(2 is a empart optimunm point)
    /// </summary>
    public float sunShaftBlurRadius = 2.5f;
    /// <summary>
    /// intensity
    /// </summary>
    public float sunShaftIntensity = 1.15f;
    /// <summary>
    /// the distance of sun and camera
    /// </summary>
    public float maxRadius = 0.75f;
    /// <summary>
    /// disable or not
    /// </summary>
    public bool enableBlur = true;
    private Camera thisCamera;

    #endregion

    #region - methods -
    protected Material screenBlendMaterial
    {
        get
        {
            if (m_ScreenBlendMaterial == null)
            {
                m_ScreenBlendMaterial = new Material(screenBlendShader);
            }
            return m_ScreenBlendMaterial;
        }
    }
    protected Material blurMaterial
    {
        get
        {
            if (m_BlurMaterial == null)
            {
                m_BlurMaterial = new Material(blurShader);
            }
            return m_BlurMaterial;
        }
    }
    protected Material downsampleMaterial
    {
        get
        {
            if (m_DownsampleMaterial == null)
            {
                m_DownsampleMaterial = new Material(downsampleShader);
            }
            return m_DownsampleMaterial;
        }
    }

    protected Material sunShaftsMaterial
    {
        get
        {
            if (m_SunShaftsMaterial == null)
            {
                m_SunShaftsMaterial = new Material(sunShaftsShader);
            }
            return m_SunShaftsMaterial;
        }
    }
    #endregion
    #region - Public -

    public void FourTapCone(RenderTexture source, RenderTexture dest, int iteration, Material bm)
    {
        // The offset widens with each pass. With spread 0.3 the third pass (iteration 2) has
        // 0.5 + 0.6 = 1.1, giving taps at (±1.1, ±1.1).
        float off = 0.5f + iteration * blurSpread;

        // Tells Unity that drawing over unrestored contents is intended, which suppresses its
        // restore warning.
        dest.MarkRestoreExpected();
        Graphics.BlitMultiTap(source, dest, bm, new Vector2(off, off), new Vector2(-off, off), new Vector2(off, -off), new Vector2(-off, -off));
    }

    // downsample the source then we draw to rt_h

    private void DownSample4x(RenderTexture source, RenderTexture dest)
    {
        // Alpha is quartered for the downsample. The default tint alpha of 80/255 becomes about
        // 0.078.
        downsampleMaterial.color = new Color(glowTint.r, glowTint.g, glowTint.b, glowTint.a / 4.0f);
        Graphics.Blit(source, dest, downsampleMaterial);
    }

    /// <summary>
    /// Materials are recreated lazily by the getters after re-enabling.
    /// </summary>
    void OnDisable()
    {
        if (m_ScreenBlendMaterial)
        {
            DestroyImmediate(m_ScreenBlendMaterial);
            m_ScreenBlendMaterial = null;
        }

        if (m_BlurMaterial)
        {
            DestroyImmediate(m_BlurMaterial);
            m_BlurMaterial = null;
        }

        if (m_DownsampleMaterial)
        {
            DestroyImmediate(m_DownsampleMaterial);
            m_DownsampleMaterial = null;
        }

        if (m_SunShaftsMaterial)
        {
            DestroyImmediate(m_SunShaftsMaterial);
            m_SunShaftsMaterial = null;
        }
        if (shaderCamera)
        {
            DestroyImmediate(shaderCamera.gameObject);
            shaderCamera = null;
        }
    }

    // after render scene ,we use the low picture to make a new glow effect
    // 在场景渲染后，使用低分辨率图片生成一张新的glow
    void OnPostRender()
    {
        if (thisCamera == null)
        {
            thisCamera = GetComponent<Camera>();
        }
        CameraViewPortFix viewPortFix = this.gameObject.GetComponent<CameraViewPortFix>();
        // A stereo half is recognised only when CameraViewPortFix is present and the object name
        // ends in Left or Right.
        bool isLeft = viewPortFix != null && this.gameObject.name.EndsWith("Left");
        bool isRight = viewPortFix != null && this.gameObject.name.EndsWith("Right");

        // rt_h is the source picture, we need to downsample it, to make a new smaller picture
        // we could set somthing in it  and draw to screen
        RenderTexture rt_h = RenderTexture.GetTemporary((int)(thisCamera.pixelWidth / downsample), (int)(thisCamera.pixelHeight / downsample), 16);

        //Copy the scene
        if (!shaderCamera)
        {
            shaderCamera = new GameObject("ShaderCamera").AddComponent<Camera>();
            // Disabled so it renders only through the explicit RenderWithShader calls. It is
            // destroyed in OnDisable.
            shaderCamera.enabled = false;
        }
        Camera tempCam = shaderCamera;
        // CopyFrom is followed by overrides. The projection matrix is set explicitly so this
        // camera's own matrix is kept.
        tempCam.CopyFrom(thisCamera);
        tempCam.backgroundColor = new Color(0, 0, 0, 0);
        tempCam.clearFlags = CameraClearFlags.SolidColor;
        tempCam.targetTexture = rt_h;
        tempCam.projectionMatrix = thisCamera.projectionMatrix;
        if (isLeft || isRight)
        {
            Shader shader = Shader.Find("Unlit/Black");
            tempCam.RenderWithShader(shader, "RenderType");
        }
        if (isLeft)
            tempCam.rect = new Rect(0, 0, 0.5f, 1);
        else if (isRight)
            tempCam.rect = new Rect(0.5f, 0, 0.5f, 1);
        else
            tempCam.rect = new Rect(0, 0, 1, 1);

        // A null target makes the blits below write to the screen.
        RenderTexture targetTex = null;
        if (thisCamera.targetTexture)
        {
            targetTex = thisCamera.targetTexture;
        }

        // Replacement by RenderType tag draws only objects whose tag has a matching subshader in
        // maskShader. The clear is transparent black.
        tempCam.RenderWithShader(maskShader, "RenderType");

        // bwidth and hight is used to make a new smaller picture
        // its size must smaller then source, 
        int bwidth = rt_h.width / bloorQuality;
        int bheight = rt_h.height / bloorQuality;

        // rt_rgbm is a smaller size picture than rt_h
        // after downsample from rt_h, we draw it to rt_rgbm
        RenderTexture rt_rgbm1 = RenderTexture.GetTemporary(bwidth, bheight, 0, RenderTextureFormat.ARGB32);
        RenderTexture rt_rgbm2 = RenderTexture.GetTemporary(bwidth, bheight, 0, RenderTextureFormat.ARGB32);


        // glow
        if (enableBlur)
        {
            // Clamped back into the public field, so values above 30 are stored as 30.
            blurIterations = Mathf.Clamp(blurIterations, 0, 30);
            blurMaterial.color = glowTint;
            DownSample4x(rt_h, rt_rgbm1);
            // Ping-pong between the two textures. After the loop, flip true means rt_rgbm1 holds
            // the latest result (including zero iterations, where it holds the downsample) and
            // false means rt_rgbm2.
            bool flip = true;
            for (int i = 0; i < blurIterations; i++)
            {
                if (flip)
                {
                    FourTapCone(rt_rgbm1, rt_rgbm2, i, blurMaterial);
                }
                else
                {
                    FourTapCone(rt_rgbm2, rt_rgbm1, i, blurMaterial);
                }
                flip = !flip;
            }
            if (targetTex != null)
            {
                targetTex.MarkRestoreExpected();
            }
            // Each eye switches to the opposite half and renders black over it in the final glow
            // texture, so only its own half adds glow.
            if (isLeft)
                tempCam.rect = new Rect(0.5f, 0, 0.5f, 1);
            if (isRight)
                tempCam.rect = new Rect(0, 0, 0.5f, 1);
            if (isLeft || isRight)
            {
                tempCam.targetTexture = flip ? rt_rgbm1 : rt_rgbm2;
                Shader shader = Shader.Find("Unlit/Black");
                tempCam.RenderWithShader(shader, "RenderType");
            }
            if (flip)
            {
                Graphics.Blit(rt_rgbm1, targetTex, screenBlendMaterial, 1);
            }
            else
            {
                Graphics.Blit(rt_rgbm2, targetTex, screenBlendMaterial, 1);
            }
        }

        //Render Shaft!
        if (enableShaft)
        {
            Vector3 v = thisCamera.WorldToViewportPoint(sunTransform.position);
            // Maps the sun's viewport x into this eye's half of the shared target. For x = 0.4,
            // the left eye gets 0.2 and the right eye gets 0.7.
            if (isLeft)
                v.Scale(new Vector3(0.5f, 1, 1));
            if (isRight)
            {
                v.Scale(new Vector3(0.5f, 1, 1));
                v += new Vector3(0.5f, 0, 0);
            }

            // this blur raduis deends on the picture's long side
            float pictureBlurRaduis = 768;
            float radius = sunShaftBlurRadius * (1.0f / pictureBlurRaduis);
            sunShaftsMaterial.SetVector("_BlurRadius4", new Vector4(radius, radius, 0, 0));
            sunShaftsMaterial.SetVector("_SunPosition", new Vector4(v.x, v.y, v.z, maxRadius));
            for (int it2 = 0; it2 < radialBlurIterations; it2++)
            {
                // The first pass reads the mask in rt_h. Later passes continue from the previous
                // iteration's rt_rgbm2.
                RenderTexture targetRadicalBlur = it2 == 0 ? rt_h : rt_rgbm2;

                rt_rgbm1.MarkRestoreExpected();
                Graphics.Blit(targetRadicalBlur, rt_rgbm1, sunShaftsMaterial, 1);

                // The radius grows each pass, and the value set last in one iteration is used by
                // the next iteration's first blit. With a radius of 2.5: 15/768 ≈ 0.020, then
                // 30/768 ≈ 0.039, then 45/768 ≈ 0.059.
                radius = sunShaftBlurRadius * (((it2 * 2f + 1f) * 6f)) / pictureBlurRaduis;
                sunShaftsMaterial.SetVector("_BlurRadius4", new Vector4(radius, radius, 0, 0));

                rt_rgbm2.MarkRestoreExpected();
                Graphics.Blit(rt_rgbm1, rt_rgbm2, sunShaftsMaterial, 1);

                radius = sunShaftBlurRadius * (((it2 * 2f + 2f) * 6f)) / pictureBlurRaduis;
                sunShaftsMaterial.SetVector("_BlurRadius4", new Vector4(radius, radius, 0, 0));
            }

            // A negative z means the sun is behind the camera, so a zero colour removes the
            // shafts.
            if (v.z >= 0.0)
            {
                screenBlendMaterial.SetVector("_SunColor", new Vector4(sunColor.r, sunColor.g, sunColor.b, sunColor.a) * sunShaftIntensity);
            }
            else
            {
                screenBlendMaterial.SetVector("_SunColor", Vector4.zero);
            }
            screenBlendMaterial.SetTexture("_ColorBuffer", rt_rgbm2);
            screenBlendMaterial.SetTexture("_DepthBuffer", rt_h);
            if (targetTex != null)
            {
                targetTex.MarkRestoreExpected();
            }
            if (isLeft)
                tempCam.rect = new Rect(0.5f, 0, 0.5f, 1);
            if (isRight)
                tempCam.rect = new Rect(0, 0, 0.5f, 1);
            if (isLeft || isRight)
            {
                tempCam.targetTexture = rt_rgbm2;
                Shader shader = Shader.Find("Unlit/Black");
                tempCam.RenderWithShader(shader, "RenderType");
            }
            Graphics.Blit(rt_rgbm2, targetTex, screenBlendMaterial, 2);//last,we send rt_rgb to rt_h
        }

        // The helper camera lets go of its target before the textures go back to the pool.
        tempCam.targetTexture = null;
        RenderTexture.ReleaseTemporary(rt_h);  // rt_h can not release earlier then rt_rgbm

        RenderTexture.ReleaseTemporary(rt_rgbm1);
        RenderTexture.ReleaseTemporary(rt_rgbm2);

        // Restores this eye's viewport from CameraViewPortFix after the full-target blits.
        if (isLeft || isRight)
            GL.Viewport(viewPortFix.rect);
    }
    #endregion
}
