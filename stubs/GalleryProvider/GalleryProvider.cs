// Stand-in for the gallery service's client (the maker's GalleryProvider door): it asks the gallery server's stand-in and keeps what it answered.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Evrerel.Service.Gallery
{
	/// <summary>
	/// Gallery tags map to folder ids, folders to media ids. The Request methods ask the server;
	/// the get methods give what is already received, or null.
	/// </summary>
	public class GalleryProvider
	{
		private Dictionary<string, string> tags;
		private readonly Dictionary<string, List<string>> folders = new Dictionary<string, List<string>>();

		public static GalleryProvider Instance
		{
			get { return Singleton<GalleryProvider>.Instance; }
		}

		public void RequestGalleryTags(Action<Dictionary<string, string>> done)
		{
			tags = GalleryServer.Tags();
			done(tags);
		}

		public void RequestGalleryFolderMedia(string folderId, Action<List<string>> done)
		{
			List<string> media = GalleryServer.FolderMedia(folderId);
			folders[folderId] = media;
			done(media);
		}

		public string getFolderId(string tag)
		{
			string folderId = null;
			if (tags != null && tag != null)
			{
				tags.TryGetValue(tag, out folderId);
			}
			return folderId;
		}

		public List<string> getFolderMedia(string folderId)
		{
			List<string> media;
			return folders.TryGetValue(folderId, out media) ? media : null;
		}

		public MediaItem GetMediaItem(string mediaId)
		{
			return GalleryServer.Media(mediaId);
		}

		public void RequestPicture(string mediaId, string size, Action<Texture2D> done)
		{
			done(GalleryServer.Picture(mediaId, size));
		}
	}
}
