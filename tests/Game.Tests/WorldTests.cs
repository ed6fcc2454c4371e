/*
 * Drives the world map scene frame by frame through GameFixture, feeding keys, the wheel and
 * clicks, then checks the map's state, the save data, the captured log and the adventure engine.
 * Enter and NewGameOnTheMap bring the map to the point where its list takes input (lv_state 3, no
 * script running), and Rows and ListedNames read only the region currently faded in. Save data and
 * the backlog are static and shared between tests, so most tests begin with a new game through
 * SetGameStartParameter, and their steps depend on the forced script having already run.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>The world map: the forced script, the area list, moving, picking, the backlog.</summary>
[Collection("Game")]
public class WorldTests
{
	/// <summary>
	/// The fixture comes from the Game collection, which xUnit shares across its classes and runs
	/// one test at a time; the constructor itself only quiets the fixture.
	/// </summary>
	public WorldTests(GameFixture fx) { GameFixture.Quiet(); }

	/// <summary>
	/// The lookup runs again on every access, so after a scene load it finds the new wlMain, and it
	/// is null while no map is loaded.
	/// </summary>
	static wlMain World { get { return GameFixture.Find<wlMain>(); } }
	/// <summary>
	/// Null while the adventure UI's message window doesn't exist.
	/// </summary>
	static Text Message { get { return GameObject.Find("AdvEngine/UI/Root/MessageWindow/txtMessage")?.GetComponent<Text>(); } }

	/// <summary>Enters the world map and waits until the list takes input (closing a message on the way).</summary>
	static void Enter()
	{
		SceneManager.LoadScene("world");
		// On each frame a message box waiting for a key gets Return, so a box such as menu message
		// 17 is closed on the way; the loop ends once the map is idle in state 3 with no script.
		GameFixture.RunUntil(() =>
		{
			// The comparison with true is needed because the null-conditional call gives null when
			// no message box exists.
			if (GameFixture.Find<uiMsgbox>()?.isPushKeyWait() == true) GameFixture.Press(KeyCode.Return);
			return World != null && World.lv_state == 3 && !AdvEngineMain.isScriptRun();
		});
		GameFixture.Run(30);
	}

	/// <summary>A new game whose forced script has run: the map's list as a player first sees it.</summary>
	static void NewGameOnTheMap()
	{
		dbSavedata.SetGameStartParameter();
		SceneManager.LoadScene("world");
		// Waits for the forced script to start and its window to appear; the next line then
		// presses Return until the script ends, before Enter reloads the map.
		GameFixture.RunUntil(() => AdvEngineMain.isScriptRun() && Message != null);
		while (AdvEngineMain.isScriptRun()) GameFixture.Press(KeyCode.Return);
		Enter();
	}

	/// <summary>The rows of the region shown (the other region's rows stay faded out).</summary>
	static wlContents[] Rows()
	{
		// Both regions' rows stay in the hierarchy, so the filter keeps only those whose
		// CanvasGroup alpha is above 0.
		return World.transform.Find("Contents").GetComponentsInChildren<wlContents>().Where(c => c.GetComponent<CanvasGroup>().alpha > 0f).ToArray();
	}

	static string[] ListedNames()
	{
		return Rows().Select(c => c.txtName.text).ToArray();
	}

	[Fact]
	public void ANewGameRunsTheForcedScriptOnceThenListsTheOpenAreas()
	{
		// Both resets are needed for the forced script to run and for the backlog checks to start
		// from an empty log.
		dbSavedata.SetGameStartParameter();
		AdvBacklog.ClearLog();
		// The log is captured only while the scene loads, to catch the first line's voice.
		var log = GameFixture.LogDuring(() =>
		{
			SceneManager.LoadScene("world");
			GameFixture.RunUntil(() => Message != null && Message.text.Length > 0);
		});
		Assert.Contains("AudioSource.Play 03_000001 (Voice0)", log);
		Assert.Equal("ここが松江……。\n今日から新しい生活が始まる。", Message.text);
		GameFixture.Press(KeyCode.Return);
		GameFixture.RunUntil(() => Message.text == "まずは街を歩いてみよう。");
		GameFixture.Press(KeyCode.Return);
		GameFixture.RunUntil(() => World.lv_state == 3);
		GameFixture.Run(30);
		// Story progress and the flag are what the forced script leaves behind; the next load
		// depends on them to skip the script.
		Assert.Equal(100, dbSavedata.GetStoryProgress());
		Assert.Equal(1, dbSavedata.GetFlag("chapter1_start"));
		Assert.Equal(new[] { "塩見縄手", "宍道湖", "松江城" }, ListedNames());

		// entering again: no script; the opened areas in sort-key order, NEW on the new one,
		// the cursor on the current area, the evening tint; the first Izumo area brings message 17
		SceneManager.LoadScene("world");
		// On the second load a message box appears instead of the script.
		GameFixture.RunUntil(() => GameFixture.Find<uiMsgbox>() != null);
		Assert.False(AdvEngineMain.isScriptRun());
		Assert.Equal(dbCore.GetStrMenu(17), GameFixture.Find<uiMsgbox>().txtMessage.text);
		GameFixture.Press(KeyCode.Return);
		GameFixture.RunUntil(() => World.lv_state == 3);
		Assert.Equal(new[] { "京店商店街", "塩見縄手", "宍道湖", "松江城" }, ListedNames());
		wlContents[] rows = Rows();
		// Row 0 is the newly opened 京店商店街 with a visible NEW icon; row 1's newicon has no Image at
		// all.
		Assert.Equal(1f, rows[0].transform.Find("newicon").GetComponent<Image>().color.a);
		Assert.Empty(rows[1].transform.Find("newicon").GetComponents<Image>());
		// Index 3 is zero-based, the fourth row, 松江城.
		Assert.Equal(3, World.M_selectarea_listnum);
		Assert.Equal(new Color(1f, 0.5f, 0f, 0.4f), World.transform.Find("EnvironmentImage_I").GetComponent<Image>().color);

		// A third entry shows no message box, so message 17 appears only on the first entry after
		// the script.
		Enter();
		Assert.Null(GameFixture.Find<uiMsgbox>());
	}

	[Fact]
	public void UpDownWheelAndRegionSwitchMoveTheCursor()
	{
		NewGameOnTheMap();
		// NewGameOnTheMap already ends on the map; this reloads it, and the cursor again starts at
		// 3.
		Enter();
		GameFixture.Press(KeyCode.UpArrow);
		Assert.Equal(2, World.M_selectarea_listnum);
		// A positive wheel step moves up one row, a negative one moves down one.
		Input.SetWheel(1f);
		GameFixture.Run(2);
		Assert.Equal(1, World.M_selectarea_listnum);
		Input.SetWheel(-1f);
		GameFixture.Run(2);
		Assert.Equal(2, World.M_selectarea_listnum);
		GameFixture.Press(KeyCode.DownArrow);
		GameFixture.Press(KeyCode.DownArrow);
		// Two presses from 2 stop at 3, the last of the four rows: the cursor is held at the end,
		// not wrapped.
		Assert.Equal(3, World.M_selectarea_listnum);
		// E switches to the other region, whose cursor starts at 0.
		GameFixture.Press(KeyCode.E);
		GameFixture.RunUntil(() => World.M_map_kind == 1 && World.lv_state == 3, 300);
		GameFixture.Run(60);
		Assert.Equal(0, World.M_selectarea_listnum);
	}

	[Fact]
	public void PickingAnAreaClearsItsNewMarkAndLoadsItsQuestAndBackReturnsToTheSavedArea()
	{
		NewGameOnTheMap();
		Enter();
		// Three presses from 3 reach row 0, the new area with ID 8.
		for (int i = 0; i < 3; i++) GameFixture.Press(KeyCode.UpArrow);
		Assert.True(dbSavedata.WorldIsNew(8));
		// Back in the pick's short wait cancels it, and the list takes clicks again
		GameFixture.Press(KeyCode.Return);
		GameFixture.Press(KeyCode.Escape);
		GameFixture.Run(40);
		Assert.Equal("world", SceneManager.GetActiveScene().name);
		// Cancelling the pick turns the raycaster back on, so the list takes clicks again.
		Assert.True(World.transform.Find("Canvas-Ui").GetComponent<GraphicRaycaster>().enabled);
		var log = GameFixture.LogDuring(() =>
		{
			GameFixture.Press(KeyCode.Return);
			GameFixture.RunUntil(() => SceneManager.GetActiveScene().name == "quest");
		});
		Assert.Contains("LoadScene quest", log);
		Assert.False(dbSavedata.WorldIsNew(8));
		Assert.Equal(8, dbSavedata.GetSaveAreaID());

		Enter();
		// The cursor moves off the saved area, yet Back still returns to area 8's quest and leaves
		// the saved ID as it is.
		GameFixture.Press(KeyCode.DownArrow);
		GameFixture.Press(KeyCode.Escape);
		GameFixture.RunUntil(() => SceneManager.GetActiveScene().name == "quest");
		Assert.Equal(8, dbSavedata.GetSaveAreaID());
	}

	[Fact]
	public void AnAreasQuestRunsItsScriptAndBackReturnsToTheMap()
	{
		NewGameOnTheMap();
		Enter();
		// Two presses from 3 reach row 1, 塩見縄手.
		GameFixture.Press(KeyCode.UpArrow);
		GameFixture.Press(KeyCode.UpArrow);
		GameFixture.Press(KeyCode.Return);
		GameFixture.RunUntil(() => SceneManager.GetActiveScene().name == "quest" && Message != null && Message.text == "塩見縄手へようこそ。");
		GameFixture.Press(KeyCode.Return);
		GameFixture.RunUntil(() => GameFixture.Find<uiAdvSelect>()?.isRun() == true);
		GameFixture.Run(30);
		// Return confirms the highlighted choice of the script's menu.
		GameFixture.Press(KeyCode.Return);
		// the topics of character 2 list (the row template and one topic)
		GameFixture.RunUntil(() => GameObject.Find("uiTalkWindow/BaseImage/Items")?.transform.childCount == 2);
		GameFixture.Run(30);
		GameFixture.Press(KeyCode.Escape);
		GameFixture.RunUntil(() => Message.text == "また来てね。");
		GameFixture.Press(KeyCode.Return);
		GameFixture.RunUntil(() => !AdvEngineMain.isScriptRun());
		// The script sets this flag before it ends; Escape then leaves the quest for the map.
		Assert.Equal(1, dbSavedata.GetFlag("quest6_what"));
		GameFixture.Press(KeyCode.Escape);
		GameFixture.RunUntil(() => World != null && World.lv_state == 3);
	}

	[Fact]
	public void TheBacklogKeyOpensTheLogOnTheNewestLineAndAVoicedLineReplays()
	{
		AdvBacklog.ClearLog();
		AdvBacklog.Open();
		GameFixture.RunUntil(() => AdvBacklog.isRun());
		// With an empty log the backlog shows system string 80 as its one item while GetMax stays
		// 0.
		Assert.Equal(dbCore.GetStrSystem(80), AdvBacklog.GetItemLogText(0));
		GameFixture.Press(KeyCode.Escape);
		GameFixture.RunUntil(() => !AdvBacklog.isRun());
		Assert.Equal(0, AdvBacklog.GetMax());

		dbSavedata.SetGameStartParameter();
		SceneManager.LoadScene("world");
		GameFixture.RunUntil(() => Message != null && Message.text.Length > 0);
		GameFixture.Press(KeyCode.Return);
		GameFixture.RunUntil(() => Message.text == "まずは街を歩いてみよう。");
		// B opens the backlog in the middle of the forced script.
		GameFixture.Press(KeyCode.B);
		GameFixture.RunUntil(() => AdvBacklog.isRun());
		// the line as the window showed it, without its ruby
		Assert.Equal("ここが松江……。\n今日から新しい生活が始まる。", AdvBacklog.GetItemLogText(0));
		Image backlogIcon = GameObject.Find("AdvEngine/UI/Root/MessageWindow/Icons/Backlog").GetComponent<Image>();
		// While the log is open the window's backlog icon stops taking clicks, and it takes them
		// again after closing.
		Assert.False(backlogIcon.raycastTarget);
		var control = GameObject.Find("AdvEngine/UI/Root/Backlog").GetComponentInChildren<sysUiScrollViewControl>();
		// The cursor opens on the last index, the newest line.
		Assert.Equal(AdvBacklog.GetMax() - 1, control.GetCursorPos());
		// the message doesn't move on while the log is open
		GameFixture.Press(KeyCode.UpArrow);
		// After Up, Return replays the line under the cursor through the voice channel, not the
		// message window.
		var log = GameFixture.LogDuring(() => GameFixture.Press(KeyCode.Return));
		Assert.Contains("AudioSource.Play 03_000001 (Voice0)", log);
		Assert.Equal("まずは街を歩いてみよう。", Message.text);
		// the replayed line's voice icon runs through its frames while the voice plays, then rests
		Image voiceIcon = GameObject.Find("AdvEngine/UI/Root/Backlog/item0/VoiceIcon/body").GetComponent<Image>();
		var frames = new System.Collections.Generic.HashSet<string>();
		// Sprite names are gathered on every frame until the voice stops, and the extra frame lets
		// the icon settle on its resting sprite.
		GameFixture.RunUntil(() => { frames.Add(voiceIcon.sprite.name); return !GameSound.isPlayingVoice(); });
		GameFixture.Run(1);
		Assert.Equal(new[] { "voice0", "voice1", "voice2", "voice3" }, frames.OrderBy(f => f));
		Assert.Equal("voice3", voiceIcon.sprite.name);
		// its close button closes it
		Assert.True(UnityEngine.EventSystems.EventSystem.Click(GameObject.Find("AdvEngine/UI/Root/Backlog/Close")));
		GameFixture.RunUntil(() => !AdvBacklog.isRun());
		Assert.True(backlogIcon.raycastTarget);
		while (AdvEngineMain.isScriptRun()) GameFixture.Press(KeyCode.Return);
	}

	[Fact]
	public void TheQuestsBannerAndHexagonsOpenOnEnteringAndCloseOnBackAndTheMapHasItsScreenAroundEffect()
	{
		NewGameOnTheMap();
		// the map's effect: its own smoke and flowing frame lines, and no blank stand-in for the prefab
		Assert.True(GameObject.Find("ScreenAroundEffect/Smoke").GetComponent<ParticleSystem>().isPlaying);
		Assert.True(GameObject.Find("ScreenAroundEffect/LineTop").GetComponent<sysUvScroll>().AddU > 0f);
		// No child named screenAroundEffect is left directly under the map.
		Assert.DoesNotContain(World.transform.Cast<Transform>(), t => t.name == "screenAroundEffect");

		// Three presses from 3 reach row 0 and the quest of area 8.
		for (int i = 0; i < 3; i++) GameFixture.Press(KeyCode.UpArrow);
		GameFixture.Press(KeyCode.Return);
		GameFixture.RunUntil(() => SceneManager.GetActiveScene().name == "quest" && GameFixture.Find<qsPlaceName>() != null);
		CanvasGroup banner = GameFixture.Find<qsPlaceName>().GetComponent<CanvasGroup>();
		MeshRenderer hexagon = GameObject.Find("qsUgoBackGroup/0/ugoMesh_white").GetComponent<MeshRenderer>();
		Mesh hexagonMesh = hexagon.GetComponent<MeshFilter>().sharedMesh;
		// how far the first corner is out on its ellipse (1 at the normal scale)
		float Scale() { Vector3 v = hexagonMesh.vertices[0]; return Mathf.Sqrt(v.x * v.x / (3.36f * 3.36f) + v.y * v.y / (0.89f * 0.89f)); }
		GameFixture.RunUntil(() => hexagon.material.color.a > 0f);
		GameFixture.Run(2);
		// Just after the fade starts the hexagon is partly opaque and still enlarged, above 1.05;
		// 60 frames later it rests at alpha 0.5 and scale 1.
		Assert.InRange(hexagon.material.color.a, 0.01f, 0.49f);
		Assert.True(Scale() > 1.05f, "scale " + Scale());
		GameFixture.Run(60);
		Assert.Equal(1f, banner.alpha);
		Assert.Equal(0.5f, hexagon.material.color.a, 3);
		Assert.Equal(1f, Scale(), 2);

		GameFixture.Press(KeyCode.Escape);
		// Eight frames after Back the banner is mid-fade, while the hexagon is already fully
		// transparent.
		GameFixture.Run(8);
		Assert.InRange(banner.alpha, 0.1f, 0.9f);
		Assert.Equal(0f, hexagon.material.color.a);
		GameFixture.RunUntil(() => World != null);
	}
}
