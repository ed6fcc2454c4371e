// Stand-in for Unity's Transform and RectTransform: a parent/child tree with local position,
// rotation (Euler degrees) and scale. Written from the game's calls, not Unity's code.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform parent_;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;

		public Transform parent { get { return parent_; } set { SetParent(value); } }
		public Transform root { get { Transform t = this; while (t.parent_ != null) t = t.parent_; return t; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

		public void SetParent(Transform p, bool worldPositionStays = true)
		{
			if (parent_ == p) return;
			bool was = gameObject.activeInHierarchy;
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			if (parent_ != null) parent_.children.Remove(this); else Engine.roots.Remove(gameObject);
			parent_ = p;
			if (p != null) p.children.Add(this); else Engine.roots.Add(gameObject);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				Vector3 ps = p != null ? p.lossyScale : Vector3.one;
				localScale = new Vector3(ps.x == 0 ? 0 : scale.x / ps.x, ps.y == 0 ? 0 : scale.y / ps.y, ps.z == 0 ? 0 : scale.z / ps.z);
			}
			if (was != gameObject.activeInHierarchy) Engine.ActivationChanged(gameObject, !was);
		}

		/// <summary>Finds a child by path; on a scene/prefab placeholder a missing child is made (DESIGN).</summary>
		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				Transform next = t.children.Find(c => c.name == part);
				// On a placeholder a missing child is made and attached, unlike Unity's
				// Transform.Find, which returns null for a path that does not exist.
				if (next == null && t.gameObject.placeholder)
				{
					bool building = Engine.buildingScene;
					Engine.buildingScene = true;
					try { next = new GameObject(part).transform; } finally { Engine.buildingScene = building; }
					next.SetParent(t, false);
				}
				if (next == null) return null;
				t = next;
			}
			return t;
		}
		public Transform FindChild(string path) { return Find(path); }

		public int GetSiblingIndex() { return parent_ != null ? parent_.children.IndexOf(this) : Engine.roots.IndexOf(gameObject); }
		public void SetSiblingIndex(int index)
		{
			// A root object is left where it is, unlike Unity, which reorders root objects within
			// their scene.
			if (parent_ == null) return;
			parent_.children.Remove(this);
			parent_.children.Insert(Mathf.Clamp(index, 0, parent_.children.Count), this);
		}
		public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }
		public void SetAsFirstSibling() { SetSiblingIndex(0); }
		public bool IsChildOf(Transform p) { for (Transform t = this; t != null; t = t.parent_) if (t == p) return true; return false; }

		public Vector3 localEulerAngles
		{
			get { return localRotation.eulerAngles; }
			set { localRotation = Quaternion.Euler(value); }
		}
		public Quaternion rotation
		{
			get { return parent_ == null ? localRotation : parent_.rotation * localRotation; }
			set { localRotation = parent_ == null ? value : Quaternion.Euler(value.eulerAngles - parent_.rotation.eulerAngles); }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 lossyScale { get { return parent_ == null ? localScale : Vector3.Scale(parent_.lossyScale, localScale); } }
		public Vector3 position
		{
			get { return parent_ == null ? localPosition : parent_.TransformPoint(localPosition); }
			set { localPosition = parent_ == null ? value : parent_.InverseTransformPoint(value); }
		}
		public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 v = Quaternion.Euler(-rotation.eulerAngles) * (p - position);
			Vector3 s = lossyScale;
			return new Vector3(s.x == 0 ? 0 : v.x / s.x, s.y == 0 ? 0 : v.y / s.y, s.z == 0 ? 0 : v.z / s.z);
		}
	}

	public class RectTransform : Transform
	{
		public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
		public Vector2 anchoredPosition { get { return localPosition; } set { localPosition = new Vector3(value.x, value.y, localPosition.z); } }
		public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
		public Rect rect { get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); } }
	}
}
