// Engine stand-in: UnityEngine.Resources and the asset classes (Texture, Texture2D, AudioClip, Font, TextAsset,
// Material, PhysicMaterial, Mesh). Assets are blank placeholder files under 001_part/Resources whose extension gives
// the type; a missing file gives null.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

		public static Object Load(string path) => Load(path, typeof(Object));

		public static Object Load(string path, Type systemTypeInstance)
		{
			if (string.IsNullOrEmpty(path)) return null;
			string dir = EngineHost.ResourcesRoot;
			string[] parts = path.Replace('\\', '/').Split('/');
			for (int i = 0; i < parts.Length - 1 && dir != null; i++)
				dir = Directory.Exists(dir) ? Directory.GetDirectories(dir).FirstOrDefault(d => string.Equals(Path.GetFileName(d), parts[i], StringComparison.OrdinalIgnoreCase)) : null;
			if (dir == null || !Directory.Exists(dir)) return null;
			foreach (string f in Directory.GetFiles(dir).OrderBy(x => x, StringComparer.Ordinal))
			{
				if (!string.Equals(Path.GetFileNameWithoutExtension(f), parts[^1], StringComparison.OrdinalIgnoreCase)) continue;
				if (!cache.TryGetValue(f, out Object o)) { o = Make(f); if (o != null) cache[f] = o; }
				if (o != null && !o.destroyed && systemTypeInstance.IsInstanceOfType(o)) return o;
			}
			return null;
		}

		static Object Make(string file)
		{
			string name = Path.GetFileNameWithoutExtension(file);
			Object o;
			switch (Path.GetExtension(file).ToLowerInvariant())
			{
				case ".png":
					var t = new Texture2D(0, 0); t.LoadImage(File.ReadAllBytes(file)); o = t; break;
				case ".wav": o = new AudioClip { length = WavLength(File.ReadAllBytes(file)) }; break;
				case ".ttf": o = new Font(); break;
				case ".mat": o = new Material(); break;
				case ".prefab": o = Prefab(file, name); break;
				case ".bytes": o = new TextAsset { bytes = File.ReadAllBytes(file) }; break;
				default: return null;
			}
			o.name = name;
			return o;
		}

		// A placeholder prefab may list the components of its template, one type name a line (a model's Renderer
		// comes with its material).
		static GameObject Prefab(string file, string name)
		{
			var go = new GameObject(name, false);
			foreach (string line in File.ReadAllLines(file))
			{
				string n = line.Trim();
				if (n.Length == 0 || n.Any(char.IsControl)) continue;
				Type t = EngineHost.FindType(n);
				if (t == null) { Debug.LogWarning("Prefab " + name + ": no component " + n); continue; }
				if (go.AddComponent(t) is Renderer r && r.material == null) r.material = new Material { name = name };
			}
			return go;
		}

		// Seconds of sound in a PCM WAV file (data size / bytes per second); 0 if it is no WAV.
		static float WavLength(byte[] d)
		{
			if (d.Length < 44 || Encoding.ASCII.GetString(d, 0, 4) != "RIFF") return 0;
			int rate = BitConverter.ToInt32(d, 28);
			for (int i = 12, n; i + 8 <= d.Length && (n = BitConverter.ToInt32(d, i + 4)) >= 0; i += 8 + n)
				if (Encoding.ASCII.GetString(d, i, 4) == "data") return rate > 0 ? (float)n / rate : 0;
			return 0;
		}

		/// <summary>
		/// Returns an operation that is already done; Unity's unload runs asynchronously and
		/// finishes later.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { isDone = true };

		internal static void Reset() => cache.Clear();
	}

	public class Texture : Object
	{
		internal int w, h;
		public virtual int width => w;
		public virtual int height => h;
	}

	public class Texture2D : Texture
	{
		Color[] pixels;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) { w = width; h = height; }

		public void SetPixels(Color[] colors) => SetPixels(colors, 0);
		public void SetPixels(Color[] colors, int miplevel) { if (miplevel == 0) pixels = (Color[])colors.Clone(); }
		public void Apply() { }
		public void Compress(bool highQuality) { }

		// Reads the size from a PNG header (the engine accepts PNG and JPEG; JPEG size is taken from its SOF marker).
		public bool LoadImage(byte[] data)
		{
			if (data == null) return false;
			if (data.Length >= 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
			{
				w = BE(data, 16); h = BE(data, 20); pixels = null; return true;
			}
			for (int i = 2; data.Length > 9 && data[0] == 0xFF && data[1] == 0xD8 && i + 9 < data.Length; )
			{
				if (data[i] != 0xFF) break;
				byte m = data[i + 1];
				if (m >= 0xC0 && m <= 0xC3) { h = data[i + 5] << 8 | data[i + 6]; w = data[i + 7] << 8 | data[i + 8]; pixels = null; return true; }
				i += 2 + (data[i + 2] << 8 | data[i + 3]);
			}
			w = h = 8;
			return false;
		}
		static int BE(byte[] d, int i) => d[i] << 24 | d[i + 1] << 16 | d[i + 2] << 8 | d[i + 3];
	}

	public sealed class AudioClip : Object
	{
		public float length { get; internal set; }
	}

	public sealed class Font : Object
	{
		Material m_material;
		public Material material { get => m_material ??= new Material { name = name }; set => m_material = value; }
	}

	public class TextAsset : Object
	{
		public byte[] bytes { get; internal set; } = new byte[0];
		public string text => Encoding.UTF8.GetString(bytes);
	}

	public class Material : Object
	{
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		public Texture mainTexture;

		internal Material() { color = Color.white; }
		/// <summary>
		/// The shader is ignored in this stub; Unity's material keeps it.
		/// </summary>
		public Material(Shader shader) : this() { }
		public Material(Material source)
		{
			foreach (var kv in source.colors) colors[kv.Key] = kv.Value;
			mainTexture = source.mainTexture;
			name = source.name;
		}

		public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
		public void SetColor(string propertyName, Color color) => colors[propertyName] = color;
		public Color GetColor(string propertyName) => colors.TryGetValue(propertyName, out Color c) ? c : Color.black;
		internal override Object CloneAsset() => new Material(this);
	}

	public sealed class Shader : Object
	{
		/// <summary>
		/// Always gives a new Shader, even for an unknown name, where Unity returns null.
		/// </summary>
		public static Shader Find(string name) => new Shader { name = name };
	}

	public class PhysicMaterial : Object
	{
		public float dynamicFriction = 0.6f, staticFriction = 0.6f;
	}

	// The mesh keeps its own copies of the arrays, as the engine does (later edits of the caller's array don't reach it).
	public sealed class Mesh : Object
	{
		Vector3[] v = new Vector3[0];
		Vector2[] t = new Vector2[0];
		int[] tri = new int[0];
		public Vector3[] vertices { get => (Vector3[])v.Clone(); set => v = (Vector3[])value?.Clone() ?? new Vector3[0]; }
		public Vector2[] uv { get => (Vector2[])t.Clone(); set => t = (Vector2[])value?.Clone() ?? new Vector2[0]; }
		/// <summary>
		/// Indices are not checked against the vertex count here; Unity rejects triangles that
		/// refer to vertices out of range.
		/// </summary>
		public int[] triangles { get => (int[])tri.Clone(); set => tri = (int[])value?.Clone() ?? new int[0]; }
		public int vertexCount => v.Length;
		public void RecalculateBounds() { }
	}
}
