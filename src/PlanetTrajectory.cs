/*
 * Keeps a sampled stretch of one body's orbit for drawing, with positions from an IBodyMath read
 * through a SplineD that caches and interpolates them. CalculateOrbitData takes the current date
 * and fills a position buffer, either on a uniform grid of OrbitPeriod/SEGMENTS or on adaptively
 * spaced dates spanning three orbits. It also sets head and tail indices so the drawn arc runs one
 * period back from the body. UpdateOrbitRenderer then hands tail, count and colors to the GLLine,
 * while UpdateOrbitVisibility fades the arc when time runs faster than one orbit per second.
 * SetBodyMath and Recalculate restart all of this state.
 */
using System;
using Evrerel.Astronomy;
using Evrerel.MathLib;
using UnityEngine;

/// <summary>
/// This class is the trajectory of planetary motion
/// When you update the object, you need to create the appropriate IBodyMath
/// </summary>
public class PlanetTrajectory
{
    /// <summary>
    /// This mathematical model used to determine the position of the object in space
    /// </summary>
    private IBodyMath _objectMath;
    /// <summary>
    /// The model must be set before anything reads OrbitPeriod, which asks it; the grid step is
    /// captured here once, e.g. a 365.25-day period over 256 segments gives about 1.43 days.
    /// </summary>
    public IBodyMath ObjectMath 
    {
        get { return _objectMath; }
        set {
            _objectMath = value;
            _orbitDrawStep = OrbitPeriod / SEGMENTS;
        }
    }
    /// <summary>
    /// Scratch dates for PrepareBaseJD, shared by all instances of the class; its 1000 slots bound
    /// how many samples one orbit can take.
    /// </summary>
    static double[] jdtmp = new double[1000];
    /// <summary>
    /// Origin of period counting in the detailed mode: every sample date is JDSTART plus whole
    /// periods plus a jdBase fraction of a period.
    /// </summary>
    static double JDSTART = AstroConstants.J2000;

    /// <summary>
    /// Normal to the orbit plane
    /// </summary>
    public Evrerel.MathLib.Vector3D Normal { get; private set; }

    // Orbit renderings segments  
    public int SEGMENTS = 256;

    /// <summary>Set orbit render</summary>
    public GLLine OrbitRenderer;

    /// <summary>
    /// Cap on the detailed-mode spline step at accuracy 1, 365,250 days.
    /// </summary>
    const double MAX_ORBIT_PERIOD = 365.25 * 1000;

    private float _orbitAlphaInv = 1.0f;
  
    public float OrbitAlphaInv
    {
        get { return _orbitAlphaInv; }
    }

    // Flags for building orbit 
    private bool _hasUniformOrbit = true;
    private bool _simpleOrbit = true;
    private int _bufferLength = 800;

    SplineD spline;
    /// <summary>
    /// Position buffer shared with OrbitRenderer.Data: 800 slots on a uniform grid, or three orbits
    /// of adaptive samples whose dates are in jdData.
    /// </summary>
    Vector3[] _orbitData;
    /// <summary>
    /// Grid values of the head and tail slots, which get overwritten with the exact current
    /// position and are put back at the start of the next calculation.
    /// </summary>
    Vector3 _realHead, _realTail;
    long _indexTail, _indexHead;
    /// <summary>
    /// Uniform-mode window state: _orbitStart is the grid index of slot 0, and slots _orbitB0 to
    /// _orbitB0+_orbitBC-1 hold computed positions.
    /// </summary>
    long _orbitStart, _orbitB0, _orbitBC;
    long _borderLeft, _borderRight;
    double _orbitDrawStep;
    string _objectName;
    int _orbitAlphaInvDir = 0;         // 0 - stay, -1 - reduce visibility, +1 - increase visibility
    
    public PlanetTrajectory(string name, IBodyMath bodyMath, bool simpleOrbit)
    {
        _objectName = name;
        // Uniform mode allocates its 800-slot buffer now; the detailed mode's 768 is provisional,
        // since PrepareBaseJD replaces _bufferLength and the arrays are allocated on the first
        // detailed calculation.
        _simpleOrbit = _hasUniformOrbit = simpleOrbit;
        if (_hasUniformOrbit)
        {
            SEGMENTS = 256;
            _bufferLength = SEGMENTS * 3 + 32;
            _orbitData = new Vector3[_bufferLength];
        }
        else
        {
            SEGMENTS = 256;
            _bufferLength = SEGMENTS * 3;
        }

        SetBodyMath(bodyMath);
    }

