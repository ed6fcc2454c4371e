// The scene table: Unity's scenes are not written (DESIGN). Each entry builds only a scene's root
// objects and the scripts that sit on them, plus a serialized value where a script can't run
// without one; everything below a root is a blank placeholder made on first lookup. The prefab
// table does the same for a prefab whose code can't find a script on its own: the rows of a list.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public static class Scenes
{
	public static void Register()
	{
		SceneManager.Register("Install", () =>
		{
			var root = new GameObject("Install", typeof(Install));
			// Install finds its parts among the objects that exist (GetComponentsInChildren)
			foreach (string path in new[] { "main/txtProgress", "main/txtFileNumber", "main/ProgressBarMovable", "error" })
				root.transform.Find(path);
			root.transform.Find("main").gameObject.SetActive(false);
			root.transform.Find("error").gameObject.AddComponent<UnityEngine.UI.Image>();
			root.transform.Find("error").gameObject.SetActive(false);
			root.transform.Find("main/imgLoading").gameObject.AddComponent<RotObject>().Speed = -180f;
			new GameObject("Main Camera", typeof(Camera), typeof(ScreenAdjust));
		});
		SceneManager.Register("startup", () => new GameObject("startup", typeof(startup)));
		SceneManager.Register("GameCommon", () =>
		{
			var root = new GameObject("GameCommon", typeof(sysInput), typeof(sysFs), typeof(GameFs), typeof(EventSystem));
			root.AddComponent<GameCommon>().BindSoundFiles = new[] { "00", "bgm", "hida", "mina", "mob1" };
		});
		SceneManager.Register("AdvEngine", () => new GameObject("AdvEngine", typeof(AdvEngineMain)));
		SceneManager.Register("title", () => new GameObject("title"));

		Engine.RegisterPrefab("prefabs/saveload/uiSaveLoadList", root => root.transform.Find("Canvas/List/item").gameObject.AddComponent<uiSaveLoadDefUI_Item>());
	}
}
