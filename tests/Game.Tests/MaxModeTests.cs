using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>MAX mode started by a script line in the quest screen; the quest screen's effects and place name.</summary>
[Collection("Game")]
public class MaxModeTests
{
	public MaxModeTests(GameFixture fx) { GameFixture.Quiet(); }

	static Text Message { get { return GameObject.Find("AdvEngine/UI/Root/MessageWindow/txtMessage")?.GetComponent<Text>(); } }
	static GameObject Max { get { return GameObject.Find("uiMaxMode"); } }
	/// <summary>The level the gauge shows: the name of its text image (ui_max_level_N).</summary>
	static string Shown { get { return Max?.FindDeep("TextImage").GetComponent<Image>().sprite?.texture.name; } }
	static ParticleSystem Smoke { get { return GameObject.Find("ScreenAroundEffect/Smoke").GetComponent<ParticleSystem>(); } }

	static void Quest()
	{
		// an area without a script of its own
		dbSavedata.SetSaveAreaID(8);
		SceneManager.LoadScene("quest");
		GameFixture.RunUntil(() => GameFixture.Find<qsMain>() != null);
		GameFixture.Run(40);
	}

	/// <summary>Starts the script, closes its first message and runs until the gauge shows a level (the messages met on the way closed and kept).</summary>
	static List<string> Open(string script)
	{
		var seen = new List<string>();
		AdvEngineMain.StartScript(script);
		GameFixture.RunUntil(() =>
		{
			if (Message != null && Message.gameObject.activeInHierarchy && Message.text != seen.LastOrDefault()) { seen.Add(Message.text); GameFixture.Press(KeyCode.Return); }
			return Shown != null;
		});
		return seen;
	}

	static void Near(float expected, float actual) { Assert.True(Mathf.Abs(expected - actual) < 0.01f, expected + " != " + actual); }

	/// <summary>
	/// Both half rings for the energy: a pair of vertices (radius 312 inside, 369 outside) every 6 degrees
	/// from the bottom, then one at the energy's angle (100 = 180 degrees), the left side mirrored; all in
	/// the gauge colour, blue to violet to purple to red by thirds of the energy.
	/// </summary>
	static void Ring(float energy)
	{
		float end = energy * 1.8f;
		int steps = (int)(end / 6);
		var cols = new[] { new Color(68, 136, 221), new Color(103, 102, 196), new Color(186, 87, 167), new Color(255, 83, 83) };
		int band = Mathf.Min((int)(energy * 3 / 100), 2);
		Color c = Color.Lerp(cols[band], cols[band + 1], energy * 3 / 100 - band);
		foreach (int side in new[] { -1, 1 })
		{
			Mesh mesh = Max.FindDeep(side < 0 ? "MeshRingL" : "MeshRingR").GetComponent<MeshFilter>().sharedMesh;
			Vector3[] v = mesh.vertices;
			Assert.Equal((steps + 2) * 2, v.Length);
			for (int i = 0; i <= steps + 1; i++)
			{
				float a = (i <= steps ? i * 6 : end) * Mathf.Deg2Rad;
				for (int k = 0; k < 2; k++)
				{
					Near(side * Mathf.Sin(a) * (k == 0 ? 312 : 369), v[i * 2 + k].x);
					Near(-Mathf.Cos(a) * (k == 0 ? 312 : 369), v[i * 2 + k].y);
				}
			}
			Assert.All(mesh.colors, m => { Near(c.r / 255, m.r); Near(c.g / 255, m.g); Near(c.b / 255, m.b); Near(1, m.a); });
		}
	}

	/// <summary>Runs until the script has ended and the overlay is gone.</summary>
	static void Finish()
	{
		GameFixture.RunUntil(() => !AdvEngineMain.isScriptRun(), 600);
		Assert.Null(Max);
		Assert.False(uiMaxMode.isRun());
	}

