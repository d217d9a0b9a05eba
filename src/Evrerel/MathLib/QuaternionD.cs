using System;
using UnityEngine;

namespace Evrerel.MathLib
{
    /// <summary>
    /// Double-precision rotation quaternion. Angles are in radians, unlike Unity's Quaternion.
    /// </summary>
    public struct QuaternionD
    {
        public double x;
        public double y;
        public double z;
        public double w;

        public QuaternionD(double x, double y, double z, double w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static QuaternionD identity
        {
            get { return new QuaternionD(0, 0, 0, 1); }
        }

        /// <summary>
        /// Rotation by angle radians about axis, counter-clockwise looking down the axis in a
        /// right-handed frame.
        /// </summary>
        public static QuaternionD AngleAxis(double angle, Vector3D axis)
        {
            Vector3D n = axis.normalized;
            double s = Math.Sin(angle * 0.5);
            return new QuaternionD(n.x * s, n.y * s, n.z * s, Math.Cos(angle * 0.5));
        }

        /// <summary>
        /// For a unit quaternion this is the inverse rotation.
        /// </summary>
        public QuaternionD conjugate
        {
            get { return new QuaternionD(-x, -y, -z, w); }
        }

        public static QuaternionD operator *(QuaternionD a, QuaternionD b)
        {
            return new QuaternionD(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
                a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        public static Vector3D operator *(QuaternionD q, Vector3D v)
        {
            // v + 2w(u x v) + 2u x (u x v), with u the vector part.
            Vector3D u = new Vector3D(q.x, q.y, q.z);
            Vector3D t = 2.0 * Vector3D.Cross(u, v);
            return v + q.w * t + Vector3D.Cross(u, t);
        }

        public static explicit operator Quaternion(QuaternionD q)
        {
            return new Quaternion((float)q.x, (float)q.y, (float)q.z, (float)q.w);
        }
    }
}
