/*
 * Runs the menu scene: it tracks which menu screen is active and draws one shared modal popup on
 * top of it. On scene level 1, OnLevelWasLoaded finds the task manager and online manager, fills
 * static settings on Controls and UIButtonObject, loads the popup textures, and opens the task
 * manager's current UI stage. Navigation methods edit the task manager's stage stack and then call
 * SetUIRequiredScript, which adds the screen's GUI component and sets the background. Screens open
 * a popup with DefinePopup, draw it each frame with DisplayPopup, read taps with GetUIInputData
 * and the CheckPopup methods, and end it with ClosePopup.
 */
using UnityEngine;

[System.Serializable]
public class MenuControllerScript : MonoBehaviour
{
	/// <summary>
	/// Popup text table. SetupPopup reads it as PopupMessageString[(int)type], so each entry's
	/// position must match the integer value of its PopupMessageType, and adding or removing an
	/// entry shifts the text of every later type. Entries marked as dummy are only placeholders:
	/// they show unless DefinePopup gets a non-empty message for that type.
	/// </summary>
	public static string [] PopupMessageString =
	{ 
		string.Empty, // Add a empty value here for "NONE"
		"Connecting to Fennoro Online...",
		"Setting up your account...",
		"Cannot connect right now. Check your internet connection.",
		"Sorry! That username is already in \nuse. View suggestions?",
		"Sorry! That username is already in \nuse. Please enter another.",
		"Sorry! That e-mail has already been used, please enter another.",
		"Your details are already linked to a different device.",
		"Cannot connect right now. Check your internet connection.",

		"Finding <username>...",
		"Finding random opponent...",
		"<username> has been added to your friends list!",

		"Do you want to resign from this game?",
		"Dummy Text for RESIGNED_GAME Should not be used, replaced in code",
		"Please set up an e-mail account on\nyour device to send invitations.",

		"Dummy Text Should not be used, replaced in code",
		"Dummy Text Should not be used, replaced in code",
		"Dummy Text Should not be used, replaced in code",

		"New update available!\nPlease update.",
		"Dummy Text Should not be used, replaced in code",
		"Dummy Text Should not be used, replaced in code",
		"Dummy Text Should not be used, replaced in code",
		"Dummy Text Should not be used, replaced in code",

		"Feature not Enabled for this Demo.",
		
		"Sign in using Facebook?",
		"Multiple users found.\nSelect one!",
		
		"Fennoro Servers undergoing \nmaintenance. Please try again later.",
		"Signing into Game Center...",
		"Connecting to Fennoro Online...",
		
		"Dummy Text FOR CONFIRM_SEND_INVITATION Should not be used, replaced in code",
		
		"Enter your email so friends\ncan find you?\n\nYou'll earn 25 coins!",
		
		"Dummy Text FOR OPPONENT_RESIGNED_GAME Should not be used, replaced in code",
		
		"Don't forget: You can always \nstart a rematch from your History!",

		"Dummy Text FOR USER_DOES_NOT_EXIST Should not be used, replaced in code",
		
		"Dummy Text FOR SUCCESS_OPPONENT_FOUND Should not be used, replaced in code",
		
		"You cannot play against yourself.",
		
		"Are you sure you want to quit?",
		
		"New to Fennoro?\nTry Classic mode!",
		
		"Someone wants to play Fennoro Online with you!",
		
		"You have unlocked a new environment!",
		
		"This Game Center account has been registered on a different device.",
		
		"Retrieving Facebook details..."
		
	};
	
	/// <summary>
	/// Manager references. OnLevelWasLoaded fills the task, online, input and Controls references
	/// and the background reference for level 1. SetUIRequiredScript fills the GUI screen
	/// references below when it adds each component.
	/// </summary>
	public TaskManagerScript taskMgrScript;
	public InputMgr inputMgrScript;
	public OnlineMultiplayerManagerScript onlineMgrScript;
	public Controls controlsScript;
	
	public GUILaunchScript launchScript;
	public GUIMainMenuScript mainMenuScript;
	public GUILeaderboadScript leaderboadGUIScript;
	public GUIOptionsScript optionsGUIScript;
	public GUIEvironmentGameOptionsScript environmentGameOptionsGUIScript;
	public GUIOnlineLobbyScript onlineLobbyScript;
	public GUIRegistrationScript onlineRegistrationScript;
	public GUIPowerUpScript powerUpScript;
	public GUIFriendsListScript friendsListScript;
	public Background backgroundScript;
	public GUIAchievementsScript achievementScript;

	/// <summary>
	/// Set by SetUIRequiredScript when the options screen opens and read by
	/// GetTransitionToFromLobby: ACCOUNT for GameOptions_AccountSetting, NONE for GameOptions.
	/// </summary>
	OptionsScreenType initialOptionScreen;

	//ui specific
	public Material additiveMaterial;
	public Material outlineMaterial;

	public GUIStyle guiStyle_WhiteText;
	public GUIStyle guiStyle_BlackText;
	public GUIStyle guiStyle_WhiteTextField;
	public GUIStyle guiStyle_BlackTextField;
	public GUIStyle guiStyle_SmallWhiteText;
	public GUIStyle guiStyle_SmallBlackText;
	
	/// <summary>
	/// Default button grow and shake scales handed to UIButtonObject. OnLevelWasLoaded replaces
	/// both shake values with 1.01/0.93 pairs before any screen is opened.
	/// </summary>
	public Vector2 startScale = new Vector2(0.01f, 0.01f);
	public Vector2 endScale = new Vector2(1.0f, 1.0f);
	public Vector2 shakeScaleLarger = new Vector2(0.8f, 1.3f);
	public Vector2 shakeScaleSmaller = new Vector2(1.3f, 0.8f);

