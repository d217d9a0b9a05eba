/*
 * Builds a nine-slice mesh as a 4×4 vertex grid whose inner lines sit c points in from each edge,
 * textured from the matching inner lines of the uv rectangle.
 */
using UnityEngine;

namespace Evrerel.Interface
{
	/// <summary>
	/// A nine-slice sprite: corners of `corner` points keep their size, edges and middle stretch to
	/// the laid-out size.
	/// </summary>
	public class Sprite9 : SpriteBase
	{
		public float corner;

		public override void UpdateMesh()
		{
			Vector2 texsize = ScaledUVSize();
			if (texsize.x == 0 || texsize.y == 0 || meshFilter == null)
				return;
			// Corners are capped at half the smaller side so opposite corners never cross; size
			// 100×40 with corner 30 and PixelScale 1 gives c 20, ys -20, 0, 0, 20, and a middle
			// row of no height.
			float c = Mathf.Min(corner * PixelScale, Mathf.Min(size.x, size.y) / 2);
			float[] xs = { -size.x / 2, -size.x / 2 + c, size.x / 2 - c, size.x / 2 };
			float[] ys = { -size.y / 2, -size.y / 2 + c, size.y / 2 - c, size.y / 2 };
			float[] us = { uv_left, uv_left + corner, uv_left + uv_width - corner, uv_left + uv_width };
			// vs runs from the rectangle's bottom up so that each row j lines up with ys[j].
			float[] vs = { uv_top + uv_height, uv_top + uv_height - corner, uv_top + corner, uv_top };

			Vector3[] vertices = new Vector3[16];
			Vector2[] uv = new Vector2[16];
			for (int j = 0; j < 4; ++j)
			{
				for (int i = 0; i < 4; ++i)
				{
					vertices[j * 4 + i] = new Vector3(xs[i], ys[j]);
					uv[j * 4 + i] = new Vector2(us[i] * uvScale / texsize.x, 1 - vs[j] * uvScale / texsize.y);
				}
			}
			// Nine cells of two triangles give 54 indices; k is a cell's lower-left vertex and k+4
			// the one above it.
			int[] triangles = new int[54];
			int n = 0;
			for (int j = 0; j < 3; ++j)
			{
				for (int i = 0; i < 3; ++i)
				{
					int k = j * 4 + i;
					triangles[n++] = k; triangles[n++] = k + 4; triangles[n++] = k + 1;
					triangles[n++] = k + 1; triangles[n++] = k + 4; triangles[n++] = k + 5;
				}
			}
			Mesh m = meshFilter.mesh;
			m.vertices = vertices;
			m.uv = uv;
			m.triangles = triangles;
			m.RecalculateBounds();
		}
	}
}
