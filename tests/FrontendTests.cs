using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class FrontendTests
{
	// Starts the game as the phone does and runs until the main menu is up (first-run hint already seen
	// unless firstRun).
	static MenuControllerScript Boot(bool firstRun = false)
	{
		EngineHost.Reset();
		EngineHost.Settings["dataDir"] = Path.Combine(Path.GetTempPath(), "frontend-" + Guid.NewGuid().ToString("N"));
		EngineHost.Init();
		EngineHost.ResourcesRoot = ResourcesRoot();
		Scenes.Register();
		Application.LoadLevel(0);
		if (!firstRun) { EngineHost.Frame(); ProfileManager.SetHasRunFennoroBefore(true); }
		EngineHost.Frames(60);
		return (MenuControllerScript)GameObject.Find("MenuController").GetComponent(typeof(MenuControllerScript));
	}

	static string ResourcesRoot([System.Runtime.CompilerServices.CallerFilePath] string path = "") =>
		Path.GetFullPath(Path.Combine(Path.GetDirectoryName(path), "..", "001_part", "Resources"));

	static string Screen() => string.Join("\n", EngineHost.LastScreen.Select(r => r.ToString()));

	[Fact]
	public void Dump()
	{
		MenuControllerScript menu = Boot();
		File.WriteAllText("/tmp/fe-dump.txt", Screen() + "\n" + string.Join("\n", EngineHost.Errors));
	}
}
