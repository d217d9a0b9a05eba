namespace Evrerel.Interface
{
	/// <summary>The value a spinner turns.</summary>
	public interface IValueProvider
	{
		double GetValue();

		/// <summary>Sets the value; true when it was held at a limit.</summary>
		bool UpdateValue(double value);

		/// <summary>Fastest change per second, -1 for no limit.</summary>
		float GetMaxSpeed();
	}
}
