/*
 * Sets a known save state and loads the debug scene additively. It then puts two images under a
 * centred pointer, one of them refusing raycasts, and checks the overlays' text after a few
 * frames. The text covers the area and character state, BGM, memory use and the names hit under
 * the pointer. Moving the pointer to the corner must show "---".
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>The debug overlays, loaded over the running game.</summary>
[Collection("Game")]
public class DebugTests
{
	public DebugTests(GameFixture fx) { GameFixture.Quiet(); }

	static string Text(string path) { return GameObject.Find(path).GetComponent<Text>().text; }

	[Fact]
	public void TheOverlaysShowTheSaveStateMemoryAndWhatIsUnderThePointer()
	{
		// The game-start parameters produce the area and character lines checked below.
		dbSavedata.SetGameStartParameter();
		dbSavedata.SetNowTimeZone(dbSavedata.TimeZone.Night);
		SceneManager.LoadScene("debug", LoadSceneMode.Additive);
		// a graphic at the screen's centre, and a button over it that refuses raycasts
		var target = new GameObject("target", typeof(Image));
		var ignored = new GameObject("ignored", typeof(Image), typeof(IgnoreTouch));
		Input.mousePosition = new Vector3(Screen.width / 2f, Screen.height / 2f);
		GameFixture.Run(3);

		Assert.Equal("id[ 5 ] , name[ 松江城 ] , story[ 000000 ] , time_zone[ Night ] chapterName[ プロローグ ]", Text("SaveDebugArea/nowArea/Text"));
		Assert.Equal("id[1] name[アヤ            ] inside[coma_aya_01         ] bg[coma_bg_castle      ] isDisp[True] \n"
			+ "id[3] name[ユカリ          ] inside[coma_yukari_01      ] bg[coma_bg_castle      ] isDisp[False] ", Text("SaveDebugArea/AreaChara/Text"));
		Assert.StartsWith("playingBgm[", Text("SaveDebugArea/bgm/bgm_main"));
		Assert.Matches(@"^: +\d+ MB / +\d+ KB / +\d+ B$", Text("dbgGCInfo/MemMonoUsed/text"));
		string[] hits = Text("dbgTouchInfo/text").Split('\n');
		Assert.Contains("target", hits);
		Assert.DoesNotContain("ignored", hits);

		// nothing at the screen's corner
		Input.mousePosition = Vector3.zero;
		GameFixture.Run(2);
		Assert.Equal("---", Text("dbgTouchInfo/text"));
		Object.Destroy(target);
		Object.Destroy(ignored);
		// The overlay roots are destroyed so they do not stay in later tests' scenes.
		foreach (string root in new[] { "SaveDebugArea", "dbgGCInfo", "dbgTouchInfo", "SaveDebug" }) Object.Destroy(GameObject.Find(root));
		GameFixture.Run(1);
	}
}
