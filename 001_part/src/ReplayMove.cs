/*
 * Replays one recorded move, MoveRecorder.currentMove, as a frame-driven animation of the tower's
 * bricks between two cached tower states: index 0 is the layout before the move and index 1 the
 * layout after. Init caches the scene components. ReplayStart rewinds the tower to state 0 and
 * picks a phase sequence from the move's recorded game phase, and ReplayFrame is then called once
 * per frame. Each frame ReplayUpdate runs the handler for the current phase; a handler returns
 * true when its count in the shared time counter runs out, which resets time and moves on to the
 * next phase. When the sequence reaches FINISHED, ReplayFrame hands control back to the game
 * according to the move's phase.
 */
using UnityEngine;

[System.Serializable]
public class ReplayMove : MonoBehaviour
{
	/// <summary>
	/// Component references shared by every static method; they stay null until Init has run, so
	/// Init must come before ReplayStart.
	/// </summary>
	public static GameFlow gameFlow;
	public static Extract extract;
	public static TowerStateCache towerStateCache;
	public static TowerSetUp towerSetUp;
	public static Approx approx;
	public static BrickSelect brickSelect;
	public static GameTimer gameTimer;
	public static MasterCamera camMaster;
	public static InputMgr inpMgr;
	
	public static EReplayPhase phase;
	/// <summary>
	/// Position in replayPhaseOrder; after each NextPhase call, phase holds
	/// replayPhaseOrder[phaseIndex].
	/// </summary>
	public static int phaseIndex;
	/// <summary>
	/// Frame counter shared by all phase handlers; each handler resets it to 0 when it finishes, so
	/// the next phase counts from zero.
	/// </summary>
	public static int time;

	public static Vector3 brickPositionTemp;
	public static Quaternion brickRotationTemp;
	
	public static EReplayTYPE type;

	/// <summary>
	/// Each sequence ends with FINISHED, which ReplayUpdate has no handler for, so phaseIndex stops
	/// there and never runs past the array end. The two top sequences only blend the whole tower
	/// from state 0 to state 1, and the game-over sequence skips TRANS and REPLACE.
	/// </summary>
	public static EReplayPhase[] fullReplayOrder = {EReplayPhase.EXTRACT, EReplayPhase.TRANS, EReplayPhase.TWEEN, EReplayPhase.REPLACE, EReplayPhase.FINISHED};
	public static EReplayPhase[] topExtReplayOrder = {EReplayPhase.TEND, EReplayPhase.FINISHED};
	public static EReplayPhase[] topTransReplayOrder = {EReplayPhase.TEND, EReplayPhase.FINISHED};
	public static EReplayPhase[] topRepReplayOrder = {EReplayPhase.EXTRACT, EReplayPhase.TRANS, EReplayPhase.TWEEN, EReplayPhase.REPLACE, EReplayPhase.FINISHED};
	public static EReplayPhase[] gameOverReplayOrder = {EReplayPhase.EXTRACT, EReplayPhase.TWEEN, EReplayPhase.GAMEOVER, EReplayPhase.FINISHED};
	
	public static EReplayPhase[] replayPhaseOrder;
	
	/// <summary>
	/// Looks up each collaborator on the GameControlObj scene object, and the MasterCamera on the
	/// main camera.
	/// </summary>
	public static void Init (){
		gameFlow = (GameFlow)GameObject.Find("GameControlObj").GetComponent(typeof(GameFlow));
		extract = (Extract)GameObject.Find("GameControlObj").GetComponent(typeof(Extract));
		towerStateCache = (TowerStateCache)GameObject.Find("GameControlObj").GetComponent(typeof(TowerStateCache));
		towerSetUp = (TowerSetUp)GameObject.Find("GameControlObj").GetComponent(typeof(TowerSetUp));
		brickSelect = (BrickSelect)GameObject.Find("GameControlObj").GetComponent(typeof(BrickSelect));
		approx = (Approx)GameObject.Find("GameControlObj").GetComponent(typeof(Approx));
		gameTimer = (GameTimer)GameObject.Find("GameControlObj").GetComponent(typeof(GameTimer));
		camMaster = (MasterCamera)Camera.main.GetComponent(typeof(MasterCamera));
		inpMgr = (InputMgr)GameObject.Find("GameControlObj").GetComponent(typeof(InputMgr));
	}
	
