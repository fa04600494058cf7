/*
 * Builds and runs the end-of-game screen on the OSD camera's layer. Awake picks one of three
 * layouts by game mode: online multiplayer, pass-and-play, or single-player arcade/classic. It
 * fills the three-slot GameOverOSDText array, creates banner, sticker, label and button images,
 * and works out whether the result is a good score. Show and Hide switch those elements and the
 * background paper on and off, and enable or disable the component, so Update only reacts to
 * touches while the screen is visible. TurnOff hides everything and destroys the component.
 */
using UnityEngine;
using System; // System.Serializable

[System.Serializable]
public class OSDGameOver : MonoBehaviour {
	/// <summary>
	/// Awake fills these references by looking up the ApplicationController, GameControlObj and
	/// OSDCamera objects by name; later methods use them without null checks, so Awake must have
	/// run first.
	/// </summary>
	private TaskManagerScript taskMgrScript;
	private InputMgr inpMgr;
	private GameFlow gameFlow;
	private TowerSetUp towerSetUpScript;
	private ArcadeScript arcadeScript;
	private PassNPlay pnpScript;
	private OnlineMultiplayerManagerScript onlineMgrScript;
	private OSDElements OSDEle;
	//assets
	private Texture2D bannerImage, restartImage, quitImage;
	//gui elements
	private OSD_ImageElement bannerEle, scoreStickerEle, scoreTargetEle, restartEle, quitEle;
	//
	private bool bGoodScore;
	/// <summary>
	/// Result of ProfileManager.IsHighScore. 1 or 4 shows the personal-best text, 3 the weekly-best
	/// text, and any other value of 1 or more the leaderboard text; 2 or 4 also logs a local
	/// leaderboard entry when the score is submitted on restart. It is forced to 0 in demo builds
	/// and in pass-and-play.
	/// </summary>
	private int iGoodScoreType;
	/// <summary>
	/// Arcade player score or classic tower height, read once in Awake and later submitted on
	/// restart.
	/// </summary>
	private int iScore;
	/// <summary>
	/// Minutes from the game timer, read once in Awake; both IsHighScore and SubmitScore get this
	/// same value even if the timer changes afterwards.
	/// </summary>
	private float fTimeResult;
	/// <summary>
	/// Camera passed to every HitTest, so touch positions are tested in OSD screen space.
	/// </summary>
	private Camera OSDCam;
	private int OSDLayer;
	/// <summary>
	/// Set to 5 in online mode; each Update frame that sees a manager error spends one retry. With
	/// 5, frames one to five retry and the sixth errored frame abandons the game.
	/// </summary>
	public int onlineFailPostingRetryCount;
	/// <summary>
	/// Slot 0 is an empty header text, slot 1 the main message, slot 2 the score or winner name;
	/// slot 2 is only filled outside online mode.
	/// </summary>
	public OSD_TextElement[] GameOverOSDText;
	public int iTouchEle;
	public int iReleasedEle;
	
	/// <summary>
	/// Runs before Awake, so every element Awake creates is put on layer 9.
	/// </summary>
	public OSDGameOver(){OSDLayer=9;}
	
