// Part of the engine stand-in (replaces UnityEngine's rendering types): materials, shaders, textures, meshes, renderers,
// lights, colliders and the GL/Graphics/GUI calls hold values and draw nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
	public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Default = 7 }
	public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
	public enum TextureWrapMode { Repeat = 0, Clamp = 1 }
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public enum LightmapsMode { Single = 0, Dual = 1, Directional = 2 }

	public struct RenderBuffer { }

	public static class LightmapSettings
	{
		public static LightmapsMode lightmapsMode { get; set; }
	}

	public sealed class Shader : Object
	{
		static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
		static readonly HashSet<string> keywords = new HashSet<string>();
		static readonly Dictionary<string, object> globals = new Dictionary<string, object>();

		Shader() { }

		/// <summary>
		/// Any name yields a shader, made on first request and kept by name, whereas Unity returns
		/// null for a shader it cannot find.
		/// </summary>
		public static Shader Find(string name)
		{
			if (!shaders.TryGetValue(name, out Shader s))
				shaders[name] = s = new Shader { name = name };
			return s;
		}

		public static void EnableKeyword(string keyword) { keywords.Add(keyword); }
		public static void DisableKeyword(string keyword) { keywords.Remove(keyword); }
		public static void SetGlobalFloat(string name, float value) { globals[name] = value; }
		public static void SetGlobalTexture(string name, Texture value) { globals[name] = value; }
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> values = new Dictionary<string, object>();

		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			renderQueue = source.renderQueue;
			foreach (KeyValuePair<string, object> p in source.values)
				values[p.Key] = p.Value;
		}

		internal override Object CloneAsset() { return new Material(this) { name = name + "(Clone)" }; }

		public Shader shader { get; set; }
		public int renderQueue { get; set; } = 2000;
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
		public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }

		T Get<T>(string key, T fallback) { return values.TryGetValue(key, out object v) && v is T t ? t : fallback; }

		// True for a property that was set, and for the colour and main texture every shader here has.
		public bool HasProperty(string name) { return values.ContainsKey(name) || name == "_Color" || name == "_MainTex"; }
		public Color GetColor(string name) { return Get(name, Color.white); }
		public void SetColor(string name, Color value) { values[name] = value; }
		public float GetFloat(string name) { return Get(name, 0f); }
		public void SetFloat(string name, float value) { values[name] = value; }
		public void SetVector(string name, Vector4 value) { values[name] = value; }
		public Texture GetTexture(string name) { return Get<Texture>(name, null); }
		public void SetTexture(string name, Texture value) { values[name] = value; }
		public Vector2 GetTextureOffset(string name) { return Get(name + "#offset", Vector2.zero); }
		public void SetTextureOffset(string name, Vector2 value) { values[name + "#offset"] = value; }
		public Vector2 GetTextureScale(string name) { return Get(name + "#scale", Vector2.one); }
		public void SetTextureScale(string name, Vector2 value) { values[name + "#scale"] = value; }
		public bool SetPass(int pass) { return true; }
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
		public TextureWrapMode wrapMode { get; set; }
		/// <summary>
		/// The object's instance ID is returned as the pointer, whereas Unity returns a handle to
		/// the texture in the graphics API.
		/// </summary>
		public IntPtr GetNativeTexturePtr() { return new IntPtr(GetInstanceID()); }
	}

	public sealed class Texture2D : Texture
	{
		public TextureFormat format { get; private set; }

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
		{
			this.width = width;
			this.height = height;
			format = textureFormat;
		}

		public void Apply() { }
		/// <summary>
		/// Copies nothing, unlike Unity, which reads pixels from the active render target into the
		/// texture, so EncodeToPNG still gives a blank picture afterwards.
		/// </summary>
		public void ReadPixels(Rect source, int destX, int destY) { }

		// A valid PNG of a blank (black) picture of the texture's size.
		public byte[] EncodeToPNG()
		{
			var raw = new MemoryStream();
			using (var z = new ZLibStream(raw, CompressionLevel.Fastest, true))
			{
				var row = new byte[1 + width * 4];
				for (int y = 0; y < height; y++)
					z.Write(row, 0, row.Length);
			}
			var png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			var header = new List<byte>();
			header.AddRange(BigEndian(width));
			header.AddRange(BigEndian(height));
			header.AddRange(new byte[] { 8, 6, 0, 0, 0 });
			Chunk(png, "IHDR", header.ToArray());
			Chunk(png, "IDAT", raw.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static byte[] BigEndian(int v) { return new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }; }

		static void Chunk(Stream s, string type, byte[] data)
		{
			byte[] body = type.Select(c => (byte)c).Concat(data).ToArray();
			uint crc = 0xFFFFFFFF;
			foreach (byte b in body)
			{
				crc ^= b;
				for (int k = 0; k < 8; k++)
					crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			s.Write(BigEndian(data.Length), 0, 4);
			s.Write(body, 0, body.Length);
			s.Write(BigEndian((int)~crc), 0, 4);
		}
	}

	public sealed class RenderTexture : Texture
	{
		public static RenderTexture active { get; set; }
		public int depth { get; set; }
		public RenderTextureFormat format { get; set; }
		public RenderBuffer colorBuffer { get { return new RenderBuffer(); } }
		public RenderBuffer depthBuffer { get { return new RenderBuffer(); } }

		public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
		{
			this.width = width;
			this.height = height;
			this.depth = depth;
			this.format = format;
		}

		/// <summary>
		/// Each call makes a new texture and ReleaseTemporary does nothing, whereas Unity hands out
		/// textures from a pool and takes them back on release.
		/// </summary>
		public static RenderTexture GetTemporary(int width, int height, int depthBuffer) { return new RenderTexture(width, height, depthBuffer); }
		public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format) { return new RenderTexture(width, height, depthBuffer, format); }
		public static void ReleaseTemporary(RenderTexture temp) { }
		public bool Create() { return true; }
		public void Release() { }
		public void DiscardContents() { }
		public void DiscardContents(bool discardColor, bool discardDepth) { }
		public void MarkRestoreExpected() { }
	}

	public sealed class Mesh : Object
	{
		Vector3[] vertexArray = new Vector3[0];

		public Vector3[] vertices
		{
			get { return (Vector3[])vertexArray.Clone(); }
			set
			{
				vertexArray = (Vector3[])value.Clone();
				RecalculateBounds();
			}
		}
		/// <summary>
		/// These arrays are returned and stored as the very same array objects, so a caller's later
		/// edits reach the mesh; Unity copies them on every get and set. Only vertices is copied
		/// here.
		/// </summary>
		public int[] triangles { get; set; } = new int[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public Vector2[] uv2 { get; set; } = new Vector2[0];
		public Color[] colors { get; set; } = new Color[0];
		public Vector3[] normals { get; set; } = new Vector3[0];
		public Bounds bounds { get; set; }

		public void Clear()
		{
			vertexArray = new Vector3[0];
			triangles = new int[0];
			uv = uv2 = new Vector2[0];
			colors = new Color[0];
			normals = new Vector3[0];
			bounds = new Bounds();
		}

		public void RecalculateBounds()
		{
			var b = new Bounds();
			if (vertexArray.Length > 0)
				b.SetMinMax(vertexArray.Aggregate(Vector3.Min), vertexArray.Aggregate(Vector3.Max));
			bounds = b;
		}
	}

	public sealed class MeshFilter : Component
	{
		bool ownMesh;

		[field: SerializeField] public Mesh sharedMesh { get; set; }

		// Unity's rule: the first read makes a copy of the shared mesh that belongs to this filter.
		public Mesh mesh
		{
			get
			{
				if (!ownMesh || sharedMesh == null)
				{
					var copy = new Mesh();
					if (sharedMesh != null)
					{
						copy.vertices = sharedMesh.vertices;
						copy.triangles = sharedMesh.triangles;
						copy.uv = sharedMesh.uv;
						copy.uv2 = sharedMesh.uv2;
						copy.colors = sharedMesh.colors;
						copy.normals = sharedMesh.normals;
						copy.name = sharedMesh.name + " Instance";
					}
					sharedMesh = copy;
					ownMesh = true;
				}
				return sharedMesh;
			}
			set
			{
				sharedMesh = value;
				ownMesh = true;
			}
		}
	}

	public class Renderer : Component
	{
		[SerializeField] Material[] m_Materials = new Material[0];
		bool[] owned = new bool[0];

		[field: SerializeField] public bool enabled { get; set; } = true;
		/// <summary>
		/// True whenever the renderer is enabled and its object is active in the hierarchy; Unity
		/// instead reports whether any camera currently sees the renderer.
		/// </summary>
		public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }

		public Material sharedMaterial
		{
			get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
			set
			{
				Material[] list = m_Materials.Length == 0 ? new Material[1] : sharedMaterials;
				list[0] = value;
				sharedMaterials = list;
			}
		}
		public Material[] sharedMaterials
		{
			get { return (Material[])m_Materials.Clone(); }
			set
			{
				m_Materials = (Material[])value.Clone();
				owned = new bool[value.Length];
			}
		}

		// Unity's rule: reading material(s) gives copies that belong to this renderer, made once.
		public Material material
		{
			get { Own(); return m_Materials.Length > 0 ? m_Materials[0] : null; }
			set
			{
				sharedMaterial = value;
				owned[0] = true;
			}
		}
		void Own()
		{
			if (owned.Length != m_Materials.Length)
				owned = new bool[m_Materials.Length];
			for (int i = 0; i < m_Materials.Length; i++)
			{
				if (!owned[i] && m_Materials[i] != null)
					m_Materials[i] = new Material(m_Materials[i]) { name = m_Materials[i].name + " (Instance)" };
				owned[i] = true;
			}
		}

		public Material[] materials
		{
			get
			{
				Own();
				return (Material[])m_Materials.Clone();
			}
			set
			{
				sharedMaterials = value;
				owned = value.Select(m => true).ToArray();
			}
		}

		// World box of the mesh (or text, or a unit cube) through the transform.
		public Bounds bounds
		{
			get
			{
				MeshFilter filter = GetComponent<MeshFilter>();
				TextMesh text = GetComponent<TextMesh>();
				Bounds local = filter != null && filter.sharedMesh != null ? filter.sharedMesh.bounds
					: text != null ? text.LocalBounds() : new Bounds(Vector3.zero, Vector3.one);
				Vector3 min = Vector3.one * float.MaxValue, max = Vector3.one * float.MinValue;
				for (int i = 0; i < 8; i++)
				{
					Vector3 e = local.extents;
					Vector3 p = transform.TransformPoint(local.center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z));
					min = Vector3.Min(min, p);
					max = Vector3.Max(max, p);
				}
				var b = new Bounds();
				b.SetMinMax(min, max);
				return b;
			}
		}
	}

	public class MeshRenderer : Renderer { }
	public class ParticleRenderer : Renderer { }

	public class ParticleEmitter : Component
	{
		[field: SerializeField] public bool enabled { get; set; } = true;
		[field: SerializeField] public float minSize { get; set; } = 0.1f;
		[field: SerializeField] public float maxSize { get; set; } = 0.1f;
		[field: SerializeField] public Vector3 worldVelocity { get; set; }
	}

	public sealed class TextMesh : Component
	{
		[field: SerializeField] public string text { get; set; } = "";
		[field: SerializeField] public Color color { get; set; } = Color.white;
		[field: SerializeField] public int fontSize { get; set; }
		[field: SerializeField] public float characterSize { get; set; } = 1f;
		[field: SerializeField] public TextAnchor anchor { get; set; }

		// Glyphs taken as half an em wide; an em is a tenth of the font size (13 when 0) times the character size.
		internal Bounds LocalBounds()
		{
			string[] lines = (text ?? "").Split('\n');
			float em = characterSize * (fontSize == 0 ? 13 : fontSize) / 10f;
			return new Bounds(Vector3.zero, new Vector3(lines.Max(l => l.Length) * em * 0.5f, lines.Length * em, 0f));
		}
	}

	public sealed class AudioClip : Object { }

	// A placeholder clip has no length, so only a looping source keeps playing.
	public sealed class AudioSource : Behaviour
	{
		bool playing;

		[field: SerializeField] public AudioClip clip { get; set; }
		[field: SerializeField] public bool loop { get; set; }
		public bool isPlaying { get { return playing && loop && clip != null; } }
		public void Play() { playing = true; }
		public void Stop() { playing = false; }
		/// <summary>
		/// Plays nothing and leaves isPlaying unchanged, unlike Unity, which plays the clip once
		/// alongside whatever the source is playing.
		/// </summary>
		public void PlayOneShot(AudioClip clip) { }
	}

	public sealed class Light : Behaviour
	{
		[field: SerializeField] public Color color { get; set; } = Color.white;
		[field: SerializeField] public float intensity { get; set; } = 1f;
	}

	public sealed class GUITexture : Behaviour
	{
		[field: SerializeField] public Color color { get; set; } = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		[field: SerializeField] public Texture texture { get; set; }
	}

	// Without a shape of its own a collider is the unit sphere of Unity's sphere mesh (radius 0.5).
	public class Collider : Component
	{
		[field: SerializeField] public bool enabled { get; set; } = true;
		internal virtual Vector3 Center { get { return Vector3.zero; } }
		internal virtual float Radius { get { return 0.5f; } }

		public Bounds bounds
		{
			get
			{
				float r = WorldRadius();
				return new Bounds(transform.TransformPoint(Center), Vector3.one * (2f * r));
			}
		}

		float WorldRadius()
		{
			Vector3 s = transform.lossyScale;
			return Radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
		}

		// A ray that starts inside the collider does not hit it, as in the physics engine.
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			Vector3 c = transform.TransformPoint(Center), d = ray.direction, o = ray.origin - c;
			float r = WorldRadius(), b = Vector3.Dot(o, d), q = o.sqrMagnitude - r * r, disc = b * b - q;
			if (!enabled || q <= 0f || b > 0f || disc < 0f)
				return false;
			float t = -b - Mathf.Sqrt(disc);
			if (t > maxDistance)
				return false;
			hitInfo.point = ray.GetPoint(t);
			hitInfo.normal = (hitInfo.point - c).normalized;
			hitInfo.distance = t;
			hitInfo.collider = this;
			return true;
		}
	}

	public class SphereCollider : Collider
	{
		[field: SerializeField] public Vector3 center { get; set; }
		[field: SerializeField] public float radius { get; set; } = 0.5f;
		internal override Vector3 Center { get { return center; } }
		internal override float Radius { get { return radius; } }
	}

	public static class GL
	{
		public const int QUADS = 7;
		public static void Begin(int mode) { }
		public static void End() { }
		public static void Vertex3(float x, float y, float z) { }
		public static void TexCoord2(float x, float y) { }
		public static void PushMatrix() { }
		public static void PopMatrix() { }
		public static void LoadPixelMatrix(float left, float right, float bottom, float top) { }
		public static void Viewport(Rect pixelRect) { }
		public static void IssuePluginEvent(IntPtr callback, int eventID) { }
	}

	public static class Graphics
	{
		public static void Blit(Texture source, RenderTexture dest) { }
		public static void Blit(Texture source, RenderTexture dest, Material mat) { }
		public static void Blit(Texture source, RenderTexture dest, Material mat, int pass) { }
		public static void BlitMultiTap(Texture source, RenderTexture dest, Material mat, params Vector2[] offsets) { }
		public static void SetRenderTarget(RenderBuffer colorBuffer, RenderBuffer depthBuffer) { }
	}

	public static class GUI
	{
		public static Color color { get; set; } = Color.white;
		public static void Box(Rect position, string text) { }
	}
}