	//start replay and set vars as appropriate
	public static void ReplayStart (){
		time = 0;
		gameTimer.Pause();
		// Rewinds the tower to cached state 0, the layout before the move; physics is then
		// switched off while the replay places bricks directly.
		approx.SuperApprox_RevertAll();
		towerStateCache.RestoreTowerStateID(0);
		approx.AllPhysicsOff();
		brickSelect.BrickSelect_SetSelected(towerSetUp.newBricks[MoveRecorder.currentMove.brickID]);
		brickSelect.SetSelectedFace(1);
		brickSelect.BrickSelect_SetCamera2();
		phaseIndex = 0;
		type = EReplayTYPE.FULL;
		
		// The move's recorded phase picks the replay type; a move in none of these phases replays
		// as FULL.
		if(MoveRecorder.currentMove.phase == (int)GamePhases.iTOPEXTRACTION) type = EReplayTYPE.TOPEXT;
		if(MoveRecorder.currentMove.phase == (int)GamePhases.iTOPTRANSFERED) type = EReplayTYPE.TOPTRANS;
		if(MoveRecorder.currentMove.phase == (int)GamePhases.iREPLAYSHOULDTOPPLE) type = EReplayTYPE.TOPREP;
		if(MoveRecorder.currentMove.phase == (int)GamePhases.iGAMEOVER) type = EReplayTYPE.GAMEOVER;

		// Set to -1 so the NextPhase call below lands on index 0, the first phase of the chosen
		// order.
		phaseIndex = -1;
		if(type == EReplayTYPE.FULL)
			replayPhaseOrder = fullReplayOrder;
		else if (type == EReplayTYPE.TOPEXT)
			replayPhaseOrder = topExtReplayOrder;
		else if (type == EReplayTYPE.TOPTRANS)
			replayPhaseOrder = topTransReplayOrder;
		else if (type == EReplayTYPE.TOPREP)
			replayPhaseOrder = topRepReplayOrder;
		else if (type == EReplayTYPE.GAMEOVER)
			replayPhaseOrder = gameOverReplayOrder;
		
		NextPhase();
	}
	
	public static void NextPhase (){
		phaseIndex ++;
		phase = replayPhaseOrder[phaseIndex];
	}
	
	public static void BrickAnimate (BrickData brick, Vector3 dest, Quaternion rot){
		// Eases the brick a sixteenth of the remaining way on each call: a brick 16 units away
		// ends up 15 units away, and after the 31 calls of TweenPhase about 13% of the gap is
		// left.
		brick.obj.transform.position = (brick.obj.transform.position*15f + dest) / 16.0f;
		brick.obj.transform.rotation = Quaternion.Slerp(brick.obj.transform.rotation, rot, 1.0f/16.0f);
	}
	
	public static void BrickAnimate (BrickData brick, Vector3 orig, Quaternion origRot, Vector3 dest, Quaternion destRot, float interp){
		// Places the brick absolutely between orig and dest, so the result depends only on interp
		// and not on where the brick was before.
		brick.obj.transform.position = Vector3.Lerp(orig, dest, interp);
		brick.obj.transform.rotation = Quaternion.Slerp(origRot, destRot, interp);
	}
	
	public static bool ExtractPhase (){	
		int id = MoveRecorder.currentMove.brickID;
		
		// While time is 0 to 60 the brick holds still; from time 61 it slides from its state-0
		// slot to the recorded extract position, e.g. time 90 gives interp 0.5, and it arrives at
		// time 120.
		if(time > 60){
			float interp = (time-60)/60f;
			if(interp > 1) interp = 1;
			BrickAnimate(towerSetUp.newBricks[id], towerStateCache.towerMain[0].brickCache[id].position, towerStateCache.towerMain[0].brickCache[id].rotation, MoveRecorder.currentMove.extractPosition, MoveRecorder.currentMove.extractRotation, interp);
			// Turns the camera toward the extract point: a point at x -1, z 0 gives atan2(1, 0), a
			// heading of 90 degrees.
			camMaster.camDestHeading = Mathf.Atan2(-MoveRecorder.currentMove.extractPosition.x, -MoveRecorder.currentMove.extractPosition.z);
			camMaster.camDestHeading *= Mathf.Rad2Deg;
		}
		
		time ++;
		// The 121st call returns true.
		if(time > 120){
			time = 0;
			return true;
		}
		return false;
	}
	
