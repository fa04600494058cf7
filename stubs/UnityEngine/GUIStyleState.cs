// Engine stand-in: UnityEngine.GUIStyleState.
namespace UnityEngine
{
	public class GUIStyleState
	{
		public Color textColor = Color.black;
		public Texture2D background;
	}
}
