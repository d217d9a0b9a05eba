/*
 * Serves as the backend for platforms without a native point renderer: every method, including
 * callback registration, returns at once without doing anything, so GLPoints calls succeed but
 * draw nothing.
 */
using UnityEngine;
using System;

namespace Platform
	{
	public class GLPointsImplNULL : IGLPointsImpl
	{
	public virtual void GenerateArrays(System.IntPtr verteces, System.IntPtr colors, System.IntPtr sizes, int count, GLPointsData pData)
	{
		
	}

	public virtual void UpdatePointColor(PointRendererArrays arrays, int index, System.IntPtr colors)
	{
		
	}

	public virtual void UpdatePointPosition(PointRendererArrays arrays, int index, System.IntPtr positions)
	{
		
	}

	public virtual void DrawPoints(int CameraID, ref Matrix4x4 projection, ref Matrix4x4 modelview, int TextureId, PointRendererArrays arrays, GLPointsParams param)
	{
		
	}

	public virtual void DrawPointIssue(int cameraID)
	{

	}
	public virtual void RegisterGenerateCallback(){}
	}
	}
