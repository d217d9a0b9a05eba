/*
 * Converts between a Julian Day number and a calendar date with time of day. The flag selects the
 * Gregorian calendar, or the Julian calendar when false. JDToDate and DateToJD are inverses, built
 * on the floor helper INT, and pass values through DateStruct.
 */
using System;

public class Date
{
    public Date()
    {

    }
    /// <summary>
    /// Floors rather than truncating toward zero, so INT(-1.5) is -2 where a plain cast gives -1.
    /// </summary>
    public static int INT(double value) {
        return (int)Math.Floor(value);
    }
    
    /// <summary>
    /// Traced for JD 2451545.0, Gregorian: Z 2451545, F 0.5, alpha 15, A 2451558, B 2453082, C
    /// 6715, D 2452653, E 14, day 1.5, giving 1 January 2000 at 12:00:00.
    /// </summary>
    public static DateStruct JDToDate(double JD, bool gregorian) {
        // Julian days start at noon, so adding 0.5 moves the whole-number boundary to midnight.
        double JD_5 = JD + 0.5;
        double Z = Math.Floor(JD_5);
        double F = JD_5 - Z;
        int Z_int = (int)Z;
        int A;
        if (gregorian) {
            int alpha = Date.INT((Z_int - 1867216.25) / 36524.25);
            A = Z_int + 1 + alpha - Date.INT(alpha / 4.0);
        } else A = Z_int;
        int B = A + 1524;
        int C = Date.INT((B - 122.1) / 365.25);
        int D = Date.INT(365.25 * C);
        int E = Date.INT((B - D) / 30.6001);
        double day = B - D - Date.INT(30.6001 * E) + F;

        DateStruct date = new DateStruct();
        date.day = (int)day;
        // E of 14 or 15 gives January or February, which the counting puts in the following year,
        // hence C - 4715 for those months.
        date.month = E < 14 ? E - 1 : E - 13;
        date.year = date.month > 2 ? C - 4716 : C - 4715;
        
        Z = Math.Floor(day);
        F = day - Z;
        date.hour = Date.INT(F * 24.0);
        date.minute = Date.INT((F - date.hour / 24.0) * 1440.0);
        date.second = (F - date.hour / 24.0 - date.minute / 1440.0) * 86400.0;

        return date;
    }

    public struct DateStruct {
        public int year;
        public int month;
        public int day;
        public int hour;
        public int minute;
        public double second;
        
        public DateStruct(int year, int month, int day, int hour, int minute, double second) {
            this.year = year;
            this.month = month;
            this.day = day;
            this.hour = hour;
            this.minute = minute;
            this.second = second;
        }
    }

    /// <summary>
    /// B stays zero for Julian dates. January and February count as months 13 and 14 of the prior
    /// year, so 1 January 2000 12:00 gives 2451545.
    /// </summary>
    public static double DateToJD(DateStruct date, bool gregorian) {
        double F = date.day + date.hour / 24.0 + date.minute / 1440.0 + date.second / 86400.0;
        int Y = date.year;
        int M = date.month;
        if (M < 3) {
            Y--;
            M += 12;
        }
        int A = 0;
        int B = 0;
        if (gregorian) {
            A = Date.INT(Y / 100.0);
            B = 2 - A + Date.INT(A / 4.0);
        }
        return Date.INT(365.25 * (Y + 4716)) + Date.INT(30.6001 * (M + 1)) + F + B - 1524.5;
    }
}
