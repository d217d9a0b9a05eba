/*
 * Projects world points with a perspective camera's matrices into pixel offsets from the screen
 * centre, sized by a second camera, plus a depth inside that camera's clip range. Call Calculate
 * before TransformPosition, because it caches the matrix and the depth coefficients.
 */
using UnityEngine;

public class ConvertWorldToScreen
{
   private Matrix4x4 worldToClip; 
   private float ac;
   private float bc;
   private float far;
   private float near;

   private Camera _projectionCamera;
   private Camera _orthographicCamera;

   public ConvertWorldToScreen(Camera projectionCamera, Camera orthographicCamera) {
      _projectionCamera = projectionCamera;
      _orthographicCamera = orthographicCamera;
   }

   public void Calculate()
   {
      Matrix4x4 W2Cm = _projectionCamera.worldToCameraMatrix;
      Matrix4x4 Pm = _projectionCamera.projectionMatrix;
      worldToClip = Pm * W2Cm;
      near = _orthographicCamera.nearClipPlane;
      far = _orthographicCamera.farClipPlane;
      // Remaps clip z from -1..1 to near..far: near 1 and far 101 give ac 50 and bc 51.
      ac = (far - near) *0.5f;
      bc = (far + near) *0.5f;
   }

   public Vector3 TransformPosition(Vector3 worldPosition)
   {
	   var viewportPoint = _projectionCamera.WorldToViewportPoint(worldPosition);
	   
      Vector3 screenPoint = worldToClip.MultiplyPoint(worldPosition);
      screenPoint.x = screenPoint.x * 0.5f * _orthographicCamera.pixelWidth;
      screenPoint.y = screenPoint.y * 0.5f *_orthographicCamera.pixelHeight;
	   // Points behind the perspective camera get depth -1.
	   if (viewportPoint.z < 0)
		   screenPoint.z = -1;
	   else {
		   screenPoint.z = ac * screenPoint.z + bc;
		   
		   var maxDist = far - near;
		   if (screenPoint.z > maxDist)
			   screenPoint.z = maxDist;
	   }

      return screenPoint;
   }
}
