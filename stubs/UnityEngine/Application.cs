// Engine stand-in: UnityEngine.Application, Time, Screen, Resolution, Debug and PlayerPrefs (kept in the data folder).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Application
	{
		public static int targetFrameRate = -1;
		public static string unityVersion => "3.5.7f6";
		public static bool isPlaying => true;
		public static int loadedLevel { get; internal set; } = -1;
		public static string loadedLevelName { get; internal set; } = "";

		public static string persistentDataPath
		{
			get { string d = EngineHost.Settings["dataDir"]; Directory.CreateDirectory(d); return d; }
		}

		public static void LoadLevel(int index) => EngineHost.RequestLoad(index, false);
		public static void LoadLevel(string name) => EngineHost.RequestLoad(name, false);
		public static void LoadLevelAdditive(int index) => EngineHost.RequestLoad(index, true);
		public static void LoadLevelAdditive(string name) => EngineHost.RequestLoad(name, true);
		public static AsyncOperation LoadLevelAsync(int index) => EngineHost.RequestLoad(index, false);
		public static AsyncOperation LoadLevelAsync(string levelName) => EngineHost.RequestLoad(levelName, false);

		public static void Quit() => EngineHost.Quit();

		internal static void Reset() { targetFrameRate = -1; loadedLevel = -1; loadedLevelName = ""; }
	}

	// Fixed step: every frame lasts EngineHost.Step seconds of game time, so runs repeat.
	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
		public static float realtimeSinceStartup { get; internal set; }
		public static int frameCount { get; internal set; }
		public static float timeScale = 1;
		public static float fixedDeltaTime = EngineHost.Step;

		internal static void Reset() { deltaTime = time = realtimeSinceStartup = 0; frameCount = 0; timeScale = 1; fixedDeltaTime = EngineHost.Step; }
	}

	public struct Resolution
	{
		public int width, height, refreshRate;
	}

	// The phone: 640x960 (what the native stand-in reports).
	public static class Screen
	{
		public static int width { get; private set; } = 640;
		public static int height { get; private set; } = 960;
		public static bool fullScreen { get; set; } = true;
		public static Resolution currentResolution => new Resolution { width = 640, height = 960, refreshRate = 60 };

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width; Screen.height = height; fullScreen = fullscreen;
		}

		internal static void Reset() => SetResolution(640, 960, true);
	}

	public static class Debug
	{
		public static void Log(object message) => Console.Error.WriteLine(message);
		public static void LogWarning(object message) => Console.Error.WriteLine("Warning: " + message);
		public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
		public static void LogException(Exception exception) => EngineHost.Report(exception);
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
	}

	// Key/value store in <dataDir>/PlayerPrefs.txt: one "key<TAB>type<TAB>value" a line.
	public static class PlayerPrefs
	{
		static Dictionary<string, string> data;
		static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

		static Dictionary<string, string> Data
		{
			get
			{
				if (data != null) return data;
				data = new Dictionary<string, string>();
				if (File.Exists(FilePath))
					foreach (string line in File.ReadAllLines(FilePath))
					{
						string[] p = line.Split('\t');
						if (p.Length == 3) data[p[0]] = p[1] + "\t" + Unescape(p[2]);
					}
				return data;
			}
		}
		static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\t", "\\t");
		static string Unescape(string s) => s.Replace("\\t", "\t").Replace("\\n", "\n").Replace("\\\\", "\\");

		static string Get(string key, string type) => Data.TryGetValue(key, out string v) && v.StartsWith(type + "\t") ? v.Substring(type.Length + 1) : null;
		static void Set(string key, string type, string value) { Data[key] = type + "\t" + value; Save(); }

		public static int GetInt(string key, int defaultValue = 0) => Get(key, "i") is string v ? int.Parse(v) : defaultValue;
		public static float GetFloat(string key, float defaultValue = 0) => Get(key, "f") is string v ? float.Parse(v, System.Globalization.CultureInfo.InvariantCulture) : defaultValue;
		public static string GetString(string key, string defaultValue = "") => Get(key, "s") ?? defaultValue;
		public static void SetInt(string key, int value) => Set(key, "i", value.ToString());
		public static void SetFloat(string key, float value) => Set(key, "f", value.ToString("R", System.Globalization.CultureInfo.InvariantCulture));
		public static void SetString(string key, string value) => Set(key, "s", value ?? "");
		public static bool HasKey(string key) => Data.ContainsKey(key);
		public static void DeleteKey(string key) { Data.Remove(key); Save(); }
		public static void DeleteAll() { Data.Clear(); Save(); }
		public static void Save() => File.WriteAllLines(FilePath, Data.Select(kv => kv.Key + "\t" + kv.Value.Substring(0, 1) + "\t" + Escape(kv.Value.Substring(2))));

		internal static void Reset() => data = null;
	}
}
