/*
 * Builds the "SATELLITES" tab as one section holding the provider's search item for each
 * artificial satellite it collected, then refreshes the shared search results.
 */
using UnityEngine;
using Evrerel.Interface;

namespace Evrerel.SolarWalk
{
	public class MissionsSearchTab : SolarWalkSearchTab
	{
		public MissionsSearchTab(SolarWalkSearchProvider provider)
			: base(provider, "SATELLITES", isSearchable: true)
		{
		}

		protected override bool LoadImpl()
		{
			base.LoadImpl();
			SearchSection section = AddSection();
			// GetItem returns the provider's cached item, so loading again reuses the same item
			// objects.
			foreach (Planet sat in Provider.GetObjects("missions"))
			{
				SearchItem item = Provider.GetItem(sat);
				section.AddItem(item);
			}
			Provider.SearchResults.UpdateResults();
			return true;
		}
	}
}
