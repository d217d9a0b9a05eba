using Evrerel.MathLib;

namespace Evrerel.Astronomy
{
    /// <summary>
    /// Remembers the last position an orbit computed, so asking again for the same date (a parent
    /// and its trajectory both do each frame) costs nothing.
    /// </summary>
    public class OrbitCache
    {
        double _jd = double.NaN;
        Vector3D _position;

        public bool TryGet(double jd, out Vector3D position)
        {
            position = _position;
            return jd == _jd;
        }

        public void Put(double jd, Vector3D position)
        {
            _jd = jd;
            _position = position;
        }
    }
}
