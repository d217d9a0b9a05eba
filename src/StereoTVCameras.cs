/*
 * Builds, on Init, two cameras that split the external screen texture into left and right halves.
 * Each camera clears to black and carries a CameraRenderTexture given its own render texture;
 * Cleanup releases those textures and destroys both cameras.
 */
using UnityEngine;

public class StereoTVCameras : MonoBehaviour
{
	public Camera LeftCamera;
	public Camera RightCamera;
	
	public CameraRenderTexture LeftTextureScript;
	public CameraRenderTexture RightTextureScript;
	
	public RenderTexture LeftTexture;
	public RenderTexture RightTexture;
	
	public void Init()
	{
		RenderTexture externalTexture = ExternalScreenManager.externalTexture;
		
		LeftCamera = new GameObject("LeftStereoTV").AddComponent<Camera>();
		LeftCamera.gameObject.transform.parent = this.gameObject.transform.parent;

		LeftTexture = new RenderTexture(externalTexture.width, externalTexture.height, 24, RenderTextureFormat.Default);
		
		// The viewport covers the left half of the target; the right camera starts at x 0.5.
		LeftCamera.rect = new Rect(0,0,0.5f,1);
		LeftCamera.clearFlags = CameraClearFlags.SolidColor;
		LeftCamera.backgroundColor = Color.black;
		
		LeftCamera.targetTexture = ExternalScreenManager.externalTexture;
		
		// Depth 18.5 makes this camera render before the right one at 99.5.
		LeftCamera.depth = 18.5f;
		LeftCamera.depthTextureMode = DepthTextureMode.None;
		
		// A culling mask of 0 draws no scene layers, so the camera itself only clears its half to
		// black.
		LeftCamera.cullingMask = 0;
		
		LeftTextureScript = LeftCamera.gameObject.AddComponent<CameraRenderTexture>();

		LeftTextureScript.activeTexture = LeftTexture;
		
		
		RightCamera = new GameObject("RightStereoTV").AddComponent<Camera>();
		RightCamera.gameObject.transform.parent = this.gameObject.transform.parent;

		RightTexture = new RenderTexture(externalTexture.width, externalTexture.height, 24, RenderTextureFormat.Default);
		
		RightCamera.rect = new Rect(0.5f,0,0.5f,1);
		RightCamera.clearFlags = CameraClearFlags.SolidColor;
		RightCamera.backgroundColor = Color.black;
		
		RightCamera.targetTexture = ExternalScreenManager.externalTexture;
		
		RightCamera.depth = 99.5f;
		RightCamera.depthTextureMode = DepthTextureMode.None;
		
		RightCamera.cullingMask = 0;
		
		RightTextureScript = RightCamera.gameObject.AddComponent<CameraRenderTexture>();

		RightTextureScript.activeTexture = RightTexture;
	}
	
	public void Cleanup()
	{
		// Cleanup expects Init to have run, since both textures are used without a null check;
		// each is released before it is destroyed.
		LeftTexture.Release();
		RightTexture.Release();
		Destroy(LeftTexture);
		Destroy(RightTexture);
		
		if (null != LeftCamera)
		{
			LeftCamera.enabled = false;
			Destroy(LeftCamera.gameObject);
		}
		
		if (null != RightCamera)
		{
			RightCamera.enabled = false;
			Destroy(RightCamera.gameObject);
		}
	}
}
