using Evrerel.Interface;
using UnityEngine;
using Sprite = Evrerel.Interface.Sprite;

/// <summary>
/// A search row, 56 points high: the name ("Text"), the synonyms under it ("Comment"), a
/// one-point "Separator" along the bottom and, at the right end, the "Details" mark whose
/// "details" icon or "arrow" shows that the row has more inside.
/// </summary>
public static class SearchItemPrefab
{
	const float MarkSize = 44;

	[RuntimeInitializeOnLoadMethod]
	static void Register()
	{
		Resources.Register("Prefabs/Interface/Search/SearchItem", () =>
		{
			GameObject root = new GameObject("SearchItem");
			root.layer = LayerMask.NameToLayer("Interface");

			PrefabParts.Child(root, "Text").AddComponent<SpriteText>().FontSize = 17;
			PrefabParts.Child(root, "Comment").AddComponent<SpriteText>().FontSize = 13;

			GameObject line = PrefabParts.Child(root, "Separator");
			PrefabParts.Renderer(line, "Interface/Sprite");
			Sprite separator = line.AddComponent<Sprite>();
			separator.Anchor = new[] { Control.anchor.BOTH_SIDE, Control.anchor.MIN_SIDE };
			separator.DesignSize = new Vector2(0, 1);
			separator.BorderMin.x = 16;
			separator.colorTag = "cellBottomTextColor";

			ListItemDetails details = PrefabParts.Child(root, "Details").AddComponent<ListItemDetails>();
			details.Anchor = new[] { Control.anchor.MAX_SIDE, Control.anchor.CENTER };
			details.DesignSize = new Vector2(MarkSize, MarkSize);
			IconButtonPrefabs.Icon(details.gameObject, "details");
			IconButtonPrefabs.Icon(details.gameObject, "arrow");

			root.AddComponent<ListItem>().DesignSize = new Vector2(0, 56);
			Utils.SetLayerRecursively(root, root.layer);
			return root;
		});
	}
}
