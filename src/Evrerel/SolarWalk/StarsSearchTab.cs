/*
 * Fills the "STAR" tab with one section of cached items for the provider's star names, sets each
 * to type 2 so it uses the star icon, then refreshes the shared results.
 */
using Evrerel.Interface;

namespace Evrerel.SolarWalk
{
	public class StarsSearchTab : SolarWalkSearchTab
	{
		public StarsSearchTab(SolarWalkSearchProvider provider)
			: base(provider, "STAR", isSearchable: true)
		{
		}

		protected override bool LoadImpl()
		{
			base.LoadImpl();
			SearchSection section = AddSection();
			foreach (string star in Provider.GetStringObjects("stars"))
			{
				SearchItem item = Provider.GetItem(star);
				(item as SolarWalkSearchItem).skyObjectType = 2;
				// This does not add search text, because the displayName setter seeds searchTexts
				// only when it is still null.
				item.displayName = Localization.Localize("name_" + star, "name");
				section.AddItem(item);
			}
			Provider.SearchResults.UpdateResults();
			return true;
		}
	}
}
