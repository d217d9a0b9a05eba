// Stand-in for the platform's native log (the maker's NativeLog door): it writes to the engine's log.
using UnityEngine;

namespace Evrerel
{
	public static class NativeLog
	{
		public static void Log(string message)
		{
			Debug.Log("Native log: " + message);
		}
	}
}
