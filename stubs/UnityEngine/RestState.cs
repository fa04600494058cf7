// Engine stand-in: puts the statics of the GUI, renderer, physics and randomness back to their start values
// (called by EngineHost.Reset for a clean world).
namespace UnityEngine
{
	internal static class RestState
	{
		internal static void Reset()
		{
			GUI.ResetState();
			ScreenRecord.Reset();
			PhysicsWorld.Reset();
			Physics.gravity = new Vector3(0, -9.81f, 0);
			RenderSettings.ambientLight = new Color(0.2f, 0.2f, 0.2f, 1);
			Random.Seed(12345);
		}
	}
}
