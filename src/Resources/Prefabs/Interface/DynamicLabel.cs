using Evrerel.Interface;
using UnityEngine;

/// <summary>
/// The bottom caption: a background, the "caption" button holding the "text", and the target
/// (left) and info (right) buttons that the label makes from their prefabs. Centred at the
/// bottom, 48 points high; the label sizes its width to the caption and the buttons.
/// </summary>
public static class DynamicLabelPrefab
{
	const float Height = 48;

	[RuntimeInitializeOnLoadMethod]
	static void Register()
	{
		Resources.Register("Prefabs/Interface/DynamicLabel", () =>
		{
			GameObject root = new GameObject("DynamicLabel");
			root.layer = LayerMask.NameToLayer("Interface");

			GameObject background = PrefabParts.Child(root, "background");
			PrefabParts.Renderer(background, "Interface/Sprite");
			Sprite9 frame = background.AddComponent<Sprite9>();
			frame.Anchor = new[] { Control.anchor.BOTH_SIDE, Control.anchor.BOTH_SIDE };
			frame.corner = 16;
			frame.color = new Color(0, 0, 0, 0.5f);

			Button caption = PrefabParts.Child(root, "caption").AddComponent<Button>();
			caption.Anchor = new[] { Control.anchor.CENTER, Control.anchor.BOTH_SIDE };
			SpriteText text = PrefabParts.Child(caption.gameObject, "text").AddComponent<SpriteText>();
			text.FontSize = 18;

			DynamicLabel label = root.AddComponent<DynamicLabel>();
			label.Anchor = new[] { Control.anchor.CENTER, Control.anchor.MIN_SIDE };
			label.DesignSize = new Vector2(0, Height);
			label.LeftButtonPrefab = "TargetButton";
			label.RightButtonPrefab = "InfoButton";
			Utils.SetLayerRecursively(root, root.layer);
			return root;
		});
	}
}
