using System;
using UnityEngine;

/// <summary>
/// Runs a game from the begin call of the loading card to shutdown: the phases, each turn, pause,
/// camera mode and the game over that follows a collapse or the end of the arcade clock.
/// </summary>
[Serializable]
public class GameFlow : MonoBehaviour
{
	public static GamePhases gamePhase;
	public static GameTimer gameTimer;

	/// GUIText prefab handed to OSDMeshUtils for every HUD text.
	public GameObject textPrefab;
	/// Seconds the tower is left to settle after a placement, and the collapse is shown for.
	public float settleTime = 1f;
	public float toppleTime = 3f;

	public TaskManagerScript taskMgr;
	public OnlineMultiplayerManagerScript onlineMgr;
	public TowerSetUp towerSetUp;
	public TowerStateCache towerStateCache;
	public BrickSelect brickSelect;
	public InputMgr inputMgr;
	public DragRigidbody dragRigidbody;
	public Replace replace;
	public Extract extract;
	public TowerTopple topple;
	public ArcadeScript arcadeScript;
	public PassNPlay pnp;
	public Intro intro;
	public FriendTower friendTower;
	public GyroCam gyroCam;
	public UserCamera userCamera;
	public ZoomCamera zoomCamera;
	public OSDTutorial tutorialOSD;

	public GamePhases phaseBeforePause;
	public GamePhases phaseBeforeCamera;
	public bool gameOverStarted;
	public bool gameOverShown;
	public float phaseTimer;
	public int introFrame;

	public virtual void Awake()
	{
		GameObject app = GameObject.Find("ApplicationController");
		if (app)
		{
			taskMgr = (TaskManagerScript)app.GetComponent(typeof(TaskManagerScript));
			onlineMgr = (OnlineMultiplayerManagerScript)app.GetComponent(typeof(OnlineMultiplayerManagerScript));
		}
		towerSetUp = (TowerSetUp)GetComponent(typeof(TowerSetUp));
		towerStateCache = (TowerStateCache)GetComponent(typeof(TowerStateCache));
		brickSelect = (BrickSelect)GetComponent(typeof(BrickSelect));
		inputMgr = (InputMgr)GetComponent(typeof(InputMgr));
		dragRigidbody = (DragRigidbody)GetComponent(typeof(DragRigidbody));
		replace = (Replace)GetComponent(typeof(Replace));
		extract = (Extract)GetComponent(typeof(Extract));
		topple = (TowerTopple)GetComponent(typeof(TowerTopple));
		arcadeScript = (ArcadeScript)GetComponent(typeof(ArcadeScript));
		pnp = (PassNPlay)GetComponent(typeof(PassNPlay));
		intro = (Intro)GetComponent(typeof(Intro));
		friendTower = (FriendTower)GetComponent(typeof(FriendTower));
		gameTimer = (GameTimer)GetComponent(typeof(GameTimer));
		gamePhase = GamePhases.iIDLE;
	}

	/// <summary>
	/// Called by the loading card: HUD, recorder, environment, tower, touch colliders, then the mode
	/// and the tutorial, and the intro.
	/// </summary>
	public virtual void Fennoro_Begin()
	{
		gyroCam = (GyroCam)Camera.main.GetComponent(typeof(GyroCam));
		userCamera = (UserCamera)Camera.main.GetComponent(typeof(UserCamera));
		zoomCamera = (ZoomCamera)Camera.main.GetComponent(typeof(ZoomCamera));
		Time.timeScale = 1;
		Physics.gravity = new Vector3(0, -9.81f, 0);
		OSDMeshUtils.SetTextPrefab(textPrefab);
		OSDManager.Init();
		MoveRecorder.Init();
		ReplayMove.Init();
		Environment.Load();
		gyroCam.enabled = false;
		gameTimer.Reset();
		gameOverStarted = gameOverShown = false;
		// The arcade colours and boosts exist before the bricks are laid, which are skinned from them.
		if (taskMgr.GetGameModeArcade()) arcadeScript.GenerateBrickProperties();
		SetGamePhase(GamePhases.iINTRO);
		introFrame = Time.frameCount;
		intro.enabled = true;
		intro.Sstart(IsResumingOnline());
		brickSelect.CreateTouchColliders();
		// Enabled now, so its Start (which clears the selection) runs before any replay selects.
		brickSelect.enabled = true;
		if (taskMgr.GetGameModeArcade())
			arcadeScript.StartArcade();
		else if (taskMgr.GetGameModePassNPlay())
			pnp.PNP_StartGame(taskMgr.GetNumberPlayers());
		AddTutorial();
	}

