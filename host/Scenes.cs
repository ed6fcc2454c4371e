// The scene table: Unity's scenes are not written (DESIGN). Each entry builds only a scene's root
// objects and the scripts that sit on them, plus a serialized value where a script can't run
// without one; everything below a root is a blank placeholder made on first lookup. The prefab
// table does the same for a prefab whose code can't find a script on its own: the rows of a list.
// Both wire the buttons that a scene or prefab wires with onClick.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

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
		SceneManager.Register("AdvEngine", () =>
		{
			var root = new GameObject("AdvEngine", typeof(AdvEngineMain));
			// the backlog's row, with its voice icon's four animation frames
			var row = root.transform.Find("UI/Root/Backlog/item").gameObject.AddComponent<AdvBacklog_Item>();
			row.spr = new[] { new Sprite { name = "voice0" }, new Sprite { name = "voice1" }, new Sprite { name = "voice2" }, new Sprite { name = "voice3" } };
			// its close button, the push button that it resets on opening
			Transform backlog = root.transform.Find("UI/Root/Backlog");
			WireButton(backlog, "Close", backlog.GetComponent<AdvBacklog>().onClose).AddComponent<uiPushButton>();
		});
		SceneManager.Register("title", () =>
		{
			var title = new GameObject("title", typeof(titleMain));
			WireButton(title.transform, "TitleScreen/Banner", title.GetComponent<titleMain>().OnClickBanner);
		});
		SceneManager.Register("world", () =>
		{
			var world = new GameObject("world").AddComponent<wlMain>();
			// the prefab asset takes the place of the blank child made for the field
			Object.DestroyImmediate(world.screenAroundEffect);
			world.screenAroundEffect = Engine.CreatePrefab("prefabs/world/ScreenAroundEffect");
			new GameObject("BackGround");
		});
		SceneManager.Register("quest", () =>
		{
			new GameObject("quest", typeof(qsMain));
			// the haze spawns copies of its hidden template; the around effect pauses the parts it has
			var moya = new GameObject("qsMoyaControl").AddComponent<qsMoyaControl>();
			moya.m_Moya.SetActive(false);
			moya.spr = new Sprite { name = "moya" };
			new GameObject("qsUgoBackGroup", typeof(qsUgoBackGroup));
			AroundEffect(new GameObject("ScreenAroundEffect"));
			new GameObject("qsPlaceName", typeof(qsPlaceName));
		});
		// the debug overlays, loaded over a running game (host: --scene world,debug)
		SceneManager.Register("debug", () =>
		{
			new GameObject("SaveDebugArea", typeof(SaveDebugArea));
			new GameObject("dbgGCInfo", typeof(dbgGCInfo));
			new GameObject("dbgTouchInfo", typeof(dbgTouchInfo));
			new GameObject("SaveDebug", typeof(SaveDebugRoot), typeof(SaveDebugRoute), typeof(SaveDebugFlagList), typeof(SaveDebugHaveItem),
				typeof(dbgPadInfo), typeof(dbgSystemInfo), typeof(dbgInputValue));
		});

		Engine.RegisterPrefab("prefabs/saveload/uiSaveLoadList", root =>
		{
			root.transform.Find("Canvas/List/item").gameObject.AddComponent<uiSaveLoadDefUI_Item>();
			var ui = root.AddComponent<uiSaveLoadDefUI>();
			WireButton(root.transform, "Canvas/DeleteAll", ui.onDeleteAll);
			WireButton(root.transform, "Canvas/Close", ui.onClose);
		});
		Engine.RegisterPrefab("prefabs/world/ScreenAroundEffect", AroundEffect);
		Engine.RegisterPrefab("prefabs/gallery/uiGallery", root => root.transform.Find("Scenario/List/item").gameObject.AddComponent<uiGallery_ScenarioItem>());
		Engine.RegisterPrefab("prefabs/common/uiKeyConfig", root => root.transform.Find("List/item").gameObject.AddComponent<uiKeyConfig_ListItem>());
		// uiTalk finds its parts by bare name; uiShowItem's scripts are looked up by no one
		Engine.RegisterPrefab("prefabs/talk/TalkWindow", root => { foreach (string path in new[] { "BaseImage/Items/Item", "BaseImage/NoItems", "Cursor/Cursor1", "Cursor/Cursor2", "ArrowUp", "ArrowDown" }) root.transform.Find(path); });
		Engine.RegisterPrefab("prefabs/showItem/ShowItem", root => { root.AddComponent<uiShowItem>(); root.transform.Find("ShowItemMain").gameObject.AddComponent<uiShowItemMain>(); });
		// MAX mode's belt sprites, one a belt stage
		Engine.RegisterPrefab("prefabs/MaxMode/uiMaxMode", root => root.AddComponent<uiMaxMode>().maxModeSprite = new[] { new Sprite { name = "belt1" }, new Sprite { name = "belt2" }, new Sprite { name = "belt3" }, new Sprite { name = "belt4" } });
	}

	/// <summary>A button as a scene or prefab has it: its image, and the call its onClick makes.</summary>
	static GameObject WireButton(Transform parent, string path, UnityEngine.Events.UnityAction onClick)
	{
		GameObject go = parent.Find(path).gameObject;
		go.AddComponent<Image>();
		go.AddComponent<Button>().onClick.AddListener(onClick);
		return go;
	}

	/// <summary>The screen-around effect of the quest scene and of the world map's prefab: smoke and the frame lines.</summary>
	static void AroundEffect(GameObject around)
	{
		around.AddComponent<ScreenAroundEffect>();
		around.transform.Find("Smoke").gameObject.AddComponent<ParticleSystem>();
		foreach (string line in new[] { "LineTop", "LineBottom" }) around.transform.Find(line).gameObject.AddComponent<qsFrameLine>();
	}
}
