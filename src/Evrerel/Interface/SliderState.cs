namespace Evrerel.Interface
{
	/// <summary>States of a sliding panel and the moves between them (FROM2TO while moving).</summary>
	public enum SliderState
	{
		HIDDEN,
		CLOSED,
		OPENED,
		HIDE2CLOSE,
		HIDE2OPEN,
		CLOSE2HIDE,
		CLOSE2OPEN,
		OPEN2CLOSE,
		OPEN2HIDE,
	}
}
