// Engine stand-in: UnityEngine.GUIText (text at the viewport position, placed by its anchor; sized with GUIStyle's measure).
namespace UnityEngine
{
	public class GUIText : GUIElement
	{
		public string text = "";
		public TextAnchor anchor = TextAnchor.UpperLeft;
		public TextAlignment alignment = TextAlignment.Left;
		public Font font;
		Material mat;
		public Material material
		{
			// First read makes a blank material; the engine instead returns the font's material.
			get => mat ??= new Material();
			set => mat = value;
		}

		public override Rect GetScreenRect()
		{
			GUIStyle style = new GUIStyle { font = font, fontSize = font == null ? 16 : 0 };
			Vector2 size = style.CalcSize(new GUIContent(text));
			Vector2 p = Anchor;
			int a = (int)anchor;
			float x = p.x - size.x * (a % 3) * 0.5f;
			float y = p.y - size.y * (2 - a / 3) * 0.5f;
			return new Rect(x, y, size.x, size.y);
		}

		internal override void Record()
		{
			if (!string.IsNullOrEmpty(text)) ScreenRecord.Add("text", text, Flip(GetScreenRect()));
		}
	}
}
