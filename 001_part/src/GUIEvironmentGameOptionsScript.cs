/*
 * Builds and runs the pre-game options screen for the classic, arcade and pass-and-play modes. It
 * shows either a personal-best panel or a list of player-name fields, plus an environment picker
 * and back, play, high-score and add/remove-player buttons. Awake loads the textures for the
 * current mode, then SetupScreen lays everything out, so every Initialise method relies on those
 * textures and on the paper background already existing. OnGUI draws from the shared fields on
 * each GUI pass. Update reads input from the parent menu controller, checks the buttons, and sets
 * transitionAway once a release picks an action. From then on Update runs exit animations until
 * all six button slots report done; EndScene then posts any pending high score, clears state and
 * destroys the component before the controller navigates on.
 */
using UnityEngine;
using System;

/// <summary>
/// Holds the screen's layout objects, textures and per-visit score data as fields. The button array
/// slots are fixed: 0 back, 1 play, 2 the Button_HiScores text button, 3 the task manager's
/// buttonHighscores button, 4 add player, 5 remove player. Slots 2 and 3 are built only outside
/// pass-and-play, and slots 4 and 5 only inside it.
/// </summary>
[System.Serializable]
public class GUIEvironmentGameOptionsScript : MonoBehaviour
{
	public TaskManagerScript		taskMgrScript;
	public ArcadeScript				arcadeScript;
	public MenuControllerScript		parentScript;
	
	/// <summary>
	/// Length of the three environment texture arrays; the slot index is the environment index
	/// passed to UIEnvironmentSelectObject and later to SetEnvironmentIndex.
	/// </summary>
	private int						MAX_ENVIRONMENTS = 2;
	public ReviewPopupIDs			eCurrentPopup;
	/// <summary>
	/// Six slots created in SetupScreen; slots not built for the current mode stay null, and
	/// Update's transition loop counts those as finished.
	/// </summary>
	public UIButtonObject[]			buttons;
	public UIPaperObject			paperBackground;
	public UIEnvironmentSelectObject environmentSelect;
	public UIHeaderStickerObject	headerSticker;
	/// <summary>
	/// One editable name field per possible player, allocated to MAXIMUM_NUMBER_PLAYERS in
	/// pass-and-play only; only the first GetNumberPlayers entries are drawn.
	/// </summary>
	public UITextObject[]			pnpNameTextFields;
	/// <summary>
	/// Label drawn over each name field, showing the stored or default name while the field is
	/// empty and unfocused.
	/// </summary>
	public UITextObject[]			pnpNameFakeTextField;
	/// <summary>
	/// Action chosen by the last release; it is read only when the exit animation has finished.
	/// </summary>
	public EnvironButtonIDs			clickedButton;
	/// <summary>
	/// Once true it stays true for the rest of this component's life: input stops refreshing and
	/// Update runs the exit animation every frame.
	/// </summary>
	public bool						transitionAway;
	
	public UITextureObject			titleSticker;
	public UITextureObject			titleText;
	public UITextureObject			horizontalDiv;
	public UITextureObject[]		verticalDiv;
	public UITextObject[]			columnTitle;
	public UITextObject[]			columnValue;
	/// <summary>
	/// True while the green overlay pulses over the name field; cleared for good on the first pass
	/// in which that field has focus.
	/// </summary>
	public bool						highScoreFlash;
	/// <summary>
	/// Set in the mode initialisers when the finished game qualifies and the build is not a demo.
	/// Only the current mode's initialiser sets one of these. A set flag switches OnGUI from the
	/// personal-best table to name entry and makes EndScene post the score.
	/// </summary>
	public bool						classicHighScore;
	public bool						arcadeHighScore;
	/// <summary>
	/// Raw result of ProfileManager.IsHighScore; values below 1 mean no high score, and 2 or 4
	/// additionally log a local leaderboard entry when posting.
	/// </summary>
	public int						classicHighScoreType;
	public int						arcadeHighScoreType;
	/// <summary>
	/// Name typed for the high-score entry, read back from the field on every GUI pass; blank or
	/// all-space text is replaced by GetBestNameToSubmit before posting.
	/// </summary>
	public string					editUserNameForHighScore;
	public string					defaultInstruction;
	public UITextObject				instructionTextField;
	public UITextObject				highScoreNameTextField;
	public UITextObject				highScoreTextField;
	/// <summary>
	/// Pulse tint state: flashAlphaGreen.a moves by flashSpeed per second and bounces between 0 and
	/// alphaMaxValue, with flashSpeed flipping sign at each end.
	/// </summary>
	public Color					alphaGreen;
	public Color					flashAlphaGreen;
	public float					flashSpeed;
	public float					alphaMaxValue;
	
	public string					userName;
	public int						userScore;
	/// <summary>
	/// Best time as returned by the profile, treated as minutes with the fraction holding the
	/// seconds; for example, 2.25 gives userTimeMins 2 and userTimeSeconds 15.
	/// </summary>
	public float					userTime;
	public int						userTimeMins;
	public int						userTimeSeconds;
	public string					scoreString;
	public string					timeString;
	
	/// <summary>
	/// Side decoration, updated with the previous frame's input and told to transition out when the
	/// screen leaves.
	/// </summary>
	public UISideBlocks				sideBlocks;
	/// <summary>
	/// Pass-and-play roster of player count and names; created fresh in each SetupScreen, and
	/// copied to the task manager only when Play completes.
	/// </summary>
	public ClassicModeInformation	playersInformation;
		
	// Textures loaded from file.
	public Texture2D				enviroLeftButton;
	public Texture2D				enviroRightButton;
	public Texture2D				stickerClassic;
	public Texture2D				stickerArcade;
	public Texture2D				buttonAddPlayer;
	public Texture2D				buttonArcade;
	public Texture2D				buttonClassic;
	public Texture2D				buttonPlay;
	public Texture2D				buttonPnp;
	public Texture2D				buttonHiscoresText;
	public Texture2D				buttonRemovePlayer;
	/// <summary>
	/// Indexed by environment; the same three arrays are handed to UIEnvironmentSelectObject.
	/// </summary>
	public Texture2D[]				environmentBGTexture;
	public Texture2D[]				environmentNameTexture;
	public Texture2D[]				environmentUnlockMessageTexture;
	public Texture2D				padlock;	
	public Texture2D				stickerPnp;
	public Texture2D				stickerPlay;
	public Texture2D				horizontalDivTexture;
	public Texture2D				verticalDivTexture;
	public Texture2D				boostsWhiteBGBox;
	public Texture2D				achPopupTexture;
	/// <summary>
	/// Input snapshot from the parent controller; Update clears its release flag after acting on
	/// it, so one release triggers one action.
	/// </summary>
	public UIInputData				uiInput;
	/// <summary>
	/// Recounted from zero on every transition frame; navigation happens only when it equals
	/// buttons.Length.
	/// </summary>
	public int						doneCount;
	
	//=========================================================================
	//
	//									AWAKE								 
	//
	//=========================================================================	
	public virtual void Awake ()
	{		
		// Finds the task manager on the scene object named ApplicationController and the menu
		// controller on this object. The asset loading and layout that follow dereference both
		// without checks, so this lookup has to succeed and run first.
		GameObject appController	= null;
		appController				= GameObject.Find("ApplicationController");
		if ( appController )
			taskMgrScript			= (TaskManagerScript)appController.GetComponent(typeof(TaskManagerScript));
		
		parentScript	= (MenuControllerScript)GetComponent(typeof(MenuControllerScript));
		
		// Load the assets for this UI
		LoadUIAssetEnvironmentOptions ();
		// Runs after the asset load because the layout reads texture sizes such as buttonPlay and
		// buttonHiscoresText.
		SetupScreen();
	}
	
