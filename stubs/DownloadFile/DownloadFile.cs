// Stand-in for the file download service (the maker's DownloadFile door): no server is reached, so every download ends in error.
using System;
using UnityEngine;

namespace Evrerel.Network
{
	public static class DownloadFile
	{
		public enum DownloadStatus
		{
			data,
			error
		}

		public static void LoadWithDate(Uri url, string fileName, Action<DownloadStatus> done, bool wholeFile)
		{
			Debug.Log("Download stand-in: asked for " + url + " into " + fileName + ", no server reached");
			done(DownloadStatus.error);
		}
	}
}
