/*
 * On the attached camera's post-render, draws every registered GLLine through the platform line
 * calls, but only when vertex programs are supported. Update caches the camera and its instance
 * ID, and OnPostRender returns until that has happened. Each line gets its alpha eased, is skipped
 * if empty or invisible, and is queued with its own MVP. DrawLinesIssue runs once after the loop.
 */
using System.Collections.Generic;
using UnityEngine;
using Evrerel.MathLib;

public class GLLineRenderer : MonoBehaviour
{
    public List<GLLine> Lines = new List<GLLine>();
    public bool ignore;
    public Material material;
    private int renderCameraID;
    private Camera thisCamera;

    void Update()
    {
        if (thisCamera == null)
        {
            thisCamera = GetComponent<Camera>();
            renderCameraID = thisCamera.GetInstanceID();
        }
    }

    void OnPostRender()
    {
        if (ignore || Lines.Count == 0 || (thisCamera == null))
        {
            return;
        }

        if (FeaturesAvailability.SupportVertexProgram)
        {
            material.SetPass(0);

            Matrix4x4 cameraMatrix = thisCamera.projectionMatrix * thisCamera.worldToCameraMatrix;
            for (int i = 0; i < Lines.Count; i++)
            {
                var line = Lines[i];
                // A destroyed line compares equal to null and leaves the list.
                if (line == null)
                {
                    // The i-- keeps the element that shifts into slot i from being skipped.
                    Lines.RemoveAt(i--);
                    continue;
                }

                float alpha = line.color.a;
                // Alpha is eased before the visibility check, so a line at alpha 0 can still fade
                // back in. Alpha only advances while this renderer is drawing.
                MathEx.go_to(ref alpha, line.TargetAlpha, Time.deltaTime);
                line.color.a = alpha;

                if (line.count == 0 || line.color.a == 0) continue;

                // Projection times view times the line's model matrix.
                Matrix4x4 mvp = cameraMatrix * line.transform.localToWorldMatrix;

                Platform.GLLines.DrawLines(renderCameraID, ref mvp, line);
            }

            Platform.GLLines.DrawLinesIssue(renderCameraID);
        }
    }
}
