/*
 * Scrolls two detail textures on the renderer's material over time. The textures are loaded once
 * at start, and each frame the component finds the active material and fills any empty detail
 * slots.
 */
using UnityEngine;

public class DetailRotate : MonoBehaviour
{
    public float speed1 = 180f, speed2 = -180f;

    public Material detailMaterial;
    
    Texture[] _detailTextures;

    // Use this for initialization
    private void Start ()
    {
        if (_detailTextures == null)
        {
            // Update indexes entries 0 and 1, so this path must provide at least two textures.
            _detailTextures = lib.Utils.LoadTextures("PlanetTextures/Detail/sun");
        }
	}
	
	// Update is called once per frame
	private void Update ()
    {
        Material activeMaterial = null;

        Renderer r = GetComponent<Renderer>();
        // With several shared materials, the second one is the target. Otherwise the shared
        // material is used, and failing that r.material, which creates a per-renderer instance.
        if (r.sharedMaterials != null && r.sharedMaterials.Length > 1)
        {
            activeMaterial = r.sharedMaterials[1];
        }
        else if (r.sharedMaterial)
        {
            activeMaterial = r.sharedMaterial;
        }
        else
        {
            activeMaterial = r.material;
        }

        // Empty slots are filled only when the target material changes, so textures already
        // assigned are never overwritten.
        if (detailMaterial != activeMaterial)
        {
            detailMaterial = activeMaterial;
            if (detailMaterial != null)
            {
                if (detailMaterial.GetTexture("_DetailTex1") == null)
                {
                    detailMaterial.SetTexture("_DetailTex1", _detailTextures[0]);
                }

                if (detailMaterial.GetTexture("_DetailTex2") == null)
                {
                    detailMaterial.SetTexture("_DetailTex2", _detailTextures[1]);
                }
            }
        }

        if (detailMaterial == null)
        {
            return;
        }

        // Offsets grow linearly with time: with speed1 = 180 the first texture moves one full wrap
        // every 180 seconds. The negative speed2 scrolls the second texture the opposite way,
        // starting from a half offset.
        detailMaterial.SetTextureOffset("_DetailTex1", new Vector2(Time.time / speed1, 0));
        detailMaterial.SetTextureOffset("_DetailTex2", new Vector2(0.5f + Time.time / speed2, 0));
    }
}
