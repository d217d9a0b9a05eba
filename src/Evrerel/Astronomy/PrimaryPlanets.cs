using Evrerel.Astronomy.Planets.Celestia;
using Evrerel.Astronomy.Planets.Celestia.Rotation;
using Evrerel.MathLib;

namespace Evrerel.Astronomy
{
    /// <summary>
    /// The Sun, the planets with Pluto's barycentre (heliocentric), and the Moon (geocentric).
    /// Planets follow JPL's approximate Keplerian elements for 1800-2050 (Standish), J2000 ecliptic,
    /// with their rates per Julian century; Earth's row is the Earth-Moon barycentre, so the Earth
    /// is placed off it by the Moon. The Moon follows its mean elements (Meeus). Rotation comes
    /// from the IAU pole and prime meridian.
    /// </summary>
    public static class PrimaryPlanets
    {
        public static readonly IBodyMath sun = new BodyMath(null, UniformRotationModel.FromPole(286.13, 63.87, 84.176, 14.1844000),
                                                           BodyMath.EclipticFrame, null);

        public static readonly IBodyMath mercury = Heliocentric(new double[]
            {
                0.38709927, 0.20563593, 7.00497902, 252.25032350, 77.45779628, 48.33076593,
                0.00000037, 0.00001906, -0.00594749, 149472.67411175, 0.16047689, -0.12534081
            }, UniformRotationModel.FromPole(281.0103, 61.4155, 329.5988, 6.1385108));

        public static readonly IBodyMath venus = Heliocentric(new double[]
            {
                0.72333566, 0.00677672, 3.39467605, 181.97909950, 131.60246718, 76.67984255,
                0.00000390, -0.00004107, -0.00078890, 58517.81538729, 0.00268329, -0.27769418
            }, UniformRotationModel.FromPole(272.76, 67.16, 160.20, -1.4813688));

        public static readonly IBodyMath earth = new EarthMath(new MeanElementsOrbit(new double[]
            {
                1.00000261, 0.01671123, -0.00001531, 100.46457166, 102.93768193, 0.0,
                0.00000562, -0.00004392, -0.01294668, 35999.37244981, 0.32327364, 0.0
            }, AstroConstants.AU), UniformRotationModel.FromPole(0, 90, 190.147, 360.9856235));

        /// <summary>
        /// Mean longitude, perigee and node with their rates; the equator keeps 1.5424° to the
        /// ecliptic with its node opposite the orbit's, and the prime meridian faces the Earth.
        /// </summary>
        public static readonly IBodyMath moon = new BodyMath(new MeanElementsOrbit(new double[]
            {
                384400, 0.0549, 5.1454, 218.3164477, 83.3532465, 125.0445479,
                0, 0, 0, 481267.88123421, 4069.0137287, -1934.1362891
            }, 1), new PrecessingRotationModel(36525 * 360 / (481267.88123421 + 1934.1362891), 218.3164477 - 125.0445479,
                                              AstroConstants.J2000, 1.5424, 125.0445479 + 180, 36525 * 360 / 1934.1362891),
            BodyMath.EclipticFrame, earth);

        public static readonly IBodyMath mars = Heliocentric(new double[]
            {
                1.52371034, 0.09339410, 1.84969142, -4.55343205, -23.94362959, 49.55953891,
                0.00001847, 0.00007882, -0.00813131, 19140.30268499, 0.44441088, -0.29257343
            }, UniformRotationModel.FromPole(317.68143, 52.88650, 176.630, 350.89198226));

        public static readonly IBodyMath jupiter = Heliocentric(new double[]
            {
                5.20288700, 0.04838624, 1.30439695, 34.39644051, 14.72847983, 100.47390909,
                -0.00011607, -0.00013253, -0.00183714, 3034.74612775, 0.21252668, 0.20469106
            }, UniformRotationModel.FromPole(268.056595, 64.495303, 284.95, 870.5360000));

