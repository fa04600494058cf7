// Engine stand-in: UnityEngine.Rect (GUI space: y down).
namespace UnityEngine
{
	public struct Rect
	{
		public float x, y, width, height;
		public Rect(float left, float top, float width, float height) { x = left; y = top; this.width = width; this.height = height; }
		/// <summary>
		/// Read-only here, unlike Unity, where these can be set.
		/// </summary>
		public float xMin => x;
		public float yMin => y;
		public float xMax => x + width;
		public float yMax => y + height;
		public bool Contains(Vector2 p) => p.x >= xMin && p.x < xMax && p.y >= yMin && p.y < yMax;
		public bool Contains(Vector3 p) => Contains((Vector2)p);
		public override string ToString() => $"(x:{x:F0}, y:{y:F0}, w:{width:F0}, h:{height:F0})";
	}
}
