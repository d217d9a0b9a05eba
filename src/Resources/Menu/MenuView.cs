using Evrerel.Interface.Menu;
using UnityEngine;

/// <summary>
/// The menu panel: the NewMenuView alone, 320 points wide; its title bars and lists are built in
/// code from the menu file.
/// </summary>
public static class MenuViewPrefab
{
	[RuntimeInitializeOnLoadMethod]
	static void Register()
	{
		Resources.Register("Menu/MenuView", () =>
		{
			GameObject root = new GameObject("MenuView");
			root.layer = LayerMask.NameToLayer("Interface");
			root.AddComponent<NewMenuView>().DesignSize = new Vector2(320, 0);
			return root;
		});
	}
}
