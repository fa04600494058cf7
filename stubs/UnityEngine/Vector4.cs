// Engine stand-in: UnityEngine.Vector4.
namespace UnityEngine
{
	public struct Vector4
	{
		public float x, y, z, w;
		public Vector4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
		/// <summary>
		/// Explicit in this stub, whereas Unity's Vector4 to Vector3 conversion is implicit; both
		/// drop w.
		/// </summary>
		public static explicit operator Vector3(Vector4 v) => new Vector3(v.x, v.y, v.z);
		public override string ToString() => $"({x:F1}, {y:F1}, {z:F1}, {w:F1})";
	}
}
