using System;
using System.Collections.Generic;
using UnityEngine;

namespace Evrerel.Interface
{
	/// <summary>
	/// One row of the search: what the list shows and what the filter matches (searchTexts and the comment).
	/// </summary>
	public class SearchItem
	{
		public bool isAccessible = true;
		public bool isSelectable = true;
		public bool isSearchable;
		public List<string> searchTexts;

		public virtual string name { get; set; }
		public virtual string displayName { get; set; }
		public virtual string comment { get; set; }
		public virtual Texture itemImage { get; set; }
		public virtual object optionalParam { get; set; }

		public SearchTab Children { get; private set; }

		public bool HasChildren
		{
			get
			{
				return Children != null;
			}
		}

		public SearchTab AddChildren(SearchTab children, SearchTab parent)
		{
			children.Parent = parent;
			Children = children;
			return children;
		}

		public bool Matches(string filter)
		{
			if (searchTexts != null)
			{
				foreach (string text in searchTexts)
				{
					if (text != null && text.IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0)
					{
						return true;
					}
				}
			}
			return !string.IsNullOrEmpty(comment) && comment.IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0;
		}
	}

	public class SearchSection
	{
		public List<SearchItem> Items = new List<SearchItem>();

		public void AddItem(SearchItem item)
		{
			Items.Add(item);
		}

		public void Clear()
		{
			Items.Clear();
		}
	}

	/// <summary>
	/// A page of sections. Load fills it once through LoadImpl; child tabs keep their parent for the way back.
	/// </summary>
	public class SearchTab
	{
		public string Title { get; private set; }
		public bool IsSearchable { get; private set; }
		public bool IsLoaded { get; private set; }
		public SearchTab Parent { get; set; }
		public List<SearchSection> Sections = new List<SearchSection>();

		public SearchTab(string title, bool isSearchable)
		{
			Title = title;
			IsSearchable = isSearchable;
		}

		public SearchSection this[int index]
		{
			get
			{
				return Sections[index];
			}
		}

		public SearchSection AddSection()
		{
			SearchSection section = new SearchSection();
			Sections.Add(section);
			return section;
		}

		public void Load()
		{
			if (IsLoaded)
			{
				return;
			}
			if (LoadImpl())
			{
				OnLoaded();
			}
		}

		protected virtual bool LoadImpl()
		{
			return true;
		}

		protected void OnLoaded()
		{
			IsLoaded = true;
		}
	}

	/// <summary>
	/// The tab of matches for the current filter; when nothing matches it holds NothingFoundItem.
	/// </summary>
	public class SearchResults : SearchTab
	{
		SearchProvider _provider;
		List<SearchItem> _found = new List<SearchItem>();

		public SearchItem NothingFoundItem;
		public string Filter = string.Empty;

		public SearchResults(SearchProvider provider) : base("SEARCH_RESULTS", false)
		{
			_provider = provider;
			AddSection();
		}

		public void UpdateResults()
		{
			this[0].Clear();
			if (!string.IsNullOrEmpty(Filter))
			{
				_provider.FilterItems(Filter, ref _found);
				this[0].Items.AddRange(_found);
				if (_found.Count == 0 && NothingFoundItem != null)
				{
					this[0].AddItem(NothingFoundItem);
				}
			}
			OnLoaded();
		}
	}

	public class SearchColorTags
	{
		public string TextColorTag;
		public string CommentColorTag;

		public SearchColorTags(string textColorTag, string commentColorTag)
		{
			TextColorTag = textColorTag;
			CommentColorTag = commentColorTag;
		}
	}

	/// <summary>
	/// The data behind SearchView: its tabs, its results and how each row looks and acts.
	/// </summary>
	public abstract class SearchProvider
	{
		public List<SearchTab> Tabs = new List<SearchTab>();
		public SearchResults SearchResults;

		protected SearchProvider()
		{
			SearchResults = new SearchResults(this);
		}

		public abstract IEnumerable<SearchItem> Items { get; }

		public virtual bool SelectItem(SearchItem searchItem)
		{
			return searchItem.isSelectable && searchItem.isAccessible;
		}

		public virtual Control GetCustomIcon(SearchItem searchItem)
		{
			return null;
		}

		public abstract string GetItemPrefabPath(int tabIndex, int section, int index);
		public abstract SearchColorTags GetColorTags(SearchItem searchItem, SearchTab searchTab);
		public abstract ListItemDetails.ItemDetailsType GetItemDetailType(SearchItem searchItem, SearchTab searchTab);
		public abstract bool GetPlayClickOnItemAudio(int tabIndex, int section, int index);
		public abstract void AddToSearchableItems(SearchItem item);
		public abstract void FilterItems(string filterString, ref List<SearchItem> result);
	}

	/// <summary>
	/// All searchable items of the app; a substring of a name or a synonym finds them, letter case aside.
	/// </summary>
	public class SearchIndex
	{
		static SearchIndex _instance;
		List<SearchItem> _items = new List<SearchItem>();

		public static SearchIndex Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new SearchIndex();
				}
				return _instance;
			}
		}

		public void AddItem(SearchItem item)
		{
			if (!_items.Contains(item))
			{
				_items.Add(item);
			}
		}

		public void Clear()
		{
			_items.Clear();
		}

		public void FindExactSubsting(string filter, ref List<SearchItem> result)
		{
			result.Clear();
			foreach (SearchItem item in _items)
			{
				if (item.isSearchable && item.Matches(filter))
				{
					result.Add(item);
				}
			}
		}
	}
}