	// Generic Popup data
	public bool displayingPopup = false;
	/// <summary>
	/// Popup state. SetupPopup writes it, DisplayPopup and the CheckPopup methods read it, and
	/// ClosePopup resets it.
	/// </summary>
	public PopupType popupDisplayType;
	public bool popupShowProgress = false;
	public PopupMessageType currentPopupMessageType = PopupMessageType.NONE;
	public UITextObject popupMessage;
	/// <summary>
	/// Seconds left on the popup. SetupPopup sets it, DisplayPopup subtracts Time.deltaTime each
	/// frame, and ClosePopup sets it to a large negative value.
	/// </summary>
	public float popupDisplayDurationTime = 0.0f;
	/// <summary>
	/// Frame index (1 to 3) and elapsed time for the progress signal animation in DisplayPopup.
	/// </summary>
	public int popupProgressCount = 0;
	public float popupProgressTimer = 0.0f;
	public Texture2D popupImage;
	public Texture2D popupOnlineImage;
	public Texture2D popupStickerFriendAdded;
	/// <summary>
	/// Four signal frames loaded by SetupAssests. Frame 0 is the base that is always drawn, and
	/// frames 1 to 3 are cycled on top of it.
	/// </summary>
	public Texture2D[] popupOnlineSignalAnimation;
	public Texture2D paperSlip;
	/// <summary>
	/// Screen rect for popupImage in scaled UI units. CheckPopupYesClicked also uses it as a tap
	/// area.
	/// </summary>
	public Rect popupImagePosition = new Rect(0.0f, 0.0f, 0.0f, 0.0f);
	public UIButtonObject popupOKButton;
	public UIButtonObject popupYesButton;
	public UIButtonObject popupNoButton;
	/// <summary>
	/// One button per user found by a search, plus a matching icon slot that stays null for users
	/// without an icon. Both arrays are rebuilt by DefinePopup with the same length.
	/// </summary>
	public UIButtonObject[] popupSelectionButtons;
	public UITextureObject[] popupSelectionIcons;
	
	// UI level variables
	public UIInputData parentUIData;
	
	public Texture2D boostsWhiteBGBox;
	/// <summary>
	/// Full-screen dim layer and paper panel. SetupPopup creates a new one for every popup.
	/// </summary>
	public UITextureObject popupBackground;
	public UIPaperObject popupPaper;
	
	/// <summary>
	/// Hands this component's GUIStyle objects to the static fields on Controls and gives them the
	/// task manager's large and small skin fonts. GUIStyle is a reference type, so setting the font
	/// through Controls also changes the styles held here. taskMgrScript must already be assigned.
	/// </summary>
	public virtual void SetupGUIStyles ()
	{
		// Set specific info for Buttons, because of static properties		
		Controls.guiStyle_WhiteText = guiStyle_WhiteText;
		Controls.guiStyle_BlackText = guiStyle_BlackText;
		Controls.guiStyle_WhiteTextField = guiStyle_WhiteTextField;
		Controls.guiStyle_BlackTextField = guiStyle_BlackTextField;
		Controls.guiStyle_SmallWhiteText = guiStyle_SmallWhiteText;
		Controls.guiStyle_SmallBlackText = guiStyle_SmallBlackText;
		
		// assign the fonts for the buttons
		Controls.guiStyle_WhiteText.font = taskMgrScript.fennoroSkin.font;
		Controls.guiStyle_BlackText.font = taskMgrScript.fennoroSkin.font;
		Controls.guiStyle_WhiteTextField.font = taskMgrScript.fennoroSkin.font;
		Controls.guiStyle_BlackTextField.font = taskMgrScript.fennoroSkin.font;
		Controls.guiStyle_SmallWhiteText.font = taskMgrScript.fennoroSkinSmall.font;
		Controls.guiStyle_SmallBlackText.font = taskMgrScript.fennoroSkinSmall.font;
		
		Controls.screenSize = taskMgrScript.UIScreenSize;
		Controls.positionOffset = taskMgrScript.GetUIPositionOffset();
	}
	
	/// <summary>
	/// Pops the stack until PopUIStage returns UIStage.Invalid, so no earlier screens are left,
	/// then pushes and opens MainMenu. Going back from the main menu after this finds nothing to
	/// pop.
	/// </summary>
	public virtual void NavigateBackToMainMenuUI()
	{
		UIStage currentStage = new UIStage();
		currentStage = taskMgrScript.PopUIStage();
		while(currentStage != UIStage.Invalid)
			currentStage = taskMgrScript.PopUIStage();
		
		NavigateToUIStage(UIStage.MainMenu);
	}
	
	/// <summary>
	/// Pops one stage and opens whatever stage PopUIStage returns, without pushing it again. If
	/// that is UIStage.Invalid, no screen branch matches and only the shared reset in
	/// SetUIRequiredScript runs.
	/// </summary>
	public virtual void NavigateBackUI()
	{
		UIStage currentStage = new UIStage();
		currentStage = taskMgrScript.PopUIStage();
		SetUIRequiredScript(currentStage);
	}
	
	/// <summary>
	/// Pushes before opening, so NavigateBackUI can later pop back through this stage.
	/// </summary>
	public virtual void NavigateToUIStage(UIStage desiredStage)
	{
		taskMgrScript.PushUIStage(desiredStage);
		
		SetUIRequiredScript(desiredStage);
	}
	
	/// <summary>
	/// Replaces the stack with previousStages so that back navigation walks through them.
	/// desiredStage is opened here but not pushed by this method.
	/// </summary>
	public virtual void NavigateToUICustomStage(UIStage[] previousStages, UIStage desiredStage)
	{
		taskMgrScript.BuildCustomUIStageStack(previousStages);
		
		SetUIRequiredScript(desiredStage);
	}
	
