/*
 * Builds each value from four knots around t at the current spacing, all fetched through Knot's
 * cache; unless Regular, a fifth knot at the interval's midpoint tests the fit, and each halving
 * redoes the lookup at the finer spacing. CalcVal must be set before GetValue is called.
 */
using System;
using System.Collections.Generic;

namespace Evrerel.MathLib
{
    /// <summary>
    /// Cubic (Catmull-Rom) interpolation of CalcVal through knots spaced Step apart. Knot values
    /// are cached. Unless Regular is set, an interval whose midpoint misses the true value by more
    /// than epsilon (relative) is halved until it fits, so fast stretches such as a comet's
    /// perihelion get denser knots.
    /// </summary>
    public class SplineD
    {
        /// <summary>
        /// Caps the halvings, so the spacing never goes below Step / 2^24 and the last level is
        /// used without a test.
        /// </summary>
        const int MaxLevel = 24;

        public Func<double, Vector3D> CalcVal;
        public Func<string> GetName;
        public bool Regular;
        public double Step = 1;

        double _epsilon = 0.001;
        int _hashLimit = 3000;
        readonly Dictionary<double, Vector3D> _knots = new Dictionary<double, Vector3D>();

        public void SetEpsilon(double epsilon)
        {
            _epsilon = epsilon;
        }

        public void SetHashLimit(int limit)
        {
            _hashLimit = limit;
        }

        Vector3D Knot(double t)
        {
            Vector3D v;
            if (!_knots.TryGetValue(t, out v))
            {
                // A full cache is emptied all at once, not trimmed, so knots needed later are
                // computed again.
                if (_knots.Count >= _hashLimit)
                {
                    _knots.Clear();
                }
                v = CalcVal(t);
                _knots[t] = v;
            }
            return v;
        }

        static Vector3D CatmullRom(Vector3D p0, Vector3D p1, Vector3D p2, Vector3D p3, double u)
        {
            double u2 = u * u;
            double u3 = u2 * u;
            return 0.5 * ((2.0 * p1) + (p2 - p0) * u + (2.0 * p0 - 5.0 * p1 + 4.0 * p2 - p3) * u2 + (3.0 * p1 - p0 - 3.0 * p2 + p3) * u3);
        }

        public Vector3D GetValue(double t)
        {
            double h = Step;
            for (int level = 0; ; level++)
            {
                // Example: Step 1 and t 2.3 give k 2, knots at 1, 2, 3 and 4, and u 0.3; after one
                // halving h is 0.5, k is 4, the knots are 1.5 to 3 and u is 0.6.
                double k = Math.Floor(t / h);
                double t1 = k * h;
                double t2 = (k + 1) * h;
                Vector3D p0 = Knot((k - 1) * h);
                Vector3D p1 = Knot(t1);
                Vector3D p2 = Knot(t2);
                Vector3D p3 = Knot((k + 2) * h);

                if (!Regular && level < MaxLevel)
                {
                    Vector3D exact = Knot((k + 0.5) * h);
                    Vector3D guess = CatmullRom(p0, p1, p2, p3, 0.5);
                    // The test is relative, so a zero exact value makes the bound zero and any
                    // miss halves again, up to MaxLevel.
                    if ((guess - exact).magnitude > _epsilon * exact.magnitude)
                    {
                        h *= 0.5;
                        continue;
                    }
                }

                if (t == t1)
                {
                    return p1;
                }
                return CatmullRom(p0, p1, p2, p3, (t - t1) / h);
            }
        }
    }
}
