/*
 * These tests check the first-run install against the fixture's content server. A fresh install
 * must write the data, sound and movie files and an inst.bin progress record. A complete install
 * must start with no requests, a partial one must fetch only what is left, and a failed download
 * must show an error panel that a click retries. Decode XORs each served byte with one fixed
 * value, so the expected local bytes are built from the served tree and compared with what the
 * game wrote. Tests that start the game run it as a HostProcess on a copy of the install, sending
 * it commands and waiting for log lines.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[Collection("Game")]
public class InstallTests
{
	readonly GameFixture fx;
	public InstallTests(GameFixture fx) { this.fx = fx; GameFixture.Quiet(); }

	/// <summary>
	/// Every byte of the file is XORed with 0x39.
	/// </summary>
	static byte[] Decode(string file) { return File.ReadAllBytes(file).Select(b => (byte)(b ^ 0x39)).ToArray(); }

	/// <summary>
	/// Each listed part is decoded in the order given and the results are joined, which is how a
	/// group's single local file is compared.
	/// </summary>
	static byte[] Concat(string dir, string[] parts) { return parts.SelectMany(p => Decode(Path.Combine(dir, p))).ToArray(); }

	[Fact]
	public void FreshInstallWritesDecodedFilesAndProgressThenLoadsStartup()
	{
		string served = Path.Combine(fx.PackDir, "Android", "ja"), local = Path.Combine(fx.DataPath, "data");
		// There is one install entry for each binary, each sound group and each movie group.
		int max = GameFixture.Binaries.Length + GameFixture.SoundGroups.Length + GameFixture.MovieGroups.Length;
		// each written entry shows its count, percent and the bar width (784 * rate + 16, hidden below 1%)
		for (int n = 1; n <= max; n++)
		{
			float rate = (float)n / max;
			// With max = 20, for example, n = 5 gives rate 0.25, so the entry reads "25%" and "5 /
			// 20" with a bar width of 784 * 0.25 + 16 = 212 and is shown. At n = max the count
			// text reads "Finish" instead.
			Assert.Contains(Tuple.Create((int)(rate * 100) + "%", n == max ? "Finish" : n + " / " + max, 784f * rate + 16f, true), fx.InstallSteps);
		}
		// The first recorded entry comes before anything is written: 0%, the bare width of 16, and
		// hidden.
		Assert.Equal(Tuple.Create("0%", "0 / " + max, 16f, false), fx.InstallSteps[0]);

		byte[] data = File.ReadAllBytes(Path.Combine(local, "data.bin"));
		// data.bin must equal the decoded Data files joined in ordinal name order. An ordinal sort
		// keeps that order independent of culture.
		string[] bins = Directory.GetFiles(Path.Combine(served, "Data")).OrderBy(f => f, StringComparer.Ordinal).ToArray();
		Assert.Equal(bins.SelectMany(Decode).ToArray(), data);
		foreach (ListSound.Group g in GameFixture.SoundGroups)
			Assert.Equal(Concat(Path.Combine(served, "Sound"), g.list), File.ReadAllBytes(Path.Combine(local, "Sound", g.name)));
		foreach (ListSound.Group g in GameFixture.MovieGroups)
			Assert.Equal(Concat(Path.Combine(served, "Movie"), g.list), File.ReadAllBytes(Path.Combine(local, "Movie", g.name)));
		byte[] inst = File.ReadAllBytes(Path.Combine(local, "inst.bin"));
		// inst.bin starts with a fixed 4-byte value, followed by the number of finished entries.
		// When that number equals max, the install is complete.
		Assert.Equal(0x883FFC69u, BitConverter.ToUInt32(inst, 0));
		Assert.Equal(max, BitConverter.ToInt32(inst, 4));
	}

	[Fact]
	public void SecondStartWithCompleteInstallGoesStraightToStartup()
	{
		string dir = fx.CopyInstall();
		// The request count is noted so the test can show that starting from a complete install
		// asks the server for nothing.
		int requests = fx.Server.Requests.Count;
		using (var host = new HostProcess(dir, fx.Server.Url))
		{
			host.WaitFor("[engine] LoadScene startup", "wait 1");
			host.Quit();
		}
		lock (fx.Server.Requests) Assert.Equal(requests, fx.Server.Requests.Count);
	}

	[Fact]
	public void PartialInstallFetchesOnlyTheRemainingEntries()
	{
		string dir = fx.CopyInstall(), local = Path.Combine(dir, "data");
		byte[] inst = File.ReadAllBytes(Path.Combine(local, "inst.bin"));
		// The finished count is rewound to the binaries alone and the sound and movie files are
		// deleted, so only those entries remain to be fetched.
		BitConverter.GetBytes(GameFixture.Binaries.Length).CopyTo(inst, 4);
		File.WriteAllBytes(Path.Combine(local, "inst.bin"), inst);
		foreach (string f in Directory.GetFiles(Path.Combine(local, "Sound")).Concat(Directory.GetFiles(Path.Combine(local, "Movie")))) File.Delete(f);
		int from = fx.Server.Requests.Count;
		using (var host = new HostProcess(dir, fx.Server.Url))
		{
			host.WaitFor("[engine] LoadScene startup", "wait 10");
			host.Quit();
		}
		string[] fetched;
		lock (fx.Server.Requests) fetched = fx.Server.Requests.Skip(from).ToArray();
		Assert.DoesNotContain(fetched, r => r.Contains("/Data/"));
		// The game should make one request for each listed part of every sound and movie group,
		// and none under /Data/.
		Assert.Equal(GameFixture.SoundGroups.Sum(g => g.list.Length) + GameFixture.MovieGroups.Sum(g => g.list.Length), fetched.Length);
		foreach (ListSound.Group g in GameFixture.SoundGroups)
			Assert.Equal(File.ReadAllBytes(Path.Combine(fx.DataPath, "data", "Sound", g.name)), File.ReadAllBytes(Path.Combine(local, "Sound", g.name)));
	}

	[Fact]
	public void DownloadErrorShowsThePanelAndATouchRetriesOnceTheServerIsBack()
	{
		// Nothing listens on a freshly chosen free port, so the first download fails. The host
		// runs in a "fresh" subdirectory, which holds no install.
		int port = GameFixture.FreePort();
		string dir = Path.Combine(fx.CopyInstall(), "fresh");
		using (var host = new HostProcess(dir, "http://127.0.0.1:" + port + "/"))
		{
			// the download screen's mark turns -180 degrees a second: main shows from the 2nd frame: 60 frames -> 180
			host.Send("wait 60", "screen");
			host.WaitFor("Install/main/imgLoading: rot=180");
			host.WaitFor("Install/error: sprite=none alpha=1", "wait 5\nscreen");
			// The server is started on that same port only after the error panel shows, so the
			// click's retry succeeds and the game reaches startup.
			using (new ContentServer(fx.PackDir, port))
			{
				host.Send("click");
				host.WaitFor("[engine] LoadScene startup", "wait 10");
			}
			host.Quit();
		}
	}

	[Fact]
	public void CommittedListsMatchAFreshPack()
	{
		// The list sources generated from a fresh pack must match the committed ones byte for
		// byte.
		foreach (string name in new[] { "ListDataTable.cs", "ListSound.cs", "ListMovie.cs" })
			Assert.Equal(File.ReadAllText(Path.Combine(GameFixture.Repo, "src", name)), File.ReadAllText(Path.Combine(fx.ListsDir, name)));
	}
}
