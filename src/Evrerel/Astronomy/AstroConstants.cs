using System;
using Evrerel.MathLib;
using UnityEngine;

namespace Evrerel.Astronomy
{
    /// <summary>
    /// Scene distances are in Earth radii (6371 km). Star files (Stars.dat, StarNames.txt) and the
    /// galaxy points (GalaPoints.dat) use the galaxy frame: x toward the galactic centre, y toward
    /// the north galactic pole, z toward galactic longitude 90°. Stars are in light-years, galaxy
    /// points in Earth radii from the galactic centre.
    /// </summary>
    public static class AstroConstants
    {
        public const double AU = 149597870.7;
        public const double EarthRadius = 6371.0;
        public const double LightYear = 9460730472580.8 / EarthRadius;
        public const double J2000 = 2451545.0;
        public const double Obliquity = 23.4392911;

        public static readonly float AsteroidBeltRadius = (float)(2.75 * AU / EarthRadius);
        public static readonly float KuiperBeltRadius = (float)(42 * AU / EarthRadius);

        /// <summary>
        /// Twice Neptune's distance, which SolarSystem sets the Kuiper belt's scale by.
        /// </summary>
        public static readonly float KuiperBeltRadiusForScale = (float)(60 * AU / EarthRadius);

        /// <summary>
        /// GalaxyModel puts the Sun 15000 of these from the galactic centre: 26,000 light-years.
        /// </summary>
        public static readonly float StarDistance = (float)(26000.0 / 15000.0 * LightYear);

        /// <summary>
        /// Star positions are read times 10; this turns that into Earth radii.
        /// </summary>
        public static readonly float GalaLabelToScreenCoef = (float)(LightYear / 10);

        public static readonly float GalaStarToScreenCoef = 10f;

        public static readonly Quaternion GalaxyRotation = GalaxyToScene();
        public static readonly Quaternion GalaToScreen = GalaxyRotation;

        /// <summary>
        /// Direction of a J2000 right ascension and declination (degrees) in the right-handed y-up
        /// ecliptic frame (X, Z, -Y).
        /// </summary>
        public static Vector3D EquatorialToFrame(double ra, double dec)
        {
            double d = Math.PI / 180;
            Vector3D eq = new Vector3D(Math.Cos(dec * d) * Math.Cos(ra * d), Math.Cos(dec * d) * Math.Sin(ra * d), Math.Sin(dec * d));
            Vector3D ecl = QuaternionD.AngleAxis(-Obliquity * d, Vector3D.right) * eq;
            return new Vector3D(ecl.x, ecl.z, -ecl.y);
        }

        static Quaternion GalaxyToScene()
        {
            double d = Math.PI / 180;
            Vector3D zAxis = new Vector3D(0, 0, 1);
            // Galactic to equatorial: node of the galactic equator at RA 282.85948°, inclination
            // 62.87175°, galactic longitude of that node 32.93192°.
            QuaternionD toEquatorial = QuaternionD.AngleAxis(282.85948 * d, zAxis)
                * QuaternionD.AngleAxis(62.87175 * d, Vector3D.right)
                * QuaternionD.AngleAxis(-32.93192 * d, zAxis);
            QuaternionD toEcliptic = QuaternionD.AngleAxis(-Obliquity * d, Vector3D.right) * toEquatorial;

            // Galaxy axis k in scene axes: galaxy (x, y, z) is galactic (X, Z, Y); the scene is
            // ecliptic (-X, Z, -Y). The y and z axes fix the rotation.
            Vector3 up = Scene(toEcliptic * new Vector3D(0, 0, 1));
            Vector3 forward = Scene(toEcliptic * new Vector3D(0, 1, 0));
            return Quaternion.LookRotation(forward, up);
        }

        static Vector3 Scene(Vector3D e)
        {
            return new Vector3((float)-e.x, (float)e.z, (float)-e.y);
        }
    }
}
