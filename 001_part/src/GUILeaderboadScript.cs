/*
 * Runs the high-score screen. It builds a scrolling collection of paper, stickers, tab buttons,
 * the user's own rank line and a Leaderboard list, then drives it each frame and tears it down
 * when the user leaves. Awake loads textures and calls SetupScreen once. Update takes input from
 * the parent MenuControllerScript, routes presses to the view-mode, leaderboard-type, back and
 * achievements buttons, and refreshes the user's rank text. OnGUI draws the collection, tiling
 * paper to the list's length. Leaving takes two steps: QueueNewScreen sets transitioningOut,
 * Update plays each button's shrink animation until all finish, and SetNewScreen then calls
 * EndScene before asking the parent to change stage.
 */
using UnityEngine;

[System.Serializable]
public class GUILeaderboadScript : MonoBehaviour
{
	/// <summary>
	/// Found on the same GameObject in Awake; it supplies the input data every frame and performs
	/// the navigation when the screen is left.
	/// </summary>
	public MenuControllerScript parentScript;
	public TaskManagerScript taskMgrScript;
	public bool showLocalLeaderBoard = false;
	public bool showOnlineLeaderBoard = false;
	public VerticalScrollList leaderboardList;
	
	/// <summary>
	/// Order matters: SetupScreen maps VIEW_ARCADE to index 0 and VIEW_CLASSIC to index 1, and the
	/// arrow buttons step through this array by currentModeIndex, so reordering it here or in the
	/// inspector puts the two out of step.
	/// </summary>
	public LeaderboardViewMode[] modesArray = new LeaderboardViewMode[] {LeaderboardViewMode.VIEW_ARCADE, LeaderboardViewMode.VIEW_CLASSIC};

	public UIPaperObject[] paperBackground;
	public UIHeaderStickerObject headerSticker;
	public Rect headerStickerPosition;
	
	public float headerStickerRotation;
	
	/// <summary>
	/// Slots by index: 0 back, 1 achievements, 2 left arrow, 3 right arrow, 4 classic sticker, 5
	/// arcade sticker, 6 global tab, 7 weekly tab, 8 local tab, 9 plugin leaderboard tab. Update
	/// addresses them by these numbers, so SetupScreen and the input code must change together.
	/// </summary>
	public UIButtonObject[] buttons;
	
	public UITextureObject highScoreTexture;
	public UITextObject localButtonText;
	public UITextObject globalButtonText;
	public UITextObject weeklyButtonText_1;
	public UITextObject weeklyButtonText_2;
	public UITextObject gameCentreButtonText_1;
	public UITextObject gameCentreButtonText_2;
	
	public Rect workingPosition;
	/// <summary>
	/// Resting positions of the back and achievements buttons; Update slides each button either
	/// here or one button width beyond, depending on scrolling and screen size.
	/// </summary>
	public Rect backButtonPosition;
	public Rect achievementButtonPosition;
	public float scale;
	
	/// <summary>
	/// Set by QueueNewScreen; while true, Update skips all input handling and only runs the exit
	/// animations.
	/// </summary>
	public bool transitioningOut = false;

	/// <summary>
	/// True only when the plugin reports both support and an authenticated player; it gates the
	/// plugin tab's labels.
	/// </summary>
	public bool supportsGameCentre;
	
	public ScreenCollection leaderboardScreenCollection;
	
	public LeaderboardViewMode currentMode;
	/// <summary>
	/// Position of currentMode within modesArray; the arrow buttons are enabled only while a step
	/// in their direction stays inside the array.
	/// </summary>
	public int currentModeIndex;
	
	/// <summary>
	/// Scratch vector reused for each slide target within one frame.
	/// </summary>
	public Vector2 slideDestination;
	
	public float spacing = 0;
	
	/// <summary>
	/// Chosen by QueueNewScreen: true returns to the previous UI stage, false opens achievements.
	/// </summary>
	public bool m_navigateBack = false;

	//background
	public UITextureObject leaderboardPaperTop;
	public UITextureObject leaderboardPaperBottom;
	public UITextureObject leaderboardPaperMiddle;
	
	public UIHeaderStickerObject leaderboardHeader;
	public UITextureObject blackLine;
	
	public UITextObject userName;
	public UITextObject userRank;
	public UITextObject userScore;

	/// <summary>
	/// Built in SetupScreen and added to the collection; Update reads the user's rank, score and
	/// time from it, and OnGUI reads its extents.
	/// </summary>
	public Leaderboard leaderboard;

	public UISideBlocks sideBlocks;


	//textures
	public Texture2D titleHighscores;
	public Texture2D enviroLeftButton;
	public Texture2D enviroRightButton;
	public Texture2D stickerClassic;
	public Texture2D stickerArcade;
	public Texture2D buttonAchievements;
	public Texture2D tabSticker;
	public Texture2D stickerPlay;
	public Texture2D boostsWhiteBGBox;
	public Texture2D numberOneTexture;
	public Texture2D numberTwoTexture;
	public Texture2D numberThreeTexture;

	public UIInputData uiInput;


