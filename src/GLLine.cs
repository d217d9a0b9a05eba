/*
 * Line data for GLLineRenderer: vertex and colour arrays pinned with GCHandles, a start/count
 * pair, a colour start and a target alpha. Awake registers the line with the first GLLineRenderer
 * found. OnDestroy releases both pins through the property setters.
 */
using System.Runtime.InteropServices;
using UnityEngine;

public class GLLine : MonoBehaviour
{
    public Color color = new Color(1, 1, 1, 1);

    System.Runtime.InteropServices.GCHandle lineHandle;
    Vector3[] data;

    public System.Runtime.InteropServices.GCHandle LineHandle
    {
        get { return lineHandle; }
    }

    public Vector3[] Data
    {
        get { return data; }
        set
        {
            // Assigning the same array does nothing. A new array frees the old pin before pinning
            // itself. null unpins without a new pin. Arrays must go through this setter so that
            // the handle matches the field.
            if (data != value)
            {
                if (data != null)
                    lineHandle.Free();

                data = value;
                if (data != null)
                    lineHandle = GCHandle.Alloc(data, GCHandleType.Pinned);
            }
        }
    }

    public long start;
    /// <summary>
    /// A count of 0 makes GLLineRenderer skip drawing this line.
    /// </summary>
    public long count;

    System.Runtime.InteropServices.GCHandle colorsHandle;
    public int colors_start;

    ColorByte[] colors;

    public System.Runtime.InteropServices.GCHandle ColorsHandle
    {
        get { return colorsHandle; }
    }

    public ColorByte[] Colors
    {
        get { return colors; }
        set
        {
            if (colors != value)
            {
                if (colors != null)
                    colorsHandle.Free();

                colors = value;

                // Same pin handling as Data, applied to the colour array.
                if (colors != null)
                    colorsHandle = GCHandle.Alloc(colors, GCHandleType.Pinned);
            }
        }
    }

    /// <summary>
    /// GLLineRenderer moves color.a toward this value each frame it draws. Setting it to 0 fades
    /// the line out.
    /// </summary>
    public float TargetAlpha { get; set; }

    void Awake()
    {
        // Only a renderer that exists when this Awake runs receives the line. A renderer created
        // later never sees it.
        var obj = FindObjectOfType(typeof(GLLineRenderer));
        if (obj != null)
        {
            var r = (GLLineRenderer)obj;
            r.Lines.Add(this);
        }

        TargetAlpha = 1;
    }

    void OnDestroy()
    {
        // free GC handles
        Data = null;
        Colors = null;
    }
}
