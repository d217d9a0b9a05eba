// Stand-in for the Zeptomoby.OrbitTools SGP4 library: parses a TLE and moves the satellite by plain two-body (Kepler) motion from its elements, without SGP4's perturbations.
using System;
using System.Globalization;
using UnityEngine;

namespace Zeptomoby.OrbitTools
{
    public class Tle
    {
        public string Name { get; private set; }
        public string Line1 { get; private set; }
        public string Line2 { get; private set; }

        public Tle(string name, string line1, string line2)
        {
            Name = name;
            Line1 = line1;
            Line2 = line2;
        }
    }

    public class Vector
    {
        public double X { get; private set; }
        public double Y { get; private set; }
        public double Z { get; private set; }

        public Vector(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public void Mul(double factor)
        {
            X *= factor;
            Y *= factor;
            Z *= factor;
        }
    }

    /// <summary>
    /// Earth-centred inertial position, in Earth radii (6378.135 km) until SetUnitsKm.
    /// </summary>
    public class Eci
    {
        public const double EarthRadiusKm = 6378.135;

        bool _km;

        public Vector Position { get; private set; }

        public Eci(Vector position)
        {
            Position = position;
        }

        public void SetUnitsKm()
        {
            if (!_km)
            {
                Position.Mul(EarthRadiusKm);
                _km = true;
            }
        }
    }

    public class Julian
    {
        /// <summary>
        /// Julian date.
        /// </summary>
        public double Date { get; private set; }

        /// <summary>
        /// day is the day of the year with its fraction: 1.0 is 1 January, 0h UTC.
        /// </summary>
        public Julian(int year, double day)
        {
            // Julian date of 0 January, 0h, Gregorian calendar (January counted as month 13 of the
            // year before).
            int y = year - 1;
            int a = y / 100;
            double jan0 = Math.Floor(365.25 * (y + 4716)) + Math.Floor(30.6001 * 14) + (2 - a + a / 4) - 1524.5;
            Date = jan0 + day;
        }
    }

    public class Orbit
    {
        const double Mu = 398600.8;

        readonly Tle _tle;
        readonly double _inclination, _node, _eccentricity, _argPerigee, _meanAnomaly, _meanMotion, _semiMajorAxis;

        public Julian Epoch { get; private set; }
        public TimeSpan Period { get; private set; }
        public string SatNoradId { get; private set; }

        public Orbit(Tle tle)
        {
            _tle = tle;
            string l1 = tle.Line1;
            string l2 = tle.Line2;
            SatNoradId = l1.Substring(2, 5).Trim();

            int year = Field(l1, 18, 2) < 57 ? 2000 + (int)Field(l1, 18, 2) : 1900 + (int)Field(l1, 18, 2);
            Epoch = new Julian(year, Field(l1, 20, 12));

            double deg = Math.PI / 180;
            _inclination = Field(l2, 8, 8) * deg;
            _node = Field(l2, 17, 8) * deg;
            _eccentricity = Field(l2, 26, 7) * 1e-7;
            _argPerigee = Field(l2, 34, 8) * deg;
            _meanAnomaly = Field(l2, 43, 8) * deg;
            double revsPerDay = Field(l2, 52, 11);
            _meanMotion = revsPerDay * 2 * Math.PI / 1440;
            // The semi-major axis comes straight from the TLE's mean motion by Kepler's third law,
            // with minutes turned to seconds. Real SGP4 first recovers the original mean motion
            // and semi-major axis from the TLE's Kozai mean motion, so distances here can differ
            // slightly.
            _semiMajorAxis = Math.Pow(Mu / Math.Pow(_meanMotion / 60, 2), 1.0 / 3);
            Period = TimeSpan.FromDays(1 / revsPerDay);

            Debug.Log("OrbitTools stand-in: orbit of " + tle.Name.Trim() + " (" + SatNoradId + ") from TLE epoch JD " + Epoch.Date);
        }

        static double Field(string line, int start, int length)
        {
            return double.Parse(line.Substring(start, length).Trim(), CultureInfo.InvariantCulture);
        }

        public void getTLEStrings(ref string line1, ref string line2)
        {
            line1 = _tle.Line1;
            line2 = _tle.Line2;
        }

        /// <summary>
        /// Position minutes after the epoch on the fixed Kepler ellipse of the TLE.
        /// </summary>
        public Eci getPosition(double minutes)
        {
            double e = _eccentricity;
            // Only the mean anomaly moves with time. The node, the perigee and the mean motion
            // keep their epoch values, so there is no precession and no drag decay. SGP4 applies
            // both secular changes as time runs.
            double M = _meanAnomaly + _meanMotion * minutes;
            double E = M;
            for (int i = 0; i < 30; i++)
            {
                double dE = (E - e * Math.Sin(E) - M) / (1 - e * Math.Cos(E));
                E -= dE;
                if (Math.Abs(dE) < 1e-12)
                {
                    break;
                }
            }

            // Perifocal coordinates, then rotated by perigee, inclination and node.
            double p = _semiMajorAxis * (Math.Cos(E) - e);
            double q = _semiMajorAxis * Math.Sqrt(1 - e * e) * Math.Sin(E);
            double cw = Math.Cos(_argPerigee), sw = Math.Sin(_argPerigee);
            double cn = Math.Cos(_node), sn = Math.Sin(_node);
            double ci = Math.Cos(_inclination), si = Math.Sin(_inclination);
            double xp = p * cw - q * sw;
            double yp = p * sw + q * cw;
            Vector r = new Vector(xp * cn - yp * ci * sn, xp * sn + yp * ci * cn, yp * si);
            r.Mul(1 / Eci.EarthRadiusKm);
            return new Eci(r);
        }
    }
}
