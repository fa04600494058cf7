// Engine stand-in: UnityEngine.Light (nothing is lit).
namespace UnityEngine
{
	public class Light : Behaviour { }
}
