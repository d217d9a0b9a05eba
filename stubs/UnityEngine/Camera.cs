// Part of the engine stand-in (replaces UnityEngine's Camera): real projection maths; it renders nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

	[Flags]
	public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2 }

	public class Camera : Behaviour
	{
		float? customAspect;
		Matrix4x4? customProjection, customView;

		[field: SerializeField] public float fieldOfView { get; set; } = 60f;
		[field: SerializeField] public float nearClipPlane { get; set; } = 0.3f;
		[field: SerializeField] public float farClipPlane { get; set; } = 1000f;
		[field: SerializeField] public bool orthographic { get; set; }
		[field: SerializeField] public float orthographicSize { get; set; } = 5f;
		[field: SerializeField] public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
		[field: SerializeField] public float depth { get; set; }
		[field: SerializeField] public int cullingMask { get; set; } = -1;
		[field: SerializeField] public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		[field: SerializeField] public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
		[field: SerializeField] public RenderTexture targetTexture { get; set; }
		[field: SerializeField] public DepthTextureMode depthTextureMode { get; set; }

		static IEnumerable<Camera> Enabled() { return Player.behaviours.OfType<Camera>().Where(c => c && c.isActiveAndEnabled); }
		public static Camera[] allCameras { get { return Enabled().ToArray(); } }

		public Rect pixelRect
		{
			get
			{
				float w = targetTexture ? targetTexture.width : Screen.width, h = targetTexture ? targetTexture.height : Screen.height;
				Rect r = rect;
				return new Rect(r.x * w, r.y * h, r.width * w, r.height * h);
			}
		}
		public int pixelWidth { get { return (int)pixelRect.width; } }
		public int pixelHeight { get { return (int)pixelRect.height; } }
		public float aspect
		{
			get { return customAspect ?? (pixelRect.height == 0f ? 1f : pixelRect.width / pixelRect.height); }
			set { customAspect = value; }
		}
		public void ResetAspect() { customAspect = null; }

		public Matrix4x4 projectionMatrix
		{
			get
			{
				float s = orthographicSize;
				return customProjection ?? (orthographic ? Matrix4x4.Ortho(-s * aspect, s * aspect, -s, s, nearClipPlane, farClipPlane)
					: Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane));
			}
			set { customProjection = value; }
		}
		public void ResetProjectionMatrix() { customProjection = null; }

		// Unity's convention: the inverse of the camera's position and rotation, with view-space Z flipped so the camera looks down -Z.
		public Matrix4x4 worldToCameraMatrix
		{
			get
			{
				if (customView.HasValue)
					return customView.Value;
				Matrix4x4 m = Matrix4x4.TRS(Vector3.zero, Quaternion.Inverse(transform.rotation), Vector3.one) * Matrix4x4.TRS(-transform.position, Quaternion.identity, Vector3.one);
				for (int c = 0; c < 4; c++)
					m[2, c] = -m[2, c];
				return m;
			}
			set { customView = value; }
		}
		public void ResetWorldToCameraMatrix() { customView = null; }

		Vector3 ToView(Vector3 p)
		{
			if (customView.HasValue)
				return customView.Value.MultiplyPoint3x4(p);
			Vector3 v = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			return new Vector3(v.x, v.y, -v.z);
		}

		Vector3 FromView(Vector3 v, bool point)
		{
			if (customView.HasValue)
				return point ? customView.Value.inverse.MultiplyPoint3x4(v) : customView.Value.inverse.MultiplyVector(v);
			Vector3 d = transform.rotation * new Vector3(v.x, v.y, -v.z);
			return point ? transform.position + d : d;
		}

		// The view-space point at a viewport position, viewport.z world units in front of the camera.
		Vector3 ViewAt(Vector3 viewport)
		{
			Matrix4x4 p = projectionMatrix;
			Vector3 near = p.inverse.MultiplyPoint(new Vector3(viewport.x * 2f - 1f, viewport.y * 2f - 1f, -1f));
			if (p.m32 == 0f && p.m33 == 1f)
				return new Vector3(near.x, near.y, -viewport.z);
			return near * (viewport.z / -near.z);
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 v = ToView(position);
			Vector3 ndc = projectionMatrix.MultiplyPoint(v);
			return new Vector3((ndc.x + 1f) * 0.5f, (ndc.y + 1f) * 0.5f, -v.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 position) { return FromView(ViewAt(position), true); }
		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			Rect r = pixelRect;
			return new Vector3((position.x - r.x) / r.width, (position.y - r.y) / r.height, position.z);
		}
		public Vector3 ViewportToScreenPoint(Vector3 position)
		{
			Rect r = pixelRect;
			return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }
		public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }
		public Ray ViewportPointToRay(Vector3 position)
		{
			Vector3 a = ViewAt(new Vector3(position.x, position.y, nearClipPlane)), b = ViewAt(new Vector3(position.x, position.y, nearClipPlane + 1f));
			return new Ray(FromView(a, true), FromView(b - a, false));
		}
		public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }

		// Takes the other camera's settings, position, rotation and layer.
		public void CopyFrom(Camera other)
		{
			foreach (FieldInfo f in typeof(Camera).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				f.SetValue(this, f.GetValue(other));
			transform.position = other.transform.position;
			transform.rotation = other.transform.rotation;
			gameObject.layer = other.gameObject.layer;
		}

		/// <summary>
		/// Empty here, so nothing is drawn, whereas Unity renders the camera's view into its target
		/// when this is called.
		/// </summary>
		public void Render() { }
		/// <summary>
		/// Also empty; Unity renders once with the given replacement shader and tag.
		/// </summary>
		public void RenderWithShader(Shader shader, string replacementTag) { }
		/// <summary>
		/// Ignores both buffers, whereas in Unity the camera then renders into them.
		/// </summary>
		public void SetTargetBuffers(RenderBuffer colorBuffer, RenderBuffer depthBuffer) { }
	}
}
