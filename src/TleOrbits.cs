using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Zeptomoby.OrbitTools;

/// <summary>
/// Satellite orbits from the two-line element sets in StreamingAssets/tle.txt: groups of three
/// lines (name, line 1, line 2); blank lines and lines starting with '#' are skipped. A
/// satellite may have several sets of different epochs.
/// </summary>
public static class TleOrbits
{
    const string FileName = "tle.txt";

    static List<Orbit> _orbits;

    static List<Orbit> Orbits
    {
        get { return _orbits ?? (_orbits = Load()); }
    }

    static List<Orbit> Load()
    {
        string text = File.ReadAllText(Path.Combine(Application.streamingAssetsPath, FileName));
        List<string> lines = new List<string>();
        foreach (string raw in text.Split('\n'))
        {
            string line = raw.TrimEnd('\r');
            if (line.Trim().Length > 0 && !line.StartsWith('#'))
            {
                lines.Add(line);
            }
        }

        List<Orbit> orbits = new List<Orbit>();
        for (int i = 0; i + 2 < lines.Count; i += 3)
        {
            orbits.Add(new Orbit(new Tle(lines[i], lines[i + 1], lines[i + 2])));
        }
        return orbits;
    }

    /// <summary>
    /// The newest orbit of each satellite, keyed "sat" plus its NORAD number.
    /// </summary>
    public static Dictionary<string, Orbit> GetDefaultOrbits()
    {
        Dictionary<string, Orbit> result = new Dictionary<string, Orbit>();
        foreach (Orbit orbit in Orbits)
        {
            string key = "sat" + orbit.SatNoradId;
            Orbit known;
            if (!result.TryGetValue(key, out known) || known.Epoch.Date < orbit.Epoch.Date)
            {
                result[key] = orbit;
            }
        }
        return result;
    }

    /// <summary>
    /// Gives each satellite among planets every element set of its NORAD number, so older dates
    /// use the set of their time.
    /// </summary>
    public static void LoadAllSatellites(List<Planet> planets)
    {
        foreach (Planet planet in planets)
        {
            ArtificialSatelliteObjectMath math = planet.Trajectory.ObjectMath as ArtificialSatelliteObjectMath;
            if (math == null)
            {
                continue;
            }
            List<Orbit> sets = Orbits.FindAll(o => o.SatNoradId == math.NoradId);
            if (sets.Count > 0)
            {
                math.AddTles(sets);
            }
        }
    }
}
