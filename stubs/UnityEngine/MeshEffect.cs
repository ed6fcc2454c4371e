// Stand-in for Unity's UI mesh effects (UIVertex, VertexHelper, BaseMeshEffect, Shadow, Outline)
// and the way a Graphic's mesh is built for drawing (Graphic.drawnVertices in UI.cs). Nothing is
// drawn; the built vertices are kept. Written from the game's calls, not Unity's code.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct UIVertex
	{
		public Vector3 position;
		public Color32 color;
		public Vector2 uv0;
	}

	/// <summary>The editor's component menu entry; no effect here.</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
}

namespace UnityEngine.UI
{
	using UnityEngine.EventSystems;

	/// <summary>A mesh held as vertices and triangle indices.</summary>
	public class VertexHelper
	{
		readonly List<UIVertex> verts = new List<UIVertex>();
		readonly List<int> indices = new List<int>();

		public void Clear() { verts.Clear(); indices.Clear(); }
		/// <summary>Fills the list (cleared first) with the triangles' vertices, three a triangle.</summary>
		public void GetUIVertexStream(List<UIVertex> stream)
		{
			stream.Clear();
			foreach (int i in indices) stream.Add(verts[i]);
		}
		/// <summary>Adds a list of triangles, three vertices each, as GetUIVertexStream gives them.</summary>
		public void AddUIVertexTriangleStream(List<UIVertex> stream)
		{
			foreach (UIVertex v in stream) { indices.Add(verts.Count); verts.Add(v); }
		}

		/// <summary>
		/// A graphic's mesh as Unity's canvas builds it: the rect as a quad (two triangles) in the
		/// graphic's colour, uv (0,0) to (1,1) (a Text's rect too, as one quad), then every mesh
		/// effect on the object in component order gets ModifyMesh (each checks IsActive itself).
		/// </summary>
		internal static List<UIVertex> Draw(Graphic g)
		{
			var vh = new VertexHelper();
			Rect r = g.rectTransform.rect;
			foreach (Vector2 uv in new[] { new Vector2(0, 0), new Vector2(0, 1), new Vector2(1, 1), new Vector2(1, 0) })
				vh.verts.Add(new UIVertex { position = new Vector3(r.x + uv.x * r.width, r.y + uv.y * r.height, 0), color = g.color, uv0 = uv });
			vh.indices.AddRange(new[] { 0, 1, 2, 2, 3, 0 });
			foreach (BaseMeshEffect e in g.GetComponents<BaseMeshEffect>()) e.ModifyMesh(vh);
			var stream = new List<UIVertex>();
			vh.GetUIVertexStream(stream);
			return stream;
		}
	}

	/// <summary>Changes the mesh of the Graphic beside it; enabling or disabling it marks that mesh for a rebuild.</summary>
	public abstract class BaseMeshEffect : UIBehaviour
	{
		public bool IsActive() { return isActiveAndEnabled; }
		protected Graphic graphic { get { return GetComponent<Graphic>(); } }
		public abstract void ModifyMesh(VertexHelper vh);
		void OnEnable() { Dirty(); }
		void OnDisable() { Dirty(); }
		void Dirty() { foreach (Graphic g in GetComponents<Graphic>()) g.SetVerticesDirty(); }
	}

	/// <summary>Shadow and Outline give ApplyShadow and their settings; their own ModifyMesh is left to the game's subclasses.</summary>
	public abstract class Shadow : BaseMeshEffect
	{
		public Color effectColor { get; set; } = new Color(0f, 0f, 0f, 0.5f);
		public Vector2 effectDistance { get; set; } = new Vector2(1f, -1f);

		/// <summary>
		/// Turns verts[start..end) into a shadow: each is first copied unchanged to the end of the list,
		/// then moved by (x, y) in place and given the colour, whose alpha is multiplied by the vertex's
		/// own (the graphic's alpha). So shadows come before the originals, which draw on top.
		/// </summary>
		protected void ApplyShadow(List<UIVertex> verts, Color32 color, int start, int end, float x, float y)
		{
			for (int i = start; i < end; ++i)
			{
				UIVertex vt = verts[i];
				verts.Add(vt);
				vt.position = new Vector3(vt.position.x + x, vt.position.y + y, vt.position.z);
				Color32 c = color;
				c.a = (byte)(color.a * vt.color.a / 255);
				vt.color = c;
				verts[i] = vt;
			}
		}
	}

	public abstract class Outline : Shadow { }
}
