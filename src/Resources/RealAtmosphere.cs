using UnityEngine;

/// <summary>
/// Earth's scattering atmosphere, hung under its tilt: the sky shell "AtmFromSpace" and the lit
/// ground sphere "GroundFromSpace".
/// </summary>
public static class RealAtmospherePrefab
{
	[RuntimeInitializeOnLoadMethod]
	static void Register()
	{
		Resources.Register("RealAtmosphere", () =>
		{
			var root = new GameObject("RealAtmosphere");
			var sky = PrefabParts.Child(root, "AtmFromSpace");
			PrefabParts.Renderer(sky, "Atmosphere/SkyFromSpace");
			sky.transform.localScale = Vector3.one * 1.025f;
			var ground = PrefabParts.Child(root, "GroundFromSpace");
			PrefabParts.Renderer(ground, "Atmosphere/GroundFromSpace");
			ground.AddComponent<GroundFromSpace>();
			return root;
		});
	}
}
