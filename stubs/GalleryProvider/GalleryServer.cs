// Stand-in for the photo gallery server: it serves the folders listed in StreamingAssets/gallery.txt, each picture a blank texture of the asked size.
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Evrerel.Service.Gallery
{
	/// <summary>
	/// gallery.txt: "#" starts a comment; the line "sizes WxH ..." gives the sizes kept of every
	/// picture; every other line is "tag folder media...".
	/// </summary>
	public static class GalleryServer
	{
		private static List<Vector2I> sizes;
		private static Dictionary<string, string> tags;
		private static Dictionary<string, List<string>> folders;

		public static Dictionary<string, string> Tags()
		{
			Debug.Log("Gallery server stand-in: tags asked");
			Read();
			return new Dictionary<string, string>(tags);
		}

		public static List<string> FolderMedia(string folderId)
		{
			Debug.Log("Gallery server stand-in: media of folder " + folderId + " asked");
			Read();
			List<string> media;
			return folders.TryGetValue(folderId, out media) ? new List<string>(media) : new List<string>();
		}

		public static MediaItem Media(string mediaId)
		{
			Read();
			return new MediaItem { Sizes = new List<Vector2I>(sizes) };
		}

		/// <summary>size is "WIDTHxHEIGHT".</summary>
		public static Texture2D Picture(string mediaId, string size)
		{
			Debug.Log("Gallery server stand-in: picture " + mediaId + " at " + size + " asked");
			string[] wh = size.Split('x');
			return new Texture2D(int.Parse(wh[0]), int.Parse(wh[1]));
		}

		private static void Read()
		{
			if (tags != null)
			{
				return;
			}
			sizes = new List<Vector2I>();
			tags = new Dictionary<string, string>();
			folders = new Dictionary<string, List<string>>();
			foreach (string line in File.ReadAllLines(Path.Combine(Application.streamingAssetsPath, "gallery.txt")))
			{
				string[] words = line.Split(new[] { ' ', '\t' }, System.StringSplitOptions.RemoveEmptyEntries);
				if (words.Length < 2 || words[0].StartsWith("#"))
				{
					continue;
				}
				if (words[0] == "sizes")
				{
					for (int i = 1; i < words.Length; i++)
					{
						string[] wh = words[i].Split('x');
						sizes.Add(new Vector2I(int.Parse(wh[0]), int.Parse(wh[1])));
					}
					continue;
				}
				tags[words[0]] = words[1];
				folders[words[1]] = new List<string>(words[2..]);
			}
		}
	}
}
