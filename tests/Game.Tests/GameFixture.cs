using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>One engine for all tests: persistent data in a temp folder, the host's scene table.</summary>
public class GameFixture : IDisposable
{
	public readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

	public GameFixture()
	{
		Directory.CreateDirectory(DataPath);
		Environment.SetEnvironmentVariable("GAME_PERSISTENT_DATA_PATH", DataPath);
		Scenes.Register();
	}

	public static void Run(int frames) { for (int i = 0; i < frames; i++) Engine.Frame(); }

	/// <summary>Runs frames until the condition holds; fails past the limit.</summary>
	public static void RunUntil(Func<bool> done, int limit = 600)
	{
		for (int i = 0; !done(); i++)
		{
			Assert.True(i < limit, "condition not met within " + limit + " frames");
			Engine.Frame();
		}
	}

	public void Dispose() { try { Directory.Delete(DataPath, true); } catch (IOException) { } }
}

[CollectionDefinition("Game")]
public class GameCollection : ICollectionFixture<GameFixture> { }