	/// <summary>
	/// Opens the GUI screen for a stage. Every call resets the time scale to 1, copies the shared
	/// button materials, highlight texture and shake scales onto UIButtonObject, clears
	/// onlineLobbyScript, and unloads unused Resources assets. After that, a new component for the
	/// matching screen is added to this GameObject and enabled, and the background is set.
	/// </summary>
	public virtual void SetUIRequiredScript(UIStage desiredStage) 
	{
		Time.timeScale = 1.0f;

		UIButtonObject.s_additiveMaterial = additiveMaterial;
		UIButtonObject.s_outlineMaterial = outlineMaterial;
		UIButtonObject.s_highlightTexture = taskMgrScript.highlightTexture;
		UIButtonObject.SetShakeAnimationScales(startScale, endScale, shakeScaleLarger, shakeScaleSmaller);
		
		// Cleared on each call, so onlineLobbyScript is non-null only while the lobby was the last
		// stage opened.
		onlineLobbyScript = null;
		
		// unload any active assets
		Resources.UnloadUnusedAssets();
		
		// Launch and MainMenu get their own backgrounds (empty and title), and every other screen
		// uses the empty background. CustomiseTower and any stage without a branch add no
		// component.
		if(desiredStage == UIStage.Launch)
		{
			backgroundScript.SetBG(EBACKGROUND.eEMPTY);
			launchScript = (GUILaunchScript)gameObject.AddComponent(typeof(GUILaunchScript));
			launchScript.enabled = true;
		}
		
		else if(desiredStage == UIStage.MainMenu)
		{			
			backgroundScript.SetBG(EBACKGROUND.eTITLE);
			mainMenuScript = (GUIMainMenuScript)gameObject.AddComponent(typeof(GUIMainMenuScript));
			mainMenuScript.enabled = true;	
		}
		
		else if(desiredStage == UIStage.MultiPlayerLobby)
		{
			backgroundScript.SetBG(EBACKGROUND.eEMPTY);
			onlineLobbyScript = (GUIOnlineLobbyScript)gameObject.AddComponent(typeof(GUIOnlineLobbyScript));
			onlineLobbyScript.enabled = true;		
		}
		
		else if(desiredStage == UIStage.MultiPlayerRegistration)
		{
			backgroundScript.SetBG(EBACKGROUND.eEMPTY);
			onlineRegistrationScript = (GUIRegistrationScript)gameObject.AddComponent(typeof(GUIRegistrationScript));
			onlineRegistrationScript.enabled = true;	
		}

		else if(desiredStage == UIStage.LeaderBoardOptions)
		{			
			backgroundScript.SetBG(EBACKGROUND.eEMPTY);
			leaderboadGUIScript = (GUILeaderboadScript)gameObject.AddComponent(typeof(GUILeaderboadScript));
			leaderboadGUIScript.enabled = true;				
		}

		else if(desiredStage == UIStage.GameOptions || desiredStage == UIStage.GameOptions_AccountSetting)
		{
			// The two options stages share one screen. Only the account variant sets ACCOUNT,
			// which makes GetTransitionToFromLobby return true.
			if(desiredStage == UIStage.GameOptions_AccountSetting)
				initialOptionScreen = OptionsScreenType.ACCOUNT;
			else
				initialOptionScreen = OptionsScreenType.NONE;
				
			backgroundScript.SetBG(EBACKGROUND.eEMPTY);
			optionsGUIScript = (GUIOptionsScript)gameObject.AddComponent(typeof(GUIOptionsScript));
			optionsGUIScript.enabled = true;				
		}
		
		else if(desiredStage == UIStage.EnvironmentOptions)
		{
			backgroundScript.SetBG(EBACKGROUND.eEMPTY);
			environmentGameOptionsGUIScript = (GUIEvironmentGameOptionsScript)gameObject.AddComponent(typeof(GUIEvironmentGameOptionsScript));
			environmentGameOptionsGUIScript.enabled = true;			
		}
		
		else if(desiredStage == UIStage.ArcadePowerUp)
		{
			backgroundScript.SetBG(EBACKGROUND.eEMPTY);
			powerUpScript = (GUIPowerUpScript)gameObject.AddComponent(typeof(GUIPowerUpScript));
			powerUpScript.enabled = true;			
		}
		
		else if(desiredStage == UIStage.FriendsList)
		{
			backgroundScript.SetBG(EBACKGROUND.eEMPTY);
			friendsListScript = (GUIFriendsListScript)gameObject.AddComponent(typeof(GUIFriendsListScript));
			friendsListScript.enabled = true;					
		}
		
		else if(desiredStage == UIStage.CustomiseTower)
		{
		}
		
		else if(desiredStage == UIStage.Achievements)
		{
			backgroundScript.SetBG(EBACKGROUND.eEMPTY);
			achievementScript = (GUIAchievementsScript)gameObject.AddComponent(typeof(GUIAchievementsScript));
			achievementScript.enabled = true;					
		}
	}

	/// <summary>
	/// Removes this object from the online manager's callback target when the menu is disabled.
	/// </summary>
	public virtual void OnDisable ()
	{
		onlineMgrScript.clientGameObject = null;
	}
	
	/// <summary>
	/// Set-up runs only when scene level 1 loads. Order matters: the managers must be found before
	/// Controls and UIButtonObject read values from taskMgrScript, and SetupAssests must run before
	/// any popup uses its textures.
	/// </summary>
	public virtual void OnLevelWasLoaded(int level)
	{
		UIStage currentStage;
		
		//ui-data initialization
		if(level == 1)
		{
			// Find our controllers first
			GameObject appController = null;
			// If ApplicationController is not found, taskMgrScript and onlineMgrScript keep
			// whatever values they already had.
			appController = GameObject.Find("ApplicationController");
			if(appController)
			{
				taskMgrScript = (TaskManagerScript)appController.GetComponent(typeof(TaskManagerScript));
				onlineMgrScript = (OnlineMultiplayerManagerScript)appController.GetComponent(typeof(OnlineMultiplayerManagerScript));
			}
		
			// Get access to this GameObject which calls to us for OnlineMgr callbacks
			onlineMgrScript.clientGameObject = GameObject.Find("MenuController");
			
			// InputMgr.Start is called directly here, so input is ready before the first screen
			// reads it.
			inputMgrScript = (InputMgr)GetComponent(typeof(InputMgr));
			inputMgrScript.Start();

			controlsScript = (Controls)GetComponent(typeof(Controls));
			
			// Define material for buttons reflections
			Controls.additiveMaterial = additiveMaterial;
			Controls.outlineMaterial = outlineMaterial;
			// Static layout values on Controls come from the task manager: platform x offset, UI
			// scale, and text entry padding rounded down to int.
			Controls.uiPlatformOffsetX = taskMgrScript.GetUIPlatformOffsetX();
			
			Controls.uiScaleFactor = TaskManagerScript.uiScaleFactor;
			Controls.bigFontPadding = (int)taskMgrScript.GetUITextEntryPaddingLarge();
			Controls.smallFontPadding = (int)taskMgrScript.GetUITextEntryPaddingSmall();
			
			// Setup the background
			backgroundScript = (Background)GetComponent(typeof(Background));
			backgroundScript.Init();
		
			// generic popup
			displayingPopup = false;
			// Resets popup state and sets the shake scales actually used in the menu, replacing
			// the field defaults.
			startScale = new Vector2(0.01f, 0.01f);
			endScale = new Vector2(1.0f, 1.0f);
			shakeScaleLarger = new Vector2(1.01f, 0.93f);
			shakeScaleSmaller = new Vector2(0.93f, 1.01f);
			
			UIButtonObject.s_additiveMaterial = additiveMaterial;
			UIButtonObject.s_outlineMaterial = outlineMaterial;
			UIButtonObject.s_highlightTexture = taskMgrScript.highlightTexture;
			UIButtonObject.SetShakeAnimationScales(startScale, endScale, shakeScaleLarger, shakeScaleSmaller);
			SetupAssests();
			
			// Reopens the stage the task manager currently reports. It goes through
			// NavigateToUIStage, so that stage is pushed again.
			currentStage = taskMgrScript.GetUIStage();
			NavigateToUIStage(currentStage);
		}
	}

