using UnityEngine;

/// <summary>
/// Body prefabs. The root holds Planet and the orbit "Line"; "Tilt" (detached, placed, scaled by
/// the radius and turned by Planet.Construct and Move) holds the unit-sphere "Surface" with its
/// level-of-detail meshes and a collider for taps, and on round bodies the "Atmosphere" limb
/// billboard. BasePlanet serves most bodies; the irregular moons and asteroids differ only in
/// their models, so they share this form without an atmosphere.
/// </summary>
public static class BasePlanetPrefab
{
	static Mesh[] lods;

	[RuntimeInitializeOnLoadMethod]
	static void Register()
	{
		Resources.Register("_Planets/BasePlanet", () => Build("BasePlanet", true).gameObject);
		foreach (string name in new[] { "Hyperion", "Phobos", "Deimos", "Larissa", "Proteus", "Nereid", "Haumea", "Eros", "Golevka", "Ida", "Kleopatra" })
			Resources.Register("_Planets/" + name, () => Build(name, false).gameObject);
	}

	public static Planet Build(string name, bool atmosphere)
	{
		if (lods == null)
			lods = new[] { new Mesh(), new Mesh(), new Mesh(), new Mesh() };

		var root = new GameObject(name);
		var planet = root.AddComponent<Planet>();
		planet.MeshLods = lods;
		PrefabParts.Child(root, "Line").AddComponent<GLLine>();

		var tilt = PrefabParts.Child(root, "Tilt");
		var surface = PrefabParts.Child(tilt, "Surface");
		PrefabParts.Renderer(surface, "Surface/Planet");
		surface.GetComponent<MeshFilter>().sharedMesh = lods[0];
		surface.AddComponent<SphereCollider>().radius = 1f;
		if (atmosphere)
			PrefabParts.Renderer(PrefabParts.Child(tilt, "Atmosphere"), "Atmosphere");
		return planet;
	}

	public static GameObject Tilt(Planet planet)
	{
		return planet.transform.Find("Tilt").gameObject;
	}
}
