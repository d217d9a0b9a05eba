namespace Dalmetec
{
	/// <summary>A value over time, from keys.</summary>
	public interface IEnvelope
	{
		/// <summary>The time of the last key.</summary>
		float Length { get; }

		object Evaluate(float time);
	}
}
