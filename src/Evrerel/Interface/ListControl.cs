/*
 * Keeps a Slot per item of section 0, built after each reset from ItemCount and GetItemSpace, each
 * slot starting where the previous one ends. _scroll is how far the view has moved along the list.
 * OnLayout clamps _scroll, creates items for slots that overlap the view, releases the rest and
 * sets each live item's border from its start less _scroll. Touch handlers and Update change only
 * _scroll, _velocity and _target, so items move at the next layout.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Evrerel.Interface
{
	/// <summary>
	/// A scrolling list of the items of section 0, one after another along Dimension (1: top to
	/// bottom, 0: left to right). Only the items in view exist: CreateItem makes them as they scroll
	/// in, WillItemDestroy lets a subclass keep them as they scroll out. A drag scrolls, a fling goes
	/// on and slows, the wheel scrolls and a tap on an item calls OnItemClick.
	/// </summary>
	public class ListControl : Control
	{
		const float FlingDamping = 4f;
		const float WheelStep = 40f;

		class Slot
		{
			public int Index;
			public float Start;
			public float Space;
			public Control Item;
		}

		public int Dimension = 1;
		public bool discreteMagnet;
		/// <summary>Room left after the last item, in points.</summary>
		public float maxInset;
		public ClippingPanel clippingPanel;

		readonly List<Slot> _slots = new List<Slot>();
		/// <summary>
		/// Starts true so the first layout builds the slots; ResetContent sets it again to rebuild
		/// them.
		/// </summary>
		bool _reset = true;
		float _scroll;
		float _velocity;
		float _target;
		bool _scrollAnimated;
		int _scrollToItem = -1;

		public override void Awake()
		{
			base.Awake();
			MouseControl = true;
			if (clippingPanel == null)
			{
				clippingPanel = UIBuild.Add<ClippingPanel>(transform, "ClippingPanel");
			}
			clippingPanel.Anchor = new anchor[] { anchor.BOTH_SIDE, anchor.BOTH_SIDE };
		}

		public virtual int ItemCount(int section)
		{
			return 0;
		}

		public virtual float GetItemSpace(int section, int index)
		{
			return 0;
		}

		public virtual Control CreateItem(int section, int index)
		{
			return null;
		}

		/// <summary>True lets the list destroy an item that left the view; false keeps it (made inactive).</summary>
		public virtual bool WillItemDestroy(Control ctrl, int section, int index)
		{
			return true;
		}

		public virtual void OnItemClick(int section, int index)
		{
		}

		public bool IsLastItemInSection(int section, int index)
		{
			return index == ItemCount(section) - 1;
		}

		/// <summary>Drops every item; the next layout asks for them again.</summary>
		public void ResetContent()
		{
			foreach (Slot slot in _slots)
			{
				Release(slot);
			}
			_slots.Clear();
			_reset = true;
		}

		public void ScrollToItem(int section, int index)
		{
			_velocity = 0;
			_scrollAnimated = false;
			_scrollToItem = index;
		}

		/// <summary>Scrolls so that the content at pos (points from its start) is at the start of the view.</summary>
		public void ScrollToPos(float pos, bool animated, bool snapToItem)
		{
			_velocity = 0;
			_scrollToItem = -1;
			_target = snapToItem ? NearestItemStart(pos) : pos;
			_scrollAnimated = animated;
			if (!animated)
			{
				_scroll = _target;
			}
		}

		float ViewSize
		{
			get { return Dimension == 1 ? size.y : size.x; }
		}

		float MaxScroll
		{
			get
			{
				// Slots are contiguous, so the content ends at the last slot's end: content 500,
				// inset 20 and a view of 300 give a largest scroll of 220.
				float content = _slots.Count > 0 ? _slots[_slots.Count - 1].Start + _slots[_slots.Count - 1].Space : 0;
				return Mathf.Max(0, content + maxInset - ViewSize);
			}
		}

		float NearestItemStart(float pos)
		{
			float best = pos;
			foreach (Slot slot in _slots)
			{
				// Slots with no space are skipped; when none are left, pos is returned unchanged.
				if (slot.Space > 0 && (best == pos || Mathf.Abs(slot.Start - pos) < Mathf.Abs(best - pos)))
				{
					best = slot.Start;
				}
			}
			return best;
		}

		void Release(Slot slot)
		{
			if (slot.Item == null)
			{
				return;
			}
			Control item = slot.Item;
			slot.Item = null;
			if (WillItemDestroy(item, 0, slot.Index))
			{
				Destroy(item.gameObject);
			}
			else
			{
				item.SetActive(false);
			}
		}

		public override void OnLayout()
		{
			if (_reset)
			{
				_reset = false;
				float start = 0;
				int count = ItemCount(0);
				for (int i = 0; i < count; ++i)
				{
					float space = GetItemSpace(0, i);
					_slots.Add(new Slot { Index = i, Start = start, Space = space });
					start += space;
				}
			}
			if (_scrollToItem >= 0)
			{
				_scroll = _scrollToItem < _slots.Count ? _slots[_scrollToItem].Start : 0;
				_scrollToItem = -1;
			}
			// Clamped here too, because a reset or a smaller view can shrink MaxScroll below the
			// current scroll.
			_scroll = Mathf.Clamp(_scroll, 0, MaxScroll);

			float view = ViewSize;
			foreach (Slot slot in _slots)
			{
				// A slot is in view when it overlaps the range from _scroll to _scroll + view:
				// with a view of 300 at scroll 120, a slot at 400 with space 50 is in (400 < 420),
				// and one at 420 is not.
				bool inView = slot.Space > 0 && slot.Start + slot.Space > _scroll && slot.Start < _scroll + view;
				if (inView && slot.Item == null)
				{
					slot.Item = CreateItem(0, slot.Index);
					if (slot.Item != null)
					{
						// A kept item was made inactive on release and may be handed back by
						// CreateItem, so it is activated again here.
						UIBuild.Adopt(slot.Item.transform, clippingPanel.transform);
						slot.Item.SetActive(true);
					}
				}
				else if (!inView)
				{
					Release(slot);
				}
				if (slot.Item != null)
				{
					Place(slot);
				}
			}
		}

		void Place(Slot slot)
		{
			Control item = slot.Item;
			int along = Dimension == 1 ? 1 : 0;
			anchor wanted = Dimension == 1 ? anchor.MAX_SIDE : anchor.MIN_SIDE;
			// Items are pinned to the list's start side along the scroll axis (top when vertical,
			// left when horizontal) and stretched across the other axis; a new array is made only
			// when the anchors differ.
			if (item.Anchor == null || item.Anchor.Length < 2 || item.Anchor[along] != wanted || item.Anchor[1 - along] != anchor.BOTH_SIDE)
			{
				item.Anchor = new anchor[2];
				item.Anchor[along] = wanted;
				item.Anchor[1 - along] = anchor.BOTH_SIDE;
			}
			if (Dimension == 1)
			{
				item.DesignSize.y = slot.Space;
				// A larger scroll raises the item: at start 100 and scroll 40, its top sits 60
				// below the list's top.
				item.BorderMax.y = slot.Start - _scroll;
			}
			else
			{
				item.DesignSize.x = slot.Space;
				item.BorderMin.x = slot.Start - _scroll;
			}
		}

		public virtual void Update()
		{
			float dt = Time.deltaTime;
			if (_velocity != 0)
			{
				_scroll += _velocity * dt;
				// Exponential decay keeps about 2% of the speed after each second; the fling stops
				// below 10 per second or past either end, and then settles.
				_velocity *= Mathf.Exp(-FlingDamping * dt);
				if (Mathf.Abs(_velocity) < 10 || _scroll < 0 || _scroll > MaxScroll)
				{
					_velocity = 0;
					Settle();
				}
			}
			else if (_scrollAnimated)
			{
				_scroll += (_target - _scroll) * Mathf.Min(1, dt * 10);
				if (Mathf.Abs(_target - _scroll) < 0.5f)
				{
					_scroll = _target;
					_scrollAnimated = false;
				}
			}
		}

		void Settle()
		{
			if (discreteMagnet)
			{
				ScrollToPos(Mathf.Clamp(_scroll, 0, MaxScroll), true, true);
			}
		}

		float Along(Vector2 delta)
		{
			// A vertical list scrolls with upward motion and a horizontal one with leftward
			// motion, hence the negated x; pixels are divided by PixelScale.
			return (Dimension == 1 ? delta.y : -delta.x) / PixelScale;
		}

		public override void OnBegin(Vector2 pos)
		{
			_velocity = 0;
			_scrollAnimated = false;
		}

		public override void OnMove(Vector2 pos, Vector2 deltaPos)
		{
			_scroll = Mathf.Clamp(_scroll + Along(deltaPos), 0, MaxScroll);
		}

		public override void OnSlide(Vector2 pos, Vector2 deltaPos, float deltaTime)
		{
			// The last slide sets the fling speed: a 30-pixel move in 0.05 s at scale 2 gives 15 /
			// 0.05 = 300 per second.
			_velocity = Along(deltaPos) / deltaTime;
		}

		public override void OnEnd()
		{
			// A drag that ends without a fling settles now; a fling settles in Update when it
			// stops.
			if (_velocity == 0)
			{
				Settle();
			}
		}

		public override void OnWheel(float dy)
		{
			_velocity = 0;
			_scroll = Mathf.Clamp(_scroll - dy * WheelStep, 0, MaxScroll);
		}

		public override void OnClick(Vector2 clickPos)
		{
			foreach (Slot slot in _slots)
			{
				if (slot.Item != null && slot.Item.ScreenRect.Contains(clickPos))
				{
					OnItemClick(0, slot.Index);
					return;
				}
			}
		}
	}
}
