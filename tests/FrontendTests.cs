/*
 * Drives the front-end menus end to end. Each test boots a fresh profile, reaches a screen by
 * tapping the centres of real widgets, and checks both the widgets' state and what
 * EngineHost.LastScreen recorded as drawn. Get and Task look components up by game object name on
 * every call. So a screen that has ended reads as null, and the next screen's script is found
 * without holding references. OpenEnvironmentScreen, OpenBoostShop and OpenSettingsPage chain Boot
 * and taps, so every test starts from the main menu. The frame counts after taps let animations
 * finish before anything is asserted.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class FrontendTests : GameTest
{
	// Starts the game as the phone does and runs until the main menu is up (first-run hint already seen
	// unless firstRun).
	static MenuControllerScript Boot(bool firstRun = false)
	{
		ProfileTests.Boot(NewDir(), firstRun);
		// Only the menu controller is returned, for tests that define popups on it directly. Other
		// screen scripts are fetched later with Get, since they change as the user navigates.
		return Get<MenuControllerScript>();
	}

	/// <summary>
	/// The ?. makes this null when no MenuController object exists, and a missing component is null
	/// too. Tests rely on that to assert a screen script is gone after navigation. Each call
	/// searches afresh, so the result always reflects the current screen.
	/// </summary>
	static T Get<T>() where T : Component => (T)GameObject.Find("MenuController")?.GetComponent(typeof(T));
	/// <summary>
	/// The task manager holds the current UI stage and the back stack that the tests read, push and
	/// pop.
	/// </summary>
	static TaskManagerScript Task => (TaskManagerScript)GameObject.Find("ApplicationController").GetComponent(typeof(TaskManagerScript));

	// A tap on the middle of a widget's touch rect, then time for the screen to react and animate.
	static void Tap(UIObject widget, int frames = 60)
	{
		// The tap lands at x + width/2, y + height/2 of m_position, so a rect at (100, 300) sized
		// 200 by 40 is tapped at (200, 320). The default 60 frames covers slide-in animations.
		// Callers pass fewer when the next step must come before anything animates, such as typing
		// into a just-focused field.
		EngineHost.Tap(widget.m_position.x + widget.m_position.width / 2, widget.m_position.y + widget.m_position.height / 2);
		EngineHost.Frames(frames);
	}

	/// <summary>
	/// This is an exact match on the recorded text, which holds either a label or a texture name,
	/// so the start of a longer message does not count.
	/// </summary>
	static bool Drawn(string textOrTexture) => EngineHost.LastScreen.Any(r => r.Text == textOrTexture);

	[Fact]
	public void PopupShowsTheTableTextOfItsMessageType()
	{
		MenuControllerScript menu = Boot();
		foreach (var (type, text) in new[] {
			(PopupMessageType.INVALID_PASSWORD, "Your details are already linked to a different device."),
			(PopupMessageType.GETTING_FACEBOOK_DETAILS, "Retrieving Facebook details...") })
		{
			// The popup's text is the PopupMessageString entry for the type's value, so both
			// listed types must come out with their table strings.
			menu.DefinePopup(type, null, PopupType.OKAY, PopupSize.SMALL);
			Assert.Equal(text, menu.popupMessage.m_text);
		}
		// There is one table entry per enum value, so every message type has a text to show.
		Assert.Equal(MenuControllerScript.PopupMessageString.Length, Enum.GetValues(typeof(PopupMessageType)).Length);
	}

	// The phone held upright (the stand-in's tilt) moves the light above the screen's middle.
	[Fact]
	public void MainMenuDrawsTheTiltLightOverTheWood()
	{
		Boot();
		// Single fails if the light mesh is drawn zero times or several times. Its rect centre
		// must sit more than 100 pixels above the screen's middle, where above means a smaller y.
		DrawRecord light = EngineHost.LastScreen.Single(r => r.Kind == "mesh" && r.Text == "woodbg 1");
		Assert.True(light.Rect.y + light.Rect.height / 2 < Screen.height / 2 - 100);
	}

	[Fact]
	public void MoreGamesButtonOpensTheCrossSellAndStaysOnTheMainMenu()
	{
		Boot();
		// buttons[6] is the more-games button. The cross-sell leaves only a line in phone.log in
		// the data directory, while the stage stays MainMenu and the main menu script stays alive.
		Tap(Get<GUIMainMenuScript>().buttons[6]);
		Assert.Equal(UIStage.MainMenu, Task.currentUIStage);
		Assert.NotNull(Get<GUIMainMenuScript>());
		Assert.Contains("cross-sell opened", File.ReadAllText(Path.Combine(EngineHost.Settings["dataDir"], "phone.log")));
	}

	[Fact]
	public void FirstRunHintIsAnOkPopupThatClosesOnOk()
	{
		MenuControllerScript menu = Boot(firstRun: true);
		// firstRun leaves the hint unseen, so the boot ends with the classic-mode suggestion
		// already up.
		Assert.True(menu.GetDisplayPopup());
		string hint = MenuControllerScript.PopupMessageString[(int)PopupMessageType.SUGGESTION_TRY_CLASSIC_MODE];
		Assert.True(Drawn(hint));
		Tap(menu.popupOKButton);
		Assert.False(menu.GetDisplayPopup());
		Assert.False(Drawn(hint));
		// Closing the hint records in the profile that the game has run before.
		Assert.True(ProfileManager.GetHasRunFennoroBefore());
	}

	[Fact]
	public void YesNoPopupClosesOnNo()
	{
		MenuControllerScript menu = Boot();
		menu.DefinePopup(PopupMessageType.SUGGESTION_TRY_ONLINE_MODE, null, PopupType.YES_NO, PopupSize.SMALL);
		// DefinePopup is called directly, so frames must pass before LastScreen holds the popup's
		// labels.
		EngineHost.Frames(5);
		Assert.True(Drawn("Accept") && Drawn("Decline"));
		Tap(menu.popupNoButton);
		Assert.False(menu.GetDisplayPopup());
		// Answering No leaves the online tracker at 1 and the main menu in place.
		Assert.Equal(1, ProfileManager.GetTrackerValue(EProfileTrackers.RAN_FENNORO_ONLINE));
		Assert.Equal(UIStage.MainMenu, Task.currentUIStage);
	}

	[Fact]
	public void QuitButtonAsksFirstAndNoKeepsTheMainMenu()
	{
		MenuControllerScript menu = Boot();
		GUIMainMenuScript mainMenu = Get<GUIMainMenuScript>();
		mainMenu.buttons[7].m_enabled = true; // as on the desktop screen size, the only one that shows it
		Tap(mainMenu.buttons[7]);
		// The quit button does not quit straight away. It raises the are-you-sure popup, and No
		// must leave the main menu as it was.
		Assert.True(Drawn(MenuControllerScript.PopupMessageString[(int)PopupMessageType.QUIT_ARE_YOU_SURE]));
		Tap(menu.popupNoButton);
		Assert.False(menu.GetDisplayPopup());
		Assert.Equal(UIStage.MainMenu, Task.currentUIStage);
	}

	/// <summary>
	/// The tests pass 1 for classic, 2 for arcade and 3 for pass-and-play, and all of them land on
	/// the same environment options script.
	/// </summary>
	static GUIEvironmentGameOptionsScript OpenEnvironmentScreen(int mainMenuButton)
	{
		Boot();
		Tap(Get<GUIMainMenuScript>().buttons[mainMenuButton]);
		return Get<GUIEvironmentGameOptionsScript>();
	}

	[Fact]
	public void ClassicEnvironmentScreenShowsTheLockedPatioWithoutPlayAndGoesBack()
	{
		GUIEvironmentGameOptionsScript env = OpenEnvironmentScreen(1);
		// Environment index 0 is unlocked: its image and Play are drawn with no padlock.
		Assert.True(Drawn("EnviroA_image") && Drawn("Button_Play") && !Drawn("padlock"));
		Tap(env.environmentSelect.m_forwardButton);
		Assert.Equal(1, env.environmentSelect.GetEnvironmentIndex());
		// Index 1 is locked, so it shows a padlock and an unlock-message texture in place of Play.
		Assert.True(Drawn("EnviroB_image") && Drawn("padlock") && Drawn("Build_24_Layers"));
		Assert.False(Drawn("Button_Play"));
		// With no Play drawn, tapping buttons[1] does nothing and the stage stays on
		// EnvironmentOptions.
		Tap(env.buttons[1]);
		Assert.Equal(UIStage.EnvironmentOptions, Task.currentUIStage);
		Tap(env.environmentSelect.m_backButton);
		Assert.Equal(0, env.environmentSelect.GetEnvironmentIndex());
		// buttons[0] is back, which must return to a live main menu.
		Tap(env.buttons[0]);
		Assert.Equal(UIStage.MainMenu, Task.currentUIStage);
		Assert.NotNull(Get<GUIMainMenuScript>());
	}

	[Fact]
	public void EnvironmentSelectorMovesItsNameLockAndUnlockMessageWithTheImage()
	{
		GUIEvironmentGameOptionsScript env = OpenEnvironmentScreen(1);
		Tap(env.environmentSelect.m_forwardButton);
		string[] parts = { "EnviroB_image", "Patio", "padlock", "Build_24_Layers" };
		// Last picks each part's most recent draw. After the move by (0, -40), each of the four
		// parts must sit 40 pixels higher to three decimal places, so an image at y = 250 ends at
		// 210.
		float[] before = parts.Select(p => EngineHost.LastScreen.Last(r => r.Text == p).Rect.y).ToArray();
		env.environmentSelect.Move(new Vector2(0, -40));
		EngineHost.Frames(2);
		for (int i = 0; i < parts.Length; i++)
			Assert.Equal(before[i] - 40, EngineHost.LastScreen.Last(r => r.Text == parts[i]).Rect.y, 3);
	}

	[Fact]
	public void ArcadeEnvironmentScreenPlayOpensTheBoostShop()
	{
		GUIEvironmentGameOptionsScript env = OpenEnvironmentScreen(2);
		// In arcade mode Play leads to the boost shop rather than into a game.
		Tap(env.buttons[1]);
		Assert.Equal(UIStage.ArcadePowerUp, Task.currentUIStage);
		Assert.NotNull(Get<GUIPowerUpScript>());
	}

	[Fact]
	public void PassAndPlayAddsRemovesAndNamesPlayersThenPlays()
	{
		GUIEvironmentGameOptionsScript env = OpenEnvironmentScreen(3);
		// Pass-and-play starts with two players, and buttons[5] cannot go below that. Three
		// presses of buttons[4] from two end at four, so four is the cap and the third press is
		// refused.
		Assert.Equal(2, env.playersInformation.GetNumberPlayers());
		Tap(env.buttons[5]);
		Assert.Equal(2, env.playersInformation.GetNumberPlayers());
		Tap(env.buttons[4]);
		Tap(env.buttons[4]);
		Tap(env.buttons[4]);
		Assert.Equal(4, env.playersInformation.GetNumberPlayers());
		Tap(env.buttons[5]);
		Assert.Equal(3, env.playersInformation.GetNumberPlayers());
		Tap(env.pnpNameTextFields[2], 2);
		EngineHost.TypeText("Ann");
		EngineHost.Frames(2);
		Tap(env.buttons[1], 2);
		// Starting a game takes a varying number of frames, so up to 30 are run until the stage
		// reaches Idle.
		for (int i = 0; i < 30 && Task.currentUIStage != UIStage.Idle; i++) EngineHost.Frame();
		Assert.Equal(UIStage.Idle, Task.currentUIStage);
		Assert.Equal(3, Task.GetNumberPlayers());
		// Players are indexed from zero, so index 2 is the third player, whose field took the
		// typed name.
		Assert.Equal("Ann", Task.GetPlayerName(2));
		EngineHost.Frames(2);
		// Two more frames let the scene change finish before the loaded level is checked.
		Assert.NotEqual(Scenes.FrontEnd, Application.loadedLevel);
	}

	static GUIPowerUpScript OpenBoostShop(int coins)
	{
		GUIEvironmentGameOptionsScript env = OpenEnvironmentScreen(2);
		// Currency is set after the environment screen opens and before Play, so the shop is built
		// with this amount.
		ProfileManager.SetCurrency(coins);
		Tap(env.buttons[1]);
		return Get<GUIPowerUpScript>();
	}

	[Fact]
	public void BoostShopBuysRefundsGreysWhatItCannotAffordAndSavesOnBack()
	{
		GUIPowerUpScript shop = OpenBoostShop(120);
		// With 120 coins, rewind and double multiplier are marked unaffordable from the start, and
		// the tap on buttons[1] leaves the coins at 120.
		Assert.True(shop.animateCantAffordRewind && shop.animateCantAffordDoubleMultiplier);
		Tap(shop.buttons[1]);
		Assert.Equal(120, shop.userCoins);
		// buttons[4] costs 50 (120 to 70), after which extra time is also unaffordable.
		Tap(shop.buttons[4]);
		Assert.Equal(70, shop.userCoins);
		Assert.True(shop.animateCantAffordExtraTime);
		// A second tap on a bought item refunds it, back to 120.
		Tap(shop.buttons[4]);
		Assert.Equal(120, shop.userCoins);
		// buttons[3] costs 100 (120 to 20).
		Tap(shop.buttons[3]);
		Assert.Equal(20, shop.userCoins);
		// Purchases stay in the shop until back is pressed, so the profile still reads level 0
		// here.
		Assert.Equal(0, ProfileManager.GetPowerupLevel(2));
		Tap(shop.buttons[0]);
		Assert.Equal(UIStage.EnvironmentOptions, Task.currentUIStage);
		// Back writes the remaining 20 coins and the kept purchase (powerup 2) to the profile. The
		// refunded one (powerup 1) stays at 0.
		Assert.Equal(20, ProfileManager.GetCurrency());
		Assert.Equal(1, ProfileManager.GetPowerupLevel(2));
		Assert.Equal(0, ProfileManager.GetPowerupLevel(1));
	}

	[Fact]
	public void BoostShopPlayStartsTheArcadeGame()
	{
		GUIPowerUpScript shop = OpenBoostShop(60);
		// 60 coins minus 50 for buttons[4] leaves 10. buttons[5] starts the game and stores the
		// purchase on the way out.
		Tap(shop.buttons[4], 2);
		Tap(shop.buttons[5], 2);
		for (int i = 0; i < 30 && Task.currentUIStage != UIStage.Idle; i++) EngineHost.Frame();
		Assert.Equal(UIStage.Idle, Task.currentUIStage);
		Assert.Equal(10, ProfileManager.GetCurrency());
		Assert.Equal(1, ProfileManager.GetPowerupLevel(1));
		EngineHost.Frames(2);
		Assert.NotEqual(Scenes.FrontEnd, Application.loadedLevel);
	}

	// Opens settings from the main menu and then the page of the given slip (0 audio, 1 online,
	// 2 account, 3 help, 4 credits).
	static GUIOptionsScript OpenSettingsPage(int slip)
	{
		Boot();
		// buttons[5] of the main menu opens settings.
		Tap(Get<GUIMainMenuScript>().buttons[5]);
		GUIOptionsScript options = Get<GUIOptionsScript>();
		Tap(options.optionScreenButtons[slip].button);
		return options;
	}

	static void DragAcross(Rect r, float fromX, float toX)
	{
		// fromX and toX are fractions of the rect's width, taken along its vertical middle. On a
		// 300-pixel slider at x = 100, 0.9 to 0.1 drags from 370 to 130. Twenty frames let the
		// slider settle.
		EngineHost.Drag(r.x + r.width * fromX, r.y + r.height / 2, r.x + r.width * toX, r.y + r.height / 2);
		EngineHost.Frames(20);
	}

	[Fact]
	public void AudioSlidersSetTheVolumesAndBackReturnsToTheList()
	{
		GUIOptionsScript options = OpenSettingsPage(0);
		Assert.Equal(OptionsScreenType.AUDIO, options.currentScreen);
		float sfx = ProfileManager.GetPrefSFXVolume(), music = ProfileManager.GetPrefAudioVolume();
		DragAcross(options.audioSettingsSFXOption.m_position, 0.9f, 0.1f);
		// The drag must lower the SFX volume by more than 20 points without touching the music
		// volume. The shown label is the new value rounded to a whole percent.
		Assert.True(ProfileManager.GetPrefSFXVolume() < sfx - 20);
		Assert.Equal(music, ProfileManager.GetPrefAudioVolume());
		Assert.True(Drawn(Convert.ToInt32(ProfileManager.GetPrefSFXVolume()) + "%"));
		// Back unwinds one level at a time: first from the audio page to the settings list, then
		// to the main menu.
		Tap(options.optionsBackButton);
		Assert.Equal(OptionsScreenType.NONE, options.currentScreen);
		Tap(options.optionsBackButton);
		Assert.Equal(UIStage.MainMenu, Task.currentUIStage);
	}

	// No screen builds a slider other than 0 to 100, so one over 10 to 20 is built from the audio page's art.
	[Fact]
	public void SliderOverTenToTwentyStartsAtTheLeftEndAndFollowsTheFinger()
	{
		GUIOptionsScript options = OpenSettingsPage(0);
		UISliderObject slider = new UISliderObject(Controls.CreateRect(100, 300, options.sliderBG), 10, 10, 20, options.sliderBG, options.sliderBlock);
		// The thumb is private, so reflection reads m_sliderThumb to check that it starts at the
		// bar's left edge.
		UITextureObject thumb = (UITextureObject)typeof(UISliderObject).GetField("m_sliderThumb", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(slider);
		Assert.Equal(slider.m_position.x, thumb.m_position.x, 3);
		Rect bar = slider.m_position;
		// Sixty updates with the finger held on the bar's middle let the thumb travel there.
		// Halfway along 10 to 20 reads 10 + 0.5 × (20 − 10) = 15, checked to one decimal place.
		for (int i = 0; i < 60; i++)
			slider.Update(new UIInputData { m_pressed = true, m_touching = true, m_position = new Vector3(bar.x + bar.width / 2, thumb.m_position.y + thumb.m_position.height / 2) }, false);
		Assert.Equal(15, slider.GetValue(), 1);
	}

	[Fact]
	public void OnlineOptionsToggleStatsAndScoresAndSignInAndOutOfFacebook()
	{
		GUIOptionsScript options = OpenSettingsPage(1);
		Assert.Equal(OptionsScreenType.ONLINE, options.currentScreen);
		Rect stats = options.onlineOptionsReportStatsSlider.m_position, scores = options.onlineOptionsSubmitHiScoresSlider.m_position;
		// Taps at 80% of each slider's width turn both options off. The later tap at 20% turns
		// stats back on while scores stay off.
		EngineHost.Tap(stats.x + stats.width * 0.8f, stats.y + stats.height / 2);
		EngineHost.Tap(scores.x + scores.width * 0.8f, scores.y + scores.height / 2);
		EngineHost.Frames(10);
		Assert.False(ProfileManager.GetReportStats());
		Assert.False(ProfileManager.GetReportOnlineScores());
		EngineHost.Tap(stats.x + stats.width * 0.2f, stats.y + stats.height / 2);
		EngineHost.Frames(10);
		Assert.True(ProfileManager.GetReportStats());
		Assert.False(ProfileManager.GetReportOnlineScores());
		Assert.True(Drawn("Sign In"));
		// The connect button toggles: the first tap signs in and relabels it Sign Out, and the
		// second signs out again.
		Tap(options.onlineOptionsFacebookConnectButton, 5);
		Assert.Equal(1, SocialLibPlugin.SL_IsLoggedIntoFacebook());
		Assert.True(Drawn("Sign Out"));
		Tap(options.onlineOptionsFacebookConnectButton, 5);
		Assert.Equal(0, SocialLibPlugin.SL_IsLoggedIntoFacebook());
	}

	[Fact]
	public void AccountNameAndEmailAreTypedSavedOnBackAndClearedBySignOut()
	{
		GUIOptionsScript options = OpenSettingsPage(2);
		Assert.Equal(OptionsScreenType.ACCOUNT, options.currentScreen);
		// Two frames after each tap focus the field before typing. The values reach the profile
		// only when back leaves the page.
		Tap(options.accountSettingOptions[0], 2);
		EngineHost.TypeText("AnnB");
		Tap(options.accountSettingOptions[1], 2);
		EngineHost.TypeText("ann@example.com");
		EngineHost.Frames(2);
		Tap(options.optionsBackButton);
		Assert.Equal(OptionsScreenType.NONE, options.currentScreen);
		Assert.Equal("AnnB", ProfileManager.GetOnlineUserName_Display());
		Assert.Equal("ann@example.com", ProfileManager.GetOnlineEmail());
		// Reopening the account page refills the name field from the profile.
		Tap(options.optionScreenButtons[2].button);
		Assert.Equal("AnnB", options.accountSettingOptions[0].GetText());
		// Sign out empties the field and clears both the online name and the e-mail in the
		// profile.
		Tap(options.accountSettingsSignOutButton);
		Assert.Equal("", options.accountSettingOptions[0].GetText());
		Assert.True(string.IsNullOrEmpty(ProfileManager.GetOnlineUserName()));
		Assert.True(string.IsNullOrEmpty(ProfileManager.GetOnlineEmail()));
	}

	[Fact]
	public void HelpOpensEachPageAndBackLeadsToTheHelpMenu()
	{
		GUIOptionsScript options = OpenSettingsPage(3);
		Assert.Equal(OptionsScreenType.HELP, options.currentScreen);
		// The help page replaces the settings list with its own seven buttons, so
		// optionScreenButtons[1] now opens classic help.
		Assert.Equal(7, options.numOptionScreenButtons);
		Tap(options.optionScreenButtons[1].button);
		Assert.Equal(OptionsScreenType.CLASSIC_HELP, options.helpScreenType);
		Assert.True(Drawn("Help_Classic"));
		// Back inside help first returns to the help menu (helpScreenType back to HELP). Only a
		// second back leaves for the settings list.
		Tap(options.optionsBackButton);
		Assert.Equal(OptionsScreenType.HELP, options.helpScreenType);
		Assert.False(Drawn("Help_Classic"));
		Tap(options.optionsBackButton);
		Assert.Equal(OptionsScreenType.NONE, options.currentScreen);
	}

	[Fact]
	public void CreditsListTheCreditsFileAndScrollWhenDragged()
	{
		GUIOptionsScript options = OpenSettingsPage(4);
		Assert.Equal(OptionsScreenType.CREDITS, options.currentScreen);
		Assert.True(Drawn("Credits") && Drawn("Thank you for playing"));
		float top = options.creditsList.items[0].m_position.y;
		// Dragging 400 pixels upward at x = 320 and waiting nine frames must move the first credit
		// line up by more than 100.
		EngineHost.Drag(320, 700, 320, 300);
		EngineHost.Frames(9);
		Assert.True(options.creditsList.items[0].m_position.y < top - 100);
	}

	[Fact]
	public void FriendsBrowserWithNoFriendsStaysOnItsPageOnPrevious()
	{
		Boot();
		// The browser is built directly with no friends loaded, and the first empty-input Update
		// draws page 0.
		FacebookFriendsBrowser browser = new FacebookFriendsBrowser(false, string.Empty);
		browser.Update(new UIInputData());
		string page = browser.pPageText.GetText();
		Rect prev = browser.pPrevButton.m_position;
		// A release over Prev's centre counts as a tap. On page 0 it must leave both the page and
		// its label unchanged.
		browser.Update(new UIInputData { m_released = true, m_position = new Vector3(prev.x + prev.width / 2, prev.y + prev.height / 2, 0) });
		browser.Update(new UIInputData());
		Assert.Equal(0, browser.GetPage());
		Assert.Equal(page, browser.pPageText.GetText());
	}

	[Fact]
	public void HighScoresSwitchTabsAndModesAndGoBack()
	{
		Boot();
		Tap(Get<GUIMainMenuScript>().buttons[4]);
		GUILeaderboadScript scores = Get<GUILeaderboadScript>();
		// The high scores screen opens on arcade and global.
		Assert.Equal(LeaderboardGameMode.ARCADE, scores.leaderboard.GetLeaderboardGameMode());
		Assert.Equal(LeaderboardType.GLOBAL, scores.leaderboard.GetLeaderboardType());
		// buttons[8], [7] and [6] pick local, weekly and global. buttons[3] and [2] switch between
		// classic and arcade, and choosing classic also stores it as the last viewed leaderboard
		// in the task manager.
		Tap(scores.buttons[8]);
		Assert.Equal(LeaderboardType.LOCAL, scores.leaderboard.GetLeaderboardType());
		Tap(scores.buttons[7]);
		Assert.Equal(LeaderboardType.WEEKLY, scores.leaderboard.GetLeaderboardType());
		Tap(scores.buttons[6]);
		Assert.Equal(LeaderboardType.GLOBAL, scores.leaderboard.GetLeaderboardType());
		Tap(scores.buttons[3]);
		Assert.Equal(LeaderboardGameMode.CLASSIC, scores.leaderboard.GetLeaderboardGameMode());
		Assert.Equal(LeaderboardViewMode.VIEW_CLASSIC, Task.GetLastViewedLeaderboard());
		Tap(scores.buttons[2]);
		Assert.Equal(LeaderboardGameMode.ARCADE, scores.leaderboard.GetLeaderboardGameMode());
		Tap(scores.buttons[0]);
		Assert.Equal(UIStage.MainMenu, Task.currentUIStage);
	}

	// The high scores' lower paper has no top; no screen resizes such a paper, so one is resized here.
	[Fact]
	public void PaperWithoutATopResizesToItsNewMiddleSectionsAndBottom()
	{
		Boot();
		UIPaperObject paper = new UIPaperObject(new Rect(26, 188, 590, 60), 2, 0, Task.paperTop, Task.paperMiddle, Task.paperBottom, false);
		// ReSize with a null top and three middle sections gives a total height of (3 × middle +
		// bottom) × uiScaleFactor.y. With a 40-pixel middle, a 20-pixel bottom and scale 1, that
		// is 140.
		paper.ReSize(null, Task.paperMiddle, Task.paperBottom, 3);
		Assert.Equal((3 * Task.paperMiddle.height + Task.paperBottom.height) * Controls.uiScaleFactor.y, paper.GetTotalHeight(), 3);
	}

	[Fact]
	public void AchievementsShowTheBadgesAndOneBadgesDetail()
	{
		Boot();
		Tap(Get<GUIMainMenuScript>().buttons[4]);
		// buttons[1] on the high scores screen opens achievements.
		Tap(Get<GUILeaderboadScript>().buttons[1]);
		Assert.Equal(UIStage.Achievements, Task.currentUIStage);
		GUIAchievementsScript achievements = Get<GUIAchievementsScript>();
		// There are 28 badge buttons, and badge 4's title is not drawn until its button is tapped.
		Assert.Equal(28, achievements.achivementButtons.Length);
		string title = ProfileManager.GetAchievementTitle((EProfileAchievement)4);
		Assert.False(Drawn(title));
		Tap(achievements.achivementButtons[4]);
		Assert.True(achievements.displayingPopup);
		Assert.True(Drawn(title));
		Assert.True(Drawn(ProfileManager.GetAchievementDescription((EProfileAchievement)4, false)));
		// A tap at (320, 100) closes the detail popup. Back then returns to the leaderboard
		// options stage.
		EngineHost.Tap(320, 100);
		EngineHost.Frames(5);
		Assert.False(achievements.displayingPopup);
		Tap(achievements.backButton);
		Assert.Equal(UIStage.LeaderBoardOptions, Task.currentUIStage);
	}

	[Fact]
	public void LaunchScreenShowsTheLogoThenTheMainMenuWithNothingToGoBackTo()
	{
		MenuControllerScript menu = Boot();
		// Ending the main menu first leaves the launch screen alone on screen.
		Get<GUIMainMenuScript>().EndScene();
		menu.NavigateToUIStage(UIStage.Launch);
		EngineHost.Frames(2);
		Assert.NotNull(Get<GUILaunchScript>());
		Assert.True(Drawn("Fennoro_logoFE") && !Drawn("Button_Classic"));
		EngineHost.Frames(40);
		// Within 40 frames the launch screen removes itself and the main menu comes up as the base
		// stage. Popping yields Invalid, so there is nothing to go back to.
		Assert.Null(Get<GUILaunchScript>());
		Assert.Equal(UIStage.MainMenu, Task.currentUIStage);
		Assert.Equal(UIStage.Invalid, Task.PopUIStage());
		Assert.True(Drawn("Button_Classic"));
	}

	[Fact]
	public void BackStackKeepsTenScreensAndRefusesAnEleventh()
	{
		Boot();
		// Eleven pushes alternate between two stages, and i = 10 pushes EnvironmentOptions. That
		// eleventh push is refused, so the current stage is still LeaderBoardOptions from i = 9,
		// and ten pops return entries before Invalid, leaving MainMenu.
		for (int i = 0; i < 11; i++)
			Task.PushUIStage(i % 2 == 0 ? UIStage.EnvironmentOptions : UIStage.LeaderBoardOptions);
		Assert.Equal(UIStage.LeaderBoardOptions, Task.currentUIStage);
		int entries = 0;
		while (Task.PopUIStage() != UIStage.Invalid) entries++;
		Assert.Equal(10, entries);
		Assert.Equal(UIStage.MainMenu, Task.currentUIStage);
	}
}
