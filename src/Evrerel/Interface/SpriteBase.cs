using UnityEngine;

namespace Evrerel.Interface
{
	/// <summary>
	/// A control drawn as a textured mesh. The uv_* rectangle is the sprite's part of the texture,
	/// in points from the texture's top-left corner; uvScale is the texture's pixels per point.
	/// The mesh is rebuilt when the laid-out size changes, the colour is set on every layout.
	/// </summary>
	public class SpriteBase : Colored
	{
		public float uv_left;
		public float uv_top;
		public float uv_width;
		public float uv_height;
		public float uvScale = 1;

		public MeshFilter meshFilter { get; private set; }
		public MeshRenderer meshRenderer { get; private set; }

		Vector2 meshSize = new Vector2(-1, -1);

		public override void Awake()
		{
			base.Awake();
			meshFilter = GetComponent<MeshFilter>();
			meshRenderer = GetComponent<MeshRenderer>();
		}

		/// <summary>Size of the sprite's texture in its pixels, zero without a texture.</summary>
		public Vector2 ScaledUVSize()
		{
			if (meshRenderer == null || meshRenderer.sharedMaterial == null || meshRenderer.sharedMaterial.mainTexture == null)
				return Vector2.zero;
			Texture t = meshRenderer.sharedMaterial.mainTexture;
			return new Vector2(t.width, t.height);
		}

		public override void OnLayout()
		{
			base.OnLayout();
			if (size != meshSize)
			{
				meshSize = size;
				UpdateMesh();
			}
			UpdateColors();
		}

		public virtual void UpdateMesh()
		{
		}

		public void UpdateColors()
		{
			if (meshFilter == null || meshFilter.mesh == null)
				return;
			Color[] colors = new Color[meshFilter.mesh.vertices.Length];
			Color color = DrawColor;
			for (int i = 0; i < colors.Length; ++i)
				colors[i] = color;
			meshFilter.mesh.colors = colors;
		}
	}
}
