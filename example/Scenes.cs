// The scenes, built in code as the engine would load them from the project's scene files.
using UnityEngine;

namespace Example
{
	public static class Scenes
	{
		/// <summary>The loader scene: one root object with RunApplication.</summary>
		public static void BuildLoader()
		{
			new GameObject("RunApplication").AddComponent<RunApplication>();
		}

		/// <summary>The main scene.</summary>
		public static void BuildMain()
		{
		}
	}
}
