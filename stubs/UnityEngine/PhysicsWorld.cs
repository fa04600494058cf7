// Engine stand-in: the contact pass, once a frame. Box colliders that overlap (or touch within 1 cm), with at
// least one non-kinematic rigidbody between them, get OnCollisionEnter / OnCollisionStay / OnCollisionExit
// with the bodies' relative velocity, sent to the collider's object and to its body's object (no Stay while
// both bodies sleep, as in the engine).
using System.Collections.Generic;

namespace UnityEngine
{
	internal static class PhysicsWorld
	{
		const float Skin = 0.01f;
		static HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();

		internal static void Reset() { contacts = new HashSet<(Collider, Collider)>(); }

		struct Shape { public Collider col; public Rigidbody body; public Vector3 c, min, max; public Vector3[] a; }

		public static void Step(float dt)
		{
			foreach (Rigidbody r in Registry<Rigidbody>.Live()) r.Tick(dt);
			List<Shape> shapes = new List<Shape>();
			foreach (Collider col in Registry<Collider>.Live())
			{
				// Trigger colliders are skipped, so this stub never sends OnTriggerEnter,
				// OnTriggerStay or OnTriggerExit, which Unity sends for trigger overlaps.
				if (!col.Active || col.isTrigger || !col.WorldBox(out Vector3 c, out Vector3 a0, out Vector3 a1, out Vector3 a2)) continue;
				Rigidbody body = col.attachedRigidbody;
				if (body != null && !body.detectCollisions) continue;
				Vector3 e = new Vector3(Ext(a0.x, a1.x, a2.x), Ext(a0.y, a1.y, a2.y), Ext(a0.z, a1.z, a2.z)) + Vector3.one * Skin;
				shapes.Add(new Shape { col = col, body = body, c = c, min = c - e, max = c + e, a = new[] { a0, a1, a2 } });
			}
			var now = new HashSet<(Collider, Collider)>();
			var events = new List<(string, Shape, Shape)>();
			for (int i = 0; i < shapes.Count; i++)
				for (int j = i + 1; j < shapes.Count; j++)
				{
					Shape s = shapes[i], t = shapes[j];
					if (s.body == t.body || !Dynamic(s.body) && !Dynamic(t.body)) continue;
					if (s.max.x < t.min.x || t.max.x < s.min.x || s.max.y < t.min.y || t.max.y < s.min.y || s.max.z < t.min.z || t.max.z < s.min.z) continue;
					if (!Overlap(s, t)) continue;
					var key = (s.col, t.col);
					now.Add(key);
					if (!contacts.Contains(key)) events.Add(("OnCollisionEnter", s, t));
					else if (Awake(s.body) || Awake(t.body)) events.Add(("OnCollisionStay", s, t));
				}
			foreach (var key in contacts)
				if (!now.Contains(key) && key.Item1 && key.Item2)
					events.Add(("OnCollisionExit", new Shape { col = key.Item1, body = key.Item1.attachedRigidbody }, new Shape { col = key.Item2, body = key.Item2.attachedRigidbody }));
			contacts = now;
			foreach (var (msg, s, t) in events)
			{
				Vector3 rel = Vel(s.body) - Vel(t.body);
				Send(s, msg, new Collision { collider = t.col, relativeVelocity = rel });
				Send(t, msg, new Collision { collider = s.col, relativeVelocity = -rel });
			}
		}

		static float Ext(float a, float b, float c) => Mathf.Abs(a) + Mathf.Abs(b) + Mathf.Abs(c);
		static bool Dynamic(Rigidbody r) => r != null && !r.isKinematic;
		static bool Awake(Rigidbody r) => r != null && !r.IsSleeping();
		static Vector3 Vel(Rigidbody r) => r != null ? r.velocity : Vector3.zero;

		static void Send(Shape s, string msg, Collision c)
		{
			if (!s.col) return;
			GameObject go = s.col.gameObject;
			if (go.active) go.SendMessage(msg, c);
			if (s.body != null && s.body.gameObject != go && s.body.gameObject.active) s.body.gameObject.SendMessage(msg, c);
		}

		// Separating-axis test of two boxes (face axes of both, then their edge cross products).
		static bool Overlap(Shape s, Shape t)
		{
			Vector3 d = t.c - s.c;
			for (int i = 0; i < 3; i++)
			{
				if (Separated(s.a[i], s, t, d)) return false;
				if (Separated(t.a[i], s, t, d)) return false;
			}
			for (int i = 0; i < 3; i++)
				for (int j = 0; j < 3; j++)
					if (Separated(Vector3.Cross(s.a[i], t.a[j]), s, t, d)) return false;
			return true;
		}

		static bool Separated(Vector3 axis, Shape s, Shape t, Vector3 d)
		{
			float len = axis.magnitude;
			if (len < 1e-6f) return false;
			Vector3 l = axis / len;
			float rs = Mathf.Abs(Vector3.Dot(s.a[0], l)) + Mathf.Abs(Vector3.Dot(s.a[1], l)) + Mathf.Abs(Vector3.Dot(s.a[2], l));
			float rt = Mathf.Abs(Vector3.Dot(t.a[0], l)) + Mathf.Abs(Vector3.Dot(t.a[1], l)) + Mathf.Abs(Vector3.Dot(t.a[2], l));
			return Mathf.Abs(Vector3.Dot(d, l)) > rs + rt + Skin;
		}
	}
}
