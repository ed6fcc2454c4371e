/*
 * Builds UI graphics and mesh objects in the in-process engine, adds an effect component and
 * advances frames. It then compares what the effect produced with worked numbers: vertex
 * positions, uvs and colours, mesh corners, material alphas, sprite names and paused state.
 * Snapshots of the plain vertices are taken before the effect is added. Done destroys the objects
 * and then runs one frame, so the destruction lands before the next test.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The screen effects: mesh effects on UI graphics, the moving meshes and the quest screen's effects.</summary>
[Collection("Game")]
public class EffectTests
{
	public EffectTests(GameFixture fx) { GameFixture.Quiet(); }

	/// <summary>
	/// Compares with Vector3's == and prints both values on failure.
	/// </summary>
	static void Near(Vector3 expected, Vector3 actual) { Assert.True(expected == actual, expected + " != " + actual); }

	/// <summary>
	/// Alpha of the material on the named mesh under one of the copies.
	/// </summary>
	static float A(Transform copy, string mesh) { return copy.Find(mesh).GetComponent<MeshRenderer>().material.color.a; }

	static void Done(params GameObject[] objects)
	{
		foreach (GameObject o in objects) Object.Destroy(o);
		GameFixture.Run(1);
	}

	[Fact]
	public void UvScrollShiftsEveryUvByItsOffsetOnEachRebuild()
	{
		var go = new GameObject("uv", typeof(Image));
		Image image = go.GetComponent<Image>();
		// Copied to a list first, because drawnVertices changes once the effect rebuilds.
		var plain = image.drawnVertices.ToList();
		var scroll = go.AddComponent<sysUvScroll>();
		void Shifted(float u, float v)
		{
			List<UIVertex> now = image.drawnVertices;
			Assert.Equal(plain.Count, now.Count);
			for (int i = 0; i < now.Count; i++)
			{
				Near(plain[i].position, now[i].position);
				Assert.Equal(plain[i].uv0 + new Vector2(u, v), now[i].uv0);
			}
		}
		scroll.SetOffsetUV(0.25f, -0.5f);
		Shifted(0.25f, -0.5f);
		// a new offset shows at once, and is not added to the last one
		scroll.SetOffsetUV(0.75f, 0f);
		Shifted(0.75f, 0f);
		// Disabling the scroll brings back the plain uvs.
		scroll.enabled = false;
		Shifted(0f, 0f);
		Done(go);
	}

	[Fact]
	public void RichOutlineDrawsItsShadowCopiesAtTheirOffsetsAndAlphasBeforeTheOriginal()
	{
		var go = new GameObject("outline", typeof(Text));
		Text text = go.GetComponent<Text>();
		text.color = new Color(1f, 1f, 1f, 0.5f);
		var plain = text.drawnVertices.ToList();
		var outline = go.AddComponent<sysRichOutline>();
		void Copies(params (float x, float y, float a)[] shadows)
		{
			List<UIVertex> now = text.drawnVertices;
			// Each shadow is a whole copy of the plain vertices, drawn before the original, which
			// comes last.
			Assert.Equal(plain.Count * (shadows.Length + 1), now.Count);
			for (int c = 0; c <= shadows.Length; c++)
				for (int i = 0; i < plain.Count; i++)
				{
					UIVertex v = now[c * plain.Count + i];
					if (c == shadows.Length) { Near(plain[i].position, v.position); Assert.Equal(plain[i].color, v.color); continue; }
					Near(plain[i].position + new Vector3(shadows[c].x, shadows[c].y, 0), v.position);
					// Shadow alphas are scaled down from bytes and compared to one decimal place.
					// The rest of the colour must be the effect's red.
					Assert.Equal(shadows[c].a, v.color.a / 255f, 1);
					Assert.Equal(new Color32(255, 0, 0, v.color.a), v.color);
				}
		}
		// 4 copies at distance 1 round the circle; the alpha is the outline's times the text's (0.8 * 0.5)
		outline.SetPresetOutlineSize(2);
		outline.SetEffectColor(1f, 0f, 0f, 0.8f);
		text.SetVerticesDirty();
		Copies((0, 1, 0.4f), (1, 0, 0.4f), (0, -1, 0.4f), (-1, 0, 0.4f));
		// lightning: rings of radius 1, 2, ... fading by ring, text alpha only from the vertex
		outline.SetLightningMode(true);
		outline.SetLightningSize(2);
		outline.SetLightningCopyCount(2);
		text.SetVerticesDirty();
		Copies((0, 1, 0.4f), (0, -1, 0.4f), (0, 2, 0.2f), (0, -2, 0.2f));
		text.color = new Color(1f, 1f, 1f, 0f);
		// With the text fully transparent, no shadow copies are drawn.
		Assert.Equal(plain.Count, text.drawnVertices.Count);
		Done(go);
	}

	[Fact]
	public void UgoMeshBuildsAHexagonFanWhoseCornersCircleOnTheEllipse()
	{
		var go = new GameObject("ugo");
		var ugo = go.AddComponent<ugoMesh>();
		Mesh mesh = go.GetComponent<MeshFilter>().sharedMesh;
		// every triangle of the fan is wound the same way (corner, next corner, centre)
		Assert.Equal(new[] { 0, 1, 6, 6, 1, 2, 2, 3, 6, 3, 4, 6, 6, 4, 5, 5, 0, 6 }, mesh.triangles.Take(18));
		void OnEllipse(float scale)
		{
			Vector3[] v = mesh.vertices;
			Assert.Equal(7, v.Length);
			Near(Vector3.zero, v[6]);
			// A corner on the ellipse with semi-axes 3.36 and 0.89, grown by scale, satisfies
			// x²/3.36² + y²/0.89² = scale². At scale 2 the sum is 4.
			for (int i = 0; i < 6; i++) Assert.Equal(scale * scale, v[i].x * v[i].x / (3.36f * 3.36f) + v[i].y * v[i].y / (0.89f * 0.89f), 3);
		}
		GameFixture.Run(1);
		OnEllipse(1f);
		Vector3 first = mesh.vertices[0];
		GameFixture.Run(10);
		// Ten frames later the first corner has moved without any call, so the corners change on
		// their own over frames.
		Assert.NotEqual(first, mesh.vertices[0]);
		ugo.DOScale(2f, 2f, 0f, 0f);
		ugo.DOAlpha(0.3f, 0.5f, 0f);
		// Fifteen frames in, the scale has reached 2 while the alpha is still on its way to 0.3.
		// Twenty frames after that it has arrived.
		GameFixture.Run(15);
		OnEllipse(2f);
		Assert.InRange(go.GetComponent<MeshRenderer>().material.color.a, 0.31f, 0.99f);
		GameFixture.Run(20);
		Assert.Equal(0.3f, go.GetComponent<MeshRenderer>().material.color.a, 3);
		Done(go);
	}

	[Fact]
	public void UgoBackGroupMakesSevenCopiesThatItsEffectsFade()
	{
		var root = new GameObject("ugoBack");
		// The root stays inactive until ugoBase is set, so the group's start-up already sees the
		// template.
		root.SetActive(false);
		var back = root.AddComponent<qsUgoBackGroup>();
		var template = new GameObject("ugoBase");
		template.transform.localPosition = new Vector3(1f, 2f, 0f);
		foreach (string n in new[] { "ugoMesh_white", "ugoMesh_black" }) new GameObject(n, typeof(ugoMesh)).transform.SetParent(template.transform);
		back.ugoBase = template;
		root.SetActive(true);
		GameFixture.Run(1);
		// The template is destroyed once copied; == null holds for a destroyed Unity object.
		Assert.True(template == null);
		Assert.Equal(7, root.transform.childCount);
		for (int i = 0; i < 7; i++)
		{
			Assert.Equal(i.ToString(), root.transform.GetChild(i).name);
			// Worked example: copy 0 sits at (1.012, 2.26) and copy 6 at (1.0, 1.924), stepping
			// down from just above the template's (1, 2).
			Near(new Vector3(1.012f - 0.002f * i, 2.26f - 0.056f * i, 0f), root.transform.GetChild(i).localPosition);
		}
		Transform C(int i) { return root.transform.GetChild(i); }
		back.OpenEffect();
		GameFixture.Run(1);
		// One frame after opening, the first copy's white mesh is fading in while the last copy's
		// black mesh has not started, so the copies open one after another.
		Assert.InRange(A(C(0), "ugoMesh_white"), 0.01f, 0.49f);
		Assert.Equal(0f, A(C(6), "ugoMesh_black"));
		GameFixture.Run(60);
		for (int i = 0; i < 7; i++) { Assert.Equal(0.5f, A(C(i), "ugoMesh_white"), 3); Assert.Equal(1f, A(C(i), "ugoMesh_black"), 3); }
		// the new cursor's copy hides, the old one's comes back
		back.SetCursorActive(3);
		GameFixture.Run(1);
		Assert.Equal(0f, A(C(3), "ugoMesh_white"));
		back.SetCursorActive(5);
		GameFixture.Run(1);
		Assert.Equal(0f, A(C(5), "ugoMesh_white"));
		Assert.Equal(0f, A(C(5), "ugoMesh_black"));
		Assert.Equal(0.5f, A(C(3), "ugoMesh_white"), 3);
		Assert.Equal(1f, A(C(3), "ugoMesh_black"), 3);
		back.CloseEffect();
		GameFixture.Run(20);
		for (int i = 0; i < 7; i++) { Assert.Equal(0f, A(C(i), "ugoMesh_white")); Assert.Equal(0f, A(C(i), "ugoMesh_black")); }
		Done(root);
	}

	[Fact]
	public void MoyaControlSpawnsHazeEachSecondThatFadesAndDestroysItself()
	{
		var root = new GameObject("moyaControl");
		// Inactive until m_Moya and spr are set, as with the group above.
		root.SetActive(false);
		var control = root.AddComponent<qsMoyaControl>();
		var moya = new GameObject("moya", typeof(Image), typeof(qsMoya));
		moya.SetActive(false);
		control.m_Moya = moya;
		control.spr = new Sprite { name = "moya" };
		root.SetActive(true);
		GameFixture.Run(1);
		Transform haze = root.transform.GetChild(0);
		Image image = haze.GetComponent<Image>();
		Assert.Same(control.spr, image.sprite);
		// A new haze starts nearly transparent, then fades in and grows. It reaches 0.4 alpha
		// twelve frames later and is destroyed within twenty-four more.
		Assert.InRange(image.color.a, 0.01f, 0.1f);
		float scale = haze.localScale.x;
		GameFixture.Run(12);
		Assert.Equal(0.4f, image.color.a, 3);
		Assert.True(haze.localScale.x > scale);
		GameFixture.Run(24);
		Assert.True(haze == null);
		Assert.Equal(0, root.transform.childCount);
		// The next haze appears within 30 frames, turned to between 221 and 229 degrees.
		GameFixture.RunUntil(() => root.transform.childCount == 1, 30);
		Assert.InRange(root.transform.GetChild(0).eulerAngles.z, 221f, 229f);
		Done(root, moya);
	}

	[Fact]
	public void ShakeLineCyclesItsSprites()
	{
		var go = new GameObject("shake", typeof(Image), typeof(ShakeLine));
		Image image = go.GetComponent<Image>();
		var shown = new List<string>();
		for (int f = 0; f < 60; f++)
		{
			GameFixture.Run(1);
			// Only sprite changes are recorded, not every frame.
			if (shown.Count == 0 || shown[shown.Count - 1] != image.sprite.name) shown.Add(image.sprite.name);
		}
		Assert.Equal(new[] { "ShakeLine_000", "ShakeLine_001", "ShakeLine_002", "ShakeLine_003", "ShakeLine_000" }, shown.Take(5));
		// Sprites run 000 to 003 and wrap back to 000; sixty frames give nine or ten changes.
		Assert.InRange(shown.Count, 9, 10);
		Done(go);
	}

	[Fact]
	public void ScreenAroundEffectPausesAndResumesItsSmokeAndFrameLines()
	{
		var root = new GameObject("around", typeof(ScreenAroundEffect));
		var smoke = new GameObject("smoke", typeof(ParticleSystem));
		var line = new GameObject("line", typeof(qsFrameLine));
		smoke.transform.SetParent(root.transform);
		line.transform.SetParent(root.transform);
		var particles = smoke.GetComponent<ParticleSystem>();
		// The test expects qsFrameLine's object to carry a sysUvScroll, whose AddU grows each
		// frame while running.
		var uv = line.GetComponent<sysUvScroll>();
		GameFixture.Run(2);
		Assert.True(uv.AddU > 0f);
		root.GetComponent<ScreenAroundEffect>().Pause(true);
		float u = uv.AddU;
		GameFixture.Run(5);
		Assert.True(particles.isPaused);
		// While paused, the particles pause and the uv stops flowing.
		Assert.Equal(u, uv.AddU);
		root.GetComponent<ScreenAroundEffect>().Pause(false);
		GameFixture.Run(2);
		Assert.True(particles.isPlaying);
		Assert.True(uv.AddU > u);
		// the line is drawn with the flowed uv
		Assert.Equal(uv.AddU, line.GetComponent<Image>().drawnVertices[0].uv0.x, 4);
		Done(root);
	}
}
