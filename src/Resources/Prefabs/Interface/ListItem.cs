using Evrerel.Interface;
using UnityEngine;
using Sprite = Evrerel.Interface.Sprite;

/// <summary>
/// A list row, 56 points high: the "Text", the smaller "Comment" under it and a one-point
/// "Separator" line along the bottom; the row lays the texts out itself.
/// </summary>
public static class ListItemPrefab
{
	[RuntimeInitializeOnLoadMethod]
	static void Register()
	{
		Resources.Register("Prefabs/Interface/ListItem", () => Build("ListItem", null));
	}

	/// <summary>The row; the search row adds its details mark through addParts before the ListItem wakes.</summary>
	public static GameObject Build(string name, System.Action<GameObject> addParts)
	{
		GameObject root = new GameObject(name);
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
		if (addParts != null)
		{
			addParts(root);
		}

		root.AddComponent<ListItem>().DesignSize = new Vector2(0, 56);
		Utils.SetLayerRecursively(root, root.layer);
		return root;
	}
}
