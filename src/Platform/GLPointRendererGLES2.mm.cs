/*
 * Performs the same point-rendering bridge for Android, calling a native plugin library through
 * P/Invoke and deferring work to the render thread with GL.IssuePluginEvent. A GenerateArrays call
 * keys its GLPointsData by a static counter, gives the plugin that key with the point pointers,
 * and fires the generate event with the same key. When the plugin calls GenerateArraysCallBack
 * with that key, the resulting arrays are written to the stored object's VBO and the key is
 * removed. Color and position edits are queued per item and flushed by a render event, and a draw
 * is set up by DrawPoints and started by DrawPointIssue.
 */
using UnityEngine;
using AOT;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Platform
	{
	namespace Android
		{
		public class GLPointsImplGLES2 : IGLPointsImpl
		{
		private static Texture2D tmp = new Texture2D(1, 1);
		private static int generateCounter = 0;
		private static Dictionary<int, GLPointsData> dict = new Dictionary<int, GLPointsData>();
		
		internal static class Native
		{
			private const string ExtensionLib = "pointrenderer";
			[DllImport(ExtensionLib)] public static extern
				void __preparePointArrays(int objectID, System.IntPtr points, System.IntPtr colors, System.IntPtr sizes, int count);
			[DllImport(ExtensionLib)] public static extern
				void __queueUpdateVBOItem(int objectID, uint arrayID, System.IntPtr arrayPointer, int index, int size);
			[DllImport(ExtensionLib)] public static extern
				void __prepareRenderingData(int CameraID, ref Matrix4x4 proj, ref Matrix4x4 model, int TextureId, PointRendererArrays vbo, GLPointsParams param);
			[DllImport(ExtensionLib)] public static extern 
				System.IntPtr GetRenderEventFunc();
			[DllImport(ExtensionLib)] public static extern 
				System.IntPtr GetGenerateArraysEventFunc();
			[DllImport(ExtensionLib)] public static extern 
				void __setGenerateArraysCallback(OnGenerateArraysCallback function);
		}

		public virtual void GenerateArrays(System.IntPtr verteces, System.IntPtr colors, System.IntPtr sizes, int count, GLPointsData pData)
		{
			dict[generateCounter] = pData;
			// This import of __preparePointArrays returns nothing, so the generated arrays reach
			// the caller only through the callback.
			Native.__preparePointArrays(generateCounter, verteces, colors, sizes, count);
			
			GL.IssuePluginEvent(Native.GetGenerateArraysEventFunc(), generateCounter);
			generateCounter++;
		}

		public virtual void UpdatePointColor(PointRendererArrays arrays, int index, System.IntPtr colors)
		{
			// Queues a write of the color at index into the color array, passing 4 where position
			// updates pass 12, under the shared texture's instance ID.
			Native.__queueUpdateVBOItem(tmp.GetInstanceID(), arrays.Colors, colors, index, 4);
			GL.IssuePluginEvent(Native.GetRenderEventFunc(), tmp.GetInstanceID());
		}

		public virtual void UpdatePointPosition(PointRendererArrays arrays, int index, System.IntPtr positions)
		{
			Native.__queueUpdateVBOItem(tmp.GetInstanceID(), arrays.Points, positions, index, 12);
			GL.IssuePluginEvent(Native.GetRenderEventFunc(), tmp.GetInstanceID());
		}

		public virtual void DrawPoints(int CameraID, ref Matrix4x4 projection, ref Matrix4x4 modelview, int TextureId, PointRendererArrays arrays, GLPointsParams param)
		{
			Native.__prepareRenderingData(CameraID, ref projection, ref modelview, TextureId, arrays, param);
		}

		public virtual void DrawPointIssue(int cameraID)
		{
			GL.IssuePluginEvent(Native.GetRenderEventFunc(), cameraID);
		}
		
		public delegate void OnGenerateArraysCallback(int eventID, PointRendererArrays res);
		// Held here, so the native side never calls a collected delegate.
		private static readonly OnGenerateArraysCallback generateArraysCallBack = GenerateArraysCallBack;
		public virtual void RegisterGenerateCallback()
		{
			Native.__setGenerateArraysCallback(generateArraysCallBack);
		}
		
		[MonoPInvokeCallback(typeof(OnGenerateArraysCallback))]
		public static void GenerateArraysCallBack(int eventID, PointRendererArrays res)
		{
			// IDs that are not in the dictionary are ignored.
			if (dict.ContainsKey(eventID))
			{
				dict[eventID].VBO = res;
				dict.Remove(eventID);
			}
		}
		}
		}
	}
