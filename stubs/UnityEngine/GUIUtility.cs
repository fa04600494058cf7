// Engine stand-in: UnityEngine.GUIUtility (pivot transforms composed onto GUI.matrix, as the engine does).
namespace UnityEngine
{
	public static class GUIUtility
	{
		public static void RotateAroundPivot(float angle, Vector2 pivotPoint) =>
			Around(pivotPoint, Quaternion.Euler(0, 0, angle), Vector3.one);
		public static void ScaleAroundPivot(Vector2 scale, Vector2 pivotPoint) =>
			Around(pivotPoint, Quaternion.identity, new Vector3(scale.x, scale.y, 1));
		static void Around(Vector2 p, Quaternion q, Vector3 s) =>
			GUI.matrix = Matrix4x4.TRS(p, q, s) * Matrix4x4.TRS(-(Vector3)p, Quaternion.identity, Vector3.one) * GUI.matrix;
	}
}
