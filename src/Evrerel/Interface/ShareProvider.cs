using System;
using System.Collections.Generic;
using UnityEngine;

namespace Evrerel.Interface
{
	/// <summary>What the app gives to sharing: the cameras of the screenshot and the link in the message.</summary>
	public static class ShareProvider
	{
		public static Func<List<Camera>> GetScreenshotCamerasImpl;
		public static Func<string> GetSharingMessageLinkImpl;

		public static List<Camera> GetScreenshotCameras()
		{
			return GetScreenshotCamerasImpl != null ? GetScreenshotCamerasImpl() : new List<Camera>();
		}

		public static string GetSharingMessageLink()
		{
			return GetSharingMessageLinkImpl != null ? GetSharingMessageLinkImpl() : string.Empty;
		}
	}
}
