/*
 * Double-precision vector arithmetic for QuaternionD and positions: componentwise operators,
 * length, normalization and cross product, with explicit casts to and from Unity's float Vector3.
 */
using System;
using UnityEngine;

namespace Evrerel.MathLib
{
    /// <summary>
    /// Double-precision 3D vector for positions far from the origin.
    /// </summary>
    public struct Vector3D
    {
        public double x;
        public double y;
        public double z;

        public Vector3D(double x, double y, double z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3D zero
        {
            get { return new Vector3D(0, 0, 0); }
        }

        public static Vector3D right
        {
            get { return new Vector3D(1, 0, 0); }
        }

        public double magnitude
        {
            get { return Math.Sqrt(x * x + y * y + z * z); }
        }

        /// <summary>
        /// A zero vector stays zero.
        /// </summary>
        public Vector3D normalized
        {
            get
            {
                // The check avoids dividing by zero, which would fill every component with NaN.
                double m = magnitude;
                return m > 0 ? this / m : zero;
            }
        }

        /// <summary>
        /// Right-handed order: Cross(right, (0,1,0)) is (0,0,1), and QuaternionD's vector rotation
        /// relies on this sign.
        /// </summary>
        public static Vector3D Cross(Vector3D a, Vector3D b)
        {
            return new Vector3D(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        }

        public static double Distance(Vector3D a, Vector3D b)
        {
            return (a - b).magnitude;
        }

        public static Vector3D operator +(Vector3D a, Vector3D b)
        {
            return new Vector3D(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3D operator -(Vector3D a, Vector3D b)
        {
            return new Vector3D(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public static Vector3D operator *(Vector3D a, double d)
        {
            return new Vector3D(a.x * d, a.y * d, a.z * d);
        }

        /// <summary>
        /// Lets QuaternionD write the scalar first, as in 2.0 * Cross(u, v) and q.w * t.
        /// </summary>
        public static Vector3D operator *(double d, Vector3D a)
        {
            return new Vector3D(a.x * d, a.y * d, a.z * d);
        }

        public static Vector3D operator /(Vector3D a, double d)
        {
            return new Vector3D(a.x / d, a.y / d, a.z / d);
        }

        /// <summary>
        /// Each component is rounded to float, so precision is lost here; sums should stay in
        /// Vector3D until this final cast.
        /// </summary>
        public static explicit operator Vector3(Vector3D v)
        {
            return new Vector3((float)v.x, (float)v.y, (float)v.z);
        }

        /// <summary>
        /// Widening from float is exact but cannot restore precision already lost.
        /// </summary>
        public static explicit operator Vector3D(Vector3 v)
        {
            return new Vector3D(v.x, v.y, v.z);
        }

        public override string ToString()
        {
            // The doubles are formatted with the current culture, so the decimal separator may be
            // a comma.
            return "(" + x + ", " + y + ", " + z + ")";
        }
    }
}
