// Engine stand-in: the renderer. What the frame draws is recorded (texture name or text, rect in screen
// pixels, y down): meshes queued by Graphics.DrawMesh, enabled GUITexture/GUIText elements, then the
// Repaint pass of OnGUI.
using System.Collections.Generic;

namespace UnityEngine
{
	internal static class ScreenRecord
	{
		public static List<DrawRecord> Last = new List<DrawRecord>();
		static List<DrawRecord> current;
		static readonly List<DrawRecord> queued = new List<DrawRecord>();

		internal static bool Recording => current != null;

		public static void BeginRepaint()
		{
			current = new List<DrawRecord>(queued);
			queued.Clear();
			GUIElement.RecordAll();
			GUI.BeginPass();
		}

		public static void EndRepaint()
		{
			if (current != null) Last = current;
			current = null;
			GUI.EndPass();
		}

		internal static void Add(string kind, string text, Rect rect)
		{
			if (current != null) current.Add(new DrawRecord { Kind = kind, Text = text, Rect = rect });
		}

		// Meshes are drawn outside OnGUI (Update/LateUpdate): they wait for the next Repaint.
		internal static void Queue(string kind, string text, Rect rect)
		{
			if (current != null) Add(kind, text, rect);
			else queued.Add(new DrawRecord { Kind = kind, Text = text, Rect = rect });
		}

		internal static void Reset() { Last = new List<DrawRecord>(); current = null; queued.Clear(); }
	}
}
