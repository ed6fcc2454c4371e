/*
 * Title-scene tests drive the running game through GameFixture: they load the scene, wait for
 * frames, press keys, and read a command's selection from its scale. Menu and OpenOption bring a
 * test to the main menu or key config from a later visit, which skips the logos. Tests in the
 * shared "Game" collection change save flags and key bindings, then put back the values they
 * changed so later tests start from defaults.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>The title: logos, press-any-key, the menu and what each command opens.</summary>
[Collection("Game")]
public class TitleTests
{
	/// <summary>
	/// Shared by the collection, it also carries what the boot recorded on the first title visit,
	/// such as whether the logos showed and how many frames skipping them took.
	/// </summary>
	readonly GameFixture fx;
	public TitleTests(GameFixture fx) { this.fx = fx; GameFixture.Quiet(); }


	/// <summary>
	/// Looked up on every access, because each LoadScene replaces the titleMain instance.
	/// </summary>
	static Transform Title { get { return GameFixture.Find<titleMain>().transform; } }
	static titleCmd Cmd(string name) { return Title.Find(name).GetComponent<titleCmd>(); }
	/// <summary>
	/// A selected command is scaled up, so an x scale above 1.05 counts as selected and 1.0 does
	/// not.
	/// </summary>
	static bool Selected(string name) { return Title.Find(name).localScale.x > 1.05f; }

	/// <summary>A later visit to the title (no logos), then any key: the menu.</summary>
	static void Menu()
	{
		SceneManager.LoadScene("title");
		// Waiting for the version label as well as titleMain means the scene has drawn its text
		// before any frames are counted.
		GameFixture.RunUntil(() => GameFixture.Find<titleMain>() != null && GUI.Labels.Contains("ver 1.0.0"));
		// On a later visit there are no logos, so after 240 frames the logo object is already
		// inactive.
		GameFixture.Run(240);
		Assert.False(Title.Find("Logo").gameObject.activeSelf);
		// Return serves as the "any key"; the next 240 frames let the menu appear.
		GameFixture.Press(KeyCode.Return);
		GameFixture.Run(240);
	}

	[Fact]
	public void LogosPlayOnTheFirstVisitOnlyAndBackOnPressAnyKeyAsksToQuit()
	{
		// the boot's first visit showed the logos, and Enter cut them short (unskipped they take ~900 frames)
		Assert.True(fx.TitleLogoShown);
		// A count of zero would mean no logos ran, so the range starts at 1.
		Assert.InRange(fx.TitleFramesToSkipLogos, 1, 600);
		SceneManager.LoadScene("title");
		GameFixture.RunUntil(() => GameFixture.Find<titleMain>() != null && GUI.Labels.Contains("ver 1.0.0"));
		Assert.False(Title.Find("Logo").gameObject.activeSelf);
		GameFixture.Run(240);
		GameFixture.Press(KeyCode.Escape);
		// Escape at press-any-key opens a yes/no box, and its message must be system string 11.
		GameFixture.RunUntil(() => GameFixture.Find<uiYesNo>() != null);
		Assert.Equal(dbCore.GetStrSystem(11), GameFixture.Find<uiYesNo>().txtMessage.text);
		// Confirming with Return is caught in the log rather than quitting.
		var log = GameFixture.LogDuring(() => GameFixture.Press(KeyCode.Return));
		Assert.Contains("Application.Quit", log);
	}

	[Fact]
	public void TheMenuStartsOnLoadWhenASaveExistsAndUpDownSkipTheClosedGallery()
	{
		// CheckSave runs over several frames, so the wait lets isExistGame see the save before the
		// menu picks its first command.
		uiSaveLoad.CheckSave();
		GameFixture.RunUntil(() => !uiSaveLoad.isRun());
		Menu();
		Assert.True(Selected(uiSaveLoad.isExistGame() ? "cmd_load" : "cmd_start"));
		GameFixture.Press(KeyCode.UpArrow);
		GameFixture.Run(20);
		Assert.True(Selected("cmd_start"));
		GameFixture.Press(KeyCode.DownArrow);
		// From start, two Downs reach gallery if it is open, else option, so a closed gallery is
		// skipped.
		GameFixture.Press(KeyCode.DownArrow);
		GameFixture.Run(20);
		Assert.True(Selected(dbSavedata.isGalleryOpen() ? "cmd_gallery" : "cmd_option"));
		// the download command can't be selected
		GameFixture.Press(KeyCode.DownArrow);
		// Two more Downs must still never select the download command.
		GameFixture.Press(KeyCode.DownArrow);
		GameFixture.Run(20);
		Assert.False(Selected("cmd_dl"));

		// Click returns whether anything took the click; the banner's handler is seen only as a
		// logged URL open.
		var log = GameFixture.LogDuring(() => Assert.True(EventSystem.Click(GameObject.Find("title/TitleScreen/Banner"))));
		Assert.Contains("Application.OpenURL http://www.studio.example/r-letter", log);
	}

	[Fact]
	public void StartBeginsANewGameAtTheWorldMapWithTheFirstScript()
	{
		// Set to 1 first, so reading 0 afterwards shows that Start reset it.
		dbSavedata.SetFlag("chapter1_start", 1);
		Menu();
		while (!Selected("cmd_start")) GameFixture.Press(KeyCode.UpArrow);
		GameFixture.Press(KeyCode.Return);
		GameFixture.RunUntil(() => AdvEngineMain.isScriptRun());
		Assert.Equal("world", SceneManager.GetActiveScene().name);
		Assert.Equal(0, dbSavedata.GetFlag("chapter1_start"));
		while (AdvEngineMain.isScriptRun()) GameFixture.Press(KeyCode.Return);
	}

	[Fact]
	public void LoadOpensTheSlotsAndBackReturnsToTheMenu()
	{
		Menu();
		while (!Selected("cmd_load")) GameFixture.Press(KeyCode.DownArrow);
		GameFixture.Press(KeyCode.Return);
		GameFixture.RunUntil(() => GameFixture.Find<uiSaveLoadDefUI>() != null);
		GameFixture.Run(10);
		// the banner takes no clicks while a command runs; the screen's close button closes it
		Assert.False(EventSystem.Click(GameObject.Find("title/TitleScreen/Banner")));
		// The slot list's Close button is a click target; the test does not close it by key.
		Assert.True(EventSystem.Click(GameObject.Find("Prefabs/saveload/uiSaveLoadList/Canvas/Close")));
		GameFixture.RunUntil(() => !uiSaveLoad.isRun());
		GameFixture.Run(10);
		// Closing returns to the menu with the command that opened it still selected.
		Assert.True(Selected("cmd_load"));
		Assert.Equal("title", SceneManager.GetActiveScene().name);
	}

	[Fact]
	public void TheGalleryListsItsScenariosWithACounterAndBackCloses()
	{
		// Opened for this test only and closed again at its end.
		dbSavedata.SetGalleryOpen(true);
		Menu();
		while (!Selected("cmd_gallery")) GameFixture.Press(KeyCode.DownArrow);
		GameFixture.Press(KeyCode.Return);
		GameFixture.RunUntil(() => uiGallery.isRun() && Object.FindObjectsOfType<uiGallery_ScenarioItem>().Length == 3);
		Transform scenario = GameObject.Find("uiGallery/Scenario").transform;
		Assert.Equal(new[] { "プロローグ　松江へ", "第一章　城下の噂", "第二章　出雲の浜" }, scenario.GetComponentsInChildren<uiGallery_ScenarioItem>().Select(i => i.txtText.text).ToArray());
		// One Down moves to the second of the three scenarios, so the counter reads 2 of 3.
		GameFixture.Press(KeyCode.DownArrow);
		Assert.Equal("2", scenario.Find("Counter/Left").GetComponent<Text>().text);
		Assert.Equal("3", scenario.Find("Counter/Right").GetComponent<Text>().text);
		GameFixture.Press(KeyCode.Escape);
		GameFixture.RunUntil(() => !uiGallery.isRun());
		GameFixture.Run(10);
		Assert.True(Selected("cmd_gallery"));
		dbSavedata.SetGalleryOpen(false);
	}

	/// <summary>The menu's Option: the key config, its rows shown.</summary>
	static void OpenOption()
	{
		Menu();
		while (!Selected("cmd_option")) GameFixture.Press(KeyCode.DownArrow);
		GameFixture.Press(KeyCode.Return);
		// The first row showing UpArrow means the rows are filled.
		GameFixture.RunUntil(() => GameFixture.Find<uiKeyConfig_ListItem>()?.txtKey.text == "UpArrow");
	}

	[Fact]
	public void OptionRebindsAKeyAndTheSystemSaveKeepsIt()
	{
		OpenOption();
		var rows = GameObject.Find("uiKeyConfig").GetComponentsInChildren<uiKeyConfig_ListItem>();
		Assert.Equal(new[] { "上", "UpArrow" }, new[] { rows[0].txtName.text, rows[0].txtKey.text });
		Assert.Equal(new[] { "決定", "Return" }, new[] { rows[4].txtName.text, rows[4].txtKey.text });
		// Return on row 0 starts a key wait, and W becomes its new key.
		GameFixture.Press(KeyCode.Return);
		GameFixture.Press(KeyCode.W);
		GameFixture.Run(5);
		Assert.Equal("W", rows[0].txtKey.text);
		GameFixture.Press(KeyCode.Escape);
		GameFixture.RunUntil(() => !uiKeyConfig.isRun());

		// Defaults are loaded into memory before SystemLoad, so getting W back proves that closing
		// the config saved it.
		GameKey.setDefaultKeyboard();
		uiSaveLoad.SystemLoad();
		GameFixture.RunUntil(() => !uiSaveLoad.isRun());
		Assert.Equal(KeyCode.W, sysInput.GetKeymapKbd(GameKey.Up));
		// Defaults are saved again so later tests find UpArrow bound.
		GameKey.setDefaultKeyboard();
		uiSaveLoad.SystemSave();
		GameFixture.RunUntil(() => !uiSaveLoad.isRun());
	}

	[Fact]
	public void ARightClickEndsAKeyWaitKeepingTheKeyAndThePadsDirectionsCantBeChanged()
	{
		OpenOption();
		uiKeyConfig_List list = uiKeyConfig_List.getObj();
		GameFixture.Press(KeyCode.Return);
		Assert.True(list.isKeyWait());
		GameFixture.Press(KeyCode.Mouse1);
		GameFixture.Run(2);
		Assert.False(list.isKeyWait());
		Assert.True(uiKeyConfig.isRun());
		Assert.Equal(KeyCode.UpArrow, sysInput.GetKeymapKbd(GameKey.Up));

		// pad mode: the directions are axes, so choosing one only says it can't be changed
		GameFixture.Press(KeyCode.Q);
		// Q switches the config to pad mode.
		Assert.True(uiKeyConfig.isModeGamePad());
		GameFixture.Press(KeyCode.Return);
		GameFixture.RunUntil(() => GameFixture.Find<uiMsgbox>() != null);
		Assert.Equal(dbCore.GetStrSystem(143), GameFixture.Find<uiMsgbox>().txtMessage.text);
		Assert.False(list.isKeyWait());
		GameFixture.Press(KeyCode.Return);
		GameFixture.RunUntil(() => GameFixture.Find<uiMsgbox>() == null);
		GameFixture.Run(20);
		// Right-click outside a key wait closes the config.
		GameFixture.Press(KeyCode.Mouse1);
		GameFixture.RunUntil(() => !uiKeyConfig.isRun());
	}
}