    public void SetBodyMath(IBodyMath bodyMath)
    {
        // The single point that CalculateOrbitSimple left for a stationary body gives way to the
        // mode the trajectory was made with (the detailed mode sizes its buffer on its first call).
        if (SEGMENTS == 0)
        {
            _hasUniformOrbit = _simpleOrbit;
            SEGMENTS = 256;
            _bufferLength = SEGMENTS * 3 + 32;
            _orbitData = new Vector3[_bufferLength];
            _orbitAlphaInvDir = 0;
        }
        // Order matters: SEGMENTS must be nonzero before the setter divides by it, and the new
        // model must be in place before Recalculate derives spline steps from OrbitPeriod.
        ObjectMath = bodyMath;
        Recalculate();
    }

    public void Recalculate()
    {
        // Makes the next CalculateOrbitData a first call, which rebuilds the buffer and recomputes
        // Normal.
        _firstCall = true;

        this._indexTail = 0;
        this._indexHead = 0;

        this._orbitStart = 0;
        this._orbitB0 = 0;
        this._orbitBC = 0;

        // A new spline drops positions cached from the previous model; it samples the model
        // through GetOriginalPosition.
        spline = new SplineD();
        spline.CalcVal = GetOriginalPosition;
        spline.GetName = delegate() { return _objectName; };
        spline.Regular = _hasUniformOrbit;
        SetAccuracy(1.0);
        spline.SetHashLimit(3000);
    }

    double _accuracy;

    public void SetAccuracy(double value)
    {
        _accuracy = value;
        double orbitPeriod = OrbitPeriod;
        // E.g. a 365.25-day period gives a spline step of about 22.8 days in both modes at
        // accuracy 1, while a period of a million days in the detailed mode gets 365,250 days
        // times the accuracy instead of period/16.
        if (_hasUniformOrbit)
            spline.Step = orbitPeriod / 16.0;
        else
            spline.Step = _accuracy * (orbitPeriod > MAX_ORBIT_PERIOD ? MAX_ORBIT_PERIOD : orbitPeriod / 16.0);

        spline.SetEpsilon(0.001 * _accuracy);
    }

    static ColorByte[] _staticColors = CreateStaticColors();
    ColorByte[] colors;

    /// <summary>
    /// Three blocks of 256 white colors: opaque, alpha rising from 0 to 1, opaque.
    /// UpdateOrbitRenderer reads a 256-wide window from colors_start: offset 256 fades the arc from
    /// a transparent tail to an opaque head, offsets 0 and 512 are fully opaque, and offsets
    /// between slide the ramp.
    /// </summary>
    static ColorByte[] CreateStaticColors()
    {
        int segments = 256;
        ColorByte[] tmpColors = new ColorByte[segments * 3];
        for (int i = 0; i != segments; i++)
            tmpColors[i] = new ColorByte(1.0f, 1.0f, 1.0f, 1.0f);
        for (int i = 0; i != segments; i++)
            tmpColors[segments + i] = new ColorByte(1.0f, 1.0f, 1.0f, (float)i / (float)(segments - 1));
        for (int i = 0; i != segments; i++)
            tmpColors[segments * 2 + i] = new ColorByte(1.0f, 1.0f, 1.0f, 1.0f);

        return tmpColors;
    }

    double[] jdBase;
    double[] jdData;

    private int lastDataIndex = 0;
    /// <summary>
    /// Binary search in the ascending jdData: on return jdData[left] &lt;= jd &lt;= jdData[right]
    /// with right = left + 1, or left = right on an exact hit; dates before the buffer give (-1, 0)
    /// and after it (size-1, size). E.g. dates {10, 20, 30}: jd 25 gives (1, 2), jd 20 gives (1,
    /// 1).
    /// </summary>
    private void FindJDBorders(double jd, out int left, out int right)
    {
        int size = jdData.Length;
        if (jd < jdData[0])
        {
            left = -1;
            right = 0;
            return;
        }

        if (jd > jdData[size-1])
        {
            left = size - 1;
            right = size;
            return;
        }

        left = 0;
        right = size-1;
        do
        {
            int mid = (left + right) / 2;
            if (jdData[mid] < jd)
                left = mid;
            else
                right = mid;
        }
        while (right - left > 1);

        if (jdData[right] == jd)
            left = right;
    }

