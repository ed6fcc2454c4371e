// Stand-in for Unity's ParticleSystem: a device that keeps its play state (it plays from the start,
// as "play on awake"); no particles are made. Written from the game's calls, not Unity's code.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; } = true;
		public bool isPaused { get; private set; }
		/// <summary>Plays on from a pause, or from the start when stopped.</summary>
		public void Play() { isPlaying = true; isPaused = false; }
		public void Pause() { isPlaying = false; isPaused = true; }
	}
}
