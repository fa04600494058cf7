/*
 * Plays through the online lobby against the server that GameServerHost starts. Each test seeds
 * accounts and games in Store under Store.Lock. Phone then boots a fresh install whose alias and
 * device id match a seeded account, and taps into the lobby. Server replies arrive over several
 * frames, so every wait goes through Until, which reports the UI stage, game phase, online state
 * and first engine errors when it gives up. Taps go by the text or texture last drawn, and each
 * Phone call replaces mgr and task, so a second call switches the test to another device.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

// The online lobby as the program reaches it: a phone boots, the main menu's online button signs in
// (registering a Game Center name on first use) and MenuControllerScript builds the lobby.
public class LobbyTests : GameTest
{
	/// <summary>
	/// xUnit makes a new instance for each test, so each test's phones keep their profiles under
	/// their own temporary root.
	/// </summary>
	readonly string data = Path.Combine(Path.GetTempPath(), "lobby-" + Guid.NewGuid().ToString("N"));
	readonly string server;
	OnlineMultiplayerManagerScript mgr;
	TaskManagerScript task;

	public LobbyTests()
	{
		// One server is started per test, and Phone puts its address into the engine settings.
		server = GameServerHost.Start();
	}

	static GUIOnlineLobbyScript Lobby => (GUIOnlineLobbyScript)GameObject.Find("MenuController")?.GetComponent(typeof(GUIOnlineLobbyScript));

	/// <summary>
	/// This is a prefix match, since many messages carry names, counts or times after a fixed
	/// opening. Records without text are skipped.
	/// </summary>
	static bool Shown(string start) => EngineHost.LastScreen.Any(r => r.Text != null && r.Text.StartsWith(start));

	void Until(Func<bool> done)
	{
		// At most 600 frames run, with a 5 ms sleep after each, to give the server time to answer.
		// The failure message includes up to three distinct engine errors, unwrapped to their
		// inner exception.
		for (int i = 0; i < 600 && !done(); i++) { EngineHost.Frame(); Thread.Sleep(5); }
		Assert.True(done(), "timed out; " + task?.GetUIStage() + " " + GameFlow.gamePhase + " " + mgr?.onlineCurrentState + " " + string.Join(" | ", EngineHost.Errors.Select(x => (x.InnerException ?? x).ToString()).Distinct().Take(3)));
	}

	/// <summary>
	/// Last picks the most recently drawn record of that name, such as a popup's OK drawn over the
	/// lobby.
	/// </summary>
	static void TapDrawn(string name) => Tap(EngineHost.LastScreen.Last(d => d.Text == name).Rect);

	/// <summary>
	/// Fields are counted in draw order, so index 0 is the first text field on screen.
	/// </summary>
	static void TapField(int index) => Tap(EngineHost.LastScreen.Where(d => d.Kind == "field").ElementAt(index).Rect);

	static void Tap(Rect r)
	{
		EngineHost.Tap(r.x + r.width / 2, r.y + r.height / 2);
		EngineHost.Frames(5);
	}

	static int Account(string alias, int wins = 0, int losses = 0, int xp = 0)
	{
		lock (Store.Lock)
		{
			// The name is gc_ plus the alias and the device id is the encrypted form of dev- plus
			// the alias, the same values Phone sets. So a phone booted with that alias meets this
			// account, and the returned id is the one later reported as opponent id.
			var a = new Account { Id = Store.Data.NextId++, Name = "gc_" + alias, DeviceId = Auth.Encrypt("dev-" + alias), RankValue = 1, Wins = wins, Losses = losses, Xp = xp };
			Store.Data.Accounts.Add(a);
			return a.Id;
		}
	}

	// A new phone signed into Game Center as alias, from the online button to the lobby with its lists in.
	void Phone(string alias, string fbFriends = "", string gcFriends = "", bool keepEmailPrompt = false)
	{
		EngineHost.Settings["server"] = server;
		EngineHost.Settings["gcAlias"] = alias;
		EngineHost.Settings["deviceId"] = "dev-" + alias;
		EngineHost.Settings["fbFriends"] = fbFriends;
		EngineHost.Settings["gcFriends"] = gcFriends;
		// A new directory on every call makes each Phone a fresh install, even for an alias
		// already used in the same test.
		ProfileTests.Boot(Path.Combine(data, alias + "-" + Guid.NewGuid().ToString("N")));
		GameObject app = GameObject.Find("ApplicationController");
		mgr = (OnlineMultiplayerManagerScript)app.GetComponent(typeof(OnlineMultiplayerManagerScript));
		task = (TaskManagerScript)app.GetComponent(typeof(TaskManagerScript));
		TapDrawn("Button_Online");
		Until(() => Lobby != null && Lobby.dataReady);
		// Thirty frames let the lobby's lists and prompts arrive. If the e-mail prompt shows, it
		// is declined so it does not cover the lobby.
		EngineHost.Frames(30);
		if (!keepEmailPrompt && Shown("Enter your email"))
			TapDrawn("Nah");
	}

	void UntilGameStarts()
	{
		Until(() => GameObject.Find("GameControlObj") != null && GameFlow.gamePhase == GamePhases.iEXTRACT);
		// The game is under way once the game control object exists and the phase is extraction,
		// and the UI must then be idle.
		Assert.Equal(UIStage.Idle, task.GetUIStage());
	}

	static Vector3 OnScreen(Vector3 world)
	{
		Vector3 s = Camera.main.WorldToScreenPoint(world);
		// WorldToScreenPoint counts y from the bottom, while taps count from the top. On a
		// 960-pixel screen, a point at y = 200 becomes 760.
		return new Vector3(s.x, Screen.height - s.y, 0);
	}

	// A turn: a brick pulled out along its length and dropped onto the top; then back in the lobby.
	void PlayTurn(int brickId)
	{
		TowerSetUp tower = (TowerSetUp)GameObject.Find("GameControlObj").GetComponent(typeof(TowerSetUp));
		MasterCamera cam = (MasterCamera)Camera.main.GetComponent(typeof(MasterCamera));
		// The camera is warped to a fixed view, so a brick's screen position is the same on every
		// run.
		cam.camDestDistance = 11f;
		cam.camDestFocalPoint = new Vector3(0, 6, 0);
		cam.camDestPitch = cam.camPitch = 20f;
		cam.camDestHeading = 225f;
		cam.Cam_WarpToTarget();
		EngineHost.Frame();
		Transform brick = tower.newBricks[brickId].obj.transform;
		Vector3 toCam = Camera.main.transform.position - brick.position;
		toCam.y = 0;
		// The grab point is 0.45 units from the brick's centre towards the camera in the
		// horizontal plane, and 0.1 below it.
		Vector3 from = OnScreen(brick.position + toCam.normalized * 0.45f - Vector3.up * 0.1f);
		// The drag adds the on-screen image of 3.6 units along brick.right to the grab point, so
		// the finger follows the brick's length whatever its orientation.
		Vector3 to = from + OnScreen(brick.position + brick.right * 3.6f) - OnScreen(brick.position);
		EngineHost.Drag(from.x, from.y, to.x, to.y);
		Until(() => GameFlow.gamePhase == GamePhases.iREPLACE);
		Vector3 at = OnScreen(brick.position);
		// A zero-length drag at the brick's position during the replace phase drops it on the top.
		EngineHost.Drag(at.x, at.y, at.x, at.y);
		Until(() => Shown("Mess_Skip"));
		TapDrawn("Mess_Skip");
		Until(() => Lobby != null && Lobby.dataReady);
		EngineHost.Frames(30);
	}

	void Search(string text)
	{
		// Field 0 is the search box, and callers add backspaces to clear earlier text.
		TapField(0);
		EngineHost.TypeText(text);
		EngineHost.Frames(5);
		TapDrawn("Find");
	}

	[Fact]
	public void SignedInLobbyShowsTheRecordTheGamesAndThePendingNotice()
	{
		// Three wins, one loss and 120 XP feed the record and rank lines. Game 7 has the opponent
		// to move, last played five minutes ago.
		int ann = Account("Ann", 3, 1, 120), bob = Account("Bob");
		lock (Store.Lock)
			Store.Data.Games.Add(new Game { Id = 7, PlayerOne = ann, PlayerTwo = bob, Turn = bob, MoveCount = 1, TowerHeight = 18, LastMove = DateTime.UtcNow.AddMinutes(-5) });
		Phone("Ann");
		Assert.True(Shown("Wins: 3   Losses: 1"));
		Assert.True(Shown("Rank: Rookie   XP: 120 / 250"));
		Assert.True(Shown("Their Turn"));
		Assert.True(Shown("Bob"));
		Assert.True(Shown("Their turn. Last played 5 minutes ago"));

		// A rematch reminder pushed onto the pending notice stack shows at once, sets the reminded
		// flag in the profile and closes on OK.
		mgr.PushPendingNoticeStack(PushNotificationType.REMATCH_REMINDER, string.Empty, 0);
		EngineHost.Frames(5);
		Assert.True(Shown("Don't forget: You can always"));
		Assert.True(ProfileManager.GetRemindedAboutRematch());
		TapDrawn("OK");
		Assert.False(Shown("Don't forget"));
	}

	[Fact]
	public void RandomOpponentIsTheOneWaitingOrTheNoticeSaysNoneIs()
	{
		int bob = Account("Bob");
		// The first phone finds no one free. The second phone's random search is then matched with
		// that first account and flagged as a random game.
		Phone("Bob");
		TapDrawn("Random Opponent");
		Until(() => Shown("No opponent is free right now."));

		Phone("Ann");
		TapDrawn("Random Opponent");
		Until(() => Shown("Playing Bob!"));
		UntilGameStarts();
		Assert.Equal(bob, mgr.userOnlineGames.m_currentGameOpponentID);
		Assert.True(mgr.userOnlineGames.m_newGameIsRandomGame);
	}

	[Fact]
	public void OpponentFoundByNameIsAddedAsFriendAndPlayedAndAnUnknownNameIsNot()
	{
		int bob = Account("Bob");
		Phone("Ann");
		Search("nobody");
		Until(() => Shown("nobody was not found."));
		TapDrawn("OK");
		// Six backspaces erase the six letters of the earlier search before the name is typed.
		Search("\b\b\b\b\b\bBob");
		Until(() => Shown("Bob has been added to your friends list!"));
		Assert.True(ProfileManager.HaveFriendID(bob));
		UntilGameStarts();
		Assert.Equal(bob, mgr.userOnlineGames.m_currentGameOpponentID);
	}

	[Fact]
	public void OpponentWithoutFreeGameSlotsIsNotPlayed()
	{
		int bob = Account("Bob");
		// This fills all MaxActiveGames of the opponent's game slots, against ids from 1000 up.
		lock (Store.Lock)
			for (int i = 0; i < OnlineRoutes.MaxActiveGames; i++)
				Store.Data.Games.Add(new Game { Id = 100 + i, PlayerOne = bob, PlayerTwo = 1000 + i, Turn = bob, LastMove = DateTime.UtcNow });
		Phone("Ann");
		Search("Bob");
		Until(() => Shown("Bob has no more free game slots."));
		TapDrawn("OK");
		Assert.Equal(UIStage.MultiPlayerLobby, task.GetUIStage());
	}

	[Fact]
	public void GameOnMyTurnOpensFromTheLobbyAndIsPlayed()
	{
		Account("Bob");
		Phone("Ann");
		Search("Bob");
		UntilGameStarts();
		// Each player pulls a different brick, 32 and then 29. The second phone first watches the
		// replay of the move, then plays its own turn.
		PlayTurn(32);
		Assert.True(Shown("Their Turn"));

		Phone("Bob");
		Assert.True(Shown("Your Turn"));
		Assert.True(Shown("New challenge. Last played just now"));
		TapDrawn("Button_LobbyPlay");
		Until(() => GameFlow.gamePhase == GamePhases.iMOVEREPLAY);
		UntilGameStarts();
		PlayTurn(29);
		Assert.True(Shown("Their Turn"));
		Assert.False(Shown("Your Turn"));
	}

	[Fact]
	public void ResignedGameMovesToPreviousGamesWhereARematchStarts()
	{
		int ann = Account("Ann"), bob = Account("Bob");
		lock (Store.Lock)
			Store.Data.Games.Add(new Game { Id = 7, PlayerOne = bob, PlayerTwo = ann, Turn = ann, MoveCount = 1, LastMove = DateTime.UtcNow });
		Phone("Ann");
		// Button_Flag resigns the game in its row. Resigning counts a loss at height 0 and moves
		// the game under Previous Games.
		TapDrawn("Button_Flag");
		Assert.True(Shown("Do you want to resign from this game?"));
		TapDrawn("Yes");
		Until(() => Shown("You resigned from your game against Bob."));
		TapDrawn("OK");
		Assert.True(Shown("Previous Games"));
		Assert.True(Shown("You lost at height 0"));
		Assert.Equal(1, mgr.userOnlineGames.m_userLosses);

		// PlayAgain starts a rematch against the same opponent.
		TapDrawn("PlayAgain");
		UntilGameStarts();
		Assert.Equal(bob, mgr.userOnlineGames.m_currentGameOpponentID);
	}

	[Fact]
	public void FriendsListOpensOnEachTabAndComesBack()
	{
		int bob = Account("Bob"), cy = Account("Cy"), dee = Account("Dee");
		lock (Store.Lock)
		{
			Store.FindAccount(cy).Social["fb"] = "fb-cy";
			Store.FindAccount(dee).Social["gc"] = "gc-dee";
		}
		// Friends are given as id:name pairs separated by semicolons. The social ids stored on the
		// accounts tie the Facebook and Game Center friends to server accounts, and gc-x matches
		// no account.
		Phone("Ann", "fb-cy:Cy Facebook", "gc-dee:Dee;gc-x:Nobody");
		ProfileManager.AddFriend(bob);
		TapDrawn("Button_Add_player");
		Until(() => task.GetUIStage() == UIStage.FriendsList && Shown("Bob"));
		TapDrawn("fb_friends_tab");
		Until(() => Shown("Cy"));
		TapDrawn("gc_friends_tab");
		Until(() => Shown("Dee"));
		TapDrawn("Button_Back");
		Until(() => Lobby != null && Lobby.dataReady && !Shown("Connecting"));
		Assert.Equal(UIStage.MultiPlayerLobby, task.GetUIStage());
	}

	[Fact]
	public void FriendWhoseDetailsReplyIsBadLeavesAnEmptyList()
	{
		int bob = Account("Bob");
		Phone("Ann");
		ProfileManager.AddFriend(bob);
		// The details route answers with an empty body, and the friends list must still open and
		// show its empty message.
		Routes.Map("getUserDetails.php", r => "");
		TapDrawn("Button_Add_player");
		Until(() => task.GetUIStage() == UIStage.FriendsList && Shown("There are no Friends in your list."));
		EngineHost.Frames(30);
	}

	[Fact]
	public void EmailPromptLeadsToAccountSettingsAndBackWithTheCoins()
	{
		Phone("Ann", keepEmailPrompt: true);
		int coins = ProfileManager.GetCurrency();
		Assert.True(Shown("Enter your email so friends"));
		TapDrawn("Sure");
		// The account settings page is ready once both of its fields are drawn.
		Until(() => task.GetUIStage() == UIStage.GameOptions_AccountSetting && EngineHost.LastScreen.Count(r => r.Kind == "field") == 2);
		TapField(1);   // the e-mail
		EngineHost.TypeText("ann@mail");
		EngineHost.Frames(60);
		TapDrawn("Button_Back");
		Until(() => Lobby != null && Lobby.dataReady);
		EngineHost.Frames(30);
		Assert.Equal("ann@mail", ProfileManager.GetOnlineEmail());
		// Saving an e-mail reached from the prompt adds 25 coins, and the prompt does not come
		// back.
		Assert.Equal(coins + 25, ProfileManager.GetCurrency());
		Assert.False(Shown("Enter your email"));
	}

	[Fact]
	public void BackLeavesForTheMainMenu()
	{
		Phone("Ann");
		TapDrawn("Button_Back");
		Until(() => Shown("Button_Classic"));
		Assert.Equal(UIStage.MainMenu, task.GetUIStage());
		// Leaving removes the lobby script along with the lobby.
		Assert.Null(Lobby);
	}

	[Fact]
	public void FriendRemovedInEditModeLeavesTheList()
	{
		int bob = Account("Bob"), cy = Account("Cy");
		Phone("Ann");
		ProfileManager.AddFriend(bob);
		ProfileManager.AddFriend(cy);
		TapDrawn("Button_Add_player");
		Until(() => task.GetUIStage() == UIStage.FriendsList && Shown("Bob") && Shown("Cy"));
		TapDrawn("Button_Edit");
		EngineHost.Frames(30);   // the remove buttons come in
		Tap(EngineHost.LastScreen.First(d => d.Text == "Button_Flag").Rect);   // Bob's row, the first
		Assert.False(Shown("Bob"));
		Assert.True(Shown("Cy"));
		Assert.False(ProfileManager.HaveFriendID(bob));
		Assert.True(ProfileManager.HaveFriendID(cy));
	}

	[Fact]
	public void FriendChallengedFromTheListIsPlayed()
	{
		int cy = Account("Cy"), bob = Account("Bob");
		Phone("Ann");
		ProfileManager.AddFriend(cy);
		ProfileManager.AddFriend(bob);
		TapDrawn("Button_Add_player");
		Until(() => task.GetUIStage() == UIStage.FriendsList && Shown("Bob") && Shown("Cy"));
		TapDrawn("Button_LobbyPlay");   // the last row: Cy, sorted after Bob
		Until(() => GameObject.Find("GameControlObj") != null && GameFlow.gamePhase == GamePhases.iEXTRACT);
		Assert.Equal(cy, mgr.userOnlineGames.m_currentGameOpponentID);
	}

	[Fact]
	public void UnknownEmailAddressIsInvitedByMailAndFiveInvitationsGiveTheBadge()
	{
		Phone("Ann");
		for (int i = 0; i < 6; i++)
		{
			// Seventeen backspaces clear the previous address, since every address here is exactly
			// 17 characters long.
			Search(new string('\b', 17) + "pal" + i + "@mail.example");
			Until(() => Shown("pal" + i + "@mail.example is not playing yet."));
			// The first invitation is declined and the other five are accepted. So no mail goes to
			// the first address, and five invitations earn the badge.
			TapDrawn(i == 0 ? "No" : "Yes");
			Assert.False(Shown("pal" + i + "@mail.example is not"));
		}
		string log = File.ReadAllText(Path.Combine(EngineHost.Settings["dataDir"], "phone.log"));
		Assert.DoesNotContain("to=pal0@", log);
		Assert.Contains("mail saved to=pal5@mail.example subject=Ann invites you to play online!", log);
		Assert.Equal(5, ProfileManager.GetTrackerValue(EProfileTrackers.PLAYER_INVITES));
		Assert.Equal(1, ProfileManager.GetAchievementProgress(EProfileAchievement.RSVP));
	}

	[Fact]
	public void RankGainedShowsTheRankUpBannerOnce()
	{
		// Starting at 95 XP, resigning the game lifts the rank to Apprentice.
		int ann = Account("Ann", xp: 95), bob = Account("Bob");
		lock (Store.Lock)
			Store.Data.Games.Add(new Game { Id = 7, PlayerOne = bob, PlayerTwo = ann, Turn = ann, MoveCount = 1, LastMove = DateTime.UtcNow });
		Phone("Ann");
		TapDrawn("Button_Flag");
		TapDrawn("Yes");
		Until(() => Shown("You've reached Apprentice (Level 2)") && Shown("XPLevelUp"));
		// The banner leaves by itself within 150 frames. It must not return when the lobby is
		// rebuilt after visiting the friends list.
		EngineHost.Frames(150);
		Assert.False(Shown("You've reached"));
		TapDrawn("OK");
		TapDrawn("Button_Add_player");
		Until(() => task.GetUIStage() == UIStage.FriendsList);
		TapDrawn("Button_Back");
		Until(() => Lobby != null && Lobby.dataReady);
		EngineHost.Frames(30);
		Assert.True(Shown("Rank: Apprentice"));
		Assert.False(Shown("You've reached"));
	}
}
