using System;
using UnityEngine;

namespace Evrerel.MathLib
{
    public static class MathEx
    {
        /// <summary>
        /// Moves value toward target by at most step, without passing it.
        /// </summary>
        public static void go_to(ref float value, float target, float step)
        {
            if (value < target)
            {
                value = Math.Min(value + step, target);
            }
            else if (value > target)
            {
                value = Math.Max(value - step, target);
            }
        }

        /// <summary>
        /// Remainder of a by b with the sign of b, so Remainder(-10, 360) is 350.
        /// </summary>
        public static double Remainder(double a, double b)
        {
            return a - b * Math.Floor(a / b);
        }

        /// <summary>
        /// Angle in radians brought into [0, 2π).
        /// </summary>
        public static float CircleRemainder(float angle)
        {
            float r = (float)Remainder(angle, 2 * Math.PI);
            return r >= 2 * Mathf.PI ? 0f : r;
        }

        /// <summary>
        /// Maps value from [fromMin, fromMax] onto [toMin, toMax]; values outside the first range
        /// are clamped to its ends.
        /// </summary>
        public static float RemapToRange(float value, float fromMin, float fromMax, float toMin, float toMax)
        {
            float t = Mathf.Clamp01((value - fromMin) / (fromMax - fromMin));
            return toMin + (toMax - toMin) * t;
        }

        /// <summary>
        /// Piecewise-linear lookup of x in the ascending table xs with values ys, held constant
        /// beyond both ends.
        /// </summary>
        public static float Interpolate(float x, float[] xs, float[] ys)
        {
            if (x <= xs[0])
            {
                return ys[0];
            }
            for (int i = 1; i < xs.Length; i++)
            {
                if (x <= xs[i])
                {
                    float t = (x - xs[i - 1]) / (xs[i] - xs[i - 1]);
                    return ys[i - 1] + (ys[i] - ys[i - 1]) * t;
                }
            }
            return ys[xs.Length - 1];
        }

        /// <summary>
        /// Inverse of CameraManager.PositionFromAlphaTheta: v = (-sin α cos θ, sin θ, cos α cos θ)
        /// times its length gives alpha α and theta θ in radians.
        /// </summary>
        public static void OldDecartToLonLatRad(Vector3 v, out double alpha, out double theta)
        {
            double horizontal = Math.Sqrt((double)v.x * v.x + (double)v.z * v.z);
            alpha = Math.Atan2(-v.x, v.z);
            theta = Math.Atan2(v.y, horizontal);
        }

        /// <summary>
        /// Two opposite points where lines from the viewer touch the sphere of the given radius
        /// around center, relative to center. sqrRadius is radius squared.
        /// </summary>
        public static Vector3[] CircleTangent(Vector3 viewer, Vector3 center, float radius, float sqrRadius)
        {
            Vector3 toViewer = viewer - center;
            float d = toViewer.magnitude;
            Vector3 axis = toViewer / d;

            // Any direction perpendicular to the axis spans the circle of tangent points.
            Vector3 side = Vector3.Cross(axis, Mathf.Abs(axis.y) < 0.9f ? Vector3.up : Vector3.right).normalized;

            Vector3 mid = axis * (sqrRadius / d);
            Vector3 offset = side * (radius * Mathf.Sqrt(Mathf.Max(0f, 1f - sqrRadius / (d * d))));
            return new Vector3[] { mid + offset, mid - offset };
        }
    }
}
