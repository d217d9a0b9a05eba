using System;
using UnityEngine;

namespace Platform
{
	/// <summary>A point renderer backend: builds the buffers of a point set and draws them.</summary>
	public interface IGLPointsImpl
	{
		void GenerateArrays(IntPtr verteces, IntPtr colors, IntPtr sizes, int count, GLPointsData pData);
		void UpdatePointColor(PointRendererArrays arrays, int index, IntPtr colors);
		void UpdatePointPosition(PointRendererArrays arrays, int index, IntPtr positions);
		void DrawPoints(int cameraID, ref Matrix4x4 projection, ref Matrix4x4 modelview, int TextureId, PointRendererArrays arrays, GLPointsParams param);
		void DrawPointIssue(int cameraID);
		void RegisterGenerateCallback();
	}
}
