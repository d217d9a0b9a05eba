using UnityEngine;

/// <summary>
/// The star label set. Labels show after the camera has held its distance from the Sun for
/// timeForAnimation seconds; a label hides while the camera is nearer its star than
/// visibilityRadius of that star's distance, and all but the selected one fade while the camera
/// zooms faster than cameraSpeedLimit (natural log of distance per second).
/// </summary>
public static class StarLabelsPrefab
{
	[RuntimeInitializeOnLoadMethod]
	static void Register()
	{
		Resources.Register("_Labels/StarLabels", () =>
		{
			var root = new GameObject("StarLabels");
			var labels = root.AddComponent<StarLabels>();
			labels.InterfaceAlpha = 1f;
			labels.timeForAnimation = 2f;
			labels.animationSpeed = 1f;
			labels.visibilityRadius = 0.001f;
			labels.cameraSpeedLimit = 1f;
			labels.alphaSpeedDown = 2f;
			labels.alphaSpeedUp = 1f;
			labels.alphaHideLimit = 0.1f;
			return root;
		});
	}
}
