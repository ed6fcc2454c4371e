/*
 * These tests run sample scripts through AdvEngineMain and check the screens their lines open: a
 * choice, a talk topic list, item showing, a movie, game over, and the save and delete slot lists.
 * Start waits for a screen and then 30 frames for it to finish opening. Finish sends keys, then
 * pumps frames until the script stops, recording each new message and closing it with Return.
 * Results are read back through the flags the scripts set, the screens' static result calls, the
 * slot files and logged engine calls.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>The screens script lines start: a choice, a character's topics, showing an item, a movie, game over.</summary>
[Collection("Game")]
public class ScriptScreenTests
{
	readonly GameFixture fx;
	public ScriptScreenTests(GameFixture fx) { this.fx = fx; GameFixture.Quiet(); }

	/// <summary>
	/// Slots are numbered from 0, with the file number padded to two digits.
	/// </summary>
	string SlotFile(int slot) { return System.IO.Path.Combine(fx.DataPath, "save", "slot" + slot.ToString("D2") + ".dat"); }

	/// <summary>
	/// The property is null while no message window exists.
	/// </summary>
	static Text Message { get { return GameObject.Find("AdvEngine/UI/Root/MessageWindow/txtMessage")?.GetComponent<Text>(); } }

	static Text TextOf(string root, string name) { return GameObject.Find(root).FindDeep(name).GetComponent<Text>(); }

	/// <summary>The texts of the rows below a list (its hidden template left out).</summary>
	static string[] Rows(string list)
	{
		// Only active children are read, which skips the inactive template row. Each row's label
		// is its "Text" child.
		return GameObject.Find(list).transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.Find("Text").GetComponent<Text>().text).ToArray();
	}

	/// <summary>Runs the script until the condition holds, then lets the screen finish opening.</summary>
	static void Start(string path, Func<bool> shown)
	{
		AdvEngineMain.StartScript(path);
		GameFixture.RunUntil(shown);
		GameFixture.Run(30);
	}

	/// <summary>Presses keys, then runs until the script has ended (reading the messages it shows on the way).</summary>
	static string[] Finish(params KeyCode[] keys)
	{
		// The keys go in before any frames run, so they act on the screen that is already open.
		foreach (KeyCode k in keys) GameFixture.Press(k);
		var seen = new System.Collections.Generic.List<string>();
		GameFixture.RunUntil(() =>
		{
			// A message is recorded only when its text differs from the last one recorded, so a
			// message that stays on screen over several frames is listed once. Return then
			// advances the script.
			if (Message != null && Message.gameObject.activeInHierarchy && Message.text != seen.LastOrDefault()) { seen.Add(Message.text); GameFixture.Press(KeyCode.Return); }
			return !AdvEngineMain.isScriptRun();
		});
		return seen.ToArray();
	}

	[Fact]
	public void AThreeWayChoicePutsTheNumberPickedInTheFlag()
	{
		dbSavedata.SetGameStartParameter();
		AdvEngineMain.StartScript("sample/select");
		GameFixture.RunUntil(() => Message != null && Message.text == "どこへ行こう？");
		GameFixture.Press(KeyCode.Return);
		GameFixture.RunUntil(() => GameFixture.Find<uiAdvSelect>()?.isRun() == true);
		GameFixture.Run(30);
		Assert.Equal(new[] { "松江城", "宍道湖", "塩見縄手" }, Rows("AdvEngine/UI/Root/SelectWindow/Items"));
		// the script sees 2: only its line for 2 runs
		string[] seen = Finish(KeyCode.DownArrow, KeyCode.Return);
		Assert.Equal("宍道湖へ行こう。", seen.Last());
		Assert.DoesNotContain("松江城へ行こう。", seen);
		// The second row was picked, so the flag holds 2, counted from 1.
		Assert.Equal(2, dbSavedata.GetFlag("sample_where"));
		// Once the choice is made, the select window is gone from the scene.
		Assert.Null(GameObject.Find("AdvEngine/UI/Root/SelectWindow"));
	}

	[Fact]
	public void TalkListsTheTopicsRunsThePickedOnesScriptAndShowsTheNoTopicText()
	{
		const string list = "uiTalkWindow/BaseImage/Items";
		// Three children means the template plus the two topics that Rows returns.
		Start("sample/talk", () => GameObject.Find(list)?.transform.childCount == 3);
		Assert.Equal(new[] { "松江城のこと", "新しい生活のこと" }, Rows(list));
		// Down then Return picks the second topic. Its script shows exactly one message, and the
		// window then closes.
		Assert.Equal(new[] { "新しい生活にはもう慣れた？" }, Finish(KeyCode.DownArrow, KeyCode.Return));
		Assert.Null(GameObject.Find("uiTalkWindow"));

		Start("sample/talk", () => GameObject.Find(list)?.transform.childCount == 3);
		// Escape leaves with no messages shown, and the talk reports a cancel.
		Assert.Empty(Finish(KeyCode.Escape));
		Assert.True(uiTalk.IsCancel());

		// a character with no topics: the notice (the area's own, else the common one), closed by any key
		foreach (int area in new[] { 5, 6 })
		{
			dbSavedata.SetSaveAreaID(area);
			Start("sample/talk_none", () => GameObject.Find("uiTalkWindow") != null);
			// Area 6 has its own notice, while area 5 falls back to menu string 18.
			Assert.Equal(area == 6 ? "武家屋敷の前は静かだ。" : dbCore.GetStrMenu(18), TextOf("uiTalkWindow", "NoItems").text);
			Assert.Empty(Finish(KeyCode.Return));
			Assert.Null(GameObject.Find("uiTalkWindow"));
		}
	}

	[Fact]
	public void PointingAtATwoDigitTopicInAScrolledListPicksIt()
	{
		var rows = new System.Collections.Generic.List<string[]>();
		// Character 9 gets 12 topics with ids 900 to 911.
		for (int i = 0; i < 12; i++) rows.Add(new[] { "9", (900 + i).ToString(), "topic" + i });
		dbChara.SetHearData(rows);
		uiTalk.Create(9);
		// 13 children are the template plus the 12 topic rows.
		GameFixture.RunUntil(() => GameObject.Find("uiTalkWindow/BaseImage/Items")?.transform.childCount == 13);
		GameFixture.Run(30);
		// down to topic 9: the list has scrolled by 6
		for (int i = 0; i < 9; i++) GameFixture.Press(KeyCode.DownArrow);
		// Pointing at TalkItem11 after the list has scrolled must pick id 911, the twelfth topic.
		GameFixture.Find<uiTalk>().onSelectItemPointerIn(null, GameObject.Find("uiTalkWindow/BaseImage/Items/TalkItem11"));
		GameFixture.Run(2);
		GameFixture.Press(KeyCode.Return);
		GameFixture.RunUntil(() => !uiTalk.isRun());
		Assert.Equal(911, uiTalk.ReturnData());
		// the tables back as the game loads them
		dbCore.Initialize();
		GameFixture.RunUntil(dbCore.isInitialized);
	}

	[Fact]
	public void ShowItemPagesTheOwnedItemsAndRunsThePickedOnesScript()
	{
		dbSavedata.SetGameStartParameter();
		uiItemPart part = null;
		// The condition stores the item part and waits until it shows a name, so the page text can
		// be read.
		Start("sample/show_items", () => (part = GameFixture.Find<uiItemPart>()) != null && part.item_nameText.text.Length > 0);
		Func<string> page = () =>
		{
			var size = ((RectTransform)part.transform.Find("ItemIcon")).sizeDelta;
			// Each page is summed up as counter, name, note, icon texture and icon size. The size
			// differs by item (360x180, 180x360, 360x360).
			return string.Join(" ", TextOf("ShowItem", "itemtext_num").text, part.item_nameText.text, part.item_memoText.text, part.item_iconImage.sprite.texture.name, size.x + "x" + size.y);
		};
		Assert.Equal("01/03 古い鍵 松江城の近くで拾った鍵。\n錆びついている。 item_01 360x180", page());
		GameFixture.Press(KeyCode.RightArrow);
		GameFixture.RunUntil(() => part.item_nameText.text == "お守り");
		Assert.Equal("02/03 お守り 出雲大社のお守り。 item_02 180x360", page());
		// Left from the first page goes round to the last
		GameFixture.Press(KeyCode.LeftArrow);
		GameFixture.RunUntil(() => part.item_nameText.text == "古い鍵");
		GameFixture.Press(KeyCode.LeftArrow);
		GameFixture.RunUntil(() => part.item_nameText.text == "地図");
		Assert.Equal("03/03 地図 松江の古い地図。 item_03 360x360", page());
		Assert.Equal(new[] { "ずいぶん古い地図だね。" }, Finish(KeyCode.Return));
		// Enter on the third page runs that item's script, and the shown item id is 3.
		Assert.Equal(3, uiShowItem.GetItemId());

		Start("sample/show", () => GameFixture.Find<uiItemPart>() != null);
		// Escape closes the item screen without running a script, and it reports a cancel.
		Assert.Empty(Finish(KeyCode.Escape));
		Assert.True(uiShowItem.IsCancel());

		// with no items: the notice, closed by Back
		dbSavedata.SetGameStartParameter();
		var log = GameFixture.LogDuring(() => Start("sample/show", () => GameObject.Find("ShowItem") != null));
		// With nothing owned, the screen must open without any logged exception and show menu
		// string 19.
		Assert.DoesNotContain(log, l => l.Contains("Exception"));
		Assert.Equal(dbCore.GetStrMenu(19), TextOf("ShowItem", "NoItems").text);
		Assert.Empty(Finish(KeyCode.Escape));
		Assert.Null(GameObject.Find("ShowItem"));
	}

	[Fact]
	public void AMoviePlaysWithItsSubtitlesAndEnterAsksWhetherToSkipIt()
	{
		var log = GameFixture.LogDuring(() => { AdvEngineMain.StartScript("sample/movie"); GameFixture.RunUntil(() => uiMovie.GetCurrentTimeMs() > 0); });
		Assert.Contains("VideoPlayer.Play op.mp4", log);
		// Subtracting the movie's own time from the clock gives the moment it started, so the
		// total duration can be checked after the script ends.
		float start = Time.time - uiMovie.GetCurrentTimeMs() / 1000f;
		Text sub = TextOf("uiMovie", "subTitle_00");
		GameFixture.RunUntil(() => sub.text.Length > 0);
		Assert.Equal("この街には、古い言い伝えがある。", sub.text);
		// The subtitle ranges leave 40 ms of slack for the frame on which the change is seen.
		Assert.InRange(uiMovie.GetCurrentTimeMs(), 500, 540);
		GameFixture.RunUntil(() => sub.text == "神々が集う国、出雲。");
		Assert.InRange(uiMovie.GetCurrentTimeMs(), 2000, 2040);
		Finish();
		// The movie plus the script's end take between 4 and 4.1 seconds of game time.
		Assert.InRange(Time.time - start, 4f, 4.1f);
		Assert.Null(GameObject.Find("uiMovie"));

		// Enter pauses it and asks; No goes on, Yes stops it
		Start("sample/movie", () => uiMovie.GetCurrentTimeMs() > 0);
		GameFixture.Press(KeyCode.Return);
		GameFixture.RunUntil(() => GameFixture.Find<uiYesNo>() != null);
		// The paused time is recorded, and 60 frames later it must be unchanged.
		int at = uiMovie.GetCurrentTimeMs();
		Assert.Equal(dbCore.GetStrSystem(DB_SYSTEM.SKIPCONFIRMATION), GameFixture.Find<uiYesNo>().txtMessage.text);
		GameFixture.Run(60);
		Assert.True(uiMovie.isPause());
		Assert.Equal(at, uiMovie.GetCurrentTimeMs());
		// Right moves the answer to No, so Return resumes. Thirty frames later the movie has
		// played roughly another 500 ms.
		GameFixture.Press(KeyCode.RightArrow);
		GameFixture.Press(KeyCode.Return);
		GameFixture.Run(30);
		Assert.False(uiMovie.isPause());
		Assert.InRange(uiMovie.GetCurrentTimeMs(), at + 500, at + 550);
		GameFixture.Press(KeyCode.Return);
		GameFixture.RunUntil(() => GameFixture.Find<uiYesNo>() != null);
		at = uiMovie.GetCurrentTimeMs();
		// Return on the second question answers Yes and stops the movie, well before the 2000 ms
		// subtitle.
		Finish(KeyCode.Return);
		Assert.True(at < 2000, "played past " + at);
		Assert.Null(GameObject.Find("uiMovie"));
	}

	[Fact]
	public void GameOverStopsTheMusicFadesOutAndLoadsTheTitle()
	{
		// Part BGM 19 is started and must be playing before the game-over script runs.
		GameSound.PlayPartBgm(19);
		GameScene.ScreenFadeEnd(0f);
		AudioSource bgm = GameObject.Find("sysSound/Bgm0").GetComponent<AudioSource>();
		GameFixture.Run(2);
		Assert.True(bgm.isPlaying);
		AdvEngineMain.StartScript("sample/gameover");
		// Once the music has stopped, the fade alpha is still below 0.1. After the title scene
		// loads, it reads 1.
		GameFixture.RunUntil(() => !bgm.isPlaying);
		Assert.True(GameFixture.Find<GameScene>().transform.Find("Fade").GetComponent<CanvasGroup>().alpha < 0.1f);
		GameFixture.RunUntilLogged("LoadScene title");
		Assert.Equal("title", SceneManager.GetActiveScene().name);
		Assert.Equal(1f, GameFixture.Find<GameScene>().transform.Find("Fade").GetComponent<CanvasGroup>().alpha);
		// the title part ends the shift and fades in; then the game-over screen goes and the script ends
		GameFixture.Run(120);
		// If the part shift is still running after 120 frames, it is ended and faded here so
		// Finish can see the script stop.
		if (GameScene.isPartShifting()) { GameScene.PartShiftEnd(); GameScene.ScreenFadeEnd(0f); }
		Finish();
		Assert.False(uiGameover.isRun());
		Assert.Null(GameObject.Find("uiGameover"));
	}

	/// <summary>The save screen has opened: its slots are read and it has faded in.</summary>
	static bool SaveScreenOpen()
	{
		GameObject list = GameObject.Find("Prefabs/saveload/uiSaveLoadList/Canvas/List");
		// The list counts as open only once its canvas group has reached an alpha of exactly 1.
		return list != null && list.GetComponent<CanvasGroup>().alpha == 1f;
	}

	static int SaveCursor { get { return GameObject.Find("Prefabs/saveload/uiSaveLoadList").GetComponentInChildren<sysUiScrollViewControl>().GetCursorPos(); } }

	/// <summary>Runs sample/save and saves into the slot (from 0) as a player would: down to it, Enter, Yes.</summary>
	static void SaveThroughTheScript(int slot)
	{
		Start("sample/save", () => Message != null && Message.text == "ここで記録しておこう。");
		GameFixture.Press(KeyCode.Return);
		GameFixture.RunUntil(SaveScreenOpen);
		while (SaveCursor < slot) GameFixture.Press(KeyCode.DownArrow);
		GameFixture.Press(KeyCode.Return);
		GameFixture.RunUntil(() => GameFixture.Find<uiYesNo>() != null);
		// The question shows the slot number plus one, so slot 2 is asked about as 3.
		Assert.Equal(string.Format(dbCore.GetStrSystem(40), slot + 1), GameFixture.Find<uiYesNo>().txtMessage.text);
		GameFixture.Press(KeyCode.Return);
		// the script waits while the screen saves and closes
		GameFixture.Run(30);
		// Thirty frames after Yes, the screen is still running and the script still shows its
		// earlier message. The next message appears only once the screen has closed.
		Assert.True(uiSaveLoad.isRun());
		Assert.Equal("ここで記録しておこう。", Message.text);
		GameFixture.RunUntil(() => Message.text == "記録した。");
		Assert.False(uiSaveLoad.isRun());
		Finish();
	}

	[Fact]
	public void ASaveLineSavesThePlayIntoTheSlotPickedAndTheScriptGoesOnOnceTheScreenHasClosed()
	{
		dbSavedata.SetGameStartParameter();
		dbSavedata.SetFlag("saved_flag", 7);
		SaveThroughTheScript(2);
		Assert.True(System.IO.File.Exists(SlotFile(2)));
		// Only the chosen slot is written.
		Assert.False(System.IO.File.Exists(SlotFile(1)));

		// what was saved loads back
		dbSavedata.SetGameStartParameter();
		uiSaveLoad.LoadGame();
		GameFixture.RunUntil(SaveScreenOpen);
		// The load list opens with its cursor on slot 2, the slot that was just saved.
		Assert.Equal(2, SaveCursor);
		GameFixture.Press(KeyCode.Return);
		GameFixture.RunUntil(() => GameFixture.Find<uiYesNo>() != null);
		GameFixture.Press(KeyCode.Return);
		GameFixture.RunUntil(() => !uiSaveLoad.isRun());
		Assert.True(uiSaveLoad.isCompleteLoaded());
		uiSaveLoad.SetLoadFinish();
		Assert.Equal(7, dbSavedata.GetFlag("saved_flag"));
		// The slot file is removed so later tests start with slot 2 empty.
		System.IO.File.Delete(SlotFile(2));
	}

	[Fact]
	public void ADeleteLineRemovesThePickedSlotAndItsDeleteAllButtonAsksTwiceThenRemovesEverySave()
	{
		dbSavedata.SetGameStartParameter();
		// Slots 0 and 1 are both filled first, so the single delete can be shown to leave slot 1
		// in place.
		SaveThroughTheScript(0);
		SaveThroughTheScript(1);
		Start("sample/delete", SaveScreenOpen);
		GameObject deleteAll = GameObject.Find("Prefabs/saveload/uiSaveLoadList/Canvas/DeleteAll");
		Assert.NotNull(deleteAll);
		GameFixture.Press(KeyCode.Return);
		GameFixture.RunUntil(() => GameFixture.Find<uiYesNo>() != null);
		// Return without moving asks about the slot shown as 1, which is slot 0.
		Assert.Equal(string.Format(dbCore.GetStrSystem(43), 1), GameFixture.Find<uiYesNo>().txtMessage.text);
		Assert.Equal(new[] { "記録を整理した。" }, Finish(KeyCode.Return));
		Assert.False(System.IO.File.Exists(SlotFile(0)));
		Assert.True(System.IO.File.Exists(SlotFile(1)));

		// the delete-all button, as a click sends it: two questions, then everything goes
		Start("sample/delete", SaveScreenOpen);
		// The click on the delete-all button must be handled. It leads to system strings 49 and 50
		// as questions and 51 as the closing message.
		Assert.True(UnityEngine.EventSystems.EventSystem.Click(deleteAll));
		GameFixture.RunUntil(() => GameFixture.Find<uiYesNo>() != null);
		Assert.Equal(dbCore.GetStrSystem(49), GameFixture.Find<uiYesNo>().txtMessage.text);
		GameFixture.Press(KeyCode.Return);
		GameFixture.RunUntil(() => GameFixture.Find<uiYesNo>()?.txtMessage.text == dbCore.GetStrSystem(50));
		GameFixture.Press(KeyCode.Return);
		GameFixture.RunUntil(() => GameFixture.Find<uiMsgbox>()?.txtMessage.text == dbCore.GetStrSystem(51));
		Assert.False(System.IO.File.Exists(SlotFile(1)));
		Assert.Equal(new[] { "記録を整理した。" }, Finish(KeyCode.Return));
		// the system save went with them; the other tests keep one
		uiSaveLoad.SystemSave();
		GameFixture.RunUntil(() => !uiSaveLoad.isRun());
	}
}
