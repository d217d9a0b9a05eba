/// <summary>How Utils.PixelScale rounds the screen's scale.</summary>
public enum PixelScaleMode
{
	/// <summary>Whole pixels per point, as the interface lays out.</summary>
	BestFit
}
