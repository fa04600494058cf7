// Engine stand-in: the live components of the types the renderer and physics stand-ins walk over.
using System.Collections.Generic;

namespace UnityEngine
{
	internal static class Registry<T> where T : Component
	{
		static readonly List<T> all = new List<T>();
		internal static void Add(T c) { all.Add(c); }
		// Live (not destroyed) components of objects in the scene (not prefabs), in creation order.
		internal static List<T> Live()
		{
			all.RemoveAll(c => !c);
			return all.FindAll(c => c.gameObject != null && c.gameObject.inScene);
		}
	}
}
