// Engine stand-in: UnityEngine.MeshFilter.
namespace UnityEngine
{
	public class MeshFilter : Component
	{
		public Mesh mesh;
	}
}
