// Stand-in for the Unity player loop: the host hook Engine.Frame() runs one frame (DESIGN:
// scene loads -> Start -> Update -> LateUpdate -> coroutines -> frame hooks (DOTween) -> OnGUI ->
// deferred Destroy -> time advances), plus the engine log the host prints. Not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal static readonly List<GameObject> roots = new List<GameObject>();
		internal static bool buildingScene;
		static int batchDepth;
		static readonly List<Component> pendingAwake = new List<Component>();
		static readonly List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly Dictionary<Type, Dictionary<string, MethodInfo>> methodCache = new Dictionary<Type, Dictionary<string, MethodInfo>>();

		/// <summary>Work run once a frame after coroutines (DOTween's update registers here).</summary>
		public static event Action FrameHooks;
		/// <summary>Every line of the engine log, in order; the host prints them as they come.</summary>
		public static readonly List<string> LogLines = new List<string>();
		public static event Action<string> OnLog;
		/// <summary>Set by Application.Quit.</summary>
		public static bool QuitRequested { get; internal set; }

		public static void Log(string line)
		{
			lock (LogLines) LogLines.Add(line);
			OnLog?.Invoke(line);
		}

		/// <summary>Runs one frame of the player loop.</summary>
		public static void Frame()
		{
			SceneManagement.SceneManager.ProcessPending();
			// Behaviours with equal DefaultExecutionOrder run in hierarchy order, depth first,
			// because OrderBy is stable; Unity promises no order among them.
			var behaviours = AllGameObjects().SelectMany(g => g.components).OfType<MonoBehaviour>()
				.OrderBy(b => Order(b.GetType())).ToList();
			foreach (MonoBehaviour b in behaviours)
			{
				if (b.started || !b.isActiveAndEnabled) continue;
				b.started = true;
				object r = Call(b, "Start");
				if (r is IEnumerator e) b.StartCoroutine(e);
			}
			foreach (MonoBehaviour b in behaviours) if (b.started && b.isActiveAndEnabled) Call(b, "Update");
			foreach (MonoBehaviour b in behaviours) if (b.started && b.isActiveAndEnabled) Call(b, "LateUpdate");
			// Coroutines step after LateUpdate here, while Unity resumes coroutines that yield
			// null after Update and before LateUpdate, so code that relies on that order behaves
			// differently.
			foreach (Coroutine c in coroutines.ToList()) if (!c.done && c.lastFrame != Time.frameCount) c.Step();
			coroutines.RemoveAll(c => c.done);
			try { FrameHooks?.Invoke(); } catch (Exception ex) { Debug.LogException(ex); }
			// OnGUI runs once per frame in this stub, while Unity calls it at least once per GUI
			// event, such as layout and repaint.
			foreach (MonoBehaviour b in behaviours) if (b.started && b.isActiveAndEnabled) Call(b, "OnGUI");
			var due = pendingDestroy.Where(p => p.Value <= Time.time).ToList();
			pendingDestroy.RemoveAll(p => p.Value <= Time.time);
			foreach (var p in due) DestroyNow(p.Key);
			Input.EndFrame();
			Time.Advance();
		}

		/// <summary>Every live object, roots first then children, depth first.</summary>
		public static IEnumerable<GameObject> AllGameObjects()
		{
			var list = new List<GameObject>();
			foreach (GameObject r in roots.ToList()) Walk(r, list);
			return list;
		}
		static void Walk(GameObject g, List<GameObject> list)
		{
			list.Add(g);
			foreach (Transform c in g.transform.children.ToList()) Walk(c.gameObject, list);
		}

		static readonly Dictionary<Type, int> orderCache = new Dictionary<Type, int>();
		static int Order(Type type)
		{
			if (!orderCache.TryGetValue(type, out int order))
				orderCache[type] = order = type.GetCustomAttribute<DefaultExecutionOrder>()?.order ?? 0;
			return order;
		}

		internal static object Call(Component c, string method)
		{
			Type type = c.GetType();
			if (!methodCache.TryGetValue(type, out var map)) methodCache[type] = map = new Dictionary<string, MethodInfo>();
			if (!map.TryGetValue(method, out MethodInfo mi))
			{
				for (Type t = type; t != null && mi == null && t != typeof(MonoBehaviour); t = t.BaseType)
					mi = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				map[method] = mi;
			}
			if (mi == null) return null;
			try { return mi.Invoke(c, null); }
			catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); return null; }
		}

		// ---- lifecycle -------------------------------------------------------------------------
		internal static void BeginBatch() { batchDepth++; }
		internal static void EndBatch()
		{
			if (--batchDepth > 0) return;
			var list = pendingAwake.ToList();
			pendingAwake.Clear();
			foreach (Component c in list) Awaken(c);
		}

		internal static void ComponentAdded(Component c)
		{
			if (c is MonoBehaviour b) FillReferences(b);
			if (batchDepth > 0) pendingAwake.Add(c);
			else Awaken(c);
		}

		static int fillDepth;
		/// <summary>
		/// A script on a scene/prefab placeholder finds its serialized references to engine
		/// components and objects as blank placeholder children named after the fields.
		/// </summary>
		static void FillReferences(MonoBehaviour b)
		{
			if (!b.go.placeholder || fillDepth > 3) return;
			fillDepth++;
			try
			{
				for (Type t = b.GetType(); t != null && t.Assembly != typeof(Engine).Assembly; t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						bool serialized = (f.IsPublic && !f.IsNotSerialized) || f.IsDefined(typeof(SerializeField));
						Type ft = f.FieldType;
						if (!serialized || f.GetValue(b) != null || ft.IsAbstract) continue;
						if (ft == typeof(GameObject)) f.SetValue(b, b.transform.Find(f.Name).gameObject);
						else if (typeof(Component).IsAssignableFrom(ft) && ft.Assembly == typeof(Engine).Assembly)
							f.SetValue(b, b.transform.Find(f.Name).gameObject.GetComponent(ft));
					}
			}
			finally { fillDepth--; }
		}

		/// <summary>Host hook: the scripts a prefab's blank placeholder carries, by asset path without extension.</summary>
		static readonly Dictionary<string, Action<GameObject>> prefabs = new Dictionary<string, Action<GameObject>>(StringComparer.OrdinalIgnoreCase);
		public static void RegisterPrefab(string path, Action<GameObject> build) { prefabs[path] = build; }
		/// <summary>Host hook: a blank prefab asset (outside the scene) for a scene's serialized reference.</summary>
		public static GameObject CreatePrefab(string path)
		{
			GameObject go = GameObject.CreateAsset(path.Substring(path.LastIndexOf('/') + 1));
			BuildPrefab(path, go);
			return go;
		}
		internal static void BuildPrefab(string path, GameObject go)
		{
			if (prefabs.TryGetValue(path, out Action<GameObject> build)) build(go);
		}

		static void Awaken(Component c)
		{
			if (c.destroyed || c.go == null || !c.go.activeInHierarchy || c.transform.root.gameObject.asset) return;
			if (c is MonoBehaviour b)
			{
				if (!b.awoken) { b.awoken = true; Call(b, "Awake"); }
				if (b.isActiveAndEnabled && !b.onEnabled) { b.onEnabled = true; Call(b, "OnEnable"); }
			}
		}

		internal static void ActivationChanged(GameObject go, bool nowActive)
		{
			var comps = new List<Component>();
			Walk(go, comps);
			foreach (Component c in comps)
			{
				if (nowActive) Awaken(c);
				else if (c is MonoBehaviour b)
				{
					coroutines.ForEach(co => { if (co.owner == b) co.done = true; });
					if (b.onEnabled) { b.onEnabled = false; Call(b, "OnDisable"); }
				}
			}
		}
		static void Walk(GameObject g, List<Component> list)
		{
			list.AddRange(g.components);
			foreach (Transform c in g.transform.children.ToList())
				if (c.gameObject.activeSelf) Walk(c.gameObject, list);
		}

		internal static void EnabledChanged(Behaviour b, bool value)
		{
			if (!(b is MonoBehaviour m) || b.go == null || !b.go.activeInHierarchy) return;
			if (value) Awaken(m);
			else if (m.onEnabled) { m.onEnabled = false; Call(m, "OnDisable"); }
		}

		// ---- destroy ---------------------------------------------------------------------------
		internal static void Destroy(Object obj, float t)
		{
			if (obj == null) return;
			pendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj == null) return;
			if (obj is GameObject go)
			{
				foreach (Transform child in go.transform.children.ToList()) DestroyNow(child.gameObject);
				foreach (Component c in go.components.ToList()) DestroyComponent(c);
				go.destroyed = true;
				if (go.transform.parent_ != null) go.transform.parent_.children.Remove(go.transform);
				roots.Remove(go);
			}
			else if (obj is Transform t) DestroyNow(t.gameObject);
			else if (obj is Component c) { DestroyComponent(c); c.go.components.Remove(c); }
			else obj.destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			if (c is MonoBehaviour b)
			{
				coroutines.ForEach(co => { if (co.owner == b) co.done = true; });
				if (b.onEnabled) { b.onEnabled = false; Call(b, "OnDisable"); }
				if (b.awoken) Call(b, "OnDestroy");
			}
			c.destroyed = true;
		}

		/// <summary>Destroys every root object that does not survive a single-mode scene load.</summary>
		internal static void UnloadScene()
		{
			foreach (GameObject g in roots.ToList()) if (!g.dontDestroy) DestroyNow(g);
		}

		// ---- instantiate -----------------------------------------------------------------------
		internal static Object Instantiate(Object original, Transform parent)
		{
			GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
			if (srcGo == null) return original.CloneShallow();
			var map = new Dictionary<Object, Object>();
			BeginBatch();
			GameObject copy;
			try
			{
				copy = Clone(srcGo, map);
				copy.name = srcGo.name + "(Clone)";
				foreach (Component c in map.Values.OfType<Component>().ToList()) Remap(c, map);
				if (parent != null) copy.transform.SetParent(parent, false);
			}
			finally { EndBatch(); }
			return original is GameObject ? copy : map[original];
		}

		static GameObject Clone(GameObject src, Dictionary<Object, Object> map)
		{
			bool building = buildingScene;
			buildingScene = src.placeholder;
			GameObject dst = new GameObject(src.name);
			buildingScene = building;
			dst.activeSelf_ = src.activeSelf_;
			dst.tag = src.tag;
			dst.layer = src.layer;
			map[src] = dst;
			RectTransform st = (RectTransform)src.transform, dt = (RectTransform)dst.transform;
			dt.localPosition = st.localPosition; dt.localRotation = st.localRotation; dt.localScale = st.localScale;
			dt.sizeDelta = st.sizeDelta; dt.pivot = st.pivot; dt.anchorMin = st.anchorMin; dt.anchorMax = st.anchorMax;
			map[st] = dt;
			foreach (Component c in src.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component cc = (Component)c.CloneShallow();
				if (cc is MonoBehaviour mb) mb.ResetState();
				dst.Attach(cc);
				map[c] = cc;
				ComponentAdded(cc);
			}
			foreach (Transform child in src.transform.children)
			{
				GameObject cg = Clone(child.gameObject, map);
				cg.transform.SetParent(dt, false);
			}
			return dst;
		}

		/// <summary>Points fields (and a button's onClick calls) that refer inside the copied hierarchy at the copies; arrays and lists are copied.</summary>
		static void Remap(Component c, Dictionary<Object, Object> map)
		{
			if (c is UI.Button button) button.onClick = button.onClick.Copy(map);
			for (Type t = c.GetType(); t != null && t.Assembly != typeof(Engine).Assembly; t = t.BaseType)
			{
				// Every instance field is remapped, serialized or not, but references inside
				// nested serializable classes, other collections or event fields other than a
				// button's onClick keep pointing at the original; Unity copies only serialized
				// fields and remaps references at any depth, including UnityEvent targets.
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					object v = f.GetValue(c);
					if (v is Object o) { if (map.TryGetValue(o, out Object n)) f.SetValue(c, n); }
					else if (v is Array a)
					{
						Array na = (Array)a.Clone();
						for (int i = 0; a.Rank == 1 && i < na.Length; i++)
							if (na.GetValue(i) is Object e && map.TryGetValue(e, out Object n)) na.SetValue(n, i);
						f.SetValue(c, na);
					}
					else if (v is IList l && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
					{
						IList nl = (IList)Activator.CreateInstance(v.GetType());
						foreach (object e in l) nl.Add(e is Object eo && map.TryGetValue(eo, out Object n) ? n : e);
						f.SetValue(c, nl);
					}
				}
			}
		}
	}
}
