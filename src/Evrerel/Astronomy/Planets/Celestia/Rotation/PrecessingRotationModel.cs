using Evrerel.MathLib;

namespace Evrerel.Astronomy.Planets.Celestia.Rotation
{
    /// <summary>
    /// Uniform spin whose pole circles the ecliptic pole: the equator's node regresses by a full
    /// turn every precessionPeriod days from epoch (no precession when it is 0).
    /// </summary>
    public class PrecessingRotationModel : UniformRotationModel
    {
        readonly double precessionPeriod;

        public PrecessingRotationModel(double period, double offset, double epoch, double inclination, double ascendingNode,
                                       double precessionPeriod)
            : base(period, offset, epoch, inclination, ascendingNode)
        {
            this.precessionPeriod = precessionPeriod;
        }

        public override QuaternionD EquatorOrientationAtTime(double jd)
        {
            if (precessionPeriod == 0)
            {
                return Equator(inclination, ascendingNode);
            }
            return Equator(inclination, ascendingNode - 360 * (jd - epoch) / precessionPeriod);
        }
    }
}
