// Engine stand-in: UnityEngine.Random — deterministic (fixed seed, reseedable) so runs repeat.
namespace UnityEngine
{
	public static class Random
	{
		static System.Random rng = new System.Random(12345);
		internal static void Seed(int seed) { rng = new System.Random(seed); }
		public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);
		public static float Range(float min, float max) => min + (float)rng.NextDouble() * (max - min);
	}
}