	public virtual void Awake ()
	{
		GameObject appController = null;
		// If no ApplicationController exists, taskMgrScript keeps whatever value it had, and
		// SetupScreen dereferences it straight away.
		appController = GameObject.Find("ApplicationController");
		if (appController)
			taskMgrScript = (TaskManagerScript)appController.GetComponent(typeof(TaskManagerScript));


		parentScript = (MenuControllerScript)this.GetComponent(typeof(MenuControllerScript));
		showLocalLeaderBoard = false;
		showOnlineLeaderBoard = false;
		

		// Textures must load first because SetupScreen sizes its rectangles from them.
		LoadUIAssetLeaderboard();
		
		SetupScreen();

		// Cleared only after SetupScreen has read RecentlyGotHighScore to decide whether the
		// achievements button pulses, so this visit still shows the pulse but the next one starts
		// without the flag.
		ProfileManager.ClearRecentlyGotHighScore();
	}

	public virtual void DisplayLocalLeaderboard ()
	{

	}

	public virtual void DisplayOnlineLeaderboard ()
	{
	

	}
	
	public virtual void Update ()
	{
		// Input is fetched fresh every frame and passed to every child object below.
		uiInput = parentScript.GetUIInputData();
		
		ProfileManager.UpdateNotificationTimers();
		// Stops the achievements pulse unless both notification timers are still positive;
		// SetupScreen starts it when either recent flag has a live timer.
		if(!(ProfileManager.GetRecentHighScoreNotificationTime()>0&&ProfileManager.GetRecentAchievementNotificationTime()>0))
			buttons[1].m_bPulse = false;

		sideBlocks.Update(uiInput);
		
		// Exit phase: labels hide, every button shrinks, and the screen switches only in the frame
		// in which all shrink animations report complete.
		if (transitioningOut == true)
		{
			bool canMove = true;
			sideBlocks.SetTransistionOut();
			localButtonText.SetEnabled(false);
			globalButtonText.SetEnabled(false);
			weeklyButtonText_1.SetEnabled(false);
			weeklyButtonText_2.SetEnabled(false);
			gameCentreButtonText_2.SetEnabled(false);
			gameCentreButtonText_1.SetEnabled(false);
			
			for (int i = 0; i < buttons.Length; i++)
			{
				if (buttons[i] != null)
				{              
					
					buttons[i].Update(uiInput, false);
					buttons[i].PerformShrinkAnimation();
					// canMove stays true only if every non-null button has finished, so one
					// unfinished button delays the switch to a later frame.
					if (buttons[i].GetAnimationComplete() == false)
					{
						canMove = false;
					}	
				}
			}
			
			if (canMove == true)
			{
				SetNewScreen();
			}
		}
		else
		{
			
			leaderboardScreenCollection.Update(uiInput);
			leaderboardScreenCollection.Move(uiInput);

			int rank = leaderboard.GetUserRank();
			float time = leaderboard.GetUserTime();
			int score = leaderboard.GetUserScore();
			
			// Arcade shows the score with commas added; classic overwrites this with height and
			// time.
			string scoreString = Leaderboard.AddCommasToScore(score.ToString());
			
			if (leaderboard.GetLeaderboardGameMode() == LeaderboardGameMode.CLASSIC)
			{
				scoreString = "height:" + score.ToString();
				// Invariant culture keeps the decimal separator a dot before the time conversion,
				// whatever the device locale.
				scoreString += " time:" + Leaderboard.ConvertFloatStringToTimeString(time.ToString(System.Globalization.CultureInfo.InvariantCulture));
			} 
			
			
			//fudging to get the back button and achievement button off the side of the screen
			if (taskMgrScript.UIScreenSize != ScreenSize.GAME_SCREEN_MAC || Screen.width == TaskManagerScript.uiSmallWindowWidth)
			{
				// While the list scrolls, back moves left by its own width and achievements moves
				// right by its own width, then both return when scrolling stops. On a large Mac
				// window they skip this and stay at positions that SetupScreen already pushed one
				// width outward.
				if(leaderboardScreenCollection.GetScrolling())
				{
					slideDestination.x = backButtonPosition.x - backButtonPosition.width;
					slideDestination.y = backButtonPosition.y;
					buttons[0].PerformSlideAnimation(slideDestination);
					slideDestination.x = achievementButtonPosition.x + achievementButtonPosition.width;
					slideDestination.y = achievementButtonPosition.y;
					buttons[1].PerformSlideAnimation(slideDestination);
				}
				else
				{
					slideDestination.x = backButtonPosition.x;
					slideDestination.y = backButtonPosition.y;
					buttons[0].PerformSlideAnimation(slideDestination);
					slideDestination.x = achievementButtonPosition.x;
					slideDestination.y = achievementButtonPosition.y;
					buttons[1].PerformSlideAnimation(slideDestination);
				}
			}else
			{
				slideDestination.x = backButtonPosition.x;
				slideDestination.y = backButtonPosition.y;
				buttons[0].PerformSlideAnimation(slideDestination);
				slideDestination.x = achievementButtonPosition.x;
				slideDestination.y = achievementButtonPosition.y;
				buttons[1].PerformSlideAnimation(slideDestination);
			}
			
			
			
			
			
			//play scroll in /out
			for (int i = 0; i < buttons.Length; i++)
			{
				if (buttons[i] != null)
				{              
					
					buttons[i].Update(uiInput, leaderboardScreenCollection.GetScrolling());
					buttons[i].PerformShakeAnimation();
				}
			}


			leaderboard.Update(uiInput, leaderboardScreenCollection.GetScrolling());
			

			// First pass: while the pointer is down or just released and the list is not
			// scrolling, buttons are checked so their hover state follows the pointer, and each
			// arrow is checked only when a step that way exists. Otherwise hover is cleared on all
			// ten, so none stays highlighted during a drag.
			if ((uiInput.m_released || uiInput.m_touching) && leaderboardScreenCollection.GetScrolling() == false)
			{
				if (currentModeIndex > 0 )
				{
					buttons[2].Check(uiInput.m_position, uiInput.m_released);
				}
				if (currentModeIndex < modesArray.Length - 1 )
				{
					buttons[3].Check(uiInput.m_position, uiInput.m_released);
				}

				buttons[5].Check(uiInput.m_position, uiInput.m_released);
				buttons[4].Check(uiInput.m_position, uiInput.m_released);
				//button local
				buttons[8].Check(uiInput.m_position, uiInput.m_released);
				//button global
				buttons[6].Check(uiInput.m_position, uiInput.m_released);
				
				buttons[7].Check(uiInput.m_position, uiInput.m_released);
				
				buttons[9].Check(uiInput.m_position, uiInput.m_released);
				
				buttons[0].Check(uiInput.m_position, uiInput.m_released);
				buttons[1].Check(uiInput.m_position, uiInput.m_released);
			} else
			{
				
				buttons[2].m_hoveredOver = false;
				buttons[3].m_hoveredOver = false;
				
				buttons[5].m_hoveredOver = false;
				buttons[4].m_hoveredOver = false;
				
				buttons[8].m_hoveredOver = false;
				buttons[6].m_hoveredOver = false;
				buttons[7].m_hoveredOver = false;
				
				buttons[9].m_hoveredOver = false;
				
				buttons[0].m_hoveredOver = false;
				buttons[1].m_hoveredOver = false;
			}
			
			// Second pass acts only on a release outside a scroll; Escape is read only in frames
			// without such a release.
			if (uiInput.m_released && leaderboardScreenCollection.GetScrolling() == false)
			{
				
				if (currentModeIndex > 0)
				{
					if (buttons[2].Check(uiInput.m_position, true))
					{	
						currentModeIndex--;
						SetViewMode(modesArray[currentModeIndex]);
					}
				}
				
				if (currentModeIndex < modesArray.Length - 1)
				{
					if (buttons[3].Check(uiInput.m_position, true))
					{	
						currentModeIndex++;
						SetViewMode(modesArray[currentModeIndex]);
					}
				}
				
				// Only the sticker for the current mode is enabled, and pressing it switches to
				// the other mode. The loop leaves currentModeIndex at the matching array slot; if
				// that mode is absent, the loop ends with it equal to modesArray.Length and the
				// mode unchanged.
				if (currentMode == LeaderboardViewMode.VIEW_ARCADE)
				{            
					//change from arcade
					if (buttons[5].Check(uiInput.m_position, true) == true)
					{
						for (currentModeIndex = 0; currentModeIndex < modesArray.Length; currentModeIndex++)
						{
							if (modesArray[currentModeIndex] == LeaderboardViewMode.VIEW_CLASSIC)
							{
								SetViewMode(LeaderboardViewMode.VIEW_CLASSIC);
								break;
							}
						}
					}
				}
				else if (currentMode == LeaderboardViewMode.VIEW_CLASSIC)
				{              
					//change from classic
					if (buttons[4].Check(uiInput.m_position, true) == true)
					{
						for (currentModeIndex = 0; currentModeIndex < modesArray.Length; currentModeIndex++)
						{
							if (modesArray[currentModeIndex] == LeaderboardViewMode.VIEW_ARCADE)
							{
								SetViewMode(LeaderboardViewMode.VIEW_ARCADE);
								break;
							}
						}
					}
				}
				
				//local
				if (buttons[8].Check(uiInput.m_position, true) == true)
				{
					SetLeaderboardMode(LeaderboardType.LOCAL);
				}
				
				//global
				if (buttons[6].Check(uiInput.m_position, true) == true)
				{
					SetLeaderboardMode(LeaderboardType.GLOBAL);
				}
				
				//weekly
				if (buttons[7].Check(uiInput.m_position, true) == true)
				{
					SetLeaderboardMode(LeaderboardType.WEEKLY);
				}
				
				// Opens the plugin's own leaderboard, choosing it by the current mode: 1 for
				// arcade, 0 for classic.
				if (buttons[9].Check(uiInput.m_position, true) == true)
				{
					if (currentMode == LeaderboardViewMode.VIEW_ARCADE)
						GCLibPlugin.GCLib_ShowLeaderboard(1);
					
					else if (currentMode == LeaderboardViewMode.VIEW_CLASSIC)
						GCLibPlugin.GCLib_ShowLeaderboard(0);
				}
				
				
				//back
				if (buttons[0].Check(uiInput.m_position, true) == true)
				{	
					// Starts the exit phase; the actual navigation happens later in SetNewScreen,
					// once the animations finish.
					QueueNewScreen(true);
				}
				
				//achievments
				if (buttons[1].Check(uiInput.m_position, true) == true)
				{	
					QueueNewScreen(false);
				}
				
				
			} else if (Input.GetKeyUp(KeyCode.Escape))
			{
				QueueNewScreen(true);
			}
			
			//update my long name
			userName.SetTextWithinBounds(leaderboard.GetUserName());
			userScore.SetTextWithinBounds(scoreString);
			// Rank is shown as an ordinal; for example, 23 becomes 23rd.
			userRank.SetTextWithinBounds(GUILeaderboadScript.ConvertToOrdinalNumber(rank));
			
			// A rank of zero or less hides the rank, score and divider, leaving only the name
			// visible.
			if (rank > 0)
			{
				userScore.SetEnabled(true);
				userRank.SetEnabled(true);
				blackLine.SetEnabled(true);
			} else
			{
				userScore.SetEnabled(false);
				userRank.SetEnabled(false);
				blackLine.SetEnabled(false);
			}
			
			// Each tab's label appears only after its button's animation completes, so text never
			// shows over a button that is still animating.
			if(buttons[8].GetAnimationComplete())
				localButtonText.SetEnabled(true);
			else
				localButtonText.SetEnabled(false);
			
			if(buttons[6].GetAnimationComplete())
				globalButtonText.SetEnabled(true);
			else
				globalButtonText.SetEnabled(false);
			
			if(buttons[7].GetAnimationComplete())
			{
				weeklyButtonText_1.SetEnabled(true);
				weeklyButtonText_2.SetEnabled(true);
			}
			else
			{
				weeklyButtonText_1.SetEnabled(false);
				weeklyButtonText_2.SetEnabled(false);
			}
			
			// When unsupported, the plugin labels are left alone and so keep the disabled state
			// SetupScreen gave them.
			if(supportsGameCentre)
			{
				if(buttons[9].GetAnimationComplete())
				{
					gameCentreButtonText_1.SetEnabled(true);
					gameCentreButtonText_2.SetEnabled(true);
				}
				else
				{
					gameCentreButtonText_1.SetEnabled(false);
					gameCentreButtonText_2.SetEnabled(false);
				}
			}
			
			// Recomputed every frame from currentMode and currentModeIndex, so button visibility
			// follows any mode change made earlier in this frame.
			buttons[5].SetEnabled(currentMode == LeaderboardViewMode.VIEW_ARCADE);
			buttons[4].SetEnabled(currentMode == LeaderboardViewMode.VIEW_CLASSIC);
			buttons[2].SetEnabled(currentModeIndex > 0);
			buttons[3].SetEnabled(currentModeIndex < modesArray.Length - 1);
	    }
	}
	