    private int GetJDLeftBorder(double jd)
    {
        int left, right;
        FindJDBorders(jd, out left, out right);
        return left;
    }

    /// <summary>
    /// Index of the first sample dated at or after jd, which is how head and tail are placed.
    /// </summary>
    private int GetJDRightBorder(double jd)
    {
        int left, right;
        FindJDBorders(jd, out left, out right);
        return right;
    }

    /// <summary>
    /// Halves the step until the chord midpoint between the current position and the one a step
    /// ahead lies within 0.5% of the spline position there, relative to that position's distance
    /// from the origin, then returns that midpoint sample. The accepted step is therefore at most
    /// half the starting one, e.g. P/32 yields at most P/64; the 0.00001 keeps the ratio finite at
    /// the origin.
    /// </summary>
    void PrepareSimpleNextPoint(Vector3D curPos, double curJD, double stepJD, out Vector3D newPos, out double newJD)
    {
        Vector3D tmpPos0 = curPos;
        Vector3D tmpPos1 = spline.GetValue(curJD + stepJD);
        Vector3D tmpPosMid = spline.GetValue(curJD + stepJD / 2.0);
        while (true)
        {
            Vector3D mid = (tmpPos0 + tmpPos1) / 2.0;
            double delta = (mid - tmpPosMid).magnitude / (tmpPosMid.magnitude + 0.00001);
            tmpPos1 = tmpPosMid;
            stepJD /= 2.0;
            if (delta < 0.005)
            {
                newPos = tmpPos1;
                newJD = curJD + stepJD;
                break;
            }
            tmpPosMid = spline.GetValue(curJD + stepJD / 2.0);
        }
    }

    /// <summary>
    /// Prepare current orbit
    /// </summary>
    void PrepareBaseJD()
    {
        int i = 0;

        double startJD = JDSTART;
        double stopJD = startJD + OrbitPeriod;

        jdtmp[0] = startJD;
        Vector3D curPos = spline.GetValue(startJD);
        Vector3D newPos;
        double newJD;
        double stepJD = OrbitPeriod / 32.0;
        // Each point restarts from a P/32 step, so spacing adapts point by point to how sharply
        // the path bends.
        while (true)
        {
            i++;
            PrepareSimpleNextPoint(curPos, jdtmp[i - 1], stepJD, out newPos, out newJD);
            jdtmp[i] = newJD;
            if (jdtmp[i] > stopJD)
                break;
            curPos = newPos;
        }
        // Keeps dates 0 to i-2, leaving out both the date past stopJD and the one before it, and
        // turns them into fractions of the period, e.g. startJD + P/4 becomes 0.25; _bufferLength
        // becomes the samples per orbit.
        _bufferLength = i - 1;
        jdBase = new double[_bufferLength];
        for (int j = 0; j < _bufferLength; j++)
        {
            jdBase[j] = (jdtmp[j] - startJD) / OrbitPeriod;
        }
    }

    /// <summary>
    /// Index of the last base fraction not above disp, e.g. base {0, 0.1, 0.2} and 0.15 give 1; a
    /// negative disp gives -1 and one past the end gives the last index.
    /// </summary>
    int FindDispInJDBase(double disp)
    {
        int i;
        for (i = 0; i < _bufferLength; i++)
            if (disp < jdBase[i])
                break;
        i--;
        return i;
    }

    /// <summary>
    /// Index of the base fraction within 1e-6 of disp, or _bufferLength when none is that close.
    /// </summary>
    int FindAccDispInJDBase(double disp)
    {
        int i;
        for (i = 0; i < _bufferLength; i++)
            if (Math.Abs(disp - jdBase[i]) < 0.000001)
                break;
        return i;
    }

