/*
 * Runs an in-game tutorial as a seven-stage state machine that Update advances each frame. Awake
 * finds the shared game objects and builds pointer motion paths for stages 3 to 5. Start enters
 * stage 1 through SetCurrentStage, which resets the timers and swaps in the phrase image for each
 * stage. Update works out what is visible from the game phase and the stage, animates the pointer,
 * and moves to the next stage after a timer, a camera move or a block event read from StatLog.
 * Show and Hide set bShow, which gates all drawing and the stage 2 camera work, and the last stage
 * ends in TurnOff.
 */
using System;
using UnityEngine;
[System.Serializable]
public class OSDTutorial : MonoBehaviour
{
	public static Camera OSDCam;
	public static OSDElements OSDEle;
	public OSD_Mesh mesh;

	/// <summary>
	/// Layer index passed to every OSDMeshUtils.CreateImage call in this class.
	/// </summary>
	public static int OSDLayer = 9;
	public TaskManagerScript taskMgrScript;
	public TowerSetUp towerSetUpScript;
	public GameFlow gameFlow;
	public InputMgr inpMgr;
	public GameTimer gameTimer;
	public MasterCamera camMaster;

	public virtual void  Awake (){
		// Each lookup assumes the named object exists; GameObject.Find returns null otherwise, and
		// the GetComponent call on it then throws.
		taskMgrScript = (TaskManagerScript)GameObject.Find("ApplicationController").GetComponent(typeof(TaskManagerScript));
		gameFlow = (GameFlow)GameObject.Find("GameControlObj").GetComponent(typeof(GameFlow));
		inpMgr = (InputMgr)GameObject.Find("GameControlObj").GetComponent(typeof(InputMgr));
		gameTimer = (GameTimer)GameObject.Find("GameControlObj").GetComponent(typeof(GameTimer));
		towerSetUpScript = (TowerSetUp)GameObject.Find("GameControlObj").GetComponent(typeof(TowerSetUp));
		camMaster = (MasterCamera)Camera.main.GetComponent(typeof(MasterCamera));
		OSDEle = (OSDElements)GameObject.Find("OSDCamera").GetComponent(typeof(OSDElements));

		// Only the iPad screen size gives a nonzero shift of 32; every other size gives 0.
		if(taskMgrScript.UIScreenSize == ScreenSize.GAME_SCREEN_IPAD)
			fScreenXPosShiftFactor = 32;
		else if(taskMgrScript.UIScreenSize == ScreenSize.GAME_SCREEN_MAC)
			fScreenXPosShiftFactor = 0;
		else
			fScreenXPosShiftFactor = 0;

		bShow = false;

		iCurrentTutorialStage = 0;
		// Indexed by stage number. Only stages 3, 4 and 5 get a four-segment path, and those are
		// the only stages where Update sets bAnimationVisible, so the null slots are never read.
		pTutorialMotions = new TutorialMotion[7];
		pTutorialMotions[0] = null;
		pTutorialMotions[1] = null;
		pTutorialMotions[2] = null;
		pTutorialMotions[3] = new TutorialMotion(4);
		pTutorialMotions[4] = new TutorialMotion(4);
		pTutorialMotions[5] = new TutorialMotion(4);
		pTutorialMotions[6] = null;
		// Each segment gives a start point, an end point and a duration in screen units, and each
		// segment starts where the previous one ended, so the pointer never jumps within a loop.
		pTutorialMotions[3].SetMotion(0, new Vector2(220, 110), new Vector2(220, 110), 0.6f, false, false);
		pTutorialMotions[3].SetMotion(1, new Vector2(220, 110), new Vector2(170, 160), 0.4f, false, true);
		pTutorialMotions[3].SetMotion(2, new Vector2(170, 160), new Vector2(170, 160), 0.25f, true, false);
		pTutorialMotions[3].SetMotion(3, new Vector2(170, 160), new Vector2(170, 160), 1f, false, false);
		pTutorialMotions[4].SetMotion(0, new Vector2(170, 160), new Vector2(170, 160), 0.5f, false, true);
		pTutorialMotions[4].SetMotion(1, new Vector2(170, 160), new Vector2(170, 160), 0.2f, true, false);
		pTutorialMotions[4].SetMotion(2, new Vector2(170, 160), new Vector2(170, 117), 0.6f, true, true);
		pTutorialMotions[4].SetMotion(3, new Vector2(170, 117), new Vector2(170, 117), 1f, false, false);
		pTutorialMotions[5].SetMotion(0, new Vector2(220, 287), new Vector2(220, 287), 0.6f, false, false);
		pTutorialMotions[5].SetMotion(1, new Vector2(220, 287), new Vector2(170, 337), 0.4f, false, true);
		pTutorialMotions[5].SetMotion(2, new Vector2(170, 337), new Vector2(170, 337), 0.25f, true, false);
		pTutorialMotions[5].SetMotion(3, new Vector2(170, 337), new Vector2(170, 337), 1f, false, false);
	}

