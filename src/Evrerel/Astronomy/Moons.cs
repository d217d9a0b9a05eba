using Evrerel.Astronomy.Planets.Celestia;
using Evrerel.Astronomy.Planets.Celestia.Rotation;

namespace Evrerel.Astronomy
{
    /// <summary>
    /// Mean orbital elements at J2000 (JPL's planetary satellite table): a in km, e, argument of
    /// pericentre, mean anomaly, inclination and node in degrees, period in days, referred to the
    /// planet's equator unless noted. Rotation from the IAU pole and prime meridian; the moons
    /// that keep one face to their planet turn once per orbit.
    /// </summary>
    static class MoonOrbit
    {
        public static IBodyMath Make(IBodyMath planet, double a, double e, double w, double M, double i, double node, double period,
                                     RotationModel rotation)
        {
            return new BodyMath(new EllipticalOrbit(a * (1 - e), e, i, node, w, M, period, AstroConstants.J2000, false),
                                rotation, BodyMath.EquatorFrame, planet);
        }
    }

    public static class MarsMoons
    {
        public static readonly IBodyMath phobos = MoonOrbit.Make(PrimaryPlanets.mars, 9376, 0.0151, 150.057, 91.059, 1.075, 207.784, 0.31891023,
            UniformRotationModel.FromPole(317.68, 52.90, 35.06, 1128.8445850));
        public static readonly IBodyMath deimos = MoonOrbit.Make(PrimaryPlanets.mars, 23458, 0.0002, 260.729, 325.329, 1.788, 24.525, 1.2624407,
            UniformRotationModel.FromPole(316.65, 53.52, 79.41, 285.1618970));
    }

    public static class JupiterMoons
    {
        public static readonly IBodyMath io = MoonOrbit.Make(PrimaryPlanets.jupiter, 421800, 0.0041, 49.1, 330.9, 0.036, 43.977, 1.769137786,
            UniformRotationModel.FromPole(268.05, 64.50, 200.39, 203.4889538));
        public static readonly IBodyMath europa = MoonOrbit.Make(PrimaryPlanets.jupiter, 671100, 0.0094, 45.0, 345.4, 0.466, 219.106, 3.551181,
            UniformRotationModel.FromPole(268.08, 64.51, 36.022, 101.3747235));
        public static readonly IBodyMath ganymede = MoonOrbit.Make(PrimaryPlanets.jupiter, 1070400, 0.0013, 198.3, 324.8, 0.177, 63.552, 7.15455296,
            UniformRotationModel.FromPole(268.20, 64.57, 44.064, 50.3176081));
        public static readonly IBodyMath callisto = MoonOrbit.Make(PrimaryPlanets.jupiter, 1882700, 0.0074, 43.8, 87.4, 0.192, 298.848, 16.6890184,
            UniformRotationModel.FromPole(268.72, 64.83, 259.51, 21.5710715));
    }

    public static class SaturnMoons
    {
        public static readonly IBodyMath mimas = MoonOrbit.Make(PrimaryPlanets.saturn, 185539, 0.0196, 332.499, 14.848, 1.574, 173.027, 0.9424218,
            UniformRotationModel.FromPole(40.66, 83.52, 333.46, 381.9945550));
        public static readonly IBodyMath enceladus = MoonOrbit.Make(PrimaryPlanets.saturn, 238042, 0.0047, 0.076, 199.686, 0.003, 342.507, 1.370218,
            UniformRotationModel.FromPole(40.66, 83.52, 6.32, 262.7318996));
        public static readonly IBodyMath tethys = MoonOrbit.Make(PrimaryPlanets.saturn, 294672, 0.0001, 45.202, 243.367, 1.091, 259.842, 1.887802,
            UniformRotationModel.FromPole(40.66, 83.52, 8.95, 190.6979085));
        public static readonly IBodyMath dione = MoonOrbit.Make(PrimaryPlanets.saturn, 377415, 0.0022, 284.315, 322.232, 0.028, 290.415, 2.736915,
            UniformRotationModel.FromPole(40.66, 83.52, 357.6, 131.5349316));
        public static readonly IBodyMath rhea = MoonOrbit.Make(PrimaryPlanets.saturn, 527068, 0.0002, 241.619, 179.781, 0.333, 351.042, 4.5175,
            UniformRotationModel.FromPole(40.38, 83.55, 235.16, 79.6900478));
        public static readonly IBodyMath titan = MoonOrbit.Make(PrimaryPlanets.saturn, 1221865, 0.0288, 180.532, 163.310, 0.306, 28.060, 15.945421,
            UniformRotationModel.FromPole(39.4827, 83.4279, 186.5855, 22.5769768));

        /// <summary>
        /// Hyperion tumbles; it is given Saturn's pole and a 13-day spin.
        /// </summary>
        public static readonly IBodyMath hyperion = MoonOrbit.Make(PrimaryPlanets.saturn, 1500933, 0.0232, 303.178, 86.342, 0.615, 263.847, 21.276609,
            UniformRotationModel.FromPole(40.589, 83.537, 0, 360 / 13.0));

