/*
 * Serves as a placeholder IBodyMath: a body fixed at the origin with identity orientation and
 * spin, and a period, size and rotation period of one. It accepts every date.
 */
using UnityEngine;

using Evrerel.Astronomy;
using Evrerel.MathLib;
using Octree;

public class DefaultBodyMath : IBodyMath
{
    public DefaultBodyMath()
    {
    }

    // General methods

    public bool HasRotation()
    {
        return true;
    }

    /// <summary>
    /// Returns true for any date, even outside the range given by MinValidDate and MaxValidDate.
    /// </summary>
    public bool Validate(double jd)
    {
        return true;
    }

    public virtual double MaxValidDate
    {
        get
        {
            return 4277795;
        }
    }

    public virtual double MinValidDate
    {
        get
        {
            return 1721423.77016;
        }
    }

    // Primary

    public virtual QuaternionD GetEquatorOrientation(double jd)
    {
        return QuaternionD.identity;
    }

    public virtual QuaternionD GetSpin(double jd)
    {
        return QuaternionD.identity;
    }

    /// <summary>
    /// Always the origin, whatever the date.
    /// </summary>
    public Vector3D GetPosition(double jd)
    {
        return Vector3D.zero;
    }

    public virtual double OrbitPeriod(double jd)
    {
        return 1;
    }

    public virtual double OrbitSize(double jd)
    {
        return 1;
    }

    public virtual OrbitCache Cache
    {
        get
        {
            return null;
        }
        set
        {
            // Not implemented
        }
    }

    public virtual double Curvature
    {
        get
        {
            return 100;
        }
    }

    public virtual double RotationPeriod
    {
        get
        {
            return 1.0;
        }
    }
}
