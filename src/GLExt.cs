using UnityEngine;

public static class GLExt
{
	/// <summary>Draws the whole texture of the current pass over rect, in the current matrix's units.</summary>
	public static void DrawQuad(Rect rect)
	{
		GL.Begin(GL.QUADS);
		GL.TexCoord2(0, 0);
		GL.Vertex3(rect.xMin, rect.yMin, 0);
		GL.TexCoord2(0, 1);
		GL.Vertex3(rect.xMin, rect.yMax, 0);
		GL.TexCoord2(1, 1);
		GL.Vertex3(rect.xMax, rect.yMax, 0);
		GL.TexCoord2(1, 0);
		GL.Vertex3(rect.xMax, rect.yMin, 0);
		GL.End();
	}
}