	/// <summary>
	/// Builds the whole layout once, when OSDManager.AddGameOver adds the component just before
	/// calling Show, so it reflects game and profile state at that moment.
	/// </summary>
	public void Awake()
	{
		taskMgrScript = (TaskManagerScript)GameObject.Find("ApplicationController")
			.GetComponent(typeof(TaskManagerScript));
		gameFlow = (GameFlow)GameObject.Find("GameControlObj")
			.GetComponent(typeof(GameFlow));
		arcadeScript = (ArcadeScript)GameObject.Find("GameControlObj")
			.GetComponent(typeof(ArcadeScript));
		towerSetUpScript = (TowerSetUp)GameObject.Find("GameControlObj")
			.GetComponent(typeof(TowerSetUp));
		inpMgr = (InputMgr)GameObject.Find("GameControlObj")
			.GetComponent(typeof(InputMgr));
		GameTimer gameTimer = (GameTimer)GameObject.Find("GameControlObj")
			.GetComponent(typeof(GameTimer));
		onlineMgrScript = ((OnlineMultiplayerManagerScript)GameObject.Find("ApplicationController")
			.GetComponent(typeof(OnlineMultiplayerManagerScript)));
		pnpScript = (PassNPlay)GameObject.Find("GameControlObj").GetComponent(typeof(PassNPlay));
		
		OSDCam = (Camera)GameObject.Find("OSDCamera").GetComponent(typeof(Camera));
		OSDEle = (OSDElements)GameObject.Find("OSDCamera").GetComponent(typeof(OSDElements));

		// On Mac, elements are centred horizontally through OSD_GetMacCenteredPosX or x 160 with
		// lower-centre anchors; other screen sizes use fixed x positions.
		bool isMacBuild = (taskMgrScript.UIScreenSize == ScreenSize.GAME_SCREEN_MAC)? true : false;
		
		//game over
		GameOverOSDText = new OSD_TextElement[3];
		// Slot 0 is created in every mode; each branch below then decides whether it stays active.
		GameOverOSDText[0] = OSDMeshUtils.CreateText(string.Empty, OSDLayer);
		OSDEle.OSD_TextApplyFont(GameOverOSDText[0]); 
		GameOverOSDText[0].go.transform.position = OSDMeshUtils.FontCoord(new Vector3(120,354,5));
	
		// The time is read once here, so later timer resets do not change what is submitted.
		fTimeResult = gameTimer.GetFloatMinutes();
	
		if(taskMgrScript.GetGameModeOnlineMultiplayer() == true)
		{
			// Resets the retry budget that Update spends on posting errors.
			onlineFailPostingRetryCount = 5;
			bGoodScore = false;
			GameOverOSDText[0].go.active = false;
			//banner
			bannerImage = (Texture2D)Resources.Load("Textures/Sticker_Online", typeof(Texture2D));
			bannerEle = OSDMeshUtils.CreateImage( bannerImage, OSDLayer,
				TaskManagerScript.uiScaleFactor);
			int bannerPosX = (int)((isMacBuild)?
				OSDEle.OSD_GetMacCenteredPosX(bannerImage.width): 130);
			bannerEle.go.transform.position = OSDMeshUtils.FontCoord(
				new Vector3(bannerPosX,335,5));

			float fEarnedXpForWinner = onlineMgrScript.GetEarnedXpForWinner();
			float fEarnedXpForLoser = onlineMgrScript.GetEarnedXpForLoser();
			// ResumeWatchGameOver is treated as a local win: the player is shown the winner XP and
			// the opponent the loser XP. Otherwise the two figures swap and a loss stat is logged
			// instead of a win.
			if(onlineMgrScript.onlineCurrentState == OnlineMgrState.ResumeWatchGameOver)
			{
				GameOverOSDText[1] = OSDMeshUtils.CreateText("Congratulations!\nYou won the game!\nYou earned " +
					fEarnedXpForWinner + " XP\n" + onlineMgrScript.GetCurrentGameOpponentDisplayName() +
					" earned " + fEarnedXpForLoser + " XP", OSDLayer);
				StatLog.LogStat(EStatItem.WIN_MULTIPLAYER_GAME, 0);
			}
			else
			{
				GameOverOSDText[1] = OSDMeshUtils.CreateText("Unlucky!\nYou lost the game.\nYou earned " +
					fEarnedXpForLoser + " XP\n" + onlineMgrScript.GetCurrentGameOpponentDisplayName() +
					" earned " + fEarnedXpForWinner + " XP", OSDLayer);
				StatLog.LogStat(EStatItem.LOSE_MULTIPLAYER_GAME, 0);
			}
			GameOverOSDText[1].guiText.alignment = TextAlignment.Center;
			GameOverOSDText[1].guiText.anchor = ( isMacBuild )?
				TextAnchor.LowerCenter : GameOverOSDText[1].guiText.anchor;
			OSDEle.OSD_TextApplyFont(GameOverOSDText[1]);
			int textPosX = ( isMacBuild )? 160 : 90;
			Rect textBounding = GameOverOSDText[1].guiText.GetScreenRect();
			// Centres the message on x 160 by subtracting half its scaled width. For example, a
			// width of 100 with resolutionScale.x 1 gives x 110. The font must already be applied
			// so that GetScreenRect measures the final text.
			GameOverOSDText[1].go.transform.position = OSDMeshUtils.FontCoord(
				new Vector3(160-(TaskManagerScript.resolutionScale.x*textBounding.width/2),
					230,7));
			// The rematch reminder is queued only while the profile says the player has not been
			// reminded yet.
			if(ProfileManager.GetRemindedAboutRematch() == false)
				onlineMgrScript.PushPendingNoticeStack(
					PushNotificationType.REMATCH_REMINDER, string.Empty, 0);
			OSDEle.OSD_TextApplyFont(GameOverOSDText[1]);
			GameOverOSDText[1].guiText.material.color = new Color(1,1,1);
			GameOverOSDText[1].guiText.alignment =  TextAlignment.Center;
		}
		else if(taskMgrScript.GetGameModePassNPlay() == true)
		{
			// Pass-and-play always shows the winner's name in slot 2 under a fixed "You Won!"
			// line.
			GameOverOSDText[0].go.active = false;
			bannerImage = (Texture2D)Resources.Load("Textures/CongratulationStars", typeof(Texture2D));
			bannerEle = OSDMeshUtils.CreateImage( bannerImage, OSDLayer,
				TaskManagerScript.uiScaleFactor);
			int bannerPosX = (int)((isMacBuild)?
				OSDEle.OSD_GetMacCenteredPosX(bannerImage.width): 36);
			bannerEle.go.transform.position = OSDMeshUtils.FontCoord(
				new Vector3(bannerPosX,280,5));
			// The winner index from PassNPlay is turned into a display name by the task manager.
			GameOverOSDText[2] =  OSDMeshUtils.CreateText(taskMgrScript.GetPlayerDisplayName(
				pnpScript.PNP_GetWinner()), OSDLayer);
			OSDEle.OSD_TextApplyFont(GameOverOSDText[2]);
			int x = (isMacBuild)? 160 : 123;
			int y = (isMacBuild)? 207 : 210;
			GameOverOSDText[2].guiText.anchor = ( isMacBuild )?
				TextAnchor.LowerCenter : GameOverOSDText[2].guiText.anchor;
			GameOverOSDText[2].go.transform.position = OSDMeshUtils.FontCoord(
				new Vector3( x,y,6));

			GameOverOSDText[1] = OSDMeshUtils.CreateText("You Won!", OSDLayer);
			OSDEle.OSD_TextApplyFont(GameOverOSDText[1]);
			GameOverOSDText[1].guiText.material.color = new Color(1,1,1);
			// add text
			int textPosX = ( isMacBuild )? 160 : 128;
			GameOverOSDText[1].guiText.anchor = ( isMacBuild )?
				TextAnchor.LowerCenter : GameOverOSDText[1].guiText.anchor;
			GameOverOSDText[1].go.transform.position = OSDMeshUtils.FontCoord(
				new Vector3(textPosX,250,7));

			//sticker
			scoreStickerEle = OSDMeshUtils.CreateImage( taskMgrScript.headerSticker, 
				OSDLayer, TaskManagerScript.uiScaleFactor);
			int stickerPosX = (int)((isMacBuild)? 
				OSDEle.OSD_GetMacCenteredPosX(taskMgrScript.headerSticker.width): 100);
			scoreStickerEle.go.transform.position = OSDMeshUtils.FontCoord(
				new Vector3(stickerPosX,200,5));
			// The highscores label is drawn at 60% of the normal UI scale so it fits on the
			// sticker.
			Vector2 labelScale = TaskManagerScript.uiScaleFactor*0.6f;
			scoreTargetEle = OSDMeshUtils.CreateImage( taskMgrScript.buttonHighscores, 
				OSDLayer, labelScale );
			// On Mac, the label sits 22 units left of the centred sticker position.
			int labelPosX = (int)((isMacBuild)? 
				OSDEle.OSD_GetMacCenteredPosX(taskMgrScript.headerSticker.width) - 
				22: 58);
			scoreTargetEle.go.transform.position = OSDMeshUtils.FontCoord(
				new Vector3(labelPosX,188,6));
			
			// Pass-and-play counts as a good score with type 0, so it gets the sticker layout,
			// lower buttons and the high-score sound. On restart no score is submitted, because
			// neither the arcade nor the classic condition holds.
			iGoodScoreType = 0;
			bGoodScore = true;
		}
		else
		{
			//calculate the score/layers
			EProfileLeaderboard leaderboard = default(EProfileLeaderboard); 
			if(taskMgrScript.GetGameModeArcade() == true)
			{
				iScore = arcadeScript.GetPlayerScore();
				leaderboard = EProfileLeaderboard.ARCADE;
			}
			else if(taskMgrScript.GetGameModeClassic() == true)
			{
				iScore = towerSetUpScript.height;
				leaderboard = EProfileLeaderboard.CLASSIC;
			}
			// Demo builds never reach IsHighScore, so they always get the plain score layout.
			if(SysInfoLibPlugin.SI_AppIsDemo() == true)
			{
				iGoodScoreType = 0;
				bGoodScore = false;
			}
			else
			{
				iGoodScoreType = ProfileManager.IsHighScore(leaderboard,iScore,fTimeResult);
				// Any type of 1 or more counts as good; 0 or a negative value takes the
				// no-highscore branch.
				bGoodScore = (iGoodScoreType >= 1)? true : false;
			}

			if(bGoodScore == true)
			{
				// Only one mode branch below can run, so at most 25 coins are earned.
				int coinsEarned = 0;
				bannerImage = (Texture2D)Resources.Load("Textures/CongratulationStars", typeof(Texture2D));
				bannerEle = OSDMeshUtils.CreateImage( bannerImage, OSDLayer,
					TaskManagerScript.uiScaleFactor);
				int bannerPosX = (int)((isMacBuild)?
					OSDEle.OSD_GetMacCenteredPosX(bannerImage.width): 36);
				bannerEle.go.transform.position = OSDMeshUtils.FontCoord(
					new Vector3(bannerPosX,300,5));
				GameOverOSDText[0].go.active = false;
				// new text
				if(taskMgrScript.GetGameModeArcade() == true)
				{
					// Coins are given when a best name already exists for the leaderboard or when
					// the played-arcade tracker is still 0.
					if((ProfileManager.GetBestNameForLeaderboard(EProfileLeaderboard.ARCADE) != string.Empty) ||
					   (ProfileManager.GetTrackerValue(EProfileTrackers.PLAYED_ARCADE) == 0))
					{
						coinsEarned += 25;
					}
				}
				else if(taskMgrScript.GetGameModeClassic() == true)
				{
					if((ProfileManager.GetBestNameForLeaderboard(EProfileLeaderboard.CLASSIC) != string.Empty) ||
					   (ProfileManager.GetTrackerValue(EProfileTrackers.PLAYED_CLASSIC) == 0))
					{
						coinsEarned += 25;
					}
				}
				// Two-line messages with coins are placed at y 255 and one-line messages at y 260,
				// so both sit at about the same visual height.
				if( (iGoodScoreType == 1)||(iGoodScoreType == 4) ){
					if( coinsEarned > 0 ){
						GameOverOSDText[1] = OSDMeshUtils.CreateText("New personal best!\n " + coinsEarned + " Coins!", OSDLayer);
						int textPosX = ( isMacBuild )? 160 : 70;
						GameOverOSDText[1].guiText.anchor = ( isMacBuild )?
							TextAnchor.LowerCenter : GameOverOSDText[1].guiText.anchor;
						GameOverOSDText[1].go.transform.position = OSDMeshUtils.FontCoord(
							new Vector3(textPosX,255,7));
					} else {
						GameOverOSDText[1] = OSDMeshUtils.CreateText("New personal best!", OSDLayer);
						int textPosX = ( isMacBuild )? 160 : 70;
						GameOverOSDText[1].guiText.anchor = ( isMacBuild )?
							TextAnchor.LowerCenter : GameOverOSDText[1].guiText.anchor;
						GameOverOSDText[1].go.transform.position = OSDMeshUtils.FontCoord(
							new Vector3(textPosX,260,7));
					}
				} else if( iGoodScoreType == 3 ){
					if( coinsEarned > 0 ){
						GameOverOSDText[1] = OSDMeshUtils.CreateText("New weekly best!\n " + coinsEarned + " Coins!", OSDLayer);
						int textPosX = ( isMacBuild )? 160 : 70;
						GameOverOSDText[1].guiText.anchor = ( isMacBuild )?
							TextAnchor.LowerCenter : GameOverOSDText[1].guiText.anchor;
						GameOverOSDText[1].go.transform.position = OSDMeshUtils.FontCoord(
							new Vector3(textPosX,255,7));
					} else {
						GameOverOSDText[1] = OSDMeshUtils.CreateText("New weekly best!", OSDLayer);
						int textPosX = ( isMacBuild )? 160 : 70;
						GameOverOSDText[1].guiText.anchor = ( isMacBuild )?
							TextAnchor.LowerCenter : GameOverOSDText[1].guiText.anchor;
						GameOverOSDText[1].go.transform.position = OSDMeshUtils.FontCoord(
							new Vector3(textPosX,260,7));
					}
				} else {
					if( coinsEarned > 0 ){
						GameOverOSDText[1] = OSDMeshUtils.CreateText("On the Leaderboard!\n  " + coinsEarned + " Coins!", OSDLayer);
						int textPosX = ( isMacBuild )? 160 : 65;
						GameOverOSDText[1].guiText.anchor = ( isMacBuild )?
							TextAnchor.LowerCenter : GameOverOSDText[1].guiText.anchor;
						GameOverOSDText[1].go.transform.position = OSDMeshUtils.FontCoord(
							new Vector3(textPosX,255,7));
					} else {
						GameOverOSDText[1] = OSDMeshUtils.CreateText("On the Leaderboard!", OSDLayer);
						int textPosX = ( isMacBuild )? 160 : 65;
						GameOverOSDText[1].guiText.anchor = ( isMacBuild )?
							TextAnchor.LowerCenter : GameOverOSDText[1].guiText.anchor;
						GameOverOSDText[1].go.transform.position = OSDMeshUtils.FontCoord(
							new Vector3(textPosX,260,7));
					}
				}
				// Coins are credited here in Awake, as soon as the screen is built, not when the
				// score is submitted on restart.
				if( coinsEarned > 0 )
					ProfileManager.SetCurrency( ProfileManager.GetCurrency() + coinsEarned );
				OSDEle.OSD_TextApplyFont(GameOverOSDText[1]);
				GameOverOSDText[1].guiText.material.color = new Color(1,1,1);
				// The score is anchored lower-right at x 222 on non-Mac screens, so numbers of
				// different lengths line up on the right edge.
				GameOverOSDText[2] =  OSDMeshUtils.CreateText("" + iScore, OSDLayer);
				OSDEle.OSD_TextApplyFont(GameOverOSDText[2]);
				GameOverOSDText[2].guiText.anchor = ( isMacBuild )?
					TextAnchor.LowerCenter : TextAnchor.LowerRight;
				GameOverOSDText[2].go.transform.position = OSDMeshUtils.FontCoord(
					new Vector3(((isMacBuild)? 160 : 222),((isMacBuild)? 207 : 210),6));

				//sticker
				scoreStickerEle = OSDMeshUtils.CreateImage( taskMgrScript.headerSticker, 
					OSDLayer, TaskManagerScript.uiScaleFactor);
				int stickerPosX = (int)((isMacBuild)? 
					OSDEle.OSD_GetMacCenteredPosX(taskMgrScript.headerSticker.width): 100);
				scoreStickerEle.go.transform.position = OSDMeshUtils.FontCoord(
					new Vector3(stickerPosX,200,5));
				Vector2 labelScale = TaskManagerScript.uiScaleFactor*0.6f;
				scoreTargetEle = OSDMeshUtils.CreateImage( taskMgrScript.buttonHighscores, 
					OSDLayer, labelScale );
				int labelPosX = (int)((isMacBuild)? 
					OSDEle.OSD_GetMacCenteredPosX(taskMgrScript.headerSticker.width) - 
					22: 58);
				scoreTargetEle.go.transform.position = OSDMeshUtils.FontCoord(
					new Vector3(labelPosX,188,6));
			}
			else
			{ //no highscores page
				// The no-highscore layout keeps slot 0 visible and places an empty slot 2 at the
				// same position, so all three slots exist for Show, Hide and CheckTouchText.
				GameOverOSDText[0].go.active = true;

				GameOverOSDText[2] = OSDMeshUtils.CreateText(string.Empty, OSDLayer);
				OSDEle.OSD_TextApplyFont(GameOverOSDText[2]); 
				GameOverOSDText[2].go.transform.position = OSDMeshUtils.FontCoord(new Vector3(120,354,5));
				GameOverOSDText[2].go.active = true;
				
				if(taskMgrScript.GetGameModeArcade() == true)
					GameOverOSDText[1] = OSDMeshUtils.CreateText("You got a Score of " + 
					                                             arcadeScript.GetPlayerScore() + "!", OSDLayer);
				else if(taskMgrScript.GetGameModeClassic() == true)
					GameOverOSDText[1] = OSDMeshUtils.CreateText("You got " + 
					                                             towerSetUpScript.height + " Layers!", OSDLayer);
				// The font is applied before positioning; arcade and classic messages differ only
				// in their non-Mac x position (70 or 80).
				OSDEle.OSD_TextApplyFont(GameOverOSDText[1]);
				if(taskMgrScript.GetGameModeArcade() == true)
				{
					int textPosX = ( isMacBuild )? 160 : 70;
					GameOverOSDText[1].guiText.anchor = ( isMacBuild )?
						TextAnchor.LowerCenter : GameOverOSDText[1].guiText.anchor;
					GameOverOSDText[1].go.transform.position = OSDMeshUtils.FontCoord(
						new Vector3(textPosX,290,7));
				} else if(taskMgrScript.GetGameModeClassic() == true)
				{
					int textPosX = ( isMacBuild )? 160 : 80;
					GameOverOSDText[1].guiText.anchor = ( isMacBuild )?
						TextAnchor.LowerCenter : GameOverOSDText[1].guiText.anchor;
					GameOverOSDText[1].go.transform.position = OSDMeshUtils.FontCoord(
						new Vector3(textPosX,290,7));
				}
				GameOverOSDText[1].guiText.material.color = new Color(1,1,1);
			}
		}

		// Online mode gets no buttons: there, any touch release in Update ends the game.
		if( !taskMgrScript.GetGameModeOnlineMultiplayer() ){
			// Play
			int quitElePosY;
			int restartElePosY;
			int quitEleLeftPos;
			int restartEleLeftPos;
			restartImage = (Texture2D)Resources.Load("Textures/PlayAgain", typeof(Texture2D));
			restartEle = OSDMeshUtils.CreateImage( restartImage, OSDLayer,
				TaskManagerScript.uiScaleFactor);
			// Quit
			quitImage = (Texture2D)Resources.Load("Textures/Quit", typeof(Texture2D));
			quitEle = OSDMeshUtils.CreateImage( quitImage, OSDLayer,
				TaskManagerScript.uiScaleFactor);

			// The Mac quit x is 160 minus twice the scaled texture width. For example, width 64
			// with both scales at 1 gives x 32, while restart starts at 160.
			quitEleLeftPos = (int)((isMacBuild)? (160 - quitImage.width *
				TaskManagerScript.uiScaleFactor.x *
				TaskManagerScript.resolutionScale.x * 2): 60);
			restartEleLeftPos = (isMacBuild)? 160 : 150;

			if(bGoodScore == true)
			{
				// Good-score layouts put the buttons lower (y 140/138) to leave room for the
				// sticker; otherwise y is 220/218.
				quitElePosY = 140;
				// Restart sits 2 units above quit in both layouts.
				restartElePosY = 138;
				quitEle.go.transform.position = OSDMeshUtils.FontCoord(
					new Vector3(quitEleLeftPos,quitElePosY,5));
				restartEle.go.transform.position = OSDMeshUtils.FontCoord(
					new Vector3(restartEleLeftPos,restartElePosY,5));
			}
			else
			{
				quitElePosY = 220;
				restartElePosY = 218;
				quitEle.go.transform.position = OSDMeshUtils.FontCoord(
					new Vector3(quitEleLeftPos,quitElePosY,5));
				restartEle.go.transform.position = OSDMeshUtils.FontCoord(
					new Vector3(restartEleLeftPos,restartElePosY,5));
			}
		}

	}

