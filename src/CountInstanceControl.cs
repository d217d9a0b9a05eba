/*
 * Counts and logs live instances of each runtime type for subclasses of Control. The constructor
 * increments the count and the finalizer decrements it, each under a lock on the shared static
 * dictionary.
 */
using Evrerel.Interface;
using System.Collections.Generic;
using UnityEngine;

public class CountInstanceControl : Control
{
    static Dictionary<string, int> instanceCount = new Dictionary<string, int>();

    public CountInstanceControl()
    {
        // The finalizer thread also changes the counts.
        lock (instanceCount)
        {
            // The key is the runtime type's name, so each subclass gets its own count.
            string typeName = GetType().Name;
            if (!instanceCount.ContainsKey(typeName))
            {
                instanceCount[typeName] = 0;
            }

            instanceCount[typeName]++;
            Debug.Log(typeName + " constructor count = " + instanceCount[typeName]);
        }
    }

    ~CountInstanceControl()
    {
        lock (instanceCount)
        {
            string typeName = GetType().Name;
            // The key cannot be missing, because this object's constructor created it before the
            // finalizer could run.
            instanceCount[typeName]--;
            Debug.Log(typeName + " destructor count = " + instanceCount[typeName]);
        }
    }
}