    /// <summary>
    /// Fills slots index1 to index2 with consecutive grid samples from base step "step" of orbit
    /// "period", wrapping to step 0 of the next period, e.g. with 100 steps per orbit step 99 of
    /// period 5 is followed by step 0 of period 6. An empty range does nothing.
    /// </summary>
    void RecalcOrbitData(int index1, int index2, long period, int step)
    {
        for (int i = index1; i <= index2; i++) 
        {
            if (step == _bufferLength) 
            {
                step = 0;
                period++;
            }
            if (step >= jdBase.Length || step < 0)
                Debug.Log("Shit happens again: " + step + " " + jdBase.Length);
            // Each date is rebuilt from period and fraction, so samples of every orbit fall on the
            // same grid that CalculateStepAndPeriod looks up.
            jdData[i] = (period + jdBase[step]) * OrbitPeriod + JDSTART;
            _orbitData[i] = (Vector3)spline.GetValue(jdData[i]);
            step++;
        }
    }

    /// <summary>
    /// Refills the whole buffer from the grid sample at or before jd1; with three orbits of slots
    /// and jd1 = jd - 2P it reaches about jd + P. E.g. P = 100 and jd1 - JDSTART = 250 give period
    /// 2 and the step for fraction 0.5.
    /// </summary>
    void RecalcOrbitData(double jd1, double jd2, double jd)
    {
        jd1 = jd1 - JDSTART;
        jd2 = jd2 - JDSTART;

        long period = (long)Math.Floor(jd1 / OrbitPeriod);
        double tmp = (jd1 - period * OrbitPeriod) / OrbitPeriod;
        int step = FindDispInJDBase(tmp);

        RecalcOrbitData(0, jdData.Length - 1, period, step);

    }

    /// <summary>
    /// Alpha falls linearly with age from 255 at slot e to 0 one period earlier, e.g. a sample half
    /// a period older than e gets 127.
    /// </summary>
    void RecalcColors(int b, int e)
    {
        if (_firstCall)
            return;

        long head = _indexHead;
        // During a fade a boundary slot derived from _orbitAlphaInv and the slider's direction
        // splits the arc: fading out, slots up to it (forward time) or from it on (backward time)
        // are forced opaque; fading in, slots after it are.
        if (_orbitAlphaInvDir != 0)
        {
            if (TimeMachineManager.SliderSpeed > 0)
                head = _indexHead - (int)(_orbitAlphaInv * _bufferLength);
            else
                head = _indexHead - (int)((1 - _orbitAlphaInv) * _bufferLength);
        }

        for (int i = e; i >= b; i--)
        {
            byte c = (byte)(Mathf.Clamp01((float)(1.0 - (jdData[e] - jdData[i]) / OrbitPeriod)) * 255);
            if (_orbitAlphaInvDir == -1)
            {
                if (TimeMachineManager.SliderSpeed > 0)
                {
                    if (i <= head)
                        c = 255;
                }
                else
                {
                    if (i >= head)
                        c = 255;
                }
            }
            else if (_orbitAlphaInvDir == +1 && i > head)
                c = 255;
            colors[i].a = c;
        }
    }

    /// <summary>
    /// Grid steps from (p1, s1) to (p2, s2), e.g. with 100 steps per orbit (3, 90) to (4, 10) gives
    /// 20.
    /// </summary>
    long DistanceBetween(long p1, int s1, long p2, int s2)
    {
        long res = 0;
        res += (p2 - p1) * _bufferLength;
        res += s2 - s1;
        return res;
    }

    /// <summary>
    /// Recovers orbit and base step of a date taken from the grid. Flooring can put a date at the
    /// start of an orbit into the previous one with a fraction just under 1, past the last base
    /// fraction; the loop then moves to the next period, where the fraction is about 0 and matches
    /// step 0.
    /// </summary>
    void CalculateStepAndPeriod(double jd, out long period, out int step)
    {
        double tmp = (jd - JDSTART) / OrbitPeriod;
        period = (long)Math.Floor(tmp);
        double disp;
        while (true)
        {
            disp = (jd - JDSTART - period * OrbitPeriod) / OrbitPeriod;
            if (disp > jdBase[jdBase.Length - 1] + 0.00000001)
            {
                disp = disp - 1;
                period = period + 1;
                continue;
            } 
            else
            {
                step = FindAccDispInJDBase(disp);
                if (step < 0 || step >= _bufferLength)
                    Debug.Log("Shit happens 2: " + disp);
                break;

            }
        }
    }

