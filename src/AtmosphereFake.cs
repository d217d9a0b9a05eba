/*
 * Each frame while its renderer is visible, places and scales this object on the camera side of
 * TargetObject to match the target's outline as seen from MainCamera.
 */
using UnityEngine;

public class AtmosphereFake : MonoBehaviour {
	public Transform TargetObject;
	public Camera MainCamera;

	public bool _isVisible;

	void OnBecameVisible() {
		_isVisible = true;
	}

	void OnBecameInvisible() {
		_isVisible = false;
	}

	void Update() {
		if (!_isVisible)
			return;
		Vector3 dir = TargetObject.position - MainCamera.transform.position;

		float atmRadius = TargetObject.localScale.x;
		float atmThickness = atmRadius * 0.2f;
		float distance = dir.magnitude;

		float planetRadiusSqr = atmRadius * atmRadius;
		// R²/d is how far from the target centre the circle of tangent points lies. For R=10 and
		// d=20 that is 5, the tangent radius is √75≈8.66, and with thickness 2 the radius becomes
		// 8.66·13/15≈7.51.
		float distToTangentPoint = planetRadiusSqr / distance;

		float tangentRadius = Mathf.Sqrt(planetRadiusSqr - distToTangentPoint * distToTangentPoint);
		float distanceFromPlane = distance - distToTangentPoint;
		float radius = tangentRadius * (distanceFromPlane - atmThickness) / distanceFromPlane;
		Vector3 shift = (-dir.normalized) * (distToTangentPoint + atmThickness);

		transform.localScale = new Vector3(radius, radius, radius);
		transform.position = TargetObject.position + shift;
		transform.rotation = Quaternion.LookRotation(dir) * Quaternion.AngleAxis(90, Vector3.right);
	}
}
