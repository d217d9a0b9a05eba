using Evrerel.Interface;
using UnityEngine;

/// <summary>
/// The search panel: the SearchView alone, 320 points wide; its title bar, field, tabs and list
/// are built in code.
/// </summary>
public static class SearchViewPrefab
{
	[RuntimeInitializeOnLoadMethod]
	static void Register()
	{
		Resources.Register("Search/SearchView", () =>
		{
			GameObject root = new GameObject("SearchView");
			root.layer = LayerMask.NameToLayer("Interface");
			root.AddComponent<SearchView>().DesignSize = new Vector2(320, 0);
			return root;
		});
	}
}
