/*
 * Runs game components inside the in-process engine loop and checks what they do over frames:
 * coroutines queued through a CoroutineRequestManager, a camera letterbox and a canvas scale
 * reset. Each RequestUser coroutine waits on its request and idles a set number of frames. It logs
 * its start frame, its end frame and the value End returns into one shared static log.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>Drives coroutines through the engine loop, as the game's scripts use them.</summary>
public class RequestUser : MonoBehaviour
{
	/// <summary>
	/// Entries read "id event value". The test clears the log first because it is static and
	/// outlives each run.
	/// </summary>
	public static readonly List<string> Log = new List<string>();
	public IEnumerator Work(CoroutineRequestManager manager, string id, int frames)
	{
		CoroutineRequest request = manager.Get();
		yield return request;
		Log.Add(id + " start " + Time.frameCount);
		for (int i = 0; i < frames; i++) yield return null;
		Log.Add(id + " end " + Time.frameCount);
		Log.Add(id + " held " + manager.End());
	}
}

[Collection("Game")]
public class ComponentTests
{
	public ComponentTests(GameFixture fx) { GameFixture.Quiet(); }

	[Fact]
	public void CoroutineRequestsRunOneAtATimeInRequestOrder()
	{
		RequestUser.Log.Clear();
		var user = new GameObject("requests").AddComponent<RequestUser>();
		var manager = new CoroutineRequestManager();
		user.StartCoroutine(user.Work(manager, "a", 3));
		user.StartCoroutine(user.Work(manager, "b", 2));
		user.StartCoroutine(user.Work(manager, "c", 1));
		// Three coroutines with three entries each make nine.
		GameFixture.RunUntil(() => RequestUser.Log.Count == 9);
		var order = RequestUser.Log.FindAll(l => !l.Contains("held")).ConvertAll(l => l.Split(' ')[0] + " " + l.Split(' ')[1]);
		Assert.Equal(new[] { "a start", "a end", "b start", "b end", "c start", "c end" }, order);
		int End(string id) => int.Parse(RequestUser.Log.Find(l => l.StartsWith(id + " end")).Split(' ')[2]);
		int Start(string id) => int.Parse(RequestUser.Log.Find(l => l.StartsWith(id + " start")).Split(' ')[2]);
		// A later request may start on the same frame the earlier one ends, hence >=.
		Assert.True(Start("b") >= End("a") && Start("c") >= End("b"));
		Assert.All(RequestUser.Log.FindAll(l => l.Contains("held")), l => Assert.True(float.Parse(l.Split(' ')[2]) >= 0f));
		Object.Destroy(user.gameObject);
		GameFixture.Run(1);
	}

	[Theory]
	[InlineData(1280, 720, 0f, 0f, 1f, 1f)]
	[InlineData(1024, 768, 0f, 0.125f, 1f, 0.75f)]
	[InlineData(1440, 720, 0.0555556f, 0f, 0.888889f, 1f)]
	public void ScreenAdjustLetterboxesTheCameraTo16By9(int w, int h, float x, float y, float rw, float rh)
	{
		// Worked example for 1024x768: a 16:9 picture 1024 wide is 576 tall, and 576/768 is 0.75,
		// which leaves 0.125 above and below. For 1440x720 the width is 1280/1440, about 0.8889,
		// which centres it at about 0.0556.
		Screen.SetResolution(w, h, true);
		var cam = new GameObject("cam", typeof(Camera), typeof(ScreenAdjust)).GetComponent<Camera>();
		GameFixture.Run(1);
		// The default resolution is restored before asserting, so a failure does not leave the
		// next test on the odd size.
		Screen.SetResolution(1280, 720, true);
		Assert.Equal(x, cam.rect.x, 4);
		Assert.Equal(y, cam.rect.y, 4);
		Assert.Equal(rw, cam.rect.width, 4);
		Assert.Equal(rh, cam.rect.height, 4);
		Object.Destroy(cam.gameObject);
	}

	[Fact]
	public void AdjustCanvasSetsScaleOne()
	{
		var go = new GameObject("canvas", typeof(sysUiAdjustCanvas));
		go.transform.localScale = new Vector3(2f, 3f, 4f);
		GameFixture.Run(1);
		Assert.Equal(new Vector3(1f, 1f, 1f), go.transform.localScale);
		Object.Destroy(go);
	}
}
