// Stand-in for Unity's object model (Object, GameObject, Component, Behaviour, MonoBehaviour):
// plain C# objects driven by Engine's frame loop. Written from the game's calls, not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public enum HideFlags { None = 0, HideAndDontSave = 61 }

	public class Object
	{
		static int nextId;
		readonly int id = ++nextId;
		string name_;
		internal bool destroyed;

		public virtual string name { get { return name_; } set { name_ = value; } }
		public HideFlags hideFlags { get; set; }
		public int GetInstanceID() { return id; }

		public static bool operator ==(Object a, Object b)
		{
			bool an = ReferenceEquals(a, null) || a.destroyed, bn = ReferenceEquals(b, null) || b.destroyed;
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return o != null; }
		public override bool Equals(object o) { return o is Object other ? this == other : (o == null && destroyed); }
		public override int GetHashCode() { return id; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public static void Destroy(Object obj, float t = 0f) { Engine.Destroy(obj, t); }
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false) { Engine.DestroyNow(obj); }
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject.dontDestroy = true;
		}

		public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Instantiate(original, null); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Engine.Instantiate(original, parent); }
		/// <summary>
		/// worldPositionStays is ignored, so this acts like the two-argument overload; Unity uses
		/// the flag to choose between keeping the original's world placement and keeping its local
		/// values under the new parent.
		/// </summary>
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Engine.Instantiate(original, parent); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			T copy = (T)Engine.Instantiate(original, null);
			Transform t = (copy as GameObject)?.transform ?? (copy as Component)?.transform;
			if (t != null) { t.position = position; t.rotation = rotation; }
			return copy;
		}
		public static Object Instantiate(Object original) { return Engine.Instantiate(original, null); }

		public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }
		public static Object FindObjectOfType(Type type)
		{
			return Engine.AllGameObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components).FirstOrDefault(type.IsInstanceOfType);
		}
		/// <summary>
		/// Only components are searched, so asking for GameObject gives an empty array, unlike
		/// Unity, which returns the active GameObjects themselves.
		/// </summary>
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return Engine.AllGameObjects().Where(g => g.activeInHierarchy)
				.SelectMany(g => g.components).OfType<T>().ToArray();
		}

		/// <summary>Copy used by Instantiate for assets and components.</summary>
		internal Object CloneShallow() { Object o = (Object)MemberwiseClone(); o.destroyed = false; return o; }
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelf_ = true;
		internal bool placeholder;
		internal bool dontDestroy;
		internal bool asset;
		Transform transform_;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			placeholder = Engine.buildingScene;
			// Every object here gets a RectTransform, even outside a canvas, where Unity would
			// give a plain Transform.
			transform_ = new RectTransform();
			Attach(transform_);
			Engine.roots.Add(this);
			foreach (Type t in components) AddComponent(t);
		}

		/// <summary>A prefab asset: a blank placeholder outside the scene, whose scripts never run.</summary>
		internal static GameObject CreateAsset(string name)
		{
			bool building = Engine.buildingScene;
			Engine.buildingScene = true;
			var go = new GameObject(name) { asset = true };
			Engine.buildingScene = building;
			Engine.roots.Remove(go);
			return go;
		}

		public Transform transform { get { return transform_; } }
		public GameObject gameObject { get { return this; } }
		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }
		public bool activeSelf { get { return activeSelf_; } }
		public bool activeInHierarchy
		{
			get { return !destroyed && activeSelf_ && (transform_.parent_ == null || transform_.parent_.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			if (activeSelf_ == value) return;
			bool was = activeInHierarchy;
			activeSelf_ = value;
			if (was != activeInHierarchy) Engine.ActivationChanged(this, !was);
		}

		internal void Attach(Component c) { c.go = this; components.Add(c); }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			if (typeof(Transform).IsAssignableFrom(type)) return transform_;
			foreach (RequireComponent r in type.GetCustomAttributes<RequireComponent>(true))
				if (Find(r.type) == null) AddComponent(r.type);
			Component c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			Engine.ComponentAdded(c);
			return c;
		}

		Component Find(Type type) { return components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed); }
		/// <summary>A missing component on a scene/prefab placeholder is added on first lookup (DESIGN).</summary>
		internal Component FindOrAdd(Type type)
		{
			Component c = Find(type);
			if (c == null && placeholder && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
				c = AddComponent(type);
			return c;
		}

		/// <summary>
		/// On a placeholder a missing, non-abstract component type is added and returned, unlike
		/// Unity, whose GetComponent returns null when the object lacks the component.
		/// </summary>
		public T GetComponent<T>() { return (T)(object)FindOrAdd(typeof(T)); }
		public Component GetComponent(Type type) { return FindOrAdd(type); }
		public T[] GetComponents<T>() { return components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray(); }

		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			T found = GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
			if (found == null && placeholder && (includeInactive || activeInHierarchy)) return GetComponent<T>();
			return found;
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var list = new List<T>();
			Collect(this, list, includeInactive);
			return list.ToArray();
		}
		static void Collect<T>(GameObject go, List<T> list, bool includeInactive)
		{
			if (!includeInactive && !go.activeInHierarchy) return;
			list.AddRange(go.GetComponents<T>());
			foreach (Transform child in go.transform_.children.ToArray()) Collect(child.gameObject, list, includeInactive);
		}
		public T GetComponentInParent<T>()
		{
			// Inactive parents are searched too, unlike Unity's GetComponentInParent, which by
			// default returns only components on active GameObjects.
			for (Transform t = transform_; t != null; t = t.parent_)
			{
				T c = t.gameObject.GetComponents<T>().FirstOrDefault();
				if (c != null) return c;
			}
			return default(T);
		}

		/// <summary>Finds an active object by name, or by path "Root/a/b" below an active root.</summary>
		public static GameObject Find(string name)
		{
			string[] parts = name.TrimStart('/').Split('/');
			if (parts.Length == 1)
				return Engine.AllGameObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
			GameObject root = Engine.roots.FirstOrDefault(g => g.name == parts[0] && g.activeInHierarchy);
			Transform t = root?.transform.Find(string.Join("/", parts.Skip(1)));
			return t != null && t.gameObject.activeInHierarchy ? t.gameObject : null;
		}
	}

	public class Component : Object
	{
		internal GameObject go;
		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go?.transform; } }
		public override string name { get { return go.name; } set { go.name = value; } }
		public string tag { get { return go.tag; } set { go.tag = value; } }
		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public Component GetComponent(Type type) { return go.GetComponent(type); }
		public T[] GetComponents<T>() { return go.GetComponents<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return go.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }
	}

	public class Behaviour : Component
	{
		bool enabled_ = true;
		public bool enabled
		{
			get { return enabled_; }
			set
			{
				if (enabled_ == value) return;
				enabled_ = value;
				Engine.EnabledChanged(this, value);
			}
		}
		public bool isActiveAndEnabled { get { return enabled_ && go != null && go.activeInHierarchy && !destroyed; } }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute { public readonly Type type; public RequireComponent(Type t) { type = t; } }
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }
	/// <summary>Script execution order: lower runs first within each step of the frame.</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class DefaultExecutionOrder : Attribute { public readonly int order; public DefaultExecutionOrder(int order) { this.order = order; } }
}
