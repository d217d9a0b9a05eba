/*
 * Keeps a live-instance count for each runtime type, in one static dictionary shared by all
 * subclasses. The constructor increments the count, the finalizer decrements it, and each change
 * is logged.
 */
using UnityEngine;
using System.Collections.Generic;

public class CountInstance : MonoBehaviour {
    static Dictionary<string, int> instanceCount = new Dictionary<string,int>();

    public CountInstance()
    {
        // The finalizer thread also changes the counts.
        lock (instanceCount)
        {
            // GetType returns the runtime type, so each subclass is counted under its own name.
            string typeName = GetType().Name;
            if (!instanceCount.ContainsKey(typeName))
            {
                instanceCount[typeName] = 0;
            }

            instanceCount[typeName]++;
            Debug.Log(typeName + " constructor count = " + instanceCount[typeName]);
        }
    }

    ~CountInstance()
    {
        lock (instanceCount)
        {
            string typeName = GetType().Name;
            // The key is present here because this object's constructor added it.
            instanceCount[typeName]--;
            Debug.Log(typeName + " destructor count = " + instanceCount[typeName]);
        }
    }
}
