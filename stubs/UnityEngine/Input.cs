// Engine stand-in: UnityEngine.Input, Touch, TouchPhase, KeyCode, Event, EventType and iPhoneKeyboard. The state of
// each frame comes from a queue the host fills (EngineHost.Tap/Drag/Key/TypeText); an empty queue means no input.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public Vector2 position { get; internal set; }
		public TouchPhase phase { get; internal set; }
	}

	public enum KeyCode
	{
		None = 0, Escape = 27, Space = 32, Menu = 319
	}

	internal sealed class InputFrame
	{
		public Touch? touch;
		public KeyCode keyDown, keyUp;
		public string typed;
	}

	public static class Input
	{
		static readonly Queue<InputFrame> queue = new Queue<InputFrame>();
		static Touch[] touches = new Touch[0];
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
		static KeyCode down, up;
		static bool mouseHeld, mouseDown, mouseUp;
		internal static readonly List<Event> events = new List<Event>();

		public static Vector3 mousePosition { get; private set; }
		/// <summary>
		/// Always points straight down, unlike Unity, which reads the device's accelerometer.
		/// </summary>
		public static Vector3 acceleration => new Vector3(0, -1, 0);
		public static int touchCount => touches.Length;
		public static Touch GetTouch(int index) => touches[index];

		public static bool GetMouseButton(int button) => button == 0 && mouseHeld;
		public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;
		public static bool GetMouseButtonUp(int button) => button == 0 && mouseUp;

		public static bool GetKey(KeyCode key) => held.Contains(key);
		public static bool GetKeyDown(KeyCode key) => key != KeyCode.None && down == key;
		public static bool GetKeyUp(KeyCode key) => key != KeyCode.None && up == key;
		public static bool GetKey(string name) => GetKey(Parse(name));
		public static bool GetKeyDown(string name) => GetKeyDown(Parse(name));
		public static bool GetKeyUp(string name) => GetKeyUp(Parse(name));
		/// <summary>
		/// An unknown name becomes KeyCode.None, so the key checks return false, unlike Unity,
		/// which throws an ArgumentException for a key name it does not know.
		/// </summary>
		static KeyCode Parse(string name) => Enum.TryParse(name?.Replace(" ", ""), true, out KeyCode k) ? k : KeyCode.None;

		internal static Vector2 GuiMouse => new Vector2(mousePosition.x, Screen.height - mousePosition.y);

		internal static Touch MakeTouch(TouchPhase phase, float x, float y) => new Touch { phase = phase, position = new Vector2(x, Screen.height - y) };

		internal static void Queue(InputFrame f) => queue.Enqueue(f);

		internal static void NextFrame()
		{
			InputFrame f = queue.Count > 0 ? queue.Dequeue() : new InputFrame();
			events.Clear();
			touches = f.touch.HasValue ? new[] { f.touch.Value } : new Touch[0];
			mouseDown = mouseUp = false;
			if (f.touch.HasValue)
			{
				Touch t = f.touch.Value;
				mousePosition = new Vector3(t.position.x, t.position.y, 0);
				mouseDown = t.phase == TouchPhase.Began;
				mouseUp = t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled;
				mouseHeld = !mouseUp;
				EventType type = mouseDown ? EventType.MouseDown : mouseUp ? EventType.MouseUp : EventType.MouseDrag;
				events.Add(new Event(type) { mousePosition = GuiMouse });
			}
			else mouseHeld = false;
			down = f.keyDown; up = f.keyUp;
			held.Remove(up);
			if (down != KeyCode.None) { held.Add(down); events.Add(new Event(EventType.KeyDown) { mousePosition = GuiMouse }); }
			if (up != KeyCode.None) events.Add(new Event(EventType.KeyUp) { mousePosition = GuiMouse });
			// Typed text goes to the open on-screen keyboard, else to the GUI's focused field as key events.
			if (f.typed != null && !iPhoneKeyboard.Typed(f.typed))
				foreach (char c in f.typed) events.Add(new Event(EventType.KeyDown) { character = c, mousePosition = GuiMouse });
		}

		internal static void Reset()
		{
			queue.Clear(); touches = new Touch[0]; held.Clear(); events.Clear();
			down = up = KeyCode.None; mouseHeld = mouseDown = mouseUp = false;
			mousePosition = Vector3.zero;
			iPhoneKeyboard.Reset();
		}
	}

	public enum EventType
	{
		MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, ScrollWheel = 6, Repaint = 7, Layout = 8, Ignore = 11, Used = 12,
		[Obsolete("Use Repaint")] repaint = 7,
	}

	public sealed class Event
	{
		public EventType type;
		public Vector2 mousePosition;
		public char character;
		public static Event current { get; internal set; }
		public Event() { }
		internal Event(EventType type) { this.type = type; }
		public void Use() => type = EventType.Used;
	}

	public enum iPhoneKeyboardType { Default, ASCIICapable, NumbersAndPunctuation, URL, NumberPad, PhonePad, NamePhonePad, EmailAddress }

	// The on-screen keyboard: text typed by the host goes into the open keyboard, which is then done.
	public sealed class iPhoneKeyboard
	{
		static iPhoneKeyboard open;
		public string text;
		public bool done;
		public bool active;
		public static bool autorotateToPortrait = true, autorotateToPortraitUpsideDown = true, autorotateToLandscapeLeft = true, autorotateToLandscapeRight = true;

		/// <summary>
		/// Only the text argument is used and the other options are ignored, unlike Unity, which
		/// sets up the on-screen keyboard with them.
		/// </summary>
		public static iPhoneKeyboard Open(string text, iPhoneKeyboardType keyboardType = iPhoneKeyboardType.Default, bool autocorrection = true, bool multiline = false,
			bool secure = false, bool alert = false, string textPlaceholder = "")
		{
			if (open != null) open.active = false;
			return open = new iPhoneKeyboard { text = text ?? "", active = true };
		}

		internal static bool Typed(string typed)
		{
			if (open == null) return false;
			foreach (char c in typed) open.text = c == '\b' ? (open.text.Length > 0 ? open.text.Substring(0, open.text.Length - 1) : "") : open.text + c;
			open.done = true; open.active = false; open = null;
			return true;
		}

		internal static void Reset()
		{
			open = null;
			autorotateToPortrait = autorotateToPortraitUpsideDown = autorotateToLandscapeLeft = autorotateToLandscapeRight = true;
		}
	}
}