	//=========================================================================
	//
	//								GLOBAL METHODS
	//
	//=========================================================================		
	// LoadUIAsset
	public virtual void LoadUIAssetEnvironmentOptions ()
	{
		// Loads only the textures the current mode draws. Arcade and classic differ only in the
		// title sticker and title texture; pass-and-play loads the add and remove player buttons
		// instead of the dividers and high-score text. Textures of other modes stay null, so each
		// Initialise method must use only its own mode's textures.
		enviroLeftButton		= (Texture2D)Resources.Load("Textures/Large_Left_Arrow",		typeof(Texture2D));
		enviroRightButton		= (Texture2D)Resources.Load("Textures/Large_Right_Arrow",		typeof(Texture2D));
		
		if ( taskMgrScript.GetGameModeArcade() )
		{
			stickerArcade				= (Texture2D)Resources.Load("Textures/Sticker_Arcade",	typeof(Texture2D));
			buttonArcade				= (Texture2D)Resources.Load("Textures/Button_Arcade",	typeof(Texture2D));
			buttonHiscoresText			= (Texture2D)Resources.Load("Textures/Button_HiScores",	typeof(Texture2D));
			horizontalDivTexture		= (Texture2D)Resources.Load("Textures/Divider_Horizontal",typeof(Texture2D));
			verticalDivTexture			= (Texture2D)Resources.Load("Textures/Divider_Vertical",typeof(Texture2D));
		}
		else if ( taskMgrScript.GetGameModeClassic() )
		{
			stickerClassic				= (Texture2D)Resources.Load("Textures/Sticker_Classic",	typeof(Texture2D));
			buttonClassic				= (Texture2D)Resources.Load("Textures/Button_Classic",	typeof(Texture2D));
			buttonHiscoresText			= (Texture2D)Resources.Load("Textures/Button_HiScores",	typeof(Texture2D));
			horizontalDivTexture		= (Texture2D)Resources.Load("Textures/Divider_Horizontal",typeof(Texture2D));
			verticalDivTexture			= (Texture2D)Resources.Load("Textures/Divider_Vertical",typeof(Texture2D));
		}
		else
		{
			buttonPnp					= (Texture2D)Resources.Load("Textures/Button_Pnp",		typeof(Texture2D));
			buttonAddPlayer				= (Texture2D)Resources.Load("Textures/Button_Add_player",	typeof(Texture2D));
			buttonRemovePlayer			= (Texture2D)Resources.Load("Textures/Button_Minus_player",	typeof(Texture2D));
			stickerPnp					= (Texture2D)Resources.Load("Textures/Sticker_Pnp",		typeof(Texture2D));
		}
		
		// Common elements
		buttonPlay					= (Texture2D)Resources.Load("Textures/Button_Play",		typeof(Texture2D));
		stickerPlay					= (Texture2D)Resources.Load("Textures/Sticker_Play",	typeof(Texture2D));
		
		// Environments at index 0 and 1 correspond with enum elements 0 and 1 to identify one for the other.
		environmentBGTexture				= new Texture2D[MAX_ENVIRONMENTS];
		environmentBGTexture[0]				= (Texture2D)Resources.Load("Textures/EnviroA_image",			typeof(Texture2D));
		environmentBGTexture[1]				= (Texture2D)Resources.Load("Textures/EnviroB_image",			typeof(Texture2D));
		environmentNameTexture				= new Texture2D[MAX_ENVIRONMENTS];
		environmentNameTexture[0]			= (Texture2D)Resources.Load("Textures/Apartment",		typeof(Texture2D));
		environmentNameTexture[1]			= (Texture2D)Resources.Load("Textures/Patio",			typeof(Texture2D));
		environmentUnlockMessageTexture		= new Texture2D[MAX_ENVIRONMENTS];
		environmentUnlockMessageTexture[0]	= (Texture2D)Resources.Load("Textures/Build_24_Layers",			typeof(Texture2D));
		environmentUnlockMessageTexture[1]	= (Texture2D)Resources.Load("Textures/Build_24_Layers",			typeof(Texture2D));
		
		// The padlock and arrow textures go to the environment picker; boostsWhiteBGBox supplies
		// the fill for the high-score name pulse in OnGUI.
		padlock							= (Texture2D)Resources.Load("Textures/padlock",			typeof(Texture2D));
		boostsWhiteBGBox				= (Texture2D)Resources.Load("Textures/boost_Box",		typeof(Texture2D));
		achPopupTexture					= (Texture2D)Resources.Load("Textures/EnviroB_image",			typeof(Texture2D));
	}
	
	//===============================================================================================================================
	//
	//	Method:	ConvertTimeFloatToTimeString()
	//
	//===============================================================================================================================
	private static String ConvertTimeFloatToTimeString( float time )
	{
		// Formats a minutes value with fractional seconds as MM:SS, zero-padding each part to two
		// digits; the fraction becomes whole seconds by truncation.
		string s;
		int     mins;
		int     seconds;
		
		//convert time to string
		mins 	= Mathf.FloorToInt( time );
		// Worked example: time 3.5 gives mins 3 and seconds FloorToInt(0.5 * 60) = 30, producing
		// "03:30". Time 12.999 gives 59 seconds, never 60, because of the floor.
		seconds	= Mathf.FloorToInt( ( time - mins ) * 60 );
		s 		= string.Empty;
		if( mins < 10 )
		s = s + "0";
		// Minutes are not capped, so 125.0 yields "125:00".
		s = s + mins + ":";
		if( seconds < 10 )
		s = s + "0";
		s = s + seconds;
		
		return s;
	}
	
	//=========================================================================
	//
	//									GUI 
	//
	//=========================================================================	
	// OnGUI
	public virtual void OnGUI ()
	{
		// Draws back to front on each GUI pass: side blocks, title, paper and header, then either
		// the mode's panel or the player list, then the environment picker and buttons, and
		// finally any popup so that it sits on top.
		GUI.skin			= taskMgrScript.fennoroSkin;
		
		sideBlocks.Draw(TaskManagerScript.uiSmallWindowWidth, taskMgrScript.currentUIStage);
		
		titleSticker.Draw();
		titleText.Draw();
		
		paperBackground.Draw();
		headerSticker.Draw();
		
		// Outside pass-and-play, slots 2 and 3 exist and are drawn here; inside it, DrawPassNPlay
		// handles slots 4 and 5.
		if ( !taskMgrScript.GetGameModePassNPlay() )
		{
			buttons[3].Draw();
			buttons[2].Draw();
			
			// After a qualifying game the panel shows the score line, an editable name field and
			// an instruction label instead of the personal-best table.
			if ( classicHighScore || arcadeHighScore )
			{
				highScoreTextField.Draw();
				// The control name has to be set right before the text field is drawn so that the
				// focus test below can identify it.
				GUI.SetNextControlName("enterHighscore");
				highScoreNameTextField.Draw();
				// Copying the text on every pass keeps editUserNameForHighScore current, so
				// EndScene posts whatever was typed last.
				editUserNameForHighScore = highScoreNameTextField.GetText();
				instructionTextField.Draw();
				
				// Once the player clicks into the field, the pulse stops and the instruction hint
				// is hidden; neither is turned back on later.
				if ( GUI.GetNameOfFocusedControl() == "enterHighscore" )
				{
					highScoreFlash = false;
					instructionTextField.SetEnabled(false);
				}
				
				if ( highScoreFlash )
				{	
					// Worked example: with flashSpeed 0.2 and alphaMaxValue about 0.21, one sweep
					// between 0 and the cap takes roughly one second. The alpha starts at the cap,
					// so the first frame overshoots, clamps and reverses.
					flashAlphaGreen.a += flashSpeed * Time.deltaTime;
					
					// check limits - If less than or equal, then set to fixed value (help performance?), then change speed.
					if ( flashAlphaGreen.a <= 0 )
					{
						flashSpeed	*=	-1;
						flashAlphaGreen.a = 0;
					}
					else if ( flashAlphaGreen.a >= alphaMaxValue )
					{
						flashSpeed	*=	-1;
						flashAlphaGreen.a = alphaMaxValue;
					}
					
					// The source rectangle has zero size at the texture centre, so a single point
					// of the box texture is stretched over the field and tinted with
					// flashAlphaGreen.
					Graphics.DrawTexture ( highScoreNameTextField.m_position, boostsWhiteBGBox, new Rect(0.5f, 0.5f, 0,0), 0,0,0,0, flashAlphaGreen );
				}
			}
			else
			{
				// Without a pending high score, the personal-best table built by
				// InitialiseForClassic or InitialiseForArcade is drawn.
				horizontalDiv.Draw();
				verticalDiv[0].Draw();
				verticalDiv[1].Draw();
				columnTitle[0].Draw();
				columnTitle[1].Draw();
				columnTitle[2].Draw();
				columnValue[0].Draw();
				columnValue[1].Draw();
				columnValue[2].Draw();
			}
		}
		else
		{
			DrawPassNPlay();
		}
			
		environmentSelect.Draw();

		buttons[0].Draw();
		// Play is drawn only for an unlocked environment. Update applies the same test before
		// checking or acting on it, so a locked choice cannot be started.
		if (environmentSelect.GetEnvironmentUnlocked(environmentSelect.GetEnvironmentIndex()) )
			buttons[1].Draw();

		// Draw the popup as required
		if (parentScript.GetDisplayPopup () == true) 
			parentScript.DisplayPopup();

	}
	
