/*
 * Drives a native point-rendering plugin on macOS by handing it raw pointers and scheduling its
 * work on the render thread through GL.IssuePluginEvent. GenerateArrays parks the caller's
 * GLPointsData in a static dictionary under a counter value. It passes that value both to the
 * plugin and as the generate event's value. The plugin reports the finished arrays through
 * GenerateArraysCallBack, which fills the parked object's VBO and drops the entry. Point updates
 * are queued under a 1x1 texture's instance ID and flushed by a render event with that ID, while
 * DrawPoints only hands over draw data and DrawPointIssue fires the render event.
 */
using UnityEngine;
using AOT;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Platform
	{
	namespace Mac
		{
		public class GLPointsImpl : IGLPointsImpl
		{
		/// <summary>
		/// Used only for its instance ID, which serves as the object ID and the render event value
		/// of every queued update.
		/// </summary>
		private static Texture2D tmp = new Texture2D(1, 1);
		private static int generateCounter = 0;
		private static Dictionary<int, GLPointsData> dict = new Dictionary<int, GLPointsData>();
		
		public struct Native
		{
			private const string ExtensionLib = "GLPointRenderer";
			[DllImport(ExtensionLib)] public static extern
				PointRendererArrays __preparePointArrays(int objectID, System.IntPtr points, System.IntPtr colors, System.IntPtr sizes, int count);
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
			// The entry is stored before the event is issued so the callback can find it, and the
			// counter rises only afterwards, so the event value and the dictionary key match.
			dict[generateCounter] = pData;
			Native.__preparePointArrays(generateCounter, verteces, colors, sizes, count);
			
			GL.IssuePluginEvent(Native.GetGenerateArraysEventFunc(), generateCounter);
			generateCounter++;
		}

		public virtual void UpdatePointColor(PointRendererArrays arrays, int index, System.IntPtr colors)
		{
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
			// Unknown IDs are ignored, and because the entry is removed, a repeated callback for
			// the same ID has no effect.
			if (dict.ContainsKey(eventID))
			{
				dict[eventID].VBO = res;
				dict.Remove(eventID);
			}
		}
		}
		}
	}
