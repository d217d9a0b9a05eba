using UnityEngine;

namespace Evrerel.Interface
{
	/// <summary>
	/// A list row: a title ("Text" child), an optional comment under it ("Comment"), an optional
	/// control on its right and a separator line ("Separator"). Drags on it scroll its list.
	/// </summary>
	public class ListItem : Button
	{
		const float Margin = 16;

		SpriteText _text;
		SpriteText _comment;
		SpriteBase _right;
		Transform _separator;

		public override void Awake()
		{
			base.Awake();
			_text = GetChild<SpriteText>("Text");
			_comment = GetChild<SpriteText>("Comment", false);
			_separator = transform.Find("Separator");
		}

		public string Text
		{
			set { _text.Text = value; }
		}

		public string Comment
		{
			set
			{
				if (_comment != null)
				{
					_comment.Text = value;
					_comment.SetActive(!string.IsNullOrEmpty(value));
				}
			}
		}

		public string TextColorTag
		{
			set { _text.colorTag = value; }
		}

		public string CommentColorTag
		{
			set
			{
				if (_comment != null)
				{
					_comment.colorTag = value;
				}
			}
		}

		public bool HasSeparator
		{
			set
			{
				if (_separator != null)
				{
					_separator.gameObject.SetActive(value);
				}
			}
		}

		/// <summary>A sprite shown at the right end of the row, made a child of it.</summary>
		public SpriteBase Right
		{
			get { return _right; }
			set
			{
				_right = value;
				UIBuild.Adopt(_right.transform, transform);
				_right.Anchor = new anchor[] { anchor.MAX_SIDE, anchor.CENTER };
				_right.BorderMax.x = Margin;
			}
		}

		public override void OnLayout()
		{
			base.OnLayout();
			bool withComment = _comment != null && _comment.gameObject.activeSelf;
			_text.Anchor[0] = anchor.MIN_SIDE;
			_text.Anchor[1] = withComment ? anchor.MAX_SIDE : anchor.CENTER;
			_text.BorderMin.x = Margin;
			_text.BorderMax.y = 0;
			if (withComment)
			{
				float gap = Mathf.Max(0, (size.y - _text.DesignSize.y - _comment.DesignSize.y) / 2);
				_text.BorderMax.y = gap;
				_comment.Anchor[0] = _comment.Anchor[1] = anchor.MIN_SIDE;
				_comment.BorderMin.x = Margin;
				_comment.BorderMin.y = gap;
			}
		}

		ListControl List
		{
			get
			{
				for (Transform t = transform.parent; t != null; t = t.parent)
				{
					ListControl list = t.GetComponent<ListControl>();
					if (list != null)
					{
						return list;
					}
				}
				return null;
			}
		}

		public override void OnBegin(Vector2 pos)
		{
			base.OnBegin(pos);
			if (List != null)
			{
				List.OnBegin(pos);
			}
		}

		public override void OnMove(Vector2 pos, Vector2 deltaPos)
		{
			if (List != null)
			{
				List.OnMove(pos, deltaPos);
			}
		}

		public override void OnSlide(Vector2 pos, Vector2 deltaPos, float deltaTime)
		{
			if (List != null)
			{
				List.OnSlide(pos, deltaPos, deltaTime);
			}
		}

		public override void OnWheel(float dy)
		{
			if (List != null)
			{
				List.OnWheel(dy);
			}
		}

		public override void OnEnd()
		{
			base.OnEnd();
			if (List != null)
			{
				List.OnEnd();
			}
		}
	}

	/// <summary>
	/// The mark at the right end of a row that has more inside: a details button or an arrow
	/// ("details" and "arrow" children). A tap on it calls OnButtonClick.
	/// </summary>
	public class ListItemDetails : Button
	{
		public enum ItemDetailsType
		{
			None,
			Details,
			ArrowDirectionLeft
		}

		public void SetType(ItemDetailsType type)
		{
			SetActive(type != ItemDetailsType.None);
			Transform details = transform.Find("details");
			Transform arrow = transform.Find("arrow");
			if (details != null)
			{
				details.gameObject.SetActive(type == ItemDetailsType.Details);
			}
			if (arrow != null)
			{
				arrow.gameObject.SetActive(type == ItemDetailsType.ArrowDirectionLeft);
			}
		}
	}
}
