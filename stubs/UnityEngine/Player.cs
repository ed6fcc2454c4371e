// Stand-in for Unity's player services: Application, Screen, SystemInfo, Debug, Resources and
// Camera. State only, with Quit/OpenURL and the log going to the engine log. Not Unity's code.
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, WindowsWebPlayer = 5, IPhonePlayer = 8, Android = 11, WebGLPlayer = 17, PSP2 = 24, PS4 = 25 }
	public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

	public static class Application
	{
		/// <summary>Setting: GAME_PERSISTENT_DATA_PATH, else ./persistent under the current directory.</summary>
		public static string persistentDataPath
		{
			get { return Environment.GetEnvironmentVariable("GAME_PERSISTENT_DATA_PATH") ?? Path.Combine(Directory.GetCurrentDirectory(), "persistent"); }
		}
		/// <summary>
		/// Kept under the persistent-data folder here; in Unity it is the read-only folder shipped
		/// inside the build.
		/// </summary>
		public static string streamingAssetsPath { get { return Path.Combine(persistentDataPath, "StreamingAssets"); } }
		public static string temporaryCachePath { get { return Path.Combine(persistentDataPath, "cache"); } }
		/// <summary>The content on the server is laid out for Android (DESIGN).</summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static bool isPlaying { get { return true; } }
		/// <summary>
		/// Defaults to 60 here; Unity's default is -1, the platform's own rate.
		/// </summary>
		public static int targetFrameRate { get; set; } = 60;
		public static void Quit() { Engine.QuitRequested = true; Engine.Log("Application.Quit"); }
		public static void OpenURL(string url) { Engine.Log("Application.OpenURL " + url); }
	}

	public static class Screen
	{
		public static int width { get; private set; } = 1280;
		public static int height { get; private set; } = 720;
		public static bool fullScreen { get; set; }
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
		public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
	}

	public static class SystemInfo
	{
		public static string operatingSystem { get { return Environment.OSVersion + (Environment.Is64BitOperatingSystem ? " 64bit" : ""); } }
	}

	public static class Debug
	{
		public static void Log(object message) { Engine.Log("Log: " + message); }
		public static void LogWarning(object message) { Engine.Log("Warning: " + message); }
		public static void LogError(object message) { Engine.Log("Error: " + message); }
		public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
		public static void LogException(Exception ex) { Engine.Log("Exception: " + ex); }
	}

	public static class Resources
	{
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }
	}

	public class Camera : Behaviour
	{
		public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
		/// <summary>
		/// Always the whole screen here, ignoring rect, unlike Unity, where the viewport rect
		/// scales it.
		/// </summary>
		public int pixelWidth { get { return Screen.width; } }
		public int pixelHeight { get { return Screen.height; } }
		/// <summary>The first enabled camera tagged "MainCamera" (null when there is none).</summary>
		public static Camera main
		{
			get { foreach (Camera c in Object.FindObjectsOfType<Camera>()) if (c.enabled && c.tag == "MainCamera") return c; return null; }
		}
	}
}
