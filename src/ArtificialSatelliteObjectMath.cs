/*
 * Computes an Earth satellite's position from one or more Zeptomoby.OrbitTools Orbit element sets,
 * expressed in Earth radii in the application's coordinate frame. The constructor fixes a validity
 * window of one year either side of the first orbit's epoch and measures the orbit's size by
 * sampling it. GetPosition clamps the date into that window, picks the element set that applies,
 * propagates it, remaps the axes and rotates the result. AddTles merges further element sets in
 * epoch order and moves the window's start back to the earliest epoch.
 */
using System.Collections.Generic;

using Zeptomoby.OrbitTools;

using Evrerel.Astronomy;
using Evrerel.MathLib;

using UnityEngine;
using Octree;

public class ArtificialSatelliteObjectMath : IBodyMath
{
    private Orbit _orbit;
    private List<Orbit> _orbits;
    private double _orbitSize;

    public double maxDate;

    /// <summary>
    /// Only a default, because the constructor always replaces it with a value based on the epoch.
    /// </summary>
    public double minDate = new Julian(1957, 1).Date;

    public ArtificialSatelliteObjectMath(Orbit orbit)
    {
        _orbit = orbit;

        // These bounds must be set before the GetPosition calls below, because GetPosition clamps
        // its date to them.
        minDate = _orbit.Epoch.Date - 365;
        maxDate = _orbit.Epoch.Date + 365;

        // The size is the distance between the epoch position and the position half a period
        // later, which for a near-circular orbit is about its diameter.
        Vector3D pos1 = GetPosition(_orbit.Epoch.Date);
        Vector3D pos2 = GetPosition(_orbit.Epoch.Date + OrbitPeriod(0) * 0.5);
        _orbitSize = Vector3D.Distance(pos1, pos2);
    }

    public static QuaternionD J2000EquatorFrameRot = QuaternionD.AngleAxis(-0.4090928022894658, Vector3D.right);

    // General methods
    public bool HasRotation()
    {
        return false;
    }

    public Vector3D GetPosition(double jd)
    {
        if (jd < minDate)
        {
            jd = minDate;
        }
        else if (jd > maxDate)
        {
            jd = maxDate;
        }

        Orbit curOrbit = _orbit;

        if (_orbits != null)
        {
            // This relies on AddTles keeping _orbits sorted by epoch. It picks the latest set
            // whose epoch is strictly before jd, and falls back to the earliest set when jd
            // precedes them all.
            curOrbit = _orbits.FindLast(o => o.Epoch.Date < jd);
            if (curOrbit == null)
            {
                curOrbit = _orbits[0];
            }
        }

        // Days become minutes since the epoch, so a jd one day after the epoch gives 1440.
        double minutes = (jd - curOrbit.Epoch.Date) * 24 * 60;

        Eci eci;

        eci = curOrbit.getPosition(minutes);
        eci.SetUnitsKm();
        Vector kmpos = eci.Position;
        kmpos.Mul(1.0 / AstroConstants.EarthRadius);

        // The axes are remapped from (x, y, z) to (-x, z, -y), and then a fixed rotation about the
        // x axis is applied.
        Evrerel.MathLib.Vector3D pos = new Evrerel.MathLib.Vector3D(-kmpos.X, kmpos.Z, -kmpos.Y);
        pos = J2000EquatorFrameRot * pos;

        // Positions are held at no less than 1.08 Earth radii from the centre.
        if (pos.magnitude < 1.08f)
        {
            pos = 1.08f * pos.normalized;
        }

        return pos;
    }

    /// <summary>
    /// Always uses the constructor's orbit, even when a later element set is the one GetPosition
    /// uses.
    /// </summary>
    public virtual double OrbitPeriod(double jd)
    {
        return _orbit.Period.TotalDays;
    }

    public virtual double OrbitSize(double jd)
    {
        return _orbitSize;
    }

    public double RotationPeriod
    {
        get
        {
            return 0;
        }
    }

    public bool Validate(double jd)
    {
        return jd >= minDate && jd <= maxDate;
    }

    public virtual double MaxValidDate
    {
        get
        {
            return maxDate;
        }
    }

    public virtual double MinValidDate
    {
        get
        {
            return minDate;
        }
    }

    public void AddTles(List<Orbit> tles)
    {
        if (_orbits == null)
        {
            _orbits = new List<Orbit>();
        }

        foreach (Orbit orbit in tles)
        {
            // Each set is inserted before the first stored set with a later epoch, so the list
            // stays sorted and equal epochs keep their arrival order.
            int idx = _orbits.FindIndex(o => o.Epoch.Date > orbit.Epoch.Date);
            if (idx < 0)
            {
                idx = _orbits.Count;
            }

            _orbits.Insert(idx, orbit);
        }

        // Only the lower bound moves. maxDate stays at the constructor's epoch plus 365 days.
        minDate = _orbits[0].Epoch.Date;
    }

    public string NoradId
    {
        get
        {
            return _orbit.SatNoradId;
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
