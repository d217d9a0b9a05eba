using System.IO;
using UnityEngine;

/// <summary>An item sold in the app's store.</summary>
public class StoreEntry
{
	/// <summary>Where bought content is kept.</summary>
	public static string StorageDir()
	{
		return Path.Combine(Application.persistentDataPath, "Store");
	}
}
