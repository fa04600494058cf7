// Engine stand-in: UnityEngine.BoxCollider (size and center in the object's local space).
namespace UnityEngine
{
	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;
		public Vector3 center;

		internal override bool WorldBox(out Vector3 c, out Vector3 a0, out Vector3 a1, out Vector3 a2)
		{
			Matrix4x4 m = transform.localToWorldMatrix;
			c = m.MultiplyPoint3x4(center);
			a0 = m.MultiplyVector(new Vector3(size.x * 0.5f, 0, 0));
			a1 = m.MultiplyVector(new Vector3(0, size.y * 0.5f, 0));
			a2 = m.MultiplyVector(new Vector3(0, 0, size.z * 0.5f));
			return true;
		}
	}
}
