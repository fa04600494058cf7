// Engine stand-in: UnityEngine.Collision (what an OnCollision* receiver learns about the other side).
namespace UnityEngine
{
	public class Collision
	{
		public Collider collider;
		public Vector3 relativeVelocity;
		public GameObject gameObject => collider != null ? collider.gameObject : null;
	}
}
