// The start: plays Unity's part and no more (DESIGN). Loads the first scene, then reads typed lines
// from standard input (key NAME, hold NAME N, click [PATH], rclick, wheel up|down, wait N, screen,
// quit), runs frames and prints the engine log as it goes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Host
{
	public static int Main(string[] args)
	{
		string scene = "Install";
		int frameLimit = 3600;
		for (int i = 0; i + 1 < args.Length; i++)
		{
			if (args[i] == "--scene") scene = args[++i];
			else if (args[i] == "--frames") frameLimit = int.Parse(args[++i]);
		}
		Console.OutputEncoding = Encoding.UTF8;
		Engine.OnLog += line => Console.WriteLine("[engine] " + line);
		Scenes.Register();
		// "--scene a,b" loads a, then b over it once the shared systems (GameCommon) are there
		string[] names = scene.Split(',');
		SceneManager.LoadScene(names[0]);
		Engine.Frame();
		for (int i = 1; i < names.Length; i++)
		{
			for (int f = 0; f < frameLimit && !GameCommon.isInitialized(); f++) Run(1);
			SceneManager.LoadScene(names[i], LoadSceneMode.Additive);
			Engine.Frame();
		}
		string line;
		while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
		{
			string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (w.Length == 0) continue;
			try
			{
				switch (w[0])
				{
					case "key": Hold(string.Join(" ", w.Skip(1)), 1); break;
					case "hold": Hold(string.Join(" ", w.Skip(1).Take(w.Length - 2)), int.Parse(w[w.Length - 1])); break;
					case "click": if (w.Length > 1) ClickObject(string.Join(" ", w.Skip(1))); else Click(KeyCode.Mouse0, true); break;
					case "rclick": Click(KeyCode.Mouse1, false); break;
					case "wheel": Input.SetWheel(w.Length > 1 && w[1] == "down" ? -1f : 1f); Run(1); break;
					case "wait": Run(int.Parse(w[1])); break;
					case "screen": Console.Write(ScreenText()); break;
					case "quit": return 0;
					default: Console.WriteLine("? key NAME | hold NAME N | click [PATH] | rclick | wheel up|down | wait N | screen | quit"); break;
				}
			}
			catch (Exception ex) when (ex is FormatException || ex is ArgumentException || ex is IndexOutOfRangeException)
			{
				Console.WriteLine("? " + ex.Message);
			}
		}
		Run(frameLimit);
		return 0;
	}

	/// <summary>Runs frames, each giving a millisecond to the reads and downloads on other threads.</summary>
	static void Run(int frames)
	{
		for (int i = 0; i < frames && !Engine.QuitRequested; i++)
		{
			Engine.Frame();
			System.Threading.Thread.Sleep(1);
		}
	}

	static void Hold(string key, int frames)
	{
		KeyCode code = Input.ParseKey(key);
		Input.SetKey(code, true);
		Run(frames);
		Input.SetKey(code, false);
	}

	/// <summary>A click is a mouse button down for one frame, and a tap (one touch) for that frame.</summary>
	static void Click(KeyCode button, bool tap)
	{
		Input.SetKey(button, true);
		if (tap) Input.SetTouches(new Touch { position = Input.mousePosition, phase = TouchPhase.Began });
		Run(1);
		Input.SetKey(button, false);
		Input.SetTouches();
	}

	/// <summary>A click on the active object at the path, as the event system sends it (a Button's onClick), then a frame.</summary>
	static void ClickObject(string path)
	{
		GameObject go = GameObject.Find(path);
		if (go == null) Console.WriteLine("? no active object " + path);
		else EventSystem.Click(go);
		Run(1);
	}

	/// <summary>The active objects that show something: text, image, alpha, particles, turned angle.</summary>
	public static string ScreenText()
	{
		var sb = new StringBuilder();
		foreach (GameObject go in Engine.AllGameObjects())
		{
			if (!go.activeInHierarchy) continue;
			var parts = new List<string>();
			foreach (Graphic g in go.GetComponents<Graphic>())
			{
				if (g is Text t) parts.Add("text=\"" + t.text.Replace("\n", "\\n") + "\"");
				else if (g is RawImage r) parts.Add("texture=" + (r.texture != null ? r.texture.name : "none"));
				else if (g is Image im) parts.Add("sprite=" + (im.sprite != null ? im.sprite.name : "none"));
				else parts.Add(g.GetType().Name);
				parts.Add("alpha=" + Alpha(g).ToString("0.##"));
			}
			foreach (ParticleSystem ps in go.GetComponents<ParticleSystem>()) parts.Add("particles=" + (ps.isPlaying ? "playing" : "paused"));
			float z = go.transform.localEulerAngles.z;
			if (z != 0f) parts.Add("rot=" + z.ToString("0.#"));
			if (parts.Count > 0) sb.AppendLine(Path(go.transform) + ": " + string.Join(" ", parts));
		}
		foreach (string label in GUI.Labels) sb.AppendLine("GUI: " + label);
		return sb.ToString();
	}

	static float Alpha(Graphic g)
	{
		float a = g.color.a;
		for (Transform t = g.transform; t != null; t = t.parent)
			foreach (CanvasGroup cg in t.GetComponents<CanvasGroup>()) a *= cg.alpha;
		return a;
	}

	static string Path(Transform t) { return t.parent == null ? t.name : Path(t.parent) + "/" + t.name; }
}
