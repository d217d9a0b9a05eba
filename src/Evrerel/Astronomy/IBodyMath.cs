using Evrerel.MathLib;

namespace Evrerel.Astronomy
{
    /// <summary>
    /// Motion of one body. Positions are relative to the parent body, in Earth radii (6371 km), in
    /// Unity's left-handed axes: x = -X, y = Z, z = -Y of the J2000 ecliptic frame, so ecliptic
    /// north is up. Orientations are in the right-handed y-up frame (X, Z, -Y), world to body, for
    /// Mathfx.Rh2LhAndConjugate. Dates are Julian dates (TDB), periods in days.
    /// </summary>
    public interface IBodyMath
    {
        bool HasRotation();

        bool Validate(double jd);

        double MaxValidDate { get; }

        double MinValidDate { get; }

        /// <summary>
        /// Asked only when HasRotation is true; a body without rotation (a satellite) need not
        /// implement it.
        /// </summary>
        QuaternionD GetEquatorOrientation(double jd)
        {
            return QuaternionD.identity;
        }

        QuaternionD GetSpin(double jd)
        {
            return QuaternionD.identity;
        }

        Vector3D GetPosition(double jd);

        double OrbitPeriod(double jd);

        double OrbitSize(double jd);

        OrbitCache Cache { get; set; }

        double Curvature { get; }

        double RotationPeriod { get; }
    }
}
