// Stand-in for Unity's VideoPlayer (the video decoder, a device): no picture is decoded. A movie
// file is a blank placeholder whose text states its length ("length 4.0", seconds); the player
// plays it for that length in frame time, with pause and stop, and logs each play. Not Unity's code.
using System.Globalization;
using System.IO;

namespace UnityEngine.Video
{
	public class VideoPlayer : Behaviour
	{
		float startTime, pausedAt = -1f, length;
		bool playing;
		/// <summary>The movie file's path.</summary>
		public string url { get; set; }
		/// <summary>Seconds played.</summary>
		public double time { get { return !playing ? 0f : Mathf.Min((pausedAt >= 0 ? pausedAt : Time.time) - startTime, length); } }
		public bool isPlaying { get { return playing && pausedAt < 0 && time < length; } }
		public bool isPaused { get { return playing && pausedAt >= 0; } }

		/// <summary>Plays from the start, or resumes when paused.</summary>
		public void Play()
		{
			if (isPaused) { startTime += Time.time - pausedAt; pausedAt = -1f; return; }
			string[] words = File.Exists(url) ? File.ReadAllText(url).Trim().Split(' ') : new string[0];
			playing = words.Length == 2 && words[0] == "length" && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out length);
			if (!playing) { Debug.LogError("VideoPlayer: can't play " + url); return; }
			startTime = Time.time;
			pausedAt = -1f;
			Engine.Log("VideoPlayer.Play " + Path.GetFileName(url));
		}
		public void Pause() { if (playing && pausedAt < 0) pausedAt = Time.time; }
		public void Stop() { playing = false; pausedAt = -1f; }
		/// <summary>The placeholder has no sound tracks to switch.</summary>
		public void EnableAudioTrack(ushort trackIndex, bool enabled) { }
	}
}
