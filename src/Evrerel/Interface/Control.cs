using UnityEngine;

namespace Evrerel.Interface
{
	/// <summary>
	/// Base of every interface element. A control has a design size in points, an anchor per axis
	/// and borders in points from the min (left, bottom) and max (right, top) sides of its parent's
	/// area: MIN_SIDE and MAX_SIDE keep the design size at that side, CENTER centres it between the
	/// borders, BOTH_SIDE stretches it between them. Layout places it in pixels (PixelScale pixels
	/// per point) around its parent's centre; a control with no parent control fills the screen
	/// (less its borders) and is not moved. MouseManager sends it touches when MouseControl is set
	/// and its screen rectangle is hit.
	/// </summary>
	public class Control : MonoBehaviour
	{
		public enum anchor
		{
			MIN_SIDE,
			MAX_SIDE,
			CENTER,
			BOTH_SIDE,
			LEFT = MIN_SIDE,
			RIGHT = MAX_SIDE,
			BOTTOM = MIN_SIDE,
			TOP = MAX_SIDE,
		}

		/// <summary>Anchor[0] is the horizontal anchor, Anchor[1] the vertical one.</summary>
		public anchor[] Anchor = new anchor[] { anchor.CENTER, anchor.CENTER };

		public Vector2 DesignSize;
		public Vector2 BorderMin;
		public Vector2 BorderMax;

		/// <summary>Own opacity; the drawn opacity is the product with the parents' (WorldAlpha).</summary>
		public float alpha = 1;

		[SerializeField]
		bool mouseControl;

		public bool MouseControl
		{
			get { return mouseControl; }
			set { mouseControl = value; }
		}

		/// <summary>Size given by the last layout, in pixels.</summary>
		public Vector2 size { get; private set; }

		/// <summary>Opacity after the last layout: alpha times the parents' opacity.</summary>
		public float WorldAlpha { get; private set; } = 1;

		Rect screenRect;

		public virtual void Awake()
		{
		}

		protected void OnEnable()
		{
			MouseManager.Register(this);
			OnEnableImplEvrerel();
		}

		protected void OnDisable()
		{
			MouseManager.Unregister(this);
			OnDisableImplEvrerel();
		}

		public virtual void OnEnableImplEvrerel()
		{
		}

		public virtual void OnDisableImplEvrerel()
		{
		}

		/// <summary>Pixels per point on this screen.</summary>
		public float PixelScale
		{
			get { return ScreenPixelScale; }
		}

		/// <summary>Whole pixels per point: one per 160 dpi, at least one.</summary>
		public static float ScreenPixelScale
		{
			get { return Mathf.Max(1f, Mathf.Floor(Screen.dpi / 160f)); }
		}

		/// <summary>The nearest control above this one in the hierarchy, or null.</summary>
		public Control parent
		{
			get
			{
				for (Transform t = transform.parent; t != null; t = t.parent)
				{
					Control c = t.GetComponent<Control>();
					if (c != null)
						return c;
				}
				return null;
			}
		}

		public void SetActive(bool active)
		{
			gameObject.SetActive(active);
		}

		public T GetChild<T>(string path, bool logIfMissing = true) where T : Component
		{
			Transform child = transform.Find(path);
			T result = child != null ? child.GetComponent<T>() : null;
			if (result == null && logIfMissing)
				Debug.Log("Control " + name + ": no " + typeof(T).Name + " at " + path);
			return result;
		}

		/// <summary>The control on the given transform.</summary>
		public Control GetComponent(Transform t)
		{
			return t.GetComponent<Control>();
		}

		/// <summary>Rounds a length in points to a whole number of pixels.</summary>
		public float WholePixel(float v)
		{
			return Mathf.Round(v * PixelScale) / PixelScale;
		}

		/// <summary>Rounds a length in points up to an even number of pixels, so it centres on a pixel.</summary>
		public float EvenSize(float v)
		{
			return Mathf.Ceil(v * PixelScale / 2f) * 2f / PixelScale;
		}

		/// <summary>The size this control gets inside the given parent control (the screen when null).</summary>
		public Vector2 expected_size(Control within)
		{
			Vector2 area = within != null ? within.size / PixelScale : ScreenSize();
			return new Vector2(AxisSize(0, area.x, within == null), AxisSize(1, area.y, within == null));
		}

		Vector2 ScreenSize()
		{
			return new Vector2(Screen.width, Screen.height) / PixelScale;
		}

		anchor AxisAnchor(int axis, bool root)
		{
			// A control with no parent control always stretches over the screen.
			if (root)
				return anchor.BOTH_SIDE;
			return Anchor != null && Anchor.Length > axis ? Anchor[axis] : anchor.CENTER;
		}

		float AxisSize(int axis, float area, bool root)
		{
			if (AxisAnchor(axis, root) == anchor.BOTH_SIDE)
				return area - BorderMin[axis] - BorderMax[axis];
			return DesignSize[axis];
		}

