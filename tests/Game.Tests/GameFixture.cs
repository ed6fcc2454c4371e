using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;
using Xunit;

/// <summary>
/// One engine for all tests (DESIGN): packs content/ into a temp folder, serves it on 127.0.0.1,
/// installs it through the Install scene into a temp persistent-data folder and boots once to the
/// title, answering the first start's prompt with Yes. What it saw on the way is kept for the tests.
/// </summary>
public class GameFixture : IDisposable
{
	public static readonly string Repo = FindRepo();
	/// <summary>The generated lists, kept before GameResources clears them at start.</summary>
	public static readonly string[] Binaries = ListData.Binary;
	public static readonly ListSound.Group[] SoundGroups = ListSound.List, MovieGroups = ListMovie.List;
	readonly string temp = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
	public string DataPath { get { return Path.Combine(temp, "persistent"); } }
	public string PackDir { get { return Path.Combine(temp, "pack"); } }
	public string ListsDir { get { return Path.Combine(temp, "lists"); } }
	public readonly ContentServer Server;
	/// <summary>(progress text, file-number text, bar width, bar shown) each time one changed.</summary>
	public readonly List<Tuple<string, string, float, bool>> InstallSteps = new List<Tuple<string, string, float, bool>>();
	public readonly string FirstPrompt;
	/// <summary>The scene the boot ended on.</summary>
	public readonly string SceneAfterBoot;
	/// <summary>The title's first visit: its logos showed, and Enter pressed twice a second skipped them in this many frames.</summary>
	public readonly bool TitleLogoShown;
	public readonly int TitleFramesToSkipLogos;

	public GameFixture()
	{
		Directory.CreateDirectory(ListsDir);
		Exec("python3", Path.Combine(Repo, "content", "pack"), PackDir, "--lists", ListsDir);
		Server = new ContentServer(PackDir, FreePort());
		Environment.SetEnvironmentVariable("GAME_PERSISTENT_DATA_PATH", DataPath);
		Environment.SetEnvironmentVariable("GAME_CONTENT_URL", Server.Url);
		Scenes.Register();

		SceneManager.LoadScene("Install");
		Run(2);
		Transform main = GameObject.Find("Install").transform.Find("main");
		var bar = (RectTransform)main.Find("ProgressBarMovable");
		RunUntilLogged("LoadScene startup", () =>
		{
			var step = Tuple.Create(Text(main, "txtProgress"), Text(main, "txtFileNumber"), bar.sizeDelta.x, bar.gameObject.activeSelf);
			if (InstallSteps.Count == 0 || !InstallSteps[InstallSteps.Count - 1].Equals(step)) InstallSteps.Add(step);
		});
		RunUntil(() => Object.FindObjectOfType<uiYesNo>() != null);
		FirstPrompt = Object.FindObjectOfType<uiYesNo>().txtMessage.text;
		Press(KeyCode.Return);
		RunUntilLogged("LoadScene title");
		Run(30);
		SceneAfterBoot = SceneManager.GetActiveScene().name;
		RunUntil(() => GameObject.Find("title/Logo/Image")?.GetComponent<UnityEngine.UI.Image>().color.a > 0f);
		TitleLogoShown = true;
		while (!GUI.Labels.Contains("ver 1.0.0"))
		{
			Assert.True(TitleFramesToSkipLogos < 1200, "the logos never ended");
			if (TitleFramesToSkipLogos % 30 == 0) Press(KeyCode.Return);
			Engine.Frame();
			Thread.Sleep(1);
			TitleFramesToSkipLogos++;
		}
		// the tests start from a scene of their own with nothing in it, so no screen takes their keys
		SceneManager.Register("empty", () => { });
		SceneManager.LoadScene("empty");
		Run(2);
	}

	static string Text(Transform parent, string name) { return parent.Find(name).GetComponent<UnityEngine.UI.Text>().text; }

	static string FindRepo()
	{
		for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
			if (File.Exists(Path.Combine(dir.FullName, "content", "pack"))) return dir.FullName;
		throw new DirectoryNotFoundException("repository root");
	}

	public static int FreePort()
	{
		var l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int port = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		return port;
	}

	public static string Exec(string file, params string[] args)
	{
		var psi = new ProcessStartInfo(file) { RedirectStandardOutput = true, RedirectStandardError = true };
		foreach (string a in args) psi.ArgumentList.Add(a);
		using (Process p = Process.Start(psi))
		{
			string output = p.StandardOutput.ReadToEnd() + p.StandardError.ReadToEnd();
			p.WaitForExit();
			Assert.True(p.ExitCode == 0, file + " failed: " + output);
			return output;
		}
	}

	// ---- driving the engine ----
	public static void Run(int frames) { for (int i = 0; i < frames; i++) Engine.Frame(); }

	/// <summary>Each test starts in the empty scene, so no screen left by another test takes its keys.</summary>
	public static void Quiet()
	{
		SceneManager.LoadScene("empty");
		Run(2);
	}

	/// <summary>
	/// Runs frames until the condition holds; fails past the frame limit. Each frame gives a
	/// millisecond to the reads and downloads that run on other threads.
	/// </summary>
	public static void RunUntil(Func<bool> done, int limit = 1200)
	{
		for (int i = 0; !done(); i++)
		{
			Assert.True(i < limit, "condition not met within " + limit + " frames\n" + string.Join("\n", Engine.LogLines.Skip(Math.Max(0, Engine.LogLines.Count - 20))));
			Engine.Frame();
			Thread.Sleep(1);
		}
	}

