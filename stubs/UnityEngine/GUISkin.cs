// Engine stand-in: UnityEngine.GUISkin (its font is what styles without a font of their own measure with).
namespace UnityEngine
{
	public class GUISkin : Object
	{
		public Font font;
	}
}
