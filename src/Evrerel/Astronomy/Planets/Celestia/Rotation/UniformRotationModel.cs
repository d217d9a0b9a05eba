using System;
using Evrerel.MathLib;

namespace Evrerel.Astronomy.Planets.Celestia.Rotation
{
    /// <summary>
    /// Constant spin about a fixed pole. The equator is inclined by inclination to the ecliptic
    /// and crosses it northward at ascendingNode; offset is the angle of the prime meridian from
    /// that node at epoch. Angles in degrees, period in days.
    /// </summary>
    public class UniformRotationModel : RotationModel
    {
        protected const double Deg = Math.PI / 180.0;
        protected static readonly Vector3D Up = new Vector3D(0, 1, 0);

        protected readonly double period, offset, epoch, inclination, ascendingNode;

        public UniformRotationModel(double period, double offset, double epoch, double inclination, double ascendingNode)
        {
            this.period = period;
            this.offset = offset;
            this.epoch = epoch;
            this.inclination = inclination;
            this.ascendingNode = ascendingNode;
        }

        /// <summary>
        /// Model from an IAU-style pole (right ascension, declination in J2000 equatorial
        /// coordinates) and prime meridian W = w0 + wRate * (jd - J2000), degrees and degrees per
        /// day; W is counted from the equator's node on the J2000 equator, as the IAU does.
        /// </summary>
        public static UniformRotationModel FromPole(double ra, double dec, double w0, double wRate)
        {
            Vector3D pole = AstroConstants.EquatorialToFrame(ra, dec);
            double inclination = 90 - Math.Asin(pole.y) / Deg;
            double node = Math.Atan2(-pole.z, pole.x) / Deg + 90;

            // Arc along the body's equator from its ecliptic node to its equatorial node.
            Vector3D equatorNode = AstroConstants.EquatorialToFrame(ra + 90, 0);
            Vector3D inBody = Equator(inclination, node) * equatorNode;
            double arc = Math.Atan2(-inBody.z, inBody.x) / Deg;

            return new UniformRotationModel(360.0 / wRate, w0 + arc, AstroConstants.J2000, inclination, node);
        }

        protected static QuaternionD Equator(double inclination, double node)
        {
            return QuaternionD.AngleAxis(-inclination * Deg, Vector3D.right) * QuaternionD.AngleAxis(-node * Deg, Up);
        }

        public override double Period
        {
            get { return period; }
        }

        public override QuaternionD EquatorOrientationAtTime(double jd)
        {
            return Equator(inclination, ascendingNode);
        }

        public override QuaternionD SpinAtTime(double jd)
        {
            double turns = (jd - epoch) / period;
            double angle = (turns - Math.Floor(turns)) * 360 + offset;
            return QuaternionD.AngleAxis(-angle * Deg, Up);
        }
    }
}
