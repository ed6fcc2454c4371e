// Stand-in for Unity's SceneManager: scenes are not written; the host registers a table that builds
// each scene's root objects and their scripts (DESIGN). A load completes at the start of the next
// frame, as in Unity, and is written to the engine log. Not Unity's code.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single = 0, Additive = 1 }

	public struct Scene
	{
		public string name { get; internal set; }
		public bool isLoaded { get { return name != null; } }
	}

	public static class SceneManager
	{
		static readonly Dictionary<string, Action> table = new Dictionary<string, Action>(StringComparer.OrdinalIgnoreCase);
		static readonly List<KeyValuePair<string, LoadSceneMode>> pending = new List<KeyValuePair<string, LoadSceneMode>>();
		static readonly List<AsyncOperation> pendingOps = new List<AsyncOperation>();
		static Scene active;

		/// <summary>Host hook: registers the builder of a scene's root objects.</summary>
		public static void Register(string name, Action build) { table[name] = build; }
		public static bool IsRegistered(string name) { return table.ContainsKey(name); }

		public static Scene GetActiveScene() { return active; }

		public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
		public static void LoadScene(string sceneName, LoadSceneMode mode)
		{
			if (!table.ContainsKey(sceneName))
			{
				Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
				return;
			}
			pending.Add(new KeyValuePair<string, LoadSceneMode>(sceneName, mode));
		}
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
		{
			LoadScene(sceneName, mode);
			var op = new AsyncOperation();
			pendingOps.Add(op);
			return op;
		}

		internal static void ProcessPending()
		{
			var loads = new List<KeyValuePair<string, LoadSceneMode>>(pending);
			var ops = new List<AsyncOperation>(pendingOps);
			pending.Clear();
			pendingOps.Clear();
			foreach (var load in loads)
			{
				if (load.Value == LoadSceneMode.Single)
				{
					Engine.UnloadScene();
					active = new Scene { name = load.Key };
				}
				Engine.Log("LoadScene " + load.Key + (load.Value == LoadSceneMode.Additive ? " (additive)" : ""));
				Engine.BeginBatch();
				Engine.buildingScene = true;
				try { table[load.Key](); }
				finally { Engine.buildingScene = false; Engine.EndBatch(); }
			}
			foreach (AsyncOperation op in ops) op.isDone = true;
		}
	}
}
