/*
 * Exposes one static point-rendering API and forwards each call to a backend chosen once from
 * Application.platform: the macOS or Android plugin bridge, or a backend that does nothing.
 * Managed arrays are pinned only for the duration of the backend call and their addresses are
 * passed on. The macOS and Android backends get their generate callback registered as soon as they
 * are created.
 */
using UnityEngine;
using SystemMath = global::System.Math;
using SystemStringBuilder = System.Text.StringBuilder;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Debug = UnityEngine.Debug;
using System;

namespace Platform
	{
	public static class GLPoints
	{
		private static IGLPointsImpl _impl;

		/// <summary>
		/// Runs once, before GLPoints is first used, so the backend and its callback are in place
		/// before any GenerateArrays call.
		/// </summary>
		static GLPoints()
		{
			switch (Application.platform)
				{
					case RuntimePlatform.OSXPlayer:
					case RuntimePlatform.OSXEditor:
						{
							_impl = new Mac.GLPointsImpl();
							_impl.RegisterGenerateCallback();
							break;
						}
					case RuntimePlatform.IPhonePlayer:
						{
							break;
						}
					case RuntimePlatform.Android:
						{
							_impl = new Android.GLPointsImplGLES2();
							_impl.RegisterGenerateCallback();
							break;
						}
					default:
						{
							_impl = new GLPointsImplNULL();
							break;
						}
				}
		}
		
		public static void GenerateArrays(Vector3[] vertices, ColorByte[] colors, float[] sizes, GLPointsData pData)
		{
			// Pinning keeps the GC from moving the arrays while their addresses are passed to
			// native code. The handles are freed as soon as the call returns or throws.
			GCHandle verteces = GCHandle.Alloc(vertices, GCHandleType.Pinned);
			GCHandle vcolors = GCHandle.Alloc(colors, GCHandleType.Pinned);
			GCHandle vsizes = GCHandle.Alloc(sizes, GCHandleType.Pinned);
			
			IntPtr vertecesPtr = verteces.AddrOfPinnedObject();
			IntPtr colorsPtr = vcolors.AddrOfPinnedObject();
			IntPtr sizesPtr = vsizes.AddrOfPinnedObject();
			
			try
			{
				// Only vertices.Length travels as the count, so colors and sizes carry no length
				// of their own to native code.
				_impl.GenerateArrays(vertecesPtr, colorsPtr, sizesPtr, vertices.Length, pData);
			}
			finally
			{
				verteces.Free();
				vcolors.Free();
				vsizes.Free();
			}
		}
		
		public static void DrawPointIssue(int cameraID)
		{
			_impl.DrawPointIssue(cameraID);
		}
		
		public static void DrawPoints(int cameraID, Matrix4x4 projection, Matrix4x4 modelview, int TextureId, PointRendererArrays arrays, GLPointsParams param)
		{
			// The matrices arrive by value, so the backend receives references to these local
			// copies, not to the caller's variables.
			_impl.DrawPoints(cameraID, ref projection, ref modelview, TextureId, arrays, param);
		}

		public static void UpdatePointColor(PointRendererArrays arrays, int index, ColorByte[] colors)
		{
			// The whole array is pinned, and its start address is passed along with index.
			GCHandle colorsHandle = GCHandle.Alloc(colors, GCHandleType.Pinned);
			IntPtr colorsPtr = colorsHandle.AddrOfPinnedObject();
			
			try
			{
				_impl.UpdatePointColor(arrays, index, colorsPtr);
			}
			finally
			{
				colorsHandle.Free();
			}
		}

		public static void UpdatePointPosition(PointRendererArrays arrays, int index, float[] positions)
		{
			GCHandle positionsHandle = GCHandle.Alloc(positions, GCHandleType.Pinned);
			IntPtr positionsPtr = positionsHandle.AddrOfPinnedObject();
			
			try
			{
				_impl.UpdatePointPosition(arrays, index, positionsPtr);
			}
			finally
			{
				positionsHandle.Free();
			}
		}
	}
	}
