using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The engine stand-in keeps its world in statics, as the engine does: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from the same state whatever ran before it: the settings as the start reads them, the server
// stand-in as it starts, and a phone that has not launched yet. It fails when a script threw while it ran: the
// engine stand-in records each throw, as the engine logs it, and goes on.
public abstract class GameTest : IDisposable
{
	static readonly Dictionary<string, string> startSettings = new Dictionary<string, string>(EngineHost.Settings);
	static readonly string serverSecret = GameServerHost.Secret;

	protected GameTest()
	{
		GameServerHost.Stop();
		EngineHost.Settings = new Dictionary<string, string>(startSettings);
		GameServerHost.Secret = serverSecret;
		Store.Open(null);
		lock (Store.Lock) GameServerHost.Received.Clear();
		OnlineRoutes.Maintenance = false;
		Auth.ProtocolVersion = "2.2";
		Launch(NewDir());
		EngineHost.Errors.Clear();
	}

	public virtual void Dispose()
	{
		GameServerHost.Stop();
		Assert.Empty(EngineHost.Errors.Select(e => e.ToString()));
	}

	internal static string NewDir() => Path.Combine(Path.GetTempPath(), "tower-" + Guid.NewGuid().ToString("N"));

	// The app launched anew on the phone's data folder: a new engine world, and the game's statics that live as long
	// as the app's process start afresh (the saved profile is read again; the word list and its cached copy).
	internal static void Launch(string dataDir)
	{
		EngineHost.Reset();
		EngineHost.Settings["dataDir"] = dataDir;
		EngineHost.Init();
		NewProcess();
	}

	internal static void NewProcess()
	{
		Static(typeof(ProfileManager), "loadedFrom", null);
		Static(typeof(AchievementPopup), "iAPAddIndex", 0);
		Static(typeof(AchievementPopup), "iAPShowIndex", 0);
		foreach (FieldInfo hud in typeof(OSDManager).GetFields(BindingFlags.Public | BindingFlags.Static)) hud.SetValue(null, null);
		Static(typeof(CommonUtils), "pProfanityFilterGrabberWWW", null);
		Static(typeof(CommonUtils), "aProfanityList", null);
		Static(typeof(CommonUtils), "iProfanityListItems", 0);
		Static(typeof(CommonUtils), "bHaveProfanityList", false);
		Static(typeof(CommonUtils), "bProfanityListOutDated", false);
		Static(typeof(CommonUtils), "sProfanityFile", System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "/Documents/Profanity");
	}

	static void Static(Type type, string name, object value) => type.GetField(name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, value);
}
