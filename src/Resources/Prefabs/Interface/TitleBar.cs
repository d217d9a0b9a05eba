using Evrerel.Interface;
using UnityEngine;

/// <summary>
/// The bar on top of a panel, 44 points high: the "Title" text in the middle and the
/// "BackButton" (an icon) on the left.
/// </summary>
public static class TitleBarPrefab
{
	const float Height = 44;

	[RuntimeInitializeOnLoadMethod]
	static void Register()
	{
		Resources.Register("Prefabs/Interface/TitleBar", () =>
		{
			GameObject root = new GameObject("TitleBar");
			root.layer = LayerMask.NameToLayer("Interface");

			SpriteText title = PrefabParts.Child(root, "Title").AddComponent<SpriteText>();
			title.FontSize = 18;
			title.colorTag = "cellTextColor";

			Button back = PrefabParts.Child(root, "BackButton").AddComponent<Button>();
			back.Anchor = new[] { Control.anchor.MIN_SIDE, Control.anchor.CENTER };
			back.DesignSize = new Vector2(Height, Height);
			IconButtonPrefabs.Icon(back.gameObject, "icon");

			root.AddComponent<NavigationBar>().DesignSize = new Vector2(0, Height);
			Utils.SetLayerRecursively(root, root.layer);
			return root;
		});
	}
}
