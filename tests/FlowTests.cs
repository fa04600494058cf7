/*
 * End-to-end tests that boot the game, go through the menu steps into a game and then play it with
 * EngineHost's simulated frames, taps, drags, keys and typed text. They check game phases, tower
 * layers, HUD state, profile values and the phone.log in the data directory. Play, and
 * BeginFromTheLoadingCard after it, fill the static fields that every helper reads, so each test
 * calls Play first. Pull, Carry and Move turn brick world positions into screen points through
 * Camera.main, and Overview fixes the camera before the points are taken. Until runs frames until
 * a condition holds or a frame budget is spent, then asserts the condition.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class FlowTests : GameTest
{
	/// <summary>
	/// These hold the current game's objects only after Play or BeginFromTheLoadingCard has run;
	/// they are static and shared by every helper below.
	/// </summary>
	static TaskManagerScript task;
	static GameObject control;
	static GameFlow flow;
	static TowerSetUp tower;

	// From the menus: the loading card loads the game scene and a tap on it begins the game; the intro
	// builds the tower and play starts.
	internal static void Play(System.Action<TaskManagerScript> mode, bool tutorialDone = true)
	{
		// Boots into the directory NewDir gives, so no profile or score is carried over from
		// another test.
		ProfileTests.Boot(NewDir());
		Assert.True((bool)GameObject.Find("MenuController"));
		task = (TaskManagerScript)GameObject.Find("ApplicationController").GetComponent(typeof(TaskManagerScript));
		// What the menus do: the mode, then PLAY on the environment screen.
		ProfileManager.SetCompletedTutorial(tutorialDone);
		// Runs after SetCompletedTutorial, so a mode callback can also change the profile, for
		// example by submitting scores to the local table.
		mode(task);
		// The two stages are pushed in the order the menus leave them, and only then is the
		// coroutine started that loads the game scene.
		task.PushUIStage(UIStage.EnvironmentOptions);
		task.PushUIStage(UIStage.Idle);
		task.StartCoroutine(task.StartTutorialScene());
		BeginFromTheLoadingCard();
	}

	static void BeginFromTheLoadingCard()
	{
		// Up to 60 frames are allowed for the game scene's control object to appear, and up to 20
		// more are allowed for the task manager to report the scene as loaded.
		Until(() => (bool)GameObject.Find("GameControlObj"), 60);
		control = GameObject.Find("GameControlObj");
		flow = (GameFlow)control.GetComponent(typeof(GameFlow));
		tower = (TowerSetUp)control.GetComponent(typeof(TowerSetUp));
		for (int i = 0; i < 20 && !task.gameSceneLoaded; i++) EngineHost.Frame();
		Assert.True(task.gameSceneLoaded);
		Assert.Equal(GamePhases.iIDLE, flow.GetGamePhase());
		// A tap in the middle of the loading card starts the intro; until then the game stays in
		// iIDLE.
		EngineHost.Tap(320, 480);
		Until(() => flow.GetGamePhase() == GamePhases.iINTRO, 5);
		// 54 bricks make 18 layers of 3, which matches the height of 18 that the classic test
		// asserts.
		Assert.Equal(54, tower.BrickGetCount());
		EngineHost.Frame();
		// The frame after the intro starts draws the "ready" text, and the intro is then given up
		// to 40 frames to finish.
		Assert.Contains(EngineHost.LastScreen, r => r.Text == "ready");
		Until(() => flow.GetGamePhase() != GamePhases.iINTRO, 40);
	}

	/// <summary>
	/// The condition is tested before each frame, so a condition that already holds costs no
	/// frames; if it is still false when the budget runs out, the final assertion fails.
	/// </summary>
	static void Until(System.Func<bool> done, int frames)
	{
		for (int i = 0; i < frames && !done(); i++) EngineHost.Frame();
		Assert.True(done());
	}

	// Where the brick shows: the middle of its face toward the camera, a little below its centre line.
	static Vector3 Face(BrickData brick)
	{
		Vector3 toCam = Camera.main.transform.position - brick.obj.transform.position;
		// Zeroing y keeps the 0.45 step horizontal, so the point stays on the side face at any
		// pitch; with the camera straight above, normalized gives zero and only the 0.1 drop is
		// applied.
		toCam.y = 0;
		return Screen2(brick.obj.transform.position + toCam.normalized * 0.45f - Vector3.up * 0.1f);
	}

	static Vector3 Screen2(Vector3 world)
	{
		Vector3 s = Camera.main.WorldToScreenPoint(world);
		// Unity's screen y counts up from the bottom, so it is flipped against Screen.height to
		// match the top-down coordinates that EngineHost.Tap and Drag take; the depth in z is
		// dropped.
		return new Vector3(s.x, Screen.height - s.y, 0);
	}

	// The player turns the view back to the front of the tower, as the intro shows it.
	static void Overview()
	{
		MasterCamera cam = (MasterCamera)Camera.main.GetComponent(typeof(MasterCamera));
		// The fixed distance, focal point, pitch and heading give every test the same view, so the
		// screen points of bricks are the same from run to run.
		cam.camDestDistance = 11f;
		cam.camDestFocalPoint = new Vector3(0, 6, 0);
		cam.camDestPitch = 20f;
		cam.camDestHeading = 225f;
		// The warp jumps to the targets instead of easing toward them, and one frame is run before
		// any point is projected.
		cam.Cam_WarpToTarget();
		cam.camPitch = 20f;
		EngineHost.Frame();
	}

	// Presses the brick and drags it along its length until it is out of its layer.
	static void Pull(BrickData brick)
	{
		Overview();
		// The end point adds the on-screen step from the brick's centre to a point 3.6 units along
		// its right axis, so the drag follows the brick's length as the camera shows it.
		Vector3 from = Face(brick), to = from + Screen2(brick.obj.transform.position + brick.obj.transform.right * 3.6f) - Screen2(brick.obj.transform.position);
		EngineHost.Drag(from.x, from.y, to.x, to.y);
		// The pull counts as done only when the game enters iREPLACE, with up to 40 frames
		// allowed.
		Until(() => flow.GetGamePhase() == GamePhases.iREPLACE, 40);
	}

	// Carries the hovering brick sideways (across the view) by the given distance and lets go; it falls
	// onto what is below.
	static void Carry(float sideways)
	{
		Vector3 p = ((BrickSelect)control.GetComponent(typeof(BrickSelect))).GetSelectedBrickData().obj.transform.position;
		// With the camera facing (0, 0, 1), Cross(up, forward) is (1, 0, 0), the camera's right,
		// so a positive distance moves the brick rightward on screen; normalizing keeps the
		// distance in world units at any pitch.
		Vector3 across = Vector3.Cross(Vector3.up, Camera.main.transform.rotation * Vector3.forward).normalized;
		Vector3 from = Screen2(p), to = Screen2(p + across * sideways);
		EngineHost.Drag(from.x, from.y, to.x, to.y);
	}

	static void Move(int brickId)
	{
		// Carry(0) lets go where the pull left the brick hovering; the two waits then cover the
		// drop and the settling, and they end in whatever phase follows, such as the next turn or
		// the hand-over message in pass and play.
		Pull(tower.newBricks[brickId]);
		Carry(0);
		Until(() => flow.GetGamePhase() == GamePhases.iWAITFORSTABLE, 60);
		Until(() => flow.GetGamePhase() != GamePhases.iWAITFORSTABLE && flow.GetGamePhase() != GamePhases.iMOVEOK, 60);
	}

	/// <summary>
	/// Last picks the most recent record with that text and throws when nothing with that text was
	/// drawn in the last frame.
	/// </summary>
	static DrawRecord Drawn(string name) => EngineHost.LastScreen.Last(r => r.Text == name);

	internal static void TapDrawn(string name)
	{
		Rect r = Drawn(name).Rect;
		// Taps the centre of the drawn rectangle, then runs three frames so the press is handled
		// before the caller checks the result.
		EngineHost.Tap(r.x + r.width / 2, r.y + r.height / 2);
		EngineHost.Frames(3);
	}

	/// <summary>
	/// Reads the private per-element flags of the classic HUD through reflection; the tests use
	/// indices 3 to 5, which show how many bricks sit on the newest top layer.
	/// </summary>
	static bool BrickIcon(int i) => ((bool[])typeof(OSDClassic).GetField("eleStatus", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(OSDManager.classicOSD))[i];

	[Fact]
	public void ClassicGameStartsFromTheLoadingCardWithTheTowerAndTheClock()
	{
		Play(t => t.SetGameModeClassic());
		// Once the intro has ended, a classic game is waiting for the first pull.
		Assert.Equal(GamePhases.iEXTRACT, flow.GetGamePhase());
		Assert.Equal(18, tower.height);
		Assert.NotNull(OSDManager.classicOSD);
		float t0 = GameFlow.gameTimer.GetFloatTotalSeconds();
		EngineHost.Frames(30);
		// Thirty frames move the clock by one second, so each EngineHost frame counts as 1/30 s;
		// the check allows two decimal places.
		Assert.Equal(1f, GameFlow.gameTimer.GetFloatTotalSeconds() - t0, 2);
		Assert.Null(GameObject.Find("TutorialCard"));
	}

	[Fact]
	public void PulledBrickCarriedToTheTopIsAcceptedAndTheNextTurnStarts()
	{
		Play(t => t.SetGameModeClassic());
		BrickData brick = tower.newBricks[32];
		// A tap on the brick's face only selects it (its ID becomes 32); the phase stays iEXTRACT
		// until a drag moves it.
		EngineHost.Tap(Face(brick).x, Face(brick).y);
		EngineHost.Frames(3);
		Assert.Equal(32, ((BrickSelect)control.GetComponent(typeof(BrickSelect))).GetSelectedBrickDataID());
		Assert.Equal(GamePhases.iEXTRACT, flow.GetGamePhase());
		Pull(brick);
		// Row -1 marks a brick that has left the tower.
		Assert.Equal(-1, brick.row);
		// Brick 32 belonged to layer 10 (32 / 3 = 10 with three bricks per layer), so that layer
		// is left with 2.
		Assert.Equal(2, tower.layers[10].brickCount);
		// The move recorder follows the phases: the value of iREPLACE while the brick is carried,
		// 3 once it is dropped, and 0 when the next turn begins.
		Assert.Equal((int)GamePhases.iREPLACE, MoveRecorder.currentMove.phase);
		Carry(0.1f);
		Until(() => flow.GetGamePhase() == GamePhases.iWAITFORSTABLE, 60);
		// Row 18 is the new layer above rows 0 to 17 of the 18-high tower.
		Assert.Equal(18, brick.row);
		Assert.Equal(3, MoveRecorder.currentMove.phase);
		// One brick on the new layer sets only the first of the three flags; the second and third
		// bricks set the others.
		Assert.True(BrickIcon(3) && !BrickIcon(4) && !BrickIcon(5));
		Until(() => flow.GetGamePhase() == GamePhases.iEXTRACT, 60);
		Assert.Equal(0, MoveRecorder.currentMove.phase);
		// Bricks 29 and 26 come from layers 9 and 8. The third placement completes layer 18, which
		// raises the height from 18 to 19.
		Move(29);
		Assert.True(BrickIcon(4) && !BrickIcon(5));
		Move(26);
		Assert.Equal(19, tower.height);
		Assert.True(BrickIcon(3) && BrickIcon(4) && BrickIcon(5));
	}

	[Fact]
	public void BrickDroppedOnTheGroundEndsTheGameOnceAndItsHighScoreIsEnteredUnderTheTypedName()
	{
		Play(t => t.SetGameModeClassic());
		Pull(tower.newBricks[32]);
		// Carried 5 units sideways, the brick misses the tower and falls to the ground, and the
		// game goes through iTOPPLE to the result screen.
		Carry(5);
		Until(() => flow.GetGamePhase() == GamePhases.iTOPPLE, 200);
		Until(() => flow.GetGamePhase() == GamePhases.iDISPLAYGAMERESULT, 120);
		OSDGameOver shown = OSDManager.gameOverOSD;
		Assert.True(shown.enabled);
		// A second game-over call must not rebuild the game-over screen or leave the result phase,
		// which the following checks confirm.
		flow.SetGamePhase_GameOver();
		EngineHost.Frames(5);
		Assert.Same(shown, OSDManager.gameOverOSD);
		Assert.Equal(GamePhases.iDISPLAYGAMERESULT, flow.GetGamePhase());
		Assert.Equal(8, MoveRecorder.currentMove.phase);
		TapDrawn("Quit");
		Assert.NotNull(GameObject.Find("MenuController"));
		// Quitting from the game-over screen returns to the environment screen, whereas quitting
		// from the pause menu returns to the main menu.
		Assert.Equal(UIStage.EnvironmentOptions, task.GetUIStage());
		// The last classic score is 18, the same number as the tower's height, and it appears as
		// the high score shown on the environment screen.
		Assert.Equal(18, task.GetLastClassicGameScore());
		Assert.True(task.GetLastClassicGameTime() > 0);
		Assert.Equal(GamePhases.iIDLE, GameFlow.gamePhase);
		// The environment screen asks for the high score's name; Play enters it and starts the next game.
		EngineHost.Frames(30);
		// The 30 frames before this line let the environment screen draw the high-score prompt
		// with its name field.
		Assert.Contains(EngineHost.LastScreen, r => r.Text == "Hi-score: 18");
		EnterHighScoreName("Zoe");
		TapDrawn("Button_Play");
		// The menu is already showing, so the next game is started from the loading card directly
		// instead of through Play.
		BeginFromTheLoadingCard();
		// This overload of Assert.Single passes only if exactly one of the ten table names equals
		// the typed name.
		Assert.Single(HighScoreNames(), "Zoe");
		// A name of only spaces (typed over the one it shows) is entered under the best name.
		DropToGameOver();
		TapDrawn("Quit");
		EngineHost.Frames(30);
		// The three backspaces erase the name that the field shows, leaving only spaces, and the
		// result is stored under the best name already in the table.
		EnterHighScoreName("\b\b\b   ");
		TapDrawn("Button_Back");
		EngineHost.Frames(30);
		// Two entries with the same name show that the spaces-only entry was stored under the best
		// name and was not discarded.
		Assert.Equal(2, HighScoreNames().Count(n => n == "Zoe"));
	}

	/// <summary>
	/// Reads the names at positions 0 to 9 of the local classic table.
	/// </summary>
	static string[] HighScoreNames() => Enumerable.Range(0, 10).Select(i => ProfileManager.GetLocalLeaderboardItemName(EProfileLeaderboard.CLASSIC, i)).ToArray();

	static void EnterHighScoreName(string name)
	{
		// Uses the last text field drawn; tapping its centre focuses it, and the frames before and
		// after typing let the field take the keystrokes.
		Rect field = EngineHost.LastScreen.Last(r => r.Kind == "field").Rect;
		EngineHost.Tap(field.x + field.width / 2, field.y + field.height / 2);
		EngineHost.Frames(3);
		EngineHost.TypeText(name);
		EngineHost.Frames(3);
	}

	internal static void DropToGameOver()
	{
		Pull(tower.newBricks[32]);
		Carry(5);
		// This waits for the result screen directly, with a larger budget of 320 frames because it
		// also covers the topple.
		Until(() => flow.GetGamePhase() == GamePhases.iDISPLAYGAMERESULT, 320);
	}

	[Fact]
	public void PauseStopsTheClockAndContinueRestartAndQuitWork()
	{
		Play(t => t.SetGameModeClassic());
		// One completed move first, so the later restart has a placed brick and a used clock to
		// reset.
		Move(32);
		// With a brick selected, the HUD's pause button and then Continue keep it; a tap on empty space drops it.
		BrickSelect select = (BrickSelect)control.GetComponent(typeof(BrickSelect));
		Overview();
		EngineHost.Tap(Face(tower.newBricks[29]).x, Face(tower.newBricks[29]).y);
		EngineHost.Frames(3);
		Assert.Equal(29, select.GetSelectedBrickDataID());
		// (576, 40) is where the HUD's pause button is tapped; while paused, 30 frames leave the
		// clock unchanged.
		EngineHost.Tap(576, 40);
		EngineHost.Frames(3);
		Assert.True(flow.IsPaused());
		float t0 = GameFlow.gameTimer.GetFloatTotalSeconds();
		EngineHost.Frames(30);
		Assert.Equal(t0, GameFlow.gameTimer.GetFloatTotalSeconds());
		TapDrawn("Continue");
		Assert.Equal(GamePhases.iEXTRACT, flow.GetGamePhase());
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(29, select.GetSelectedBrickDataID());
		EngineHost.Tap(40, 600);
		EngineHost.Frames(2);
		// After the tap on empty space, the selected ID is -10, the value that means no brick is
		// selected.
		Assert.Equal(-10, select.GetSelectedBrickDataID());
		// Escape opens the same pause menu, and its Restart goes back to the intro.
		EngineHost.Key(KeyCode.Escape);
		EngineHost.Frames(2);
		TapDrawn("Restart");
		Assert.Equal(GamePhases.iINTRO, flow.GetGamePhase());
		Until(() => flow.GetGamePhase() == GamePhases.iEXTRACT, 40);
		// After the restart the top layer is empty again, all three flags are set, and the clock
		// has counted less than 2 s.
		Assert.Equal(0, tower.layers[18].brickCount);
		Assert.True(BrickIcon(3) && BrickIcon(4) && BrickIcon(5));
		Assert.True(GameFlow.gameTimer.GetFloatTotalSeconds() < 2);
		EngineHost.Key(KeyCode.Escape);
		EngineHost.Frames(2);
		TapDrawn("Quit");
		EngineHost.Frames(2);
		Assert.NotNull(GameObject.Find("MenuController"));
		Assert.Equal(UIStage.MainMenu, task.GetUIStage());
	}

	[Fact]
	public void TutorialStepsAdvanceAsEachMoveIsMade()
	{
		Play(t => t.SetGameModeClassic(), false);
		OSDTutorial tutorial = (OSDTutorial)GameObject.Find("OSDCamera").GetComponent(typeof(OSDTutorial));
		Assert.True(flow.IsInTutorial());
		// The tutorial plays its opening stages by itself within 300 frames; the game stays in
		// tutorial mode until stage 3.
		Until(() => tutorial.iCurrentTutorialStage == 3, 300);
		Assert.False(flow.IsInTutorial());
		BrickData brick = tower.newBricks[32];
		EngineHost.Tap(Face(brick).x, Face(brick).y);
		// The next stages advance on the player's actions: stage 4 on the tap, stage 5 on the pull
		// and stage 6 on the drop.
		Until(() => tutorial.iCurrentTutorialStage == 4, 5);
		Pull(brick);
		Until(() => tutorial.iCurrentTutorialStage == 5, 5);
		Carry(0);
		Until(() => tutorial.iCurrentTutorialStage == 6, 60);
		Until(() => flow.GetGamePhase() == GamePhases.iEXTRACT, 60);
		brick = tower.newBricks[29];
		EngineHost.Tap(Face(brick).x, Face(brick).y);
		// After the first full move, tapping the next brick completes the tutorial, which is saved
		// to the profile and removes the tutorial component.
		EngineHost.Frames(4);
		Assert.True(ProfileManager.GetCompletedTutorial());
		Assert.False((bool)GameObject.Find("OSDCamera").GetComponent(typeof(OSDTutorial)));
	}

	[Fact]
	public void ArcadeClockRunsOutToTheGameOverScreenWithCoinsSaved()
	{
		Play(t => t.SetGameModeArcade());
		ArcadeScript arcade = (ArcadeScript)control.GetComponent(typeof(ArcadeScript));
		Assert.True(arcade.enabled);
		Pull(tower.newBricks[32]);
		Assert.True(arcade.GetPlayerScore() > 0);
		// With the clock set this way, the countdown reaches 0:00 and the result screen comes up
		// within 60 frames.
		arcade.SetArcadeClock(0, 1);
		Until(() => flow.GetGamePhase() == GamePhases.iDISPLAYGAMERESULT, 60);
		Assert.Equal("0:00", GameFlow.gameTimer.GetString());
		Assert.Contains(EngineHost.LastScreen, r => r.Text == "0:00");
		// The 60 coins a first arcade game starts with and one or more for the brick. The game's end is
		// counted before the game-over screen, as a collapse's is, so the mode's games-played tracker (which
		// the 60 starting coins and the screen's first-score coins check) has moved on.
		Assert.True(arcade.totalCoinsEarned > 60);
		// The coins earned in the game are what the profile holds afterwards.
		Assert.Equal(arcade.totalCoinsEarned, ProfileManager.GetCurrency());
		// The arcade games-played tracker is already 1, because the game's end is counted before
		// the result screen is shown.
		Assert.Equal(1, ProfileManager.GetTrackerValue(EProfileTrackers.PLAYED_ARCADE));
		string log = System.IO.File.ReadAllText(System.IO.Path.Combine(EngineHost.Settings["dataDir"], "phone.log"));
		Assert.Contains("Finished Game [Mode|Arcade]", log);
		Assert.Contains("1st Arcade Game", log);
		Assert.True(OSDManager.gameOverOSD.enabled);
		TapDrawn("Quit");
		Assert.Equal(arcade.GetPlayerScore(), task.GetLastArcadeGameScore());
	}

	[Fact]
	public void PassAndPlayHandsOverByNameEliminatesAndFindsTheWinner()
	{
		Play(t =>
		{
			t.SetGameModePassNPlay();
			t.SetPlayers(3);
			t.SetPlayerName(0, "Ann"); t.SetPlayerName(1, "Bob"); t.SetPlayerName(2, "Cy");
		});
		PassNPlay pnp = (PassNPlay)control.GetComponent(typeof(PassNPlay));
		Assert.Equal(GamePhases.iMESSAGE, flow.GetGamePhase());
		Assert.Contains(EngineHost.LastScreen, r => r.Text.Contains("PLAYER 1 Ann"));
		// A tap low on the screen (320, 900) dismisses the hand-over message and starts the named
		// player's turn.
		EngineHost.Tap(320, 900);
		EngineHost.Frames(2);
		Assert.Equal(GamePhases.iEXTRACT, flow.GetGamePhase());
		Move(32);
		Assert.Equal(GamePhases.iMESSAGE, flow.GetGamePhase());
		Assert.Contains(EngineHost.LastScreen, r => r.Text.Contains("PLAYER 2 Bob"));
		EngineHost.Tap(320, 900);
		EngineHost.Frames(2);
		// Bob's tower falls: Bob is out and Cy starts on a new tower.
		flow.SetGamePhase_GameOver();
		Until(() => flow.GetGamePhase() == GamePhases.iMESSAGE, 200);
		Assert.Equal(18, tower.height);
		Assert.Equal(0, tower.layers[18].brickCount);
		Assert.Contains(EngineHost.LastScreen, r => r.Text.Contains("PLAYER 3 Cy"));
		// Places are zero-based and given as players drop out: the winner gets 0 and the first
		// player out gets 2, which is the last place of three.
		Assert.Equal(1, task.playerPlacesPNP[2]);
		EngineHost.Tap(320, 900);
		EngineHost.Frames(2);
		flow.SetGamePhase_GameOver();
		Until(() => flow.GetGamePhase() == GamePhases.iDISPLAYGAMERESULT, 200);
		Assert.Equal(0, pnp.PNP_GetWinner());
		Assert.Equal(0, task.playerPlacesPNP[0]);
		Assert.Equal(2, task.playerPlacesPNP[1]);
		Assert.Contains(EngineHost.LastScreen, r => r.Text == "Ann");
	}

	[Fact]
	public void CameraModeTakesAPictureAndReturnsToPlay()
	{
		Play(t => t.SetGameModeClassic());
		TapDrawn("OSD_Elements 256,352");		// the HUD's camera button
		Assert.True(flow.IsInCameraMode());
		// Camera mode stops time, so the timeScale stays 0 until the player returns to play.
		Assert.Equal(0f, Time.timeScale);
		Until(() => EngineHost.LastScreen.Any(r => r.Text == "Button_PlayWithSticker"), 60);
		string shot = SysInfoLibPlugin.SI_GetLastScreenshotFilename(), data = EngineHost.Settings["dataDir"];
		TapDrawn("Button_Challenge_email");
		TapDrawn("facebook_icon");
		TapDrawn("Button_Photo_album");
		string[] log = System.IO.File.ReadAllLines(System.IO.Path.Combine(data, "phone.log"));
		// Each sharing button writes a phone.log line naming the last screenshot, and the album
		// button also saves one file under Album in the data directory.
		Assert.Contains(log, l => l.StartsWith("mail saved") && l.EndsWith(" attachment=" + shot));
		Assert.Contains("facebook image " + shot, log);
		Assert.Contains(log, l => l.StartsWith("album " + System.IO.Path.Combine(data, "Album", "Photo")));
		Assert.Single(System.IO.Directory.GetFiles(System.IO.Path.Combine(data, "Album")));
		TapDrawn("Button_PlayWithSticker");
		Assert.Equal(GamePhases.iEXTRACT, flow.GetGamePhase());
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void GyroOptionSwitchesTheMotionCameraThatHoldsTheHeadingAgainstTheOrbitDrag()
	{
		Play(t => t.SetGameModeClassic());
		GyroCam gyro = (GyroCam)Camera.main.GetComponent(typeof(GyroCam));
		MasterCamera cam = (MasterCamera)Camera.main.GetComponent(typeof(MasterCamera));
		Assert.False(gyro.enabled);
		// A drag across the sky beside the tower orbits the view.
		float heading = cam.camDestHeading;
		EngineHost.Drag(40, 100, 240, 100);
		EngineHost.Frames(12);
		// A 200-pixel horizontal drag turns the heading by 60 degrees (200 × 0.3); it is checked
		// after 12 frames to one decimal place.
		Assert.Equal(heading + 200 * 0.3f, cam.camDestHeading, 1);
		TapDrawn("OSD_Elements 128,352");		// the HUD's gyro button, drawn off
		EngineHost.Frame();						// the motion camera takes the heading it started at
		Assert.True(gyro.enabled);
		Assert.True(ProfileManager.GetGyroCameraUsed());
		heading = cam.camDestHeading;
		EngineHost.Drag(40, 100, 240, 100);
		EngineHost.Frames(12);
		// With the motion camera on, the same drag no longer changes the heading.
		Assert.Equal(heading, cam.camDestHeading);
		TapDrawn("OSD_Elements 192,352");		// drawn on, it switches back off
		Assert.False(gyro.enabled);
		Assert.False(ProfileManager.GetUseGyroCamera());
	}

	[Fact]
	public void HeightPanelTapShowsAndHidesTheFriendsTower()
	{
		Play(t =>
		{
			t.SetGameModeClassic();
			// Zed's entry in the local table is the friend's; the player's own best is Me's.
			ProfileManager.SubmitScore(EProfileLeaderboard.CLASSIC, "Zed", 25, 3f);
			ProfileManager.SubmitScore(EProfileLeaderboard.CLASSIC, "Me", 40, 9f);
		});
		FriendTower friend = (FriendTower)control.GetComponent(typeof(FriendTower));
		// A tap at (20, 20) hits the height panel; each tap switches the friend tower and its
		// "Zed: 25" label between shown and hidden.
		EngineHost.Tap(20, 20);
		EngineHost.Frames(3);
		Assert.True(friend.enabled);
		Assert.Contains(EngineHost.LastScreen, r => r.Text == "Zed: 25");
		EngineHost.Tap(20, 20);
		EngineHost.Frames(3);
		Assert.False(friend.enabled);
		Assert.DoesNotContain(EngineHost.LastScreen, r => r.Text == "Zed: 25");
	}

	[Fact]
	public void ArmedArcadeRewindPutsTheTowerBackInsteadOfEndingTheGame()
	{
		Play(t => t.SetGameModeArcade());
		ArcadeScript arcade = (ArcadeScript)control.GetComponent(typeof(ArcadeScript));
		// As a placed rewind brick leaves it (ArcadeScript.ApplyBrickPowerUpProperty).
		arcade.rewindBonuseActivated = true;
		// With the rewind armed, a fall puts the pulled brick back into row 10 at its earlier
		// position, uses up the power-up and leaves the game running.
		arcade.rewindBonusBrickID = 5;
		BrickData brick = tower.newBricks[32];
		Vector3 before = brick.obj.transform.position;
		Pull(brick);
		Carry(5);
		Until(() => flow.GetGamePhase() == GamePhases.iEXTRACT, 60);
		Assert.Equal(10, brick.row);
		Assert.Equal(before, brick.obj.transform.position);
		Assert.False(arcade.GetRewindPowerUp());
		Assert.Null(OSDManager.gameOverOSD);
		Assert.True(arcade.enabled);
		// Without it the next fall is the end; "Play again" starts a new round.
		Pull(brick);
		// Without the rewind, the same fall ends the game. Play again then resets the score to 0,
		// the clock to 2:00 and gravity to (0, -9.81, 0).
		Carry(5);
		Until(() => flow.GetGamePhase() == GamePhases.iDISPLAYGAMERESULT, 200);
		TapDrawn("PlayAgain");
		Assert.Null(OSDManager.gameOverOSD);
		Until(() => flow.GetGamePhase() == GamePhases.iEXTRACT, 40);
		Assert.True(arcade.enabled);
		Assert.Equal(0, arcade.GetPlayerScore());
		Assert.Equal("2:00", GameFlow.gameTimer.GetString());
		Assert.Equal(Physics.gravity, new Vector3(0, -9.81f, 0));
	}

	[Fact]
	public void FifthFinishedGameOffersTheRateMeDialogOnceAndRatingItPaysFiftyCoins()
	{
		// The setting must be in place before the game boots.
		EngineHost.Settings["rateMe"] = "rate";
		Play(t => t.SetGameModeClassic());
		// With four classic games already counted, the game ended here is the fifth.
		ProfileManager.SetTrackerValue(EProfileTrackers.PLAYED_CLASSIC, 4);
		DropToGameOver();
		int coins = ProfileManager.GetCurrency();
		TapDrawn("Quit");
		EngineHost.Frame();
		// Quitting shows the dialog, the 50 coins are added, and after a restart the total is the
		// same.
		Assert.Equal(coins + 50, ProfileManager.GetCurrency());
		ProfileTests.Restart();
		Assert.Equal(coins + 50, ProfileManager.GetCurrency());
		// Exactly one "rate-me dialog shown" line in the log, even after the restart, shows the
		// dialog was offered only once.
		Assert.Single(System.IO.File.ReadAllLines(System.IO.Path.Combine(EngineHost.Settings["dataDir"], "phone.log")), l => l == "rate-me dialog shown");
	}
}
