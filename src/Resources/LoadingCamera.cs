using UnityEngine;
using Evrerel.Interface;

/// <summary>
/// The loader's camera: an orthographic Camera with the LoadingCamera control, whose message
/// text is a child kept hidden until ShowMessage.
/// </summary>
public static class LoadingCameraPrefab
{
	[RuntimeInitializeOnLoadMethod]
	static void Register()
	{
		Resources.Register("LoadingCamera", () =>
		{
			var root = new GameObject("LoadingCamera");
			root.AddComponent<Camera>().orthographic = true;
			var loading = root.AddComponent<LoadingCamera>();
			var message = PrefabParts.Child(root, "message");
			loading.message = message.AddComponent<SpriteText>();
			message.SetActive(false);
			return root;
		});
	}
}