	public virtual void  Update (){
		bool bHighlightVisible = false;
		bool bPhraseVisible = default(bool);
		bool bAnimationVisible = default(bool);
		bool bTimerIsRunning = default(bool);
		bHighlightVisible = false;
		// While paused or in any non-play phase nothing is drawn and the stage timer stops, so
		// stage 1's three seconds count only play time.
		if(((OSDManager.pauseOSD.enabled)||(gameFlow.GetGamePhase() == GamePhases.iCHECKGAMERESULT)||(gameFlow.GetGamePhase() == GamePhases.iDISPLAYGAMERESULT)||(gameFlow.GetGamePhase() == GamePhases.iINTRO)||(gameFlow.GetGamePhase() == GamePhases.iMESSAGE)||(gameFlow.GetGamePhase() == GamePhases.iTOPPLE)||(gameFlow.GetGamePhase() == GamePhases.iTRANSITION)||(gameFlow.GetGamePhase() == GamePhases.iGAMEOVER))){
			bAnimationVisible = false;
			bPhraseVisible = false;
			bTimerIsRunning = false;
		}
		else {
			// Stages 0 and 2 show nothing, stages 1 and 6 show only a phrase, and stages 3 to 5
			// show the phrase plus the animated pointer.
			if((iCurrentTutorialStage == 0)||(iCurrentTutorialStage == 2)){
				bAnimationVisible = false;
				bPhraseVisible = false;
			}
			else if((iCurrentTutorialStage == 1)||(iCurrentTutorialStage == 6)){
				bAnimationVisible = false;
				bPhraseVisible = true;
			}
			else {
				bAnimationVisible = true;
				bPhraseVisible = true;
			}
			bTimerIsRunning = true;
		}
		if(bShow){
			if(bAnimationVisible){
				Vector2 vLocation = default(Vector2);
				// The real frame delta is capped at 0.05 s before it is scaled by the motion's
				// modifier, so a 0.3 s hitch still advances the pointer by only 0.05 times the
				// modifier.
				fTutorialPointerFrameTimer = (fTutorialPointerFrameTimer + (Mathf.Min(taskMgrScript.RealTimerDelta(), 0.05f) * pTutorialMotions[iCurrentTutorialStage].GetModifierForTime(fTutorialPointerFrameTimer)));
				// Clamping to the path length first lets the last frame draw the exact end point;
				// the timer is then reset to 0 below, so the animation loops.
				if(!(fTutorialPointerFrameTimer < pTutorialMotions[iCurrentTutorialStage].fTotalTime)){
					fTutorialPointerFrameTimer = pTutorialMotions[iCurrentTutorialStage].fTotalTime;
				}
				vLocation = pTutorialMotions[iCurrentTutorialStage].GetPositionForTime(fTutorialPointerFrameTimer);
				pTutorialPointerElement.go.transform.position = OSDMeshUtils.FontCoord(new Vector3(vLocation.x, vLocation.y, 5));
				if(!(fTutorialPointerFrameTimer < pTutorialMotions[iCurrentTutorialStage].fTotalTime)){
					fTutorialPointerFrameTimer = 0;
				}
				// The highlight is checked after the possible wrap to 0, so on the loop boundary
				// it uses the start of the path.
				bHighlightVisible = pTutorialMotions[iCurrentTutorialStage].GetShowHighlightForTime(fTutorialPointerFrameTimer);
				// The highlight sprite sits at a fixed offset from the pointer's position.
				if(bHighlightVisible)
					pTutorialPointerHighlightElement.go.transform.position = OSDMeshUtils.FontCoord(new Vector3(vLocation.x - 8, vLocation.y + 56, 5));
			}
		}
		if(bTimerIsRunning)
			fStageTimer = fStageTimer + (Mathf.Min(taskMgrScript.RealTimerDelta(), 0.05f));
		// Each branch checks the exit condition for its stage and calls SetCurrentStage, which
		// also resets fStageTimer and the pointer timer.
		if(iCurrentTutorialStage == 0){
		}
		else if(iCurrentTutorialStage == 1){
			// Leaves the opening phrase after three seconds of play time.
			if(!(fStageTimer < 3f)){
				SetCurrentStage(2);
			}
		}
		else if(iCurrentTutorialStage == 2){
			// The camera search runs only while the tutorial is shown; while it is hidden, stage 2
			// waits.
			if(bShow){
				float fCurrentBlockRotation = default(float);
				Transform sCurrentBlockTransform = null;
				Vector3 pPosition = new Vector3();
				BrickData pCurrentBrickData = null;
				short iBrickCycler = default(short);
				bool bFoundTargetBrick = default(bool);
				// Searches brick indices 9 to 53 for an unloaded brick, first one with edge 1 and
				// then one with edge 0. Each loop stops at the first match, so lower indices win.
				iBrickCycler = 9;
				while(iBrickCycler < 54){
					pCurrentBrickData = towerSetUpScript.BrickGetFromIndex(iBrickCycler);
					if((pCurrentBrickData.load == 0)&&(pCurrentBrickData.edge == 1)){
						bFoundTargetBrick = true;
						break;
					}
					iBrickCycler++;
				}
				if(!bFoundTargetBrick){
					iBrickCycler = 9;
					while(iBrickCycler < 54){
						pCurrentBrickData = towerSetUpScript.BrickGetFromIndex(iBrickCycler);
						if((pCurrentBrickData.load == 0)&&(pCurrentBrickData.edge == 0)){
							bFoundTargetBrick = true;
							break;
						}
						iBrickCycler++;
					}
				}
				// If no such brick exists, the tutorial skips to stage 3 without moving the
				// camera.
				if(bFoundTargetBrick){
					sCurrentBlockTransform = pCurrentBrickData.obj.transform;
					pPosition = new Vector3(0, sCurrentBlockTransform.position.y, 0);
					pPosition = sCurrentBlockTransform.InverseTransformPoint(pPosition);
					fCurrentBlockRotation = sCurrentBlockTransform.rotation.eulerAngles.y;
					camMaster.camDestPitch = 20;
					// For an edge 0 brick the heading depends only on row parity: even rows give
					// 180, odd rows give 270, and the camera sits 0.5 below the brick.
					if(pCurrentBrickData.edge == 0){
						if((pCurrentBrickData.row & 1) == 0)
							camMaster.camDestHeading = 180;
						else
							camMaster.camDestHeading = 270;
						camMaster.camDestPosition.y = sCurrentBlockTransform.position.y - 0.5f;
					}
					else {
						// For an edge 1 brick the heading follows the brick's dominant horizontal
						// axis. A brick at x 1.2, z -0.3 has the larger |x| and a positive x, so
						// the heading is 270; a brick at x 0.1, z -0.8 gets heading 0.
						if(Mathf.Abs(sCurrentBlockTransform.position.x) > Mathf.Abs(sCurrentBlockTransform.position.z)){
							if(sCurrentBlockTransform.position.x > 0)
								camMaster.camDestHeading = 270;
							else
								camMaster.camDestHeading = 90;
						}
						else {
							if(sCurrentBlockTransform.position.z > 0)
								camMaster.camDestHeading = 180;
							else
								camMaster.camDestHeading = 0;
						}
						camMaster.camDestPosition.y = sCurrentBlockTransform.position.y;
					}
					camMaster.camDestFocalPoint = sCurrentBlockTransform.position;
					// The destinations are rewritten every frame, and the stage advances only once
					// MasterCamera reports that it has reached them.
					if(camMaster.Cam_IsAtTarget())
						SetCurrentStage(3);
				}
				else
					SetCurrentStage(3);
			}
		}
		else if(iCurrentTutorialStage == 3){
			if(StatLog.StatOccurredOnFrame(EStatItem.BLOCK_SELECTED,true)){
				SetCurrentStage(4);
			}
		}
		else if(iCurrentTutorialStage == 4){
			// Removing a block advances the tutorial. Deselecting sends the player back to stage
			// 3, which rebuilds that stage's phrase and restarts its pointer loop.
			if(StatLog.StatOccurredOnFrame(EStatItem.CENTER_BLOCK_REMOVED,true) || StatLog.StatOccurredOnFrame(EStatItem.EDGE_BLOCK_REMOVED,true)){
				SetCurrentStage(5);
			}
			else if(StatLog.StatOccurredOnFrame(EStatItem.BLOCK_DESELECTED, true)){
				SetCurrentStage(3);
			}
		}
		else if(iCurrentTutorialStage == 5){
			if(StatLog.StatOccurredOnFrame(EStatItem.PLACED_BLOCK,true)){
				SetCurrentStage(6);
			}
		}
		else if(iCurrentTutorialStage == 6){
			if(StatLog.StatOccurredOnFrame(EStatItem.BLOCK_SELECTED,true)){
				SetCurrentStage(0);
				// Completion is saved to the profile only when SysInfoLibPlugin reports that the
				// app is not a demo. TurnOff then clears every element reference, and the null
				// checks below keep the rest of this frame off them.
				if(!SysInfoLibPlugin.SI_AppIsDemo())	ProfileManager.SetCompletedTutorial(true);
				Hide ();
				TurnOff ();
			}
		}
		// Visibility is applied last on every frame. Elements that SetCurrentStage creates
		// inactive appear only when both their stage flag and bShow allow it, and the null checks
		// cover stage 0 and the frame in which TurnOff runs.
		if(pCurrentTutorialPhraseElement != null)
			pCurrentTutorialPhraseElement.go.active = bPhraseVisible && bShow;
		if(pTutorialPointerElement != null)
			pTutorialPointerElement.go.active = bAnimationVisible && bShow;
		if(pTutorialPointerHighlightElement != null)
			pTutorialPointerHighlightElement.go.active = bHighlightVisible && bShow;
	}

