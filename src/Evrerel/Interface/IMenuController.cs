namespace Evrerel.Interface
{
	/// <summary>
	/// The app side of the menu: the values its items show and set, and the actions they run.
	/// </summary>
	public interface IMenuController
	{
		bool GetBoolean(string name);
		void SetBoolean(string name, bool value);
		string GetString(string name);
		void SetString(string name, string value);
		float GetFloat(string name);
		void SetFloat(string name, float value);
		Evrerel.FloatRange GetFloatRange(string name);
		void SetFloatRange(string name, Evrerel.FloatRange value);
		void PerformAction(string name, string parameter);
		bool PerformResultAction(string name, string parameter);
		void PlayClick();
		bool IsItemEnabled(string name);
		bool? ItemHasSeparator(string name);
		float DefaultItemHeight { get; }
		float DefaultSectionHeaderHeight { get; }
		bool UseDefaultRootTitleBar { get; }
	}
}
