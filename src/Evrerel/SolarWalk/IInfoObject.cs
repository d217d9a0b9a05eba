using System;

namespace Evrerel.SolarWalk
{
	/// <summary>
	/// What the info panel reads from the object it describes.
	/// </summary>
	public interface IInfoObject
	{
		string Title { get; }
		string objectTag { get; }
		string galleryTag { get; }
		String ParentName { get; }
		String[] GetFactsIdentifiers();
		String GetFiguresKind();
		String GetValueForKey(String key);
	}
}
