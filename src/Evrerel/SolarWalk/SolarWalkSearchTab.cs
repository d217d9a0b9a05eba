/*
 * Base for the Solar Walk tabs: it stores the provider before calling Load, so the tabs'
 * overridden LoadImpl can already read Provider while the base constructor runs.
 */
using Evrerel.Interface;

namespace Evrerel.SolarWalk
{
	public class SolarWalkSearchTab : SearchTab
	{
		public SolarWalkSearchProvider Provider { get; private set; }

		public SearchSection StoreSection { get; private set; }

		public SolarWalkSearchTab(SolarWalkSearchProvider provider, string title, bool isSearchable = false)
			: base(title, isSearchable)
		{
			Provider = provider;
			Load();
		}

		protected override bool LoadImpl()
		{
			return true;
		}
	}
}
