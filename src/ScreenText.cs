/*
 * Places a text object on screen and shows or hides it. On hiding, its texture is released.
 */
using UnityEngine;
using Evrerel;

public class ScreenText : MonoBehaviour
{
    public float ShowDuration = 0.25f;
    public float HideDuration = 0.25f;

    public enum HorizontalLayout
    {
        Center, Left, Right, AsIs
    }

    public HorizontalLayout horizontalLayout = HorizontalLayout.Center;

    public float fontSize = 12;
    public float allowedWidth = 128;
    public int realHeight;

    public float totalHeight;
    public bool IsSubtitle;
    public string text;
    
    public void UpdateLayout(int width, int height, float bottom)
    {
        if (IsSubtitle)
        {
            Vector3 tp = transform.position;
            // Simplifies to bottom + realHeight − totalHeight/2: with bottom 10, realHeight 40 and
            // totalHeight 20, y is 40.
            tp.y = bottom + realHeight - totalHeight + totalHeight/2;
            transform.position = tp;
        }
        if (horizontalLayout == HorizontalLayout.AsIs)
            return;

        // Left and Right leave x unchanged here.
        if (horizontalLayout == HorizontalLayout.Center)
        {
            Vector3 tp = transform.position;
            // Integer division: a width of 801 gives x = 400.
            tp.x = (width / 2);
            transform.position = tp;
        }
    }

    /// <summary>
    /// Tracks the shown state so repeated TurnedOn or TurnedOff calls do nothing; it starts false,
    /// so a TurnedOff before any TurnedOn does nothing.
    /// </summary>
    private bool on = false;

    public void TurnedOn()
    {
        if (on)
            return;
        gameObject.SetActive(true);
        on = true;
    }

    public void TurnedOff()
    {
        if (!on)
            return;
        gameObject.SetActive(false);
        on = false;

        // A Texture2D is first handed to TextureManager, and any main texture is then destroyed at
        // once.
        var tex = gameObject.GetComponent<Renderer>().material.GetTexture("_MainTex");
        if (tex != null)
        {
            if (tex is Texture2D)
                TextureManager.Instance.FreeTextureMemory(tex as Texture2D);
            DestroyImmediate(tex);
        }
    }
}
