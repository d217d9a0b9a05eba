namespace Dalmetec
{
	/// <summary>What an envelope gives before its first key or after its last.</summary>
	public enum Behavior
	{
		/// <summary>The end key's value.</summary>
		CONSTANT,
		/// <summary>The keys over again.</summary>
		REPEAT,
		/// <summary>The keys back and forth.</summary>
		OSCILLATE,
		/// <summary>The keys over again, shifted by the change of each pass.</summary>
		OFFSET,
		/// <summary>The end key's slope, carried on.</summary>
		LINEAR
	}
}
