// Engine stand-in: UnityEngine.StaticBatchingUtility (batching is a renderer optimisation: nothing to do).
namespace UnityEngine
{
	public static class StaticBatchingUtility
	{
		public static void Combine(GameObject staticBatchRoot) { }
	}
}
