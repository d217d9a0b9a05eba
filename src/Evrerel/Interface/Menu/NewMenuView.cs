/*
 * Init loads the menu tree and pushes the root's page. _stack holds the open pages, and only its
 * top page is shown. PageFor makes pages for file items once and keeps them in _pages; pages from
 * AddChild are kept by id in _children, and OpenItem looks there before the file. Each page's bar
 * and content are children of this panel, with the content below the bar. MenuList makes rows
 * through CreateRow, and _rows remembers them so Update can refresh their text each frame.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Evrerel.Interface.Menu
{
	/// <summary>
	/// The menu panel, built from the menu file: a page per entry with items, each a title bar and
	/// a list of rows. A row shows its title or text and its comment or switch state; a tap flips
	/// its switch, runs its action or opens its page. Pages added with AddChild open like the
	/// file's. The back button or key goes back a page, or closes the menu on the first one.
	/// </summary>
	public class NewMenuView : Panel
	{
		class Page
		{
			public MenuItem Item;
			public NavigationBar Bar;
			public Control Content;
		}

		IMenuController _controller;
		MenuItem _root;
		readonly List<Page> _pages = new List<Page>();
		readonly Dictionary<string, Page> _children = new Dictionary<string, Page>();
		readonly List<Page> _stack = new List<Page>();
		readonly List<KeyValuePair<ListItem, MenuItem>> _rows = new List<KeyValuePair<ListItem, MenuItem>>();

		public override PanelAnchorType PanelAnchorX
		{
			get { return PanelAnchorType.Right; }
		}

		public void Init(IMenuController controller, MenuBuilder builder, string path)
		{
			_controller = controller;
			_root = builder.Load(path);
			_stack.Clear();
			// The root page stays at the bottom of the stack; WillOpen and the back button rely on
			// that.
			_stack.Add(PageFor(_root));
			ShowTop();
		}

		/// <summary>Adds a page of the app's own, opened by OpenItem(id).</summary>
		public void AddChild(string id, Control content, NavigationBar titleBar)
		{
			Page page = new Page();
			// An id not found in the file still gets an item, titled with the id itself.
			page.Item = _root.Find(id) ?? new MenuItem { Id = id, Title = id };
			page.Bar = titleBar;
			page.Content = content;
			Attach(page);
			_children[id] = page;
		}

		public void OpenItem(string id)
		{
			Page page;
			if (!_children.TryGetValue(id, out page))
			{
				MenuItem item = _root.Find(id);
				if (item == null || item.Items == null)
				{
					Debug.Log("Menu: no page " + id);
					return;
				}
				page = PageFor(item);
			}
			_stack.Add(page);
			ShowTop();
		}

		Page PageFor(MenuItem item)
		{
			// Pages are matched by item reference, so reopening a page reuses its list and bar.
			foreach (Page p in _pages)
			{
				if (p.Item == item)
				{
					return p;
				}
			}
			Page page = new Page();
			page.Item = item;
			// The root page gets a title bar only when the controller asks for one.
			if (item != _root || _controller.UseDefaultRootTitleBar)
			{
				page.Bar = Utils.CreateComponent<NavigationBar>("Prefabs/Interface/TitleBar");
			}
			MenuList list = UIBuild.Add<MenuList>(transform, "Page " + (item.Id ?? item.Title));
			list.View = this;
			list.Item = item;
			page.Content = list;
			Attach(page);
			_pages.Add(page);
			return page;
		}

		void Attach(Page page)
		{
			float top = 0;
			if (page.Bar != null)
			{
				UIBuild.Adopt(page.Bar.transform, transform);
				page.Bar.ForceInit();
				page.Bar.Anchor = new anchor[] { anchor.BOTH_SIDE, anchor.MAX_SIDE };
				page.Bar.Title.Text = Localization.Localize(page.Item.Title ?? "MENU");
				page.Bar.BackButton.OnButtonClick = (b) =>
				{
					_controller.PlayClick();
					OnBackButtonPressed();
				};
				page.Bar.SetActive(false);
				// The content is pushed down by the bar's height; with no bar it fills the panel.
				top = page.Bar.DesignSize.y;
			}
			UIBuild.Adopt(page.Content.transform, transform);
			page.Content.Anchor = new anchor[] { anchor.BOTH_SIDE, anchor.BOTH_SIDE };
			page.Content.BorderMax.y = top;
			page.Content.SetActive(false);
		}

		void ShowTop()
		{
			Page top = _stack[_stack.Count - 1];
			// Every known page is shown or hidden, so only the top page stays active.
			List<Page> all = new List<Page>(_pages);
			all.AddRange(_children.Values);
			foreach (Page page in all)
			{
				if (page.Bar != null)
				{
					page.Bar.SetActive(page == top);
				}
				page.Content.SetActive(page == top);
			}
			ListControl list = top.Content as ListControl;
			if (list != null)
			{
				// The shown list is rebuilt and scrolled to its first row each time, so CreateRow
				// works out enabled state and separators afresh.
				list.ResetContent();
				list.ScrollToItem(0, 0);
			}
		}

		public override void WillOpen()
		{
			base.WillOpen();
			// Opening the menu always starts from the root page.
			_stack.RemoveRange(1, _stack.Count - 1);
			ShowTop();
		}

		public override void OnBackButtonPressed()
		{
			if (_stack.Count > 1)
			{
				_stack.RemoveAt(_stack.Count - 1);
				ShowTop();
			}
			else
			{
				Close();
			}
		}

		public float RowSpace(MenuItem item)
		{
			return item.Header ? _controller.DefaultSectionHeaderHeight : _controller.DefaultItemHeight;
		}

		string Key(MenuItem item)
		{
			return item.Id ?? item.Title;
		}

		public Control CreateRow(MenuItem page, int index)
		{
			MenuItem item = page.Items[index];
			ListItem row = Utils.CreateComponent<ListItem>("Prefabs/Interface/ListItem");
			row.name = Key(item);
			row.TextColorTag = item.Header ? "cellBottomTextColor" : "cellTextColor";
			row.CommentColorTag = "cellBottomTextColor";
			ShowValues(row, item);
			// A row gets a line only when it is not a header, the next row is not a header and it
			// is not the last row; a non-null answer from the controller overrides this. For rows
			// A, B, header C, D: A has a line, B and D do not.
			bool nextIsHeader = index + 1 < page.Items.Count && page.Items[index + 1].Header;
			bool? separator = _controller.ItemHasSeparator(Key(item));
			row.HasSeparator = separator ?? (!item.Header && !nextIsHeader && index + 1 < page.Items.Count);
			// Headers never take touches; a disabled row is also drawn at half opacity.
			bool enabled = !item.Header && _controller.IsItemEnabled(Key(item));
			row.MouseControl = enabled;
			if (!enabled && !item.Header)
			{
				row.alpha = 0.5f;
			}
			row.OnButtonClick = (b) => OnRowClick(item);
			UIUtils.ChangeStyleRecursively(row.transform, Styles.Instance.ColorByKey, Styles.Instance.FontSizeByKey);
			_rows.Add(new KeyValuePair<ListItem, MenuItem>(row, item));
			return row;
		}

		void ShowValues(ListItem row, MenuItem item)
		{
			// Text names a controller string, shown as returned; otherwise the title is localized.
			row.Text = item.Text != null ? _controller.GetString(item.Text) : Localization.Localize(item.Title);
			if (item.Comment != null)
			{
				row.Comment = _controller.GetString(item.Comment);
			}
			else if (item.Bool != null)
			{
				row.Comment = Localization.Localize(_controller.GetBoolean(item.Bool) ? "MENU_ON" : "MENU_OFF");
			}
			else
			{
				row.Comment = string.Empty;
			}
		}

		void OnRowClick(MenuItem item)
		{
			_controller.PlayClick();
			// Only the first of bool, action and sub-items that is set is used.
			if (item.Bool != null)
			{
				_controller.SetBoolean(item.Bool, !_controller.GetBoolean(item.Bool));
			}
			else if (item.Action != null)
			{
				_controller.PerformAction(item.Action, item.Parameter);
			}
			else if (item.Items != null)
			{
				_stack.Add(PageFor(item));
				ShowTop();
			}
		}

		/// <summary>Keeps the rows' values current, as settings change behind them.</summary>
		public override void Update()
		{
			base.Update();
			// Rows destroyed by their list are dropped first; Unity's null test finds them.
			_rows.RemoveAll(r => r.Key == null);
			foreach (KeyValuePair<ListItem, MenuItem> r in _rows)
			{
				// Only rows on the page now shown are refreshed.
				if (r.Key.gameObject.activeInHierarchy)
				{
					ShowValues(r.Key, r.Value);
				}
			}
		}
	}

	/// <summary>The list of a menu page: a row per entry.</summary>
	public class MenuList : ListControl
	{
		public NewMenuView View;
		public MenuItem Item;

		public override int ItemCount(int section)
		{
			return Item.Items.Count;
		}

		public override float GetItemSpace(int section, int index)
		{
			return View.RowSpace(Item.Items[index]);
		}

		public override Control CreateItem(int section, int index)
		{
			return View.CreateRow(Item, index);
		}
	}
}
