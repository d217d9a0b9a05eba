/*
 * Builds one textured quad. Its first UV set scrolls vertically with sliderPos, wrapping every
 * repeat_height pixels, and its second UV set maps a fixed background rectangle. Pixel rectangles
 * are measured from the texture's top-left corner and turned into bottom-up UVs. GenerateMesh sets
 * the geometry and caches the texture size, and LateUpdate then scrolls each frame by texture
 * offset.
 */
using UnityEngine;
using Evrerel.MathLib;

public class SliderSprite : MonoBehaviour {
	public int uv_left;
	public int uv_top;
	public int uv_width;
	public int uv_height;
	public int repeat_height = 82;
	public float xy_width;
	public int back_uv_left;
	public int back_uv_top;
	public int back_uv_width = 48;
	public int back_uv_height = 640;
	public float back_xy_width = 48;
	
	private Mesh mesh;
	private Vector3[] vertices;
	private int[] triIndices;
	private Vector2[] UVs;
	private Vector2[] UV2s;

	private float texWidth;
	private float texHeight;
	
	public double sliderPos = 0;
	
	public Vector2 PixelSpaceToUVSpace(Vector2 xy)	{
		Texture tex = GetComponent<Renderer>().material.GetTexture("_MainTex");
		return new Vector2(xy.x / tex.width, xy.y / tex.height);
	}

	public Vector2 PixelSpaceToUVSpace(int x, int y){
		return PixelSpaceToUVSpace(new Vector2(x, y));
	}

	public Vector2 PixelCoordToUVCoord(Vector2 xy){
		Vector2 res = PixelSpaceToUVSpace(xy);
		res.y = 1 - res.y;
		return res;
	}

	public Vector2 PixelCoordToUVCoord(int x, int y){
		return PixelCoordToUVCoord(new Vector2(x, y));
	}

	void Awake () {
		mesh = gameObject.AddComponent<MeshFilter> ().mesh;
		vertices = new Vector3[4];
		UVs = new Vector2[4];
		UV2s = new Vector2[4];
		triIndices = new[] {0, 1, 2, 3, 2, 1};
		sliderPos = 0;
		GenerateMesh();
	}
	
	/// <summary>
	/// Flips rows to bottom-up UVs: on a 256-pixel-high texture, top 0 and height 64 give v from
	/// 0.75 to 1.
	/// </summary>
	static void FillUV(Vector2[] uvs, float uv_left, float uv_top, float uv_width, float uv_height, float ww, float hh) {
		uvs[0] = new Vector2(uv_left / ww, (hh - uv_height - uv_top)/ hh);
		uvs[1] = new Vector2((uv_left + uv_width) / ww, (hh - uv_height - uv_top)/ hh);
		uvs[2] = new Vector2(uv_left / ww, (hh - uv_top) / hh);
		uvs[3] = new Vector2((uv_left + uv_width) / ww, (hh - uv_top) / hh);
	}
	
	public void LateUpdate() {
		// Scrolls through the material's texture offset instead of rebuilding the mesh, using the
		// texWidth and texHeight cached by GenerateMesh.
		float repeat_y = (float)MathEx.Remainder(sliderPos, repeat_height);
		float offset = uv_left / texWidth;
		GetComponent<Renderer>().material.SetTextureOffset("_MainTex", new Vector2(offset, (uv_top - repeat_y) / texHeight));
	}
	
	public virtual void GenerateMesh() {
		mesh.Clear();
		
		Texture tex = GetComponent<Renderer>().material.mainTexture;
		// Repeat wrapping lets offsets past the texture edge tile instead of clamping.
		tex.wrapMode = TextureWrapMode.Repeat;
		if (uv_height <= 0 || uv_width <= 0) return;

		float repeat_y = (float)MathEx.Remainder(sliderPos, repeat_height);
		
		float ww = tex.width;
		float hh = tex.height;
		
		texWidth = tex.width;
		texHeight = tex.height;
		
		FillUV(UVs, 0, uv_top + repeat_y, uv_width, uv_height, ww, hh);
		FillUV(UV2s, back_uv_left, back_uv_top, back_uv_width, back_uv_height, ww, hh);

		float w = 0.5f * xy_width;
		// The quad keeps the source rectangle's aspect: xy_width 100 with a 50 by 100 rectangle
		// gives half-extents 50 and 100.
		float h = w * uv_height / uv_width;
		
		vertices[0] = new Vector3(-w, -h, 0);
		vertices[1] = new Vector3(w, -h, 0);
		vertices[2] = new Vector3(-w, h, 0);
		vertices[3] = new Vector3(w, h, 0);

		mesh.vertices = vertices;
		mesh.uv = UVs;
		mesh.uv2 = UV2s;
		mesh.triangles = triIndices;
	}
}
