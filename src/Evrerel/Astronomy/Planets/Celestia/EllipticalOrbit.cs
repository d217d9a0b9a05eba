using System;
using Evrerel.MathLib;

namespace Evrerel.Astronomy.Planets.Celestia
{
    /// <summary>
    /// Keplerian orbit (e &lt; 1) around the parent. Positions are in km in the right-handed y-up
    /// frame of the reference plane: (X, Z, -Y), where X points to the plane's zero of longitude
    /// and Z to its north pole.
    /// </summary>
    public class EllipticalOrbit
    {
        protected const double Deg = Math.PI / 180.0;

        readonly double _pericenterDistance, _eccentricity, _inclination, _ascendingNode, _argOfPericenter,
                        _meanAnomaly, _period, _epoch;

        /// <summary>
        /// Angles in degrees, pericentre distance in km, period in days, epoch as a Julian date.
        /// Every caller passes cached false; no position is kept.
        /// </summary>
        public EllipticalOrbit(double pericenterDistance, double eccentricity, double inclination, double ascendingNode,
                               double argOfPericenter, double meanAnomaly, double period, double epoch, bool cached)
        {
            _pericenterDistance = pericenterDistance;
            _eccentricity = eccentricity;
            _inclination = inclination * Deg;
            _ascendingNode = ascendingNode * Deg;
            _argOfPericenter = argOfPericenter * Deg;
            _meanAnomaly = meanAnomaly * Deg;
            _period = period;
            _epoch = epoch;
        }

        public virtual double Period
        {
            get { return _period; }
        }

        /// <summary>
        /// Semi-major axis in km on the given date.
        /// </summary>
        public virtual double SemiMajorAxis(double jd)
        {
            return _pericenterDistance / (1 - _eccentricity);
        }

        /// <summary>
        /// Elements on the given date: semi-major axis in km, angles in radians.
        /// </summary>
        protected virtual void GetElements(double jd, out double a, out double e, out double i, out double node,
                                           out double argOfPericenter, out double meanAnomaly)
        {
            a = _pericenterDistance / (1 - _eccentricity);
            e = _eccentricity;
            i = _inclination;
            node = _ascendingNode;
            argOfPericenter = _argOfPericenter;
            meanAnomaly = _meanAnomaly + 2 * Math.PI * (jd - _epoch) / _period;
        }

        public Vector3D PositionAt(double jd)
        {
            double a, e, i, node, w, M;
            GetElements(jd, out a, out e, out i, out node, out w, out M);

            double E = SolveKepler(e, M);
            double x = a * (Math.Cos(E) - e);
            double y = a * Math.Sqrt(1 - e * e) * Math.Sin(E);

            // Rotate from the orbit plane by pericentre, inclination and node.
            double cw = Math.Cos(w), sw = Math.Sin(w);
            double cn = Math.Cos(node), sn = Math.Sin(node);
            double ci = Math.Cos(i), si = Math.Sin(i);
            double xp = x * cw - y * sw;
            double yp = x * sw + y * cw;
            double X = xp * cn - yp * ci * sn;
            double Y = xp * sn + yp * ci * cn;
            double Z = yp * si;

            return new Vector3D(X, Z, -Y);
        }

        /// <summary>
        /// Eccentric anomaly E from M = E - e sin E, by Newton's method.
        /// </summary>
        static double SolveKepler(double e, double M)
        {
            M = MathEx.Remainder(M + Math.PI, 2 * Math.PI) - Math.PI;
            double E = e < 0.8 ? M : Math.PI * Math.Sign(M);
            for (int n = 0; n < 50; n++)
            {
                double dE = (E - e * Math.Sin(E) - M) / (1 - e * Math.Cos(E));
                E -= dE;
                if (Math.Abs(dE) < 1e-13)
                {
                    break;
                }
            }
            return E;
        }
    }
}
