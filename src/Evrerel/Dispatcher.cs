using UnityEngine;

namespace Evrerel
{
	/// <summary>
	/// The app-wide object that outlives scene loads. Singleton makes it; Ensure keeps it.
	/// </summary>
	public class Dispatcher : MonoBehaviour
	{
		private bool kept;

		public void Ensure()
		{
			if (kept)
			{
				return;
			}
			kept = true;
			DontDestroyOnLoad(gameObject);
			Debug.Log("Dispatcher ready");
		}
	}
}
