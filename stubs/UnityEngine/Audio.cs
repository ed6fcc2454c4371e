// Stand-in for Unity's AudioSource (a device): keeps its state and plays a clip for the clip's
// length in frame time; each play goes to the engine log. Not Unity's code.
namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		float startTime, pausedAt = -1f;
		bool playing;
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		public float time { get { return !playing ? 0f : (pausedAt >= 0 ? pausedAt : Time.time) - startTime; } }
		public bool isPlaying
		{
			get { return playing && pausedAt < 0 && clip != null && (loop || time < clip.length); }
		}

		public void Play()
		{
			playing = clip != null;
			startTime = Time.time;
			pausedAt = -1f;
			if (playing) Engine.Log("AudioSource.Play " + clip.name + " (" + name + ")");
		}
		public void Stop() { playing = false; pausedAt = -1f; }
		public void Pause() { if (playing && pausedAt < 0) pausedAt = Time.time; }
		public void UnPause() { if (pausedAt >= 0) { startTime += Time.time - pausedAt; pausedAt = -1f; } }
	}
}
