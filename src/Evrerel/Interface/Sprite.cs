/*
 * Fills a SpriteBase's mesh with one quad. UpdateMesh runs from SpriteBase.OnLayout when the size
 * changes and places four corners centred on the origin.
 */
using UnityEngine;

namespace Evrerel.Interface
{
	/// <summary>A sprite drawn as one quad of its laid-out size showing its texture rectangle.</summary>
	public class Sprite : SpriteBase
	{
		public override void UpdateMesh()
		{
			Vector2 texsize = ScaledUVSize();
			if (texsize.x == 0 || texsize.y == 0 || meshFilter == null)
				return;
			// Points become texture pixels through uvScale, then 0..1 UV through the texture size;
			// v is flipped because uv_top counts from the top edge.
			float l = uv_left * uvScale / texsize.x;
			float r = (uv_left + uv_width) * uvScale / texsize.x;
			float t = 1 - uv_top * uvScale / texsize.y;
			float b = 1 - (uv_top + uv_height) * uvScale / texsize.y;
			float hw = size.x / 2;
			float hh = size.y / 2;

			Mesh m = meshFilter.mesh;
			m.vertices = new Vector3[] { new Vector3(-hw, -hh), new Vector3(-hw, hh), new Vector3(hw, -hh), new Vector3(hw, hh) };
			m.uv = new Vector2[] { new Vector2(l, b), new Vector2(l, t), new Vector2(r, b), new Vector2(r, t) };
			m.triangles = new int[] { 0, 1, 2, 2, 1, 3 };
			m.RecalculateBounds();
		}
	}
}
