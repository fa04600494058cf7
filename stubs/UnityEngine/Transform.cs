// Engine stand-in: UnityEngine.Transform (hierarchy and local/world pose with real maths).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component
	{
		internal Vector3 lp, ls = Vector3.one;
		internal Quaternion lr = Quaternion.identity;
		internal Transform m_parent;
		internal readonly List<Transform> children = new List<Transform>();

		internal Transform() { }

		public Vector3 localPosition { get => lp; set => lp = value; }
		public Vector3 localScale { get => ls; set => ls = value; }

		// Setting the parent keeps the world pose, as the engine does.
		public Transform parent
		{
			get => m_parent;
			set
			{
				for (Transform p = value; (object)p != null; p = p.m_parent) if ((object)p == this) return;
				Vector3 pos = position, s = lossyScale;
				Quaternion rot = rotation;
				if ((object)m_parent != null) EngineHost.RemoveRef(m_parent.children, this);
				m_parent = value;
				value?.children.Add(this);
				position = pos; rotation = rot;
				Vector3 ps = (object)value == null ? Vector3.one : value.lossyScale;
				ls = new Vector3(Div(s.x, ps.x), Div(s.y, ps.y), Div(s.z, ps.z));
			}
		}
		static float Div(float a, float b) => b == 0 ? a : a / b;

		public Transform root { get { Transform t = this; while ((object)t.m_parent != null) t = t.m_parent; return t; } }
		public int childCount => children.Count;
		/// <summary>
		/// An index out of range throws ArgumentOutOfRangeException from the list in this stub,
		/// whereas Unity throws a UnityException for a child index out of bounds.
		/// </summary>
		public Transform GetChild(int index) => children[index];

		public Vector3 lossyScale => (object)m_parent == null ? ls : Vector3.Scale(m_parent.lossyScale, ls);
		public Matrix4x4 localToWorldMatrix => (object)m_parent == null ? Matrix4x4.TRS(lp, lr, ls) : m_parent.localToWorldMatrix * Matrix4x4.TRS(lp, lr, ls);
		public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;

		public Vector3 position
		{
			get => (object)m_parent == null ? lp : m_parent.localToWorldMatrix.MultiplyPoint3x4(lp);
			set => lp = (object)m_parent == null ? value : m_parent.worldToLocalMatrix.MultiplyPoint3x4(value);
		}
		public Quaternion rotation
		{
			get => (object)m_parent == null ? lr : m_parent.rotation * lr;
			set => lr = (object)m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value;
		}
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }

		public Vector3 right => rotation * Vector3.right;
		public Vector3 up => rotation * Vector3.up;
		public Vector3 forward => rotation * Vector3.forward;

		public Vector3 TransformPoint(Vector3 position) => localToWorldMatrix.MultiplyPoint3x4(position);
		public Vector3 InverseTransformPoint(Vector3 position) => worldToLocalMatrix.MultiplyPoint3x4(position);
	}
}
