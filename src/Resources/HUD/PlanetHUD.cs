using UnityEngine;

/// <summary>
/// The markers of bodies (PlanetHUD) and satellites (ASatHUD), drawn by the Hud camera in pixels:
/// the "target" marker that HudObject moves to the body's screen point, and its "caption" below.
/// </summary>
public static class PlanetHUDPrefab
{
	[RuntimeInitializeOnLoadMethod]
	static void Register()
	{
		foreach (string name in new[] { "PlanetHUD", "ASatHUD" })
			Resources.Register("HUD/" + name, () =>
			{
				var root = new GameObject(name);
				root.AddComponent<HudObject>();
				var target = PrefabParts.Child(root, "target");
				PrefabParts.Renderer(target, "Hud/Target");
				var caption = PrefabParts.Child(target, "caption");
				caption.transform.localPosition = new Vector3(0f, -12f, 0f);
				PrefabParts.Text(caption, 28, 14f);
				Utils.SetLayerRecursively(root, LayerMask.NameToLayer("Hud"));
				return root;
			});
	}
}
