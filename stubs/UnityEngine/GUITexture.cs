// Engine stand-in: UnityEngine.GUITexture (rect = viewport position plus the transform's scale of the screen plus pixelInset).
namespace UnityEngine
{
	public class GUITexture : GUIElement
	{
		public Texture texture;
		public Color color = Color.gray;
		public Rect pixelInset;

		public override Rect GetScreenRect()
		{
			Vector2 p = Anchor;
			Vector3 s = transform.localScale;
			float w = s.x * Screen.width, h = s.y * Screen.height;
			return new Rect(p.x - w / 2 + pixelInset.x, p.y - h / 2 + pixelInset.y, w + pixelInset.width, h + pixelInset.height);
		}

		internal override void Record()
		{
			if (texture != null) ScreenRecord.Add("texture", texture.name, Flip(GetScreenRect()));
		}
	}
}
