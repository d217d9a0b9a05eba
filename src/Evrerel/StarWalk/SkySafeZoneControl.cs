/*
 * Runs the base safe-zone layout, then replaces a zero vertical maximum border with the vertical
 * minimum.
 */
using Evrerel.Interface;

namespace Evrerel.StarWalk
{
    public class SkySafeZoneControl : SafeZoneControl
    {
        public override void OnLayout()
        {
            base.OnLayout();
            if (BorderMax.y == 0) BorderMax.y = BorderMin.y;
        }
    }
}
