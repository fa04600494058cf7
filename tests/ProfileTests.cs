/*
 * Checks the local player profile: saved values, the local high-score tables, achievements,
 * account name, online score reporting and rewards brought in by links or pushes. Some tests boot
 * the full game into a data folder and restart from a copy of it. Others only build the boot
 * object with its managers through Begin and call ProfileManager directly. Widgets are tapped at
 * the centre of their rectangle and given frames to react.
 */
using System;
using System.IO;
using System.Linq;
using Boo.Lang.Runtime;
using UnityEngine;
using Xunit;

public class ProfileTests : GameTest
{
	// The new phone's boot object with its managers (TaskManagerScript kept disabled so its boot sequence does
	// not run) and the game's sound table.
	internal static void Begin()
	{
		GameObject app = new GameObject("ApplicationController");
		TaskManagerScript task = (TaskManagerScript)app.AddComponent(typeof(TaskManagerScript));
		task.enabled = false;
		task.currentUIStage = UIStage.MainMenu;
		app.AddComponent(typeof(AudioManager));
		AudioManager.LoadGameAudio();
		StatLog.Setup();
		StatLog.SetupInGame();
	}

	// Starts the game as the phone does (scene 0) and runs to the main menu (first-run hint already seen,
	// unless firstRun). Settings other than the data folder are kept as the caller set them.
	internal static void Boot(string dataDir, bool firstRun = false)
	{
		Launch(dataDir);
		Scenes.Register();
		Application.LoadLevel(Scenes.Boot);
		// The flag is set after the first frame of the boot scene, then sixty more frames reach
		// the main menu.
		if (!firstRun) { EngineHost.Frame(); ProfileManager.SetHasRunFennoroBefore(true); }
		EngineHost.Frames(60);
	}

	// Quits as the phone would (TaskManagerScript.OnApplicationQuit saves the profile), or only sends the app to the
	// background, then starts the game again on a copy of the data folder, so everything comes from the saved file.
	internal static void Restart(bool quit = true)
	{
		if (quit) EngineHost.Quit(); else EngineHost.Pause(true);
		// The copy goes to a sibling folder named with "-restart", so the second boot reads only
		// the files written when the app quit or paused.
		string from = EngineHost.Settings["dataDir"], to = from + "-restart";
		Directory.CreateDirectory(to);
		foreach (string f in Directory.GetFiles(from))
			File.Copy(f, Path.Combine(to, Path.GetFileName(f)));
		Boot(to);
	}

	static T Menu<T>() where T : Component => (T)GameObject.Find("MenuController").GetComponent(typeof(T));

	static void Tap(UIObject widget)
	{
		// Taps the centre of the widget's rectangle and runs sixty frames so any screen change
		// finishes.
		EngineHost.Tap(widget.m_position.x + widget.m_position.width / 2, widget.m_position.y + widget.m_position.height / 2);
		EngineHost.Frames(60);
	}

	/// <summary>
	/// Unlike a prefix match, this needs the whole drawn text to be equal.
	/// </summary>
	static bool Drawn(string text) => EngineHost.LastScreen.Any(r => r.Text == text);

	[Fact]
	public void CoinsAndBoostLevelsSetInTheProfileAreSavedWhenTheAppGoesToTheBackground()
	{
		Boot(NewDir());
		ProfileManager.SetPowerupLevel((int)EPowerUp.REWINDER - 1, 1);
		ProfileManager.SetPowerupLevel((int)EPowerUp.LAYERMULTIPLIER - 1, 2);
		ProfileManager.SetCurrency(175);
		// Only a pause is sent, so the values must have been saved when the app went to the
		// background; an unset boost still reads 0.
		Restart(false);
		Assert.Equal(175, ProfileManager.GetCurrency());
		Assert.Equal(1, ProfileManager.GetPowerupLevel((int)EPowerUp.REWINDER - 1));
		Assert.Equal(2, ProfileManager.GetPowerupLevel((int)EPowerUp.LAYERMULTIPLIER - 1));
		Assert.Equal(0, ProfileManager.GetPowerupLevel((int)EPowerUp.TIMEBOOST - 1));
	}

