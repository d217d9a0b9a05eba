/*
 * Builds the search data for the Solar Walk interface. Prepare sorts the bodies of SolarSystem
 * into top-level planets, moons per primary planet, artificial satellites, comets and
 * dwarfs/asteroids, and also collects star names. The three tabs then read those lists through
 * GetObjects, GetStringObjects and GetMoons. Items are created on demand and cached by name, so
 * each body maps to one item, which is also added to SearchIndex for text search. Selecting an
 * item raises ItemSelected with its type code and tag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Evrerel.Interface;

namespace Evrerel.SolarWalk
{
	public class SolarWalkSearchProvider : SearchProvider
	{
		private const string NO_MORE_SATELLITES = "NO_MORE_SATELLITES";

		private const string LOAD_MORE_SATELLITES = "LOAD_MORE_SATELLITES";

		private const string NOTHING_FOUND = "NOTHING_FOUND";

		/// <summary>
		/// Moons per primary planet, indexed in the same order as
		/// SolarSystem.Instance.primaryPlanets.
		/// </summary>
		private List<Planet>[] children;

		private List<Planet> sats = new List<Planet>();

		private List<Planet> topObjects = new List<Planet>();

		private List<Planet> comets = new List<Planet>();

		private List<Planet> dwarfs = new List<Planet>();

		private List<string> stars = new List<string>();

		/// <summary>
		/// Cache of created items, keyed by body name or star name.
		/// </summary>
		private Dictionary<string, SearchItem> SearchItems { get; set; }

		public SearchView SearchView { get; set; }

		public PanelManager PanelManager { get; private set; }

		public override IEnumerable<SearchItem> Items => SearchItems.Values;

		public IEnumerable<Planet> AllParentSolarObjects => topObjects;

		public event Action<int, string> ItemSelected;

		public event Action StoreSelected;

		public SolarWalkSearchProvider()
		{
			PanelManager = GameObject.Find("PanelManager").GetComponent<PanelManager>();
			SearchItems = new Dictionary<string, SearchItem>();
			// Prepare must run before the tabs are created, because the tab constructors call Load
			// and the tabs fill their rows from these lists.
			Prepare();
			Tabs.Add(new SolarSystemSearchTab(this));
			Tabs.Add(new StarsSearchTab(this));
			Tabs.Add(new MissionsSearchTab(this));
			foreach (SearchTab tab in Tabs)
			{
				tab.Load();
			}
			// Created after the tabs, and it is neither cached nor added to the search index.
			SearchResults.NothingFoundItem = CreateFakeSearchItem(NOTHING_FOUND, null, null, isSelectable: false);
		}

		private void Prepare()
		{
			children = new List<Planet>[SolarSystem.Instance.primaryPlanets.Length];
			for (int i = 0; i < children.Length; i++)
			{
				children[i] = new List<Planet>();
			}
            foreach (Planet planet in SolarSystem.Instance.AllPlanets)
            {
                if (planet != null)
                {
                    int primaryIndex = Array.IndexOf(SolarSystem.Instance.primaryPlanets, planet);
                    // Comets (pEm set) and dwarfs/asteroids are left out of this pass and
                    // collected by the later loop.
                    if (!(planet.pEm != null) && !planet.IsDwarfOrAsteroid)
                    {
                        if (primaryIndex < 0 && !planet.IsArtificialSatellite)
                        {
                            int parentIndex = Array.IndexOf(SolarSystem.Instance.primaryPlanets, planet.ParentPlanet);
                            // A body orbiting "pluto_b" is attached to Pluto instead, and
                            // "pluto_b" itself is never listed as a moon; a moon whose parent is
                            // not a primary planet is dropped.
                            if (parentIndex == -1 && planet.ParentPlanet.name == "pluto_b")
                            {
                                parentIndex = Array.IndexOf(SolarSystem.Instance.primaryPlanets, SolarSystem.Instance.pluto);
                            }
                            if (parentIndex != -1 && planet.name != "pluto_b")
                            {
                                children[parentIndex].Add(planet);
                            }
                        }
                        else if (planet.IsArtificialSatellite)
                        {
                            sats.Add(planet);
                        }
                    }
                }
            }

			// Every non-null primary planet becomes a top-level entry, in primaryPlanets order,
			// whether it has moons or not.
			for (int j = 0; j < SolarSystem.Instance.primaryPlanets.Length; j++)
			{
				Planet primary = SolarSystem.Instance.primaryPlanets[j];
				if (primary != null)
				{
					if (children[j].Count == 0)
					{
						topObjects.Add(primary);
					}
					else
					{
						topObjects.Add(primary);
					}
				}
			}
        foreach (Planet planet in SolarSystem.Instance.AllPlanets)
        {
            if (planet != null)
            {
                if (planet.pEm != null)
                {
                    comets.Add(planet);
                }
                else if (planet.IsDwarfOrAsteroid)
                {
                    dwarfs.Add(planet);
                }
            }
        }

			List<StarInfo> starInfos = PlanetLoader.StarInfos;
			// Starts at 1, so the first entry of PlanetLoader.StarInfos gets no star row.
			for (int k = 1; k < starInfos.Count; k++)
			{
				stars.Add(starInfos[k].Name);
			}
		}

		public IEnumerable<string> GetStringObjects(string objectType)
		{
			switch (objectType)
			{
			case "stars":
				return stars;
			default:
				return Enumerable.Empty<string>();
			}
		}

		/// <summary>
		/// Returns the provider's own lists, in the order Prepare collected them; an unknown type
		/// gives an empty sequence.
		/// </summary>
		public IEnumerable<Planet> GetObjects(string objectType)
		{
			switch (objectType)
			{
			case "planets":
				return topObjects;
			case "dwarfs_asteroids":
				return dwarfs;
			case "comets":
				return comets;
			case "missions":
				return sats;
			default:
				return Enumerable.Empty<Planet>();
			}
		}

		/// <summary>
		/// Matches by reference against primaryPlanets, so any other body, including a moon, gets
		/// no moons.
		/// </summary>
		public IEnumerable<Planet> GetMoons(Planet solarObject)
		{
			for (int i = 0; i < SolarSystem.Instance.primaryPlanets.Length; i++)
			{
				if (SolarSystem.Instance.primaryPlanets[i] == solarObject)
				{
					return children[i];
				}
			}
			return Enumerable.Empty<Planet>();
		}

		public IEnumerable<string> GetMoons(string solarObject)
		{
			return Enumerable.Empty<string>();
		}

		public SearchItem GetItem(Planet skyObject)
		{
			return GetItem(SearchItems, skyObject);
		}

		public SearchItem GetItem(string skyObject)
		{
			return GetItem(SearchItems, skyObject);
		}

		public IEnumerable<SearchItem> GetMissionItems()
		{
			return Enumerable.Empty<SearchItem>();
		}

		private SearchItem GetItem(Dictionary<string, SearchItem> items, Planet skyObject)
		{
			if (!items.TryGetValue(skyObject.name, out var value))
			{
				// Type 1 for artificial satellites and 0 for any other body; the item is built
				// from objectTag, while the cache key is name.
				int type = (skyObject.IsArtificialSatellite ? 1 : 0);
				value = new SolarWalkSearchItem(skyObject.objectTag, type, isAccessible: true, isSelectable: true);
				value.isSearchable = true;
				items[skyObject.name] = value;
				if (items == SearchItems)
				{
					AddToSearchableItems(value);
				}
			}
			return value;
		}

		private SearchItem GetItem(Dictionary<string, SearchItem> items, string skyObject)
		{
			if (!items.TryGetValue(skyObject, out var value))
			{
				// Star items start with type -1; StarsSearchTab sets them to 2 afterwards.
				value = new SolarWalkSearchItem(skyObject, -1, isAccessible: true, isSelectable: true);
				value.isSearchable = true;
				items[skyObject] = value;
				AddToSearchableItems(value);
			}
			return value;
		}

		public SearchItem CreateFakeSearchItem(string name, string displayName = null, string comment = null, bool isSelectable = true)
		{
			SearchObjectGroup searchObjectGroup = new SearchObjectGroup(name, "none");
			// The group only serves to localize the name, and isSelectable sets both accessibility
			// and selectability.
			SolarWalkSearchItem solarWalkSearchItem = new SolarWalkSearchItem(searchObjectGroup.Title, -1, isSelectable, isSelectable);
			solarWalkSearchItem.displayName = ((displayName != null) ? Localization.Localize(displayName) : Localization.Localize(name));
			solarWalkSearchItem.comment = ((comment != null) ? Localization.Localize(comment) : string.Empty);
			// Removes the search text that the displayName setter seeded in the constructor, so
			// the placeholder carries none.
			solarWalkSearchItem.searchTexts.Clear();
			return solarWalkSearchItem;
		}

		public override bool SelectItem(SearchItem searchItem)
		{
			if (!base.SelectItem(searchItem))
			{
				return false;
			}
			// An item named NOTHING_FOUND is accepted as selected but raises no ItemSelected
			// event.
			if (searchItem.name == NOTHING_FOUND)
			{
				return true;
			}
			string skyObjectTag = (searchItem as SolarWalkSearchItem).skyObjectTag;
			if (skyObjectTag != null && this.ItemSelected != null)
			{
				this.ItemSelected((searchItem as SolarWalkSearchItem).skyObjectType, skyObjectTag);
			}
			return true;
		}

		public override string GetItemPrefabPath(int tabIndex, int section, int index)
		{
			return "Prefabs/Interface/Search/SearchItem";
		}

		public override SearchColorTags GetColorTags(SearchItem searchItem, SearchTab searchTab)
		{
			return new SearchColorTags("cellTextColor", "cellBottomTextColor");
		}

		public override ListItemDetails.ItemDetailsType GetItemDetailType(SearchItem searchItem, SearchTab searchTab)
		{
			// Rows with children outside the results list show Details when selectable and an
			// arrow when not; every other row shows nothing.
			if (searchItem.HasChildren && searchTab != SearchResults)
			{
				return searchItem.isSelectable ? ListItemDetails.ItemDetailsType.Details : ListItemDetails.ItemDetailsType.ArrowDirectionLeft;
			}
			return ListItemDetails.ItemDetailsType.None;
		}

		public override bool GetPlayClickOnItemAudio(int tabIndex, int section, int index)
		{
			return false;
		}

		public override Control GetCustomIcon(SearchItem searchItem)
		{
			return base.GetCustomIcon(searchItem);
		}

		public override void AddToSearchableItems(SearchItem item)
		{
			SearchIndex.Instance.AddItem(item);
		}

		public override void FilterItems(string filterString, ref List<SearchItem> result)
		{
			SearchIndex.Instance.FindExactSubsting(filterString, ref result);
		}
	}
}
