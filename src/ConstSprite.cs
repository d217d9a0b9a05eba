/*
 * Builds one quad whose size and texture area come from a pixel rectangle of the material's main
 * texture, in edit mode as well as play mode. Awake finds or adds the mesh components, and Start
 * builds the mesh once. Setting IsDirty rebuilds it on the next Update. Material and mesh are set
 * as shared assets, and the quad is written into the filter's existing shared mesh when there is
 * one.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ConstSprite : MonoBehaviour
{
    public int uv_left;
    public int uv_top;
    public int uv_width;
    public int uv_height;
    public float xy_width;

    public Material material;
    public MeshFilter meshFilter;
    public MeshRenderer meshRenderer;

    public bool IsDirty;

    void Awake()
    {

        meshFilter = gameObject.GetComponent<MeshFilter>();
        meshRenderer = gameObject.GetComponent<MeshRenderer>();

        if (meshFilter == null)
        {
            meshFilter = gameObject.AddComponent<MeshFilter>();
        }
        if (meshRenderer == null)
        {
            meshRenderer = gameObject.AddComponent<MeshRenderer>();
        }

        if (material != null)
        {
            meshRenderer.GetComponent<Renderer>().sharedMaterial = material;
        }
    }

    // Use this for initialization
    void Start()
    {
        UpdateMesh();
    }

    public void UpdateMesh()
    {

        // Without a material nothing is built, and any existing mesh stays as it was.
        if (material == null)
        {
            return;
        }

        meshRenderer.GetComponent<Renderer>().sharedMaterial = material;

        // Materials without a _MainTex property fall back to MakeMesh, which takes the uv fields
        // as UV values rather than pixels.
        if (!material.HasProperty("_MainTex"))
        {
            MakeMesh();
            return;
        }

        Texture texture = material.GetTexture("_MainTex");

        // A _MainTex slot with no texture assigned also leaves the mesh untouched.
        if (texture == null)
        {
            return;
        }

        float texWidth = texture.width;
        float texHeight = texture.height;
        float halfXWidth = 0.5f * xy_width;
        // Height keeps the pixel rectangle's aspect: xy_width 2, uv_width 64 and uv_height 32 give
        // half extents 1 and 0.5.
        float halfYWidth = halfXWidth * uv_height / uv_width;

        if (meshFilter.sharedMesh == null)
        {
            meshFilter.sharedMesh = new Mesh();
        }

        Mesh m = meshFilter.sharedMesh;

        m.vertices = new Vector3[] {
                new Vector3( -halfXWidth, -halfYWidth, 0.0f),
                new Vector3( -halfXWidth, +halfYWidth, 0.0f),
                new Vector3( +halfXWidth, -halfYWidth, 0.0f),
                new Vector3( +halfXWidth, +halfYWidth, 0.0f),
            };

        // Pixel rows count from the texture's top while v runs from the bottom, hence the flip: a
        // 256x256 texture with uv_left 32, uv_top 64, uv_width 64 and uv_height 32 gives u 0.125
        // to 0.375 and v 0.625 to 0.75.
        m.uv = new Vector2[] {
                new Vector2(uv_left/texWidth			,(texHeight-uv_height-uv_top)/texHeight),
                new Vector2(uv_left/texWidth			,(texHeight-uv_top)/texHeight),
                new Vector2((uv_left+uv_width)/texWidth		,(texHeight-uv_height-uv_top)/texHeight),
                new Vector2((uv_left+uv_width)/texWidth		,(texHeight-uv_top)/texHeight)
            };

        m.triangles = new int[] { 0, 1, 2, 2, 1, 3 };
        // Bounds are recomputed because the extents change with xy_width and the rectangle.
        m.RecalculateBounds();
    }

    public void MakeMesh()
    {

        if (material == null)
        {
            return;
        }

        meshRenderer.GetComponent<Renderer>().sharedMaterial = material;

        float halfXWidth = 0.5f * xy_width;
        float halfYWidth = halfXWidth * uv_height / uv_width;

        if (meshFilter.sharedMesh == null)
        {
            meshFilter.sharedMesh = new Mesh();
        }

        Mesh m = meshFilter.sharedMesh;

        m.vertices = new Vector3[] {
                new Vector3( -halfXWidth, -halfYWidth, 0.0f),
                new Vector3( -halfXWidth, +halfYWidth, 0.0f),
                new Vector3( +halfXWidth, -halfYWidth, 0.0f),
                new Vector3( +halfXWidth, +halfYWidth, 0.0f),
            };

        // With a size of 1, u runs from uv_left to uv_left+uv_width and v from 1-uv_top-uv_height
        // to 1-uv_top.
        float texWidth = 1;
        float texHeight = 1;

        m.uv = new Vector2[] {
                new Vector2(uv_left/texWidth			,(texHeight-uv_height-uv_top)/texHeight),
                new Vector2(uv_left/texWidth			,(texHeight-uv_top)/texHeight),
                new Vector2((uv_left+uv_width)/texWidth		,(texHeight-uv_height-uv_top)/texHeight),
                new Vector2((uv_left+uv_width)/texWidth		,(texHeight-uv_top)/texHeight)
            };

        m.triangles = new int[] { 0, 1, 2, 2, 1, 3 };
        m.RecalculateBounds();
    }

    /// <summary>
    /// Writes one colour for each of the quad's four vertices, and does nothing while no shared
    /// mesh exists.
    /// </summary>
    public void SetColors(Color color)
    {

        Mesh m = meshFilter.sharedMesh;

        if (m)
        {
            m.colors = new Color[] { color, color, color, color };
        }
    }

    void Update()
    {
        if (IsDirty)
        {
            // The flag is cleared before the rebuild, so one request causes one rebuild.
            IsDirty = false;
            UpdateMesh();

        }
    }
}
