namespace Dalmetec
{
	/// <summary>Something an animation moves to a time.</summary>
	public interface IAnimationObject
	{
		float Length { get; }

		void ChangeTime(float time);
	}
}