	//=========================================================================
	//
	//								GLOBAL METHODS
	//
	//=========================================================================	
	// DrawPassNPlay
	public virtual void DrawPassNPlay()
	{
		// faintGrey tints the add or remove button when it is unavailable, drawing its texture
		// dimmed without going through the button object.
		Color		faintGrey;
		faintGrey = new Color(0.2314f,0.2314f,0.2314f,0.211764f);
		
		// Only the current number of rows is drawn, though MAXIMUM_NUMBER_PLAYERS fields exist. A
		// name typed into a row is stored as soon as it is non-empty after all-space stripping.
		for ( int i = 0; i < playersInformation.GetNumberPlayers(); ++i )
		{
			// Unique control name per row, e.g. "enteringPlayer2" for the third row, used for the
			// focus test below.
			string nameString		= "enteringPlayer" + i;
			GUI.SetNextControlName( nameString );
			pnpNameTextFields[i].Draw();
			
			string typedName		= pnpNameTextFields[i].GetText();
			
			// An all-space entry is cut to empty, so it counts as no name and the stored name is
			// left unchanged.
			if ( ProfileManager.ContainsOnlySpaces(typedName) )
				typedName = typedName.Replace(" ", "");
			
			bool nameNotEmpty	= !string.IsNullOrEmpty(typedName);
			
			// Store name if not empty
			if ( nameNotEmpty )
				playersInformation.SetPlayerName(i, typedName);

			// Not focused nor user name entered, enable fake label that shows the default name.
			if ( GUI.GetNameOfFocusedControl() == nameString || nameNotEmpty )
			{
				pnpNameFakeTextField[i].SetEnabled(false);
			}
			else if ( !nameNotEmpty )
			{
				pnpNameFakeTextField[i].SetEnabled(true);
			}
			
			pnpNameFakeTextField[i].Draw();
		}

		
		// If 4 players, draw faint highlight, if < 4, draw buttons normally.
		if ( playersInformation.GetNumberPlayers() < ClassicModeInformation.MAXIMUM_NUMBER_PLAYERS )
			buttons[4].Draw();
		else
			Graphics.DrawTexture(buttons[4].m_position, buttonAddPlayer, new Rect(0, 0, 1, 1), 0, 0, 0, 0, faintGrey);
	
		// Two players is the floor: at two or fewer the remove button is drawn dimmed, matching
		// the greater-than-two test in Update that gates removal.
		if ( playersInformation.GetNumberPlayers() > 2 )
			buttons[5].Draw();
		else
			Graphics.DrawTexture(buttons[5].m_position, buttonRemovePlayer, new Rect(0, 0, 1, 1), 0, 0, 0, 0, faintGrey);
	}
	
	//=========================================================================
	//
	//									UPDATE 
	//
	//=========================================================================	
	// Update
	public virtual void Update ()
	{
		// Per-frame order: side blocks, fresh input, press feedback, notification timers,
		// environment picker, Escape, release actions, then either the exit animation or the idle
		// shake animation.
		int i;
		
		// Runs before the new input is read, so the side blocks see the previous frame's snapshot.
		sideBlocks.Update(uiInput);
		
		//get updated input
		if (transitionAway == false )
			uiInput = parentScript.GetUIInputData();
		
		// While a popup is shown, the buttons and environment picker ignore input; only Escape and
		// the popup release branch act.
		if ( parentScript.GetDisplayPopup() == false )
		{
			//check button touch/click
			if((uiInput.m_pressed==true) || (uiInput.m_touching==true))
			{
				// The press-phase checks pass false; actions come only from the release-phase
				// checks below, which pass true.
				buttons[0].Check(uiInput.m_position, false);
				if (environmentSelect.GetEnvironmentUnlocked(environmentSelect.GetEnvironmentIndex()) )
					buttons[1].Check(uiInput.m_position, false);
				if ( !taskMgrScript.GetGameModePassNPlay() )
				{
					buttons[2].Check(uiInput.m_position, false);
					buttons[3].Check(uiInput.m_position, false);
				}
				else
				{
					// In pass-and-play, every press or touch frame copies the typed names into the
					// roster, so names are saved before Add or Play is released.
					StorePlayerNames();
				}
				
				// Slots 4 and 5 are null outside pass-and-play, hence the null checks.
				if (buttons[4] != null) buttons[4].Check(uiInput.m_position, false);
				if (buttons[5] != null) buttons[5].Check(uiInput.m_position, false);
				
			}
		}
		
		// Ticks the profile's notification timers every frame, including while a popup is shown.
		ProfileManager.UpdateNotificationTimers();
		
		//Allow time tick for notification using blue icon on buttons 
		if ( !taskMgrScript.GetGameModePassNPlay() )
		{
			// When either notification timer has run out, the pulse set up in SetupScreen is
			// turned off on both high-score buttons.
			if ( ProfileManager.GetRecentHighScoreNotificationTime() <= 0 ||
			     ProfileManager.GetRecentAchievementNotificationTime() <= 0 )
			{
				buttons[2].m_bPulse = false;
				buttons[3].m_bPulse = false;
			}
		}
		
		if( parentScript.GetDisplayPopup() == false )
			environmentSelect.Update ( uiInput, false );

		// Handle input from the keyboard.
		// Esc key
		if( Input.GetKeyUp(KeyCode.Escape)  ) 
		{
			// Escape first dismisses an open popup; otherwise it acts like Back and plays a sound
			// effect with fixed arguments.
			if ( parentScript.GetDisplayPopup () == true )
			{
				parentScript.ClosePopup ();
			}
			else
			{
				clickedButton	= EnvironButtonIDs.BACK;
				transitionAway	= true;
				AudioManager.StopSoundEffect(1);
				AudioManager.Play(AudioTag.SOUNDFX, 1, 1.0f, 1.0f, false);
			}
		}		
		
		//============================================
		//BUTTON INPUT
		//============================================
		if (parentScript.GetDisplayPopup() == false)
		{ 			
			//if button released, get pressed button and set next UI
			if(uiInput.m_released==true)
			{
				// Clearing the flag first means this release is consumed even if it hit no button.
				uiInput.m_released = false;
				
				// Back button
				if (	buttons[0].Check(uiInput.m_position, true))
				{
					clickedButton	= EnvironButtonIDs.BACK;
					transitionAway	= true;
				}
				
				// The unlocked test is evaluated first, so with a locked environment
				// buttons[1].Check is never reached.
				if( environmentSelect.GetEnvironmentUnlocked(environmentSelect.GetEnvironmentIndex()) &&
					buttons[1].Check(uiInput.m_position, true))
				{
					clickedButton	= EnvironButtonIDs.PLAY;
					transitionAway	= true;
				}
				
				if ( !taskMgrScript.GetGameModePassNPlay() )
				{
					// Both high-score buttons lead to the same leaderboard options stage.
					if (	buttons[2].Check(uiInput.m_position, true) ||
							buttons[3].Check(uiInput.m_position, true))
					{
						clickedButton	= EnvironButtonIDs.HI_SCORES_TEXT;
						transitionAway	= true;
					}
				}
				
				// Add is gated on the count being below MAXIMUM_NUMBER_PLAYERS.
				// RetrievePlayerNames then refreshes every row, so the new row shows its stored or
				// default name.
				if (	playersInformation.GetNumberPlayers() < ClassicModeInformation.MAXIMUM_NUMBER_PLAYERS &&
						buttons[4] != null && buttons[4].Check(uiInput.m_position, true))
				{
					playersInformation.AddPlayer();
					RetrievePlayerNames();
				}
				
				if (	playersInformation.GetNumberPlayers() > 2 &&
						buttons[5] != null && buttons[5].Check(uiInput.m_position, true))
				{
					// Removal needs more than two players, so the roster never drops below two
					// through these buttons.
					playersInformation.RemovePlayer();
				}
			} // End released
		}
		else	// ---> Handle Popup Case <---
		{
			// A release while a popup is up closes it only when it is the unlocked-environment
			// notice; other popup types stay open here.
			if(uiInput.m_released==true)
			{
				if ( parentScript.GetPopupMessageType () == PopupMessageType.UNLOCKED_ENVIRONMENT )
					parentScript.ClosePopup ();
			}
		}
		
		if ( transitionAway == true )
		{
			// Entered every frame after transitionAway is set; the side blocks, picker and buttons
			// are told to transition out on each of those frames.
			sideBlocks.SetTransistionOut();
			
			//clear released input
			doneCount				= 0;
			uiInput.m_released	= false;
			environmentSelect.SetTransitioningOut(true);
			
			// The screen changes only once all six buttons report transition state 0; a button not
			// created for the current mode counts as done.
			for ( i = 0; i < buttons.Length; ++i )
			{	
				if (buttons[i] == null) { ++doneCount; continue; }
				buttons[i].SetTransitioningOut(true);
		
				//set state
				buttons[i].Update( uiInput,false );
				
				//perform shrink animation
				buttons[i].PerformShrinkAnimation();
				
				//count done animations
				if (buttons[i].m_transitionState == 0)
					++doneCount;
			}
			
			//change ui
			if (doneCount == buttons.Length)
			{
				// Each branch calls EndScene before navigating. EndScene only schedules
				// destruction of this component, so the navigation calls after it still run in the
				// same frame.
				if ( clickedButton == EnvironButtonIDs.BACK )
				{
					EndScene();
					parentScript.NavigateBackUI();
				}
				else if ( clickedButton == EnvironButtonIDs.HI_SCORES_TEXT )
				{
					EndScene();
					parentScript.NavigateToUIStage(UIStage.LeaderBoardOptions);
				}
				else if ( clickedButton == EnvironButtonIDs.PLAY)
				{
					// The unlocked test repeats the one made when Play was released; only an
					// unlocked selection is applied and leads away from the screen.
					int selection = environmentSelect.GetEnvironmentIndex();
					
					// Environment is unlocked
					if ( environmentSelect.GetEnvironmentUnlocked(selection) )
					{
						taskMgrScript.SetEnvironmentIndex(selection);
						if ( taskMgrScript.GetGameModePassNPlay() )
						{
							// The task manager receives player count and names only here, once
							// Play completes.
							taskMgrScript.SetPlayers(playersInformation.GetNumberPlayers());
							for ( i = 0; i < playersInformation.GetNumberPlayers(); ++i )
								taskMgrScript.SetPlayerName(i, playersInformation.GetPlayerName(i));
						}
						
							
						// Check if the user actually changed their environment for this mode
						int prefEnv = ProfileManager.GetPrefDefaultEnvironment();
						// Compares against the stored default environment the picker started on. A
						// changed choice logs a settings-changed stat for classic or arcade, never
						// for pass-and-play.
						if ( prefEnv != taskMgrScript.GetEnvironmentIndex() )
						{
							if ( taskMgrScript.GetGameModeClassic() )
								StatLog.LogStat(EStatItem.CLASSIC_SETTINGS_CHANGED, 0);
							else if ( taskMgrScript.GetGameModeArcade() )
								StatLog.LogStat(EStatItem.ARCADE_SETTINGS_CHANGED, 0);
						}

						StatLog.LogStat(EStatItem.ENV_USED, taskMgrScript.GetEnvironmentIndex());
						
						// Arcade goes on to the power-up screen; the other modes go to the idle
						// stage and start the tutorial scene.
						if ( taskMgrScript.GetGameModeArcade() )
						{
							EndScene();
							parentScript.NavigateToUIStage(UIStage.ArcadePowerUp);
						}
						else
						{
							EndScene();
							parentScript.NavigateToUIStage(UIStage.Idle);
							// The coroutine runs on the task manager rather than on this
							// component, so it keeps running after EndScene destroys this one.
							taskMgrScript.StartCoroutine(taskMgrScript.StartTutorialScene());
						}
					}
				}
			}
		}
		else
		{
			// Idle frames: each existing button updates and plays its shake animation.
			for ( i = 0; i < buttons.Length; ++i )
				if ( buttons[i] != null )
				{
					buttons[i].Update( uiInput, false  );
					buttons[i].PerformShakeAnimation();
				}
		}
	}	
		