	public static bool TransPhase (){
		int id = MoveRecorder.currentMove.brickID;
		time ++;
		
		// Waits 130 frames, then snaps the brick over the state-1 slot at two layers above the
		// tower top. The brickHeight multiplier matches the one used in GameOverDroppedPhase.
		if(time>130){
			time = 0;
			towerSetUp.newBricks[id].obj.transform.position = towerStateCache.towerMain[1].brickCache[id].position;
			Vector3 pos = towerSetUp.newBricks[id].obj.transform.position;
			pos.y += 2.0f;
			towerSetUp.newBricks[id].obj.transform.position = pos;
			towerSetUp.newBricks[id].obj.transform.rotation = towerStateCache.towerMain[1].brickCache[id].rotation;
			// Only y is replaced here, so the brick keeps its state-1 x and z; e.g. height 18 with
			// brickHeight 0.5 puts it at y 10.
			float height = (towerSetUp.height+2) * towerSetUp.brickHeight;
			pos = towerSetUp.newBricks[id].obj.transform.position;
			pos.y = height;
			towerSetUp.newBricks[id].obj.transform.position = pos;
			return true;
		}
		
		return false;
	}
	
	public static bool TweenPhase (){
		int id;
		id = MoveRecorder.currentMove.brickID;
		if(id >= 0){
			// On each frame where the move has a brick, the face toward the camera is reselected
			// and the third camera setup is applied.
			brickSelect.SetSelectedFace(extract.EdgeFacingCam(towerSetUp.newBricks[id], false));
			brickSelect.BrickSelect_SetCamera3();
		}
		// The loop assumes bricksMax bricks in newBricks and brickCache.
		for(id = 0; id < towerSetUp.bricksMax; id ++){
			// The moved brick stays where TransPhase left it, while the rest ease toward their
			// state-1 slots for 31 frames.
			if(id == MoveRecorder.currentMove.brickID)
				continue;
			
			BrickAnimate(towerSetUp.newBricks[id], towerStateCache.towerMain[1].brickCache[id].position, towerStateCache.towerMain[1].brickCache[id].rotation);
		}
		
		time ++;
		if(time > 30){
			time = 0;
			return true;
		}
		return false;
	}
	
	public static bool TendPhase (){
		int id;
		// Blends every brick, the moved one included, from state 0 to state 1; the call with time
		// 30 uses interp 0.5, and the phase ends after 60 calls, the last with interp 59/60.
		float interp = time/60f;
		if(interp > 1) interp = 1;
		for(id = 0; id < towerSetUp.bricksMax; id ++){
			
			BrickAnimate(towerSetUp.newBricks[id], 
				towerStateCache.towerMain[0].brickCache[id].position,
				towerStateCache.towerMain[0].brickCache[id].rotation,
				towerStateCache.towerMain[1].brickCache[id].position,
				towerStateCache.towerMain[1].brickCache[id].rotation,
				interp);
			
		}
		
		time ++;
		return (time >= 60);
	}
	
	public static bool ReplacePhase (){
		int id;
		for(id = 0; id < towerSetUp.bricksMax; id ++){
			if(id == MoveRecorder.currentMove.brickID)
				continue;
			
			BrickAnimate(towerSetUp.newBricks[id], towerStateCache.towerMain[1].brickCache[id].position, towerStateCache.towerMain[1].brickCache[id].rotation);
		}
		// The moved brick is eased last, toward its own state-1 slot, like the others.
		id = MoveRecorder.currentMove.brickID;
		BrickAnimate(towerSetUp.newBricks[id], towerStateCache.towerMain[1].brickCache[id].position, towerStateCache.towerMain[1].brickCache[id].rotation);
		
		time ++;
		// After 91 frames physics is switched back on and state 1 is restored from the cache,
		// which sets each brick to the after layout rather than leaving it at its eased position.
		if(time > 90){
			time = 0;
			approx.AllPhysicsOn();
			towerStateCache.RestoreTowerStateID(1);
			return true;
		}
		return false;
	}
	
