// Engine stand-in: UnityEngine.Renderer (keeps its material; the 3D scene itself is not drawn).
namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled = true;
		public Material material;
	}
}
