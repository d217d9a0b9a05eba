/*
 * Defines four comets as static IBodyMath instances, which the static constructor builds once on
 * first use. Each pairs an EllipticalOrbit, whose first argument is a distance scaled by the
 * astronomical unit, with a rotation model, and every one uses the ecliptic frame with the sun as
 * its primary.
 */
using Evrerel.Astronomy;
using Evrerel.Astronomy.Planets.Celestia;
using Evrerel.Astronomy.Planets.Celestia.Rotation;

using Evrerel.MathLib;

using UnityEngine;
using Octree;

public static class Comets
{
    public static IBodyMath HaleBopp;

    public static IBodyMath Halley;

    public static IBodyMath Borrelly;

    public static IBodyMath IkeyaZhang;

    static Comets()
    {
        // The first orbit argument for each comet is given in AU and multiplied by this to get the
        // library's distance unit.
        double au = AstroConstants.AU;

        HaleBopp = new BodyMath(
            new EllipticalOrbit(0.914142 * au, 0.995068, 89.43, 282.4707, 130.5887, -0.007, 921671.85, 2.4505205e+006, false),
            new UniformRotationModel(0.4779166666666667, 0, 2.451545e+006, 0, 0),
            BodyMath.EclipticFrame,
            PrimaryPlanets.sun);
        
        // This is the only comet here built with a PrecessingRotationModel; the other three use
        // UniformRotationModel.
        Halley = new BodyMath(
            new EllipticalOrbit(0.5859764694080004 * au, 0.967143, 162.26269, 58.420081, 111.332485, 38.384264, 27506.9775, 2.4494005e+06, false),
            new PrecessingRotationModel(7, 0, 2.451545e+006, 66, 0, 3.6525),
            BodyMath.EclipticFrame,
            PrimaryPlanets.sun);

        Borrelly = new BodyMath(
            new EllipticalOrbit(1.358204733396 * au, 0.623908, 30.324612, 75.424869, 353.375385, 358.956091, 2506.718055, 2.4521745e+006, false),
            new UniformRotationModel(1, 0, 2.451545e+006, 90, 315),
            BodyMath.EclipticFrame,
            PrimaryPlanets.sun);

        IkeyaZhang = new BodyMath(
            new EllipticalOrbit(0.5070761960880019 * au, 0.990111, 28.1206, 93.3718, 34.6666, 0, 134113.1911665, 2452352.47847, false),
            new UniformRotationModel(7, 0, 2.451545e+006, 0, 0),
            BodyMath.EclipticFrame,
            PrimaryPlanets.sun);
    }
}