	/// <summary>Runs frames (giving downloads wall-clock time) until a line appears in the engine log.</summary>
	public static void RunUntilLogged(string line, Action eachFrame = null, int seconds = 60)
	{
		int from = Engine.LogLines.Count;
		var watch = Stopwatch.StartNew();
		while (!Engine.LogLines.Skip(from).Any(l => l == line))
		{
			Assert.True(watch.Elapsed.TotalSeconds < seconds, "not logged: " + line + "\n" + string.Join("\n", Engine.LogLines.Skip(from)));
			Engine.Frame();
			eachFrame?.Invoke();
			Thread.Sleep(1);
		}
	}

	/// <summary>Holds a key for one frame, as the host's "key NAME".</summary>
	public static void Press(KeyCode key)
	{
		Input.SetKey(key, true);
		Engine.Frame();
		Input.SetKey(key, false);
		Engine.Frame();
	}

	public static T Find<T>() where T : Object { return Object.FindObjectOfType<T>(); }

	/// <summary>The engine log lines written while the action ran.</summary>
	public static List<string> LogDuring(Action action)
	{
		int from = Engine.LogLines.Count;
		action();
		return Engine.LogLines.Skip(from).ToList();
	}

	/// <summary>A copy of the installed data (no saves) in a new persistent-data folder.</summary>
	public string CopyInstall()
	{
		string dir = Path.Combine(temp, "copy-" + Guid.NewGuid().ToString("N"));
		foreach (string f in Directory.GetFiles(Path.Combine(DataPath, "data"), "*", SearchOption.AllDirectories))
		{
			string to = Path.Combine(dir, "data", Path.GetRelativePath(Path.Combine(DataPath, "data"), f));
			Directory.CreateDirectory(Path.GetDirectoryName(to));
			File.Copy(f, to);
		}
		return dir;
	}

	public void Dispose()
	{
		Server.Dispose();
		try { Directory.Delete(temp, true); } catch (IOException) { }
	}
}

/// <summary>The content server stand-in's way of serving: python3's http.server on 127.0.0.1.</summary>
public class ContentServer : IDisposable
{
	readonly Process process;
	public readonly List<string> Requests = new List<string>();
	public readonly int Port;
	public string Url { get { return "http://127.0.0.1:" + Port + "/"; } }

	public ContentServer(string dir, int port)
	{
		Port = port;
		var psi = new ProcessStartInfo("python3") { RedirectStandardError = true, RedirectStandardOutput = true };
		foreach (string a in new[] { "-u", "-m", "http.server", port.ToString(), "--bind", "127.0.0.1", "--directory", dir }) psi.ArgumentList.Add(a);
		process = Process.Start(psi);
		process.ErrorDataReceived += (s, e) => { if (e.Data != null && e.Data.Contains("\"GET ")) lock (Requests) Requests.Add(e.Data.Split('"')[1].Split(' ')[1]); };
		process.BeginErrorReadLine();
		process.BeginOutputReadLine();
		var watch = Stopwatch.StartNew();
		while (true)
		{
			try { using (var c = new TcpClient("127.0.0.1", port)) break; }
			catch (SocketException) { Assert.True(watch.Elapsed.TotalSeconds < 20, "content server did not start"); Thread.Sleep(50); }
		}
	}

	public void Dispose()
	{
		try { process.Kill(); process.WaitForExit(); } catch (InvalidOperationException) { }
	}
}

/// <summary>The host program in its own process (a new start), fed typed lines.</summary>
public class HostProcess : IDisposable
{
	readonly Process process;
	readonly List<string> output = new List<string>();

	public HostProcess(string dataPath, string contentUrl, params string[] args)
	{
		var psi = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
		psi.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "host.dll"));
		foreach (string a in args) psi.ArgumentList.Add(a);
		psi.Environment["GAME_PERSISTENT_DATA_PATH"] = dataPath;
		psi.Environment["GAME_CONTENT_URL"] = contentUrl;
		process = Process.Start(psi);
		process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (output) output.Add(e.Data); };
		process.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (output) output.Add(e.Data); };
		process.BeginOutputReadLine();
		process.BeginErrorReadLine();
	}

	public string Output { get { lock (output) return string.Join("\n", output); } }

	public void Send(params string[] lines) { foreach (string l in lines) process.StandardInput.WriteLine(l); process.StandardInput.Flush(); }

	/// <summary>
	/// Waits until the output holds the text, sending the step line (such as "wait 10") meanwhile:
	/// downloads take wall-clock time, frames don't.
	/// </summary>
	public void WaitFor(string text, string step = null, int seconds = 60)
	{
		// with a step, only what is printed from now on counts
		int from = step == null ? 0 : Output.Length;
		var watch = Stopwatch.StartNew();
		while (!Output.Substring(from).Contains(text))
		{
			if (step != null) Send(step.Split('\n'));
			if (watch.Elapsed.TotalSeconds > seconds || process.HasExited)
			{
				Thread.Sleep(200);
				Assert.True(Output.Substring(from).Contains(text), "host never printed: " + text + "\n" + Output);
			}
			Thread.Sleep(20);
		}
	}

	/// <summary>Sends "quit" and waits for the process to end.</summary>
	public string Quit()
	{
		Send("quit");
		process.WaitForExit(60000);
		process.WaitForExit();
		return Output;
	}

	public void Dispose() { if (!process.HasExited) process.Kill(); }
}

[CollectionDefinition("Game")]
public class GameCollection : ICollectionFixture<GameFixture> { }
