// Engine stand-in: UnityEngine.GUIStyle. Text is measured with a fixed-width character model:
// the font size is the style's fontSize, else the number that ends the font's name (e.g. "FuturBol_16"),
// else 16; a character is half the size wide and a line 1.25 times the size high.
namespace UnityEngine
{
	public class GUIStyle
	{
		public GUIStyleState normal = new GUIStyleState();
		public RectOffset padding = new RectOffset();
		public TextAnchor alignment;
		public bool wordWrap;
		public Font font;
		public int fontSize;

		internal int Size
		{
			get
			{
				if (fontSize > 0) return fontSize;
				Font f = font ?? GUI.skin.font;
				string n = f != null ? f.name : null;
				if (!string.IsNullOrEmpty(n))
				{
					int i = n.Length;
					while (i > 0 && char.IsDigit(n[i - 1])) i--;
					if (i < n.Length && int.TryParse(n.Substring(i), out int s) && s > 0) return s;
				}
				return 16;
			}
		}
		internal float CharWidth => Size * 0.5f;
		internal float LineHeight => Size * 1.25f;

		internal static string[] Lines(string text) => (text ?? "").Replace("\r", "").Split('\n');

		internal float TextWidth(string line) => line.Length * CharWidth;

		public Vector2 CalcSize(GUIContent content)
		{
			float w = 0;
			string[] lines = Lines(content?.text);
			foreach (string l in lines) w = Mathf.Max(w, TextWidth(l));
			return new Vector2(w + padding.horizontal, lines.Length * LineHeight + padding.vertical);
		}

		public void CalcMinMaxWidth(GUIContent content, out float minWidth, out float maxWidth)
		{
			maxWidth = CalcSize(content).x;
			if (!wordWrap) { minWidth = maxWidth; return; }
			float longest = 0;
			foreach (string l in Lines(content?.text))
				foreach (string word in l.Split(' ')) longest = Mathf.Max(longest, TextWidth(word));
			minWidth = longest + padding.horizontal;
		}
	}
}
