// Engine stand-in: UnityEngine.Renderer (keeps its material; the screen recorder records it as the main camera sees it).
namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled = true;
		public Material material;

		public Renderer() { Registry<Renderer>.Add(this); }
	}
}