	/// <summary>
	/// Records the mode with the task manager, which SetupScreen reads on the next visit to reopen
	/// the same view, and switches the list's game mode to match. It does not touch
	/// currentModeIndex; callers set that themselves.
	/// </summary>
	public virtual void SetViewMode ( LeaderboardViewMode viewMode )
	{
		currentMode = viewMode;
		taskMgrScript.SetLastViewedLeaderboard(currentMode);
		if (viewMode == LeaderboardViewMode.VIEW_CLASSIC)
		{
			this.leaderboard.SetLeaderboardGameMode(LeaderboardGameMode.CLASSIC);
		}
		else if (viewMode == LeaderboardViewMode.VIEW_ARCADE)
		{
			this.leaderboard.SetLeaderboardGameMode(LeaderboardGameMode.ARCADE);
		}
	}
	
	/// <summary>
	/// Loads each texture by its Resources path; a missing asset gives null, and SetupScreen sizes
	/// rectangles from these.
	/// </summary>
	public virtual void LoadUIAssetLeaderboard ()
	{
		titleHighscores = (Texture2D)Resources.Load("Textures/Title_Hiscore", typeof(Texture2D));
		enviroLeftButton = (Texture2D)Resources.Load("Textures/Large_Left_Arrow", typeof(Texture2D));
		enviroRightButton = (Texture2D)Resources.Load("Textures/Large_Right_Arrow", typeof(Texture2D));
		stickerClassic = (Texture2D)Resources.Load("Textures/Sticker_Classic", typeof(Texture2D));
		stickerArcade = (Texture2D)Resources.Load("Textures/Sticker_Arcade", typeof(Texture2D));
		buttonAchievements = (Texture2D)Resources.Load("Textures/Button_achievement", typeof(Texture2D));
		tabSticker = (Texture2D)Resources.Load("Textures/tab_sticker", typeof(Texture2D));
		stickerPlay = (Texture2D)Resources.Load("Textures/Sticker_Play", typeof(Texture2D));
		
		boostsWhiteBGBox = (Texture2D)Resources.Load("Textures/boost_Box", typeof(Texture2D));
		
		numberOneTexture = (Texture2D)Resources.Load("Textures/No_1", typeof(Texture2D));
		numberTwoTexture = (Texture2D)Resources.Load("Textures/No_2", typeof(Texture2D));
		numberThreeTexture = (Texture2D)Resources.Load("Textures/No_3", typeof(Texture2D));
	}
	
