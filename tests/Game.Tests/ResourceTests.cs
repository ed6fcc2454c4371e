/*
 * These tests check the packed-asset lookups: GameResources' synchronous and async loads, GameFs's
 * callback loaders and existence checks, and voice lookup in the bound sound bundles. Paths match
 * regardless of case. An unknown path yields null or a false check. Async requests finish only
 * after frames have run, so those tests pump frames with GameFixture.RunUntil before reading
 * results.
 */
using UnityEngine;
using Xunit;

[Collection("Game")]
public class ResourceTests
{
	public ResourceTests(GameFixture fx) { GameFixture.Quiet(); }

	[Fact]
	public void LoadGivesThePackedAssetForAKnownPathInAnyCaseAndNullOtherwise()
	{
		// The non-generic Load returns the raw table, whose text holds an entry made of 17
		// followed by a tab.
		var text = (TextAsset)GameResources.Load("Game/JA/System/String/Menu");
		Assert.Contains("17\t", text.text);
		// An all-lower-case path still finds the prefab, and the prefab keeps its own name.
		Assert.Equal("uiYesNo", GameResources.Load<GameObject>("prefabs/common/uiyesno").name);
		Sprite icon = GameResources.Load<Sprite>("ui/saveload/SaveIcon_001");
		// The sprite keeps the 120x68 rect it was packed with.
		Assert.Equal(new Vector2(120, 68), icon.rect.size);
		Assert.True(GameResources.CheckPath("PREFABS/saveload/uiSaveLoad"));
		Assert.False(GameResources.CheckPath("prefabs/none"));
		Assert.Null(GameResources.Load("prefabs/none"));
		Assert.Null(GameResources.Load<Sprite>("prefabs/none"));
	}

	[Fact]
	public void LoadAsyncCompletesOverFrames()
	{
		GameResourceRequest texture = GameResources.LoadAsync("ui/saveload/SaveIcon_002");
		GameResourceRequest sprite = GameResources.LoadAsync<Sprite>("ui/saveload/SaveIcon_002");
		GameResourceRequest missing = GameResources.LoadAsync("ui/none");
		// A request is not done on the frame it was made, so callers must wait for isDone.
		Assert.False(texture.isDone);
		GameFixture.RunUntil(() => texture.isDone && sprite.isDone && missing.isDone);
		// The untyped request yields a Texture2D, while the Sprite-typed request for the same path
		// yields a Sprite.
		Assert.Equal(120, ((Texture2D)texture.asset).width);
		Assert.IsType<Sprite>(sprite.asset);
		Assert.Null(missing.asset);
	}

	[Fact]
	public void GameFsDeliversThroughItsCallbacks()
	{
		// none starts as a non-null array so the assertion proves the callback ran and handed over
		// null.
		byte[] file = null, none = new byte[1];
		Object prefab = null, sprite = null;
		bool threadedNone = false;
		System.Collections.IEnumerator Threaded(byte[] bytes, object[] o) { threadedNone = bytes == null; yield break; }
		GameFs.LoadFile((bytes, o) => file = bytes, "game/ja/system/string/scripter");
		GameFs.LoadFile((bytes, o) => none = bytes, "game/none");
		// For a missing path the callback has already run before any frame passes.
		Assert.Null(none);
		// the enumerator callback runs for a bad path too, with no bytes
		GameFs.LoadFileThreadCallback(null, Threaded, "game/none");
		GameFs.LoadResources((obj, o) => prefab = obj, "prefabs/common/uiMsgbox");
		GameFs.LoadResourcesSprite((obj, o) => sprite = obj, "ui/saveload/SaveIcon_003");
		GameFsCheckExistOperation exist = GameFs.checkFileExistOperation("prefabs/common/uiMsgbox");
		GameFsCheckExistOperation absent = GameFs.checkFileExistOperation("prefabs/none");
		// A check on a missing path is finished at once and reports false.
		Assert.True(absent.IsDone());
		Assert.False(absent.isFileExist);
		// The remaining loads and the existing-file check complete only once frames are run.
		GameFixture.RunUntil(() => file != null && prefab != null && sprite != null && exist.IsDone() && threadedNone);
		Assert.StartsWith("# dbScripterText", System.Text.Encoding.UTF8.GetString(file));
		Assert.Equal("uiMsgbox", prefab.name);
		Assert.IsType<Sprite>(sprite);
		Assert.True(exist.isFileExist);
	}

	[Fact]
	public void VoiceFilesAreLookedUpInTheBoundSoundBundles()
	{
		// A voice counts as present only when its bundle is bound and contains that file. A
		// missing file or an unbound bundle both give false.
		Assert.True(GameFs.isVoiceFileExist("hida/03_000001"));
		Assert.False(GameFs.isVoiceFileExist("hida/03_000002"));
		Assert.False(GameFs.isVoiceFileExist("nobundle/03_000001"));
	}
}
