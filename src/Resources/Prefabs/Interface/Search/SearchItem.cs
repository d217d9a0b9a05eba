using Evrerel.Interface;
using UnityEngine;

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
		Resources.Register("Prefabs/Interface/Search/SearchItem", () => ListItemPrefab.Build("SearchItem", root =>
		{
			ListItemDetails details = PrefabParts.Child(root, "Details").AddComponent<ListItemDetails>();
			details.Anchor = new[] { Control.anchor.MAX_SIDE, Control.anchor.CENTER };
			details.DesignSize = new Vector2(MarkSize, MarkSize);
			IconButtonPrefabs.Icon(details.gameObject, "details");
			IconButtonPrefabs.Icon(details.gameObject, "arrow");
		}));
	}
}
