using System;

namespace Evrerel.Astronomy
{
    public static class TimeUtils
    {
        /// <summary>
        /// Hours the local time zone is ahead of UTC at Julian date jd, daylight saving included.
        /// Dates outside DateTime's years use the zone's standard offset.
        /// </summary>
        public static double LocalZoneHour(double jd)
        {
            TimeZoneInfo zone = TimeZoneInfo.Local;
            double days = jd - 1721425.5;
            if (days < 0 || days >= 3652059)
            {
                return zone.BaseUtcOffset.TotalHours;
            }
            DateTime utc = new DateTime(1, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddDays(days);
            return zone.GetUtcOffset(utc).TotalHours;
        }
    }
}