	// SetupScreen
	public virtual void SetupScreen()
	{
		// Builds every layout object in a fixed order: shared paper and header, roster and score
		// data, the mode panel via an Initialise method, environment picker, high-score buttons,
		// then back and play. Later steps read fields set by earlier ones (paperBackground
		// position, userName, scoreString, timeString, defaultInstruction,
		// editUserNameForHighScore), so reordering breaks the layout or the high-score setup.
		Vector2		adjustedButtonSize	= new Vector2(0.1f, 0.1f);
		float		buttonSpeed 		= 12;
		Rect		rect;
		rect		= new Rect();
		
		sideBlocks		= new UISideBlocks();		
		// Allocated before any Initialise method runs, because InitialiseForPassNPlay fills slots
		// 4 and 5.
		buttons			= new UIButtonObject[6];
		
		// Positions are given in reference pixels, shifted by the platform X offset and multiplied
		// by the scale factor; the same pattern repeats for every rectangle below.
		rect.x							= (26 + taskMgrScript.GetUIPlatformOffsetX())*TaskManagerScript.uiScaleFactor.x;
		rect.y							= 183*TaskManagerScript.uiScaleFactor.y;
		rect.width						= taskMgrScript.paperTop.width*TaskManagerScript.uiScaleFactor.x; 
		rect.height						= taskMgrScript.paperTop.height*TaskManagerScript.uiScaleFactor.y;
		paperBackground					= new UIPaperObject(rect, 1, 0.0f, taskMgrScript.paperTop, taskMgrScript.paperMiddle, taskMgrScript.paperBottom, true);
		paperBackground.SetMidSectionHeight(60*TaskManagerScript.uiScaleFactor.y);
		
		rect.x							= (152 + taskMgrScript.GetUIPlatformOffsetX()) * TaskManagerScript.uiScaleFactor.x;
		rect.y							= (164) * TaskManagerScript.uiScaleFactor.y;
		rect.width						= taskMgrScript.headerSticker.width * TaskManagerScript.uiScaleFactor.x;
		rect.height						= taskMgrScript.headerSticker.height * TaskManagerScript.uiScaleFactor.y;
		headerSticker					= new UIHeaderStickerObject(rect, -4.4f, taskMgrScript.headerSticker, string.Empty);

		// Rebuilt on every setup; in pass-and-play, player 0's name is overwritten below when an
		// alias is available.
		playersInformation				= new ClassicModeInformation();
		playersInformation.Initialise();
		userName						= string.Empty;
		
		if ( !taskMgrScript.GetGameModePassNPlay() )
		{
			// Classic is the default board; only arcade switches it.
			EProfileLeaderboard boardType;
			boardType				= EProfileLeaderboard.CLASSIC;
			
			if ( taskMgrScript.GetGameModeArcade() )
				boardType			= EProfileLeaderboard.ARCADE;
			
			userName 				= GetBestNameToSubmit ( boardType );
			userScore				= ProfileManager.GetBestScoreForLeaderboard( boardType );
			userTime				= ProfileManager.GetBestTimeForLeaderboard( boardType );
			// Worked example: userTime 4.75 gives userTimeMins 4 and userTimeSeconds 45.
			userTimeMins			= (int)userTime;
			userTimeSeconds			= (int)((userTime - userTimeMins) * 60f);
			
			// User's time/score either not available or completely untested.
			if ( userTimeMins == 0 && userTimeSeconds == 0 )
			{
				// Any best time under one second shows dashes for both score and time, even if a
				// score exists; e.g. 0.01 gives 0 minutes and FloorToInt(0.6) = 0 seconds.
				scoreString					= "- -";
				timeString					= "- -";
			}
			else
			{
				scoreString					= string.Empty + userScore;
				timeString					= ConvertTimeFloatToTimeString(userTime);
			}
			
			// The same best name seeds both the instruction hint and the editable high-score name,
			// which HiscoreSetupReturningFromGame reads later.
			defaultInstruction				= GetBestNameToSubmit( boardType );
			editUserNameForHighScore		= userName;
			
			//carved divider
			rect.x							= paperBackground.m_position.x + (40)*TaskManagerScript.uiScaleFactor.x;	
			// The divider sits at fixed offsets inside the paper, so it follows wherever
			// paperBackground was placed.
			rect.y							= paperBackground.m_position.y + (117)*TaskManagerScript.uiScaleFactor.y;
			rect.width						= paperBackground.m_position.width - (80)*TaskManagerScript.uiScaleFactor.x;
			rect.height						= (16)*TaskManagerScript.uiScaleFactor.y;

			horizontalDiv					= new UITextureObject(rect, horizontalDivTexture);

			
			// The 2 vertical dividers.
			verticalDiv						= new UITextureObject[2];
			rect.x							= paperBackground.m_position.x + (288)*TaskManagerScript.uiScaleFactor.x;	
			rect.y							= paperBackground.m_position.y + (77)*TaskManagerScript.uiScaleFactor.y;
			rect.width						= (16)*TaskManagerScript.uiScaleFactor.x;
			rect.height						= (120)*TaskManagerScript.uiScaleFactor.y;
			verticalDiv[0]					= new UITextureObject(rect, verticalDivTexture);
			// The second vertical divider reuses the first rectangle, moved 138 reference pixels
			// to the right.
			rect.x							+= (138)*TaskManagerScript.uiScaleFactor.x;
			verticalDiv[1]					= new UITextureObject(rect, verticalDivTexture);
		}
		else
		{	
			// The local alias is used only when all three plugin checks return exactly 1.0f;
			// otherwise userName stays empty and player 0 keeps the roster's own name.
			if ( (GCLibPlugin.GCLib_CheckSupported() == 1.0f) && 
					(GCLibPlugin.GCLib_IsAllPlayerDataLoaded() == 1.0f ) &&
						(GCLibPlugin.GCLib_GetAuthenticationResult() == 1.0f) )
				userName = GCLibPlugin.GCLib_GetLocalPlayerAlias();
			
			// Enter username if retrieved above.
			if ( !string.IsNullOrEmpty(userName) )
			playersInformation.SetPlayerName(0, userName);
		}
		

		
		// Sets the header text and builds the mode panel; a mode matching none of the three gets
		// neither.
		if ( taskMgrScript.GetGameModePassNPlay())
		{
			headerSticker.m_text.SetText("Players");
			InitialiseForPassNPlay();
		}
		else if ( taskMgrScript.GetGameModeClassic())
		{
			headerSticker.m_text.SetText("Personal Best");
			InitialiseForClassic();
		}
		else if ( taskMgrScript.GetGameModeArcade() )
		{
			headerSticker.m_text.SetText("Personal Best");
			InitialiseForArcade();
		}
		
		
		// The picker starts on the profile's stored default environment and receives the
		// environment, padlock and arrow textures loaded in LoadUIAssetEnvironmentOptions.
		environmentSelect		= new UIEnvironmentSelectObject( Controls.CreateRect(56, 550, 525, 242), ProfileManager.GetPrefDefaultEnvironment(), environmentBGTexture, environmentNameTexture, environmentUnlockMessageTexture, padlock, enviroLeftButton, enviroRightButton );
		
		if ( !taskMgrScript.GetGameModePassNPlay())
		{
			int unlockedItem;
			unlockedItem			= 0;
			// On the Mac screen size, the high-score text button is scaled to 85 percent.
			bool	bIsMac			= taskMgrScript.UIScreenSize == ScreenSize.GAME_SCREEN_MAC ? true : false;
			// When the task manager's recently unlocked item casts to 0, a notice popup is
			// defined; Update closes it on the next release, and EndScene resets the item.
			unlockedItem			= (int)taskMgrScript.GetRecentlyUnlockedItem();
			
			//if env unlock achievement pending  show unlock message
			if (unlockedItem == 0)
			{
				parentScript.DefinePopup(PopupMessageType.UNLOCKED_ENVIRONMENT, null, PopupType.NOTICE, PopupSize.MEDIUM);
			}

			rect.x							= (426 + taskMgrScript.GetUIPlatformOffsetX())*TaskManagerScript.uiScaleFactor.x;
			rect.y							= (352 + taskMgrScript.GetUIPositionOffsetY())*TaskManagerScript.uiScaleFactor.y;
			rect.width						= taskMgrScript.buttonHighscores.width*TaskManagerScript.uiScaleFactor.x;
			rect.height						= taskMgrScript.buttonHighscores.height*TaskManagerScript.uiScaleFactor.y;
			buttons[3]						= new UIButtonObject(rect, rect, 0, string.Empty, TextStyle.WHITE, taskMgrScript.buttonHighscores,	buttonSpeed, 0.22f, adjustedButtonSize);
			buttons[3].MoveTo( new Vector2(rect.x + taskMgrScript.GetUIPositionOffsetX()*2, rect.y) ); // x2 for bumped up hitbox

			rect.x							= (270+ taskMgrScript.GetUIPlatformOffsetX())*TaskManagerScript.uiScaleFactor.x;
			rect.y							= (400 + taskMgrScript.GetUIPositionOffsetY())*TaskManagerScript.uiScaleFactor.y;
			rect.width						= buttonHiscoresText.width*TaskManagerScript.uiScaleFactor.x * (bIsMac ? 0.85f : 1.0f);
			rect.height						= buttonHiscoresText.height*TaskManagerScript.uiScaleFactor.y * (bIsMac ? 0.85f : 1.0f);
			buttons[2]						= new UIButtonObject(rect, rect, 0, string.Empty, TextStyle.WHITE, buttonHiscoresText,	buttonSpeed, 0.22f, adjustedButtonSize);
			buttons[2].MoveTo( new Vector2(rect.x + taskMgrScript.GetUIPositionOffsetX()*2, rect.y) ); // x2 for bumped up hitbox

			// Demo builds still create both high-score buttons but disable them.
			if ( SysInfoLibPlugin.SI_AppIsDemo() == true ) // Demo game mode
			{
				buttons[3].SetEnabled(false);
				buttons[2].SetEnabled(false);
			}
		
			//store if highscore/achievement recently set so blue icon displayed
			if ( (ProfileManager.RecentlyGotHighScore() == true) &&
			     (ProfileManager.GetRecentHighScoreNotificationTime() > 0) ||
			     (ProfileManager.RecentlyGotAchievement() == true) && 
			     (ProfileManager.GetRecentAchievementNotificationTime() > 0) )
			{
				// Operator precedence groups the test as (recent high score with its timer still
				// running) or (recent achievement with its timer still running); either one starts
				// the pulse on both buttons.
				buttons[2].m_bPulse		= true;
				buttons[2].m_fPulseSize	= 0.2f;
				buttons[2].m_fPulseDuration	= 0.87f;		
				buttons[3].m_bPulse		= true;
				buttons[3].m_fPulseSize	= 0.2f;
				buttons[3].m_fPulseDuration	= 0.87f;
			}
			else
			{
				buttons[2].m_bPulse		= false;
				buttons[3].m_bPulse		= false;
			}
		}
		
		// Back & Play Buttons
		rect.x								= (4 + taskMgrScript.GetUIPlatformOffsetX())*TaskManagerScript.uiScaleFactor.x;
		rect.y								= 865*TaskManagerScript.uiScaleFactor.y;
		rect.width							= taskMgrScript.buttonBack.width*TaskManagerScript.uiScaleFactor.x;
		rect.height							= taskMgrScript.buttonBack.height*TaskManagerScript.uiScaleFactor.y;
		buttons[0]							= new UIButtonObject(rect, rect, 0, string.Empty, TextStyle.WHITE, taskMgrScript.buttonBack,	buttonSpeed, 0.423f, adjustedButtonSize);
		// Back is moved only horizontally, keeping the y the button object already holds.
		buttons[0].MoveTo( new Vector2(rect.x, buttons[0].m_position.y) ); 

		rect.x								= (432 + taskMgrScript.GetUIPlatformOffsetX())*TaskManagerScript.uiScaleFactor.x;
		rect.y								= 834*TaskManagerScript.uiScaleFactor.y;
		rect.width							= buttonPlay.width*TaskManagerScript.uiScaleFactor.x;
		rect.height							= buttonPlay.height*TaskManagerScript.uiScaleFactor.y;
		buttons[1]							= new UIButtonObject(rect, rect, 0, string.Empty, TextStyle.WHITE, buttonPlay,	buttonSpeed, 0.479f, adjustedButtonSize);
		buttons[1].MoveTo( new Vector2(rect.x + taskMgrScript.GetUIPositionOffsetX()*2, buttons[1].m_position.y) ); // x2 for bumped up hitbox

		//setup input
		uiInput 							= parentScript.GetUIInputData();
		uiInput.Reset();
		transitionAway						= false;
	}
	
