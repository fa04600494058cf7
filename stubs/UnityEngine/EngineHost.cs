// Engine stand-in: the host side of the engine — settings, native library resolver, scenes, the frame loop,
// messages by name, destroys, and the input the start (or a test) feeds in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Loader;
using System.Text;

namespace UnityEngine
{
	public struct DrawRecord
	{
		public string Kind;
		public string Text;
		public Rect Rect;
		public override string ToString() => Kind + " \"" + Text + "\" " + Rect.x + "," + Rect.y + " " + Rect.width + "x" + Rect.height;
	}

	public static class EngineHost
	{
		public static Dictionary<string, string> Settings = DefaultSettings();
		public static string ResourcesRoot = FindResources();
		public static readonly List<Exception> Errors = new List<Exception>();
		public static bool QuitRequested { get; internal set; }
		public const float Step = 1f / 30f;

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Object> destroyQueue = new List<Object>();
		internal static readonly List<Coroutine> routines = new List<Coroutine>();
		static readonly Dictionary<int, (string name, Action build)> scenes = new Dictionary<int, (string, Action)>();
		static readonly List<(int index, bool additive, AsyncOperation op, bool host)> loads = new List<(int, bool, AsyncOperation, bool)>();
		static bool inFrame;
		static readonly List<Component> wakeQueue = new List<Component>();
		static int building;
		static float fixedTime;

		static Dictionary<string, string> DefaultSettings()
		{
			static string E(string n) => System.Environment.GetEnvironmentVariable(n);
			var s = new Dictionary<string, string>
			{
				["dataDir"] = E("TOWER_DATA_DIR") ?? Path.Combine(Directory.GetCurrentDirectory(), ".data"),
				["server"] = E("TOWER_SERVER") ?? "http://127.0.0.1:8642/",
			};
			foreach (var (k, n) in new[] { ("hostMap", "TOWER_HOST_MAP"), ("deviceId", "TOWER_DEVICE_ID"), ("gcAlias", "TOWER_GC_ALIAS"), ("fbName", "TOWER_FB_NAME"),
				("fbEmail", "TOWER_FB_EMAIL"), ("fbFriends", "TOWER_FB_FRIENDS"), ("openUrl", "TOWER_OPEN_URL"), ("push", "TOWER_PUSH") })
				if (E(n) != null) s[k] = E(n);
			return s;
		}

		static string FindResources()
		{
			string src = typeof(Object).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().FirstOrDefault(a => a.Key == "SourceDir")?.Value;
			foreach (string start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory(), src ?? "/" })
				for (var d = new DirectoryInfo(start); d != null; d = d.Parent)
					if (Directory.Exists(Path.Combine(d.FullName, "001_part"))) return Path.Combine(d.FullName, "001_part", "Resources");
			return Path.Combine(Directory.GetCurrentDirectory(), "Resources");
		}

		// ---- native library ----
		static bool resolverOn;
		static IntPtr native;

		[System.Runtime.CompilerServices.ModuleInitializer, System.Diagnostics.CodeAnalysis.SuppressMessage("Usage", "CA2255")]
		internal static void ModuleInit() => Init();

		// The phone's app home is the data folder: the game's Documents files land in <dataDir>/Documents.
		public static void Init()
		{
			Directory.CreateDirectory(Settings["dataDir"]);
			System.Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", Path.GetFullPath(Settings["dataDir"]));
			if (!resolverOn)
			{
				resolverOn = true;
				AssemblyLoadContext.Default.ResolvingUnmanagedDll += (asm, name) => name == "__Internal" || name == "MacPlugin" ? Native() : IntPtr.Zero;
			}
			IntPtr h = Native();
			if (h == IntPtr.Zero || !NativeLibrary.TryGetExport(h, "NS_SetSetting", out IntPtr fn)) return;
			SetNative(fn, "", "");	// the phone forgets settings pushed before
			foreach (var kv in Settings.ToArray()) SetNative(fn, kv.Key, kv.Value ?? "");
			if (NativeLibrary.TryGetExport(h, "NS_SetMessageHandler", out IntPtr set))
				unsafe { ((delegate* unmanaged<delegate* unmanaged<byte*, byte*, byte*, void>, void>)set)(&PhoneMessage); }
		}

		// A message the phone's native side sends to a game object by name; the engine delivers it on the next frame.
		static readonly List<string[]> phoneMessages = new List<string[]>();
		[UnmanagedCallersOnly]
		static unsafe void PhoneMessage(byte* obj, byte* method, byte* arg) =>
			phoneMessages.Add(new[] { Marshal.PtrToStringUTF8((IntPtr)obj), Marshal.PtrToStringUTF8((IntPtr)method), Marshal.PtrToStringUTF8((IntPtr)arg) });

