/*
 * Checks PlanetTrajectory positions built from each body-math family against known astronomical
 * values. It also checks AstroDate's Julian-date conversions and the static TimeMachineManager
 * clock. Positions come back in Earth radii, so a magnitude divided by AUinEarthRadii gives AU and
 * one multiplied by EarthRadius gives kilometres. The clock test changes shared static state, and
 * its finally block puts the date limits and live time back so later tests start from the usual
 * settings.
 */
using System;
using Evrerel.Astronomy;
using UnityEngine;
using Xunit;
using Zeptomoby.OrbitTools;

namespace Tests
{
    /// <summary>
    /// Each body family through PlanetTrajectory, as Planet.Init joins PlanetLoader's body math,
    /// against a published fact. Scene units are Earth radii (6371 km).
    /// </summary>
    public class AstronomyTests
    {
        const double EarthRadius = 6371.0;
        /// <summary>
        /// Kilometres per AU over kilometres per Earth radius, about 23481 Earth radii to one AU.
        /// </summary>
        const double AUinEarthRadii = 149597870.7 / EarthRadius;

        /// <summary>
        /// Julian date of a whole hour through AstroDate's double conversion, with minutes and
        /// seconds zero; the J2000 epoch gives 2451545.0 as checked below.
        /// </summary>
        static double JD(int year, int month, int day, int hour)
        {
            return (double)new AstroDate(year, month, day, hour, 0, 0);
        }

        [Fact]
        public void EarthIsNearestTheSunInJanuaryAndFarthestInJuly()
        {
            var earth = new PlanetTrajectory("earth", PrimaryPlanets.earth, true);
            // The third argument is an absolute tolerance, so each distance must fall within 0.002
            // AU of the perihelion and aphelion values.
            Assert.Equal(0.9833, earth.GetSplinedPosition(JD(2025, 1, 4, 13)).magnitude / AUinEarthRadii, 0.002);
            Assert.Equal(1.0166, earth.GetSplinedPosition(JD(2025, 7, 3, 20)).magnitude / AUinEarthRadii, 0.002);
        }

        [Fact]
        public void JupiterGoesRoundIn11Point86Years()
        {
            var jupiter = new PlanetTrajectory("jupiter", PrimaryPlanets.jupiter, true);
            // OrbitPeriod is in days; dividing by 365.25 gives Julian years.
            Assert.Equal(11.86, jupiter.OrbitPeriod / 365.25, 0.01);
            double start = JD(2020, 1, 1, 0);
            Evrerel.MathLib.Vector3D p0 = jupiter.GetSplinedPosition(start);
            Evrerel.MathLib.Vector3D p1 = jupiter.GetSplinedPosition(start + 11.86 * 365.25);
            // One period later the body must be back within 1% of its distance from the origin.
            Assert.True((p1 - p0).magnitude < 0.01 * p0.magnitude);
        }

        [Fact]
        public void TheMoonIs384400KmFromEarthOnAverage()
        {
            var moon = new PlanetTrajectory("moon", PrimaryPlanets.moon, true);
            double sum = 0;
            int count = 0;
            // Quarter-day steps over one year give about 1460 samples; count is bumped in the loop
            // header, so it equals the number of terms summed.
            for (double jd = JD(2025, 1, 1, 0); jd < JD(2026, 1, 1, 0); jd += 0.25, count++)
            {
                sum += moon.GetSplinedPosition(jd).magnitude * EarthRadius;
            }
            // The range brackets the 384400 km mean distance.
            Assert.InRange(sum / count, 380000, 389000);
        }

        [Fact]
        public void ATrajectoryGivenAMovingBodyAfterAStillOneDrawsItsOrbit()
        {
            double jd = JD(2025, 1, 1, 0);
            foreach (bool uniform in new[] { true, false })
            {
                // Starts from a body math that stays put, computes orbit data, then swaps in Mars
                // and recomputes; the new orbit's nearest point must lie on the current position,
                // for both values of the third constructor flag.
                var trajectory = new PlanetTrajectory("mars", new StarBodyMath(Vector3.one), uniform);
                trajectory.CalculateOrbitData(jd);
                trajectory.SetBodyMath(PrimaryPlanets.mars);
                trajectory.CalculateOrbitData(jd);
                Evrerel.MathLib.Vector3D now = trajectory.GetSplinedPosition(jd);
                Assert.True((trajectory.NearestOrbitPoint - now).magnitude < 1e-5 * now.magnitude, "uniform " + uniform);
            }
        }