	[Fact]
	public void ClassicHighScoreGoesInOrderAndALowerOneAfterAFullTableDoesNot()
	{
		Begin();
		EProfileLeaderboard board = EProfileLeaderboard.CLASSIC;
		// A height of 25 lands third, after 30 and 27, and the table stays at ten entries.
		Assert.Equal(4, ProfileManager.IsHighScore(board, 25, 6.5f));
		ProfileManager.SubmitScore(board, "Ann", 25, 6.5f);
		Assert.Equal(new[] { 30, 27, 25, 24, 21, 18, 15, 12, 9, 6 }, Scores(board));
		Assert.Equal("Ann", ProfileManager.GetLocalLeaderboardItemName(board, 2));
		Assert.Equal("Ann", ProfileManager.GetBestNameForLeaderboard(board));

		// A score of 5 in a full table is no high score, and submitting it leaves the table
		// unchanged.
		Assert.Equal(0, ProfileManager.IsHighScore(board, 5, 1f));
		ProfileManager.SubmitScore(board, "Bob", 5, 1f);
		Assert.Equal(new[] { 30, 27, 25, 24, 21, 18, 15, 12, 9, 6 }, Scores(board));
	}

	static int[] Scores(EProfileLeaderboard board)
	{
		// The array length is the board's entry count, ten for both tables here.
		int[] s = new int[ProfileManager.GetLocalLeaderboardEntryCount()];
		for (int i = 0; i < s.Length; i++)
			s[i] = ProfileManager.GetLocalLeaderboardItemScore(board, i);
		return s;
	}

	[Fact]
	public void HighScoreKindAndPlaceFollowScoreThenTime()
	{
		Begin();
		EProfileLeaderboard board = EProfileLeaderboard.ARCADE;
		Assert.Equal(1, ProfileManager.IsHighScore(board, 1500, 0));		// first score, below the table: personal best only
		ProfileManager.SubmitScore(board, "Cy", 1500, 0);
		Assert.Equal(4, ProfileManager.IsHighScore(board, 30000, 0));
		ProfileManager.SubmitScore(board, "Cy", 30000, 0);			// top place
		Assert.Equal(2, ProfileManager.IsHighScore(board, 5000, 0));		// in the table, below the personal best
		ProfileManager.SubmitScore(board, "Cy", 5000, 0);			// last place
		Assert.Equal(new[] { 30000, 20000, 18000, 16000, 14000, 12000, 10000, 8000, 6000, 5000 }, Scores(board));

		board = EProfileLeaderboard.CLASSIC;
		// Equal heights are ordered by time, so the shorter time goes first.
		ProfileManager.SubmitScore(board, "Di", 27, 5f);			// same height as the default 27 in less time: before it
		ProfileManager.SubmitScore(board, "Ed", 27, 9f);			// in more time: after it
		Assert.Equal(new[] { "---", "Di", "---", "Ed" }, new[] { 0, 1, 2, 3 }.Select(i => ProfileManager.GetLocalLeaderboardItemName(board, i)));
	}

	[Fact]
	public void ACollapseMilestoneEarnedInPlayShowsAsEarnedOnTheAchievementsGrid()
	{
		FlowTests.Play(t =>
		{
			t.SetGameModeClassic();
			// The tracker starts at 14, so the collapse at game over is the fifteenth and
			// completes Lumberjack.
			ProfileManager.SetTrackerValue(EProfileTrackers.COLLAPSED_TOWER, 14);
		});
		FlowTests.DropToGameOver();						// the 15th collapse
		Assert.Equal(1, ProfileManager.GetAchievementProgress(EProfileAchievement.LUMBERJACK));
		FlowTests.TapDrawn("Quit");
		EngineHost.Frames(150);							// the popup shows and goes
		// Taps through the options screen, the main menu and the leaderboard screen to reach the
		// achievements grid.
		Tap(Menu<GUIEvironmentGameOptionsScript>().buttons[0]);
		Tap(Menu<GUIMainMenuScript>().buttons[4]);
		Tap(Menu<GUILeaderboadScript>().buttons[1]);
		GUIAchievementsScript grid = Menu<GUIAchievementsScript>();
		Assert.True(grid.achivementAcquired[0]);
		Assert.False(grid.achivementAcquired[1]);
		Tap(grid.achivementButtons[0]);
		Assert.True(Drawn("Lumberjack"));
		Assert.True(Drawn("You collapsed the tower 15 times."));
		// Every one of the 28 badges must have a texture loaded, earned or not.
		for (int i = 0; i < 28; i++)
			Assert.True(grid.achievement_texture[i] != null, "badge " + i);
	}