		static unsafe void SetNative(IntPtr fn, string key, string value)
		{
			fixed (byte* k = Encoding.UTF8.GetBytes(key + "\0"), v = Encoding.UTF8.GetBytes(value + "\0"))
				((delegate* unmanaged<byte*, byte*, void>)fn)(k, v);
		}

		static IntPtr Native()
		{
			if (native != IntPtr.Zero) return native;
			foreach (string dir in new[] { Path.GetDirectoryName(typeof(Object).Assembly.Location), AppContext.BaseDirectory })
			{
				string p = Path.Combine(dir ?? "", "libnative.so");
				if (File.Exists(p)) return native = NativeLibrary.Load(p);
			}
			return IntPtr.Zero;
		}

		// ---- scenes ----
		public static void RegisterScene(int index, string name, Action build) => scenes[index] = (name, build);

		// A prefab template outside the scene (never found, updated or woken); Instantiate copies it into the scene.
		public static GameObject NewPrefab(string name) => new GameObject(name, false);

		internal static AsyncOperation RequestLoad(int index, bool additive)
		{
			var op = new AsyncOperation();
			if (!scenes.ContainsKey(index)) { Debug.LogError("Level '" + index + "' couldn't be loaded because it has not been added to the build settings."); op.isDone = true; return op; }
			loads.Add((index, additive, op, !inFrame));
			return op;
		}
		internal static AsyncOperation RequestLoad(string name, bool additive)
		{
			foreach (var kv in scenes) if (kv.Value.name == name) return RequestLoad(kv.Key, additive);
			Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
			return new AsyncOperation { isDone = true };
		}

		// A level asked for during a frame loads at the end of that frame (the new scene starts on the next one); one asked
		// for between frames (by the host) loads at the start of the next frame.
		static void DoLoads(bool hostOnly)
		{
			var batch = loads.Where(l => l.host || !hostOnly).ToArray();
			loads.RemoveAll(l => l.host || !hostOnly);
			foreach (var (index, additive, op, _) in batch)
			{
				if (!additive)
				{
					foreach (GameObject go in objects.ToArray())
						if (!go.destroyed && !go.transform.root.gameObject.keep) Kill(go);
					destroyQueue.RemoveAll(o => o.destroyed);
				}
				Application.loadedLevel = index;
				building++;
				try { scenes[index].build(); }
				catch (Exception e) { Report(e); }
				finally { building--; }
				var wake = wakeQueue.ToArray();
				wakeQueue.Clear();
				foreach (Component c in wake) if (!c.destroyed && c.gameObject.activeSelf) Wake(c);
				op.isDone = true;
				foreach (MonoBehaviour b in Behaviours()) if (Live(b)) Send(b, "OnLevelWasLoaded", index);
			}
		}

		// ---- object life ----
		internal static void Wake(Component c)
		{
			if (c.awoken || c.destroyed) return;
			if (building > 0) { if (!wakeQueue.Contains(c)) wakeQueue.Add(c); return; }
			c.awoken = true;
			Send(c, "Awake");
			if (c is Behaviour b && b.m_enabled && !c.destroyed && c.gameObject.activeSelf) Send(c, "OnEnable");
		}

		static void FlushDestroys()
		{
			while (destroyQueue.Count > 0)
			{
				Object o = destroyQueue[0];
				destroyQueue.RemoveAt(0);
				if (o.destroyed) continue;
				if (o is GameObject go) Kill(go);
				else if (o is Component c && !(c is Transform)) KillComponent(c);
				else if (!(o is Transform)) o.destroyed = true;
			}
		}

		static void Kill(GameObject go)
		{
			if (go.destroyed) return;
			foreach (Transform ch in go.transform.children.ToArray()) Kill(ch.gameObject);
			foreach (Component c in go.comps.ToArray()) KillComponent(c);
			go.destroyed = true;
			go.transform.destroyed = true;
			if ((object)go.transform.m_parent != null) RemoveRef(go.transform.m_parent.children, go.transform);
			RemoveRef(objects, go);
		}