	public virtual bool IsResumingOnline()
	{
		return taskMgr.GetGameModeOnlineMultiplayer() && onlineMgr.userOnlineGames.m_resumingGame;
	}

	/// The tutorial runs in classic and arcade games until it has been completed once.
	public virtual void AddTutorial()
	{
		if ((bool)tutorialOSD || ProfileManager.GetCompletedTutorial()) return;
		if (!taskMgr.GetGameModeClassic() && !taskMgr.GetGameModeArcade()) return;
		tutorialOSD = (OSDTutorial)GameObject.Find("OSDCamera").AddComponent(typeof(OSDTutorial));
		tutorialOSD.Show();
	}

	/// <summary>
	/// Called by the intro once the tower stands: play begins, with the opponent's move replayed
	/// first in a resumed online game.
	/// </summary>
	public virtual void Fennoro_GameStart()
	{
		brickSelect.enabled = true;
		if (taskMgr.GetGameModeArcade())
			arcadeScript.enabled = true;
		else
			gameTimer.Start();
		if (IsResumingOnline())
		{
			ReplayMove.ReplayStart();
			SetGamePhase(GamePhases.iMOVEREPLAY);
		}
		else
			Fennoro_TurnStart();
	}

	public virtual void Fennoro_TurnStart()
	{
		towerStateCache.StoreTowerStateID(0);
		MoveRecorder.SetStarted();
		brickSelect.Clear_Selected();
		if (taskMgr.GetGameModeOnlineMultiplayer())
			StatLog.LogStat(EStatItem.STARTED_ONLINE_TURN, 0);
		if (taskMgr.GetGameModePassNPlay())
		{
			OSDManager.classicOSD.SetPNPName(taskMgr.GetPlayerDisplayName(pnp.playerTurn));
			SetGamePhase(GamePhases.iMESSAGE);
		}
		else
			SetGamePhase(GamePhases.iEXTRACT);
	}

	/// After an accepted move: the next player in pass-and-play; online the turn ends here and the
	/// manager posts it.
	public virtual void NextTurn()
	{
		if (taskMgr.GetGameModeOnlineMultiplayer()) return;
		if (taskMgr.GetGameModePassNPlay()) pnp.PNP_NextTurn();
		Fennoro_TurnStart();
	}

	/// <summary>
	/// Quit: tears the game down and hands the last score and time to the task manager for the
	/// high-score entry on the menus.
	/// </summary>
	public virtual void Fennoro_Shutdown()
	{
		float minutes = gameTimer.GetFloatMinutes();
		if (taskMgr.GetGameModeArcade())
		{
			taskMgr.SetLastArcadeGameScore(arcadeScript.GetPlayerScore());
			taskMgr.SetLastArcadeGameTime(minutes);
			arcadeScript.enabled = false;
		}
		else if (taskMgr.GetGameModeClassic())
		{
			taskMgr.SetLastClassicGameScore(towerSetUp.height);
			taskMgr.SetLastClassicGameTime(minutes);
		}
		else if (taskMgr.GetGameModeOnlineMultiplayer())
		{
			taskMgr.SetLastOnlineGameTowerHeight(towerSetUp.height);
			taskMgr.SetLastOnlineGameTime(minutes);
		}
		dragRigidbody.Terminate();
		brickSelect.Clear_Selected();
		brickSelect.EndTouchColliders();
		brickSelect.enabled = false;
		friendTower.Hide();
		if (tutorialOSD) tutorialOSD.TurnOff();
		tutorialOSD = null;
		OSDManager.Shutdown();
		Environment.Unload();
		gameTimer.Pause();
		AudioManager.StopSoundEffect((int)SoundEffectsIDs.DRAG);
		Physics.gravity = new Vector3(0, -9.81f, 0);
		SetGamePhase(GamePhases.iIDLE);
	}