	/// <summary>
	/// Builds every UI object and adds most of them to leaderboardScreenCollection so they scroll
	/// together. The back and achievements buttons stay outside the collection so they remain
	/// fixed, and OnGUI draws them separately. Requires taskMgrScript, parentScript and the loaded
	/// textures.
	/// </summary>
	public virtual void SetupScreen ()
	{
		Vector2 roundButtonTextOffset = new Vector2(0.1f, 0.1f);
		float roundButtonTextSize = 12;
		
		Rect tempRect = new Rect();
		
		// The collection starts 5.45 screens tall; OnGUI later resizes its height to fit the list.
		leaderboardScreenCollection = new ScreenCollection(new Rect(0, 0, Screen.width, Screen.height*5.45f), 13 + 20);
		
		sideBlocks = new UISideBlocks();
		//buttons
		buttons = new UIButtonObject[10];

		//backgrounds
		paperBackground = new UIPaperObject[2];
		workingPosition.x = 26;
		workingPosition.y = 183;
		
		tempRect = Controls.CreateRect(26, 183, taskMgrScript.paperTop);
		paperBackground[0] =  new UIPaperObject(tempRect, 0, 0, taskMgrScript.paperTop, taskMgrScript.paperMiddle, taskMgrScript.paperBottom, true);
		leaderboardScreenCollection.AddItem(paperBackground[0]);
		
		tempRect = Controls.CreateRect(26, 440, taskMgrScript.paperTop);
		// The second sheet is created but disabled; the lower area uses leaderboardPaperTop, the
		// middle tiles and the bottom paper instead.
		paperBackground[1] =  new UIPaperObject(tempRect, 5, 0, taskMgrScript.paperTop, taskMgrScript.paperMiddle, taskMgrScript.paperBottom, false);
		leaderboardScreenCollection.AddItem(paperBackground[1]);
		paperBackground[1].SetEnabled(false);
		
		//title leaderboard texture
		tempRect = Controls.CreateRect(12, 10, titleHighscores);
		highScoreTexture = new UITextureObject(tempRect, titleHighscores);
		highScoreTexture.m_position = tempRect;
		leaderboardScreenCollection.AddItem(highScoreTexture);
		
		//left button
		tempRect = Controls.CreateRect(407, 61, enviroLeftButton);
		buttons[2] = new UIButtonObject(tempRect, tempRect, 0, "", TextStyle.WHITE, enviroLeftButton, roundButtonTextSize, 0.1f, roundButtonTextOffset);
		// Controls on the right are shifted by twice the task manager's UI X offset, the same
		// shift the achievements button gets.
		buttons[2].MoveTo(new Vector2(tempRect.x+taskMgrScript.GetUIPositionOffsetX()*2,  tempRect.y));	
		
		leaderboardScreenCollection.AddItem(buttons[2]);
		
		//button classic
		tempRect = Controls.CreateRect(419, 12, stickerClassic);
		buttons[4] = new UIButtonObject(tempRect, tempRect, 0, "", TextStyle.WHITE, stickerClassic, roundButtonTextSize, 0.22f, roundButtonTextOffset);
		buttons[4].MoveTo(new Vector2(tempRect.x+taskMgrScript.GetUIPositionOffsetX()*2, tempRect.y));	
		leaderboardScreenCollection.AddItem(buttons[4]);		
		
		//button arcade
		tempRect = Controls.CreateRect(459, 12, stickerArcade);
		buttons[5] = new UIButtonObject(tempRect, tempRect, 0, "", TextStyle.WHITE, stickerArcade, roundButtonTextSize, 0.22f, roundButtonTextOffset);
		buttons[5].MoveTo(new Vector2(tempRect.x+taskMgrScript.GetUIPositionOffsetX()*2, tempRect.y));
		leaderboardScreenCollection.AddItem(buttons[5]);
		
		//right
		tempRect = Controls.CreateRect(556, 61, enviroRightButton);
		buttons[3] = new UIButtonObject(tempRect, tempRect, 0, "", TextStyle.WHITE, enviroRightButton, roundButtonTextSize, 0.18f, roundButtonTextOffset);
		buttons[3].MoveTo(new Vector2(tempRect.x+taskMgrScript.GetUIPositionOffsetX()*2, tempRect.y));
		
		leaderboardScreenCollection.AddItem(buttons[3]);

		tempRect = Controls.CreateRect(16, 410, taskMgrScript.headerSticker);
		// Kept disabled; the visible "Best of the rest" header is leaderboardHeader, placed five
		// units lower.
		headerSticker = new UIHeaderStickerObject(tempRect, 4.4f, taskMgrScript.headerSticker, "Best of the rest");
		headerSticker.SetEnabled(false);
		leaderboardScreenCollection.AddItem(headerSticker);


		backButtonPosition = Controls.CreateRect(4, 865, taskMgrScript.buttonBack);
		backButtonPosition.y = backButtonPosition.y+taskMgrScript.GetUIPositionOffsetY();
		
		// On a large Mac window the back button starts one width to the left and the achievements
		// button one width to the right, matching where Update holds them.
		if (taskMgrScript.UIScreenSize == ScreenSize.GAME_SCREEN_MAC && Screen.width != TaskManagerScript.uiSmallWindowWidth)
			backButtonPosition.x = backButtonPosition.x - backButtonPosition.width;
		
		//button back
		buttons[0] = new UIButtonObject(backButtonPosition, backButtonPosition, 0,  "", TextStyle.WHITE, taskMgrScript.buttonBack, roundButtonTextSize, 0.423f, roundButtonTextOffset);
		buttons[0].MoveTo(new Vector2(backButtonPosition.x, backButtonPosition.y));
		
		achievementButtonPosition = Controls.CreateRect(526, 808, buttonAchievements);
		achievementButtonPosition.x = achievementButtonPosition.x+taskMgrScript.GetUIPositionOffsetX()*2;
		achievementButtonPosition.y = achievementButtonPosition.y+taskMgrScript.GetUIPositionOffsetY();
		
		if (taskMgrScript.UIScreenSize == ScreenSize.GAME_SCREEN_MAC && Screen.width != TaskManagerScript.uiSmallWindowWidth)
			achievementButtonPosition.x = achievementButtonPosition.x + achievementButtonPosition.width;
		
		//button achievements
		buttons[1] = new UIButtonObject(achievementButtonPosition, achievementButtonPosition, 0, "", TextStyle.WHITE, buttonAchievements, roundButtonTextSize, 0.423f, roundButtonTextOffset);
		buttons[1].MoveTo(new Vector2(achievementButtonPosition.x, achievementButtonPosition.y));
		
		// Pulses if a recent high score or a recent achievement still has notification time left.
		if((ProfileManager.RecentlyGotHighScore()&&ProfileManager.GetRecentHighScoreNotificationTime()>0) || (ProfileManager.RecentlyGotAchievement()&&ProfileManager.GetRecentAchievementNotificationTime()>0))
		{
			buttons[1].m_bPulse = true;
			buttons[1].m_fPulseSize = 0.2f;
			buttons[1].m_fPulseDuration = 0.45f;
		}else
			buttons[1].m_bPulse = false;
		
		
		bool weSupportGameCentre = GCLibPlugin.GCLib_CheckSupported() == 1;
		// Authentication is queried only when support is reported, because && short-circuits.
		bool wellAreWeLoggedIn = weSupportGameCentre && GCLibPlugin.GCLib_IsAuthenticated () == 1;
		supportsGameCentre = weSupportGameCentre && wellAreWeLoggedIn;

		
		//the tabbed buttons
		
		//global button
		tempRect = Controls.CreateRect(103, 169, tabSticker);
		buttons[6] = new UIButtonObject(tempRect, tempRect, 0, "", TextStyle.WHITE, tabSticker, roundButtonTextSize, 0.223f, roundButtonTextOffset);
		buttons[6].m_textObject.SetScale(new Vector2(0.8f, 0.8f));
		leaderboardScreenCollection.AddItem(buttons[6]);
		
		// Label rectangles reuse the tab's rectangle with only y replaced: one-line labels sit at
		// 165, two-line labels at 154 and 176, all scaled by uiScaleFactor.y.
		tempRect.y = 165 * TaskManagerScript.uiScaleFactor.y;
		globalButtonText = new UITextObject(tempRect, "Global", TextStyle.BLACK, false);
		globalButtonText.SetScale(new Vector2(0.8f, 0.8f));
		leaderboardScreenCollection.AddItem(globalButtonText);
		
		
		//weekly button
		tempRect = Controls.CreateRect(228, 169, tabSticker);
		buttons[7] = new UIButtonObject(tempRect, tempRect, 0, "", TextStyle.WHITE, tabSticker, roundButtonTextSize, 0.283f, roundButtonTextOffset);
		buttons[7].m_textObject.SetScale(new Vector2(0.8f, 0.8f));
		leaderboardScreenCollection.AddItem(buttons[7]);
		
		tempRect.y = 154 * TaskManagerScript.uiScaleFactor.y;
		weeklyButtonText_1 = new UITextObject(tempRect, "This", TextStyle.BLACK, false);
		weeklyButtonText_1.SetScale(new Vector2(0.8f, 0.8f));
		
		leaderboardScreenCollection.AddItem(weeklyButtonText_1);
		
		tempRect.y = 176 * TaskManagerScript.uiScaleFactor.y;
		weeklyButtonText_2 = new UITextObject(tempRect, "Week", TextStyle.BLACK, false);
		weeklyButtonText_2.SetScale(new Vector2(0.8f, 0.8f));
		leaderboardScreenCollection.AddItem(weeklyButtonText_2);
		
		//local button
		tempRect = Controls.CreateRect(352, 169, tabSticker);
		buttons[8] = new UIButtonObject(tempRect, tempRect, 0, "", TextStyle.WHITE, tabSticker, roundButtonTextSize, 0.3f, roundButtonTextOffset);
		
		leaderboardScreenCollection.AddItem(buttons[8]);
		
		tempRect.y = 165 * TaskManagerScript.uiScaleFactor.y;
		localButtonText = new UITextObject(tempRect, "Local", TextStyle.BLACK, false);
		localButtonText.SetScale(new Vector2(0.8f, 0.8f));
		leaderboardScreenCollection.AddItem(localButtonText);
		
		
		//button game centre
		tempRect = Controls.CreateRect(475, 169, tabSticker);
		buttons[9] = new UIButtonObject(tempRect, tempRect, 0, "", TextStyle.WHITE, tabSticker, roundButtonTextSize, 0.323f, roundButtonTextOffset);
		buttons[9].m_textObject.SetScale(new Vector2(0.8f, 0.8f));
		leaderboardScreenCollection.AddItem(buttons[9]);
		tempRect.y = 154 * TaskManagerScript.uiScaleFactor.y;
		gameCentreButtonText_1 = new UITextObject(tempRect, "Game", TextStyle.BLACK, false);
		gameCentreButtonText_1.SetScale(new Vector2(0.8f, 0.8f));
		leaderboardScreenCollection.AddItem(gameCentreButtonText_1);
		tempRect.y = 176 * TaskManagerScript.uiScaleFactor.y;
		gameCentreButtonText_2 = new UITextObject(tempRect, "Center", TextStyle.BLACK, false);
		gameCentreButtonText_2.SetScale(new Vector2(0.8f, 0.8f));
		leaderboardScreenCollection.AddItem(gameCentreButtonText_2);

		// Whatever the support flag, every label ends up disabled here; Update enables each one
		// once its tab's animation completes.
		buttons[9].SetEnabled(supportsGameCentre);
		gameCentreButtonText_1.SetEnabled(supportsGameCentre);
		gameCentreButtonText_2.SetEnabled(supportsGameCentre);
		localButtonText.SetEnabled(false);
		globalButtonText.SetEnabled(false);
		weeklyButtonText_1.SetEnabled(false);
		weeklyButtonText_2.SetEnabled(false);
		gameCentreButtonText_1.SetEnabled(false);
		gameCentreButtonText_2.SetEnabled(false);

		//background paper
		leaderboardPaperTop = new UITextureObject(Controls.CreateRect(26, 440, taskMgrScript.paperMiddle), taskMgrScript.paperMiddle);
		// The bottom paper starts one middle-tile height below the top; OnGUI moves it below the
		// last drawn tile every frame. leaderboardPaperMiddle is never added to the collection and
		// is only drawn as tiles.
		leaderboardPaperBottom = new UITextureObject(Controls.CreateRect(26, 440+taskMgrScript.paperMiddle.height, taskMgrScript.paperBottom), taskMgrScript.paperBottom);
		leaderboardPaperMiddle = new UITextureObject(Controls.CreateRect(26, 0, taskMgrScript.paperMiddle), taskMgrScript.paperMiddle);
		
		tempRect = Controls.CreateRect(16, 415, taskMgrScript.headerSticker);
		leaderboardHeader = new UIHeaderStickerObject(tempRect, 4.4f, taskMgrScript.headerSticker, "Best of the rest");
		
		tempRect = Controls.CreateRect(26, 235, taskMgrScript.paperTop.width, 60);
		userRank = new UITextObject(tempRect, "", TextStyle.BLACK, false);
		userRank.m_anchor = TextAnchor.MiddleCenter;
		userRank.SetEnabled(false);
		
		tempRect = Controls.CreateRect(66, 280, taskMgrScript.paperTop.width-80, 60);
		userName = new UITextObject(tempRect, "", TextStyle.DROP_SHADOW, false);
		userName.m_anchor = TextAnchor.MiddleCenter;
	
		tempRect = Controls.CreateRect(26, 320, taskMgrScript.paperTop.width, 60);
		userScore = new UITextObject(tempRect, "", TextStyle.BLACK, false);
		userScore.m_anchor = TextAnchor.MiddleCenter;
		userScore.SetEnabled(false);
		
		// A strip four units high, made from the white box texture tinted black, serves as the
		// divider under the rank.
		tempRect = Controls.CreateRect(68, 291, 506, 4);
		blackLine = new UITextureObject(tempRect, boostsWhiteBGBox);
		blackLine.SetColor(Color.black);
		blackLine.SetEnabled(false);
		
		//give out scroll
		leaderboardScreenCollection.AddItem(leaderboardPaperTop);
		leaderboardScreenCollection.AddItem(leaderboardPaperBottom);
		leaderboardScreenCollection.AddItem(leaderboardHeader);
		
		leaderboardScreenCollection.AddItem(userName);
		leaderboardScreenCollection.AddItem(userRank);
		leaderboardScreenCollection.AddItem(userScore);
		leaderboardScreenCollection.AddItem(blackLine);


		// leaderboard
		Rect listRect = Controls.CreateRect(0, 500, 300, 600);
		LeaderboardType startingLeaderboardType = LeaderboardType.GLOBAL; 
		// Keeps the enum's default value if the last viewed mode matches neither case below.
		LeaderboardGameMode startingGameMode = new LeaderboardGameMode();

		uiInput = parentScript.GetUIInputData();
		currentMode = taskMgrScript.GetLastViewedLeaderboard();
		
		
		// These index assignments assume modesArray keeps its default order.
		if (currentMode == LeaderboardViewMode.VIEW_ARCADE)
		{
			currentModeIndex = 0;
			startingGameMode = LeaderboardGameMode.ARCADE;
		}
		else if (currentMode == LeaderboardViewMode.VIEW_CLASSIC)
		{
			currentModeIndex = 1;
			startingGameMode = LeaderboardGameMode.CLASSIC;
		}
		
		// Shifts the list left by the platform X offset, in scaled units.
		listRect.x = listRect.x - taskMgrScript.GetUIPlatformOffsetX()*TaskManagerScript.uiScaleFactor.x;
		leaderboard = new Leaderboard(listRect, startingGameMode, startingLeaderboardType, numberOneTexture, numberTwoTexture, numberThreeTexture);
		// Must run after the tab labels exist, because SetLeaderboardMode restyles them; it
		// selects the global board every time the screen opens.
		SetLeaderboardMode(startingLeaderboardType);
		
		//give out scroll
		leaderboardScreenCollection.AddItem(leaderboard);

		// Reset so the screen starts outside the exit phase.
		transitioningOut = false;
		m_navigateBack = false;
		
	}
	
