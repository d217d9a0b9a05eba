using System;
using Evrerel.Service.Gallery;
using UnityEngine;

namespace Evrerel.Interface
{
	/// <summary>
	/// A gallery picture over the whole panel, with its number. It grows out of its thumbnail and
	/// shrinks back into it; a swipe shows the next or the previous picture, a tap asks to close.
	/// </summary>
	public class BigGalleryView : Control
	{
		const float AnimationTime = 0.3f;

		public string[] pictures = new string[0];
		public int index;
		public ScaleMode ImageScaleMode;
		public PictureProvider PictureProvider;
		public Action CloseDelegate;

		Sprite _image;
		SpriteText _caption;
		Vector2 _thumbPos;
		Vector2 _thumbSize;
		float _progress;
		bool _closing;

		public override void Awake()
		{
			base.Awake();
			MouseControl = true;
			Anchor = new anchor[] { anchor.BOTH_SIDE, anchor.BOTH_SIDE };
			_image = AddPicture(transform);
			_caption = UIBuild.Add<SpriteText>(transform, "Caption");
			_caption.Anchor = new anchor[] { anchor.CENTER, anchor.MIN_SIDE };
			_caption.BorderMin.y = 16;
		}

		/// <summary>A picture control: a sprite with its own mesh and material, empty until ShowPicture.</summary>
		public static Sprite AddPicture(Transform parent)
		{
			GameObject obj = new GameObject("Image");
			UIBuild.Adopt(obj.transform, parent);
			obj.AddComponent<MeshFilter>();
			obj.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Unlit/Texture"));
			return obj.AddComponent<Sprite>();
		}

		public static void ShowPicture(Sprite image, Texture2D texture)
		{
			if (image == null)
			{
				return;
			}
			image.meshRenderer.sharedMaterial.mainTexture = texture;
			image.uv_left = image.uv_top = 0;
			image.uv_width = texture.width;
			image.uv_height = texture.height;
			image.UpdateMesh();
		}

		/// <summary>Shows picture i, growing from a thumbnail at pos (from the centre, in points) of the given size.</summary>
		public void ShowImage(int i, Vector2 pos, Vector2 thumbSize)
		{
			_thumbPos = pos;
			_thumbSize = thumbSize;
			_closing = false;
			Show(i);
		}

		/// <summary>Shrinks the picture into its thumbnail at pos and hides the view.</summary>
		public void CloseImage(Vector2 pos, Vector2 thumbSize)
		{
			_thumbPos = pos;
			_thumbSize = thumbSize;
			_closing = true;
		}

		void Show(int i)
		{
			index = Mathf.Clamp(i, 0, pictures.Length - 1);
			_caption.Text = (index + 1) + " / " + pictures.Length;
			_image.uv_width = _image.uv_height = 0;
			if (PictureProvider != null && pictures.Length > 0)
			{
				PictureProvider.RequestPicture(pictures[index], false, (tex) => ShowPicture(_image, tex));
			}
		}

		void Update()
		{
			_progress = Mathf.Clamp01(_progress + (_closing ? -1 : 1) * Time.deltaTime / AnimationTime);
			if (_closing && _progress <= 0)
			{
				_closing = false;
				SetActive(false);
			}
		}

		public override void OnLayout()
		{
			// The picture fills the view keeping its proportions (ASPECT_FILL_TO_FIT); what sticks out is cut.
			Vector2 full = size;
			if (_image.uv_width > 0 && _image.uv_height > 0)
			{
				float scale = Mathf.Max(size.x / _image.uv_width, size.y / _image.uv_height);
				full = new Vector2(_image.uv_width, _image.uv_height) * scale;
			}
			float t = MathLib.AnimatedFloat.Smooth(_progress);
			Vector2 centre = _thumbPos * (1 - t);
			_image.DesignSize = _thumbSize * (1 - t) + full * t;
			_image.BorderMin = centre * 2;
			_image.BorderMax = Vector2.zero;
		}

		public override void OnClick(Vector2 clickPos)
		{
			if (CloseDelegate != null)
			{
				CloseDelegate();
			}
		}

		public override void OnSlide(Vector2 pos, Vector2 deltaPos, float deltaTime)
		{
			if (Mathf.Abs(deltaPos.x) > Mathf.Abs(deltaPos.y))
			{
				Show(index + (deltaPos.x < 0 ? 1 : -1));
			}
		}
	}
}