	public virtual GamePhases GetGamePhase()
	{
		return gamePhase;
	}

	public virtual void SetGamePhase(GamePhases phase)
	{
		gamePhase = phase;
		phaseTimer = 0;
		if (MoveRecorder.currentMove != null) MoveRecorder.SetGamePhase(phase);
	}

	/// <summary>
	/// Restart: a new tower and the intro; the game over of the last round is forgotten.
	/// </summary>
	public virtual void SetGamePhase_Intro()
	{
		EndMove();
		Time.timeScale = 1;
		Physics.gravity = new Vector3(0, -9.81f, 0);
		userCamera.enabled = true;
		zoomCamera.enabled = true;
		friendTower.Hide();
		OSDManager.ClassicSetBricks(0);
		gameOverStarted = gameOverShown = false;
		AddTutorial();
		SetGamePhase(GamePhases.iINTRO);
		introFrame = Time.frameCount;
		intro.enabled = true;
		intro.Sstart(false);
	}

	/// <summary>
	/// The tower fell (a brick reached the ground). Runs once per collapse: an armed arcade rewind
	/// puts the tower back as it was at the turn's start, otherwise the collapse is shown.
	/// </summary>
	public virtual void SetGamePhase_GameOver()
	{
		if (gameOverStarted) return;
		if (taskMgr.GetGameModeArcade() && arcadeScript.GetRewindPowerUp())
		{
			arcadeScript.TriggeredRewindPowerup();
			EndMove();
			towerStateCache.RestoreTowerStateID(0);
			Fennoro_TurnStart();
			return;
		}
		gameOverStarted = true;
		MoveRecorder.SetTopple(gamePhase);
		SetGamePhase(GamePhases.iGAMEOVER);
		EndPlay();
		if (taskMgr.GetGameModeArcade()) arcadeScript.GameEndedFromTowerTopple();
		topple.Sstart();
		SetGamePhase(GamePhases.iTOPPLE);
	}

	/// Drops the move in hand: the drag, the placement script and the selection.
	public virtual void EndMove()
	{
		dragRigidbody.Terminate();
		BrickData brick = brickSelect.GetSelectedBrickData();
		if (brick != null)
		{
			BrickReplaceScript placing = (BrickReplaceScript)brick.obj.GetComponent(typeof(BrickReplaceScript));
			if (placing) Destroy(placing);
		}
		brickSelect.Clear_Selected();
		AudioManager.StopSoundEffect((int)SoundEffectsIDs.DRAG);
	}

	public virtual void EndPlay()
	{
		EndMove();
		brickSelect.enabled = false;
		arcadeScript.enabled = false;
		gameTimer.Pause();
	}

	public virtual bool IsPaused()
	{
		return gamePhase == GamePhases.iPAUSED;
	}

	public virtual void StartPause()
	{
		if (IsPaused()) return;
		phaseBeforePause = gamePhase;
		SetGamePhase(GamePhases.iPAUSED);
		Time.timeScale = 0;
		OSDManager.AddPause();
	}

	public virtual void ResumeFromPaused()
	{
		Time.timeScale = 1;
		if (!IsPaused()) return;
		OSDManager.pauseOSD.Hide();
		SetGamePhase(phaseBeforePause);
	}

	public virtual bool IsInCameraMode()
	{
		return gamePhase == GamePhases.iCAMERAMODE;
	}

	public virtual void StartCameraMode()
	{
		if (IsInCameraMode()) return;
		phaseBeforeCamera = gamePhase;
		SetGamePhase(GamePhases.iCAMERAMODE);
		Time.timeScale = 0;
		OSDManager.cameraOSD.Show();
	}

	public virtual void ResumeFromCameraMode()
	{
		Time.timeScale = 1;
		if (!IsInCameraMode()) return;
		OSDManager.cameraOSD.Hide();
		SetGamePhase(phaseBeforeCamera);
	}

