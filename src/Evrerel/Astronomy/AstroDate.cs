using System;

namespace Evrerel.Astronomy
{
    /// <summary>
    /// Calendar date and time of a Julian date: Gregorian from 1582-10-15, Julian before, years
    /// counted astronomically (year 0 is 1 BC). Times are kept to the millisecond.
    /// </summary>
    public class AstroDate
    {
        public int year;
        public int month;
        public int day;
        public int hour;
        public int minute;
        public double second;

        public AstroDate(int year, int month, int day, int hour, int minute, double second)
        {
            this.year = year;
            this.month = month;
            this.day = day;
            this.hour = hour;
            this.minute = minute;
            this.second = second;
        }

        /// <summary>
        /// The date and time zoneHours ahead of the Julian date jd, e.g. local time from UTC.
        /// </summary>
        public AstroDate(double jd, double zoneHours)
        {
            const double msPerDay = 86400000.0;
            double ms = Math.Round((jd + 0.5 + zoneHours / 24) * msPerDay);
            double z = Math.Floor(ms / msPerDay);
            double msOfDay = ms - z * msPerDay;

            Date.DateStruct date = Date.JDToDate(z - 0.5, z >= 2299161);
            year = date.year;
            month = date.month;
            day = date.day;

            hour = (int)(msOfDay / 3600000);
            minute = (int)((msOfDay - hour * 3600000.0) / 60000);
            second = (msOfDay - hour * 3600000.0 - minute * 60000.0) / 1000;
        }

        public static explicit operator double(AstroDate date)
        {
            return Date.DateToJD(new Date.DateStruct(date.year, date.month, date.day, date.hour, date.minute, date.second),
                date.year * 10000 + date.month * 100 + date.day >= 15821015);
        }

        /// <summary>
        /// TT - UTC in seconds: 32.184 s plus the leap seconds from 1972, and before 1972 the
        /// long-term parabola -20 + 32 u², u in centuries from 1820.
        /// </summary>
        public static double DeltaT(double jd)
        {
            double year = 2000 + (jd - AstroConstants.J2000) / 365.25;
            if (year < 1972)
            {
                double u = (year - 1820) / 100;
                return -20 + 32 * u * u;
            }
            int leap = 10;
            foreach (double y in LeapSeconds)
            {
                if (year >= y)
                {
                    leap++;
                }
            }
            return 32.184 + leap;
        }

        // Years at whose start (or middle, .5) a leap second had just been added.
        static readonly double[] LeapSeconds =
        {
            1972.5, 1973, 1974, 1975, 1976, 1977, 1978, 1979, 1980, 1981.5, 1982.5, 1983.5, 1985.5, 1988, 1990,
            1991, 1992.5, 1993.5, 1994.5, 1996, 1997.5, 1999, 2006, 2009, 2012.5, 2015.5, 2017
        };

        public static AstroDate TDBtoUTC(double jd)
        {
            return new AstroDate(jd - DeltaT(jd) / 86400, 0);
        }
    }
}
