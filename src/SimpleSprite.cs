/*
 * Draws one rectangle cut from the material's main texture as a four-vertex quad centered on the
 * object, with the rectangle given in pixels from the texture's top-left corner. Awake assigns the
 * material and builds the mesh and vertex colors. UpdateMesh and UpdateColors can be called again
 * after the fields change, and they reuse the same mesh.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class SimpleSprite : MonoBehaviour
{
    public Material material;
    public Color color = Color.white;
    /// <summary>
    /// uv_top is counted from the top edge of the texture; xy_width is the quad width in local
    /// units.
    /// </summary>
    public int uv_left, uv_top, uv_width, uv_height;
    public float xy_width;

    MeshRenderer meshRenderer;
    MeshFilter meshFilter;

    void Awake()
    {
        meshFilter = GetComponent<MeshFilter>();
        if (!meshFilter)
            meshFilter = gameObject.AddComponent<MeshFilter>();
        meshRenderer = GetComponent<MeshRenderer>();
        if (!meshRenderer)
            meshRenderer = gameObject.AddComponent<MeshRenderer>();
        meshRenderer.sharedMaterial = material;

        UpdateMesh(true);
        UpdateColors();
    }

    public void UpdateMesh(bool withHeight)
    {
        // Leaves the mesh as it is when the rectangle is empty or there is no material or main
        // texture.
        if (uv_height <= 0 || uv_width <= 0)
            return;
        if (material == null)
            return;

        Texture t = material.GetTexture("_MainTex");
        if (t == null)
            return;

        float texWidth = t.width;
        float texHeight = t.height;

        float xyWidth = 0.5f * xy_width;
        // With height, the quad keeps the pixel aspect: xy_width 2 and a 64×32 rectangle give half
        // sizes 1 and 0.5. Without it, the half height is half of uv_height in local units.
        float xyHeight = withHeight ? xyWidth * ((float)uv_height / uv_width) : 0.5f * uv_height;

        if (meshFilter.sharedMesh == null)
            meshFilter.sharedMesh = new Mesh();
        Mesh mesh = meshFilter.sharedMesh;
        mesh.vertices = new[] {
            new Vector3(-xyWidth,-xyHeight,0),
            new Vector3(-xyWidth,xyHeight,0),
            new Vector3(xyWidth,-xyHeight,0),
            new Vector3(xyWidth,xyHeight,0)
        };
        // UV v runs up from the bottom, so rows are flipped: in a texture 256 pixels high, uv_top
        // 0 and uv_height 32 map to v from 0.875 to 1.
        mesh.uv = new[] {
            new Vector2(uv_left / texWidth, (texHeight - uv_height - uv_top) / texHeight),
            new Vector2(uv_left / texWidth, (texHeight - uv_top) / texHeight),
            new Vector2((uv_left + uv_width) / texWidth, (texHeight - uv_height - uv_top) / texHeight),
            new Vector2((uv_left + uv_width) / texWidth, (texHeight - uv_top) / texHeight)
        };
        // Vertices are bottom-left, top-left, bottom-right and top-right; the two triangles share
        // the diagonal from vertex 1 to vertex 2.
        mesh.triangles = new[] { 0, 1, 2, 2, 1, 3 };
    }

    public void UpdateColors()
    {
        Mesh mesh = meshFilter.sharedMesh;
        // Skipped when UpdateMesh never created a mesh.
        if (mesh)
            mesh.colors = new[] { color, color, color, color };
    }
}
