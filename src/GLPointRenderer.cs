/*
 * On a camera, draws every registered point set after that camera renders, through
 * Platform.GLPoints calls keyed by the camera's instance ID. Update caches the Camera on its first
 * frame, and until then DrawPointsData skips every set.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Rendering;

public class GLPointRenderer : MonoBehaviour
{
    private int renderCameraID;
    private Camera thisCamera;

    public List<GLPointsData> ListPointsData = new List<GLPointsData>();

    void OnPostRender()
    {
        foreach (GLPointsData Data in ListPointsData)
        {
            DrawPointsData(Data);
        }

        Platform.GLPoints.DrawPointIssue(renderCameraID);
    }

    void Update()
    {
        if (thisCamera == null)
        {
            thisCamera = GetComponent<Camera>();
            renderCameraID = thisCamera.GetInstanceID();
        }
    }

    public void DrawPointsData(GLPointsData data)
    {
        // MinSize is clamped to MaxSize before the active check, so inactive sets are corrected
        // too.
        data.Params.MinSize = Mathf.Min(data.Params.MinSize, data.Params.MaxSize);

        if (!data.Active)
            return;

        if (data.Tex == null || thisCamera == null)
            return;

        // A zero texture id means there is nothing to bind, so the set is skipped.
        if (data.TexId == 0)
            return;

        Matrix4x4 localCameraMatrix;
        float pointSizeScale = data.Params.SizeScale;
        // Model-view matrix: the set's position, rotation and uniform SizeScale, followed by the
        // camera's view.
        localCameraMatrix = thisCamera.worldToCameraMatrix *
                            Matrix4x4.TRS(data.PointsDataPosition, data.PointsDataRotation, new Vector3(pointSizeScale, pointSizeScale, pointSizeScale));

        Platform.GLPoints.DrawPoints(renderCameraID, thisCamera.projectionMatrix, localCameraMatrix, data.TexId, data.VBO, data.Params);
    }
}