	public virtual void OnGUI ()
	{
		// Draws only on Layout and Repaint events and ignores input events.
		if (UnityEngine.Event.current.type == EventType.Layout ||
		    UnityEngine.Event.current.type == EventType.Repaint)
		{
			
			Rect fillRectangle = new  Rect();
			GUI.skin = taskMgrScript.fennoroSkin;
			
			
			//fill paper between top and bottom dynamically
			float paperY = Mathf.Max( leaderboardPaperTop.m_position.y + leaderboardPaperTop.m_position.height, leaderboard.GetListVisualTopY());
			float paperScrollY = Mathf.Max( leaderboardPaperTop.m_position.y + leaderboardPaperTop.m_position.height, leaderboard.GetListVisualBottomY());
			
			
			while (paperY < paperScrollY)
			{	
				fillRectangle = leaderboardPaperMiddle.m_position;
				fillRectangle.y = paperY;
				leaderboardPaperMiddle.Draw(fillRectangle);
				paperY += leaderboardPaperMiddle.m_position.height;
			}
			
			leaderboardPaperBottom.m_position.y = paperY;
			
			// The scrollable height is the list's actual bottom plus 250 scaled units, and never
			// less than the screen height.
			leaderboardScreenCollection.m_position.height = Mathf.Max(leaderboard.GetListActualBottomY()+250 * TaskManagerScript.uiScaleFactor.y, Screen.height);

			sideBlocks.Draw(TaskManagerScript.uiSmallWindowWidth, taskMgrScript.currentUIStage);
			leaderboardScreenCollection.Draw();
			// Drawn after the collection so these two fixed buttons sit above the scrolling
			// content.
			buttons[0].Draw();
			buttons[1].Draw();
		}
	}
	
