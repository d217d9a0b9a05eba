using System.IO;
using System.Runtime.CompilerServices;

namespace Tests
{
	internal static class Isolation
	{
		/// <summary>Each test run keeps its saved settings in a folder of its own.</summary>
		[ModuleInitializer]
		internal static void FreshPersistentFolder()
		{
			UnityEngine.Player.SetPaths(Path.Combine(Path.GetTempPath(), "orrery-tests-" + System.Environment.ProcessId));
		}
	}
}
