/*
 * The share sheet is built as one tree: a bottom-anchored view, a SafeZone child of the same
 * 64-point height, a stretched background, and two 120 by 44 buttons at opposite ends. The view
 * gets its buttons through public fields and its safe zone through reflection, and the layer is
 * spread over the tree last, once every child exists.
 */
using Evrerel.Interface;
using UnityEngine;

/// <summary>
/// The share sheet along the bottom edge: a safe zone 64 points high above the screen's bottom
/// inset, with the share button (an icon) on the left and the cancel button (its "normal" and
/// "pressed" texts) on the right.
/// </summary>
public static class ShareViewPrefab
{
	const float Height = 64;

	[RuntimeInitializeOnLoadMethod]
	static void Register()
	{
		Resources.Register("Prefabs/Interface/ShareView", () =>
		{
			GameObject root = new GameObject("ShareView");
			root.layer = LayerMask.NameToLayer("Interface");

			SafeZoneControl safeZone = PrefabParts.Child(root, "SafeZone").AddComponent<SafeZoneControl>();
			safeZone.Anchor = new[] { Control.anchor.BOTH_SIDE, Control.anchor.MIN_SIDE };
			safeZone.DesignSize = new Vector2(0, Height);
			GameObject background = PrefabParts.Child(safeZone.gameObject, "background");
			PrefabParts.Renderer(background, "Interface/Sprite");
			background.AddComponent<Sprite9>().Anchor = new[] { Control.anchor.BOTH_SIDE, Control.anchor.BOTH_SIDE };

			Button share = ShareButton(safeZone, "btnShare", Control.anchor.MIN_SIDE);
			IconButtonPrefabs.Icon(share.gameObject, "icon");
			Button cancel = ShareButton(safeZone, "btnCancel", Control.anchor.MAX_SIDE);
			PrefabParts.Child(cancel.gameObject, "normal").AddComponent<SpriteText>().FontSize = 18;
			SpriteText pressed = PrefabParts.Child(cancel.gameObject, "pressed").AddComponent<SpriteText>();
			pressed.FontSize = 18;
			pressed.color = new Color(0.6f, 0.6f, 0.6f);
			pressed.gameObject.SetActive(false);

			ShareView view = root.AddComponent<ShareView>();
			view.Anchor = new[] { Control.anchor.BOTH_SIDE, Control.anchor.MIN_SIDE };
			view.DesignSize = new Vector2(0, Height);
			view.btnShare = share;
			view.btnCancel = cancel;
			// _safeZoneControl is non-public, so it is set by reflection; if no such field exists,
			// GetField returns null and SetValue throws.
			typeof(ShareView).GetField("_safeZoneControl", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
				.SetValue(view, safeZone);
			// Child makes objects on the default layer, so the Interface layer is copied down the
			// whole tree here.
			Utils.SetLayerRecursively(root, root.layer);
			return root;
		});
	}

	static Button ShareButton(Control parent, string name, Control.anchor side)
	{
		Button button = PrefabParts.Child(parent.gameObject, name).AddComponent<Button>();
		button.Anchor = new[] { side, Control.anchor.CENTER };
		button.DesignSize = new Vector2(120, 44);
		// A 16-point border on both sides keeps each button off the edge its anchor holds.
		button.BorderMin.x = button.BorderMax.x = 16;
		return button;
	}
}
