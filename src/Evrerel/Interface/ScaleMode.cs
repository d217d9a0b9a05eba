namespace Evrerel.Interface
{
	/// <summary>How a picture is fitted into its view.</summary>
	public enum ScaleMode
	{
		/// <summary>Fills the view, cropping what does not fit.</summary>
		ASPECT_FILL_TO_FIT,
	}
}