	/// <summary>
	/// Does nothing when the stage is unchanged, so repeated calls leave the timers running. On a
	/// change it resets both timers, destroys the old phrase, creates the pointer and highlight for
	/// any nonzero stage, and builds the new stage's phrase centred horizontally at a height set
	/// per stage. It leaves the phrase inactive for Update to show.
	/// </summary>
	public virtual void SetCurrentStage (int iStage){
		if(iCurrentTutorialStage != iStage){
			iCurrentTutorialStage = iStage;
			fTutorialPointerFrameTimer = 0;
			fStageTimer = 0;
			if(pCurrentTutorialPhraseImage)
				pCurrentTutorialPhraseImage = null;
			if(pCurrentTutorialPhraseElement != null){
				Destroy(pCurrentTutorialPhraseElement.go);
				pCurrentTutorialPhraseElement = null;
			}
			// The pointer and highlight elements are created once and reused across stages; stage
			// 0 leaves any existing ones in place, and Update keeps them hidden.
			if(iCurrentTutorialStage != 0){
				if(!pTutorialPointerImage)
					pTutorialPointerImage = (Texture2D)Resources.Load("Textures/TDD_Point");
				if(!pTutorialHighlightImage)
					pTutorialHighlightImage = (Texture2D)Resources.Load("Textures/TDD_Highlight");
				if(pTutorialPointerHighlightElement == null){
					pTutorialPointerHighlightElement = OSDMeshUtils.CreateImage(pTutorialHighlightImage,OSDLayer,TaskManagerScript.uiScaleFactor);
					pTutorialPointerHighlightElement.go.active = false;
				}
				if(pTutorialPointerElement == null){
					pTutorialPointerElement = OSDMeshUtils.CreateImage(pTutorialPointerImage,OSDLayer,TaskManagerScript.uiScaleFactor);
					pTutorialPointerElement.go.active = false;
				}
			}
			if(iCurrentTutorialStage == 0){
			}
			else if(iCurrentTutorialStage == 1){
				pCurrentTutorialPhraseImage = (Texture2D)Resources.Load("Textures/TDD_Phrase_01");
				pCurrentTutorialPhraseElement = OSDMeshUtils.CreateImage(pCurrentTutorialPhraseImage,OSDLayer,TaskManagerScript.uiScaleFactor);
				pCurrentTutorialPhraseElement.go.transform.position = OSDMeshUtils.FontCoord(new Vector3(OSDEle.OSD_GetMacCenteredPosX(pCurrentTutorialPhraseImage.width), 210, 5));
				pCurrentTutorialPhraseElement.go.active = false;
			}
			else if(iCurrentTutorialStage == 2){
			}
			else if(iCurrentTutorialStage == 3){
				pCurrentTutorialPhraseImage = (Texture2D)Resources.Load("Textures/TDD_Phrase_02");
				pCurrentTutorialPhraseElement = OSDMeshUtils.CreateImage(pCurrentTutorialPhraseImage,OSDLayer,TaskManagerScript.uiScaleFactor);
				pCurrentTutorialPhraseElement.go.transform.position = OSDMeshUtils.FontCoord(new Vector3(OSDEle.OSD_GetMacCenteredPosX(pCurrentTutorialPhraseImage.width), 240, 5));
				pCurrentTutorialPhraseElement.go.active = false;
			}
			else if(iCurrentTutorialStage == 4){
				pCurrentTutorialPhraseImage = (Texture2D)Resources.Load("Textures/TDD_Phrase_03");
				pCurrentTutorialPhraseElement = OSDMeshUtils.CreateImage(pCurrentTutorialPhraseImage,OSDLayer,TaskManagerScript.uiScaleFactor);
				pCurrentTutorialPhraseElement.go.transform.position = OSDMeshUtils.FontCoord(new Vector3(OSDEle.OSD_GetMacCenteredPosX(pCurrentTutorialPhraseImage.width), 240, 5));
				pCurrentTutorialPhraseElement.go.active = false;
			}
			else if(iCurrentTutorialStage == 5){
				pCurrentTutorialPhraseImage = (Texture2D)Resources.Load("Textures/TDD_Phrase_04");
				pCurrentTutorialPhraseElement = OSDMeshUtils.CreateImage(pCurrentTutorialPhraseImage,OSDLayer,TaskManagerScript.uiScaleFactor);
				pCurrentTutorialPhraseElement.go.transform.position = OSDMeshUtils.FontCoord(new Vector3(OSDEle.OSD_GetMacCenteredPosX(pCurrentTutorialPhraseImage.width), 420, 5));
				pCurrentTutorialPhraseElement.go.active = false;
			}
			else if(iCurrentTutorialStage == 6){
				pCurrentTutorialPhraseImage = (Texture2D)Resources.Load("Textures/TDD_Phrase_05");
				pCurrentTutorialPhraseElement = OSDMeshUtils.CreateImage(pCurrentTutorialPhraseImage,OSDLayer,TaskManagerScript.uiScaleFactor);
				pCurrentTutorialPhraseElement.go.transform.position = OSDMeshUtils.FontCoord(new Vector3(OSDEle.OSD_GetMacCenteredPosX(pCurrentTutorialPhraseImage.width), 190, 5));
				pCurrentTutorialPhraseElement.go.active = false;
			}
		}
	}