	//=========================================================================
	// InitialiseForArcade
	public virtual void InitialiseForArcade()
	{
		// Builds the arcade title and the three-column personal-best table (name, SCORE, TIME)
		// from userName, scoreString and timeString, which SetupScreen fills first.
		Rect rect;
		rect								= new Rect();
		rect.x								= (248 + taskMgrScript.GetUIPlatformOffsetX())*TaskManagerScript.uiScaleFactor.x;
		rect.y								= (9)*TaskManagerScript.uiScaleFactor.y;
		rect.width							= stickerArcade.width * TaskManagerScript.uiScaleFactor.x;
		rect.height							= stickerArcade.height * TaskManagerScript.uiScaleFactor.y;
		titleSticker						= new UITextureObject(rect, stickerArcade);
		
		// The title text keeps the sticker's y and changes only x and size.
		rect.x								= (67 + taskMgrScript.GetUIPlatformOffsetX())*TaskManagerScript.uiScaleFactor.x;
		rect.width							= buttonArcade.width * TaskManagerScript.uiScaleFactor.x;
		rect.height							= buttonArcade.height * TaskManagerScript.uiScaleFactor.y;
		titleText							= new UITextureObject(rect, buttonArcade);
		
		columnTitle							= new UITextObject[3];
		rect.x								= paperBackground.m_position.x + (40)*TaskManagerScript.uiScaleFactor.x;
		rect.y								= paperBackground.m_position.y + (63)*TaskManagerScript.uiScaleFactor.y;
		rect.width							= (218)*TaskManagerScript.uiScaleFactor.x;
		rect.height							= (64)*TaskManagerScript.uiScaleFactor.y;
		columnTitle[0]						= new UITextObject(rect, "", TextStyle.BLACK, false);
		
		rect.x								= paperBackground.m_position.x + (302)*TaskManagerScript.uiScaleFactor.x;
		rect.y								= paperBackground.m_position.y + (63)*TaskManagerScript.uiScaleFactor.y;
		rect.width							= (122)*TaskManagerScript.uiScaleFactor.x;
		rect.height							= (64)*TaskManagerScript.uiScaleFactor.y;
		columnTitle[1]						= new UITextObject(rect, "SCORE", TextStyle.BLACK, false);
	
		rect.x								= paperBackground.m_position.x + (442)*TaskManagerScript.uiScaleFactor.x;
		rect.y								= paperBackground.m_position.y + (63)*TaskManagerScript.uiScaleFactor.y;
		rect.width							= (110)*TaskManagerScript.uiScaleFactor.x;
		rect.height							= (64)*TaskManagerScript.uiScaleFactor.y;
		columnTitle[2]						= new UITextObject(rect, "TIME", TextStyle.BLACK, false);
	
		columnValue							= new UITextObject[3];
		rect.x								= paperBackground.m_position.x + (40)*TaskManagerScript.uiScaleFactor.x;
		rect.y								= paperBackground.m_position.y + (117)*TaskManagerScript.uiScaleFactor.y;
		rect.width							= (218)*TaskManagerScript.uiScaleFactor.x;
		rect.height							= (64)*TaskManagerScript.uiScaleFactor.y;
		columnValue[0]						= new UITextObject(rect, "", TextStyle.BLACK, false);
		// The name goes through SetTextWithinBounds; the score and time strings are passed
		// straight to their constructors.
		columnValue[0].SetTextWithinBounds	(userName);
		
		rect.x								= paperBackground.m_position.x + (286)*TaskManagerScript.uiScaleFactor.x;
		rect.y								= paperBackground.m_position.y + (117)*TaskManagerScript.uiScaleFactor.y;
		rect.width							= (156)*TaskManagerScript.uiScaleFactor.x;
		rect.height							= (64)*TaskManagerScript.uiScaleFactor.y;
		columnValue[1]						= new UITextObject(rect,  scoreString, TextStyle.BLACK, false);
		
		rect.x								= paperBackground.m_position.x + (430)*TaskManagerScript.uiScaleFactor.x;
		rect.y								= paperBackground.m_position.y + (117)*TaskManagerScript.uiScaleFactor.y;
		rect.width							= (156)*TaskManagerScript.uiScaleFactor.x;
		rect.height							= (64)*TaskManagerScript.uiScaleFactor.y;
		columnValue[2]						= new UITextObject(rect, timeString, TextStyle.BLACK, false);

		//setup leaderboardID
		taskMgrScript.SetLastViewedLeaderboard( LeaderboardViewMode.VIEW_ARCADE );
		
		// IsHighScore is given the last finished arcade game's score and time, which EndScene sets
		// to zero when the screen leaves.
		arcadeHighScoreType	= ProfileManager.IsHighScore ( EProfileLeaderboard.ARCADE, taskMgrScript.GetLastArcadeGameScore(), taskMgrScript.GetLastArcadeGameTime() );
		
		if ( SysInfoLibPlugin.SI_AppIsDemo() == true ) // Demo game mode
			arcadeHighScore		=	false;
		else
			arcadeHighScore		=	arcadeHighScoreType	< 1 ? false : true;
		
		// The pulse runs exactly when a high score is being entered.
		highScoreFlash			= arcadeHighScore;	
		
		// The name-entry fields exist only after this call, and OnGUI draws them only when
		// arcadeHighScore is true.
		if ( arcadeHighScore )
			HiscoreSetupReturningFromGame( taskMgrScript.GetLastArcadeGameScore() );
	}
	
