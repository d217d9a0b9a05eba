/// <summary>
/// The sky shell of the atmosphere seen from space. It takes the same scattering values as the
/// ground, from the same camera and light.
/// </summary>
public class AtmosphereFromSpace : GroundFromSpace
{
}
