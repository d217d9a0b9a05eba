/*
 * Frees unused assets and forces a garbage collection when WarningCallback runs, ignoring its
 * message.
 */
using System;
using UnityEngine;

public class MemoryWarningListener : MonoBehaviour
{
	public void WarningCallback(string msg)
    {
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }
}