	/// <summary>
	/// Scans all three slots and returns the last index hit, so a later slot wins when slots
	/// overlap; -1 means nothing was touched.
	/// </summary>
	public int CheckTouchText( Vector3 pos )
	{
		int touchedIndex = -1;
		for( int i = 0; i < 3; i++ )
			if( GameOverOSDText[i].guiText.HitTest(pos, OSDCam) == true )
				touchedIndex = i;
		return touchedIndex;
	}

	public void Update()
	{
		// Finger 0's position is read every frame but is only used when a release is detected
		// below.
		Vector3 touchPos = inpMgr.InpMgr_GetTouchPos(0);
		if(taskMgrScript.GetGameModeOnlineMultiplayer() == true)
		{
			if(inpMgr.InpMgr_GetTouchReleased(0) == true)
			{
				// Any release hands the game-over to the online manager; the error check below
				// still runs in the same frame.
				onlineMgrScript.SetGameOver();
			}
			// The check runs every frame while the error persists, so the retries can be used up
			// within consecutive frames.
			if(onlineMgrScript.GetError() != OnlineMgrErrorCodes.None)
			{
				if(onlineFailPostingRetryCount > 0)
				{
					onlineMgrScript.RetryProcessingGame();
					onlineFailPostingRetryCount--;
				}
				else
				{
					onlineMgrScript.AbandonProcessingGame();
				}
			}
		}
		else
		{
			if( inpMgr.InpMgr_GetTouchReleased(0) == true )
			{
				// Restart is tested before quit, so a touch that hits both restarts the game.
				if( restartEle.guiTexture.HitTest(touchPos, OSDCam) == true )
				{
					//save the score for local leaderboards
					if(bGoodScore == true )
					{
						// Scores are saved only on restart and only when a best name exists for
						// that leaderboard; quitting never submits a score.
						if((taskMgrScript.GetGameModeArcade() == true)&&
						   (ProfileManager.GetBestNameForLeaderboard(EProfileLeaderboard.ARCADE) != string.Empty))
						{
							ProfileManager.SubmitScore(	
							                           EProfileLeaderboard.ARCADE,
							                           ProfileManager.GetBestNameForLeaderboard(EProfileLeaderboard.ARCADE), 
							                           iScore, 
							                           fTimeResult);
							if( (iGoodScoreType == 2) || (iGoodScoreType == 4) )
								StatLog.LogStat(EStatItem.GOT_LOCAL_LEADERBOARD_ENTRY, 0); 
						}
						else if((taskMgrScript.GetGameModeClassic() == true)&&
						        (ProfileManager.GetBestNameForLeaderboard(EProfileLeaderboard.CLASSIC) != string.Empty))
						{
							ProfileManager.SubmitScore(	
							                           EProfileLeaderboard.CLASSIC,
							                           ProfileManager.GetBestNameForLeaderboard(EProfileLeaderboard.CLASSIC), 
							                           iScore, 
							                           fTimeResult);
							if( (iGoodScoreType == 2) || (iGoodScoreType == 4) )
								StatLog.LogStat(EStatItem.GOT_LOCAL_LEADERBOARD_ENTRY, 0); 
						}
					}
					
					
					StatLog.LogStat(EStatItem.RESTART_GAME, 0);

					// The click sound is stopped before it is played, so repeated taps restart the
					// sound instead of stacking it.
					AudioManager.StopSoundEffect((int)SoundEffectsIDs.CLICK);
					AudioManager.Play(AudioTag.SOUNDFX, (int)SoundEffectsIDs.CLICK, 1.0f, 1.0f, false); //play again 
					// The game flow leaves game-over first, then the mode-specific reset runs,
					// then the intro phase starts.
					gameFlow.ResumeFromGameOver();
					if( taskMgrScript.GetGameModeArcade() == true )
					{
						arcadeScript.RestartGame();
						gameFlow.SetGamePhase_Intro();
					}
					else
					{
						// Classic mode also resets the shared static game timer; the arcade
						// restart does not touch it.
						towerSetUpScript.ResetTower();
						GameFlow.gameTimer.Reset();
						gameFlow.SetGamePhase_Intro();
					}
				}
				else if( quitEle.guiTexture.HitTest(touchPos, OSDCam) == true )
				{
					// Shuts the game down before rolling the UI back to environment options.
					gameFlow.Fennoro_Shutdown();
					taskMgrScript.RollBackToUIStage(UIStage.EnvironmentOptions);	
				}
			}
		}
	}