	/// <summary>
	/// Highlights the chosen tab's label, resets the other labels, then switches the list's data
	/// source. The plugin tab's labels are never restyled here.
	/// </summary>
	public virtual void SetLeaderboardMode (LeaderboardType leaderboardType)
	{
		
		if (leaderboardType == LeaderboardType.LOCAL)
		{
			localButtonText.SetStyle(TextStyle.WHITE_SELECTED);
		}else
		{
			localButtonText.SetStyle(TextStyle.WHITE);
		}
		
		if (leaderboardType == LeaderboardType.GLOBAL)
		{
			globalButtonText.SetStyle(TextStyle.WHITE_SELECTED);
		}else
		{
			globalButtonText.SetStyle(TextStyle.WHITE);
		}
		
		if (leaderboardType == LeaderboardType.WEEKLY)
		{
			weeklyButtonText_1.SetStyle(TextStyle.WHITE_SELECTED);
			weeklyButtonText_2.SetStyle(TextStyle.WHITE_SELECTED);
		}else
		{
			weeklyButtonText_1.SetStyle(TextStyle.WHITE);
			weeklyButtonText_2.SetStyle(TextStyle.WHITE);
		}
		
		this.leaderboard.SetLeaderboardType(leaderboardType);

	}
	
	/// <summary>
	/// Drops the texture references before Resources.UnloadUnusedAssets so those textures count as
	/// unused. Destroy(this) removes the component at the end of the frame, so SetNewScreen still
	/// runs its navigation call afterwards.
	/// </summary>
	public virtual void EndScene ()
	{	

		
		
		titleHighscores = null;
		enviroLeftButton= null;
		enviroRightButton= null;
		stickerClassic= null;
		stickerArcade= null;
		buttonAchievements= null;
		tabSticker= null;
		stickerPlay= null;
		
		
		numberOneTexture = null;
		numberTwoTexture = null;
		numberThreeTexture = null;
		
		
		Destroy(this);
		
		
		Resources.UnloadUnusedAssets();
	}
	
