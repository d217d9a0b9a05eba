/*
 * Picks image variants for gallery media. It lists media for a tag through the gallery provider
 * and chooses the stored size whose width is nearest the screen's longer side or, for thumbnails,
 * targetThumbWidth. It also names a bundled placeholder texture by size bucket.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evrerel.MathLib;
using UnityEngine;

namespace Evrerel.Service.Gallery
{
    public class  GalleryImageProvider : PictureProvider
    {
        /// <summary>
        /// Width that thumbnails aim at; at the default 1, the narrowest size wins.
        /// </summary>
        public int targetThumbWidth = 1;


        public GalleryImageProvider(GalleryProvider galleryProvider)
        {
            this.galleryProvider = galleryProvider;
        }

        private GalleryImageProvider() { }

        /// <summary>
        /// Asynchronous: looks up the tag's folder in the tag map, then fetches that folder's
        /// media; an unknown tag yields an empty list at once.
        /// </summary>
        public void MediaListByObjectTag(string tag, Action<List<string>> mediaListUpdated)
        {
            galleryProvider.RequestGalleryTags((tags) =>
            {
                if (tags.ContainsKey(tag))
                {
                    galleryProvider.RequestGalleryFolderMedia(tags[tag], (mediaList) =>
                    {
                        mediaListUpdated(mediaList);
                    });
                }
                else
                {
                    mediaListUpdated(new List<string>());
                }
            });
        }

        /// <summary>
        /// Synchronous counterpart; never returns null.
        /// </summary>
        public List<string> MediaListByObjectTag(string tag)
        {
            List<string> media = null;
            var id = galleryProvider.getFolderId(tag);
            if (id != null)
            {
                media = galleryProvider.getFolderMedia(id);
            }
            return media ?? new List<string>();
        }

        protected override string imageAttachment(MediaItem picData, bool isThumb)
        {
            Vector2I? best = null;
            Vector2I? closest = null;
            int targetWidth = Math.Max(Screen.width, Screen.height);
            foreach (Vector2I size in picData.Sizes)
            {
                int widthDiff = Math.Abs(size.x - targetWidth);
                // On ties, best takes the later size (<=) and closest the earlier (<). Example: a
                // 1920x1080 screen with sizes 640x480, 1280x720 and 2048x1536 gives diffs 1280,
                // 640 and 128, so the result is "2048x1536".
                if (best == null || widthDiff <= Math.Abs(best.Value.x - targetWidth))
                {
                    best = size;
                }
                if (closest == null || widthDiff < Math.Abs(closest.Value.x - targetWidth))
                {
                    closest = size;
                }
            }
            if (isThumb)
            {
                targetWidth = targetThumbWidth;
                // The thumbnail pass starts from the screen pick, but that size is itself in the
                // list, so the result ends nearest targetThumbWidth.
                foreach (Vector2I size in picData.Sizes)
                {
                    int widthDiff = Math.Abs(size.x - targetWidth);
                    if (best == null || widthDiff <= Math.Abs(best.Value.x - targetWidth))
                    {
                        best = size;
                    }
                    if (closest == null || widthDiff < Math.Abs(closest.Value.x - targetWidth))
                    {
                        closest = size;
                    }
                }
                if (best == null)
                {
                    best = closest;
                }
            }
            return best.Value.x.ToString() + "x" + best.Value.y.ToString();
        }

        public override string dummyResourcePath(bool isThumb)
        {
            // Thumbnails size from 200 scaled by Utils.PixelScale, full images from the longer
            // screen side. Example: a 1280x720 screen gives 1280, which is beyond 768, so the
            // result is dummy_1024.
            var size = isThumb ? Utils.PixelScale(1) * 200f : Math.Max(Screen.width, Screen.height);
            if (size < 158) { return "Textures/Gallery/dummy_" + 142; }
            if (size < 320) { return "Textures/Gallery/dummy_" + 210; }
            if (size < 768) { return "Textures/Gallery/dummy_" + 480; }
            return "Textures/Gallery/dummy_" + 1024;
        }
    }
}
