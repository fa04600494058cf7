// Engine stand-in: UnityEngine.GUI (immediate-mode GUI). Draws are recorded during Repaint (ScreenRecord);
// a TextField takes keyboard focus on a MouseDown event inside it, then the characters of KeyDown events.
namespace UnityEngine
{
	public static class GUI
	{
		public static Matrix4x4 matrix = Matrix4x4.identity;
		static GUISkin skinValue, defaultSkin;
		public static GUISkin skin
		{
			get => skinValue ?? (defaultSkin ??= new GUISkin());
			set => skinValue = value;
		}

		static string nextName, focusKey, focusName;
		static bool focusSeen;

		internal static void ResetState()
		{
			matrix = Matrix4x4.identity; skinValue = null; nextName = focusKey = focusName = null;
		}

		// The engine starts every OnGUI call with the identity matrix and the default skin.
		internal static void BeginCall() { matrix = Matrix4x4.identity; skinValue = null; nextName = null; }

		internal static void BeginPass() { matrix = Matrix4x4.identity; focusSeen = false; }
		internal static void EndPass()
		{
			matrix = Matrix4x4.identity; nextName = null;
			if (!focusSeen) focusKey = focusName = null;
		}

		// The rect on the screen after GUI.matrix.
		internal static Rect ToScreen(Rect r)
		{
			Vector3 a = matrix.MultiplyPoint3x4(new Vector3(r.x, r.y, 0)), b = matrix.MultiplyPoint3x4(new Vector3(r.xMax, r.y, 0));
			Vector3 c = matrix.MultiplyPoint3x4(new Vector3(r.x, r.yMax, 0)), d = matrix.MultiplyPoint3x4(new Vector3(r.xMax, r.yMax, 0));
			float x0 = Mathf.Min(Mathf.Min(a.x, b.x), Mathf.Min(c.x, d.x)), x1 = Mathf.Max(Mathf.Max(a.x, b.x), Mathf.Max(c.x, d.x));
			float y0 = Mathf.Min(Mathf.Min(a.y, b.y), Mathf.Min(c.y, d.y)), y1 = Mathf.Max(Mathf.Max(a.y, b.y), Mathf.Max(c.y, d.y));
			return new Rect(x0, y0, x1 - x0, y1 - y0);
		}

		// Whether a GUI-space point (y down) falls in the rect as drawn through GUI.matrix.
		internal static bool Hit(Rect r, Vector2 p) => r.Contains(matrix.inverse.MultiplyPoint3x4(p));

		/// <summary>
		/// The style is ignored and an empty text records nothing, whereas Unity draws the style's
		/// background and text.
		/// </summary>
		public static void Label(Rect position, string text, GUIStyle style)
		{
			if (!string.IsNullOrEmpty(text)) ScreenRecord.Add("text", text, ToScreen(position));
		}

		public static void Box(Rect position, string text) => ScreenRecord.Add("box", text ?? "", ToScreen(position));

		/// <summary>
		/// In this stub any mouse-up inside the rect counts as a click, while Unity's button also
		/// needs the press to have started on it.
		/// </summary>
		public static bool Button(Rect position, string text)
		{
			nextName = null;
			ScreenRecord.Add("button", text ?? "", ToScreen(position));
			Event e = Event.current;
			return e != null && e.type == EventType.MouseUp && Hit(position, e.mousePosition);
		}

		public static string TextField(Rect position, string text, GUIStyle style) => TextField(position, text, -1, style);
		/// <summary>
		/// The style is ignored and there is no cursor, so backspace drops the last character and
		/// typing appends, while Unity edits at the cursor.
		/// </summary>
		public static string TextField(Rect position, string text, int maxLength, GUIStyle style)
		{
			string name = nextName;
			nextName = null;
			string key = name ?? position.ToString();
			text ??= "";
			Event e = Event.current;
			if (e != null && e.type == EventType.MouseDown && Hit(position, e.mousePosition)) { focusKey = key; focusName = name ?? ""; e.Use(); }
			if (focusKey == key)
			{
				focusSeen = true;
				if (e != null && e.type == EventType.KeyDown && e.character != 0)
				{
					char ch = e.character;
					if (ch == '\b') { if (text.Length > 0) text = text.Substring(0, text.Length - 1); }
					else if (ch != '\n' && ch != '\r' && (maxLength < 0 || text.Length < maxLength)) text += ch;
					e.Use();
				}
			}
			ScreenRecord.Add("field", text, ToScreen(position));
			return text;
		}

		public static void SetNextControlName(string name) { nextName = name; }
		public static string GetNameOfFocusedControl() => focusName ?? "";
	}
}