	//=========================================================================
	// InitialiseForClassic
	public virtual void InitialiseForClassic()
	{
		// Same layout as the arcade panel, with the classic title and a HEIGHT column, and it
		// reads the classic last-game values instead.
		Rect rect;
		rect								= new Rect();
		rect.x								= (26 + taskMgrScript.GetUIPlatformOffsetX())*TaskManagerScript.uiScaleFactor.x;
		rect.y								= (28)*TaskManagerScript.uiScaleFactor.y;
		rect.width							= stickerClassic.width * TaskManagerScript.uiScaleFactor.x;
		rect.height							= stickerClassic.height * TaskManagerScript.uiScaleFactor.y;
		titleSticker						= new UITextureObject(rect, stickerClassic);
		
		rect.x								= (110 + taskMgrScript.GetUIPlatformOffsetX())*TaskManagerScript.uiScaleFactor.x;
		rect.y								= (28)*TaskManagerScript.uiScaleFactor.y;
		rect.width							= buttonClassic.width * TaskManagerScript.uiScaleFactor.x;
		rect.height							= buttonClassic.height * TaskManagerScript.uiScaleFactor.y;
		titleText							= new UITextureObject(rect, buttonClassic);

		columnTitle							= new UITextObject[3];
		rect.x								= paperBackground.m_position.x + (40)*TaskManagerScript.uiScaleFactor.x;
		rect.y								= paperBackground.m_position.y + (63)*TaskManagerScript.uiScaleFactor.y;
		rect.width							= (218)*TaskManagerScript.uiScaleFactor.x;
		rect.height							= (64)*TaskManagerScript.uiScaleFactor.y;
		columnTitle[0]						= new UITextObject(rect, "", TextStyle.BLACK, false);
		
		rect.x								= paperBackground.m_position.x + (300)*TaskManagerScript.uiScaleFactor.x;
		rect.y								= paperBackground.m_position.y + (63)*TaskManagerScript.uiScaleFactor.y;
		rect.width							= (126)*TaskManagerScript.uiScaleFactor.x;
		rect.height							= (64)*TaskManagerScript.uiScaleFactor.y;
		columnTitle[1]						= new UITextObject(rect, "HEIGHT", TextStyle.BLACK, false);
		
		rect.x								= paperBackground.m_position.x + (442)*TaskManagerScript.uiScaleFactor.x;
		rect.y								= paperBackground.m_position.y + (63)*TaskManagerScript.uiScaleFactor.y;
		rect.width							= (110)*TaskManagerScript.uiScaleFactor.x;
		rect.height							= (64)*TaskManagerScript.uiScaleFactor.y;
		columnTitle[2]						= new UITextObject(rect, "TIME", TextStyle.BLACK, false);
		
		columnValue							= new UITextObject[3];
		rect.x								= paperBackground.m_position.x + (40)*TaskManagerScript.uiScaleFactor.x;
		rect.y								= paperBackground.m_position.y + (117)*TaskManagerScript.uiScaleFactor.y;
		rect.width							= (218)*TaskManagerScript.uiScaleFactor.x;
		rect.height							= (64)*TaskManagerScript.uiScaleFactor.y;
		columnValue[0]						= new UITextObject(rect, "", TextStyle.BLACK, false);
		columnValue[0].SetTextWithinBounds	(userName);
		
		rect.x								= paperBackground.m_position.x + (286)*TaskManagerScript.uiScaleFactor.x;
		rect.y								= paperBackground.m_position.y + (117)*TaskManagerScript.uiScaleFactor.y;
		rect.width							= (156)*TaskManagerScript.uiScaleFactor.x;
		rect.height							= (64)*TaskManagerScript.uiScaleFactor.y;
		columnValue[1]						= new UITextObject(rect, scoreString, TextStyle.BLACK, false);
		
		rect.x								= paperBackground.m_position.x + (430)*TaskManagerScript.uiScaleFactor.x;
		rect.y								= paperBackground.m_position.y + (117)*TaskManagerScript.uiScaleFactor.y;
		rect.width							= (156)*TaskManagerScript.uiScaleFactor.x;
		rect.height							= (64)*TaskManagerScript.uiScaleFactor.y;
		columnValue[2]						= new UITextObject(rect, timeString, TextStyle.BLACK, false);

		//setup leaderboardID
		taskMgrScript.SetLastViewedLeaderboard( LeaderboardViewMode.VIEW_CLASSIC );
		
		classicHighScoreType	= ProfileManager.IsHighScore ( EProfileLeaderboard.CLASSIC, taskMgrScript.GetLastClassicGameScore(), taskMgrScript.GetLastClassicGameTime() );
		
		if ( SysInfoLibPlugin.SI_AppIsDemo() == true ) // Demo game mode
			classicHighScore	= false;
		else
			classicHighScore	= classicHighScoreType < 1 ? false : true;
		
		highScoreFlash			= classicHighScore;
		
		if ( classicHighScore )
			HiscoreSetupReturningFromGame( taskMgrScript.GetLastClassicGameScore() );
	}
	
