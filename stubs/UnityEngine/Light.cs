// Engine stand-in: UnityEngine.Light (kept settings only; nothing is lit).
namespace UnityEngine
{
	public class Light : Behaviour
	{
		public Color color = Color.white;
		public float intensity = 1;
	}
}
