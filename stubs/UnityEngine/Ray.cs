// Part of the engine stand-in (replaces UnityEngine's Ray, Plane and RaycastHit).
using System.Globalization;

namespace UnityEngine
{
	public struct Ray
	{
		private Vector3 _origin;
		private Vector3 _direction;

		public Ray(Vector3 origin, Vector3 direction)
		{
			_origin = origin;
			_direction = direction.normalized;
		}

		public Vector3 origin
		{
			get { return _origin; }
			set { _origin = value; }
		}

		public Vector3 direction
		{
			get { return _direction; }
			set { _direction = value.normalized; }
		}

		public Vector3 GetPoint(float distance)
		{
			return _origin + _direction * distance;
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "Origin: {0}, Dir: {1}", _origin, _direction);
		}
	}

	public struct Plane
	{
		public Vector3 normal;
		public float distance;

		public Plane(Vector3 inNormal, Vector3 inPoint)
		{
			normal = inNormal.normalized;
			distance = -Vector3.Dot(normal, inPoint);
		}

		public Plane(Vector3 inNormal, float d)
		{
			normal = inNormal.normalized;
			distance = d;
		}

		public bool Raycast(Ray ray, out float enter)
		{
			float vdot = Vector3.Dot(ray.direction, normal);
			float ndot = -Vector3.Dot(ray.origin, normal) - distance;
			if (Mathf.Approximately(vdot, 0f))
			{
				enter = 0f;
				return false;
			}
			enter = ndot / vdot;
			return enter > 0f;
		}
	}

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get; set; }
		/// <summary>
		/// The collider's own transform is returned; Unity returns the transform of the attached
		/// Rigidbody when there is one, and only otherwise the collider's.
		/// </summary>
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}
}
