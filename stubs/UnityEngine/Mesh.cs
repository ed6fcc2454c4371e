// Stand-in for Unity's meshes (Mesh, MeshFilter, MeshRenderer): they keep the data the game gives
// them; nothing is drawn. Written from the game's calls, not Unity's code.
namespace UnityEngine
{
	public class Mesh : Object
	{
		Vector3[] vertices_ = new Vector3[0];
		int[] triangles_ = new int[0];
		Vector2[] uv_ = new Vector2[0];
		Color[] colors_ = new Color[0];

		// As in Unity, the arrays are copied in and out: later changes to the caller's array show
		// only when it is set again.
		public Vector3[] vertices { get { return (Vector3[])vertices_.Clone(); } set { vertices_ = (Vector3[])value.Clone(); } }
		public int[] triangles { get { return (int[])triangles_.Clone(); } set { triangles_ = (int[])value.Clone(); } }
		public Vector2[] uv { get { return (Vector2[])uv_.Clone(); } set { uv_ = (Vector2[])value.Clone(); } }
		public Color[] colors { get { return (Color[])colors_.Clone(); } set { colors_ = (Color[])value.Clone(); } }
		public void Clear() { vertices_ = new Vector3[0]; triangles_ = new int[0]; uv_ = new Vector2[0]; colors_ = new Color[0]; }
		/// <summary>Nothing is lit or culled here, so normals and bounds are not kept.</summary>
		public void RecalculateNormals() { }
		public void RecalculateBounds() { }
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }
	}

	public class MeshRenderer : Renderer
	{
		MeshRenderer owner;  // the renderer whose own copy the material is (an Instantiate copies it)

		/// <summary>The renderer's own material: on first use a copy of the shared one (or a new one), as in Unity.</summary>
		public new Material material
		{
			get { if (owner != this) { base.material = new Material(base.material); owner = this; } return base.material; }
			set { base.material = value; owner = this; }
		}
	}

	/// <summary>Vector3.Set, written as a by-ref extension beside the mesh code that uses it.</summary>
	public static class Vector3Extensions
	{
		public static void Set(this ref Vector3 v, float x, float y, float z) { v.x = x; v.y = y; v.z = z; }
	}
}
