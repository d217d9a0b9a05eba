using UnityEngine;

/// <summary>
/// Keeps a camera's pixel viewport (one half of a side-by-side stereo picture) and applies it
/// again before the camera renders, after effects drew over the whole target.
/// </summary>
[RequireComponent(typeof(Camera))]
public class CameraViewPortFix : MonoBehaviour
{
	public Rect rect;

	private void OnPreCull()
	{
		rect = GetComponent<Camera>().pixelRect;
	}

	private void OnPreRender()
	{
		GL.Viewport(rect);
	}
}
