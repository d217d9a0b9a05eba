/*
 * Caps texture detail levels per name using limits read on the first LimitSize call from
 * MaxTextureSize.txt in streaming assets, one "name size" pair per line; lines without exactly two
 * space-separated words are skipped, and a repeated name makes Dictionary.Add throw.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
public class PlanetTextureLimiter
{
    static Dictionary<string, int> texSize = null;
    public PlanetTextureLimiter()
    {
    }
    static void Init()
    {
        texSize = new Dictionary<string, int>();
        string tmp = Utils.LoadTextFromStreamingAssets(Path.Combine(Application.streamingAssetsPath, "MaxTextureSize.txt"));
        string[] lines = tmp.Split('\n');
        for (int i = 0; i < lines.Length; i++)
        {
            if (String.IsNullOrEmpty(lines[i])) continue;
            string[] words = lines[i].Split(' ');
            if (words.Length != 2) continue;
            string name = words[0];
            int size = Convert.ToInt32(words[1]);
            texSize.Add(name, size);
        }
    }
    /// <summary>
    /// Drops index by one per halving of size until size fits or index reaches 0, e.g. size 4096,
    /// limit 1024, index 3 returns 1.
    /// </summary>
    public static int LimitSize(string name, int index, int size)
    {
        if (texSize == null) Init();
        if (!texSize.ContainsKey(name)) 
            return index;

        int maxSize = texSize[name];
        int realIndex = index;
        while (size > maxSize && realIndex > 0)
        {
            realIndex--;
            size /= 2;
        }
        return realIndex;
    }
}
