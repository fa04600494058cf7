// Engine stand-in: the renderer. What the frame draws is recorded (texture name or text, rect in screen
// pixels, y down): the scene's enabled renderers as the main camera sees them (kind "object", the object's
// name after its parent's, "Brick7/BrickMesh"; the screen rect of its box collider or transform), meshes
// queued by Graphics.DrawMesh, enabled GUITexture/GUIText elements, then the Repaint pass of OnGUI.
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
			current = new List<DrawRecord>();
			Camera cam = Camera.main;
			if (cam != null)
				foreach (Renderer r in Registry<Renderer>.Live())
					if (r.enabled && r.gameObject.active && Project(cam, r.transform, out Rect rect))
						current.Add(new DrawRecord { Kind = "object", Text = (r.transform.parent != null ? r.transform.parent.name + "/" : "") + r.gameObject.name, Rect = rect });
			current.AddRange(queued);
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

		// The box's corners on screen; false when any is behind the camera or the box is off screen.
		static bool Project(Camera cam, Transform t, out Rect rect)
		{
			rect = new Rect(0, 0, 0, 0);
			Matrix4x4 m = t.localToWorldMatrix;
			Vector3 c = t.position, a0 = m.MultiplyVector(new Vector3(0.5f, 0, 0)), a1 = m.MultiplyVector(new Vector3(0, 0.5f, 0)), a2 = m.MultiplyVector(new Vector3(0, 0, 0.5f));
			if (t.GetComponent(typeof(BoxCollider)) is BoxCollider box) box.WorldBox(out c, out a0, out a1, out a2);
			float x0 = float.MaxValue, y0 = float.MaxValue, x1 = float.MinValue, y1 = float.MinValue;
			for (int i = 0; i < 8; i++)
			{
				Vector3 s = cam.WorldToScreenPoint(c + a0 * ((i & 1) * 2 - 1) + a1 * ((i & 2) - 1) + a2 * ((i & 4) / 2 - 1));
				if (s.z < cam.nearClipPlane) return false;
				x0 = Mathf.Min(x0, s.x); x1 = Mathf.Max(x1, s.x); y0 = Mathf.Min(y0, Screen.height - s.y); y1 = Mathf.Max(y1, Screen.height - s.y);
			}
			rect = new Rect(Mathf.Round(x0), Mathf.Round(y0), Mathf.Round(x1 - x0), Mathf.Round(y1 - y0));
			return x1 > 0 && y1 > 0 && x0 < Screen.width && y0 < Screen.height;
		}

		internal static void Reset() { Last = new List<DrawRecord>(); current = null; queued.Clear(); }
	}
}
