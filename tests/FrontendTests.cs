using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class FrontendTests
{
	// Boots as the phone would: scene 0 holds the application controller, whose start-up moves to the
	// front-end scene (1) with the menu controller and its camera; runs until the main menu is up.
	static MenuControllerScript Boot(bool firstRun = false)
	{
		EngineHost.Reset();
		EngineHost.Settings["dataDir"] = Path.Combine(Path.GetTempPath(), "frontend-" + Guid.NewGuid().ToString("N"));
		EngineHost.Init();
		EngineHost.RegisterScene(0, "Boot", () =>
		{
			GameObject app = new GameObject("ApplicationController");
			TaskManagerScript task = (TaskManagerScript)app.AddComponent(typeof(TaskManagerScript));
			task.fennoroSkin = new GUISkin();
			task.fennoroSkinSmall = new GUISkin();
			app.AddComponent(typeof(OnlineMultiplayerManagerScript));
			app.AddComponent(typeof(AudioManager));
		});
		EngineHost.RegisterScene(1, "FrontEnd", () =>
		{
			GameObject menu = new GameObject("MenuController");
			foreach (Type t in new[] { typeof(MenuControllerScript), typeof(InputMgr), typeof(Controls), typeof(Background) }) menu.AddComponent(t);
			new GameObject("FECam").AddComponent(typeof(Camera));
		});
		Application.LoadLevel(0);
		if (!firstRun) { EngineHost.Frame(); ProfileManager.SetHasRunFennoroBefore(true); }
		EngineHost.Frames(60);
		return (MenuControllerScript)GameObject.Find("MenuController").GetComponent(typeof(MenuControllerScript));
	}

	static string Screen() => string.Join("\n", EngineHost.LastScreen.Select(r => r.ToString()));

	[Fact]
	public void Dump()
	{
		MenuControllerScript menu = Boot();
		Assert.Equal("", Screen() + "\n" + string.Join("\n", EngineHost.Errors));
	}
}