	/// <summary>
	/// Appends an English ordinal suffix. A last digit of 1, 2 or 3 gives st, nd or rd unless the
	/// last two digits lie from 10 to 20, which take th: 21 gives 21st, 112 gives 112th, 0 gives
	/// 0th. Negative numbers have a negative remainder in C#, so they reach default and get no
	/// suffix; for example, -3 stays -3.
	/// </summary>
	public static string ConvertToOrdinalNumber(int number)
	{
		string result = null;
		
		int lastTwoDigits = number % 100;
		// The 10 to 20 window covers 11, 12 and 13; 10 and 20 end in 0 and take th anyway.
		bool outside10to20 = (lastTwoDigits < 10 || lastTwoDigits > 20);
		
		switch (number % 10)
		{
		case 0:
        	result = "th";
			break;
		case 1:
			if (outside10to20)
			{
				result = "st";
			} else
			{
				
				result = "th";
			}
			break;
		case 2:
			if (outside10to20)
			{
				result = "nd";
			} else
			{
				
				result = "th";
			}
			break;
		case 3:
			if (outside10to20)
			{
				result = "rd";
			} else
			{
				
				result = "th";
			}
			break;
		case 4:
			result = "th";
			break;
		case 5:
			result = "th";
			break;
		case 6:
			result = "th";
			break;
		case 7:
			result = "th";
			break;
		case 8:
			result = "th";
			break;
		case 9:
			result = "th";
			break;
		default:
			result = "";
			break;
		}
		
		return number.ToString() + result;
	}
	
	/// <summary>
	/// Records the direction and flags every button to transition out, so Update runs shrink
	/// animations instead of input until all of them complete. Calling it again before then only
	/// overwrites the direction.
	/// </summary>
	public virtual void QueueNewScreen(bool navigateBack)
	{
		m_navigateBack = navigateBack;
		
		transitioningOut = true;
		for (int i = 0; i < buttons.Length; i++)
		{
			if (buttons[i] != null)
			{              
				buttons[i].SetTransitioningOut(true);
			}
		}
	}
	
	/// <summary>
	/// Clears the flag first, then ends the scene before navigating. Back returns to the previous
	/// stage; otherwise it opens achievements and logs that visit.
	/// </summary>
	public virtual void  SetNewScreen()
	{
		transitioningOut  = false;

		if (m_navigateBack)
		{	
			EndScene();
			parentScript.NavigateBackUI();
		}else
		{
			EndScene();
			parentScript.NavigateToUIStage(UIStage.Achievements);
			StatLog.LogStat(EStatItem.ACCESSED_ACHIEVEMENTS, 0);
		}
	}
}
