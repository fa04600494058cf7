// Engine stand-in: UnityEngine.Application, Time, Screen, Resolution, and Debug.
using System;

namespace UnityEngine
{
	public static class Application
	{
		public static int targetFrameRate = -1;
		/// <summary>
		/// Always this fixed string, unlike Unity, which reports the version of the running engine.
		/// </summary>
		public static string unityVersion => "3.5.7f6";
		public static int loadedLevel { get; internal set; } = -1;

		// The data folder, which EngineHost.Init creates.
		public static string persistentDataPath => EngineHost.Settings["dataDir"];

		public static void LoadLevel(int index) => EngineHost.RequestLoad(index, false);
		public static void LoadLevel(string name) => EngineHost.RequestLoad(name, false);
		public static void LoadLevelAdditive(int index) => EngineHost.RequestLoad(index, true);
		public static void LoadLevelAdditive(string name) => EngineHost.RequestLoad(name, true);
		public static AsyncOperation LoadLevelAsync(int index) => EngineHost.RequestLoad(index, false);
		public static AsyncOperation LoadLevelAsync(string levelName) => EngineHost.RequestLoad(levelName, false);

		public static void Quit() => EngineHost.Quit();

		internal static void Reset() { targetFrameRate = -1; loadedLevel = -1; }
	}

	// Fixed step: every frame lasts EngineHost.Step seconds of game time, so runs repeat.
	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
		/// <summary>
		/// Grows by EngineHost.Step each frame rather than following a real clock as in Unity.
		/// </summary>
		public static float realtimeSinceStartup { get; internal set; }
		public static int frameCount { get; internal set; }
		public static float timeScale = 1;
		public static float fixedDeltaTime = EngineHost.Step;

		internal static void Reset() { deltaTime = time = realtimeSinceStartup = 0; frameCount = 0; timeScale = 1; fixedDeltaTime = EngineHost.Step; }
	}

	public struct Resolution
	{
		public int width, height;
	}

	// The phone: 640x960 (what the native stand-in reports).
	public static class Screen
	{
		public static int width { get; private set; } = 640;
		public static int height { get; private set; } = 960;
		public static bool fullScreen { get; set; } = true;
		public static Resolution currentResolution => new Resolution { width = 640, height = 960 };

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
		/// <summary>
		/// Draws nothing, unlike Unity, which draws the ray in the editor's Scene view.
		/// </summary>
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
	}
}