	/// <summary>
	/// Refreshes input, then returns the movement of touch 0. It returns a zero vector when no
	/// touch is active.
	/// </summary>
	public virtual Vector3 GetTouchDelta()
	{
		Vector3 tempVec3 = new Vector3();
		
		inputMgrScript.InpMgr_Update();
		
		if(inputMgrScript.InpMgr_GetTouchCount() > 0)
		{
			tempVec3 = inputMgrScript.InpMgr_GetTouchDelta(0);
		}
		
		return tempVec3;
	}
	
	/// <summary>
	/// Refreshes input and fills the shared parentUIData for this frame. Screens and the popup
	/// checks use its position, delta and touch, press and release flags.
	/// </summary>
	public virtual UIInputData GetUIInputData()
	{
		inputMgrScript.InpMgr_Update();
		
		// The delta is zeroed each call, but the position is only overwritten while touching, so
		// after a release it keeps the last touch point.
		parentUIData.m_pointerDelta = new Vector3(0,0,0);
		
		if(inputMgrScript.InpMgr_GetTouchCount() > 0)
		{
			// Get position of touch 0, aka. pointer, or left click
			parentUIData.m_position = inputMgrScript.InpMgr_GetTouchPos(0);
			// Flips y against Screen.height so that y is measured from the top, as the UI rects
			// are. For example, with a 640-pixel-high screen a touch at y 100 becomes 540. The
			// delta is not flipped.
			parentUIData.m_position.y = Screen.height - parentUIData.m_position.y;

			parentUIData.m_pointerDelta = inputMgrScript.InpMgr_GetTouchDelta(0);
		}
		
		// The flags are read for touch 0 even when the touch count is zero.
		parentUIData.m_touching = inputMgrScript.InpMgr_GetTouch(0);
		parentUIData.m_pressed = inputMgrScript.InpMgr_GetTouchPressed(0);
		parentUIData.m_released = inputMgrScript.InpMgr_GetTouchReleased(0);
		
		return parentUIData;
	}
	
	/// <summary>
	/// The three offline modes first set the game mode on the task manager and then open
	/// environment options. Pass-and-play also sets two players first.
	/// </summary>
	public virtual void SetupArcadeMode()
	{
		taskMgrScript.SetGameModeArcade();
		NavigateToUIStage(UIStage.EnvironmentOptions);
	}
	
	public virtual void SetupClassicMode()
	{
		taskMgrScript.SetGameModeClassic();
		NavigateToUIStage(UIStage.EnvironmentOptions);
	}

	public virtual void SetupPassNPlayMode()
	{
		taskMgrScript.SetPlayers(2);
		taskMgrScript.SetGameModePassNPlay();
		NavigateToUIStage(UIStage.EnvironmentOptions);
	}
	
	/// <summary>
	/// If registration is the current stage, it is removed before the lobby is pushed, so going
	/// back from the lobby does not return to registration.
	/// </summary>
	public virtual void SetupAsynchMultiplayer()
	{
		taskMgrScript.SetGameModeOnlineMultiplayer();
		
		if(taskMgrScript.GetUIStage() == UIStage.MultiPlayerRegistration)
			taskMgrScript.RemoveMultiPlayerRegistration();
		
		NavigateToUIStage(UIStage.MultiPlayerLobby);
	}
	
	// Generic Popup
	
	public virtual bool GetDisplayPopup()
	{
		return displayingPopup;
	}
	
	public virtual float GetDisplayPopupDuration()
	{
		return popupDisplayDurationTime;
	}
	
	public virtual PopupType GetPopupType()
	{
		return popupDisplayType;
	}
	
	public virtual PopupMessageType GetPopupMessageType()
	{
		return currentPopupMessageType;
	}
	
