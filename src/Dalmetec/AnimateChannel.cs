namespace Dalmetec
{
	/// <summary>The value of a material or light a curve drives.</summary>
	public enum AnimateChannel
	{
		Red,
		Green,
		Blue,
		Alpha,
		Intensity
	}
}