        public static readonly IBodyMath saturn = Heliocentric(new double[]
            {
                9.53667594, 0.05386179, 2.48599187, 49.95424423, 92.59887831, 113.66242448,
                -0.00125060, -0.00050991, 0.00193609, 1222.49362201, -0.41897216, -0.28867794
            }, UniformRotationModel.FromPole(40.589, 83.537, 38.90, 810.7939024));

        public static readonly IBodyMath uranus = Heliocentric(new double[]
            {
                19.18916464, 0.04725744, 0.77263783, 313.23810451, 170.95427630, 74.01692503,
                -0.00196176, -0.00004397, -0.00242939, 428.48202785, 0.40805281, 0.04240589
            }, UniformRotationModel.FromPole(257.311, -15.175, 203.81, -501.1600928));

        public static readonly IBodyMath neptune = Heliocentric(new double[]
            {
                30.06992276, 0.00859048, 1.77004347, -55.12002969, 44.96476227, 131.78422574,
                0.00026291, 0.00005105, 0.00035372, 218.45945325, -0.32241464, -0.00508664
            }, UniformRotationModel.FromPole(299.36, 43.46, 253.18, 536.3128492));

        /// <summary>
        /// The Pluto-Charon barycentre, turning with Pluto so its equator frames their orbits.
        /// </summary>
        public static readonly IBodyMath pluto = Heliocentric(new double[]
            {
                39.48211675, 0.24882730, 17.14001206, 238.92903833, 224.06891629, 110.30393684,
                -0.00031596, 0.00005170, 0.00004818, 145.20780515, -0.04062942, -0.01183482
            }, UniformRotationModel.FromPole(132.993, -6.163, 302.695, -56.3625225));

        static IBodyMath Heliocentric(double[] elements, RotationModel rotation)
        {
            return new BodyMath(new MeanElementsOrbit(elements, AstroConstants.AU), rotation, BodyMath.EclipticFrame, sun);
        }

        /// <summary>
        /// Elements a, e, I, L, long. of pericentre, node, then the same per Julian century from
        /// J2000; a in units of aUnit km, angles in degrees.
        /// </summary>
        class MeanElementsOrbit : EllipticalOrbit
        {
            readonly double[] _el;
            readonly double _aUnit;

            public MeanElementsOrbit(double[] el, double aUnit)
                : base(el[0] * aUnit * (1 - el[1]), el[1], el[2], el[5], el[4] - el[5], el[3] - el[4],
                       36525 * 360 / el[9], AstroConstants.J2000, false)
            {
                _el = el;
                _aUnit = aUnit;
            }

            double At(int k, double T)
            {
                return _el[k] + _el[k + 6] * T;
            }

            public override double SemiMajorAxis(double jd)
            {
                return At(0, (jd - AstroConstants.J2000) / 36525) * _aUnit;
            }

            protected override void GetElements(double jd, out double a, out double e, out double i, out double node,
                                                out double argOfPericenter, out double meanAnomaly)
            {
                double T = (jd - AstroConstants.J2000) / 36525;
                double longPeri = At(4, T);
                a = At(0, T) * _aUnit;
                e = At(1, T);
                i = At(2, T) * Deg;
                node = At(5, T) * Deg;
                argOfPericenter = (longPeri - At(5, T)) * Deg;
                meanAnomaly = (At(3, T) - longPeri) * Deg;
            }
        }

        /// <summary>
        /// The Earth sits off the Earth-Moon barycentre by the Moon's share of their mass.
        /// </summary>
        class EarthMath : BodyMath
        {
            const double MoonMassFraction = 0.0121506;

            public EarthMath(EllipticalOrbit orbit, RotationModel rotation)
                : base(orbit, rotation, EclipticFrame, sun)
            {
            }

            public override Vector3D GetPosition(double jd)
            {
                return base.GetPosition(jd) - MoonMassFraction * moon.GetPosition(jd);
            }
        }
    }
}
