/*
 * Defines six solar-system bodies as static IBodyMath instances, which the static constructor
 * builds once on first use. Each combines an EllipticalOrbit, whose first argument is a distance
 * scaled by the astronomical unit, with a UniformRotationModel. Every one uses the ecliptic frame
 * and the sun as its primary. Ceres, Eris and Eros pass nonzero values in the rotation model's
 * later arguments, while Makemake, Haumea and Sedna pass zeros there.
 */
using Evrerel.Astronomy;
using Evrerel.Astronomy.Planets.Celestia;
using Evrerel.Astronomy.Planets.Celestia.Rotation;

using Evrerel.MathLib;

using UnityEngine;
using Octree;

public static class Dwarfs
{
    public static IBodyMath Ceres;

    public static IBodyMath Makemake;

    public static IBodyMath Haumea;

    public static IBodyMath Sedna;

    public static IBodyMath Eris;

    public static IBodyMath Eros;

    static Dwarfs()
    {
        // The first orbit argument for each body is given in AU and multiplied by this to get the
        // library's distance unit.
        double au = AstroConstants.AU;

        // This is the only body here whose rotation model uses a third argument other than
        // 2.451545e+006.
        Ceres = new BodyMath(
            new EllipticalOrbit(2.5466561999999997 * au, 0.0793, 10.584, 80.483, 74.043, 232.067, 1680.2011349999998, 2.4526005e+006, false),
            new UniformRotationModel(9.07417, 339.85f, 2.44924991125e+006, 11, 29),
            BodyMath.EclipticFrame,
            PrimaryPlanets.sun);
        
        Makemake = new BodyMath(
            new EllipticalOrbit(38.707284 * au, 0.1519, 28.998, 79.416, 245.848, 213.919, 112617.16725, 2.4536005e+006, false),
            new UniformRotationModel(2, 0, 2.451545e+006, 0, 0),
            BodyMath.EclipticFrame,
            PrimaryPlanets.sun);

        Haumea = new BodyMath(
            new EllipticalOrbit(35.1565968 * au, 0.1888, 28.195, 121.895, 239.512, 198.075, 104210.208, 2.4536005e+006, false),
            new UniformRotationModel(0.16313333333333332, 0, 2.451545e+006, 0, 0),
            BodyMath.EclipticFrame,
            PrimaryPlanets.sun);

        Sedna = new BodyMath(
            new EllipticalOrbit(75.81443079999997 * au, 0.8574, 11.93, 144.493, 311.827, 357.881, 4477529.987249999, 2.4532005e+006, false),
            new UniformRotationModel(0.41666666666666669, 0, 2.451545e+006, 0, 0),
            BodyMath.EclipticFrame,
            PrimaryPlanets.sun);
        
        Eris = new BodyMath(
            new EllipticalOrbit(37.8087056 * au, 0.4416, 44.177, 35.875, 151.311, 197.538, 203498.307, 2.4536005e+006, false),
            new UniformRotationModel(1.08, 0, 2.451545e+006, 79.8f, 144),
            BodyMath.EclipticFrame,
            PrimaryPlanets.sun);

        // This body's orbit uses a different value in its eighth argument from the dwarfs above,
        // and its rotation model fills every argument.
        Eros = new BodyMath(
            new EllipticalOrbit(1.1341063497015 * au, 0.2222885, 10.830143, 304.430882, 178.613184, 208.403434, 643.20525, 2.451171e+006, false),
            new UniformRotationModel(0.21958333333333332, 338.165f, 2.451545e+006, 78.7f, 107.23f),
            BodyMath.EclipticFrame,
            PrimaryPlanets.sun);
    }
}
