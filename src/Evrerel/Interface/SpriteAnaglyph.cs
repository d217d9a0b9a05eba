using UnityEngine;
namespace Evrerel.Interface
{
	/// <summary>
	/// The SpriteAnaglyph class
	/// </summary>
	public class SpriteAnaglyph : Sprite
	{
		public SpriteAnaglyph()
		{
		}
		
		/// <summary>
		/// Updates the sprite mesh
		/// </summary>
		public override void UpdateMesh() //override method from Sprite class. Updates mesh.
		{
			// ScaledUVSize gives the texture size that every UV coordinate below is divided by.
			Vector2 texsize = ScaledUVSize();
			float texw = texsize.x;
			float texh = texsize.y;
			// A zero width or height would divide by zero in the UV maths below, so the previous
			// mesh is kept.
			if( texw==0.0f || texh==0.0f )
				return;
			if(meshFilter==null){
				Debug.Log("sprite:"+gameObject.name+" meshFilter is null");
				return;
			}//If there is no MeshFilter then return.
			
			Mesh m = meshFilter.mesh;
			
			float uv_l = uv_left;
			float uv_t = uv_height+uv_top;
			float uv_r = uv_left +uv_width;
			float uv_b = uv_top;
			
			float hw = 0.5f*size.x;
			float hh = 0.5f*size.y;//divides half of the size.x and y (width and height) into hw and hh float variables
			
			// The quad is centred on the origin. For size (4, 2) the corners run from (-2, -1) to
			// (2, 1).
			m.vertices  = new Vector3[]{
				new Vector3( -hw, -hh ), new Vector3( -hw, hh ),
				new Vector3( hw, -hh ), new Vector3(hw, hh ),
			};
			// The 1 - v turns the top-down pixel offsets into Unity's bottom-up UV space.
			m.uv  = new Vector2[]{
				new Vector2(uv_l*uvScale/texw, 1.0f-uv_t*uvScale/texh ), new Vector2( uv_l*uvScale/texw, 1.0f-uv_b*uvScale/texh), 
				new Vector2( uv_r*uvScale/texw, 1.0f-uv_t*uvScale/texh ), new Vector2( uv_r*uvScale/texw, 1.0f-uv_b*uvScale/texh ), 
			};
			// All four vertices carry the same pair in the second UV set: the sprite's left and
			// right U edges.
			m.uv2  = new Vector2[]{ // anaglyph
				new Vector2( uv_l*uvScale/texw, (uv_left+uv_width)*uvScale/texw ), new Vector2( uv_l*uvScale/texw, (uv_left+uv_width)*uvScale/texw),
				new Vector2( uv_l*uvScale/texw, (uv_left+uv_width)*uvScale/texw ), new Vector2( uv_l*uvScale/texw, (uv_left+uv_width)*uvScale/texw ), 
			};
			// Two triangles share the edge between vertices 1 and 2 and together cover the quad.
			m.triangles = new int[]{0,1,2,2,1,3,};//Triangle map disposition
			
			
			m.RecalculateBounds();//"Recalculate the bounding volume of the mesh from the vertices. This might be useful if you modified the mesh vertices and you wish to update the bounds according to this vertices new positions." - Unity Docs.
		}
	}
}
