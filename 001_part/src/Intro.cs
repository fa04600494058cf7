/*
 * Shows a ready image and builds a full tower before play starts. Awake creates the hidden image.
 * Sstart resets the tower and camera, fills in bricks and, when resuming, restores a cached state.
 * Process is then called repeatedly and starts the game once a delay passes or an online game
 * already has moves.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
public class Intro : MonoBehaviour
{
	private TaskManagerScript taskMgrScript;

	private OnlineMultiplayerManagerScript onlineMgrScript;

	private GameFlow gameFlow;

	private TowerSetUp towerSetUp;

	private BrickSelect brickSelect;

	private DragRigidbody dragRigidbody;

	private MasterCamera camMaster;

	private TowerStateCache towerStateCache;

	private Texture2D readyTex;

	private int resetTimer;

	private int OSDLayer;

	private OSD_ImageElement readyEle;

	private bool resumeOnline;

	public virtual void Awake()
	{
		int posX = 0;
		OSDElements osdElements = null;
		OSDLayer = 9;
		taskMgrScript = (TaskManagerScript)GameObject.Find("ApplicationController").GetComponent(typeof(TaskManagerScript));
		onlineMgrScript = (OnlineMultiplayerManagerScript)GameObject.Find("ApplicationController").GetComponent(typeof(OnlineMultiplayerManagerScript));
		osdElements = (OSDElements)GameObject.Find("OSDCamera").GetComponent(typeof(OSDElements));
		towerStateCache = (TowerStateCache)GetComponent(typeof(TowerStateCache));
		readyTex = (Texture2D)Resources.Load("Textures/ready");
		readyEle = OSDMeshUtils.CreateImage(readyTex, OSDLayer, TaskManagerScript.uiScaleFactor);
		// On non-Mac screens x is 160 minus a quarter of the texture width, so a 128-pixel-wide
		// texture sits at x = 128.
		posX = (int)((taskMgrScript.UIScreenSize != ScreenSize.GAME_SCREEN_MAC) ? (160 - readyTex.width / 4) : osdElements.OSD_GetMacCenteredPosX(readyTex.width));
		readyEle.go.transform.position = OSDMeshUtils.FontCoord(new Vector3(posX, 240f, 5f));
		readyEle.go.active = false;
	}

	public virtual void Sstart(bool resume)
	{
		resumeOnline = resume;
		gameFlow = (GameFlow)GetComponent(typeof(GameFlow));
		towerSetUp = (TowerSetUp)GetComponent(typeof(TowerSetUp));
		camMaster = (MasterCamera)Camera.main.GetComponent(typeof(MasterCamera));
		towerSetUp.ResetTower();
		camMaster.camDestDistance = 11f;
		camMaster.camDestFocalPoint = Vector3.zero;
		camMaster.camDestFocalPoint.y = 6f;
		camMaster.camDestPitch = 20f;
		camMaster.camDestHeading = 225f;
		camMaster.Cam_WarpToTarget();
		// The ready image appears unless an online game already has recorded moves.
		if (!taskMgrScript.GetGameModeOnlineMultiplayer() || onlineMgrScript.userOnlineGames.m_gameMoveCount == 0)
		{
			readyEle.go.active = true;
		}
		else
		{
			readyEle.go.active = false;
		}
		resetTimer = 0;
		// Bricks are added before the restore below, so the tower holds bricksMax bricks when
		// cached state 0 is applied.
		while (towerSetUp.BrickGetCount() < towerSetUp.bricksMax)
		{
			towerSetUp.BrickAdd();
		}
		if (resumeOnline)
		{
			towerStateCache.RestoreTowerStateID(0);
		}
	}

	public virtual void Process()
	{
		resetTimer++;
		Environment.Shadow_Reset();
		// More than 30 calls, or an online game with moves, starts play once; the component then
		// disables itself and resets the timer.
		if (resetTimer > 30 || (taskMgrScript.GetGameModeOnlineMultiplayer() && onlineMgrScript.userOnlineGames.m_gameMoveCount > 0))
		{
			gameFlow.Fennoro_GameStart();
			readyEle.go.active = false;
			enabled = false;
			resetTimer = 0;
		}
	}
}