	[Fact]
	public void AScoreSubmittedAndABadgeEarnedReachTheGameNetwork()
	{
		Boot(NewDir());		// the boot registers the boards and badges and signs in
		ProfileManager.SubmitScore(EProfileLeaderboard.ARCADE, "Ann", 9000, 2f);
		StatLog.TriggerGotAchievement(EProfileAchievement.FRIENDS_IN_HIGH_PLACES);
		string log = File.ReadAllText(Path.Combine(EngineHost.Settings["dataDir"], "phone.log"));
		Assert.Contains("game center score 9000 submitted to board 1", log);
		Assert.Contains("game center achievement 25 submitted at 100%", log);	// Friends in High Places, the 26th badge
	}

	[Fact]
	public void LocalBoardAchievementsNeedRealEntriesOnBothBoards()
	{
		Begin();
		ProfileManager.SubmitScore(EProfileLeaderboard.CLASSIC, "Fay", 22, 4f);
		// An entry on the classic board alone does not earn Record Breaker; it is awarded after
		// the arcade board also gets a real entry.
		StatLog.LogStat(EStatItem.GOT_LOCAL_LEADERBOARD_ENTRY, 0);
		Assert.Equal(0, ProfileManager.GetAchievementProgress(EProfileAchievement.RECORD_BREAKER));
		ProfileManager.SubmitScore(EProfileLeaderboard.ARCADE, "Fay", 19000, 0);
		StatLog.LogStat(EStatItem.GOT_LOCAL_LEADERBOARD_ENTRY, 0);
		Assert.Equal(1, ProfileManager.GetAchievementProgress(EProfileAchievement.RECORD_BREAKER));
		Assert.Equal(0, ProfileManager.GetAchievementProgress(EProfileAchievement.VICTORIOUS));
	}

	[Fact]
	public void AnAccountNameTypedAsSpacesComesBackEmptyAfterARestart()
	{
		Boot(NewDir());
		GUIOptionsScript options = AccountPage();
		Tap(options.accountSettingOptions[0]);
		// Five spaces are typed into the account name field, and after the restart both the field
		// and the display name read empty.
		EngineHost.TypeText("     ");
		EngineHost.Frames(2);
		Tap(options.optionsBackButton);
		Restart();
		Assert.Equal(string.Empty, AccountPage().accountSettingOptions[0].GetText());
		Assert.Equal(string.Empty, ProfileManager.GetOnlineUserName_Display());
	}

	static GUIOptionsScript AccountPage()
	{
		// Opens the options from the main menu, then its third page, the account settings.
		Tap(Menu<GUIMainMenuScript>().buttons[5]);
		GUIOptionsScript options = Menu<GUIOptionsScript>();
		Tap(options.optionScreenButtons[2].button);
		return options;
	}

	[Fact]
	public void AHighScoreReachesTheLeaderboardHostOnlyWithSubmitHiScoresOn()
	{
		EngineHost.Settings["server"] = GameServerHost.Start();
		EngineHost.Init();
		Begin();
		// With reporting off the arcade score is kept locally only, so the server holds just the
		// classic score submitted afterwards.
		ProfileManager.SetReportOnlineScores(false);
		ProfileManager.SubmitScore(EProfileLeaderboard.ARCADE, "Ann", 9000, 2f);
		ProfileManager.SetReportOnlineScores(true);
		ProfileManager.SubmitScore(EProfileLeaderboard.CLASSIC, "Ann", 25, 6.5f);
		// One frame lets the post be made before the store is read.
		EngineHost.Frame();
		lock (Store.Lock)
		{
			Score posted = Assert.Single(Store.Data.Scores);
			Assert.Equal(("classic", "Ann", 25), (posted.Type, posted.Name, posted.Value));
		}
	}

	[Fact]
	public void ARewardLinkTheGameIsOpenedWithAddsItsCoinsOnTheMainMenu()
	{
		// The game starts as if opened with this link, and by the main menu the link's 70 coins
		// are in the profile.
		EngineHost.Settings["openUrl"] = "nm-fennoro://Reward/70";
		Boot(NewDir());
		Assert.Equal(70, ProfileManager.GetCurrency());
	}

	[Fact]
	public void AWaitingWeeklyRewardPushViewedOnTheMainMenuAddsItsCoinsOnce()
	{
		EngineHost.Settings["push"] = "WEEKLYREWARD50";
		Boot(NewDir());
		Assert.Contains("push alert WEEKLYREWARD50", File.ReadAllLines(Path.Combine(EngineHost.Settings["dataDir"], "phone.log")));
		Assert.Equal(50, ProfileManager.GetCurrency());
		// Viewing the push clears it, so thirty more frames add no coins a second time.
		Assert.Equal(0, PNSPlugin.PN_GetPushNotificationCount());
		EngineHost.Frames(30);
		Assert.Equal(50, ProfileManager.GetCurrency());
	}
}
