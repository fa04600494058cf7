// Engine stand-in: UnityEngine.MonoBehaviour and the coroutine types (Coroutine, YieldInstruction,
// AsyncOperation). Coroutines are resumed by the frame loop in EngineHost.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool started;

		public Coroutine StartCoroutine(IEnumerator routine) => Coroutine.Start(this, routine);
		public Coroutine StartCoroutine_Auto(IEnumerator routine) => StartCoroutine(routine);
		public Coroutine StartCoroutine(string methodName)
		{
			for (Type t = GetType(); t != null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == methodName && typeof(IEnumerator).IsAssignableFrom(m.ReturnType) && m.GetParameters().Length == 0)
						return StartCoroutine((IEnumerator)m.Invoke(this, null));
			Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
			return null;
		}
	}

	public class YieldInstruction { }

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object wait;
		internal int frame;
		internal bool done;

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			var c = new Coroutine { owner = owner };
			// A null routine gives an already finished coroutine here, whereas the engine throws a
			// NullReferenceException.
			if (routine == null) { c.done = true; return c; }
			c.stack.Push(routine);
			c.Step();
			if (!c.done) EngineHost.routines.Add(c);
			return c;
		}

		internal bool Ready => wait switch
		{
			AsyncOperation a => a.isDone,
			WWW w => w.isDone,
			Coroutine c => c.done,
			_ => true
		};

		// Runs until the routine yields something to wait for; a yielded IEnumerator runs nested.
		internal void Step()
		{
			frame = Time.frameCount;
			while (stack.Count > 0)
			{
				IEnumerator e = stack.Peek();
				bool more;
				try { more = e.MoveNext(); }
				catch (Exception ex) { EngineHost.Report(ex); done = true; return; }
				if (!more) { stack.Pop(); continue; }
				object y = e.Current;
				if (y is IEnumerator inner) { stack.Push(inner); continue; }
				wait = y;
				return;
			}
			done = true;
		}
	}
}
