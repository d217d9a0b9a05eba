namespace SSystem
{
	/// <summary>What the host platform does for the app.</summary>
	public interface IExternalFunctions
	{
		void SetProgress(float val);
		bool PlanetariumLaunch();
		string TargetPlanet();
		void ShowDemoAlert();
		void ShowSinglePlanetModeAlert();
		string ShowSaveFileDialog();
		bool HasMemoryWarning();
	}
}
