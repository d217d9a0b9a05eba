/*
 * Describes a fixed point in space: it returns the same position for every date, has no rotation,
 * and accepts every date.
 */
using UnityEngine;

using Evrerel.Astronomy;
using Evrerel.MathLib;
using Octree;

public class StarBodyMath : IBodyMath
{
    private Vector3D position;

    public StarBodyMath(Vector3 pos)
    {
        // The single-precision Unity vector is converted once to double precision and stored.
        position = (Vector3D)pos;
    }

    // General methods

    public bool HasRotation()
    {
        return false;
    }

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

    public Vector3D GetPosition(double jd)
    {
        return position;
    }

    public virtual double OrbitPeriod(double jd)
    {
        // An orbit period of zero, while OrbitSize reports 1.
        return 0;
    }

    public virtual double OrbitSize(double jd)
    {
        return 1f;
    }

    public virtual double RotationPeriod
    {
        get
        {
            // double.MaxValue is used as the rotation period, even though HasRotation returns
            // false.
            return double.MaxValue;
        }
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
}
