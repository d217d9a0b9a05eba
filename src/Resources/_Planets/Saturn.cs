using UnityEngine;

/// <summary>
/// The ringed planets, Saturn and Uranus: a round body with "Tilt/Rings". The ring mesh is sized
/// in Earth radii; RealRingsRadius is the outer edge (PlanetLoader sets Uranus's).
/// </summary>
public static class SaturnPrefab
{
	[RuntimeInitializeOnLoadMethod]
	static void Register()
	{
		foreach (string name in new[] { "Saturn", "Uranus" })
			Resources.Register("_Planets/" + name, () =>
			{
				Planet planet = BasePlanetPrefab.Build(name, true);
				PrefabParts.Renderer(PrefabParts.Child(BasePlanetPrefab.Tilt(planet), "Rings"), "Rings");
				if (name == "Saturn")
					planet.RealRingsRadius = 21.97f; // F ring, about 140,000 km
				return planet.gameObject;
			});
	}
}
