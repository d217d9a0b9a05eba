/*
 * Line backend contract: DrawLines passes native point and colour buffers per camera;
 * DrawLinesIssue takes only the camera id.
 */
using System;
using UnityEngine;

namespace Platform
{
	/// <summary>A line renderer backend.</summary>
	public interface IGLLinesImpl
	{
		void DrawLines(int cameraID, int lineID, ref Matrix4x4 model, IntPtr points, IntPtr colors, int first_line, int first_color, int count, ref Color color);
		void DrawLinesIssue(int cameraID);
	}
}
