/*
 * Two shadow builders share Shadow, which makes an Interface-layer sprite textured by its own
 * name, dimmed to 40 percent black. Each builder then sizes one axis to Depth and gives the
 * anchored side a negative border of the same Depth.
 */
using Evrerel.Interface;
using UnityEngine;
using Sprite = Evrerel.Interface.Sprite;

/// <summary>
/// Panel shadows, 6 points deep, laid just outside their panel: "PanelShadowVertical" under its
/// bottom edge, "PanelShadow" beside its right edge.
/// </summary>
public static class PanelShadowPrefabs
{
	const float Depth = 6;

	[RuntimeInitializeOnLoadMethod]
	static void Register()
	{
		Resources.Register("Prefabs/Interface/PanelShadowVertical", () =>
		{
			Sprite shadow = Shadow("PanelShadowVertical", Control.anchor.BOTH_SIDE, Control.anchor.MIN_SIDE);
			shadow.DesignSize.y = Depth;
			// With the strip anchored to the bottom, a border of -Depth moves the 6-point strip
			// from just inside the edge to just beyond it.
			shadow.BorderMin.y = -Depth;
			return shadow.gameObject;
		});
		Resources.Register("Prefabs/Interface/PanelShadow", () =>
		{
			Sprite shadow = Shadow("PanelShadow", Control.anchor.MAX_SIDE, Control.anchor.BOTH_SIDE);
			shadow.DesignSize.x = Depth;
			// The same for the right edge: -Depth puts the strip past it.
			shadow.BorderMax.x = -Depth;
			return shadow.gameObject;
		});
	}

	static Sprite Shadow(string name, Control.anchor x, Control.anchor y)
	{
		GameObject root = new GameObject(name);
		root.layer = LayerMask.NameToLayer("Interface");
		PrefabParts.Renderer(root, "Interface/Sprite").sharedMaterial.mainTexture = Resources.Load<Texture2D>("Textures/Interface/" + name);
		Sprite shadow = root.AddComponent<Sprite>();
		shadow.Anchor = new[] { x, y };
		shadow.color = new Color(0, 0, 0, 0.4f);
		shadow.uv_width = shadow.uv_height = 64;
		return shadow;
	}
}
