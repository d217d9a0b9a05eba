using UnityEngine;

namespace Evrerel.Interface
{
	/// <summary>
	/// Puts interface objects under a parent: in its place and on its layer, so the parent's camera
	/// draws them.
	/// </summary>
	public static class UIBuild
	{
		public static T Add<T>(Transform parent, string name) where T : Component
		{
			GameObject obj = new GameObject(name);
			Adopt(obj.transform, parent);
			return obj.AddComponent<T>();
		}

		public static void Adopt(Transform child, Transform parent)
		{
			child.parent = parent;
			child.position = parent.position;
			Utils.SetLayerRecursively(child.gameObject, parent.gameObject.layer);
		}
	}
}