	public void Hide()
	{
		// Online mode only hides slot 1 and the banner, because that layout never built the
		// buttons or the sticker.
		if( taskMgrScript.GetGameModeOnlineMultiplayer() == true )
		{
			GameOverOSDText[1].go.active = false;
			if( bannerEle != null )
				bannerEle.go.active = false;
			OSDEle.OSDPaper_Hide();
		}
		else
		{
			for( int i = 0; i < 3; i ++ )
				GameOverOSDText[i].go.active = false;
			// The sticker and label are created only in good-score layouts, so they are only
			// hidden here.
			if( bGoodScore == true )
			{
				scoreStickerEle.go.active = false;
				scoreTargetEle.go.active = false;
			}
			
			if( bannerEle != null )
				bannerEle.go.active = false;
			if( restartEle != null )
				restartEle.go.active = false;
			if( quitEle != null )
				quitEle.go.active = false;
			OSDEle.OSDPaper_Hide();
		}
		// Disabling the component stops Update, so touches are ignored while the screen is hidden.
		this.enabled = false;
	}

	public void Show()
	{
		float paperPosX;
		// The paper x is 34 on iPad, centred on the paper texture on Mac, and 10 on other screen
		// sizes.
		if( taskMgrScript.UIScreenSize == ScreenSize.GAME_SCREEN_IPAD )
			paperPosX = 34;
		else if( taskMgrScript.UIScreenSize == ScreenSize.GAME_SCREEN_MAC )
			paperPosX = OSDEle.OSD_GetMacCenteredPosX(taskMgrScript.paperTop.width);
		else
			paperPosX = 10;

		if( taskMgrScript.GetGameModeOnlineMultiplayer() == true )
		{
			OSDEle.OSDPaper_Set(new Vector3(paperPosX,300,3),EPAPERLENGTH.eONE,false);
			// In online mode the high-score sound plays only for a win.
			if( onlineMgrScript.onlineCurrentState == OnlineMgrState.ResumeWatchGameOver )
				AudioManager.Play(AudioTag.SOUNDFX, (int)SoundEffectsIDs.HIGH_SCORE_1, 1.0f, 1.0f, false); // result
		}
		else
		{
			// Reactivates all three slots, including slot 0, which Awake hid in good-score and
			// pass-and-play layouts.
			for( int i = 0; i < 3; i ++ )
				GameOverOSDText[i].go.active = true;
			if( bGoodScore == true )
			{
				// Good-score layouts use the longer paper (eTWO) to fit the sticker and the lower
				// buttons.
				OSDEle.OSDPaper_Set(new Vector3(paperPosX,300,3),EPAPERLENGTH.eTWO,false);
				AudioManager.Play(AudioTag.SOUNDFX, (int)SoundEffectsIDs.HIGH_SCORE_1, 1.0f, 1.0f, false); // result
			}
			else
				OSDEle.OSDPaper_Set(new Vector3(paperPosX,300,3),EPAPERLENGTH.eONE,false);
		}

		this.enabled = true;
	}
	
	/// <summary>
	/// The element GameObjects are only deactivated through Hide; only this component is destroyed,
	/// and the texture references are dropped.
	/// </summary>
	public void TurnOff()
	{
		Hide();
		this.enabled = false;
		bannerImage = null;
		restartImage = null;
		quitImage = null;
		GameObject.Destroy(this);
	}
}
