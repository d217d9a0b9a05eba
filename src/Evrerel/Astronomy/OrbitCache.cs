namespace Evrerel.Astronomy
{
    /// <summary>
    /// The type of IBodyMath.Cache; every body math leaves it unset, so it holds nothing.
    /// </summary>
    public class OrbitCache
    {
    }
}