	public static bool GameOverDroppedPhase(){
		int id;
		id = MoveRecorder.currentMove.brickID;
		// Centres the camera on the moved brick's state-1 x and z, with the same heading rule as
		// ExtractPhase.
		camMaster.camDestFocalPoint.x = towerStateCache.towerMain[1].brickCache[id].position.x; 
		camMaster.camDestFocalPoint.z = towerStateCache.towerMain[1].brickCache[id].position.z;
		camMaster.camDestHeading = Mathf.Atan2(-towerStateCache.towerMain[1].brickCache[id].position.x, -towerStateCache.towerMain[1].brickCache[id].position.z);
		camMaster.camDestHeading *= Mathf.Rad2Deg;
		for(id = 0; id < towerSetUp.bricksMax; id ++){
			if(id == MoveRecorder.currentMove.brickID)
				continue;
			
			BrickAnimate(towerSetUp.newBricks[id], towerStateCache.towerMain[1].brickCache[id].position, towerStateCache.towerMain[1].brickCache[id].rotation);
		}
		id = MoveRecorder.currentMove.brickID;
		// The moved brick eases toward a point (height + 2) brick heights above its own state-1
		// slot, while the others settle into state 1; physics stays off and state 1 is not
		// restored here.
		BrickAnimate(towerSetUp.newBricks[id], (towerStateCache.towerMain[1].brickCache[id].position + new Vector3(0,(towerSetUp.height+2)*towerSetUp.brickHeight,0)), towerStateCache.towerMain[1].brickCache[id].rotation);
		
		time ++;
		if(time > 90){
			time = 0;
			return true;
		}
		return false;
	}
	
	public static bool ReplayUpdate (){
		bool nextPhase = false;
		
		// FINISHED matches no branch, so nextPhase stays false and the sequence rests at its end.
		if(phase == EReplayPhase.EXTRACT)			nextPhase = ExtractPhase();
		else if(phase == EReplayPhase.TRANS)		nextPhase = TransPhase();
		else if(phase == EReplayPhase.TWEEN)		nextPhase = TweenPhase();
		else if(phase == EReplayPhase.REPLACE)		nextPhase = ReplacePhase();
		else if(phase == EReplayPhase.GAMEOVER)		nextPhase = GameOverDroppedPhase();
		else if(phase == EReplayPhase.TEND)			nextPhase = TendPhase();
		
		if(nextPhase){
			NextPhase();
			nextPhase = false;
		}
		
		return nextPhase;
	}

	public static void ReplayFrame (){
		ReplayUpdate();
		// A touch on the screen runs a second step in the same frame, so the replay plays at
		// double speed.
		if(phase != EReplayPhase.FINISHED && inpMgr.touchCount > 0){
			ReplayUpdate();
		}
		
		//after replay, fix stuff up
		if(phase == EReplayPhase.FINISHED){
			// Any valid id from 0 to bricksMax - 1 is reselected here.
			if(MoveRecorder.currentMove.brickID >= 0 && MoveRecorder.currentMove.brickID < towerSetUp.bricksMax)
				brickSelect.BrickSelect_SetSelected(towerSetUp.newBricks[MoveRecorder.currentMove.brickID]);
			// For moves recorded as topple or game over, layers 0 through height-2 are passed to
			// SuperApprox_Layers with 6, the top layer height-1 is de-approximated, and the game
			// enters the topple phase.
			if(MoveRecorder.currentMove.phase == (int)GamePhases.iREPLAYSHOULDTOPPLE || MoveRecorder.currentMove.phase == (int)GamePhases.iGAMEOVER){
				approx.SuperApprox_Layers(0, towerSetUp.height-2, 6);
				towerSetUp.DeApproximateLayer(towerSetUp.height-1);
				gameFlow.SetGamePhase(GamePhases.iREPLAYSHOULDTOPPLE);
			}else if(MoveRecorder.currentMove.phase == (int)GamePhases.iTOPTRANSFERED || MoveRecorder.currentMove.phase == (int)GamePhases.iTOPEXTRACTION){
				// For top moves, the selected brick is taken out of its layer only if that layer
				// holds more than one brick.
				if(brickSelect.GetSelectedBrickData() != null){
					if(towerSetUp.layers[brickSelect.GetSelectedBrickData().row].brickCount > 1)
						towerSetUp.BrickRemoveFromLayer(brickSelect.GetSelectedBrickData());
					brickSelect.BS_SetApproxForInteractions();
				}
				gameFlow.SetGamePhase(GamePhases.iREPLAYSHOULDTOPPLE);
			}else{
				// For an ordinary move the selection is cleared, the camera swings 45 degrees
				// unless the gyro camera is in use, and the next turn starts.
				brickSelect.BS_SetApproxForInteractions();
				brickSelect.Clear_Selected();
				if(!ProfileManager.GetUseGyroCamera())
					camMaster.camDestHeading += 45;
				camMaster.camDestDistance = 11;
				camMaster.camDestPitch = 20;
				gameFlow.Fennoro_TurnStart();
			}
			// Every outcome ends with physics on and the game timer restarted, which undoes the
			// pause and physics-off from ReplayStart.
			approx.AllPhysicsOn();
			gameTimer.Start();
		}
	}
}
