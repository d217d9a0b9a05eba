namespace Evrerel.Interface
{
	/// <summary>
	/// The area a list shows its items in; ListControl keeps only the items inside it.
	/// </summary>
	public class ClippingPanel : Control
	{
	}

	/// <summary>
	/// A clipping panel whose edges fade out over the given widths, in points.
	/// </summary>
	public class FadeClippingPanel : ClippingPanel
	{
		public float topFade;
		public float bottomFade;
		public float leftFade;
		public float rightFade;
	}
}
