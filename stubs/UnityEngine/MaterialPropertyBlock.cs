// Engine stand-in: UnityEngine.MaterialPropertyBlock (keeps the colours given to it).
using System.Collections.Generic;

namespace UnityEngine
{
	public class MaterialPropertyBlock
	{
		internal readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		public void AddColor(string name, Color value) { colors[name] = value; }
		public void Clear() { colors.Clear(); }
	}
}