	//=========================================================================
	// InitialiseForPassNPlay
	public virtual void InitialiseForPassNPlay()
	{
		// Builds the name rows, a replacement paper, the add and remove buttons and the
		// pass-and-play title; relies on buttons and playersInformation already existing.
		Vector2 adjustedButtonSize			= new Vector2(0.1f, 0.1f);
		float buttonSpeed 					= 12;
		Rect		rect;
		rect		= new Rect();
		
		pnpNameTextFields					= new UITextObject[ClassicModeInformation.MAXIMUM_NUMBER_PLAYERS];
		pnpNameFakeTextField				= new UITextObject[ClassicModeInformation.MAXIMUM_NUMBER_PLAYERS];
		
		for ( int i = 0; i < ClassicModeInformation.MAXIMUM_NUMBER_PLAYERS; ++i )
		{
			int xPos = 68;
			// Rows are 54 reference pixels apart, e.g. row index 2 sits at y 263 + 108 = 371; all
			// MAXIMUM_NUMBER_PLAYERS rows are built even though only the current count is drawn.
			pnpNameTextFields[i]			= new UITextObject( Controls.CreateRect(xPos, 263 + ( i * 54 ), 384, 50), string.Empty, TextStyle.BLACK, true );
			// The label starts to the right of the field by the text-entry padding plus 5 and is
			// left-anchored.
			pnpNameFakeTextField[i]			= new UITextObject( Controls.CreateRect((int)(xPos + taskMgrScript.GetUITextEntryPaddingLarge()), 263 + ( i * 54 ), 384, 50), string.Empty, TextStyle.BLACK, false );
			pnpNameFakeTextField[i].m_position.x			+= 5;
			pnpNameFakeTextField[i].m_anchor			= TextAnchor.MiddleLeft;
		}

		rect.x								= (26 + taskMgrScript.GetUIPlatformOffsetX())*TaskManagerScript.uiScaleFactor.x;
		rect.y								= 183*TaskManagerScript.uiScaleFactor.y;
		rect.width							= taskMgrScript.paperTop.width*TaskManagerScript.uiScaleFactor.x; 
		rect.height							= taskMgrScript.paperTop.height*TaskManagerScript.uiScaleFactor.y;
		// Replaces the paper created in SetupScreen with one whose second argument is 2;
		// SetMidSectionHeight is not applied to this one.
		paperBackground						= new UIPaperObject(rect, 2, 0.0f, taskMgrScript.paperTop, taskMgrScript.paperMiddle, taskMgrScript.paperBottom, true);
		
		// Fills the rows from the roster before the first draw, so it needs the arrays built
		// above.
		RetrievePlayerNames();
	
		rect.x								= (494 + taskMgrScript.GetUIPlatformOffsetX())*TaskManagerScript.uiScaleFactor.x;
		rect.y								= (267)*TaskManagerScript.uiScaleFactor.y;
		rect.width							= buttonAddPlayer.width*TaskManagerScript.uiScaleFactor.x;
		rect.height							= buttonAddPlayer.height*TaskManagerScript.uiScaleFactor.y;
		buttons[4]							= new UIButtonObject(rect, rect, 0, string.Empty, TextStyle.WHITE, buttonAddPlayer,	buttonSpeed, 0.319f, adjustedButtonSize);
	
		rect.x								= (494 + taskMgrScript.GetUIPlatformOffsetX())*TaskManagerScript.uiScaleFactor.x;
		rect.y								= 377*TaskManagerScript.uiScaleFactor.y;
		rect.width							= buttonRemovePlayer.width*TaskManagerScript.uiScaleFactor.x;
		rect.height							= buttonRemovePlayer.height*TaskManagerScript.uiScaleFactor.y;
		buttons[5]							= new UIButtonObject(rect, rect, 0, string.Empty, TextStyle.WHITE, buttonRemovePlayer,	buttonSpeed, 0.319f, adjustedButtonSize);
		
		rect.x								= (53 + taskMgrScript.GetUIPlatformOffsetX())*TaskManagerScript.uiScaleFactor.x;
		rect.y								= (21)*TaskManagerScript.uiScaleFactor.y;
		rect.width							= stickerPnp.width * TaskManagerScript.uiScaleFactor.x;
		rect.height							= stickerPnp.height * TaskManagerScript.uiScaleFactor.y;
		titleSticker						= new UITextureObject(rect, stickerPnp);
		
		rect.x								= (110 + taskMgrScript.GetUIPlatformOffsetX())*TaskManagerScript.uiScaleFactor.x;
		rect.y								= (28)*TaskManagerScript.uiScaleFactor.y;
		rect.width							= buttonPnp.width * TaskManagerScript.uiScaleFactor.x;
		rect.height							= buttonPnp.height * TaskManagerScript.uiScaleFactor.y;
		titleText							= new UITextureObject(rect, buttonPnp);
		titleText.m_rotation				= -8;
		
		//setup leaderboardID
		taskMgrScript.SetLastViewedLeaderboard( LeaderboardViewMode.VIEW_CLASSIC );
	}
	
	
	//=========================================================================
	//
	//								CLASS METHODS
	//
	//=========================================================================	
	// RetrievePlayerNames
	public virtual void RetrievePlayerNames()
	{
		// Pushes roster names into all rows. A name equal to its default "Player N" leaves the
		// editable field empty and shows only in the label; a custom name fills both.
		string playerName;
		string playerInstruction;
		
		for ( int i = 0; i < ClassicModeInformation.MAXIMUM_NUMBER_PLAYERS; ++i )
		{
			// Example: row index 0 compares against "Player 1", so a stored "Player 1" gives an
			// empty field, while "Ace" fills it.
			playerInstruction		= "Player " + (i + 1);
			playerName				= playersInformation.GetPlayerName(i);
			
			// User has customised name?
			string name;
			name 					= playerName == playerInstruction ? string.Empty : playerName;

			pnpNameTextFields[i].SetText(name);
			pnpNameFakeTextField[i].SetText(playerName);
		}
	}
	
	//=========================================================================
	// StorePlayerNames
	public virtual void StorePlayerNames()
	{
		// Copies each row's text into the roster, skipping empty and all-space entries so they
		// never overwrite an existing name; other text is stored exactly as typed.
		string entered;
		
		for ( int i = 0; i < ClassicModeInformation.MAXIMUM_NUMBER_PLAYERS; ++i )
		{	
			entered					= pnpNameTextFields[i].GetText();

			string testName = entered;
						
			if ( ProfileManager.ContainsOnlySpaces(entered) )
				testName = entered.Replace(" ", "");
			
			if ( !string.IsNullOrEmpty(testName) )
				playersInformation.SetPlayerName(i, entered);
		}
	}
	
