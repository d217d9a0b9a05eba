using System;
using Evrerel.Astronomy;
using UnityEngine;

/// <summary>
/// The scene's date (Julian date, TDB) and how fast it runs. Nothing calls an update, so the date
/// catches up by itself whenever it is read or changed: by the rate times Time.deltaTime for each
/// frame begun since the last catch-up. In "now" mode it follows the system clock instead. Pause
/// freezes it; the date limits clamp it.
/// </summary>
public static class TimeMachineManager
{
    const double RealTime = 1.0 / 86400.0;

    static double _jd = NowJD;
    static double _rate = RealTime;
    static bool _now = true;
    static bool _paused;
    static double _maxJDPerSec = -1;
    static double _minDate = double.MinValue;
    static double _maxDate = double.MaxValue;
    static int _lastFrame = -1;

    /// <summary>
    /// The system clock as a Julian date (TDB).
    /// </summary>
    public static double NowJD
    {
        get
        {
            double utc = 2440587.5 + (DateTime.UtcNow - DateTime.UnixEpoch).TotalDays;
            return utc + AstroDate.DeltaT(utc) / 86400;
        }
    }

    static void CatchUp()
    {
        int frame = Time.frameCount;
        double elapsed = _lastFrame < 0 || frame < _lastFrame ? 0 : (frame - _lastFrame) * (double)Time.deltaTime;
        _lastFrame = frame;
        if (_paused)
        {
            return;
        }
        _jd = Clamp(_now ? NowJD : _jd + EffectiveRate * elapsed);
    }

    static double Clamp(double jd)
    {
        return Math.Min(Math.Max(jd, _minDate), _maxDate);
    }

    static double EffectiveRate
    {
        get
        {
            if (_paused)
            {
                return 0;
            }
            if (_now)
            {
                return RealTime;
            }
            return _maxJDPerSec > 0 ? Math.Max(-_maxJDPerSec, Math.Min(_rate, _maxJDPerSec)) : _rate;
        }
    }

    public static double JD
    {
        get
        {
            CatchUp();
            return _jd;
        }
        set
        {
            CatchUp();
            _now = false;
            _jd = Clamp(value);
        }
    }

    /// <summary>
    /// The rate in effect, Julian days per second of game time: 0 while paused, real time in
    /// "now" mode, else the set rate held within MaxJDPerSec. Setting it leaves "now" mode.
    /// </summary>
    public static double JDPerSec
    {
        get { return EffectiveRate; }
        set
        {
            CatchUp();
            _now = false;
            _rate = value;
        }
    }

    /// <summary>
    /// The rate the user asked for, before MaxJDPerSec holds it back; 0 while paused.
    /// </summary>
    public static double TouchJDPerSec
    {
        get { return _paused ? 0 : (_now ? RealTime : _rate); }
    }

    /// <summary>
    /// Signed rate in effect; its sign says whether time runs forward.
    /// </summary>
    public static double SliderSpeed
    {
        get { return EffectiveRate; }
    }

    /// <summary>
    /// Largest rate, either way, for the selected body; 0 or less means no limit.
    /// </summary>
    public static float MaxJDPerSec
    {
        get { return (float)_maxJDPerSec; }
        set
        {
            CatchUp();
            _maxJDPerSec = value;
        }
    }

    /// <summary>
    /// True: the date follows the system clock at real-time rate. Turning it on also resets the
    /// set rate to real time.
    /// </summary>
    public static bool Now
    {
        get { return _now; }
        set
        {
            CatchUp();
            _now = value;
            if (value)
            {
                _rate = RealTime;
                _jd = Clamp(NowJD);
            }
        }
    }

    public static void Pause()
    {
        CatchUp();
        _paused = true;
    }

    public static void Resume()
    {
        CatchUp();
        _paused = false;
    }

    public static void SetDateLimits(double minDate, double maxDate)
    {
        CatchUp();
        _minDate = minDate;
        _maxDate = maxDate;
        _jd = Clamp(_jd);
    }
}
