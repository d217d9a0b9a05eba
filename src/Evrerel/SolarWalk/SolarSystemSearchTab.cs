/*
 * Fills the "SOLAR" tab: one section lists each top-level body from the provider, each with a
 * child tab of its moons, followed by one non-selectable entry per object group. Each group entry
 * owns a child tab whose first section is filled from the provider's list for that type. The child
 * tabs are kept by type, so LoadType can clear and refill them later.
 */
using System.Collections.Generic;
using System.Linq;
using Evrerel.Interface;

namespace Evrerel.SolarWalk
{
    public class SolarSystemSearchTab : SolarWalkSearchTab
    {
        /// <summary>
        /// Child tab of each group entry, keyed by group type; LoadType skips a type that is not
        /// stored here.
        /// </summary>
        private Dictionary<string, SearchTab> _children = new Dictionary<string, SearchTab>();

        public SolarSystemSearchTab(SolarWalkSearchProvider provider)
            : base(provider, "SOLAR", isSearchable: true)
        {
        }

        protected override bool LoadImpl()
        {
            base.LoadImpl();
            SearchSection section = AddSection();
            foreach (Planet parent in Provider.GetObjects("planets"))
            {
                AddSolarObject(section, parent, this);
            }
            // The key is the type passed to GetObjects, and the value is the localization key used
            // as the entry's tag and title; here both are the same.
            Dictionary<string, string> groups = new Dictionary<string, string>
            {
                { "dwarfs_asteroids", "dwarfs_asteroids" },
                { "comets", "comets" }
            };
            foreach (KeyValuePair<string, string> group in groups)
            {
                string key = group.Key;
                SearchObjectGroup searchObjectGroup = new SearchObjectGroup(group.Value, key);
                // Type -1 and isSelectable false make this a plain header, which GetItemDetailType
                // shows with an arrow instead of Details once it has children.
                SolarWalkSearchItem solarWalkSearchItem = new SolarWalkSearchItem(searchObjectGroup.tag, -1, isAccessible: true, isSelectable: false);
                solarWalkSearchItem.displayName = Localization.Localize(searchObjectGroup.tag);
                section.AddItem(solarWalkSearchItem);
                SearchTab searchTab = solarWalkSearchItem.AddChildren(new SearchTab(solarWalkSearchItem.displayName, isSearchable: false), this);
                searchTab.AddSection();
                // Must be stored before LoadType runs, because LoadType looks the tab up here and
                // fills its section 0.
                _children[key] = searchTab;
                LoadType(key);
            }
            return true;
        }

        /// <summary>
        /// Adds the cached item for a body and, when the provider knows moons for it, a child tab
        /// with one section of them. GetMoons matches only primary planets, so the recursion stops
        /// after one level.
        /// </summary>
        private void AddSolarObject(SearchSection section, Planet solarObject, SearchTab parent)
        {
            SearchItem item = Provider.GetItem(solarObject);
            (item as SolarWalkSearchItem).skyObjectType = 0;
            section.AddItem(item);
            IEnumerable<Planet> moons = Provider.GetMoons(solarObject);
            bool hasMoons = moons.Any();
            bool flag = false;
            if (hasMoons || flag)
            {
                SearchTab searchTab = item.AddChildren(new SearchTab(item.displayName, isSearchable: false), parent);
                if (hasMoons)
                {
                    SearchSection moonSection = searchTab.AddSection();
                    foreach (Planet moon in moons)
                    {
                        AddSolarObject(moonSection, moon, searchTab);
                    }
                }
            }
        }

        private void UpdateSolarObjects(object sender)
        {
            LoadType("dwarfs_asteroids");
            LoadType("comets");
            Provider.SearchResults.UpdateResults();
            OnLoaded();
        }

        /// <summary>
        /// Clears section 0 first, so running it again replaces the group's rows instead of
        /// appending duplicates.
        /// </summary>
        private void LoadType(string type)
        {
            if (_children.TryGetValue(type, out var childTab))
            {
                SearchSection searchSection = childTab[0];
                searchSection.Clear();
                foreach (Planet item in Provider.GetObjects(type))
                {
                    AddSolarObject(searchSection, item, childTab);
                }
            }
        }
    }
}