		/// <summary>Offset of this control's centre from the centre of an area, in points.</summary>
		float AxisCenter(int axis, float area, float s, bool root)
		{
			switch (AxisAnchor(axis, root))
			{
				case anchor.MIN_SIDE:
				case anchor.BOTH_SIDE:
					return -area / 2 + BorderMin[axis] + s / 2;
				case anchor.MAX_SIDE:
					return area / 2 - BorderMax[axis] - s / 2;
				default:
					return (BorderMin[axis] - BorderMax[axis]) / 2;
			}
		}

		/// <summary>
		/// Lays this control out inside the area of the given control (its parent control when
		/// null, the screen when it has none), calls OnLayout, then lays out its child controls.
		/// </summary>
		public void Layout(Control within = null)
		{
			if (within == null)
				within = parent;

			Vector2 area;
			Rect areaRect;
			if (within != null)
			{
				area = within.size / PixelScale;
				areaRect = within.screenRect;
				WorldAlpha = alpha * within.WorldAlpha;
			}
			else
			{
				area = ScreenSize();
				areaRect = new Rect(0, 0, Screen.width, Screen.height);
				WorldAlpha = alpha;
			}

			Place(within, area, areaRect);
			Vector2 designBefore = DesignSize;
			Vector2 bordersBefore = BorderMin + BorderMax;
			OnLayout();
			// OnLayout may size the control itself; place it again so the change shows at once.
			if (DesignSize != designBefore || BorderMin + BorderMax != bordersBefore)
				Place(within, area, areaRect);

			LayoutChildren(transform);
		}

		void Place(Control within, Vector2 area, Rect areaRect)
		{
			bool root = within == null;
			Vector2 s = new Vector2(AxisSize(0, area.x, root), AxisSize(1, area.y, root));
			Vector2 c = new Vector2(AxisCenter(0, area.x, s.x, root), AxisCenter(1, area.y, s.y, root));
			size = s * PixelScale;

			// A control with no parent control stays where it is and covers the screen area.
			if (within != null)
			{
				Vector3 p = within.transform.position;
				transform.position = new Vector3(p.x + c.x * PixelScale, p.y + c.y * PixelScale, transform.position.z);
			}

			Vector2 pixelSize = s * PixelScale;
			Camera cam = within != null ? RenderingCamera() : null;
			if (cam != null)
			{
				Vector3 a = cam.WorldToScreenPoint(transform.position - new Vector3(pixelSize.x, pixelSize.y, 0) / 2);
				Vector3 b = cam.WorldToScreenPoint(transform.position + new Vector3(pixelSize.x, pixelSize.y, 0) / 2);
				screenRect = new Rect(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y), Mathf.Abs(b.x - a.x), Mathf.Abs(b.y - a.y));
			}
			else
			{
				screenRect = new Rect(areaRect.center + c * PixelScale - pixelSize / 2, pixelSize);
			}
		}

		void LayoutChildren(Transform t)
		{
			for (int i = 0; i < t.childCount; ++i)
			{
				Transform child = t.GetChild(i);
				if (!child.gameObject.activeSelf)
					continue;
				Control c = child.GetComponent<Control>();
				if (c != null)
					c.Layout(this);
				else
					LayoutChildren(child);
			}
		}

		/// <summary>
		/// The camera that draws this control: one on it or above it, else the deepest enabled
		/// camera (Camera.allCameras) whose culling mask holds its layer.
		/// </summary>
		public Camera RenderingCamera()
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				Camera c = t.GetComponent<Camera>();
				if (c != null)
					return c;
			}
			Camera best = null;
			foreach (Camera c in Camera.allCameras)
			{
				if ((c.cullingMask & (1 << gameObject.layer)) != 0 && (best == null || c.depth > best.depth))
					best = c;
			}
			return best;
		}

		/// <summary>Rectangle on the screen in pixels (origin bottom-left) from the last layout.</summary>
		public Rect ScreenRect
		{
			get { return screenRect; }
		}

		/// <summary>Drawn now: active, not fully transparent, laid out with some size on the screen.</summary>
		public bool Visible
		{
			get
			{
				return this != null && isActiveAndEnabled && WorldAlpha > 0 && screenRect.width > 0 && screenRect.height > 0
					&& screenRect.Overlaps(new Rect(0, 0, Screen.width, Screen.height));
			}
		}

		public virtual void OnLayout()
		{
		}

		public virtual void OnBegin(Vector2 pos)
		{
		}

		public virtual void OnClick(Vector2 clickPos)
		{
		}

		public virtual void OnMove(Vector2 pos, Vector2 deltaPos)
		{
		}

		public virtual void OnMove2(Vector2[] pos, Vector2[] deltaPos)
		{
		}

		public virtual void OnMoveRight(Vector2 pos, Vector2 delta)
		{
		}

		public virtual void OnSlide(Vector2 pos, Vector2 deltaPos, float deltaTime)
		{
		}

		public virtual void OnWheel(float dy)
		{
		}

		public virtual void OnEnd()
		{
		}
	}
}
