/*
 * Checks GameCore's static builders of resource paths and display strings, and one GameKey name
 * lookup, against the data the shared fixture installed. The voice cases rely on the sound bundles
 * bound there.
 */
using Xunit;

[Collection("Game")]
public class GameCoreTests
{
	public GameCoreTests(GameFixture fx) { GameFixture.Quiet(); }

	[Fact]
	public void VoicePathsAreLookedUpThroughTheBoundSoundBundles()
	{
		// heroine voices (ids 1, 3, 4): the chosen heroine's folder first, then the other
		Assert.Equal("hida/03_000001", GameCore.CreateVoicePath("03_000001"));
		Assert.Equal("mina/03_000002", GameCore.CreateVoicePath("03_000002"));
		// other ids: their own folder, then the mob folders
		Assert.Equal("mob1/05_000001", GameCore.CreateVoicePath("05_000001"));
		// Ids found in no folder, and ids without an underscore, come back as the id after a
		// not-found marker.
		Assert.Equal("notFoundVoiceFile-->05_000009", GameCore.CreateVoicePath("05_000009"));
		Assert.Equal("notFoundVoiceFile-->nounderscore", GameCore.CreateVoicePath("nounderscore"));
	}

	[Fact]
	public void PathsAndTextLookups()
	{
		Assert.Equal("bgm/019", GameCore.CreateBgmPath(19));
		// Sound effect 12 is padded to four digits under folder 00.
		Assert.Equal("00/00_0012", GameCore.CreateSePath(12));
		// Only the last segment of the given path is kept.
		Assert.Equal("game/ja/script/text/c01", GameCore.CreateScriptTextDataPath("a/b/c01"));
		Assert.Equal("click/" + dbSavedata.GetStoryProgressChapter().ToString("D2") + "/x", GameCore.GetClickObjectScriptPath("x"));
		Assert.Equal(dbCore.GetStrSystem(54), GameCore.GetRouteName(dbSavedata.AdvRoute.Hime));
		Assert.Equal(dbCore.GetStrSystem(53), GameCore.GetRouteName((dbSavedata.AdvRoute)99));
		Assert.Equal("L/R", GameCore.GetSystemButtonStr(GameCore.SystemButtonType.LR));
		Assert.Equal("手紙を書く", GameCore.uiLetterGetSelectionStr(1, 2, 1, 0));
		Assert.Equal("上", GameKey.SearchConfigKeyName(GameKey.Up));
	}
}