    /// <summary>
    /// Keeps three orbits of samples, from two periods before jd to one after, with head at the
    /// first sample at or after jd and tail one period earlier, so the drawn arc is the last orbit.
    /// </summary>
    void CalculateOrbitDataDetailed(double jd)
    {
        const int moveBorder = 2;

        if (_firstCall)
        {
            PrepareBaseJD();

            jdData = new double[_bufferLength * 3];
            _orbitData = new Vector3[_bufferLength * 3];
            colors = new ColorByte[_bufferLength * 3];
            for (int i = 0; i < colors.Length; i++)
                colors[i] = new ColorByte(Color.white);

            RecalcOrbitData(jd - moveBorder * OrbitPeriod, jd + OrbitPeriod, jd );
            _indexHead = GetJDRightBorder(jd);
            _indexTail = GetJDRightBorder(jd - OrbitPeriod);
            
        }
        else
        {
            // Puts back the grid values the previous call overwrote, so the copies and lookups
            // below see only grid positions.
            _orbitData[_indexHead] = _realHead;
            _orbitData[_indexTail] = _realTail;

            if (jd - OrbitPeriod < jdData[0] || jd > jdData[jdData.Length - 1])
            {
                int leftIndex, rightIndex;
                FindJDBorders(jd - moveBorder * OrbitPeriod, out leftIndex, out rightIndex);
                int nextIndex1, nextIndex2;
                FindJDBorders(jd + OrbitPeriod, out nextIndex1, out nextIndex2);

                // When the new window ends before the old one or starts after it, nothing overlaps
                // and everything is refilled.
                if (nextIndex1 == -1 || rightIndex == jdData.Length)
                {
                    RecalcOrbitData(jd - moveBorder * OrbitPeriod, jd + OrbitPeriod, jd );
                }
                else
                {
                    // Otherwise the overlapping slots curB to curE move to where they belong in a
                    // buffer starting at the grid sample at or before jd - 2P, and only the gaps
                    // around them are computed. E.g. with 100 samples per orbit and time half an
                    // orbit later, about slots 50 to 299 shift to 0 to 249 and the last 50 are
                    // new.
                    int curB = Math.Max(0, leftIndex);
                    int curE = Math.Min(jdData.Length-1, nextIndex2);

                    double startJD = jd - moveBorder * OrbitPeriod;
                    double b = jdData[curB];
                    double e = jdData[curE];

                    long base1period = (long)Math.Floor((startJD - JDSTART) / OrbitPeriod);
                    double base1disp = (startJD - JDSTART - base1period * OrbitPeriod) / OrbitPeriod;
                    int base1step = FindDispInJDBase(base1disp);

                    long period1;
                    int step1;
                    CalculateStepAndPeriod(b, out period1, out step1);

                    long period2;
                    int step2;
                    CalculateStepAndPeriod(e, out period2, out step2);

                    long srcOffset = DistanceBetween(base1period, base1step, period1, step1);
                    long srcSize = DistanceBetween(period1, step1, period2, step2) + 1;
                    if (srcSize != curE - curB + 1)
                        Debug.Log("Shit happens 1");

                    int size = jdData.Length;
                    long dstOffset1 = 0;
                    long dstOffset2 = srcOffset;
                    long dstOffset3 = srcSize + srcOffset;
                    long correction = Math.Min(size - dstOffset2, srcSize);

                    // Array.Copy handles the overlapping move within one array, and correction
                    // clips the block at the buffer's end when it moves toward it.
                    Array.Copy(_orbitData, curB, _orbitData, dstOffset2, correction);
                    Array.Copy(jdData, curB, jdData, dstOffset2, correction);
                    RecalcOrbitData((int)dstOffset1, (int)(dstOffset2 - 1), base1period, base1step);
                    // Resumes at the step after curE's; when the moved block reaches the end this
                    // range is empty.
                    RecalcOrbitData((int)dstOffset3, jdData.Length - 1, period2, step2 + 1);
                    _indexHead = GetJDRightBorder(jd);
                    _indexTail = GetJDRightBorder(jdData[_indexHead] - OrbitPeriod);
                    if (_indexHead < 0 || _indexHead >= jdData.Length)
                        Debug.Log("Great shit happened");
                }
            } 
            else
            {
                _indexHead = GetJDRightBorder(jd);
                _indexTail = GetJDRightBorder(jdData[_indexHead] - OrbitPeriod);
            }
        }

        // Both end slots take the exact current position so the line ends sit on the body; their
        // grid values are kept for the restore above.
        _realHead = _orbitData[_indexHead];
        _realTail = _orbitData[_indexTail];
        _orbitData[_indexHead] = _orbitData[_indexTail] = (Vector3)spline.GetValue(jd);
    }