		static void KillComponent(Component c)
		{
			if (c.destroyed) return;
			bool on = c.gameObject.activeSelf && c.gameObject.inScene && c.awoken;
			if (on && c is Behaviour b && b.m_enabled) Send(c, "OnDisable");
			if (c.awoken) Send(c, "OnDestroy");
			c.destroyed = true;
			if (!(c is Transform)) RemoveRef(c.gameObject.comps, c);
			foreach (Coroutine r in routines) if (r.owner == (object)c) r.done = true;
		}

		// By reference: two destroyed objects compare equal, as in the engine.
		internal static void RemoveRef<T>(List<T> list, T item) where T : class
		{
			int i = list.FindIndex(x => ReferenceEquals(x, item));
			if (i >= 0) list.RemoveAt(i);
		}

		// ---- serialised-field rule ----
		internal static bool SerializableClass(Type t) => t.IsClass && !t.IsAbstract && !t.IsArray && (t.Attributes & TypeAttributes.Serializable) != 0 && !typeof(Object).IsAssignableFrom(t) &&
			!typeof(Delegate).IsAssignableFrom(t) && t.Assembly != typeof(object).Assembly && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;

		// What the engine's deserialiser does to a component of a scene or prefab (not one added by code while playing):
		// its null public fields of a serialisable class type (and GUIStyle) get a fresh instance.
		internal static bool Deserialising(GameObject go) => building > 0 || !go.inScene;
		internal static void InitSerializable(object o, int depth)
		{
			if (depth > 7) return;
			foreach (FieldInfo f in o.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
			{
				Type t = f.FieldType;
				if (f.IsInitOnly || (f.Attributes & FieldAttributes.NotSerialized) != 0 || f.GetValue(o) != null) continue;
				if (t.FullName != "UnityEngine.GUIStyle" && !SerializableClass(t)) continue;
				object v = Activator.CreateInstance(t, true);
				f.SetValue(o, v);
				if (t.FullName != "UnityEngine.GUIStyle") InitSerializable(v, depth + 1);
			}
		}

		static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();
		internal static Type FindType(string name)
		{
			if (typeCache.TryGetValue(name, out Type found)) return found;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
				foreach (Type t in SafeTypes(a))
					if ((t.Name == name || t.FullName == name) && typeof(Component).IsAssignableFrom(t)) return typeCache[name] = t;
			return null;
		}
		static Type[] SafeTypes(Assembly a) { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } }

