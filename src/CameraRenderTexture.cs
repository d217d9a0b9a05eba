/*
 * Draws a render texture onto whatever this camera targets, cropped to fill it. Awake makes the
 * camera orthographic with no layers to render and builds an unlit texture material. After each
 * render, OnPostRender takes the destination size and works out a centred crop of activeTexture
 * that matches its aspect ratio. DrawQuad then draws that crop as one textured quad over the
 * camera's pixel rectangle. activeTexture must be set before the first render.
 */
using UnityEngine;

public class CameraRenderTexture : MonoBehaviour
{

    private Camera thisCamera;
    private Material material;
    public RenderTexture activeTexture;

    private void Awake()
    {
        thisCamera = GetComponent<Camera>();
        thisCamera.transform.position = new Vector3(0f, 0f, -10f);

        thisCamera.orthographic = true;
        thisCamera.orthographicSize = thisCamera.pixelHeight / 2;

        material = new Material(Shader.Find("Unlit/Texture"));

        thisCamera.cullingMask = 0;

    }


    private void OnPostRender()
    {
        float destWidth, destHeight;

        RenderTexture destRT = thisCamera.targetTexture;
        // With no target texture the camera draws to the screen, so the camera's pixel dimensions
        // are used instead.
        if (destRT == null)
        {
            destWidth = thisCamera.pixelWidth;
            destHeight = thisCamera.pixelHeight;
        }
        else
        {
            destWidth = destRT.width;
            destHeight = destRT.height;
        }

        float srcWidth = activeTexture.width;
        float srcHeight = activeTexture.height;

        float srcAspectRatio = srcWidth / srcHeight;
        float destAspectRatio = destWidth / destHeight;

        float u1;
        float v1;
        float u2;
        float v2;

        if (srcAspectRatio > destAspectRatio)
        {
            u1 = 0f;
            v1 = (1f - (destAspectRatio / srcAspectRatio)) / 2f;
            u2 = 1f;
            v2 = 1f - (2f * v1);
        }
        else
        {
            u1 = (1f - (srcAspectRatio / destAspectRatio)) / 2f;
            v1 = 0f;
            u2 = 1f - (2f * u1);
            v2 = 1f;
        }

        
        // Rect takes x, y, width, height, so the first branch's margin becomes the x offset.
        // Example: a 2:1 source on a 1:1 destination gives v1 = (1 - 0.5) / 2 = 0.25 and v2 = 0.5,
        // so the quad shows the middle half of the texture's width.
        var uv = new Rect(v1, u1, v2, u2);

        if (destRT != null)
        {
            Graphics.SetRenderTarget(destRT.colorBuffer, destRT.depthBuffer);
        }

        GL.PushMatrix();
        GL.LoadPixelMatrix(0, destWidth, 0, destHeight);

        material.mainTexture = activeTexture;
        material.SetPass(0);
        DrawQuad(thisCamera.pixelRect, uv);

        GL.PopMatrix();

        activeTexture.DiscardContents(true, true);
    }

    public void DrawQuad(Rect dstRect, Rect texUV)
    {
        GL.Begin(GL.QUADS);

        GL.TexCoord2(texUV.min.x, texUV.max.y);
        GL.Vertex3(dstRect.xMin, dstRect.yMax, 0.1f);

        GL.TexCoord2(texUV.max.x, texUV.max.y);
        GL.Vertex3(dstRect.xMax, dstRect.yMax, 0.1f);

        GL.TexCoord2(texUV.max.x, texUV.min.y);
        GL.Vertex3(dstRect.xMax, dstRect.yMin, 0.1f);

        GL.TexCoord2(texUV.min.x, texUV.min.y);
        GL.Vertex3(dstRect.xMin, dstRect.yMin, 0.1f);

        GL.End();
    }
}
