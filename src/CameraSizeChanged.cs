/*
 * Each frame compares the camera's pixel size with the last size seen and raises onSizeChanged
 * with the new width and height when either differs. The stored size starts at zero, so the first
 * Update fires it for any non-zero size.
 */
using UnityEngine;

public class CameraSizeChanged : MonoBehaviour
{
    private int prevWidth;
    private int prevHeight;
    public delegate void CameraSizeChangedDelegate(int width, int height);
    public event CameraSizeChangedDelegate onSizeChanged;


    public void Check()
    {
        if (prevWidth != GetComponent<Camera>().pixelWidth || prevHeight != GetComponent<Camera>().pixelHeight)
        {
            prevWidth = GetComponent<Camera>().pixelWidth;
            prevHeight = GetComponent<Camera>().pixelHeight;

            if (onSizeChanged != null)
                onSizeChanged(prevWidth, prevHeight);
        }
    }

    void Update()
    {
        Check();
    }
}