    /// <summary>
    /// Keeps SEGMENTS grid points ending at the segment holding jd, counted from date 0 in steps of
    /// OrbitPeriod/SEGMENTS, inside a buffer window that is re-centred when they leave it.
    /// </summary>
    void CalculateOrbitDataStandart(double jd)
    {
        long jdSegment = (long)Math.Floor(jd / _orbitDrawStep);
        long head = jdSegment - SEGMENTS + 1;

        long newIndexTail = head - _orbitStart;
        long newIndexHead = jdSegment - _orbitStart;

        _orbitData[_indexTail] = _realTail;
        _orbitData[_indexHead] = _realHead;

        // Re-centring puts the tail at slot (800 - 256) / 2 = 272 and the head at 527, copying
        // whatever of the old filled range lands inside; otherwise the filled range restarts empty
        // at 272. E.g. a 1-day step and jd 1000.5 give head segment 1000, tail 745 and _orbitStart
        // 473.
        if (newIndexTail < 0 || newIndexHead >= _bufferLength)
        {
            long oldOrbitStart = _orbitStart;
            long oldOrbitB0 = _orbitB0;
            long oldOrbitE0 = _orbitB0 + _orbitBC;

            long newOrbitB0 = (_bufferLength - SEGMENTS) / 2;
            long newOrbitE0 = newOrbitB0 + SEGMENTS;

            long newOrbitStart = head - newOrbitB0;
            long offset = oldOrbitStart - newOrbitStart;

            long oldB0 = oldOrbitB0 + offset;
            long oldE0 = oldOrbitE0 + offset;

            if (newOrbitE0 > oldE0)
                newOrbitE0 = oldE0;

            if (newOrbitB0 < oldB0)
                newOrbitB0 = oldB0;

            if (newOrbitE0 > newOrbitB0)
            {
                Array.Copy(_orbitData, newOrbitB0 - offset, _orbitData, newOrbitB0, newOrbitE0 - newOrbitB0);
                _orbitB0 = newOrbitB0;
                _orbitBC = newOrbitE0 - newOrbitB0;
            }
            else
            {
                _orbitB0 = (_bufferLength - SEGMENTS) / 2;
                _orbitBC = 0;
            }
            _orbitStart = newOrbitStart;
            newIndexTail = head - _orbitStart;
            newIndexHead = jdSegment - _orbitStart;
        }

        // Grows the filled range down to the tail and up to the head, computing only slots not yet
        // filled, so steady forward time costs one spline lookup per new segment.
        while (_orbitB0 > newIndexTail)
        {
            _orbitB0 = _orbitB0 - 1;
            _orbitData[_orbitB0] = (Vector3)spline.GetValue((_orbitStart + _orbitB0) * _orbitDrawStep);
        }

        while (_orbitB0 + _orbitBC <= newIndexHead)
        {
            _orbitData[_orbitB0 + _orbitBC] = (Vector3)spline.GetValue((_orbitStart + _orbitB0 + _orbitBC) * _orbitDrawStep);
            _orbitBC++;
        }

        this._indexTail = newIndexTail;
        this._indexHead = newIndexHead;

        this._realTail = _orbitData[this._indexTail];
        this._realHead = _orbitData[this._indexHead];
        _orbitData[this._indexTail] = _orbitData[this._indexHead] = (Vector3)spline.GetValue(jd);
    }

    bool _firstCall = true;

    /// <summary>
    /// For a zero period: one point at the model's date-0 position. Direction -1 makes later
    /// CalculateOrbitData calls return at once, and SEGMENTS 0 tells SetBodyMath to rebuild the
    /// normal buffer.
    /// </summary>
    void CalculateOrbitSimple()
    {        
        _firstCall = false;
        _hasUniformOrbit = true;
        _orbitAlphaInvDir = -1;
        _bufferLength = 1;

        _orbitData = new Vector3[_bufferLength];
        _orbitData[0] = (Vector3)GetOriginalPosition(0);
        _indexHead = 0;
        SEGMENTS = 0;
    }

