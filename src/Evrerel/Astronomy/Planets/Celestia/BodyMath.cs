using Evrerel.Astronomy.Planets.Celestia.Rotation;
using Evrerel.MathLib;

namespace Evrerel.Astronomy.Planets.Celestia
{
    /// <summary>
    /// A body moving on an EllipticalOrbit around its parent and turning by a RotationModel. The
    /// orbit is referred to the ecliptic or to the parent's equator; the rotation model always to
    /// the ecliptic. A body without orbit stays at its parent's centre.
    /// </summary>
    public class BodyMath : IBodyMath
    {
        public enum Frame
        {
            Ecliptic,
            ParentEquator
        }

        public const Frame EclipticFrame = Frame.Ecliptic;
        public const Frame EquatorFrame = Frame.ParentEquator;

        readonly EllipticalOrbit _orbit;
        readonly RotationModel _rotation;
        readonly Frame _frame;
        readonly IBodyMath _parent;

        public BodyMath(EllipticalOrbit orbit, RotationModel rotation, Frame frame, IBodyMath parent)
        {
            _orbit = orbit;
            _rotation = rotation;
            _frame = frame;
            _parent = parent;
        }

        public bool HasRotation()
        {
            return _rotation != null;
        }

        public bool Validate(double jd)
        {
            return jd >= MinValidDate && jd <= MaxValidDate;
        }

        public virtual double MaxValidDate
        {
            get { return 4277795; }
        }

        public virtual double MinValidDate
        {
            get { return 1721423.77016; }
        }

        public QuaternionD GetEquatorOrientation(double jd)
        {
            return _rotation != null ? _rotation.EquatorOrientationAtTime(jd) : QuaternionD.identity;
        }

        public QuaternionD GetSpin(double jd)
        {
            return _rotation != null ? _rotation.SpinAtTime(jd) : QuaternionD.identity;
        }

        public virtual Vector3D GetPosition(double jd)
        {
            if (_orbit == null)
            {
                return Vector3D.zero;
            }

            Vector3D p = _orbit.PositionAt(jd);
            if (_frame == Frame.ParentEquator)
            {
                p = _parent.GetEquatorOrientation(jd).conjugate * p;
            }
            // Mirror x into Unity's left-handed axes and scale km to Earth radii.
            return new Vector3D(-p.x, p.y, p.z) / AstroConstants.EarthRadius;
        }

        public double OrbitPeriod(double jd)
        {
            return _orbit != null ? _orbit.Period : 0;
        }

        /// <summary>
        /// Semi-major axis in Earth radii.
        /// </summary>
        public double OrbitSize(double jd)
        {
            return _orbit != null ? _orbit.SemiMajorAxis(jd) / AstroConstants.EarthRadius : 1;
        }

        /// <summary>Nothing sets a cache; the getter gives null and the setter discards its value.</summary>
        public OrbitCache Cache
        {
            get { return null; }
            set { }
        }

        public double Curvature
        {
            get { return 100; }
        }

        public double RotationPeriod
        {
            get { return _rotation != null ? _rotation.Period : 0; }
        }
    }
}
