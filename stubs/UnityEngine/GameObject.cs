// Engine stand-in: UnityEngine.GameObject (name, active flag, layer, components, lookup by name).
using System;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly System.Collections.Generic.List<Component> comps = new System.Collections.Generic.List<Component>();
		internal bool activeSelf = true, keep, inScene;
		public int layer;
		public Transform transform { get; }

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, true) { }
		internal GameObject(string name, bool scene)
		{
			this.name = name;
			transform = new Transform { gameObject = this, awoken = true };
			comps.Add(transform);
			inScene = scene;
			if (scene) EngineHost.objects.Add(this);
		}

		// The engine of that era: the flag of this object only (children keep their own).
		public bool active
		{
			get => activeSelf;
			set
			{
				if (activeSelf == value) return;
				activeSelf = value;
				if (!inScene || destroyed) return;
				foreach (Component c in comps.ToArray())
				{
					if (!value) { if (c.awoken && c is Behaviour b && b.m_enabled) EngineHost.Send(c, "OnDisable"); }
					else if (!c.awoken) EngineHost.Wake(c);
					else if (c is Behaviour b && b.m_enabled) EngineHost.Send(c, "OnEnable");
				}
				if (!value) EngineHost.routines.ForEach(r => { if (r.owner.gameObject == this) r.done = true; });
			}
		}

		/// <summary>
		/// Compares the whole name only, so a name with slashes finds nothing, unlike Unity, which
		/// reads '/' as a path through the hierarchy.
		/// </summary>
		public static GameObject Find(string name)
		{
			foreach (GameObject go in EngineHost.objects)
				if (go.activeSelf && !go.destroyed && go.name == name) return go;
			return null;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in comps) if (type.IsInstanceOfType(c)) return c;
			return null;
		}
		public Component GetComponent(string type)
		{
			foreach (Component c in comps) if (c.GetType().Name == type || c.GetType().FullName == type) return c;
			return null;
		}

		public Component AddComponent(Type componentType)
		{
			var c = (Component)Activator.CreateInstance(componentType, true);
			c.gameObject = this;
			comps.Add(c);
			if (EngineHost.Deserialising(this)) EngineHost.InitSerializable(c, 0);
			if (inScene && activeSelf && !destroyed) EngineHost.Wake(c);
			return c;
		}
		public Component AddComponent(string className)
		{
			Type t = EngineHost.FindType(className);
			if (t == null) Debug.LogError("AddComponent: no script class named '" + className + "'");
			return t == null ? null : AddComponent(t);
		}

		public void SendMessage(string methodName, object value = null)
		{
			// A method that no component has is skipped silently, unlike Unity, whose default
			// SendMessage logs an error when nothing receives it.
			foreach (Component c in comps.ToArray()) EngineHost.Send(c, methodName, value);
		}

		public Rigidbody rigidbody => (Rigidbody)GetComponent(typeof(Rigidbody));
		public Renderer renderer => (Renderer)GetComponent(typeof(Renderer));
		public Collider collider => (Collider)GetComponent(typeof(Collider));
		public Camera camera => (Camera)GetComponent(typeof(Camera));
		public GUIText guiText => (GUIText)GetComponent(typeof(GUIText));
		public GUITexture guiTexture => (GUITexture)GetComponent(typeof(GUITexture));
	}
}