	[Fact]
	public void AScriptLineRunsTheTutorialOnceAndEnterLocksTheLevelShown()
	{
		dbSavedata.SetGameStartParameter();
		Quest();
		Assert.Equal(new[] { "この鍵は……。", "MAXモード！\nゲージが回るうちに、正しいレベルで決定しよう。", "決定キーかクリックでレベルを決めるよ。\nゲージが何周もすると見送りになるから気をつけて。" }, Open("sample/maxmode"));
		Assert.False(dbTutorial.isNeed(dbTutorial.Type.MAXMODE_MAIN));
		Assert.Equal("この鍵の持ち主は？", Max.FindDeep("QuestionText").GetComponent<Text>().text);
		// the quest screen's smoke stands still while MAX mode is open
		Assert.True(Smoke.isPaused);
		GameFixture.RunUntil(() => Shown == "ui_max_level_3");
		GameFixture.Press(KeyCode.Return);
		Ring(GameFixture.Find<uiMaxMode>().energy_amount);
		Finish();
		Assert.True(uiMaxMode.IsSuccess());
		Assert.Equal(3, uiMaxMode.GetResultLevel());
		Assert.Equal(3, dbSavedata.GetFlag("sample_maxmode"));
		Assert.True(Smoke.isPlaying);

		// again: no tutorial; a click at the first level is a wrong one
		Assert.Equal(new[] { "この鍵は……。" }, Open("sample/maxmode"));
		GameFixture.Press(KeyCode.Mouse0);
		Finish();
		Assert.False(uiMaxMode.IsSuccess());
		Assert.Equal(1, uiMaxMode.GetResultLevel());
		Assert.Equal(1, dbSavedata.GetFlag("sample_maxmode"));
	}

	[Fact]
	public void WithoutInputTheGaugeClimbsEachLapsLevelsThenShelvesIt()
	{
		dbSavedata.SetGameStartParameter();
		dbTutorial.SetFinish(dbTutorial.Type.MAXMODE_MAIN);
		Quest();
		var log = GameFixture.LogDuring(() => Open("sample/maxmode_belt"));
		// mode 2 has the second belt and its music
		Assert.Equal("belt2", Max.FindDeep("Belt").transform.Find("Up/imageRoot/image").GetComponent<Image>().sprite.name);
		Assert.Contains("AudioSource.Play 013 (Bgm0)", log);
		// laps of 4, 4 and 3 levels, then a lap of level 5 only
		var shown = new List<string> { Shown };
		GameFixture.RunUntil(() =>
		{
			if (Shown != shown.Last()) shown.Add(Shown);
			return GameFixture.Find<uiMaxMode>().energy_amount == 0f;
		}, 900);
		Assert.Equal(new[] { 1, 2, 3, 4, 1, 2, 3, 4, 1, 2, 3, 5 }, shown.Select(s => int.Parse(s.Substring(13))));
		Ring(0f);
		var belt = Max.FindDeep("Belt").transform.Find("Up/imageRoot/image").GetComponent<sysUvScroll>();
		Finish();
		// the belt's endless scroll ends with the overlay
		float u = belt.AddU;
		GameFixture.Run(5);
		Assert.Equal(u, belt.AddU);
		Assert.Equal(0, uiMaxMode.GetResultLevel());
		Assert.False(uiMaxMode.IsSuccess());
		Assert.Equal(0, dbSavedata.GetFlag("sample_maxmode"));
	}

	[Fact]
	public void TheQuestScreenRunsItsEffectsAndThePlaceNameSlidesInAndOut()
	{
		Quest();
		// a haze each second, lasting half of it
		Transform moya = GameObject.Find("qsMoyaControl").transform;
		GameFixture.RunUntil(() => moya.GetComponentsInChildren<qsMoya>().Length == 1, 60);
		Assert.Equal("moya", moya.GetComponentsInChildren<qsMoya>()[0].GetComponent<Image>().sprite.name);
		Assert.Equal(7, GameObject.Find("qsUgoBackGroup").transform.childCount);
		Assert.True(GameObject.Find("ScreenAroundEffect/LineTop").GetComponent<sysUvScroll>().AddU > 0f);
		Assert.True(Smoke.isPlaying);

		// the quest opens the banner with the area's name; it has slid in from -130
		var place = GameFixture.Find<qsPlaceName>();
		var group = place.GetComponent<CanvasGroup>();
		GameFixture.RunUntil(() => group.alpha == 1f);
		Assert.Equal(dbArea.GetName(dbSavedata.GetSaveAreaID()), place.transform.Find("UiText").GetComponent<Text>().text);
		Assert.Equal(0f, place.transform.localPosition.x, 3);
		place.Close();
		GameFixture.Run(30);
		Assert.False(place.gameObject.activeSelf);
		Assert.Equal(-130f, place.transform.localPosition.x, 3);
		Assert.Equal(0f, group.alpha, 3);
		place.Open("｜松江《まつえ》城");
		Assert.Equal("松江城", place.transform.Find("UiText").GetComponent<Text>().text);
		GameFixture.Run(45);
		Assert.Equal(1f, group.alpha, 3);
	}
}