	/// <summary>
	/// Ends the tutorial for good. It disables Update, destroys all three sprite objects, drops the
	/// textures and the motion table, then removes this component, so the tutorial cannot restart
	/// on this object.
	/// </summary>
	public virtual void TurnOff (){
		enabled = false;
		if(pCurrentTutorialPhraseImage)
			pCurrentTutorialPhraseImage = null;
		if(pCurrentTutorialPhraseElement != null){
			Destroy(pCurrentTutorialPhraseElement.go);
			pCurrentTutorialPhraseElement = null;
		}
		if(pTutorialPointerImage)
			pTutorialPointerImage = null;
		if(pTutorialHighlightImage)
			pTutorialHighlightImage = null;
		if(pTutorialPointerElement != null){
			Destroy(pTutorialPointerElement.go);
			pTutorialPointerElement = null;
		}
		if(pTutorialPointerHighlightElement != null){
			Destroy(pTutorialPointerHighlightElement.go);
			pTutorialPointerHighlightElement = null;
		}
		pTutorialMotions[0] = null;
		pTutorialMotions[1] = null;
		pTutorialMotions[2] = null;
		pTutorialMotions[3] = null;
		pTutorialMotions[4] = null;
		pTutorialMotions[5] = null;
		pTutorialMotions[6] = null;
		pTutorialMotions = null;
		Destroy(this);
	}