	/// The tutorial holds the game while it shows its first phrase and aims the camera.
	public virtual bool IsInTutorial()
	{
		return (bool)tutorialOSD && tutorialOSD.iCurrentTutorialStage < 3;
	}

	/// "Play again" on the game-over screen: the screen goes and the gravity of the collapse too.
	public virtual void ResumeFromGameOver()
	{
		if (OSDManager.gameOverOSD) OSDManager.gameOverOSD.TurnOff();
		OSDManager.gameOverOSD = null;
		Physics.gravity = new Vector3(0, -9.81f, 0);
		gameOverShown = false;
	}

	public virtual void GyroStart()
	{
		gyroCam.enabled = true;
		gyroCam.Begin();
	}

	public virtual void GyroStop()
	{
		gyroCam.enabled = false;
	}

	public virtual void Update()
	{
		inputMgr.InpMgr_Update();
		phaseTimer += Time.deltaTime;
		switch (gamePhase)
		{
			case GamePhases.iINTRO:
				// From the next frame, once the scene's components have started (BrickSelect's Start
				// clears the selection a replay makes).
				if (intro.enabled && Time.frameCount > introFrame) intro.Process();
				break;
			case GamePhases.iMESSAGE:
				if (inputMgr.InpMgr_GetTouchReleased(0))
				{
					inputMgr.InpMgr_TouchClearPressedReleased(0);
					SetGamePhase(GamePhases.iEXTRACT);
				}
				break;
			case GamePhases.iEXTRACT:
			case GamePhases.iTRANSITION:
				dragRigidbody.Drag_Update();
				extract.Extract_Update();
				break;
			case GamePhases.iREPLACE:
				dragRigidbody.Drag_Update();
				replace.Replace_Update();
				break;
			case GamePhases.iWAITFORSTABLE:
				if (phaseTimer >= settleTime && Mathf.Abs(towerSetUp.isUnstable) < 1) SetGamePhase(GamePhases.iMOVEOK);
				break;
			case GamePhases.iMOVEOK:
				NextTurn();
				break;
			case GamePhases.iMOVEREPLAY:
				ReplayMove.ReplayFrame();
				break;
			case GamePhases.iREPLAYSHOULDTOPPLE:
				// The replayed move brought the tower down; without bricks reaching the ground first
				// (GroundPlane), its collapse follows once the tower has had time to fall.
				if (phaseTimer >= settleTime) SetGamePhase_GameOver();
				break;
			case GamePhases.iTOPPLE:
				topple.Topple();
				if (phaseTimer >= toppleTime) SetGamePhase(GamePhases.iCHECKGAMERESULT);
				break;
			case GamePhases.iGAMEOVER:
				// The arcade clock ran out (ArcadeScript sets this phase itself).
				if (!gameOverStarted)
				{
					gameOverStarted = true;
					EndPlay();
					StatLog.LogStat(EStatItem.COLLAPSED_TOWER, 0);	// the game's end, as topple.Sstart logs it
				}
				SetGamePhase(GamePhases.iCHECKGAMERESULT);
				break;
			case GamePhases.iCHECKGAMERESULT:
				CheckGameResult();
				break;
		}
	}

	/// <summary>
	/// Pass-and-play: the player whose turn it was is out; while two or more remain the next one
	/// starts on a new tower. Otherwise the game-over screen, once.
	/// </summary>
	public virtual void CheckGameResult()
	{
		if (taskMgr.GetGameModePassNPlay() && pnp.PNP_PlayerFail_Continue())
		{
			pnp.PNP_NextTurn();
			towerSetUp.ResetTower();
			gameTimer.Reset();
			SetGamePhase_Intro();
			return;
		}
		SetGamePhase(GamePhases.iDISPLAYGAMERESULT);
		if (!gameOverShown)
		{
			gameOverShown = true;
			OSDManager.AddGameOver();
		}
	}

	public virtual void OnGUI()
	{
		if (gamePhase == GamePhases.iMESSAGE) pnp.PNP_Message();
	}
}
