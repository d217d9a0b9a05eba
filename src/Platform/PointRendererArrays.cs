namespace Platform
{
	/// <summary>The native buffer ids of a point set. The layout is the native side's.</summary>
	public struct PointRendererArrays
	{
		public uint Points;
		public uint Colors;
	}
}
