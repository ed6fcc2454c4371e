/*
 * Checks startup's system-save handling. Each case but the first launches the host program as its
 * own process on a fresh copy of the installed data and steers it with typed key and wait lines.
 * The first case reads what the shared fixture recorded at its own boot. The later cases copy the
 * save that boot wrote, so they rely on the fixture having answered Yes.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The start: startup's system-save flow, each case in a new host process.</summary>
[Collection("Game")]
public class BootTests
{
	readonly GameFixture fx;
	public BootTests(GameFixture fx) { this.fx = fx; GameFixture.Quiet(); }

	string SystemSave { get { return Path.Combine(fx.DataPath, "save", "system.dat"); } }

	/// <summary>A new start with the installed data and the given system save file (or none).</summary>
	HostProcess Start(byte[] systemSave)
	{
		// A separate data folder for each host keeps its save writes away from the fixture's.
		string dir = fx.CopyInstall();
		if (systemSave != null)
		{
			Directory.CreateDirectory(Path.Combine(dir, "save"));
			File.WriteAllBytes(Path.Combine(dir, "save", "system.dat"), systemSave);
		}
		return new HostProcess(dir, fx.Server.Url, "--scene", "startup");
	}

	[Fact]
	public void FirstStartAsksAndYesWritesTheSystemSaveThenTheTitleLoads()
	{
		Assert.Equal(dbCore.GetStrSystem(32), fx.FirstPrompt);
		Assert.True(File.Exists(SystemSave));
		Assert.Equal("title", fx.SceneAfterBoot);
	}

	[Fact]
	public void NoShowsTheMessageAndAsksAgain()
	{
		using (HostProcess host = Start(null))
		{
			// Newlines in the message are matched as the two characters backslash and n, the form
			// the waited text takes in the host's output.
			string prompt = dbCore.GetStrSystem(32).Replace("\n", "\\n");
			host.WaitFor(prompt, "wait 10\nscreen");
			host.Send("key Escape");
			host.WaitFor(dbCore.GetStrSystem(33).Replace("\n", "\\n"), "wait 10\nscreen");
			host.Send("key Return");
			host.WaitFor(prompt, "wait 10\nscreen");
			Assert.DoesNotContain("LoadScene title", host.Output);
		}
	}

	[Fact]
	public void NextStartWithASaveGoesToTheTitleWithoutAPrompt()
	{
		using (HostProcess host = Start(File.ReadAllBytes(SystemSave)))
		{
			host.WaitFor("[engine] LoadScene title", "wait 20\nscreen");
			Assert.DoesNotContain("uiYesNo", host.Output);
			Assert.Contains(dbCore.GetStrSystem(31), host.Output);
		}
	}

	[Theory]
	[InlineData(true, 34)]
	[InlineData(false, 35)]
	public void ABrokenOrUnreadableSystemSaveAsksAndYesRewritesIt(bool broken, int message)
	{
		byte[] save = File.ReadAllBytes(SystemSave);
		// a changed byte breaks the file's hash; changed data with a matching hash can't be read
		for (int i = 4; i < 40; i++) save[i] ^= 0x5a;
		// Bytes 4 to 39 have just been flipped, so the save must be at least 40 bytes long. In the
		// unreadable case the hash is recomputed over the changed bytes and stored in the first
		// four, so the hash check passes and only the contents fail.
		if (!broken) BitConverter.GetBytes(Hash(save)).CopyTo(save, 0);
		using (HostProcess host = Start(save))
		{
			host.WaitFor(dbCore.GetStrSystem(message).Replace("\n", "\\n"), "wait 10\nscreen");
			host.Send("key Return");
			host.WaitFor("[engine] LoadScene title", "wait 10");
		}
	}

	static uint Hash(byte[] bytes)
	{
		uint hash = 2166136261;
		// The first four bytes hold the stored hash and are left out. The uint multiply wraps on
		// overflow.
		for (int i = 4; i < bytes.Length; ++i) hash = (hash ^ bytes[i]) * 16777619;
		return hash;
	}
}
