using Evrerel.Interface;
using UnityEngine;

/// <summary>
/// The info panel's list items: "TextItem", a text; "TextItemClickable", a text with a "Button"
/// over it (the link under a text); "TableRow", a figure's name ("LeftPart/Left") and value
/// ("RightPart/Right"), each part on its own "background".
/// </summary>
public static class InfoItemPrefabs
{
	[RuntimeInitializeOnLoadMethod]
	static void Register()
	{
		Resources.Register("Prefabs/Interface/Info/TextItem", () => Text("TextItem"));
		Resources.Register("Prefabs/Interface/Info/TextItemClickable", () =>
		{
			GameObject root = Text("TextItemClickable");
			root.GetComponent<SpriteText>().color = new Color(0.44f, 0.72f, 1f);
			Button button = PrefabParts.Child(root, "Button").AddComponent<Button>();
			button.Anchor = new[] { Control.anchor.BOTH_SIDE, Control.anchor.BOTH_SIDE };
			Utils.SetLayerRecursively(root, root.layer);
			return root;
		});
		Resources.Register("Prefabs/Interface/Info/TableRow", () =>
		{
			GameObject root = new GameObject("TableRow");
			root.layer = LayerMask.NameToLayer("Interface");
			TableRow row = root.AddComponent<TableRow>();
			row.leftRatio = 0.45f;
			row.rowDistance = 8;
			Part(root, "LeftPart", "Left");
			Part(root, "RightPart", "Right");
			Utils.SetLayerRecursively(root, root.layer);
			return root;
		});
	}

	static GameObject Text(string name)
	{
		GameObject root = new GameObject(name);
		root.layer = LayerMask.NameToLayer("Interface");
		root.AddComponent<SpriteText>().FontSize = 16;
		return root;
	}

	/// <summary>A stretched part (the row sets its far border) with a background and a text at its left, centred in height.</summary>
	static void Part(GameObject row, string name, string textName)
	{
		Control part = PrefabParts.Child(row, name).AddComponent<Control>();
		part.Anchor = new[] { Control.anchor.BOTH_SIDE, Control.anchor.BOTH_SIDE };
		GameObject background = PrefabParts.Child(part.gameObject, "background");
		PrefabParts.Renderer(background, "Interface/Sprite");
		background.AddComponent<Sprite9>().Anchor = new[] { Control.anchor.BOTH_SIDE, Control.anchor.BOTH_SIDE };
		SpriteText text = PrefabParts.Child(part.gameObject, textName).AddComponent<SpriteText>();
		text.Anchor = new[] { Control.anchor.MIN_SIDE, Control.anchor.CENTER };
		text.BorderMin.x = 8;
		text.BorderMax.x = 4;
		text.FontSize = 15;
	}
}
