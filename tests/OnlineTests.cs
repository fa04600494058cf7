/*
 * Drives the game's online manager against a local game server and checks the result of each
 * request. The tests either call the manager's coroutines directly or boot whole phones and tap
 * what was drawn. Each "phone" is a fresh engine state with its own data folder under one
 * temporary directory. Helpers poll frame by frame until the manager's flags or the callback log
 * show that a request has finished. Accounts and games live in the server's shared store, so one
 * phone can create a game and a later phone can see it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

// Receives the online manager's callbacks as the screens on the menu object do.
public class OnlineCallbackLog : MonoBehaviour
{
	/// <summary>
	/// Each callback appends its name and any found flag, such as "FindRandom:False", so tests can
	/// wait on a name prefix and then read the result.
	/// </summary>
	public List<string> calls = new List<string>();
	public void OnlineConfirmUserExistCallback(bool found) { calls.Add("ConfirmUserExist:" + found); }
	public void OnlineFindRandomOpponentCallback(bool found) { calls.Add("FindRandom:" + found); }
	public void OnlineCheckRandomOpponentAvailableCallback(bool found) { calls.Add("CheckRandom:" + found); }
	public void OnlineFindSpecifiedOpponentCallback() { calls.Add("FindSpecified"); }
	public void OnlineResumeGameCompletedCallback() { calls.Add("Resume"); }
	public void OnlineDataUpdateCompletedCallback() { calls.Add("DataUpdate"); }
}

public class OnlineTests : GameTest
{
	/// <summary>
	/// Guid makes the folder unique for every test instance, so phones from different tests never
	/// share saved profiles.
	/// </summary>
	readonly string data = Path.Combine(Path.GetTempPath(), "online-" + Guid.NewGuid().ToString("N"));
	OnlineMultiplayerManagerScript mgr;
	OnlineCallbackLog log;

	public OnlineTests()
	{
		// The server must be started and its value stored in the settings before Launch, so that
		// the manager built next can reach it.
		EngineHost.Settings["server"] = GameServerHost.Start();
		Launch(data);
		NewPhone();
	}

	// The persistent object of scene 0 with the manager, and the menu object it calls back.
	void NewPhone()
	{
		EngineHost.Reset();
		GameObject app = new GameObject("ApplicationController");
		// The manager sends its callbacks to clientGameObject, so the log component must sit on
		// the object assigned below.
		mgr = (OnlineMultiplayerManagerScript)app.AddComponent(typeof(OnlineMultiplayerManagerScript));
		GameObject menu = new GameObject("MenuController");
		log = (OnlineCallbackLog)menu.AddComponent(typeof(OnlineCallbackLog));
		mgr.clientGameObject = menu;
	}

	static void Until(Func<bool> done)
	{
		// Runs at most 500 frames with a 5 ms sleep after each, about 2.5 seconds of sleeping in
		// all, and stops as soon as the condition holds.
		for (int i = 0; i < 500 && !done(); i++) { EngineHost.Frame(); Thread.Sleep(5); }
		// On timeout the message carries the game phase and up to three distinct engine errors,
		// unwrapping an inner exception where there is one.
		Assert.True(done(), "timed out; " + GameFlow.gamePhase + " " + string.Join(" | ", EngineHost.Errors.Select(x => (x.InnerException ?? x).ToString()).Distinct().Take(3)));
	}

	/// <summary>
	/// ClearError comes first so that a code left by an earlier request is not read as this
	/// request's result.
	/// </summary>
	OnlineMgrErrorCodes Check(string name, string email, string device)
	{
		mgr.ClearError();
		mgr.StartCoroutine(mgr.CheckUsernameAvailable(name, email, device));
		Until(() => !mgr.GetRegistrationInProgress());
		return mgr.GetError();
	}

	OnlineMgrErrorCodes Register(string name, string email, string device)
	{
		mgr.ClearError();
		mgr.StartCoroutine(mgr.RegisterAccount(name, email, device));
		Until(() => !mgr.GetRegistrationInProgress());
		return mgr.GetError();
	}

	OnlineMgrErrorCodes Connect(string name, string email, string device)
	{
		mgr.ClearError();
		mgr.StartCoroutine(mgr.ConnectToServer(name, email, device));
		// Connecting counts as finished on success or on any error, but only once the follow-up
		// refresh of the game lists has stopped, so the counts read afterwards are settled.
		Until(() => (mgr.GetSuccessfullyConneted() || mgr.GetError() != OnlineMgrErrorCodes.None) && !mgr.IsUpdatingGames());
		return mgr.GetError();
	}

	/// <summary>
	/// Each sign-up starts from a fresh phone, so the manager's state and log belong to that
	/// account only.
	/// </summary>
	int SignUp(string name, string email, string device)
	{
		NewPhone();
		Assert.Equal(OnlineMgrErrorCodes.None, Register(name, email, device));
		Assert.Equal(OnlineMgrErrorCodes.None, Connect(name, email, device));
		return mgr.GetUserUniqueID();
	}

	string Callback(string prefix)
	{
		Until(() => log.calls.Exists(c => c.StartsWith(prefix)));
		return log.calls.Find(c => c.StartsWith(prefix));
	}

	[Fact]
	public void UnknownAccountAndAccountOnAnotherDeviceAreRefused()
	{
		// Before any sign-up the server knows no "ann", so connecting is refused; after the
		// sign-up the same check and register calls report the account as existing.
		Assert.Equal(OnlineMgrErrorCodes.AccountDoesNotExist, Connect("ann", "ann@mail", "dev-a"));
		SignUp("ann", "ann@mail", "dev-a");
		Assert.Equal(OnlineMgrErrorCodes.AccountAlreadyExists, Check("ann", "ann@mail", "dev-a"));
		Assert.Equal(OnlineMgrErrorCodes.AccountAlreadyExists, Register("ann", "ann@mail", "dev-a"));
		NewPhone();
		// The same name and e-mail from another device id gets InvalidPassword, so the device id
		// acts as the account's credential.
		Assert.Equal(OnlineMgrErrorCodes.InvalidPassword, Connect("ann", "ann@mail", "dev-b"));
		Assert.False(mgr.GetSuccessfullyConneted());
		Assert.Equal(OnlineMgrErrorCodes.AccountAlreadyExists, Check("ann", "ann@mail", "dev-b"));
		Assert.Equal(OnlineMgrErrorCodes.InvalidPassword, Register("ann", "ann@mail", "dev-b"));
		// a Game Center name held by another device is just taken
		Assert.Equal(OnlineMgrErrorCodes.None, Register("gc_Cy", null, "dev-c"));
		Assert.Equal(OnlineMgrErrorCodes.UsernameAlreadyUsed, Check("gc_Cy", null, "dev-b"));
		Assert.Equal("Cy", mgr.GetCleanedGCUserName("gc_Cy"));
	}

	[Fact]
	public void BadHashMaintenanceAndLostServerAreReported()
	{
		// Each fault is set, checked and undone before the next one, so every request meets
		// exactly one fault; stopping the server comes last because nothing after it needs the
		// server.
		GameServerHost.Secret = "not-the-game-secret";
		Assert.Equal(OnlineMgrErrorCodes.ServerError, Check("ann", "", "dev-a"));
		GameServerHost.Secret = "local-secret";
		OnlineRoutes.Maintenance = true;
		Assert.Equal(OnlineMgrErrorCodes.ServerDownForMaintenance, Connect("ann", "", "dev-a"));
		OnlineRoutes.Maintenance = false;
		Auth.ProtocolVersion = "9.9";
		Assert.Equal(OnlineMgrErrorCodes.AppVersionOutdated, Check("ann", "", "dev-a"));
		Auth.ProtocolVersion = "2.2";
		GameServerHost.Stop();
		Assert.Equal(OnlineMgrErrorCodes.ServerError, Register("ann", "", "dev-a"));
	}

	// A phone started as the start does it: scene 0, the task manager's boot, the main menu.
	TaskManagerScript Boot(string device, string dir = null, string facebookName = "", string facebookEmail = "")
	{
		// The settings are written before Launch, so the booted phone reads this Facebook name,
		// Game Center alias and device id.
		EngineHost.Settings["fbName"] = facebookName;
		EngineHost.Settings["fbEmail"] = facebookEmail;
		EngineHost.Settings["gcAlias"] = "Ann";
		EngineHost.Settings["deviceId"] = device;
		// The data folder defaults to the device name, so booting the same device again reuses its
		// saved profile.
		Launch(Path.Combine(data, dir ?? device));
		Scenes.Register();
		Application.LoadLevel(Scenes.Boot);
		EngineHost.Frames(90);
		GameObject app = GameObject.Find("ApplicationController");
		mgr = (OnlineMultiplayerManagerScript)app.GetComponent(typeof(OnlineMultiplayerManagerScript));
		return (TaskManagerScript)app.GetComponent(typeof(TaskManagerScript));
	}

	// ... with the player's account signed in.
	TaskManagerScript Phone(string name, string device)
	{
		TaskManagerScript task = Boot(device);
		// The Register result is ignored because on a second Phone for the same player it is
		// AccountAlreadyExists; only the Connect that follows must succeed.
		Register(name, "", device);
		Assert.Equal(OnlineMgrErrorCodes.None, Connect(name, "", device));
		task.SetGameModeOnlineMultiplayer();
		task.PushUIStage(UIStage.MultiPlayerLobby);
		// Listen runs after the scene has loaded, so the log is added to the booted menu object
		// rather than to one from NewPhone.
		Listen();
		return task;
	}

	static void TapDrawn(string name)
	{
		// Takes the last item drawn with exactly that text and taps its centre, then runs five
		// frames so the tap is handled.
		Rect r = EngineHost.LastScreen.Last(d => d.Text == name).Rect;
		EngineHost.Tap(r.x + r.width / 2, r.y + r.height / 2);
		EngineHost.Frames(5);
	}

	// The online button on a phone whose Game Center name is taken: the registration form, filled from
	// Facebook, then Register.
	void RegisterOnTheForm(string device, string facebookName, string facebookEmail)
	{
		// The boot gives the Game Center alias "Ann", so with "gc_Ann" already owned by another
		// device the Online button leads to the name-taken dialog and then the form.
		Boot(device, null, facebookName, facebookEmail);
		TapDrawn("OK");
		TapDrawn("Button_Online");
		Until(() => Shown("This Game Center account"));
		TapDrawn("OK");
		TapDrawn("Yes");
		EngineHost.Frames(30);
		TapDrawn("Button_register");
		EngineHost.Frames(120);
	}

	[Fact]
	public void RegisteringOnTheFormThenTakenNameGetsSuggestionsAndTakenEmailIsRefused()
	{
		lock (Store.Lock)
			Store.Data.Accounts.Add(new Account { Id = Store.Data.NextId++, Name = "gc_Ann", DeviceId = Auth.Encrypt("dev-gc") });
		RegisterOnTheForm("dev-a", "ann", "ann@mail");
		Until(() => mgr.GetSuccessfullyConneted());
		Assert.Equal(UIStage.MultiPlayerLobby, ((TaskManagerScript)mgr.GetComponent(typeof(TaskManagerScript))).GetUIStage());
		Assert.Equal(Auth.Encrypt("ann@mail"), Store.FindAccount(mgr.GetUserUniqueID()).Email);
		Assert.Equal("ann", ProfileManager.GetOnlineUserName());

		// A second device asking for "ann" is refused, and the suggestion list starts with "ann1".
		RegisterOnTheForm("dev-b", "ann", "bob@mail");
		Assert.True(Shown("Sorry! That username is already in"));
		TapDrawn("View");
		Assert.True(Shown("ann1"));

		RegisterOnTheForm("dev-c", "bob", "ann@mail");
		Assert.True(Shown("Sorry! That e-mail has already been used"));
		Assert.False(mgr.GetSuccessfullyConneted());
		TapDrawn("OK");
		Assert.False(Shown("Sorry!"));
		TapDrawn("ann@mail");
		// The eight backspaces clear the eight characters of "ann@mail" before the new address is
		// typed.
		EngineHost.TypeText("\b\b\b\b\b\b\b\bcy@mail");
		EngineHost.Frames(30);
		TapDrawn("Button_register");
		Until(() => mgr.GetSuccessfullyConneted());
		Assert.Equal(Auth.Encrypt("cy@mail"), Store.FindAccount(mgr.GetUserUniqueID()).Email);
	}

	[Fact]
	public void OnlineButtonLeadsToRegistrationWithoutAccountAndToTheLobbyWithOne()
	{
		lock (Store.Lock)
			Store.Data.Accounts.Add(new Account { Id = Store.Data.NextId++, Name = "gc_Ann", DeviceId = Auth.Encrypt("dev-gc") });
		TaskManagerScript task = Boot("dev-a");
		TapDrawn("OK");
		TapDrawn("Button_Online");
		// No account matches this phone yet, so the Online button stops at the registration stage
		// without connecting.
		Until(() => task.GetUIStage() == UIStage.MultiPlayerRegistration);
		Assert.False(mgr.GetSuccessfullyConneted());

		Register("ann", "ann@mail", "dev-a");
		ProfileManager.SetOnlineUserName("ann");
		ProfileManager.SetOnlineEmail("ann@mail");
		EngineHost.Quit();
		// The saved files are copied to a new folder and the phone is booted from the copy, so the
		// second run must rely only on what was saved.
		Directory.CreateDirectory(Path.Combine(data, "restarted"));
		foreach (string f in Directory.GetFiles(Path.Combine(data, "dev-a")))
			File.Copy(f, Path.Combine(data, "restarted", Path.GetFileName(f)));
		task = Boot("dev-a", "restarted");
		TapDrawn("Button_Online");
		Until(() => task.GetUIStage() == UIStage.MultiPlayerLobby);
		Assert.True(mgr.GetSuccessfullyConneted());
		Assert.Equal("ann", Store.FindAccount(mgr.GetUserUniqueID()).Name);
	}

	void Listen()
	{
		log = (OnlineCallbackLog)GameObject.Find("MenuController").AddComponent(typeof(OnlineCallbackLog));
	}

	// From the lobby into the game scene, as a screen starts it, until the player's turn begins.
	GameFlow StartGame(TaskManagerScript task)
	{
		task.PushUIStage(UIStage.Idle);
		task.StartCoroutine(task.StartTutorialScene());
		// Waits both for the game's control object and for the extract phase, which is when the
		// player may first move.
		Until(() => GameObject.Find("GameControlObj") != null && GameFlow.gamePhase == GamePhases.iEXTRACT);
		return (GameFlow)GameObject.Find("GameControlObj").GetComponent(typeof(GameFlow));
	}

	static Vector3 OnScreen(Vector3 world)
	{
		Vector3 s = Camera.main.WorldToScreenPoint(world);
		// Unity's screen point counts y from the bottom, so it is flipped for the top-left origin
		// that the simulated taps and drags use.
		return new Vector3(s.x, Screen.height - s.y, 0);
	}

	// Pulls the brick (or the one in front of it) out along its length and lets it drop onto the top, dx pixels aside.
	static void Move(TowerSetUp tower, int brickId, float dx)
	{
		Transform brick = tower.newBricks[brickId].obj.transform;
		// The drag runs 3.6 world units along the brick's right axis, which pulls it out along its
		// length.
		Vector3 from = OnScreen(brick.position), to = OnScreen(brick.position + brick.right * 3.6f);
		EngineHost.Drag(from.x, from.y, to.x, to.y);
		Until(() => GameFlow.gamePhase == GamePhases.iREPLACE);
		// The brick is read again from BrickSelect because the selected one may be the one in
		// front of the brick asked for.
		Vector3 at = OnScreen(((BrickSelect)tower.GetComponent(typeof(BrickSelect))).GetSelectedBrickData().obj.transform.position);
		EngineHost.Drag(at.x, at.y, at.x + dx, at.y);
	}

	// The messenger shown after a move: tap a smiley, Skip or the chat button (then the typed line).
	static void Send(string tap, string typed = null)
	{
		// The Skip button serves as the sign that the messenger has opened before the chosen
		// button is tapped.
		Until(() => Shown("Mess_Skip"));
		TapDrawn(tap);
		if (typed != null) EngineHost.TypeText(typed);
	}

	[Fact]
	public void TurnIsSentAndTheOpponentReplaysItAndAnswersThenResigns()
	{
		TaskManagerScript task = Phone("bob", "dev-b");
		int bob = mgr.GetUserUniqueID();
		task = Phone("ann", "dev-a");
		int ann = mgr.GetUserUniqueID();
		mgr.StartGameAgainstUser(bob);
		Assert.Equal("ConfirmUserExist:True", Callback("ConfirmUserExist"));
		GameFlow flow = StartGame(task);
		TowerSetUp tower = (TowerSetUp)flow.GetComponent(typeof(TowerSetUp));
		// Maintenance is switched on before the turn is sent, so creating the game fails and the
		// manager stays in WaitCreateGameCompleted.
		OnlineRoutes.Maintenance = true;
		Move(tower, 32, 0);
		Send("Mess_Smiley2");
		Until(() => mgr.GetError() == OnlineMgrErrorCodes.ServerDownForMaintenance);
		EngineHost.Frames(2);
		Assert.Equal(OnlineMgrState.WaitCreateGameCompleted, mgr.onlineCurrentState);
		OnlineRoutes.Maintenance = false;
		TapDrawn("Continue");
		Until(() => task.GetUIStage() == UIStage.MultiPlayerLobby && !mgr.IsUpdatingGames());
		// After Continue the manager goes offline, but the game is still listed as the opponent's
		// turn against bob.
		Assert.Equal(OnlineMgrState.Offline, mgr.onlineCurrentState);
		Assert.Equal(1, mgr.GetNumberGamesWaitingTheirTurn());
		int gameID = mgr.GetGame(OnlineGameType.THEIR_TURN, 0).m_gameID;
		Assert.Equal(bob, mgr.GetOpponentIDFromGameID(gameID));

		task = Phone("bob", "dev-b");
		Until(() => !mgr.IsUpdatingGames());
		Assert.Equal(1, mgr.GetNumberGamesWaitingMyTurn());
		Assert.True(mgr.GetGame(OnlineGameType.MY_TURN, 0).m_newChallengeGame);
		Assert.Equal("just now", mgr.GetGameDurationString(OnlineGameType.MY_TURN, 0));
		mgr.ResumeGame(gameID);
		Callback("Resume");
		Assert.Equal(OnlineMgrErrorCodes.None, mgr.GetError());
		// The smiley sent as "Mess_Smiley2" reaches the opponent as the message "ICON:2".
		Assert.Equal("ICON:2", mgr.userOnlineGames.m_currentGameMessage);
		Assert.Equal("ann", mgr.GetCurrentGameOpponentDisplayName());
		task.PushUIStage(UIStage.Idle);
		task.StartCoroutine(task.StartTutorialScene());
		Until(() => GameFlow.gamePhase == GamePhases.iMOVEREPLAY);
		Until(() => Shown("Mess_Smiley2"));
		Until(() => GameFlow.gamePhase == GamePhases.iEXTRACT);
		tower = (TowerSetUp)GameObject.Find("GameControlObj").GetComponent(typeof(TowerSetUp));
		// After the replay, brick 32 stands on row 18, which shows the sent move was placed on
		// top.
		Assert.Equal(18, tower.newBricks[32].row);
		EngineHost.Frames(60);
		Move(tower, 29, 0);
		Send("Button_Chat_player", "you idiot!");
		Until(() => task.GetUIStage() == UIStage.MultiPlayerLobby && !mgr.IsUpdatingGames());
		Assert.Equal(1, mgr.GetNumberGamesWaitingTheirTurn());
		lock (Store.Lock)
		{
			Game g = Store.Data.Games.Find(x => x.Id == gameID);
			// The store shows both turns were recorded, and the turn is back with ann.
			Assert.Equal(2, g.MoveCount);
			Assert.Equal(ann, g.Turn);
		}

		task = Phone("ann", "dev-a");
		Until(() => !mgr.IsUpdatingGames());
		Assert.Equal(1, mgr.GetNumberGamesWaitingMyTurn());
		mgr.ResumeGame(gameID);
		Callback("Resume");
		task.PushUIStage(UIStage.Idle);
		task.StartCoroutine(task.StartTutorialScene());
		// Ann is shown the chat line with its insult masked by asterisks.
		Until(() => Shown("you *****!"));

		task = Phone("ann", "dev-a");
		Until(() => !mgr.IsUpdatingGames());
		mgr.ResignGame(gameID);
		Callback("DataUpdate");
		Assert.Equal(1, mgr.GetNumberPreviousGames());
		// Resigning moves the game to the previous list with bob as winner and adds one loss to
		// ann's record.
		Assert.Equal(bob, mgr.GetGame(OnlineGameType.PREVIOUS, 0).m_winnerID);
		Assert.Equal(1, mgr.userOnlineGames.m_userLosses);
	}

	// The opponent's replay of a sent move: the brick slides out, is held over the top, the others settle, it goes down.
	[Fact]
	public void ReplayOfASentMoveGivesEachStepItsFrames()
	{
		TaskManagerScript task = Phone("bob", "dev-b");
		int bob = mgr.GetUserUniqueID();
		task = Phone("ann", "dev-a");
		mgr.StartGameAgainstUser(bob);
		Callback("ConfirmUserExist");
		Move((TowerSetUp)StartGame(task).GetComponent(typeof(TowerSetUp)), 32, 0);
		Send("Mess_Skip");
		Until(() => task.GetUIStage() == UIStage.MultiPlayerLobby && !mgr.IsUpdatingGames());

		task = Phone("bob", "dev-b");
		Until(() => !mgr.IsUpdatingGames());
		mgr.ResumeGame(mgr.GetGame(OnlineGameType.MY_TURN, 0).m_gameID);
		Callback("Resume");
		task.PushUIStage(UIStage.Idle);
		task.StartCoroutine(task.StartTutorialScene());
		Until(() => GameFlow.gamePhase == GamePhases.iMOVEREPLAY);
		List<EReplayPhase> steps = new List<EReplayPhase>();
		// Records the replay phase once per frame for at most 1000 frames, until the game leaves
		// the replay phase.
		for (int i = 0; i < 1000 && GameFlow.gamePhase == GamePhases.iMOVEREPLAY; i++) { steps.Add(ReplayMove.phase); EngineHost.Frame(); }
		// Distinct keeps first-seen order, so this checks the phases begin in the order extract,
		// slide, tween, replace.
		Assert.Equal(new[] { EReplayPhase.EXTRACT, EReplayPhase.TRANS, EReplayPhase.TWEEN, EReplayPhase.REPLACE }, steps.Distinct());
		// GroupBy also keeps first-seen key order, so the counts are the frames spent in each
		// phase: 121, 131, 31 and 91.
		Assert.Equal(new[] { 121, 131, 31, 91 }, steps.GroupBy(p => p).Select(g => g.Count()));
	}

	[Fact]
	public void ChallengeGameOpenedByTheFirstTurnIsListedAsAChallenge()
	{
		Phone("bob", "dev-b");
		int bob = mgr.GetUserUniqueID();
		TaskManagerScript task = Phone("ann", "dev-a");
		mgr.StartGameAgainstUser(bob);
		Callback("ConfirmUserExist");
		Routes.Map("getGames.php", r => "0,1");   // the lobby's refresh fails, so the list keeps the game the turn added
		Move((TowerSetUp)StartGame(task).GetComponent(typeof(TowerSetUp)), 32, 0);
		Send("Mess_Skip");
		Until(() => mgr.GetNumberGamesWaitingTheirTurn() == 1 && !mgr.IsUpdatingGames());
		OnlineGame game = mgr.GetGame(OnlineGameType.THEIR_TURN, 0);
		// The entry is flagged as a new challenge and not as a random game, since it was opened
		// against a chosen user.
		Assert.True(game.m_newChallengeGame);
		Assert.False(game.m_newRandomGame);
	}

	/// <summary>
	/// Matches by prefix on the last drawn screen, so long texts can be checked by their opening
	/// words.
	/// </summary>
	static bool Shown(string start) => EngineHost.LastScreen.Any(r => r.Text != null && r.Text.StartsWith(start));

	[Fact]
	public void TowerFallingOnAMoveLosesAndTheWinnerWatchesIt()
	{
		TaskManagerScript task = Phone("bob", "dev-b");
		int bob = mgr.GetUserUniqueID();
		task = Phone("ann", "dev-a");
		mgr.FindSpecifiedOpponent("bob");
		Callback("FindSpecified");
		// bob is added as a friend from the search result, so the friends list later shows bob
		// with his record.
		ProfileManager.AddFriend(mgr.GetSearchResultUserID(0));
		mgr.StartGameAgainstUser(bob);
		Callback("ConfirmUserExist");
		TowerSetUp tower = (TowerSetUp)StartGame(task).GetComponent(typeof(TowerSetUp));
		// The brick is dropped 250 pixels aside, far enough that the tower falls on this move and
		// the mover loses.
		Move(tower, 32, 250);
		Until(() => GameFlow.gamePhase == GamePhases.iDISPLAYGAMERESULT);
		EngineHost.Frames(10);
		Assert.True(Shown("Unlucky!\nYou lost the game.\nYou earned 6 XP\nbob earned 22 XP"));
		// A tap on the screen dismisses the result.
		EngineHost.Tap(320, 480);
		Until(() => task.GetUIStage() == UIStage.MultiPlayerLobby && !mgr.IsUpdatingGames());
		Assert.Equal(1, mgr.GetNumberPreviousGames());
		Assert.Equal(1, mgr.userOnlineGames.m_userLosses);
		Assert.Equal(6f, mgr.userOnlineGames.m_userXP);
		Until(() => Shown("Don't forget: You can always"));
		TapDrawn("OK");
		Until(() => Shown("Enter your email"));
		TapDrawn("Nah");
		TapDrawn("Button_Add_player");
		Until(() => Shown("bob") && Shown("1 Game Lost"));

		task = Phone("bob", "dev-b");
		Until(() => !mgr.IsUpdatingGames());
		OnlineGame game = mgr.GetGame(OnlineGameType.MY_TURN, 0);
		// The winner's game is flagged as collapsed and waiting to notify the second player, so
		// resuming it shows the game over.
		Assert.True(game.m_towerCollapsed && game.m_userTwoNeedsNotification);
		mgr.ResumeGame(game.m_gameID);
		Callback("Resume");
		Assert.Equal(OnlineMgrState.ResumeWatchGameOver, mgr.onlineCurrentState);
		task.PushUIStage(UIStage.Idle);
		task.StartCoroutine(task.StartTutorialScene());
		Until(() => GameFlow.gamePhase == GamePhases.iMOVEREPLAY);
		Until(() => GameFlow.gamePhase == GamePhases.iDISPLAYGAMERESULT);
		EngineHost.Frames(10);
		Assert.True(Shown("Congratulations!\nYou won the game!\nYou earned 22 XP"));
		EngineHost.Tap(320, 480);
		Until(() => task.GetUIStage() == UIStage.MultiPlayerLobby && !mgr.IsUpdatingGames());
		Assert.Equal(0, mgr.GetNumberGamesWaitingMyTurn());
		Assert.Equal(1, mgr.GetNumberPreviousGames());
		Assert.Equal(1, mgr.userOnlineGames.m_userWins);
		Assert.Equal(22f, mgr.userOnlineGames.m_userXP);
	}

	/// <summary>
	/// Gives the index of the first drawn item containing the name, or -1; a lower index means it
	/// was drawn earlier.
	/// </summary>
	static int Row(string name) => EngineHost.LastScreen.ToList().FindIndex(d => d.Text != null && d.Text.Contains(name));

	[Fact]
	public void LeaderboardTabsShowTheScoresOfTwoPhonesInOrder()
	{
		Boot("dev-a");
		ProfileManager.SubmitScore(EProfileLeaderboard.ARCADE, "Ann", 5000, 3f);
		Boot("dev-b");
		ProfileManager.SubmitScore(EProfileLeaderboard.ARCADE, "Bob", 9000, 4f);
		// Score posts reach the server asynchronously, so the test waits until both are stored
		// before opening the board.
		Until(() => { lock (Store.Lock) return Store.Data.Scores.Count == 2; });
		TapDrawn("OK");
		TapDrawn("Button_HiScores");
		Until(() => Row("Bob") >= 0 && Row("Ann") >= 0);
		// The 9000 score comes before the 5000 one, on both the all-time tab and the week tab.
		Assert.True(Row("Bob") < Row("Ann"));
		TapDrawn("Week");
		Until(() => Shown("Retrieving data"));
		Until(() => Row("Bob") >= 0 && Row("Ann") >= 0);
		Assert.True(Row("Bob") < Row("Ann"));
	}

	[Fact]
	public void LeaderboardTabsShowAFailureWhenTheServerAnswersAnErrorText()
	{
		Boot("dev-a");
		// The wildcard route answers every leaderboard request with plain text instead of data,
		// which the screen must report as a failure.
		Routes.Map("get*Leaderboard.php", r => "Database unavailable");
		TapDrawn("OK");
		TapDrawn("Button_HiScores");
		Until(() => Shown("Failed retrieving data"));
		TapDrawn("Week");
		Until(() => Shown("Retrieving data"));
		Until(() => Shown("Failed retrieving data"));
	}

	[Fact]
	public void ClassicLeaderboardReadsTheServerTimesUnderACommaCulture()
	{
		CultureInfo culture = CultureInfo.CurrentCulture;
		// German culture uses a comma as decimal separator, so the times read back would be
		// misparsed if the parsing depended on the current culture.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		try
		{
			Boot("dev-a");
			ProfileManager.SubmitScore(EProfileLeaderboard.CLASSIC, "Zed", 25, 12.5f);
			Until(() => { lock (Store.Lock) return Store.Data.Scores.Count == 1; });
			TapDrawn("OK");
			TapDrawn("Button_HiScores");
			EngineHost.Frames(60);
			TapDrawn("Large_Right_Arrow");   // Classic
			Until(() => Shown("height:25"));
			// The submitted time 12.5 is shown as 12:30, because the half becomes 30 of 60.
			Assert.True(Shown("height:25 time:12:30"));
			Assert.True(Shown("25/12:30"));
		}
		finally
		{
			// The culture is restored even when an assertion fails, so later tests on this thread
			// see the previous culture.
			CultureInfo.CurrentCulture = culture;
		}
	}
}