        /// <summary>
        /// Inclination to Saturn's equator (its Laplace plane is tilted some 15° from it).
        /// </summary>
        public static readonly IBodyMath iapetus = MoonOrbit.Make(PrimaryPlanets.saturn, 3560854, 0.0293, 271.606, 201.789, 15.47, 81.105, 79.330183,
            UniformRotationModel.FromPole(318.16, 75.03, 355.2, 4.5379572));
    }

    /// <summary>
    /// The moons circle with Uranus's retrograde spin, so against its IAU north pole: inclination
    /// 180° minus the catalogue's.
    /// </summary>
    public static class UranusMoons
    {
        public static readonly IBodyMath miranda = MoonOrbit.Make(PrimaryPlanets.uranus, 129900, 0.0013, 68.312, 311.330, 180 - 4.338, 326.438, 1.413479,
            UniformRotationModel.FromPole(257.43, -15.08, 30.70, -254.6906892));
        public static readonly IBodyMath ariel = MoonOrbit.Make(PrimaryPlanets.uranus, 190900, 0.0012, 115.349, 39.481, 180 - 0.041, 22.394, 2.520379,
            UniformRotationModel.FromPole(257.43, -15.10, 156.22, -142.8356681));
        public static readonly IBodyMath umbriel = MoonOrbit.Make(PrimaryPlanets.uranus, 266000, 0.0039, 84.709, 12.469, 180 - 0.128, 33.485, 4.144177,
            UniformRotationModel.FromPole(257.43, -15.10, 108.05, -86.8688923));
        public static readonly IBodyMath titania = MoonOrbit.Make(PrimaryPlanets.uranus, 436300, 0.0011, 284.400, 24.614, 180 - 0.079, 99.771, 8.705872,
            UniformRotationModel.FromPole(257.43, -15.10, 77.74, -41.3514316));
        public static readonly IBodyMath oberon = MoonOrbit.Make(PrimaryPlanets.uranus, 583500, 0.0014, 104.400, 283.088, 180 - 0.068, 279.771, 13.463239,
            UniformRotationModel.FromPole(257.43, -15.10, 6.77, -26.7394932));
    }

    public static class NeptuneMoons
    {
        /// <summary>
        /// Retrograde; its orbit is circular, so the argument of pericentre is 0.
        /// </summary>
        public static readonly IBodyMath triton = MoonOrbit.Make(PrimaryPlanets.neptune, 354759, 0, 0, 264.775, 156.865, 177.608, 5.876854,
            UniformRotationModel.FromPole(299.36, 41.17, 296.53, -61.2572637));

        /// <summary>
        /// Its catalogue angles are not held here; it starts at pericentre in Neptune's equator plane.
        /// </summary>
        public static readonly IBodyMath proteus = MoonOrbit.Make(PrimaryPlanets.neptune, 117647, 0.0005, 0, 0, 0.524, 0, 1.122315,
            UniformRotationModel.FromPole(299.27, 42.91, 93.38, 320.7654228));

        /// <summary>
        /// As for Proteus, only the size, shape, tilt and period are catalogue values.
        /// </summary>
        public static readonly IBodyMath larissa = MoonOrbit.Make(PrimaryPlanets.neptune, 73548, 0.0014, 0, 0, 0.251, 0, 0.554654,
            UniformRotationModel.FromPole(299.36, 43.45, 179.41, 649.0534470));

        /// <summary>
        /// Referred to the ecliptic; no rotation model is published, so Neptune's pole and an
        /// 11.5-hour spin.
        /// </summary>
        public static readonly IBodyMath nereid = new BodyMath(
            new EllipticalOrbit(5513818 * (1 - 0.7507), 0.7507, 7.090, 335.570, 281.117, 359.341, 360.13619, AstroConstants.J2000, false),
            UniformRotationModel.FromPole(299.36, 43.46, 0, 360 / 0.48), BodyMath.EclipticFrame, PrimaryPlanets.neptune);
    }

    /// <summary>
    /// Pluto and Charon about their barycentre (PrimaryPlanets.pluto): 19,596 km apart, mass ratio
    /// 0.1218, period 6.3872 days, in Pluto's equator, turning with Pluto's retrograde spin. The
    /// orbital phase is the one that keeps each one's IAU prime meridian toward the other.
    /// </summary>
    public static class PlutoSystem
    {
        const double Separation = 19596;
        const double CharonShare = 1 / 1.1218;
        const double CharonPhase = 40.51;

        public static readonly IBodyMath pluto = MoonOrbit.Make(PrimaryPlanets.pluto, Separation * (1 - CharonShare), 0, 0, CharonPhase + 180, 180, 0,
            6.3872273, UniformRotationModel.FromPole(132.993, -6.163, 302.695, -56.3625225));
        public static readonly IBodyMath charon = MoonOrbit.Make(PrimaryPlanets.pluto, Separation * CharonShare, 0, 0, CharonPhase, 180, 0,
            6.3872273, UniformRotationModel.FromPole(132.993, -6.163, 122.695, -56.3625225));
    }
}
