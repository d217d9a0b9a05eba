/*
 * Stores one small body's orbital elements, rotation parameters and radius. On each request it
 * builds a fresh elliptical orbit, a uniform rotation model, or a BodyMath that combines both in
 * the ecliptic frame around the sun.
 */
using Evrerel.Astronomy;
using Evrerel.Astronomy.Planets.Celestia;
using Evrerel.Astronomy.Planets.Celestia.Rotation;

public class SmallSolarBody
{
    private readonly double semiMajorAxis, eccentricity, inclination, ascendingNode, argOfPericenter,
                 meanAnomaly, periodInYears, epoch, rotationPeriodInDays, rotationEpoch, radius;

    public SmallSolarBody(double _semiMajorAxis, double _eccentricity, double _inclination, double _ascendingNode,
                          double _argOfPericenter,
                          double _meanAnomaly, double _periodInYears, double _epoch, double _rotationPeriodInDays,
                          double _rotationEpoch, double _radius)
    {
        semiMajorAxis = _semiMajorAxis;
        eccentricity = _eccentricity;
        inclination = _inclination;
        ascendingNode = _ascendingNode;
        argOfPericenter = _argOfPericenter;
        meanAnomaly = _meanAnomaly;
        periodInYears = _periodInYears;
        epoch = _epoch;
        rotationPeriodInDays = _rotationPeriodInDays;
        rotationEpoch = _rotationEpoch;
        radius = _radius;
    }

    /// <summary>
    /// Для множества объектов не указано вращение, в этом случае используется модель UniformRotationModel с указанными в описании вращения.
    /// </summary>
    public RotationModel GetRotationModel()
    {
        // Only the rotation period and rotation epoch come from the stored data; the remaining
        // arguments are passed as zero.
        return new UniformRotationModel(rotationPeriodInDays, 0, rotationEpoch, 0, 0);
    }

    public EllipticalOrbit GetEllipticalOrbit()
    {
        // Turns semi-major axis into pericenter distance a(1 - e) scaled by AstroConstants.AU, and
        // converts the period from years to days at 365.25 each.
        return new EllipticalOrbit(semiMajorAxis*(1 - eccentricity)*AstroConstants.AU, eccentricity, inclination,
                                   ascendingNode,
                                   argOfPericenter,
                                   meanAnomaly, periodInYears*365.25, epoch, false);
    }

    public BodyMath GetBodyMath()
    {
        return new BodyMath(GetEllipticalOrbit(), GetRotationModel(), BodyMath.EclipticFrame,
                            PrimaryPlanets.sun);
    }

    public double GetRadiusInEarths()
    {
        // The private radius is exposed only through this fixed scale factor.
        return radius*0.00015696123057604771;
    }
}
