using Evrerel.MathLib;

namespace Evrerel.Astronomy.Planets.Celestia.Rotation
{
    /// <summary>
    /// Orientation of a body in the right-handed y-up ecliptic frame. Both quaternions turn world
    /// into body coordinates (the body's north pole is its y axis); the body to world rotation
    /// is conjugate(spin * equator).
    /// </summary>
    public abstract class RotationModel
    {
        /// <summary>
        /// Sidereal rotation period in days; negative for retrograde spin.
        /// </summary>
        public abstract double Period { get; }

        public abstract QuaternionD EquatorOrientationAtTime(double jd);

        public abstract QuaternionD SpinAtTime(double jd);
    }
}
