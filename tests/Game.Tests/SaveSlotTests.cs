/*
 * These tests drive the save, load and delete of game slots the way a player would. uiSaveLoad's
 * static SaveGame, LoadGame or DeleteGame opens the slot list, keys move the cursor and answer the
 * confirmations, and the test checks the slot files in the fixture's save folder and the restored
 * flags. Pick and Save wrap the shared key sequence. Tests that remove the system save write it
 * again, and damaged slot files are deleted, so the shared game stays usable for later tests.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Save slots through uiSaveLoad's static calls, driven by keys as a player would.</summary>
[Collection("Game")]
public class SaveSlotTests
{
	readonly GameFixture fx;
	public SaveSlotTests(GameFixture fx) { this.fx = fx; GameFixture.Quiet(); }

	/// <summary>
	/// Slots are numbered from 0 and padded to two digits, so slot 4 is slot04.dat.
	/// </summary>
	string Slot(int n) { return Path.Combine(fx.DataPath, "save", "slot" + n.ToString("D2") + ".dat"); }

	/// <summary>A row of the open list (looked up without making placeholders).</summary>
	static Transform Row(int n)
	{
		// Only rows that already exist under the list are scanned by name ("item" plus the
		// number). A missing list or row gives null.
		var list = GameFixture.Find<sysUiScrollViewControl>();
		if (list == null) return null;
		foreach (Transform row in list.transform) if (row.name == "item" + n) return row;
		return null;
	}

	static string RowText(int n, string field) { return Row(n).Find(field).GetComponent<Text>().text; }

	/// <summary>Picks a slot (the cursor goes to the top with PageLeft, then down) and answers Yes.</summary>
	static void Pick(int slot)
	{
		// The test waits for the list to exist with row 0 active, then runs 5 more frames so key
		// presses are not lost while the list is still opening.
		GameFixture.RunUntil(() => GameFixture.Find<uiSaveLoadDefUI>() != null && GameFixture.Find<sysUiScrollViewControl>() != null && Row(0) != null && Row(0).gameObject.activeSelf);
		GameFixture.Run(5);
		// Q moves the cursor to the top, so the number of Down presses equals the 0-based slot.
		GameFixture.Press(KeyCode.Q);
		for (int i = 0; i < slot; i++) GameFixture.Press(KeyCode.DownArrow);
		GameFixture.Press(KeyCode.Return);
		GameFixture.RunUntil(() => GameFixture.Find<uiYesNo>() != null);
		// Return answers the yes/no question with Yes, starting the save or delete. The test then
		// waits until the screen has closed.
		GameFixture.Press(KeyCode.Return);
		GameFixture.RunUntil(() => !uiSaveLoad.isRun());
	}

	static void Save(int slot)
	{
		uiSaveLoad.SaveGame();
		Pick(slot);
	}

	[Fact]
	public void SaveShowsTheSlotInTheListAndLoadRestoresTheState()
	{
		// The flag is set to 42 before the save and cleared after it, so only the load can bring
		// 42 back.
		dbSavedata.SetFlag("slot_test", 42);
		Save(1);
		Assert.True(File.Exists(Slot(1)));
		dbSavedata.SetFlag("slot_test", 0);

		uiSaveLoad.LoadGame();
		GameFixture.RunUntil(() => Row(1) != null && Row(1).gameObject.activeSelf);
		GameFixture.Run(5);
		// Row 1 shows "2", so slot numbers are displayed from 1.
		Assert.Equal("2", RowText(1, "txtSlotNo"));
		Assert.Equal(dbSavedata.GetChapterName(), RowText(1, "txtTitleName"));
		Assert.StartsWith("プレイ時間", RowText(1, "txtSubTitleName"));
		Assert.Matches(@"^\d{4}/\d\d/\d\d/ \d\d:\d\d:\d\d$", RowText(1, "txtSaveDate"));
		// The icon's sprite name is the chapter's icon number padded to three digits.
		Assert.Equal("SaveIcon_" + uiSaveLoad.getGameSaveIconNumber(dbSavedata.GetStoryProgressChapter()).ToString("D3"), Row(1).Find("saveIconObj/body").GetComponent<Image>().sprite.name);
		// An empty slot shows system string 45.
		Assert.Equal(dbCore.GetStrSystem(45), RowText(0, "txtNoData"));
		// the list opens on the latest save, the other rows dimmed
		Assert.Equal(1f, Row(1).GetComponent<CanvasGroup>().alpha);
		Assert.Equal(0.5f, Row(0).GetComponent<CanvasGroup>().alpha);
		// The cursor already sits on the latest save, so Return without moving picks slot 1.
		GameFixture.Press(KeyCode.Return);
		GameFixture.RunUntil(() => GameFixture.Find<uiYesNo>() != null);
		GameFixture.Press(KeyCode.Return);
		GameFixture.RunUntil(() => !uiSaveLoad.isRun());
		Assert.Equal(42, dbSavedata.GetFlag("slot_test"));
		Assert.True(uiSaveLoad.isCompleteLoaded());
		// SetLoadFinish is called only after the load has been confirmed complete.
		uiSaveLoad.SetLoadFinish();
	}

	[Fact]
	public void DeleteEmptiesASlotAndDeleteAllEmptiesEverySlot()
	{
		Save(2);
		Save(3);
		uiSaveLoad.DeleteGame();
		Pick(2);
		Assert.False(File.Exists(Slot(2)));
		Assert.True(File.Exists(Slot(3)));

		uiSaveLoad.DeleteGame();
		GameFixture.RunUntil(() => GameFixture.Find<uiSaveLoadDefUI>() != null && Row(0) != null && Row(0).gameObject.activeSelf);
		// onDeleteAll is called directly. It asks two questions, each answered Yes by the loop,
		// and then shows message 51, which waits for a key.
		uiSaveLoadDefUI.getObj().onDeleteAll();
		for (int i = 0; i < 2; i++)
		{
			GameFixture.RunUntil(() => GameFixture.Find<uiYesNo>() != null);
			GameFixture.Press(KeyCode.Return);
		}
		GameFixture.RunUntil(() => GameFixture.Find<uiMsgbox>() != null && GameFixture.Find<uiMsgbox>().isPushKeyWait());
		Assert.Equal(dbCore.GetStrSystem(51), GameFixture.Find<uiMsgbox>().txtMessage.text);
		GameFixture.Press(KeyCode.Return);
		GameFixture.RunUntil(() => !uiSaveLoad.isRun());
		Assert.False(File.Exists(Slot(3)));
		// Delete-all also removes system.dat, so the system save is written again afterwards for
		// the other tests.
		Assert.False(File.Exists(Path.Combine(fx.DataPath, "save", "system.dat")));
		uiSaveLoad.SystemSave();
		GameFixture.RunUntil(() => !uiSaveLoad.isRun());
	}

	[Fact]
	public void ASlotThatCantBeReadShowsTheLoadError()
	{
		Save(4);
		byte[] bytes = File.ReadAllBytes(Slot(4));
		// Flipping all bits of byte 10 makes the slot unreadable, and loading it shows system
		// string 47.
		bytes[10] ^= 0xff;
		File.WriteAllBytes(Slot(4), bytes);
		uiSaveLoad.LoadGame();
		GameFixture.RunUntil(() => Row(0) != null && Row(0).gameObject.activeSelf);
		GameFixture.Run(5);
		// Return picks the slot under the cursor as the list opens. The slot 4 file is the one
		// this test damaged.
		GameFixture.Press(KeyCode.Return);
		GameFixture.RunUntil(() => GameFixture.Find<uiYesNo>() != null);
		GameFixture.Press(KeyCode.Return);
		GameFixture.RunUntil(() => GameFixture.Find<uiMsgbox>() != null && GameFixture.Find<uiMsgbox>().isPushKeyWait());
		Assert.Equal(dbCore.GetStrSystem(47), GameFixture.Find<uiMsgbox>().txtMessage.text);
		GameFixture.Press(KeyCode.Return);
		// Escape closes the list after the error message, and the failed load must not count as
		// complete.
		GameFixture.Press(KeyCode.Escape);
		GameFixture.RunUntil(() => !uiSaveLoad.isRun());
		Assert.False(uiSaveLoad.isCompleteLoaded());
		File.Delete(Slot(4));
	}
}
