// The start: registers the scenes, loads scene 0 as the phone would, then takes typed commands one a line
// and prints what the last frame drew after each.
using System;
using System.Globalization;
using UnityEngine;

public static class Program
{
	public static void Main(string[] args)
	{
		Scenes.Register();
		Application.LoadLevel(Scenes.Boot);
		EngineHost.Frame();
		EngineHost.Pause(false);	// the phone makes the app active once it has launched
		EngineHost.Frames(89);
		Print();
		string line;
		while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
		{
			if (!Run(line.TrimStart())) break;
			Print();
		}
		EngineHost.Pause(true);
		EngineHost.Quit();
	}

	static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

	// One command; false on quit.
	public static bool Run(string line)
	{
		string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0 || w[0].StartsWith("#")) return true;
		switch (w[0])
		{
			case "tap": EngineHost.Tap(F(w[1]), F(w[2])); EngineHost.Frames(30); break;
			case "drag": EngineHost.Drag(F(w[1]), F(w[2]), F(w[3]), F(w[4])); EngineHost.Frames(30); break;
			case "type": EngineHost.TypeText(line.Substring(line.IndexOf(' ') + 1)); EngineHost.Frames(10); break;
			case "key": EngineHost.Key((KeyCode)Enum.Parse(typeof(KeyCode), w[1], true)); EngineHost.Frames(10); break;
			case "wait": EngineHost.Frames(w.Length > 1 ? int.Parse(w[1]) : 1); break;
			case "show": break;
			case "quit": return false;
			default: Console.Error.WriteLine("unknown command: " + w[0]); break;
		}
		return true;
	}

	static void Print()
	{
		Console.WriteLine("--- screen ---");
		foreach (DrawRecord r in EngineHost.LastScreen) Console.WriteLine(r);
	}
}
