/*
 * Splits galleryMediaIds into rows for ListControl: each row is one list item holding up to
 * PicsInRow buttons, and each button holds a picture that pictureProvider fills in when it
 * arrives. When layout gives a new size, the rows are dropped and rebuilt at the new column count.
 * Buttons are kept by picture index in _thumbs so GetPicturePos can find one on screen. A tap
 * walks up to the nearest InfoView and opens that picture there.
 */
using System.Collections.Generic;
using Evrerel.Service.Gallery;
using UnityEngine;

namespace Evrerel.Interface
{
	/// <summary>
	/// The info panel's thumbnails: rows of PicsInRow square pictures of galleryMediaIds. A tap on
	/// one opens it in the info panel's big gallery.
	/// </summary>
	public class GalleryVList : ListControl
	{
		const float ThumbSize = 100;
		const float Gap = 2;

		public List<string> galleryMediaIds = new List<string>();
		public PictureProvider pictureProvider;

		readonly Dictionary<int, Control> _thumbs = new Dictionary<int, Control>();
		Vector2 _laidOutSize;

		public int PicsInRow
		{
			// size is the laid-out width in pixels, so a width of 350 gives 3 columns, and
			// anything under ThumbSize still gives one.
			get { return Mathf.Max(1, (int)(size.x / ThumbSize)); }
		}

		/// <summary>Size of a thumbnail, in points.</summary>
		public Vector2 PictureSize
		{
			get
			{
				float side = size.x / PicsInRow - Gap;
				return new Vector2(side, side);
			}
		}

		public override void OnLayout()
		{
			if (size != _laidOutSize)
			{
				_laidOutSize = size;
				ResetContent();
			}
			base.OnLayout();
		}

		public override int ItemCount(int section)
		{
			// Rounds up: 7 pictures at 3 per row give (7 + 2) / 3 = 3 rows, the last holding one.
			return (galleryMediaIds.Count + PicsInRow - 1) / PicsInRow;
		}

		public override float GetItemSpace(int section, int index)
		{
			return PictureSize.y + Gap;
		}

		public override Control CreateItem(int section, int index)
		{
			Control row = UIBuild.Add<Control>(transform, "Row " + index);
			for (int i = index * PicsInRow; i < Mathf.Min(galleryMediaIds.Count, (index + 1) * PicsInRow); ++i)
			{
				// Copied so that each click closure keeps its own index and not the shared loop
				// variable.
				int picture = i;
				Button thumb = UIBuild.Add<Button>(row.transform, "Picture " + (i + 1));
				thumb.Anchor = new anchor[] { anchor.MIN_SIDE, anchor.CENTER };
				thumb.DesignSize = PictureSize;
				// Places the column: the third picture in a row sits 2 × (side + Gap) from the
				// row's left edge.
				thumb.BorderMin.x = (i % PicsInRow) * (PictureSize.x + Gap);
				Sprite image = BigGalleryView.AddPicture(thumb.transform);
				image.Anchor = new anchor[] { anchor.BOTH_SIDE, anchor.BOTH_SIDE };
				pictureProvider.RequestPicture(galleryMediaIds[i], true, (tex) => BigGalleryView.ShowPicture(image, tex));
				thumb.OnButtonClick = (b) => Open(picture);
				_thumbs[i] = thumb;
			}
			return row;
		}

		void Open(int picture)
		{
			for (Transform t = transform.parent; t != null; t = t.parent)
			{
				Evrerel.SolarWalk.InfoView view = t.GetComponent<Evrerel.SolarWalk.InfoView>();
				if (view != null)
				{
					Audio.PlayClick();
					view.ShowBigGallery(picture);
					return;
				}
			}
		}

		/// <summary>Centre of a shown thumbnail from the centre of the view's area, in points.</summary>
		public Vector2 GetPicturePos(int index, Control view)
		{
			Control thumb;
			if (!_thumbs.TryGetValue(index, out thumb) || thumb == null)
			{
				return Vector2.zero;
			}
			Control area = view.parent != null ? view.parent : view;
			return (thumb.ScreenRect.center - area.ScreenRect.center) / PixelScale;
		}
	}
}
