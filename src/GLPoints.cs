/*
 * Parameters and data for sets of points drawn by the platform point renderer. GLPointsData keeps
 * managed arrays of positions, colours and sizes. UpdateVBO uploads all of them through
 * Platform.GLPoints.GenerateArrays into VBO. The single-point setters change one entry in the
 * buffer and, except for SetPointAlpha, in the managed array too.
 */
using UnityEngine;

public struct GLPointsParams
{
    public float MinSize;
    public float MaxSize;
    public float DistanceAttenuation;
    public float FadeTreshold;
    public float MaxAlpha;
    public float SizeScale;

    /// <summary>
    /// MaxAlpha is set to 1 here. A default-constructed struct has MaxAlpha 0.
    /// </summary>
    public GLPointsParams(float minSize, float maxSize, float sizeScale, float fadeTreshold, float distanceAttenuation)
    {
        MinSize = minSize;
        MaxSize = maxSize;
        SizeScale = sizeScale;
        FadeTreshold = fadeTreshold;
        DistanceAttenuation = distanceAttenuation;
        MaxAlpha = 1;
    }
}

public class GLPointsData
{
    protected Texture2D _tex;
    protected int _texId;
    public Vector3[] Points;
    public ColorByte[] Colors;
    public float[] Sizes;
    public GLPointsParams Params;
    public Vector3 PointsDataPosition = Vector3.zero;
    public Quaternion PointsDataRotation = Quaternion.identity;
    public bool Active;
    public Platform.PointRendererArrays VBO;
    public string name = string.Empty;

    public Texture2D Tex
    {
        get { return _tex; }
        set
        {
            _tex = value;
            if (_tex != null)
                _texId = (int)_tex.GetNativeTexturePtr();
            else
                _texId = 0;
        }
    }

    public int TexId
    {
        get { return _texId; }
    }

    /// <summary>
    /// Sends every point from the managed arrays, so changes made only in the buffer are
    /// overwritten.
    /// </summary>
    public void UpdateVBO()
    {
        Platform.GLPoints.GenerateArrays(Points, Colors, Sizes, this);
    }

    public void SetPointAlpha(int index, float alpha)
    {
        // Only the buffer changes here, not Colors, so a later UpdateVBO brings back the stored
        // alpha. The point keeps its colour.
        ColorByte c = Colors[index];
        ColorByte[] arr = new ColorByte[] { new ColorByte(c.r / 255f, c.g / 255f, c.b / 255f, alpha) };
        Platform.GLPoints.UpdatePointColor(this.VBO, index, arr);
    }

    public void SetPointColor(int index, Color c)
    {
        ColorByte[] arr = new ColorByte[] { new ColorByte(c.r, c.g, c.b, c.a) };
        // The managed array is updated too, so a later UpdateVBO keeps this colour.
        Colors[index] = arr[0];
        Platform.GLPoints.UpdatePointColor(this.VBO, index, arr);
    }

    public void SetPointPosition(int index, Vector3 p)
    {
        // The position goes to the buffer as three floats, x then y then z, and is also stored in
        // Points.
        float[] arr = new float[] { p.x, p.y, p.z };
        Points[index] = p;
        Platform.GLPoints.UpdatePointPosition(this.VBO, index, arr);
    }
}
