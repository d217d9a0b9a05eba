namespace Dalmetec
{
	/// <summary>How a tangent key leaves its value.</summary>
	public enum TangentType
	{
		/// <summary>Along its out tangent, meeting the next key's in tangent.</summary>
		Spline,
		/// <summary>Held flat until the next key.</summary>
		Step
	}
}
