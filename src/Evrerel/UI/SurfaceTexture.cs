namespace Evrerel.UI
{
	/// <summary>The texture slots of a planet surface, in the order of their shader names.</summary>
	public enum SurfaceTexture
	{
		MAIN,
		NIGHT,
		CLOUDS,
		BUMP
	}
}
