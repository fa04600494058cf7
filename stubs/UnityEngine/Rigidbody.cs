// Engine stand-in: UnityEngine.Rigidbody. Not simulated: the body keeps what code sets and moves only when
// code moves it. It falls asleep after 0.4 s without velocity or movement, as the engine's bodies do.
namespace UnityEngine
{
	public class Rigidbody : Component
	{
		Vector3 vel, angVel, lastPos;
		Quaternion lastRot;
		float awakeTime = 0.4f;
		public Vector3 centerOfMass;
		public Vector3 inertiaTensor = Vector3.one;
		public bool isKinematic;
		public bool detectCollisions = true;
		public float mass = 1;
		public RigidbodyInterpolation interpolation;

		public Rigidbody() { Registry<Rigidbody>.Add(this); }

		public Vector3 velocity { get => vel; set { vel = value; if (value.sqrMagnitude > 0) WakeUp(); } }
		public Vector3 angularVelocity { get => angVel; set { angVel = value; if (value.sqrMagnitude > 0) WakeUp(); } }
		public Vector3 position { get => transform.position; set => transform.position = value; }
		public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }

		public bool IsSleeping() => awakeTime <= 0 && Still;
		public void WakeUp() { awakeTime = 0.4f; }
		internal bool Still => vel.sqrMagnitude < 1e-6f && angVel.sqrMagnitude < 1e-6f;

		// Moving a body (its transform) wakes it, as in the engine.
		internal void Tick(float dt)
		{
			Vector3 p = transform.position;
			Quaternion q = transform.rotation;
			if (Still && p == lastPos && Mathf.Abs(Quaternion.Dot(q, lastRot)) > 0.999999f) awakeTime -= dt;
			else awakeTime = 0.4f;
			lastPos = p; lastRot = q;
		}
	}
}