	/// <summary>
	/// Builds a popup through SetupPopup with a fixed 30-second duration. It then picks the image
	/// and its position for the message type, sets the message's y position and the button
	/// captions, and, for a search selection, makes one button per found user. Image y values are
	/// in unscaled units. Image x centres the scaled image at UIWidth/2: with UIWidth 960, a
	/// 128-wide image and scale 1, x is 480 - 64 = 416.
	/// </summary>
	public virtual void DefinePopup(PopupMessageType type, string message, PopupType displayType, PopupSize paperSize)
	{
		float imagePositionY = 0.0f;
		float imagePositionX = 0.0f;
		float popupScaleFactor = 1.0f;
		
		SetupPopup(type, 30.0f, displayType, paperSize);
		
		if(currentPopupMessageType == PopupMessageType.CONNECTING_FENNORO_ONLINE 
		|| currentPopupMessageType == PopupMessageType.REGISTERING
		|| currentPopupMessageType == PopupMessageType.FINDING_OPPONENT
		|| currentPopupMessageType == PopupMessageType.LOADING_GAME
		|| currentPopupMessageType == PopupMessageType.SUCCESS_OPPONENT_FOUND
		|| currentPopupMessageType == PopupMessageType.RANDOM_GAME_REQUEST)
		{
			// Loading-style types start on signal frame 0, and DisplayPopup then animates
			// popupImage.
			popupScaleFactor = 1.0f;
			// imagePositionY is the image's top in unscaled units and is multiplied by
			// uiScaleFactor.y below.
			imagePositionY = 316;
			
			popupImage = popupOnlineSignalAnimation[0];
			imagePositionX = taskMgrScript.UIWidth/2.0f - ((popupImage.width*TaskManagerScript.uiScaleFactor.x)/2);
		}
		else if(currentPopupMessageType == PopupMessageType.ADDED_FRIEND)
		{
			popupScaleFactor = 1.0f;
			imagePositionY = 104;
			
			popupImage = popupStickerFriendAdded;
			imagePositionX = taskMgrScript.UIWidth/2.0f - ((popupImage.width*TaskManagerScript.uiScaleFactor.x)/2);
		}
		else if(currentPopupMessageType == PopupMessageType.REGISTER_USING_FACEBOOK)
		{
			// The icon is drawn at twice its size, so the doubled width is used for centring as
			// well as for the rect width.
			popupScaleFactor = 2.0f;
			imagePositionY = 245;
			popupImage = (Texture2D)Resources.Load("Textures/facebook_icon", typeof(Texture2D));
			imagePositionX = taskMgrScript.UIWidth/2.0f - ((popupImage.width*popupScaleFactor*TaskManagerScript.uiScaleFactor.x)/2);
		}
		else if(currentPopupMessageType == PopupMessageType.CHOOSE_OPPONENT_FROM_SEARCH)
		{
			popupScaleFactor = 1.0f;
			imagePositionY = 176;
			
			popupImage = popupOnlineImage;
			imagePositionX = taskMgrScript.UIWidth/2.0f - ((popupImage.width*TaskManagerScript.uiScaleFactor.x)/2);
		}
		else if(currentPopupMessageType == PopupMessageType.CONFIRM_SEND_INVITATION)
		{
			popupScaleFactor = 1.0f;
			imagePositionY = 246;
			
			popupImage = popupOnlineImage;
			imagePositionX = taskMgrScript.UIWidth/2.0f - ((popupImage.width*TaskManagerScript.uiScaleFactor.x)/2);
		}
		else if(currentPopupMessageType == PopupMessageType.MAX_NUMBER_GAMES_REACHED)
		{
			// The image sits higher on a medium paper (252) than on the others (316).
			if(paperSize == PopupSize.MEDIUM)
				imagePositionY = 252;
			else
				imagePositionY = 316;
			
			popupScaleFactor = 1.0f;
			
			popupImage = popupOnlineImage;
			imagePositionX = taskMgrScript.UIWidth/2.0f - (popupImage.width*TaskManagerScript.uiScaleFactor.x)/2;
		}
		// New Environment Unlocked
		else if(currentPopupMessageType == PopupMessageType.UNLOCKED_ENVIRONMENT)
		{
			popupScaleFactor = 1.0f;
			imagePositionY =  245;
			
			popupImage = (Texture2D)Resources.Load("Textures/EnviroB_image", typeof(Texture2D));
			imagePositionX = taskMgrScript.UIWidth/2.0f - ((popupImage.width*TaskManagerScript.uiScaleFactor.x)/2);
		}
		else if(currentPopupMessageType == PopupMessageType.QUIT_ARE_YOU_SURE)
		{
			popupScaleFactor = 1.0f;
			imagePositionY = 300;
			popupImage = popupOnlineImage;
			imagePositionX = taskMgrScript.UIWidth/2.0f - ((popupImage.width*TaskManagerScript.uiScaleFactor.x)/2);
		}
		else
		{
			popupScaleFactor = 1.0f;
			imagePositionY = 300;
			
			popupImage = popupOnlineImage;
			imagePositionX = taskMgrScript.UIWidth/2.0f - ((popupImage.width*TaskManagerScript.uiScaleFactor.x)/2);
		}
		
		// A null or empty message keeps the table text that SetupPopup set.
		if(!string.IsNullOrEmpty(message))
			popupMessage.m_text = message;
		
		popupImagePosition.x = imagePositionX;
		// Only y, width and height are scaled here, because x was already worked out in scaled
		// units.
		popupImagePosition.y = imagePositionY * TaskManagerScript.uiScaleFactor.y;
		popupImagePosition.width = popupImage.width * popupScaleFactor * TaskManagerScript.uiScaleFactor.x;
		popupImagePosition.height = popupImage.height * popupScaleFactor * TaskManagerScript.uiScaleFactor.y;
		
		// The message's y is chosen per type, so that text clears the image above it.
		// FILL_USER_EMAIL and WON_GAME also get a taller text box of 200 units.
		if(currentPopupMessageType == PopupMessageType.CONNECTING_FENNORO_ONLINE 
		|| currentPopupMessageType == PopupMessageType.REGISTERING
		|| currentPopupMessageType == PopupMessageType.FINDING_OPPONENT
		|| currentPopupMessageType == PopupMessageType.LOADING_GAME
		|| currentPopupMessageType == PopupMessageType.SUCCESS_OPPONENT_FOUND
		|| currentPopupMessageType == PopupMessageType.UNLOCKED_ENVIRONMENT
		|| currentPopupMessageType == PopupMessageType.RANDOM_GAME_REQUEST)
			popupMessage.m_position.y = 470 * TaskManagerScript.uiScaleFactor.y;
		else if(currentPopupMessageType == PopupMessageType.CHOOSE_OPPONENT_FROM_SEARCH)
			popupMessage.m_position.y = 280 * TaskManagerScript.uiScaleFactor.y;
		else if(currentPopupMessageType == PopupMessageType.FILL_USER_EMAIL 
				|| currentPopupMessageType == PopupMessageType.WON_GAME)
		{
			popupMessage.m_position.y = 450 * TaskManagerScript.uiScaleFactor.y;
			popupMessage.m_position.height = 200 * TaskManagerScript.uiScaleFactor.y;
		}
		else
			popupMessage.m_position.y = 416 * TaskManagerScript.uiScaleFactor.y;
		
		// SetupPopup gives the buttons "Yes"/"No", and these branches relabel them for the
		// challenge, suggestion, username, e-mail and update prompts.
		if(popupDisplayType == PopupType.YES_NO || popupDisplayType == PopupType.YES_NO_IMGCONFIRM)
		{
			// Define text here as it changes over time
			if(currentPopupMessageType == PopupMessageType.NEW_GAME_CHALLENGE
			|| currentPopupMessageType == PopupMessageType.SUGGESTION_TRY_ONLINE_MODE)
			{
				popupYesButton.SetText("Accept");
				popupNoButton.SetText("Decline");
			}
			else if(currentPopupMessageType == PopupMessageType.USERNAME_UNAVAILABLE_WITH_SUGGESTIONS)
			{
				popupYesButton.SetText("View");
				popupNoButton.SetText("Close");
			}			
			else if(currentPopupMessageType == PopupMessageType.FILL_USER_EMAIL)
			{
				popupYesButton.SetText("Sure");
				popupNoButton.SetText("Nah");
			}			
			else if(currentPopupMessageType == PopupMessageType.APPLICATION_OUTDATED)
			{
				popupYesButton.SetText("OK");
				popupNoButton.SetText("Later");
			}
			else
			{
				popupYesButton.SetText("Yes");
				popupNoButton.SetText("No");
			}
		}
		
		if(popupDisplayType == PopupType.OKAY)
			popupOKButton.SetText("OK");
		
		if(popupDisplayType == PopupType.SELECTION)
		{
			if(currentPopupMessageType == PopupMessageType.CHOOSE_OPPONENT_FROM_SEARCH)
			{
				// The button count follows the online manager's search result count. With zero
				// users both arrays are empty, and DisplayPopup draws no rows.
				int searchUserCount = 0;
				searchUserCount = onlineMgrScript.GetNumberUsersFound();

				float lineHeight = 120.0f * TaskManagerScript.uiScaleFactor.y;
				popupSelectionButtons = new UIButtonObject[searchUserCount];
				popupSelectionIcons = new UITextureObject[searchUserCount];
				
				for(int i=0; i<searchUserCount; ++i)
				{
					Rect rect = new Rect();
					rect.x = popupPaper.m_position.x;
					// Rows start 300 scaled units below the paper top and are 120 units apart. At
					// scale 1, user 2 starts at paper.y + 300 + 240.
					rect.y = popupPaper.m_position.y + (300 * TaskManagerScript.uiScaleFactor.y) + (i*lineHeight);
					rect.width = popupPaper.m_position.width;
					rect.height = lineHeight;
					popupSelectionButtons[i] = new UIButtonObject(rect, rect, 0, onlineMgrScript.GetSearchResultUserDisplayName(i), TextStyle.DROP_SHADOW, paperSlip, 0, 0, new Vector2(1,1));
					
					popupSelectionIcons[i] = null;
					
					// Users with Game Center get its logo at 0.68 size. It is placed two logo
					// widths in from the paper's right edge and 20 units lower than the row top.
					if(onlineMgrScript.GetUserNameHasGameCentre(onlineMgrScript.GetSearchResultUsername(i)))
					{
						Texture2D tex = (Texture2D)Resources.Load("Textures/AppleGameCenterLogo", typeof(Texture2D));
						rect.width = tex.width * 0.68f * TaskManagerScript.uiScaleFactor.x;
						rect.x = popupPaper.m_position.x + popupPaper.m_position.width - (2*rect.width);
						rect.y = popupPaper.m_position.y + (320 * TaskManagerScript.uiScaleFactor.y) + (i*lineHeight);
						rect.height = tex.height * 0.68f * TaskManagerScript.uiScaleFactor.y;
						popupSelectionIcons[i] = new UITextureObject(rect, tex);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Resets the popup's tracking state and creates new background, paper, text and button objects
	/// for it. The paper is centred on the UI, and the text box is vertically centred in the paper.
	/// Because the buttons are new objects, no hover state carries over from the previous popup.
	/// </summary>
	void SetupPopup(PopupMessageType type, float durationTime, PopupType displayType, PopupSize paperSize)
	{
		Rect posRect = new Rect();
		Rect textureCoords = new Rect();
		
		// Tracking data
		displayingPopup = true;
		popupDisplayType = displayType;
		currentPopupMessageType = type;
		popupDisplayDurationTime = durationTime;
		popupProgressCount = 0;
		popupProgressTimer = 0;
		
		popupImage = null;
		popupImagePosition = new Rect(0.0f, 0.0f, 0.0f, 0.0f);
		
		// Initialize Background
		Rect bgPosRect = new Rect(0.0f, 0.0f, Screen.width, Screen.height);
		popupBackground = new UITextureObject(bgPosRect, boostsWhiteBGBox);
		popupBackground.m_position = bgPosRect;
		
		float textHeight = 156.0f;
		
		// paper
		float paperHeight = 0.0f;
		int paperLines = 0;
		
		// LARGE has 3 middle paper strips, MEDIUM has 2, and anything else has 1.
		if(paperSize == PopupSize.LARGE)
			paperLines = 3;
		else if(paperSize == PopupSize.MEDIUM)
			paperLines = 2;
		else
			paperLines = 1;
		
		// Unscaled paper height is the top, the middle strips and the bottom. For example, a top
		// of 100, two middles of 80 and a bottom of 100 give 360, and at scale 1 the paper top
		// then sits at UIHeight/2 - 180.
		paperHeight = taskMgrScript.paperTop.height + paperLines * taskMgrScript.paperMiddle.height + taskMgrScript.paperBottom.height;
		posRect.x = taskMgrScript.UIWidth/2.0f - TaskManagerScript.uiPositionOffset.x - (taskMgrScript.paperTop.width/2.0f * TaskManagerScript.uiScaleFactor.x);
		posRect.y = taskMgrScript.UIHeight/2.0f - (paperHeight/2) * TaskManagerScript.uiScaleFactor.y;
		posRect.width = taskMgrScript.paperTop.width * TaskManagerScript.uiScaleFactor.x;
		posRect.height =  taskMgrScript.paperTop.height * TaskManagerScript.uiScaleFactor.y;
		
		popupPaper = new UIPaperObject(posRect, paperLines, 1.4f, taskMgrScript.paperTop, taskMgrScript.paperMiddle, taskMgrScript.paperBottom, true);
		
		// text
		posRect.x = taskMgrScript.UIWidth/2.0f - TaskManagerScript.uiPositionOffset.x - (taskMgrScript.paperTop.width/2.0f * TaskManagerScript.uiScaleFactor.x);
		// posRect.y still holds the paper top here, so adding half the paper height and
		// subtracting half the 156-unit text height centres the text box.
		posRect.y = TaskManagerScript.uiPositionOffset.y + posRect.y + ((paperHeight/2) * TaskManagerScript.uiScaleFactor.y) - (textHeight/2) * TaskManagerScript.uiScaleFactor.y;
		posRect.width = taskMgrScript.paperTop.width * TaskManagerScript.uiScaleFactor.x;
		posRect.height =  textHeight * TaskManagerScript.uiScaleFactor.y;
		// The initial text comes from the table by the enum's integer value, and DefinePopup may
		// replace it afterwards.
		popupMessage = new UITextObject(posRect, PopupMessageString[(int)type], TextStyle.DROP_SHADOW, false);
		
		if(popupDisplayType == PopupType.YES_NO || popupDisplayType == PopupType.YES_NO_IMGCONFIRM)
		{
			float buttonWidth = 160.0f * TaskManagerScript.uiScaleFactor.x;
			float buttonHeight = 66.0f * TaskManagerScript.uiScaleFactor.y;
			
			// Yes is centred at x 480 and No at 160, in unscaled units shifted by the platform
			// offset. Each button's x is moved left by half its width so that it is centred on
			// that point.
			posRect.x = (480.0f + taskMgrScript.GetUIPlatformOffsetX()) * TaskManagerScript.uiScaleFactor.x;
			posRect.x = posRect.x - buttonWidth * 0.5f;
			// The button top is 1.6 button heights above the paper's bottom edge. At scale 1 that
			// is 105.6 units above it.
			posRect.y = popupPaper.m_position.y + popupPaper.m_totalHeight - 1.6f * buttonHeight;
			posRect.width = buttonWidth;
			posRect.height = buttonHeight;
			
			textureCoords.x = 0.0f;
			textureCoords.y = 0.0f;
			textureCoords.width = 1.0f;
			textureCoords.height = 1.0f;
			
			popupYesButton = new UIButtonObject(posRect, posRect, 0, "Yes", TextStyle.BLACK, paperSlip, 0, 0, new Vector2(1,1));
			popupYesButton.m_textureObject.m_textureCoords = textureCoords;
			
			posRect.x = (160.0f + taskMgrScript.GetUIPlatformOffsetX()) * TaskManagerScript.uiScaleFactor.x;
			posRect.x = posRect.x - buttonWidth * 0.5f;
			
			popupNoButton = new UIButtonObject(posRect, posRect, 0, "No", TextStyle.BLACK, paperSlip, 0, 0, new Vector2(1,1));
			popupNoButton.m_textureObject.m_textureCoords = textureCoords;
		}
		else if(popupDisplayType == PopupType.OKAY)
		{
			float buttonWidth = 160.0f * TaskManagerScript.uiScaleFactor.x;
			float buttonHeight = 66.0f * TaskManagerScript.uiScaleFactor.y;
			
			// The single OK button is centred at x 320, between the Yes and No positions.
			posRect.x = (320.0f + taskMgrScript.GetUIPlatformOffsetX()) * TaskManagerScript.uiScaleFactor.x;
			posRect.x = posRect.x - buttonWidth * 0.5f;
			posRect.y = popupPaper.m_position.y + popupPaper.m_totalHeight - 1.6f * buttonHeight;
			posRect.width = buttonWidth;
			posRect.height = buttonHeight;
			
			textureCoords.x = 0.0f;
			textureCoords.y = 0.0f;
			textureCoords.width = 1.0f;
			textureCoords.height = 1.0f;
			
			popupOKButton = new UIButtonObject(posRect, posRect, 0, "OK", TextStyle.BLACK, paperSlip, 0, 0, new Vector2(1,1));
			popupOKButton.m_textureObject.m_textureCoords = textureCoords;
		}
	}
	
	/// <summary>
	/// Hides the popup and clears its text, type and message type. The hover flags are cleared
	/// before popupDisplayType is reset, because that reset would stop the type check from picking
	/// the right buttons.
	/// </summary>
	public virtual void ClosePopup()
	{
		displayingPopup = false;
		popupShowProgress = false;
		popupMessage.m_text = string.Empty;
		
		if(popupDisplayType == PopupType.YES_NO || popupDisplayType == PopupType.YES_NO_IMGCONFIRM)
		{
			popupYesButton.m_hoveredOver = false;
			popupNoButton.m_hoveredOver = false;
		}
		
		else if(popupDisplayType == PopupType.OKAY)
			popupOKButton.m_hoveredOver = false;
		
		currentPopupMessageType = PopupMessageType.NONE;
		popupDisplayType = PopupType.NONE;
		// A large negative value, so GetDisplayPopupDuration reports the time as long past zero
		// once the popup is closed.
		popupDisplayDurationTime = -9999999.0f;
	}
	
	// Function to Display the set Popup on screen
	public virtual void DisplayPopup()
	{
		// Draws the popup over the screen while one is shown, and counts down its duration and
		// steps the signal animation by Time.deltaTime.
		if(displayingPopup)
		{
			Color c = new Color(0,0,0, 0.35f);
			
			popupDisplayDurationTime -= Time.deltaTime;
			
			if(currentPopupMessageType == PopupMessageType.CONNECTING_FENNORO_ONLINE 
			|| currentPopupMessageType == PopupMessageType.REGISTERING
			|| currentPopupMessageType == PopupMessageType.FINDING_OPPONENT
			|| currentPopupMessageType == PopupMessageType.LOADING_GAME
			|| currentPopupMessageType == PopupMessageType.SUCCESS_OPPONENT_FOUND
			|| currentPopupMessageType == PopupMessageType.RANDOM_GAME_REQUEST)
			{
				popupProgressTimer += Time.deltaTime;
				// After more than 0.46 s the frame advances, cycling 1, 2, 3, 1, and so on. Frame
				// 0 is never chosen again here because it is the base layer.
				if(popupProgressTimer > 0.46f)
				{
					popupProgressTimer = 0;
					popupProgressCount++;
					
					if(popupProgressCount > 3)
						popupProgressCount = 1;
						
					popupImage = popupOnlineSignalAnimation[popupProgressCount];
				}
			}
			
			// Draw Background
			popupBackground.Draw(c);

			// Draw Paper
			popupPaper.Draw();
			
			// Draw Signal
			if(currentPopupMessageType == PopupMessageType.CONNECTING_FENNORO_ONLINE 
			|| currentPopupMessageType == PopupMessageType.REGISTERING
			|| currentPopupMessageType == PopupMessageType.FINDING_OPPONENT
			|| currentPopupMessageType == PopupMessageType.LOADING_GAME
			|| currentPopupMessageType == PopupMessageType.SUCCESS_OPPONENT_FOUND
			|| currentPopupMessageType == PopupMessageType.RANDOM_GAME_REQUEST)
			{
				// The base signal frame is drawn first, and the current animation frame is then
				// drawn over it in the same rect.
				Graphics.DrawTexture(popupImagePosition, popupOnlineSignalAnimation[0]);
			}

			// Draw image
			if(popupImage)
				Graphics.DrawTexture(popupImagePosition, popupImage);
			
			// Draw Text
			popupMessage.Draw();
			
			// Draw Buttons
			if(popupDisplayType == PopupType.NOTICE) {}
			else if(popupDisplayType == PopupType.YES_NO || popupDisplayType == PopupType.YES_NO_IMGCONFIRM)
			{
				popupYesButton.Draw();
				popupNoButton.Draw();
			}
			else if(popupDisplayType == PopupType.OKAY)
				popupOKButton.Draw();
			else if(popupDisplayType == PopupType.SELECTION)
			{
				// Each selection row draws its button and, if present, its icon. The arrays come
				// from DefinePopup.
				for(int i=0; i<popupSelectionButtons.Length; ++i)
				{
					popupSelectionButtons[i].Draw();
					if(popupSelectionIcons[i] != null)
						popupSelectionIcons[i].Draw();
				}
			}
		}
	}

	/// <summary>
	/// Loads the popup textures from Resources. It must run before DefinePopup or DisplayPopup use
	/// them, and OnLevelWasLoaded calls it for level 1.
	/// </summary>
	public virtual void SetupAssests()
	{
		boostsWhiteBGBox = (Texture2D)Resources.Load("Textures/boost_Box", typeof(Texture2D));
		paperSlip = (Texture2D)Resources.Load("Textures/Button_PaperSlip", typeof(Texture2D));
		
		popupStickerFriendAdded = (Texture2D)Resources.Load("Textures/Sticker_AddedFriend", typeof(Texture2D));
		popupOnlineImage = (Texture2D)Resources.Load("Textures/Sticker_Online", typeof(Texture2D));
		
		// Slot 0 is the static base frame and slots 1 to 3 are the animation frames. DisplayPopup
		// relies on exactly four slots.
		popupOnlineSignalAnimation = new Texture2D[4];
		popupOnlineSignalAnimation[0] = (Texture2D)Resources.Load("Textures/OnlineSignalFrame1", typeof(Texture2D));
		popupOnlineSignalAnimation[1] = (Texture2D)Resources.Load("Textures/OnlineSignalFrame2", typeof(Texture2D));
		popupOnlineSignalAnimation[2] = (Texture2D)Resources.Load("Textures/OnlineSignalFrame3", typeof(Texture2D));
		popupOnlineSignalAnimation[3] = (Texture2D)Resources.Load("Textures/OnlineSignalFrame4", typeof(Texture2D));
	}

	/// <summary>
	/// Reports a Yes tap for the popup. With YES_NO_IMGCONFIRM, a release inside the image also
	/// counts as Yes. Otherwise the Yes button is checked.
	/// </summary>
	public virtual bool CheckPopupYesClicked(UIInputData uiInput)
	{
		bool result = false;
		
		if(popupDisplayType == PopupType.YES_NO_IMGCONFIRM && uiInput.m_released)
			result = Controls.PointInsidePosition(uiInput.m_position, popupImagePosition);
		
		if(!result)
		{
			// The button check runs only when the image did not already report a click.
			result = popupYesButton.Check(uiInput.m_position, uiInput.m_released);
		}
		
		return result;
	}
	
	public virtual bool CheckPopupNoClicked(UIInputData uiInput)
	{
		return popupNoButton.Check(uiInput.m_position, uiInput.m_released);
	}
	
	public virtual bool CheckPopupOKClicked(UIInputData uiInput)
	{
		return popupOKButton.Check(uiInput.m_position, uiInput.m_released);
	}
	
	/// <summary>
	/// Returns false when no selection buttons exist or the index is outside the array, so callers
	/// can test any index.
	/// </summary>
	public virtual bool CheckPopupSelectionButtonsClicked(UIInputData uiInput, int index)
	{
		if(popupSelectionButtons == null)
			return false;
		
		if(index >= 0 && index < popupSelectionButtons.Length)
			return popupSelectionButtons[index].Check(uiInput.m_position, uiInput.m_released);
		
		return false;
	}
	
	// Generic Popup
	
	// Menu Options
	public virtual bool GetTransitionToFromLobby()
	{
		// True only when the options screen was opened as GameOptions_AccountSetting.
		return initialOptionScreen == OptionsScreenType.ACCOUNT;
	}
	
	/// <summary>
	/// Online result callbacks that do nothing here. They are virtual, so a subclass can override
	/// them.
	/// </summary>
	public virtual void OnlineDataUpdateCompletedCallback()
	{}
	
	public virtual void OnlineResumeGameCompletedCallback()
	{}
	
	public virtual void OnlineConfirmUserExistCallback()
	{}

	public virtual void OnlineFindSpecifiedOpponentCallback()
	{}

	public virtual void OnlineFindRandomOpponentCallback(bool opponentFound)
	{}

	/// <summary>
	/// Empty and unused by the code here.
	/// </summary>
	public virtual void Main () {}
}
