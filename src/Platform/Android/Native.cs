/*
 * Declares P/Invoke entry points into the native "pointrenderer" library. One call builds a
 * PointRendererArrays value from unmanaged pointers to points, colors and sizes plus a count. Two
 * calls rewrite the color or position at one index. Drawing takes matrices, a texture id, arrays
 * and parameters, alongside argument-less start and finish entry points.
 */
using System;
using System.CodeDom;
using System.Runtime.InteropServices;
using Platform;
using UnityEngine;

namespace Platform.Android
{
	internal static class Native
	{
		private const string ExtensionLib = "pointrenderer";

		[DllImport(ExtensionLib)]
		public static extern PointRendererArrays __generatePointArrays(IntPtr points,IntPtr colors,IntPtr sizes,int count);

		[DllImport(ExtensionLib)]
		public static extern void __UpdatePointColor(PointRendererArrays arrays,int index,IntPtr colors);

		[DllImport(ExtensionLib)]
		public static extern void __UpdatePointPosition(PointRendererArrays arrays,int index,IntPtr positions);

		/// <summary>
		/// Both matrices go by ref, so native code receives the address of each managed Matrix4x4
		/// rather than a copy.
		/// </summary>
		[DllImport(ExtensionLib)]
		public static extern void __DrawPointsES20VBO(ref Matrix4x4 proj,ref Matrix4x4 model,int TextureId, PointRendererArrays vbo,GLPointsParams param);

		[DllImport(ExtensionLib)]
		public static extern void __DrawPointsES20VBO_start();

		[DllImport(ExtensionLib)]
		public static extern void __DrawPointsES20VBO_finish();
	}
}
