namespace Evrerel.MathLib
{
	/// <summary>How an animation moves from start to end over its time.</summary>
	public enum Curve
	{
		/// <summary>At constant speed.</summary>
		Linear,
		/// <summary>Easing in and out (smoothstep).</summary>
		NonLinear,
	}
}
