// Stand-in for the gallery service's PictureProvider: it fetches a gallery picture at the size its subclass picks.
using System;
using UnityEngine;

namespace Evrerel.Service.Gallery
{
	public abstract class PictureProvider
	{
		protected GalleryProvider galleryProvider;

		/// <summary>The size to fetch, "WIDTHxHEIGHT".</summary>
		protected abstract string imageAttachment(MediaItem picData, bool isThumb);

		/// <summary>The bundled picture shown while the real one loads.</summary>
		public abstract string dummyResourcePath(bool isThumb);

		/// <summary>Gives the picture of mediaId, a thumbnail or full size.</summary>
		public void RequestPicture(string mediaId, bool isThumb, Action<Texture2D> done)
		{
			galleryProvider.RequestPicture(mediaId, imageAttachment(galleryProvider.GetMediaItem(mediaId), isThumb), done);
		}
	}
}