    /// <summary>
    /// Calculate orbit, place at the start and end to draw, base on glSmooth
    /// </summary>
    public void CalculateOrbitData(double jd)
    {
        // While fading out after the first build, the buffer is left as it is.
        if (!_firstCall && _orbitAlphaInvDir == -1)
            return;
        if (OrbitPeriod == 0.0)
        {
            CalculateOrbitSimple();
            return;
        }

        if (_hasUniformOrbit)
            CalculateOrbitDataStandart(jd);
        else
            CalculateOrbitDataDetailed(jd);

        // This is the trajectory rendering
        InitOrbitRenderer();
        
        // calculate normal to orbit
        if (_firstCall)
        {
            // Three points a third of the arc apart span the orbit plane; tail precedes head, so
            // count is negative and p2 and p3 lie back along the arc, e.g. 85 and 170 slots before
            // the head in the uniform mode.
            long count = _indexTail - _indexHead;
            Vector3 p1 = _orbitData[_indexHead];
            Vector3 p2 = _orbitData[_indexHead + count / 3];
            Vector3 p3 = _orbitData[_indexHead + 2 * count / 3];
            Normal = Vector3D.Cross((Vector3D)(p2 - p1), (Vector3D)(p3 - p1));
        }

        _firstCall = false;
    }

    /// <summary>
    /// Above one orbit per second the arc fades out, e.g. 500 days per second on a 365.25-day orbit
    /// gives 1.37. Direction changes only at the ends of a fade: fast at full alpha starts fading
    /// out, slow at zero alpha starts fading in, slow at full alpha holds; a fade under way runs
    /// on.
    /// </summary>
    public void UpdateOrbitVisibility(double jdPerSecond)
    {
        if (OrbitPeriod == 0.0)
            return;

        float tmp = Mathf.Abs((float)(jdPerSecond / OrbitPeriod));
        bool timeFitInOrbital = tmp > 1;
        if (!timeFitInOrbital && _orbitAlphaInv == 0f)
        {
            _orbitAlphaInvDir = 1;
        }
        else if (!timeFitInOrbital && _orbitAlphaInv == 1)
        {
            _orbitAlphaInvDir = 0;
        }
        else if (timeFitInOrbital && _orbitAlphaInv == 1)
        {
            _orbitAlphaInvDir = -1;
        }

        if (_orbitAlphaInvDir == -1) MathEx.go_to(ref _orbitAlphaInv, 0f, Time.deltaTime);
        // Fade-in passes twice the frame time, fade-out once.
        if (_orbitAlphaInvDir == +1) MathEx.go_to(ref _orbitAlphaInv, 1f, 2 * Time.deltaTime);
    }

    public Vector3D GetSplinedPosition(double jd)
    {
        return spline.GetValue(jd);
    }

    public Vector3D GetOriginalPosition(double jd)
    {
        return ObjectMath.GetPosition(jd);
    }

    public Vector3D GetPositionInNearestFuture(double jd)
    {
        return spline.GetValue(jd + OrbitPeriod / 100.0);
    }

    /// <summary>
    /// Get position in near orbit
    /// </summary>
    ///<returns>in local coord</returns>
    public Vector3D NearestOrbitPoint
    {
        // Zero before the first build. While fading out the point moves along the arc with
        // _orbitAlphaInv: in the uniform mode between tail and head, midway at 0.5; in the
        // detailed mode with forward time, alpha times the samples per orbit back from the head,
        // e.g. 0.5 with 100 samples gives 50 slots.
        get {
            if (_firstCall)
                return (Vector3D)Vector3.zero;
            if (_hasUniformOrbit)
            {
                if (_orbitAlphaInvDir == -1)
                {
                    if (TimeMachineManager.SliderSpeed > 0)
                        return (Vector3D)_orbitData[_indexTail + (long)((_indexHead - _indexTail) * (1.0f - _orbitAlphaInv))];
                    else
                        return (Vector3D)_orbitData[_indexTail + (long)((_indexHead - _indexTail) * ( _orbitAlphaInv))];
                }
                else
                {
                    return (Vector3D)_orbitData[_indexHead];
                }
            }
            else
            {
                if (_orbitAlphaInvDir == -1)
                {
                    if (TimeMachineManager.SliderSpeed > 0)
                        return (Vector3D)_orbitData[_indexHead - (int)(_orbitAlphaInv * _bufferLength)];
                    else
                        return (Vector3D)_orbitData[_indexHead - (int)( (1 - _orbitAlphaInv) * _bufferLength)];
                }
                else
                {
                    return (Vector3D)_orbitData[_indexHead];
                }
            }
        }
    }

