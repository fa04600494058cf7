// Engine stand-in: UnityEngine.Physics — no simulation; rays are tested against box colliders.
namespace UnityEngine
{
	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit();
			bool found = false;
			foreach (Collider c in Registry<Collider>.Live())
			{
				if (!c.Active || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
				if (c.Raycast(ray, out RaycastHit h, distance) && (!found || h.distance < hitInfo.distance)) { hitInfo = h; found = true; }
			}
			return found;
		}
	}
}
