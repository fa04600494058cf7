// Engine stand-in: UnityEngine.TextAlignment.
namespace UnityEngine
{
	public enum TextAlignment { Left, Center, Right }
}
