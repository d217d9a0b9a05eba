namespace Evrerel.SolarWalk
{
	/// <summary>Where the picture goes. Primary and Device are the same value: one display.</summary>
	public enum ScreenStatus
	{
		Primary = 0,
		Device = Primary,
		External,
		Mirroring
	}
}
