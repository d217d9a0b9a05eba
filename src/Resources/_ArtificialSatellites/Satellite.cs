using UnityEngine;

/// <summary>
/// The low-detail satellite models, sat&lt;id&gt;Lo: a body without an atmosphere, marked as a
/// satellite in the prefab because Planet.Init reads the mark before PlanetLoader could set it.
/// </summary>
public static class SatellitePrefab
{
	[RuntimeInitializeOnLoadMethod]
	static void Register()
	{
		foreach (string id in new[] { "10967", "15354", "20580", "25544", "27386", "27424", "28773", "28931", "33504", "16908", "28485", "29252", "31789" })
			Resources.Register("_ArtificialSatellites/sat" + id + "Lo", () =>
			{
				Planet satellite = BasePlanetPrefab.Build("sat" + id + "Lo", false);
				satellite.IsArtificialSatellite = true;
				return satellite.gameObject;
			});
	}
}