    /// <summary>
    /// Returns the flags corresponding to the date - possible or not
    /// </summary>
    public bool IsValid(double jd)
    {
        return ObjectMath.Validate(jd);
    }

    /// <summary>
    /// Get the orbital period 
    /// </summary>
    public double OrbitPeriod
    {
        get {
            // Asked from the model at the current simulation date on every read, so it can differ
            // from the value behind _orbitDrawStep.
            return ObjectMath.OrbitPeriod(TimeMachineManager.NowJD);
        }
    }

    /// <summary>
    /// Get the orbital size (semi-major axis)
    /// </summary>
    public float OrbitSize
    {
        get {
            return (float)ObjectMath.OrbitSize(TimeMachineManager.NowJD);
        }
    }

    /// <summary>
    /// Get the spin period 
    /// </summary>
    public double RotationPeriod
    {
        get {
            return ObjectMath.RotationPeriod;
        }
    }
    /// <summary>
    /// Get the object orientation
    /// </summary>
    /// <param name="jd"></param>
    /// <returns></returns>
    public Quaternion GetLocalRotation(double jd)
    {
        // Spin is applied after the equator orientation and the product goes through
        // Mathfx.Rh2LhAndConjugate; bodies without rotation get identity.
        if(ObjectMath.HasRotation())
        {
            Quaternion ori = (Quaternion)ObjectMath.GetEquatorOrientation(jd);
            Quaternion spin = (Quaternion)ObjectMath.GetSpin(jd);
            return Mathfx.Rh2LhAndConjugate(spin * ori);
        }
        return Quaternion.identity;
    }

    /// <summary>
    /// Hands over array references and is rerun after each calculation, since the detailed mode's
    /// first call allocates new arrays; the uniform mode shares one static color table among all
    /// trajectories.
    /// </summary>
    public void InitOrbitRenderer()
    {
        if (OrbitRenderer != null)
        {
            if (!_hasUniformOrbit)
            {
                OrbitRenderer.Data = _orbitData;
                OrbitRenderer.Colors = colors;
            }
            else
            {
                OrbitRenderer.Data = _orbitData;
                OrbitRenderer.Colors = _staticColors;
            }
        }
    }

    public void UpdateOrbitRenderer(float initialVisibility)
    {
        if (OrbitRenderer == null)
            return;
        if (!_hasUniformOrbit)
        {
            OrbitRenderer.colors_start = (int)_indexTail;
            OrbitRenderer.start = (int)_indexTail;
            RecalcColors((int)_indexTail, (int)_indexHead);
            // Drawn range is tail to head inclusive, or nothing when initialVisibility is 0;
            // per-point colors start at the tail too, so color i belongs to point i.
            OrbitRenderer.count = initialVisibility == 0 ? 0 : _indexHead - _indexTail + 1;
        }
        else
        {
            OrbitRenderer.start = _indexTail;
            OrbitRenderer.count = initialVisibility == 0 ? 0 : _indexHead - _indexTail + 1;
            // Window into _staticColors as laid out at CreateStaticColors: 256 while steady,
            // sliding toward 0 while fading out, and from 512 back to 256 while fading in.
            if (_orbitAlphaInvDir == 0)

                OrbitRenderer.colors_start = SEGMENTS;

            else if (_orbitAlphaInvDir == -1)

                OrbitRenderer.colors_start = (int)(SEGMENTS * _orbitAlphaInv);

            else if (_orbitAlphaInvDir == +1)

                OrbitRenderer.colors_start = SEGMENTS + (int)(SEGMENTS * (1 - _orbitAlphaInv));
        }
    }
}
