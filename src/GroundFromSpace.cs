/*
 * Feeds a ground shader with atmospheric-scattering parameters for the sphere this component is
 * on. Start fills any unset references by looking them up in the scene. Every Update rebuilds the
 * radii, scale factors and wavelength terms from the public settings and the object's x scale. It
 * then writes them, along with the camera distance and light direction, into the renderer's shared
 * material.
 */
using UnityEngine;

public class GroundFromSpace : MonoBehaviour
{
    public Color waveLength = new Color(0.65f, 0.57f, 0.475f, 1.0f);
    public float ESun = 12.0f;
    public float Kr = 0.0025f;
    public float Km = 0.0015f;
    public float scaleDepth = 0.25f;
    public float samples = 2;
    public float g = -0.95f;
    public float heightCoef = 1.03f;

    public Transform mainCamera;
    public Transform mainLight;
    public Renderer thisRenderer;

    private float scale;
    private float scaleOverScaleDepth;
    private float outerRadius;
    private float innerRadius;
    private float cameraHeight;
    private float cameraHeight2;
    private float outerRadius2;
    private float innerRadius2;
    private float KrESun;
    private float KmESun;
    private float Kr4PI;
    private float Km4PI;
    private float g2;

    // Use this for initialization
    void Start()
    {
        if (mainCamera == null)
        {
            // These fallbacks run only for fields left empty in the Inspector and find the objects
            // by their scene name.
            mainCamera = GameObject.Find("CameraManager").GetComponent<CameraManager>().MainCamera.transform;
        }
        if (mainLight == null)
        {
            mainLight = GameObject.Find("SunLight").transform;
        }
        if (thisRenderer == null)
        {
            thisRenderer = GetComponent<Renderer>();
        }
    }

    // Update is called once per frame
    void Update()
    {
        // The radii follow the x scale only. Example: an x scale of 100 with heightCoef 1.03 gives
        // outer 103, inner 100, scale = 1 / 3 ≈ 0.333 and scaleOverScaleDepth ≈ 1.333.
        outerRadius = heightCoef * transform.lossyScale.x;
        innerRadius = transform.lossyScale.x;
        outerRadius2 = outerRadius * outerRadius;
        scale = 1.0f / (outerRadius - innerRadius);
        scaleOverScaleDepth = scale / scaleDepth;
        KrESun = Kr * ESun;
        KmESun = Km * ESun;
        Kr4PI = Kr * 4.0f * Mathf.PI;
        Km4PI = Km * 4.0f * Mathf.PI;
        // This is the squared distance from the sphere centre to the camera; the shader receives
        // it without a square root.
        cameraHeight2 = (mainCamera.position - transform.position).sqrMagnitude;
        // The light direction is turned into the object's local space, so rotating the sphere
        // changes the value sent.
        var vec = transform.InverseTransformDirection((mainLight.position - transform.position).normalized);
        // sharedMaterial is the material shared by every renderer that uses it, so these values
        // reach all of them.
        thisRenderer.sharedMaterial.SetVector("_Light", new Vector4(vec.x, vec.y, vec.z, 0f));
        thisRenderer.sharedMaterial.SetFloat("_CameraHeight2", cameraHeight2);
        thisRenderer.sharedMaterial.SetFloat("_OuterRadius", outerRadius);
        thisRenderer.sharedMaterial.SetFloat("_OuterRadius2", outerRadius2);
        thisRenderer.sharedMaterial.SetFloat("_InnerRadius", innerRadius);
        // Each colour channel is weighted by 1 / wavelength^4, so 0.65 gives about 5.6. The fourth
        // component uses a fixed 0.5 instead.
        thisRenderer.sharedMaterial.SetColor("_InvWaveLengthESun", new Vector4(
            inversePow(waveLength[0], 4) * KrESun + KmESun,
            inversePow(waveLength[1], 4) * KrESun + KmESun,
            inversePow(waveLength[2], 4) * KrESun + KmESun,
            0.5f * KrESun + KmESun));
        thisRenderer.sharedMaterial.SetColor("_InvWaveLength4PI", new Vector4(
            inversePow(waveLength[0], 4) * Kr4PI + Km4PI,
            inversePow(waveLength[1], 4) * Kr4PI + Km4PI,
            inversePow(waveLength[2], 4) * Kr4PI + Km4PI,
            0.5f * Kr4PI + Km4PI));
        thisRenderer.sharedMaterial.SetFloat("_Scale", scale);
        thisRenderer.sharedMaterial.SetFloat("_ScaleDepth", scaleDepth);
        thisRenderer.sharedMaterial.SetFloat("_ScaleOverScaleDepth", scaleOverScaleDepth);
        thisRenderer.sharedMaterial.SetFloat("_UnityOldScale", transform.lossyScale.x);
    }

    float inversePow(float f, int p)
    {
        return 1f / Mathf.Pow(f, p);
    }
}
