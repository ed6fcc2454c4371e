// Stand-in for Unity's Random: one generator with a fixed seed, so every run is the same.
// Written from the game's calls, not Unity's code.
namespace UnityEngine
{
	public static class Random
	{
		static readonly System.Random rng = new System.Random(20160401);
		/// <summary>A float from min to max, both included.</summary>
		public static float Range(float min, float max) { return min + (float)rng.NextDouble() * (max - min); }
		/// <summary>An int from min to max, max left out (min when max &lt;= min).</summary>
		public static int Range(int min, int max) { return max > min ? rng.Next(min, max) : min; }
	}
}