        [Fact]
        public void HalleyPassesPerihelionAt0Point586AUIn1986()
        {
            var halley = new PlanetTrajectory("1P_Halley", Comets.Halley, false);
            double nearest = double.MaxValue, when = 0;
            // Steps of 0.1 day across the window keep the smallest distance and the Julian date at
            // which it occurs.
            for (double jd = JD(1986, 1, 20, 0); jd < JD(1986, 2, 28, 0); jd += 0.1)
            {
                double r = halley.GetSplinedPosition(jd).magnitude / AUinEarthRadii;
                if (r < nearest)
                {
                    nearest = r;
                    when = jd;
                }
            }
            Assert.Equal(0.586, nearest, 0.003);
            // The closest approach must land within five days either side of the known perihelion
            // time.
            Assert.InRange(when, JD(1986, 2, 9, 11) - 5, JD(1986, 2, 9, 11) + 5);
        }

        [Fact]
        public void TheIssFliesAbout400KmHigh()
        {
            Orbit orbit = TleOrbits.GetDefaultOrbits()["sat25544"];
            // Position at offset zero from the element set's epoch, converted to kilometres so the
            // radius below is in km.
            Eci eci = orbit.getPosition(0);
            eci.SetUnitsKm();
            double r = Math.Sqrt(eci.Position.X * eci.Position.X + eci.Position.Y * eci.Position.Y + eci.Position.Z * eci.Position.Z);
            // Subtracting the Earth radius turns distance from Earth's centre into altitude.
            Assert.InRange(r - EarthRadius, 370, 460);
            Assert.InRange(orbit.Period.TotalMinutes, 90, 95);

            // The body math shows it no lower than its display floor of 1.08 Earth radii.
            var iss = new PlanetTrajectory("sat25544", new ArtificialSatelliteObjectMath(orbit), true);
            // Example: a 6791 km radius is 1.066 Earth radii, which is under the floor, so the
            // expected magnitude is 1.08, within 1e-4.
            Assert.Equal(Math.Max(r / EarthRadius, 1.08), iss.GetOriginalPosition(orbit.Epoch.Date).magnitude, 1e-4);
        }

        [Fact]
        public void CalendarDatesRoundTripThroughJulianDates()
        {
            Assert.Equal(2451545.0, JD(2000, 1, 1, 12));
            // 2299160.5 is the midnight that begins the first Gregorian day.
            Assert.Equal(2299160.5, (double)new AstroDate(1582, 10, 15, 0, 0, 0));
            // A leap day with seconds, and a date in a negative year, must come back field for
            // field after the round trip to a Julian date and back through the (double, int)
            // constructor.
            foreach (var date in new[] { new AstroDate(2024, 2, 29, 13, 45, 30), new AstroDate(-43, 3, 15, 6, 5, 0) })
            {
                var back = new AstroDate((double)date, 0);
                Assert.Equal((date.year, date.month, date.day, date.hour, date.minute, date.second),
                             (back.year, back.month, back.day, back.hour, back.minute, back.second));
            }
            AstroDate utc = AstroDate.TDBtoUTC(JD(2024, 6, 1, 12));
            // UTC lags TDB here by 69.184 s, which is 37 leap seconds plus the 32.184 s TT–TAI
            // offset, so noon reads 11:58:50.816.
            Assert.Equal((11, 58, 50.816), (utc.hour, utc.minute, Math.Round(utc.second, 3)));
        }

        [Fact]
        public void TimeMachineRunsAtItsRatePausesAndKeepsInsideLimits()
        {
            try
            {
                Player.Reset();
                TimeMachineManager.Resume();
                TimeMachineManager.SetDateLimits(2459000, 2460000.5);
                TimeMachineManager.JD = 2460000;
                TimeMachineManager.JDPerSec = 2;
                double start = TimeMachineManager.JD;
                Player.Frame();
                // A rate of 2 days per second gives 2/60 of a day in one frame, so the assertion
                // pins a frame at 1/60 s.
                Assert.Equal(start + 2.0 / 60, TimeMachineManager.JD, 1e-5);

                TimeMachineManager.Pause();
                double paused = TimeMachineManager.JD;
                Player.Frame();
                Player.Frame();
                Assert.Equal(paused, TimeMachineManager.JD);
                TimeMachineManager.Resume();

                for (int i = 0; i < 30; i++)
                {
                    Player.Frame();
                }
                // Thirty more frames at 2/60 day each would add a whole day and pass the upper
                // limit, so JD must stop exactly on 2460000.5.
                Assert.Equal(2460000.5, TimeMachineManager.JD);
            }
            finally
            {
                // Widening the limits and returning to live time keeps this test's static settings
                // out of other tests.
                TimeMachineManager.SetDateLimits(double.MinValue, double.MaxValue);
                TimeMachineManager.Now = true;
            }
        }
    }
}
