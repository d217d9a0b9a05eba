/*
 * Builds a flat quad centred on the object's origin in its local XY plane, with UVs covering the
 * whole texture. Awake finds or adds the mesh components, assigns the material and keeps the
 * filter's mesh. UpdateMesh must then be called, after width and height are set, to fill that
 * mesh.
 */
using UnityEngine;

public class Billboard : MonoBehaviour
{
    public Material material;
    public float width;
    public float height;

    //private
    Mesh _mesh;

    void Awake()
    {
        MeshFilter meshFilter = GetComponent<MeshFilter>();
        if (!meshFilter)
        {
            meshFilter = gameObject.AddComponent<MeshFilter>();
        }
        MeshRenderer meshRenderer = GetComponent<MeshRenderer>();
        if (!meshRenderer)
        {
            meshRenderer = gameObject.AddComponent<MeshRenderer>();
        }
        meshRenderer.GetComponent<Renderer>().material = material;
        _mesh = meshFilter.mesh;
    }

    public void UpdateMesh()
    {
        float w = 0.5f * width;
        float h = 0.5f * height;

        _mesh.vertices = new Vector3[]
        {
            new Vector3(-w, -h, 0),
            new Vector3(-w, +h, 0),
            new Vector3(+w, -h, 0),
            new Vector3(+w, +h, 0),
        };

        _mesh.uv = new Vector2[]
        {
            new Vector2(0.0f, 0.0f),
            new Vector2(0.0f, 1.0f),
            new Vector2(1.0f, 0.0f),
            new Vector2(1.0f, 1.0f),
        };

        // Two triangles share the edge between vertices 1 and 2 and together cover the quad.
        _mesh.triangles = new int[] { 0, 1, 2, 2, 1, 3 };
    }
}
