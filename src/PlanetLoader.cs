/*
 * Builds the scene's bodies and loads star positions. LoadPlanets first empties the shared Points,
 * Colors and Sizes lists. It then creates each body through Planet.CreatePlanet, using either a
 * shared inactive base prefab or a named resource, and normally initialises it with Init, passing
 * the parent body first. Parents are therefore created before their moons, and the parentless sun
 * comes first. Well-known bodies are stored on SolarSystem.Instance; satellites take their orbits
 * from the dictionary returned by TleOrbits.GetDefaultOrbits, and small bodies take their motion
 * from SmallSolarBodies or Comets. StarInfos separately reads StarNames.txt once, on first access,
 * and caches the parsed list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// All members are static, so every caller shares the same lists and the same star cache.
/// </summary>
public class PlanetLoader
{
    /// <summary>
    /// Shared by every caller. LoadPlanets clears this list and the two beside it at its start, so
    /// each load begins with all three empty.
    /// </summary>
    public static List<Vector3> Points = new List<Vector3>();
    public static List<ColorByte> Colors = new List<ColorByte>();
    public static List<float> Sizes = new List<float>();

    /// <summary>
    /// Maps 0–255 channel values to Unity's 0–1 range with alpha fixed at 1. For example, (255,
    /// 230, 46) gives about (1, 0.902, 0.180, 1). Values outside 0–255 are not clamped and yield
    /// components outside 0–1.
    /// </summary>
    static Color ToColor(int r, int g, int b)
    {
        return new Color(r / 255f, g / 255f, b / 255f, 1f);
    }

    /// <summary>
    /// Builds a resource path from the catalog string: "10967" gives
    /// _ArtificialSatellites/sat10967Hi and _ArtificialSatellites/sat10967Lo. With hiResModel true
    /// the Hi model is tried first, and Lo is the fallback when Resources.Load finds nothing. With
    /// it false, only Lo is tried. The result is null when neither resource exists.
    /// </summary>
    static UnityEngine.Object GetSatelliteObject(string str, bool hiResModel)
    {
        UnityEngine.Object obj = null;
        if (hiResModel)
        {
            obj = Resources.Load("_ArtificialSatellites/sat" + str + "Hi");
        }
        // Reached both when hi-res is off (obj is still null) and when the Hi load found nothing.
        if (obj == null)
        {
            obj = Resources.Load("_ArtificialSatellites/sat" + str + "Lo");
        }
        return obj;
    }

    public static void LoadPlanets()
    {

        // Emptied before anything else, so a second call does not keep entries from the first.
        Points.Clear();
        Colors.Clear();
        Sizes.Clear();

        // The shared template for most bodies below. If the resource is missing, Resources.Load
        // returns null and the SetActive call throws before any body is created.
        var baseObj = (GameObject)Resources.Load("_Planets/BasePlanet");
        // Deactivated once here, before any CreatePlanet call receives it.
        baseObj.SetActive(false);

        // Dictionary keyed by "sat" plus a catalog number. The satellite section below looks each
        // body up by the same string it then passes to Init as the name.
        var orbits = TleOrbits.GetDefaultOrbits();

        // Sun

        SolarSystem.Instance.sun = Planet.CreatePlanet(Resources.Load("_Planets/Sun"));
        // UseHighPerformanceStars true picks Surface/Sun and false picks Surface/StarsLo. The
        // anaglyph shader is StarsLo either way.
        SolarSystem.Instance.sun.ShaderString = FeaturesAvailability.UseHighPerformanceStars ? "Surface/Sun" : "Surface/StarsLo";
        SolarSystem.Instance.sun.ShaderStringFor3DAnaglyph = "Surface/StarsLo";
        // The sun is the only body initialised with a null parent. Every primary planet and the
        // pluto_b helper below pass it as parent, so it has to be created first.
        SolarSystem.Instance.sun.Init(null, "sun", Evrerel.Astronomy.PrimaryPlanets.sun, 109, ToColor(255, 255, 0), ToColor(255, 230, 46), 1f, 1f, true);
        // A leading slash makes GameObject.Find match a root object named SolarAnimator with a
        // planets child. Find returns null when that path is absent or inactive, and .transform
        // then throws.
        SolarSystem.Instance.sun.gameObject.transform.parent = GameObject.Find("/SolarAnimator/planets").transform;
        // Each body that sets maxJDPerSecond does so after Init. The values in this method range
        // from 0.005 for the satellites up to 5000 here for the sun.
        SolarSystem.Instance.sun.maxJDPerSecond = 5000;

        // Earth

        SolarSystem.Instance.earth = Planet.CreatePlanet(baseObj);
        // UseEarthGlossShader picks between the gloss shader and the plain clouds-and-night
        // shader. The anaglyph variant is always the plain one.
        SolarSystem.Instance.earth.ShaderString = FeaturesAvailability.UseEarthGlossShader ? "Surface/PlanetBumpCloudsNightGloss" : "Surface/PlanetCloudsNight";
        SolarSystem.Instance.earth.ShaderStringFor3DAnaglyph = "Surface/PlanetCloudsNight";
        // The fourth argument is 1 for Earth and 0.273 for the Moon. The small bodies later fill
        // the same position from GetRadiusInEarths().
        SolarSystem.Instance.earth.Init(SolarSystem.Instance.sun, "earth", Evrerel.Astronomy.PrimaryPlanets.earth, 1, ToColor(22, 134, 234), ToColor(11, 67, 117), 40f, 0.02f, true);
        // BaseGlobalMultiplier is set only on Earth, Saturn, Mars, Uranus and Jupiter, each time
        // after Init.
        SolarSystem.Instance.earth.BaseGlobalMultiplier = 2.5f;

        // Moon

        SolarSystem.Instance.moon = Planet.CreatePlanet(baseObj);
        SolarSystem.Instance.moon.ShaderString = "Surface/PlanetBump";
        // Parented to Earth, so this block has to stay after Earth's creation.
        SolarSystem.Instance.moon.Init(SolarSystem.Instance.earth, "moon", Evrerel.Astronomy.PrimaryPlanets.moon, 0.273f, ToColor(122, 122, 122), ToColor(61, 61, 61), 40f, 2f, true);
        SolarSystem.Instance.moon.maxJDPerSecond = 20;

        // Saturn

        SolarSystem.Instance.saturn = Planet.CreatePlanet(Resources.Load("_Planets/Saturn"));
        // Saturn and Jupiter are the only bodies given the extra Vector3 argument. Each has a y
        // below 1: 0.902 here and 0.935 for Jupiter.
        SolarSystem.Instance.saturn.Init(SolarSystem.Instance.sun, "saturn", Evrerel.Astronomy.PrimaryPlanets.saturn, 9.4492f, ToColor(222, 165, 120), ToColor(111, 82, 60), 10f, 0.0067f, true, new Vector3(1, 0.902f, 1));
        SolarSystem.Instance.saturn.BaseGlobalMultiplier = 2.7f;
        // p is reused for each moon, so only bodies assigned to SolarSystem.Instance fields or to
        // named locals keep a reference in this method. Hyperion loads its own resource rather
        // than the base template.
        Planet p = Planet.CreatePlanet(Resources.Load("_Planets/Hyperion"));
        p.Init(SolarSystem.Instance.saturn, "hyperion", Evrerel.Astronomy.SaturnMoons.hyperion, 0.021189766127766442, ToColor(140, 111, 84), ToColor(70, 55, 42), 300f, 3.5f, true);
        p.maxJDPerSecond = 15f;
        p = Planet.CreatePlanet(baseObj);
        p.Init(SolarSystem.Instance.saturn, "iapetus", Evrerel.Astronomy.SaturnMoons.iapetus, 0.1154606773796794, ToColor(151, 147, 143), ToColor(75, 73, 71), 300f, 1.7f, true);
        p.maxJDPerSecond = 40f;
        p = Planet.CreatePlanet(baseObj);
        p.Init(SolarSystem.Instance.saturn, "titan", Evrerel.Astronomy.SaturnMoons.titan, 0.4040f, ToColor(134, 101, 60), ToColor(67, 50, 30), 100f, 3.5f, true);
        p.maxJDPerSecond = 10f;
        p = Planet.CreatePlanet(baseObj);
        p.Init(SolarSystem.Instance.saturn, "rhea", Evrerel.Astronomy.SaturnMoons.rhea, 0.11996546661324262, ToColor(124, 124, 124), ToColor(62, 62, 62), 300f, 7f, true);
        p.maxJDPerSecond = 3f;
        p = Planet.CreatePlanet(baseObj);
        p.Init(SolarSystem.Instance.saturn, "dione", Evrerel.Astronomy.SaturnMoons.dione, 0.08816512513059664, ToColor(155, 155, 155), ToColor(77, 77, 77), 300f, 8f, true);
        p.maxJDPerSecond = 1f;
        p = Planet.CreatePlanet(baseObj);
        p.Init(SolarSystem.Instance.saturn, "tethys", Evrerel.Astronomy.SaturnMoons.tethys, 0.08366033589703342, ToColor(105, 104, 104), ToColor(52, 52, 52), 300f, 8f, true);
        p.maxJDPerSecond = 1f;
        p = Planet.CreatePlanet(baseObj);
        p.Init(SolarSystem.Instance.saturn, "enceladus", Evrerel.Astronomy.SaturnMoons.enceladus, 0.03956992718623695, ToColor(175, 175, 175), ToColor(87, 87, 87), 300f, 8f, true);
        p.maxJDPerSecond = 0.5f;
        p = Planet.CreatePlanet(baseObj);
        p.Init(SolarSystem.Instance.saturn, "mimas", Evrerel.Astronomy.SaturnMoons.mimas, 0.031125412502237923, ToColor(111, 111, 111), ToColor(55, 55, 55), 300f, 8f, true);
        p.maxJDPerSecond = 0.5f;

        // Mars

        SolarSystem.Instance.mars = Planet.CreatePlanet(baseObj);
        SolarSystem.Instance.mars.ShaderString = "Surface/PlanetBump";
        SolarSystem.Instance.mars.Init(SolarSystem.Instance.sun, "mars", Evrerel.Astronomy.PrimaryPlanets.mars, 0.533f, ToColor(143, 96, 88), ToColor(71, 48, 44), 40f, 0.017f, true);
        SolarSystem.Instance.mars.BaseGlobalMultiplier = 1.3f;
        // Phobos and Deimos each load a dedicated prefab, while their parent Mars uses the base
        // template.
        p = Planet.CreatePlanet(Resources.Load("_Planets/Phobos"));
        p.Init(SolarSystem.Instance.mars, "phobos", Evrerel.Astronomy.MarsMoons.phobos, 0.0017422697192700873, ToColor(85, 85, 85), ToColor(42, 42, 42), 2000f, 25f, true);
        p.maxJDPerSecond = 0.25f;
        p = Planet.CreatePlanet(Resources.Load("_Planets/Deimos"));
        p.Init(SolarSystem.Instance.mars, "deimos", Evrerel.Astronomy.MarsMoons.deimos, 0.0009731595996335169, ToColor(178, 151, 116), ToColor(89, 75, 58), 4000f, 15f, true);
        p.maxJDPerSecond = 1f;

        // Neptune

        SolarSystem.Instance.neptune = Planet.CreatePlanet(baseObj);
        SolarSystem.Instance.neptune.Init(SolarSystem.Instance.sun, "neptune", Evrerel.Astronomy.PrimaryPlanets.neptune, 3.883f, ToColor(53, 115, 214), ToColor(26, 57, 107), 10f, 0.0044f, true);
        SolarSystem.Instance.neptune.maxJDPerSecond = 2000f;

        // Venus

        SolarSystem.Instance.venus = Planet.CreatePlanet(baseObj);
        SolarSystem.Instance.venus.ShaderString = "Surface/PlanetBumpClouds";
        SolarSystem.Instance.venus.CloudsRotationSpeedFactor = 1.5f;
        SolarSystem.Instance.venus.CloudsColor = ToColor(50, 40, 30);
        // 1f / 55f evaluates to about 0.01818. CloudsRotationSpeedFactor, CloudsColor and the
        // shader string are all assigned before this Init call.
        SolarSystem.Instance.venus.Init(SolarSystem.Instance.sun, "venus", Evrerel.Astronomy.PrimaryPlanets.venus, 0.9499f, ToColor(172, 110, 62), ToColor(86, 55, 31), 40f, 1f / 55f, true);
        SolarSystem.Instance.venus.maxJDPerSecond = 220f;

        // Uranus

        SolarSystem.Instance.uranus = Planet.CreatePlanet(Resources.Load("_Planets/Uranus"));
        SolarSystem.Instance.uranus.Init(SolarSystem.Instance.sun, "uranus", Evrerel.Astronomy.PrimaryPlanets.uranus, 4.007f, ToColor(125, 162, 170), ToColor(62, 81, 85), 10f, 0.0042f, true);
        // The ring radius is set after Init and copied into RealRingsRadius, so both start at
        // 9.72.
        SolarSystem.Instance.uranus.RingsRadius = 9.72f;
        SolarSystem.Instance.uranus.RealRingsRadius = SolarSystem.Instance.uranus.RingsRadius;
        SolarSystem.Instance.uranus.BaseGlobalMultiplier = 1.7f;
        SolarSystem.Instance.uranus.maxJDPerSecond = 2000f;
        p = Planet.CreatePlanet(baseObj);
        p.Init(SolarSystem.Instance.uranus, "oberon", Evrerel.Astronomy.UranusMoons.oberon, 0.11951028479266401, ToColor(118, 101, 92), ToColor(59, 50, 46), 60f, 3.5f, true);
        p.maxJDPerSecond = 12f;
        p = Planet.CreatePlanet(baseObj);
        p.Init(SolarSystem.Instance.uranus, "titania", Evrerel.Astronomy.UranusMoons.titania, 0.1237482380182173, ToColor(142, 121, 109), ToColor(71, 60, 54), 60f, 3.66f, true);
        p.maxJDPerSecond = 8f;
        p = Planet.CreatePlanet(baseObj);
        p.Init(SolarSystem.Instance.uranus, "umbriel", Evrerel.Astronomy.UranusMoons.umbriel, 0.09177523343384573, ToColor(117, 112, 111), ToColor(58, 56, 55), 60f, 4.65f, true);
        p.maxJDPerSecond = 3f;
        p = Planet.CreatePlanet(baseObj);
        p.Init(SolarSystem.Instance.uranus, "ariel", Evrerel.Astronomy.UranusMoons.ariel, 0.09086486021253531, ToColor(99, 81, 70), ToColor(49, 40, 35), 60f, 5f, true);
        p.maxJDPerSecond = 2f;
        p = Planet.CreatePlanet(baseObj);
        p.Init(SolarSystem.Instance.uranus, "miranda", Evrerel.Astronomy.UranusMoons.miranda, 0.03701145864883971, ToColor(194, 174, 169), ToColor(97, 87, 84), 60f, 5.5f, true);
        p.maxJDPerSecond = 1f;

        // Jupiter

        SolarSystem.Instance.jupiter = Planet.CreatePlanet(baseObj);
        SolarSystem.Instance.jupiter.Init(SolarSystem.Instance.sun, "jupiter", Evrerel.Astronomy.PrimaryPlanets.jupiter, 11.209f, ToColor(118, 116, 104), ToColor(59, 58, 52), 10f, 0.009f, true, new Vector3(1f, 0.935f, 1f));
        SolarSystem.Instance.jupiter.BaseGlobalMultiplier = 2.7f;
        p = Planet.CreatePlanet(baseObj);
        p.Init(SolarSystem.Instance.jupiter, "callisto", Evrerel.Astronomy.JupiterMoons.callisto, 0.3783236617215704, ToColor(111, 95, 76), ToColor(55, 47, 38), 40f, 1f, true);
        p.maxJDPerSecond = 15f;
        p = Planet.CreatePlanet(baseObj);
        p.Init(SolarSystem.Instance.jupiter, "ganymede", Evrerel.Astronomy.JupiterMoons.ganymede, 0.41345159278861243, ToColor(116, 103, 92), ToColor(58, 51, 46), 40f, 1.5f, true);
        p.maxJDPerSecond = 6f;
        p = Planet.CreatePlanet(baseObj);
        p.Init(SolarSystem.Instance.jupiter, "europa", Evrerel.Astronomy.JupiterMoons.europa, 0.24627217077381885, ToColor(184, 174, 152), ToColor(92, 87, 76), 40f, 2f, true);
        p.maxJDPerSecond = 3f;
        p = Planet.CreatePlanet(baseObj);
        p.Init(SolarSystem.Instance.jupiter, "io", Evrerel.Astronomy.JupiterMoons.io, 0.569863459057644, ToColor(173, 155, 85), ToColor(86, 77, 42), 40f, 2.5f, true);
        p.maxJDPerSecond = 1f;

        // Mercury

        SolarSystem.Instance.mercury = Planet.CreatePlanet(baseObj);
        SolarSystem.Instance.mercury.Init(SolarSystem.Instance.sun, "mercury", Evrerel.Astronomy.PrimaryPlanets.mercury, 0.3829f, ToColor(160, 142, 86), ToColor(80, 71, 43), 40f, 0.02f, true);
        SolarSystem.Instance.mercury.maxJDPerSecond = 50f;

        // Pluto and Charon

        var pluto = Planet.CreatePlanet(Resources.Load("_Planets/Fake"));
        // pluto_b is a helper body loaded from the Fake resource with a radius argument of
        // 0.000001 and PrimaryPlanets.pluto motion around the sun. Pluto and Charon are both
        // parented to it and use PlutoSystem motion. SolarSystem.Instance.pluto is set to the
        // child body, not to this helper.
        pluto.Init(SolarSystem.Instance.sun, "pluto_b", Evrerel.Astronomy.PrimaryPlanets.pluto, 0.000001f, ToColor(151, 161, 168), ToColor(75, 80, 84), 1f, 0.0045714285f, true);
        pluto.maxJDPerSecond = 3000f;
        SolarSystem.Instance.pluto = Planet.CreatePlanet(baseObj);
        SolarSystem.Instance.pluto.Init(pluto, "pluto", Evrerel.Astronomy.PlutoSystem.pluto, 0.18f, ToColor(208, 174, 146), ToColor(104, 87, 73), 8f, 1f, true);
        SolarSystem.Instance.pluto.maxJDPerSecond = 3;
        p = Planet.CreatePlanet(baseObj);
        p.Init(pluto, "charon", Evrerel.Astronomy.PlutoSystem.charon, 0.095f, ToColor(151, 161, 168), ToColor(75, 80, 84), 3f, 3f, true);
        p.maxJDPerSecond = 3f;

        // Triton and Neptune moons

        p = Planet.CreatePlanet(baseObj);
        // Neptune was created further up, so its moons can be added here after the Pluto block.
        p.Init(SolarSystem.Instance.neptune, "triton", Evrerel.Astronomy.NeptuneMoons.triton, 0.24627217077381885, ToColor(184, 174, 152), ToColor(92, 87, 76), 50f, 3f, true);
        p.maxJDPerSecond = 3f;
        p = Planet.CreatePlanet(Resources.Load("_Planets/Larissa"));
        p.Init(SolarSystem.Instance.neptune, "larissa", Evrerel.Astronomy.NeptuneMoons.larissa, 0.24627217077381885, ToColor(184, 174, 152), ToColor(92, 87, 76), 50f, 6f, true);
        p.maxJDPerSecond = 0.5f;
        // Larissa and Nereid are the only Neptune moons given minCameraDistanceToPlanet 5; Triton
        // and Proteus are not assigned one here.
        p.minCameraDistanceToPlanet = 5;
        p = Planet.CreatePlanet(Resources.Load("_Planets/Proteus"));
        p.Init(SolarSystem.Instance.neptune, "proteus", Evrerel.Astronomy.NeptuneMoons.proteus, 0.24627217077381885, ToColor(184, 174, 152), ToColor(92, 87, 76), 50f, 6f, true);
        p.maxJDPerSecond = 1f;
        p = Planet.CreatePlanet(Resources.Load("_Planets/Nereid"));
        // Nereid passes false for the last Init argument, as do Sedna and the four comets. Every
        // other Init call in this method passes true.
        p.Init(SolarSystem.Instance.neptune, "nereid", Evrerel.Astronomy.NeptuneMoons.nereid, 0.24627217077381885, ToColor(184, 174, 152), ToColor(92, 87, 76), 50f, 1f, false);
        p.maxJDPerSecond = 3f;
        p.minCameraDistanceToPlanet = 5;

        // Artificial satellites

        var hiResModel = FeaturesAvailability.UseDetailedSatellitesModels;

        // Each satellite block follows one pattern: load the model through GetSatelliteObject, set
        // the unlit shader, then initialise only if the orbit key exists. The model is created
        // before the key check, so when the key is missing the object is left uninitialised here
        // and only an error is logged. Inside the branch, the orbit feeds an
        // ArtificialSatelliteObjectMath for Init. It then writes its two TLE lines into this
        // planet's tle1 and tle2 fields by reference.
        var isst = Planet.CreatePlanet(GetSatelliteObject("10967", hiResModel));
        isst.ShaderString = "Surface/SolidNoLit";
        if (orbits.ContainsKey("sat10967"))
        {
            var isstOrbit = orbits["sat10967"];
            isst.Init(SolarSystem.Instance.earth, "sat10967",
                        new ArtificialSatelliteObjectMath(isstOrbit), 0.00047088369172814315,
                        ToColor(115, 184, 245), ToColor(11, 67, 117), 40, 40, true);
            isstOrbit.getTLEStrings(ref isst.tle1, ref isst.tle2);
            isst.minCameraDistanceToPlanet = 4f;
            isst.maxJDPerSecond = 0.005f;
        }
        else
        {
            // A missing orbit is logged and loading continues with the next satellite; no
            // exception is raised.
            Debug.LogError("PlanetLoader: sat10967 orbit does not exist!");
        }

        var sat15354 = Planet.CreatePlanet(GetSatelliteObject("15354", hiResModel));
        sat15354.ShaderString = "Surface/SolidNoLit";
        if (orbits.ContainsKey("sat15354"))
        {
            var sat15354Orbit = orbits["sat15354"];
            sat15354.Init(SolarSystem.Instance.earth, "sat15354",
                        new ArtificialSatelliteObjectMath(sat15354Orbit), 0.00047088369172814315,
                        ToColor(115, 184, 245), ToColor(11, 67, 117), 40, 40, true);
            sat15354Orbit.getTLEStrings(ref sat15354.tle1, ref sat15354.tle2);
            sat15354.minCameraDistanceToPlanet = 5f;
            sat15354.maxJDPerSecond = 0.005f;
        }
        else
        {
            Debug.LogError("PlanetLoader: sat15354 orbit does not exist!");
        }

        var hubble = Planet.CreatePlanet(GetSatelliteObject("20580", hiResModel));
        hubble.ShaderString = "Surface/SolidNoLit";
        if (orbits.ContainsKey("sat20580"))
        {
            var hubbleOrbit = orbits["sat20580"];
            hubble.Init(SolarSystem.Instance.earth, "sat20580",
                        new ArtificialSatelliteObjectMath(hubbleOrbit), 0.00047088369172814315,
                        ToColor(115, 184, 245), ToColor(11, 67, 117), 40, 40, true);
            hubbleOrbit.getTLEStrings(ref hubble.tle1, ref hubble.tle2);
            hubble.minCameraDistanceToPlanet = 3f;
            hubble.maxJDPerSecond = 0.005f;
        }
        else
        {
            Debug.LogError("PlanetLoader: sat20580 orbit does not exist!");
        }

        var iss = Planet.CreatePlanet(GetSatelliteObject("25544", hiResModel));
        iss.ShaderString = "Surface/SolidNoLit";
        if (orbits.ContainsKey("sat25544"))
        {
            var issOrbit = orbits["sat25544"];
            iss.Init(SolarSystem.Instance.earth, "sat25544",
                        new ArtificialSatelliteObjectMath(issOrbit), 0.0047088369172814315,
                        ToColor(115, 184, 245), ToColor(11, 67, 117), 40, 40, true);
            issOrbit.getTLEStrings(ref iss.tle1, ref iss.tle2);
            // minCameraDistanceToPlanet varies per satellite from 1.5 to 8, while every satellite
            // gets maxJDPerSecond 0.005.
            iss.minCameraDistanceToPlanet = 1.5f;
            iss.maxJDPerSecond = 0.005f;
        }
        else
        {
            Debug.LogError("PlanetLoader: sat25544 orbit does not exist!");
        }

        var laser = Planet.CreatePlanet(GetSatelliteObject("27386", hiResModel));
        laser.ShaderString = "Surface/SolidNoLit";
        if (orbits.ContainsKey("sat27386"))
        {
            var laserOrbit = orbits["sat27386"];
            laser.Init(SolarSystem.Instance.earth, "sat27386",
                        new ArtificialSatelliteObjectMath(laserOrbit), 0.00047088369172814315,
                        ToColor(115, 184, 245), ToColor(11, 67, 117), 40, 40, true);
            laserOrbit.getTLEStrings(ref laser.tle1, ref laser.tle2);
            laser.minCameraDistanceToPlanet = 6f;
            laser.maxJDPerSecond = 0.005f;
        }
        else
        {
            Debug.LogError("PlanetLoader: sat27386 orbit does not exist!");
        }

        var hst2 = Planet.CreatePlanet(GetSatelliteObject("27424", hiResModel));
        hst2.ShaderString = "Surface/SolidNoLit";
        if (orbits.ContainsKey("sat27424"))
        {
            var hst2Orbit = orbits["sat27424"];
            hst2.Init(SolarSystem.Instance.earth, "sat27424",
                        new ArtificialSatelliteObjectMath(hst2Orbit), 0.00047088369172814315,
                        ToColor(115, 184, 245), ToColor(11, 67, 117), 40, 40, true);
            hst2Orbit.getTLEStrings(ref hst2.tle1, ref hst2.tle2);
            hst2.minCameraDistanceToPlanet = 5f;
            hst2.maxJDPerSecond = 0.005f;
        }
        else
        {
            Debug.LogError("PlanetLoader: sat27424 orbit does not exist!");
        }

        var sat28773 = Planet.CreatePlanet(GetSatelliteObject("28773", hiResModel));
        sat28773.ShaderString = "Surface/SolidNoLit";
        if (orbits.ContainsKey("sat28773"))
        {
            var sat28773Orbit = orbits["sat28773"];
            sat28773.Init(SolarSystem.Instance.earth, "sat28773",
                        new ArtificialSatelliteObjectMath(sat28773Orbit), 0.00047088369172814315,
                        ToColor(115, 184, 245), ToColor(11, 67, 117), 40, 40, true);
            sat28773Orbit.getTLEStrings(ref sat28773.tle1, ref sat28773.tle2);
            sat28773.minCameraDistanceToPlanet = 5f;
            sat28773.maxJDPerSecond = 0.005f;
        }
        else
        {
            Debug.LogError("PlanetLoader: sat28773 orbit does not exist!");
        }

        var latsat = Planet.CreatePlanet(GetSatelliteObject("28931", hiResModel));
        latsat.ShaderString = "Surface/SolidNoLit";
        if (orbits.ContainsKey("sat28931"))
        {
            var latsatOrbit = orbits["sat28931"];
            latsat.Init(SolarSystem.Instance.earth, "sat28931",
                        new ArtificialSatelliteObjectMath(latsatOrbit), 0.0009731595996335169,
                        ToColor(115, 184, 245), ToColor(11, 67, 117), 40, 40, true);
            latsatOrbit.getTLEStrings(ref latsat.tle1, ref latsat.tle2);
            latsat.minCameraDistanceToPlanet = 8f;
            latsat.maxJDPerSecond = 0.005f;
        }
        else
        {
            Debug.LogError("PlanetLoader: sat28931 orbit does not exist!");
        }

        var glast = Planet.CreatePlanet(GetSatelliteObject("33504", hiResModel));
        glast.ShaderString = "Surface/SolidNoLit";
        if (orbits.ContainsKey("sat33504"))
        {
            var glastOrbit = orbits["sat33504"];
            glast.Init(SolarSystem.Instance.earth, "sat33504",
                        new ArtificialSatelliteObjectMath(glastOrbit), 0.00047088369172814315,
                        ToColor(115, 184, 245), ToColor(11, 67, 117), 40, 40, true);
            glastOrbit.getTLEStrings(ref glast.tle1, ref glast.tle2);
            glast.minCameraDistanceToPlanet = 5f;
            glast.maxJDPerSecond = 0.005f;
        }
        else
        {
            Debug.LogError("PlanetLoader: sat33504 orbit does not exist!");
        }

        var fuse = Planet.CreatePlanet(GetSatelliteObject("16908", hiResModel));
        fuse.ShaderString = "Surface/SolidNoLit";
        if (orbits.ContainsKey("sat16908"))
        {
            var fuseOrbit = orbits["sat16908"];
            fuse.Init(SolarSystem.Instance.earth, "sat16908",
                        new ArtificialSatelliteObjectMath(fuseOrbit), 0.00047088369172814315,
                        ToColor(115, 184, 245), ToColor(11, 67, 117), 40, 40, true);
            fuseOrbit.getTLEStrings(ref fuse.tle1, ref fuse.tle2);
            fuse.minCameraDistanceToPlanet = 5f;
            fuse.maxJDPerSecond = 0.005f;
        }
        else
        {
            Debug.LogError("PlanetLoader: sat16908 orbit does not exist!");
        }

        var cosmosatwl = Planet.CreatePlanet(GetSatelliteObject("28485", hiResModel));
        cosmosatwl.ShaderString = "Surface/SolidNoLit";
        if (orbits.ContainsKey("sat28485"))
        {
            var cosmosatwlOrbit = orbits["sat28485"];
            cosmosatwl.Init(SolarSystem.Instance.earth, "sat28485",
                        new ArtificialSatelliteObjectMath(cosmosatwlOrbit), 0.00047088369172814315,
                        ToColor(115, 184, 245), ToColor(11, 67, 117), 40, 40, true);
            cosmosatwlOrbit.getTLEStrings(ref cosmosatwl.tle1, ref cosmosatwl.tle2);
            cosmosatwl.minCameraDistanceToPlanet = 5f;
            cosmosatwl.maxJDPerSecond = 0.005f;
        }
        else
        {
            Debug.LogError("PlanetLoader: sat28485 orbit does not exist!");
        }

        var cryosat = Planet.CreatePlanet(GetSatelliteObject("29252", hiResModel));
        cryosat.ShaderString = "Surface/SolidNoLit";
        if (orbits.ContainsKey("sat29252"))
        {
            var cryOrbit = orbits["sat29252"];
            cryosat.Init(SolarSystem.Instance.earth, "sat29252",
                        new ArtificialSatelliteObjectMath(cryOrbit), 0.00047088369172814315,
                        ToColor(115, 184, 245), ToColor(11, 67, 117), 40, 40, true);
            cryOrbit.getTLEStrings(ref cryosat.tle1, ref cryosat.tle2);
            cryosat.minCameraDistanceToPlanet = 5f;
            cryosat.maxJDPerSecond = 0.005f;
        }
        else
        {
            Debug.LogError("PlanetLoader: sat29252 orbit does not exist!");
        }

        var ms = Planet.CreatePlanet(GetSatelliteObject("31789", hiResModel));
        ms.ShaderString = "Surface/SolidNoLit";
        if (orbits.ContainsKey("sat31789"))
        {
            var msOrbit = orbits["sat31789"];
            ms.Init(SolarSystem.Instance.earth, "sat31789",
                        new ArtificialSatelliteObjectMath(msOrbit), 0.00047088369172814315,
                        ToColor(115, 184, 245), ToColor(11, 67, 117), 40, 40, true);
            msOrbit.getTLEStrings(ref ms.tle1, ref ms.tle2);
            ms.minCameraDistanceToPlanet = 5f;
            ms.maxJDPerSecond = 0.005f;
        }
        else
        {
            Debug.LogError("PlanetLoader: sat31789 orbit does not exist!");
        }

        // Asteroids and comets

        var pCeres = Planet.CreatePlanet(baseObj);
        // Motion and radius both come from the SmallSolarBodies entry rather than from literals.
        // Every asteroid and dwarf in this section has IsDwarfOrAsteroid set to true after Init;
        // the comets below are not marked.
        pCeres.Init(SolarSystem.Instance.sun, "ceres", SmallSolarBodies.Ceres.GetBodyMath(), SmallSolarBodies.Ceres.GetRadiusInEarths(),
                            ToColor(150, 153, 145), ToColor(75, 76, 72), 40f, 0.013f, true);
        pCeres.IsDwarfOrAsteroid = true;
        var pMakemake = Planet.CreatePlanet(baseObj);
        pMakemake.Init(SolarSystem.Instance.sun, "makemake", SmallSolarBodies.Makemake.GetBodyMath(), SmallSolarBodies.Makemake.GetRadiusInEarths(),
                            ToColor(126, 94, 82), ToColor(63, 47, 41), 40f, 0.0045714285f, true);
        pMakemake.IsDwarfOrAsteroid = true;
        var pHaumea = Planet.CreatePlanet(Resources.Load("_Planets/Haumea"));
        // ToColor(240, 240, 240) / 2f divides all four channels with Unity's Color operator, alpha
        // included. That gives about (0.471, 0.471, 0.471, 0.5), instead of the alpha of 1 that
        // other colours carry. Eros's second colour is built the same way.
        pHaumea.Init(SolarSystem.Instance.sun, "haumea", SmallSolarBodies.Haumea.GetBodyMath(), SmallSolarBodies.Haumea.GetRadiusInEarths(),
                            ToColor(240, 240, 240), ToColor(240, 240, 240) / 2f, 40f, 0.0045714285f, true);
        pHaumea.IsDwarfOrAsteroid = true;
        var pSedna = Planet.CreatePlanet(baseObj);
        pSedna.Init(SolarSystem.Instance.sun, "sedna", SmallSolarBodies.Sedna.GetBodyMath(), SmallSolarBodies.Sedna.GetRadiusInEarths(),
                            ToColor(149, 112, 70), ToColor(74, 56, 35), 40f, 0.0045714285f, false);
        pSedna.IsDwarfOrAsteroid = true;
        var pEris = Planet.CreatePlanet(baseObj);
        pEris.Init(SolarSystem.Instance.sun, "eris", SmallSolarBodies.Eris.GetBodyMath(), SmallSolarBodies.Eris.GetRadiusInEarths(),
                            ToColor(211, 210, 220), ToColor(105, 105, 110), 40f, 0.0045714285f, true);
        pEris.IsDwarfOrAsteroid = true;
        var pEros = Planet.CreatePlanet(Resources.Load("_Planets/Eros"));
        pEros.Init(SolarSystem.Instance.sun, "eros", SmallSolarBodies.Eros.GetBodyMath(), SmallSolarBodies.Eros.GetRadiusInEarths(),
                            ToColor(95, 60, 25), ToColor(95, 60, 25) / 2f, 40f, 0.019f, true);
        pEros.IsDwarfOrAsteroid = true;
        var pGolevka = Planet.CreatePlanet(Resources.Load("_Planets/Golevka"));
        pGolevka.Init(SolarSystem.Instance.sun, "golevka", SmallSolarBodies.Golevka.GetBodyMath(), SmallSolarBodies.Golevka.GetRadiusInEarths(),
                            ToColor(211, 210, 220), ToColor(105, 105, 110), 40f, 0.015f, true);
        pGolevka.IsDwarfOrAsteroid = true;
        var pIda = Planet.CreatePlanet(Resources.Load("_Planets/Ida"));
        pIda.Init(SolarSystem.Instance.sun, "ida", SmallSolarBodies.Ida.GetBodyMath(), SmallSolarBodies.Ida.GetRadiusInEarths(),
                            ToColor(211, 210, 220), ToColor(105, 105, 110), 40f, 0.013f, true);
        pIda.IsDwarfOrAsteroid = true;
        var pKleopatra = Planet.CreatePlanet(Resources.Load("_Planets/Kleopatra"));
        pKleopatra.Init(SolarSystem.Instance.sun, "kleopatra", SmallSolarBodies.Kleopatra.GetBodyMath(), SmallSolarBodies.Kleopatra.GetRadiusInEarths(),
                            ToColor(211, 210, 220), ToColor(105, 105, 110), 40f, 0.011f, true);
        pKleopatra.IsDwarfOrAsteroid = true;
        var pHaleBopp = Planet.CreatePlanet(Resources.Load("_Planets/CometHalebopp"));
        pHaleBopp.ShaderString = "Surface/PlanetBump";
        // Comets take their motion object from Comets and a literal radius, use the bump shader,
        // and pass false as the last Init argument.
        pHaleBopp.Init(SolarSystem.Instance.sun, "halebopp", Comets.HaleBopp, 0.007063255375922147,
                            ToColor(140, 140, 160), ToColor(70, 70, 80), 40f, 0.009142857f, false);
        // These scales read Radius and MultRadius, so they run after Init. pEm gets the radius on
        // every axis, and pEmOrrery gets the same vector multiplied by MultRadius.
        pHaleBopp.pEm.transform.localScale = new Vector3(pHaleBopp.Radius, pHaleBopp.Radius, pHaleBopp.Radius);
        pHaleBopp.pEmOrrery.transform.localScale = new Vector3(pHaleBopp.Radius, pHaleBopp.Radius, pHaleBopp.Radius) * pHaleBopp.MultRadius;
        pHaleBopp.minCameraDistanceToPlanet = 5f;
        var pBorrelly = Planet.CreatePlanet(Resources.Load("_Planets/CometBorrelly"));
        pBorrelly.ShaderString = "Surface/PlanetBump";
        pBorrelly.Init(SolarSystem.Instance.sun, "19P_Borrelly", Comets.Borrelly, 0.0001569612305760477,
                            ToColor(140, 140, 160), ToColor(70, 70, 80), 40f, 0.013499999f, false);
        pBorrelly.pEm.transform.localScale = new Vector3(pBorrelly.Radius, pBorrelly.Radius, pBorrelly.Radius);
        pBorrelly.pEmOrrery.transform.localScale = new Vector3(pBorrelly.Radius, pBorrelly.Radius, pBorrelly.Radius) * pBorrelly.MultRadius;
        pBorrelly.minCameraDistanceToPlanet = 5f;
        var pHalley = Planet.CreatePlanet(Resources.Load("_Planets/CometHalley"));
        pHalley.ShaderString = "Surface/PlanetBump";
        pHalley.Init(SolarSystem.Instance.sun, "1P_Halley", Comets.Halley, 0.0008632867681682624,
                            ToColor(140, 140, 160), ToColor(70, 70, 80), 40f, 0.0088f, false);
        pHalley.pEm.transform.localScale = new Vector3(pHalley.Radius, pHalley.Radius, pHalley.Radius);
        pHalley.pEmOrrery.transform.localScale = new Vector3(pHalley.Radius, pHalley.Radius, pHalley.Radius) * pHalley.MultRadius;
        pHalley.minCameraDistanceToPlanet = 5f;
        var pIkeyazhang = Planet.CreatePlanet(Resources.Load("_Planets/CometIkeyazhang"));
        pIkeyazhang.ShaderString = "Surface/PlanetBump";
        pIkeyazhang.Init(SolarSystem.Instance.sun, "ikeyazhang", Comets.IkeyaZhang, 0.0001569612305760477,
                            ToColor(140, 140, 160), ToColor(70, 70, 80), 40f, 0.010057143f, false);
        pIkeyazhang.pEm.transform.localScale = new Vector3(pIkeyazhang.Radius, pIkeyazhang.Radius, pIkeyazhang.Radius);
        pIkeyazhang.pEmOrrery.transform.localScale = new Vector3(pIkeyazhang.Radius, pIkeyazhang.Radius, pIkeyazhang.Radius) * pIkeyazhang.MultRadius;
        pIkeyazhang.minCameraDistanceToPlanet = 5f;
    }

    /// <summary>
    /// Cache behind StarInfos. It stays null until the first read and is never cleared in this
    /// class.
    /// </summary>
    static List<StarInfo> _starInfos;

    public static List<StarInfo> StarInfos
    {
        get
        {
            // Loads on first access and returns the same list afterwards. If LoadStarInfos throws,
            // nothing is stored, so the next access tries again.
            return _starInfos ?? (_starInfos = LoadStarInfos());
        }
    }

    /// <summary>
    /// Reads StarNames.txt from StreamingAssets. Two header lines hold integer counts. Each star
    /// then has two lines: the first is skipped and the second holds x, y, z and size separated by
    /// single spaces.
    /// </summary>
    static List<StarInfo> LoadStarInfos()
    {
        string path = Path.Combine(Application.streamingAssetsPath, "StarNames.txt");
        byte[] bytes = Utils.LoadBinaryFromStreamingAssets(path);
        // Parses from an in-memory copy of the file; a null array makes the MemoryStream
        // constructor throw ArgumentNullException.
        using (var ms = new MemoryStream(bytes))
        {
            // StreamReader defaults to UTF-8 and detects a byte-order mark if one is present.
            var sr = new StreamReader(ms);
            // Convert.ToInt32 returns 0 for a null line and throws FormatException for non-numeric
            // text. The two counts are summed, so 3 and 2 give 5 stars. A sum that overflows int
            // ends in either an OverflowException or a negative capacity that the List constructor
            // rejects.
            int scount = Convert.ToInt32(sr.ReadLine());
            int namedStarCount = Convert.ToInt32(sr.ReadLine());
            int totalStarCount = scount + namedStarCount;

            // Capacity is preset to the exact star count, so Add never has to resize.
            var localStarInfos = new List<StarInfo>(totalStarCount);

            var nfi = CultureInfo.InvariantCulture.NumberFormat;
            for (int i = 0; i < totalStarCount; i++)
            {
                // The first line of each pair is read and discarded; star names come from the loop
                // index instead.
                sr.ReadLine();

                // Splitting on single spaces is strict. A double space yields an empty token that
                // Convert.ToSingle rejects, and fewer than four tokens throw
                // IndexOutOfRangeException. A file that ends early makes ReadLine return null and
                // Split throw.
                var str = sr.ReadLine().Split(' ');
                var pos = new Vector3();
                // The file writes its numbers with a point for the decimal separator, whatever the
                // device's locale, so they are parsed with the invariant number format.
                pos.x = Convert.ToSingle(str[0], nfi);
                pos.y = Convert.ToSingle(str[1], nfi);
                pos.z = Convert.ToSingle(str[2], nfi);
                var size = Convert.ToSingle(str[3], nfi);
                // The raw position is multiplied by 10, then by GalaLabelToScreenCoef, then by
                // GalaToScreen, in that order. For example, (1, 2, 3) becomes (10, 20, 30) before
                // the coefficient is applied.
                var posTransformed = Evrerel.Astronomy.AstroConstants.GalaToScreen * (Evrerel.Astronomy.AstroConstants.GalaLabelToScreenCoef * (pos * 10));


                // Names run star0, star1, and so on across both counts together, so with counts 3
                // and 2 the last star is star4. The size value is stored unchanged.
                localStarInfos.Add(new StarInfo("star" + i, posTransformed, size));
            }

            return localStarInfos;
        }
    }
}
