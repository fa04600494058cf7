// Engine stand-in: UnityEngine.GUIElement — a screen element placed by its transform's position in
// viewport units (0..1); screen rects are in pixels with y up, as the engine gives them.
namespace UnityEngine
{
	public class GUIElement : Behaviour
	{
		public GUIElement() { Registry<GUIElement>.Add(this); }

		public virtual Rect GetScreenRect() => new Rect(0, 0, 0, 0);
		public bool HitTest(Vector3 screenPosition, Camera camera) => Shown && GetScreenRect().Contains(screenPosition);

		internal bool Shown => enabled && gameObject.active && gameObject.inScene && !destroyed;
		internal Vector2 Anchor => new Vector2(transform.position.x * Screen.width, transform.position.y * Screen.height);
		internal virtual void Record() { }

		// Elements are drawn back to front by their z.
		internal static void RecordAll()
		{
			var list = Registry<GUIElement>.Live();
			list.RemoveAll(e => !e.Shown);
			list.Sort((a, b) => a.transform.position.z.CompareTo(b.transform.position.z));
			foreach (GUIElement e in list) e.Record();
		}

		internal static Rect Flip(Rect r) => new Rect(r.x, Screen.height - r.y - r.height, r.width, r.height);
	}
}