	/// <summary>
	/// Hide and Show only flip bShow. Stage logic keeps running, except for the stage 2 camera
	/// search, and the elements change state on the next Update.
	/// </summary>
	public virtual void Hide (){
		bShow = false;
	}

	public virtual void Show (){
		bShow = true;
	}

	/// <summary>
	/// The stage is forced to 0 first so that SetCurrentStage sees a change and builds stage 1's
	/// phrase and pointer elements.
	/// </summary>
	public virtual void Start (){
		iCurrentTutorialStage = 0;
		SetCurrentStage(1);
	}

	public virtual void Main (){
	}

	public float fScreenXPosShiftFactor;
	/// <summary>
	/// The current stage, from 0 to 6; 0 means idle, either before Start or after completion.
	/// </summary>
	public int iCurrentTutorialStage;
	public Texture2D pCurrentTutorialPhraseImage;
	public OSD_ImageElement pCurrentTutorialPhraseElement;
	public Texture2D pTutorialPointerImage;
	public OSD_ImageElement pTutorialPointerElement;
	/// <summary>
	/// Position along the current stage's pointer path. It is scaled by the motion's modifier and
	/// loops back to 0 at the end.
	/// </summary>
	public float fTutorialPointerFrameTimer;
	public Texture2D pTutorialHighlightImage;
	public OSD_ImageElement pTutorialPointerHighlightElement;
	public TutorialMotion[] pTutorialMotions;
	public bool bShow;
	/// <summary>
	/// Unscaled play time spent in the current stage; only stage 1's three-second exit reads it.
	/// </summary>
	public float fStageTimer;
}
