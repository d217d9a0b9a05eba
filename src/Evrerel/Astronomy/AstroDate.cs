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

            double a = z;
            if (z >= 2299161)
            {
                double alpha = Math.Floor((z - 1867216.25) / 36524.25);
                a = z + 1 + alpha - Math.Floor(alpha / 4);
            }
            double b = a + 1524;
            double c = Math.Floor((b - 122.1) / 365.25);
            double d = Math.Floor(365.25 * c);
            double e = Math.Floor((b - d) / 30.6001);

            day = (int)(b - d - Math.Floor(30.6001 * e));
            month = (int)(e < 14 ? e - 1 : e - 13);
            year = (int)(month > 2 ? c - 4716 : c - 4715);

            hour = (int)(msOfDay / 3600000);
            minute = (int)((msOfDay - hour * 3600000.0) / 60000);
            second = (msOfDay - hour * 3600000.0 - minute * 60000.0) / 1000;
        }

        public static explicit operator double(AstroDate date)
        {
            int y = date.year;
            int m = date.month;
            if (m <= 2)
            {
                y -= 1;
                m += 12;
            }
            double b = 0;
            if (date.year * 10000 + date.month * 100 + date.day >= 15821015)
            {
                double a = Math.Floor(y / 100.0);
                b = 2 - a + Math.Floor(a / 4);
            }
            double jd = Math.Floor(365.25 * (y + 4716)) + Math.Floor(30.6001 * (m + 1)) + date.day + b - 1524.5;
            return jd + (date.hour + (date.minute + date.second / 60) / 60) / 24;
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