		// ---- messages by name ----
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		internal static MethodInfo Method(Type type, string name)
		{
			if (methods.TryGetValue((type, name), out MethodInfo m)) return m;
			for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethodDefinition);
			return methods[(type, name)] = m;
		}

		internal static void Send(Component c, string message, object arg = null)
		{
			if (!(c is MonoBehaviour b)) return;
			MethodInfo m = Method(c.GetType(), message);
			if (m == null) return;
			ParameterInfo[] ps = m.GetParameters();
			object[] args = null;
			if (ps.Length == 1) args = new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
			try
			{
				if (m.Invoke(c, args) is System.Collections.IEnumerator e) b.StartCoroutine(e);
			}
			catch (TargetInvocationException e) { Report(e.InnerException); }
			catch (ArgumentException e) { Report(e); }
		}

		internal static void Report(Exception e)
		{
			Errors.Add(e);
			Console.Error.WriteLine(e);
		}

		static bool Live(MonoBehaviour b) => !b.destroyed && b.awoken && b.gameObject.activeSelf && b.gameObject.inScene;
		static List<MonoBehaviour> Behaviours()
		{
			var list = new List<MonoBehaviour>();
			foreach (GameObject go in objects) foreach (Component c in go.comps) if (c is MonoBehaviour b) list.Add(b);
			return list;
		}
		static void Broadcast(List<MonoBehaviour> list, string message)
		{
			foreach (MonoBehaviour b in list) if (Live(b) && b.m_enabled) Send(b, message);
		}
		static void SendAll(string message, object arg)
		{
			foreach (MonoBehaviour b in Behaviours()) if (Live(b)) Send(b, message, arg);
		}

		// ---- the frame ----
		public static void Frame()
		{
			Time.frameCount++;
			Input.NextFrame();
			// Real time and frame time both advance by the fixed Step of one thirtieth of a second
			// each frame (scaled by timeScale for deltaTime), unlike Unity, where they follow the
			// measured wall clock.
			Time.realtimeSinceStartup += Step;
			Time.deltaTime = Step * Time.timeScale;
			Time.time += Time.deltaTime;
			DoLoads(true);
			inFrame = true;
			WWW.WaitPending();
			string[][] messages = phoneMessages.ToArray();
			phoneMessages.Clear();
			foreach (string[] m in messages) GameObject.Find(m[0])?.SendMessage(m[1], m[2]);

			fixedTime += Time.deltaTime;
			while (fixedTime >= Time.fixedDeltaTime * 0.999f && Time.fixedDeltaTime > 0)
			{
				fixedTime -= Time.fixedDeltaTime;
				float dt = Time.deltaTime;
				Time.deltaTime = Time.fixedDeltaTime;
				Broadcast(Behaviours(), "FixedUpdate");
				PhysicsWorld.Step(Time.fixedDeltaTime);
				Time.deltaTime = dt;
			}

			List<MonoBehaviour> list = Behaviours();
			// Start comes only after this frame's FixedUpdate steps, so a newly woken script can
			// receive FixedUpdate before its Start, unlike Unity, which calls Start first.
			foreach (MonoBehaviour b in list)
				if (!b.started && Live(b) && b.m_enabled) { b.started = true; Send(b, "Start"); }
			Broadcast(list, "Update");

			foreach (Coroutine r in routines.ToArray())
			{
				if (r.done) continue;
				if (r.owner.destroyed || !r.owner.gameObject.activeSelf) { r.done = true; continue; }
				if (r.frame != Time.frameCount && r.Ready) r.Step();
			}
			routines.RemoveAll(r => r.done);

			Broadcast(Behaviours(), "LateUpdate");
			FlushDestroys();

			List<MonoBehaviour> gui = Behaviours().Where(b => Method(b.GetType(), "OnGUI") != null).ToList();
			foreach (Event e in Input.events) { Gui(gui, new Event(EventType.Layout)); Gui(gui, e); }
			Gui(gui, new Event(EventType.Layout));
			ScreenRecord.BeginRepaint();
			try { Gui(gui, new Event(EventType.Repaint)); }
			finally { ScreenRecord.EndRepaint(); }
			Event.current = null;
			FlushDestroys();
			DoLoads(false);
			inFrame = false;
		}

		static void Gui(List<MonoBehaviour> gui, Event e)
		{
			if (e.type == EventType.Layout || e.type == EventType.Repaint) e.mousePosition = Input.GuiMouse;
			Event.current = e;
			foreach (MonoBehaviour b in gui) if (Live(b) && b.m_enabled) { Event.current = e; GUI.BeginCall(); Send(b, "OnGUI"); }
		}

		public static void Frames(int n) { for (int i = 0; i < n; i++) Frame(); }

		public static void Reset()
		{
			Init();
			foreach (GameObject go in objects.ToArray()) { go.destroyed = true; foreach (Component c in go.comps) c.destroyed = true; }
			objects.Clear(); destroyQueue.Clear(); routines.Clear(); scenes.Clear(); loads.Clear(); wakeQueue.Clear(); phoneMessages.Clear();
			building = 0; fixedTime = 0; inFrame = false;
			QuitRequested = false;
			Event.current = null;
			Time.Reset();
			Input.Reset();
			Screen.Reset();
			Application.Reset();
			Resources.Reset();
			RestState.Reset();
		}

		// ---- input fed by the host: screen pixels, y down ----
		public static void Tap(float x, float y)
		{
			Input.Queue(new InputFrame { touch = Input.MakeTouch(TouchPhase.Began, x, y) });
			Input.Queue(new InputFrame { touch = Input.MakeTouch(TouchPhase.Ended, x, y) });
		}

		public static void Drag(float x1, float y1, float x2, float y2)
		{
			const int steps = 8;
			Input.Queue(new InputFrame { touch = Input.MakeTouch(TouchPhase.Began, x1, y1) });
			for (int i = 1; i <= steps; i++)
				Input.Queue(new InputFrame { touch = Input.MakeTouch(TouchPhase.Moved, x1 + (x2 - x1) * i / steps, y1 + (y2 - y1) * i / steps) });
			Input.Queue(new InputFrame { touch = Input.MakeTouch(TouchPhase.Ended, x2, y2) });
		}

		public static void TypeText(string text) => Input.Queue(new InputFrame { typed = text });

		public static void Key(KeyCode key)
		{
			Input.Queue(new InputFrame { keyDown = key });
			Input.Queue(new InputFrame { keyUp = key });
		}

		public static IReadOnlyList<DrawRecord> LastScreen => ScreenRecord.Last;

		public static void Quit()
		{
			if (QuitRequested) return;
			QuitRequested = true;
			SendAll("OnApplicationQuit", null);
		}
		public static void Pause(bool paused) => SendAll("OnApplicationPause", paused);
	}
}
