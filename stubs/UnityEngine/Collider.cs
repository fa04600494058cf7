// Engine stand-in: UnityEngine.Collider. Only box colliders have a shape (rays and contacts test them).
namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		PhysicMaterial mat;
		public PhysicMaterial material
		{
			get => mat ??= new PhysicMaterial();
			set => mat = value;
		}

		public Collider() { Registry<Collider>.Add(this); }

		internal bool Active => enabled && gameObject.active;

		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody r = t.GetComponent(typeof(Rigidbody)) as Rigidbody;
					if (r != null) return r;
				}
				return null;
			}
		}

		// The box in world space: centre and three half-extent vectors. False for shapeless colliders.
		internal virtual bool WorldBox(out Vector3 c, out Vector3 a0, out Vector3 a1, out Vector3 a2)
		{
			c = a0 = a1 = a2 = Vector3.zero;
			return false;
		}

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			hitInfo = new RaycastHit();
			// Only a box has a shape in this stub, so any other kind of collider never reports a
			// ray hit, unlike Unity, which also tests spheres, capsules and meshes.
			if (!WorldBox(out Vector3 c, out Vector3 a0, out Vector3 a1, out Vector3 a2)) return false;
			Vector3[] ax = { a0, a1, a2 };
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			Vector3 p = c - ray.origin;
			for (int i = 0; i < 3; i++)
			{
				float len = ax[i].magnitude;
				if (len < 1e-9f) return false;
				Vector3 u = ax[i] / len;
				float e = Vector3.Dot(u, p), f = Vector3.Dot(u, ray.direction);
				if (Mathf.Abs(f) < 1e-9f) { if (Mathf.Abs(e) > len) return false; continue; }
				float t1 = (e + len) / f, t2 = (e - len) / f;
				if (t1 > t2) (t1, t2) = (t2, t1);
				if (t1 > tmin) tmin = t1;
				if (t2 < tmax) tmax = t2;
				if (tmin > tmax || tmax < 0) return false;
			}
			if (tmin < 0 || tmin > distance) return false;
			hitInfo.distance = tmin;
			hitInfo.point = ray.GetPoint(tmin);
			hitInfo.collider = this;
			return true;
		}
	}
}
