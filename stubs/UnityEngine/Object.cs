// Engine stand-in: UnityEngine.Object, Component and Behaviour (the object model's base types).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		string m_name = "";

		public virtual string name { get => m_name; set => m_name = value; }

		static bool Dead(Object o) => (object)o == null || o.destroyed;
		public static implicit operator bool(Object o) => !Dead(o);
		public static bool operator ==(Object a, Object b) { bool an = Dead(a), bn = Dead(b); return an || bn ? an && bn : ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object o) => o is Object x ? this == x : o == null && destroyed;
		public override int GetHashCode() => base.GetHashCode();
		public override string ToString() => name + " (" + GetType().FullName + ")";

		public static void Destroy(Object obj) { if (obj != null && !EngineHost.destroyQueue.Contains(obj)) EngineHost.destroyQueue.Add(obj); }
		public static void DestroyObject(Object obj) => Destroy(obj);

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject.keep = true;
		}

		internal virtual Object CloneAsset() => (Object)MemberwiseClone();

		public static Object Instantiate(Object original) => Clone(original, null);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) =>
			Clone(original, t => { t.position = position; t.rotation = rotation; });

		// Deep copy of a GameObject hierarchy: components get their serialized (public) fields copied, references
		// into the copied hierarchy point at the copies, then the new objects wake up as a loaded scene would.
		static Object Clone(Object original, Action<Transform> place)
		{
			if (original == null) throw new ArgumentException("The thing you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			if (src == null) { Object copy = original.CloneAsset(); copy.destroyed = false; copy.name = original.name + "(Clone)"; return copy; }
			var map = new Dictionary<Object, Object>();
			var pairs = new List<(Component from, Component to)>();
			GameObject root = CopyTree(src, null, map, pairs);
			foreach (var (from, to) in pairs) CopyFields(from, to, map);
			root.name = src.name + "(Clone)";
			place?.Invoke(root.transform);
			foreach (var (from, to) in pairs) EngineHost.InitSerializable(to, 0);
			WakeTree(root);
			return original is Component oc ? map[oc] : root;
		}

		static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
		{
			var go = new GameObject(src.name, true) { layer = src.layer, activeSelf = src.activeSelf };
			Transform t = go.transform, st = src.transform;
			t.m_parent = parent; parent?.children.Add(t);
			t.lp = st.lp; t.lr = st.lr; t.ls = st.ls;
			map[src] = go; map[st] = t;
			foreach (Component c in src.comps)
			{
				if (c is Transform) continue;
				var n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.gameObject = go; go.comps.Add(n);
				map[c] = n; pairs.Add((c, n));
			}
			foreach (Transform ch in st.children) CopyTree(ch.gameObject, t, map, pairs);
			return go;
		}

		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			if (from is Behaviour b) ((Behaviour)to).m_enabled = b.m_enabled;
			for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
			{
				bool engine = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (engine || (f.IsPublic && (f.Attributes & FieldAttributes.NotSerialized) == 0 && !f.IsInitOnly && Serialized(f.FieldType)))
						f.SetValue(to, CopyValue(f.GetValue(from), map, engine, 0));
			}
		}

		static bool Serialized(Type t) => t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) ||
			t.FullName == "UnityEngine.GUIStyle" || (t.IsArray && Serialized(t.GetElementType())) || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && Serialized(t.GetGenericArguments()[0])) ||
			(t.IsValueType && (t.Assembly == typeof(Object).Assembly || (t.Attributes & TypeAttributes.Serializable) != 0)) || (EngineHost.SerializableClass(t));

		static object CopyValue(object v, Dictionary<Object, Object> map, bool shallow, int depth)
		{
			// A null reference stays null in the copy, whereas Unity's serializer fills a null
			// field of a Serializable class with a new instance.
			if (v == null || v is string || v.GetType().IsValueType) return v;
			// A Material held by an engine component is copied into a new Material, while a Unity
			// clone keeps sharing the original's material.
			if (v is Object o) return map.TryGetValue(o, out Object m) ? m : shallow && o is Material mat ? new Material(mat) : o;
			// Past seven nested levels the original object is shared rather than copied; Unity's
			// serializer copies to a depth limit of 10.
			if (shallow || depth > 7) return v;
			if (v is Array a && a.Rank == 1)
			{
				Array r = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) r.SetValue(CopyValue(a.GetValue(i), map, false, depth + 1), i);
				return r;
			}
			if (v is IList l && v.GetType().IsGenericType)
			{
				var nl = (IList)Activator.CreateInstance(v.GetType());
				foreach (object x in l) nl.Add(CopyValue(x, map, false, depth + 1));
				return nl;
			}
			if (!EngineHost.SerializableClass(v.GetType())) return v;
			object n = Activator.CreateInstance(v.GetType(), true);
			foreach (FieldInfo f in v.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
				if ((f.Attributes & FieldAttributes.NotSerialized) == 0 && !f.IsInitOnly) f.SetValue(n, CopyValue(f.GetValue(v), map, false, depth + 1));
			return n;
		}

		static void WakeTree(GameObject go)
		{
			if (go.activeSelf) foreach (Component c in go.comps.ToArray()) EngineHost.Wake(c);
			foreach (Transform ch in go.transform.children.ToArray()) WakeTree(ch.gameObject);
		}
	}

	public class Component : Object
	{
		internal bool awoken;
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public override string name { get => gameObject.name; set => gameObject.name = value; }
		public Component GetComponent(Type type) => gameObject.GetComponent(type);
		public Component GetComponent(string type) => gameObject.GetComponent(type);
		public Rigidbody rigidbody => gameObject.rigidbody;
		public Camera camera => gameObject.camera;
		public Renderer renderer => gameObject.renderer;
		public Collider collider => gameObject.collider;
		public GUIText guiText => gameObject.guiText;
		public GUITexture guiTexture => gameObject.guiTexture;
		public void SendMessage(string methodName, object value = null) => gameObject.SendMessage(methodName, value);
	}

	public class Behaviour : Component
	{
		internal bool m_enabled = true;
		public bool enabled
		{
			get => m_enabled;
			set
			{
				if (m_enabled == value) return;
				m_enabled = value;
				if (awoken && !destroyed && gameObject.activeSelf && gameObject.inScene) EngineHost.Send(this, value ? "OnEnable" : "OnDisable");
			}
		}
	}
}