	// GetNumberPlayers
	public virtual int GetNumberPlayers()
	{
		return playersInformation.GetNumberPlayers();
	}
	
	//=========================================================================
	//
	//								DESTROY 
	//
	//=========================================================================	
	// EndScene
	public virtual void EndScene ()
	{	
		
		// Posting runs before the last-game values are cleared, because PerformPostToLeaderboard
		// reads those scores and times.
		if ( classicHighScore )
			PerformPostToLeaderboard ( EProfileLeaderboard.CLASSIC );
		else if ( arcadeHighScore )
			PerformPostToLeaderboard ( EProfileLeaderboard.ARCADE );
		
		taskMgrScript.ResetRecentlyUnlockedItem();
		
		// Need to reset these as we could come back to this screen!
		taskMgrScript.SetLastClassicGameScore(0);
		taskMgrScript.SetLastClassicGameTime(0.0f);
		taskMgrScript.SetLastArcadeGameScore(0);
		taskMgrScript.SetLastArcadeGameTime(0.0f);
		
		// Dropping the texture references before UnloadUnusedAssets lets the textures loaded for
		// this screen be released once nothing else references them.
		enviroLeftButton				=	null;
		enviroRightButton				=	null;
		stickerClassic					=	null;
		stickerArcade					=	null;
		buttonAddPlayer					=	null;
		buttonArcade					=	null;
		buttonClassic					=	null;
		buttonPlay						=	null;
		buttonPnp						=	null;
		buttonHiscoresText				=	null;
		buttonRemovePlayer				=	null;	
		environmentBGTexture			=	null;
		environmentNameTexture			=	null;
		environmentUnlockMessageTexture	=	null;
		horizontalDivTexture			=	null;
		verticalDivTexture				=	null;
		padlock							=	null;
		stickerPnp						=	null;
		stickerPlay						=	null;
		boostsWhiteBGBox				=	null;
		achPopupTexture					=	null;
		
		// Destroy removes only this component, at the end of the frame, so callers can still
		// navigate after this returns.
		Destroy(this);
		Resources.UnloadUnusedAssets();
	}
	
	//===============================================================================================================================
	//
	//	Method:	PerformPostToLeaderboard()
	//
	//===============================================================================================================================
	public virtual void PerformPostToLeaderboard ( EProfileLeaderboard boardType )
	{
		//if no user string provided use default string
		string testName;
		// Falls back to GetBestNameToSubmit when the typed name is empty or all spaces. boardType
		// is used only for that fallback; the board posted to follows the arcade and classic
		// flags.
		testName 		= editUserNameForHighScore;			
		
		if ( ProfileManager.ContainsOnlySpaces(editUserNameForHighScore) )
			testName = editUserNameForHighScore.Replace(" ", "");

		if ( string.IsNullOrEmpty (testName) )
			editUserNameForHighScore = GetBestNameToSubmit ( boardType );
		
		if ( arcadeHighScore )
		{
			//submit new score to the profile
			ProfileManager.SubmitScore ( EProfileLeaderboard.ARCADE, editUserNameForHighScore, taskMgrScript.GetLastArcadeGameScore(), taskMgrScript.GetLastArcadeGameTime() );
			
			if ( arcadeHighScoreType == 2 || arcadeHighScoreType == 4)
				StatLog.LogStat( EStatItem.GOT_LOCAL_LEADERBOARD_ENTRY, 0);
		}
		else if ( classicHighScore )
		{
			//submit new score to the profile
			ProfileManager.SubmitScore ( EProfileLeaderboard.CLASSIC, editUserNameForHighScore, taskMgrScript.GetLastClassicGameScore(), taskMgrScript.GetLastClassicGameTime() );
			
			if ( classicHighScoreType == 2 || classicHighScoreType == 4)
				StatLog.LogStat( EStatItem.GOT_LOCAL_LEADERBOARD_ENTRY, 0);
		}
		
		// If a new highscore, post changes to online.
		if ( arcadeHighScore || classicHighScore )
		{
			// The flush and the posted-score stat happen only when one of the two flags is set.
			ProfileManager.RequestFlush ();
			StatLog.LogStat( EStatItem.POSTED_SCORE_TO_ONLINE, 0);
		}
	}
	
	//===============================================================================================================================
	//
	//	Method:	HiscoreSetupReturningFromGame()
	//
	//===============================================================================================================================
	public virtual void HiscoreSetupReturningFromGame(int hiScore)
	{
		Rect		rect;
		rect		= new Rect();
		string initialName;
		
		//setup lcd text
		initialName 				= editUserNameForHighScore;
		
		// A blank name, or the placeholder "Player" in either of the two spellings checked, starts
		// the field empty so that only the instruction label shows the suggested name.
		if ( string.IsNullOrEmpty(editUserNameForHighScore) || editUserNameForHighScore == "Player" || editUserNameForHighScore == "PLAYER" )
			initialName 			= string.Empty;

		rect.x						= (26 + taskMgrScript.GetUIPlatformOffsetX())*TaskManagerScript.uiScaleFactor.x;
		rect.y						= (232)*TaskManagerScript.uiScaleFactor.y;
		rect.width					= taskMgrScript.paperTop.width*TaskManagerScript.uiScaleFactor.x;
		rect.height					= (64)*TaskManagerScript.uiScaleFactor.y;
		// The header line shows the score passed in; e.g. 1520 gives "Hi-score: 1520".
		highScoreTextField			= new UITextObject(rect, "Hi-score: " + hiScore, TextStyle.BLACK, false);
		
		rect.x						= paperBackground.m_position.x + (40)*TaskManagerScript.uiScaleFactor.x;
		rect.y						= paperBackground.m_position.y + (117)*TaskManagerScript.uiScaleFactor.y;
		rect.width					= (508)*TaskManagerScript.uiScaleFactor.x;
		rect.height					= (64)*TaskManagerScript.uiScaleFactor.y;
		// The editable field takes the personal-best row's place, spanning the full table width of
		// 508 reference pixels.
		highScoreNameTextField		= new UITextObject(rect, initialName, TextStyle.BLACK, true);
		
		// The instruction label shares the field's rectangle, shifted right by the text-entry
		// padding.
		rect.x						+= taskMgrScript.GetUITextEntryPaddingLarge();
		
		instructionTextField		= new UITextObject(rect, string.Empty, TextStyle.BLACK, false);
		instructionTextField.m_anchor			= TextAnchor.MiddleLeft;
		instructionTextField.SetEnabled(true);
		instructionTextField.SetTextWithinBounds( defaultInstruction );
		
		// Resets the pulse to its brightest alpha and a positive speed each time a high-score
		// entry is set up.
		alphaMaxValue				= 0.211764f;
		alphaGreen					= new Color(0.0156f,0.2314f,0.0156f,alphaMaxValue);
		flashAlphaGreen				= alphaGreen;
		flashSpeed					= 0.2f;
	}
	
	//===============================================================================================================================
	//
	//	Method:	GetBestNameToSubmit()
	//
	//===============================================================================================================================
	public virtual string GetBestNameToSubmit( EProfileLeaderboard boardType )
	{
		// Picks the name in three steps: the profile's stored best name for the board; then the
		// plugin's local player alias, if the plugin reports support, authentication and a loaded
		// local player; then the literal "Player". The result is never null or empty.
		string bestName;
		bestName = ProfileManager.GetBestNameForLeaderboard( boardType );
		
		// Nothing existing in record, so let's check for GC name.
		if ( string.IsNullOrEmpty(bestName) &&
				GCLibPlugin.GCLib_CheckSupported() == 1.0f &&
	     		GCLibPlugin.GCLib_IsAuthenticated() == 1.0f && 
				GCLibPlugin.GCLib_IsLocalPlayerLoaded() == 1.0f)
		{
			//default used value to player game center alias
			bestName = GCLibPlugin.GCLib_GetLocalPlayerAlias();
		}
		
		// All options are empty, enter "Player" as default.
		if ( string.IsNullOrEmpty(bestName) )
		{
				bestName		= "Player";
		}
		
		return bestName;
	}
	
	//===============================================================================================================================
	//
	//	Method:	Main()
	//
	//===============================================================================================================================
	public virtual void Main () {
		
	}

}
