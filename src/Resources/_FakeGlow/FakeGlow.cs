using UnityEngine;

/// <summary>
/// The glow (FakeGlow1) and halo (FakeGlow2) discs that SunGlowFake puts before the Sun or the
/// selected star.
/// </summary>
public static class FakeGlowPrefab
{
	[RuntimeInitializeOnLoadMethod]
	static void Register()
	{
		foreach (string name in new[] { "FakeGlow1", "FakeGlow2" })
			Resources.Register("_FakeGlow/" + name, () =>
			{
				var root = new GameObject(name);
				PrefabParts.Renderer(root, "SunGlow");
				return root;
			});
	}
}
