using System;
using UnityEngine;

namespace Evrerel.MathLib
{
    public static class Mathfx
    {
        public static double Lerp(double from, double to, float t)
        {
            return from + (to - from) * t;
        }

        /// <summary>
        /// The angle equal to target modulo 2π that lies nearest to current (radians).
        /// </summary>
        public static float FindNearestAngle(float current, float target)
        {
            double delta = MathEx.Remainder(target - current + Math.PI, 2 * Math.PI) - Math.PI;
            return (float)(current + delta);
        }

        /// <summary>
        /// A rotation of the right-handed astronomical frame, given Celestia-style (world to body),
        /// becomes the body to world rotation in Unity's frame, which mirrors x.
        /// </summary>
        public static Quaternion Rh2LhAndConjugate(Quaternion q)
        {
            return new Quaternion(-q.x, q.y, q.z, q.w);
        }
    }
}
