/*
 * Runs the options area of a menu as a small state machine of sub-screens: the main list, audio,
 * online, account, help (either a topic list or one topic image) and credits. Awake loads the
 * textures and builds the first screen. Each frame, Update either runs the current screen's update
 * method or, while transitioningOut is set, plays the exit animation until the back button's
 * animation ends and then calls SetNewScreen. Screens never switch directly: they call
 * QueueNewScreen, and SetNewScreen later runs the matching Setup method, which rebuilds
 * optionsScreenCollection, and then its Activate method. Settings are read from and written to
 * ProfileManager, and queuing MAIN_MENU tears the component down and hands control back to the
 * menu controller.
 */
using System;
using System.IO;
using UnityEngine;
using Boo.Lang;
using UnityScript.Lang;

[System.Serializable]
public class GUIOptionsScript : MonoBehaviour
{	
	/// <summary>
	/// Found on the same GameObject in Awake; it supplies the input data each frame, the
	/// lobby-transition flag and NavigateBackUI for leaving the options.
	/// </summary>
	public MenuControllerScript parentScript;
	/// <summary>
	/// Taken from the ApplicationController object in Awake and left null if that object is
	/// missing; every Setup method reads its textures and UI sizes, so that object must exist
	/// before Awake.
	/// </summary>
	public TaskManagerScript taskMgrScript;
	
	private int MAX_ENVIRONMENTS = 2 ;
	/// <summary>
	/// Read in SetupScreen through environIndex, which must stay at 0 or 1 for this two-entry
	/// array.
	/// </summary>
	public String[] environmentString = new String[2] { "Environment A", "Environment B" };
	
	public int currentDefaultEnvironmentIndex = 0;	// index of this device's default environment
	
	public String currentEnvironString;											
	public int environIndex = 0;
	
	public bool doNotShowOSD = true;
	public bool showOSD = false;
	
	/// <summary>
	/// The screen whose update runs each frame; only SetNewScreen changes it, by copying
	/// nextScreen.
	/// </summary>
	public OptionsScreenType currentScreen;
	/// <summary>
	/// Target of the pending transition; set by QueueNewScreen, and by SetupScreen for the first
	/// screen.
	/// </summary>
	public OptionsScreenType nextScreen;
	public Rect paperRect;
	
	/// <summary>
	/// While true, Update plays exit animations instead of screen logic and waits for the back
	/// button's animation to finish before switching to nextScreen.
	/// </summary>
	private bool transitioningOut = false;
	
	// User Input
	public UIInputData uiInput;

	// Texture2D Elements
	public Texture2D titleSettings;
	public Texture2D buttonFacebook;
	public Texture2D buttonSettings;
	public Texture2D sliderBG;
	public Texture2D sliderBGshort;
	public Texture2D sliderBlock;
	public Texture2D buttonPaperSlipTexture;
	public Texture2D sticker_SFX;
	public Texture2D sticker_Music;
	public Texture2D stickerOnline;
	public Texture2D stickerHighScore;
	public Texture2D stickerPlay;
	public Texture2D[] environmentBGTexture;
	public Texture2D[] environmentNameTexture;
	public Texture2D[] environmentUnlockMessageTexture;
	public Texture2D padlock;
	public Texture2D enviroLeftButton;
	public Texture2D enviroRightButton;
	public Texture2D fennoroLogoTexture;
	
	//UISideBlocks - Used for slide transitions and title
	public UISideBlocks sideBlocks;
	
	// OptionScreenButton Elements
	public OptionScreenButton[] optionScreenButtons;
	/// <summary>
	/// Number of buttons filled so far in optionScreenButtons; it is also the row index
	/// AddOptionScreenButton uses for the next button, so each Setup that adds buttons resets it to
	/// 0 first.
	/// </summary>
	public int numOptionScreenButtons;
	
	// ALL SCREEN - Objects
	public UIButtonObject optionsBackButton;
	
	// Main Options
	public UIPaperObject mainOptionsPaperBackground;
	public UITextureObject mainOptionsSetupTitle;
	public UITextureObject mainOptionsSetupCog;

	/// <summary>
	/// Holds every item of the current screen for updating and drawing; each Setup method replaces
	/// it with a new collection sized for that screen.
	/// </summary>
	public ScreenCollection optionsScreenCollection;

	// Audio Settings
	public UIPaperObject audioSettingsPaperBackground;
	public UIHeaderStickerObject audioSettingsHeaderSticker;
	public UITextureObject audioSettingsSetupTitle;
	public UITextureObject audioSettingsSetupCog;
	public UISliderObject audioSettingsSFXOption;
	public UITextObject audioSettingsSFXValueText;
	public UITextureObject audioSettingsSFXIcon;
	public UITextObject audioSettingsSFXIconText;
	public UISliderObject audioSettingsMusicOption;
	public UITextObject audioSettingsMusicValueText;
	public UITextureObject audioSettingsMusicIcon;
	public UITextObject audioSettingsMusicIconText;
	
    /// <summary>
    /// Layout x coordinates passed to CreateRect and shared by the audio screen's header, icons,
    /// captions, sliders and percentage texts.
    /// </summary>
    public int audioSettingsTitleX = 152;
    public int audioSettingsIconX = 56;
    public int audioSettingsTextX = 155;
    public int audioSettingsPercentX = 515;
	public UIEnvironmentSelectObject audioSettingsEnvironmentSelect;
	
	// Online Settings
	public UIPaperObject onlineOptionsPaperBackground;
	public UIHeaderStickerObject onlineOptionsHeaderSticker;
	public UITextureObject onlineOptionsSetupTitle;
	public UITextureObject onlineOptionsSetupCog;
	
	public UIToggleSliderObject onlineOptionsReportStatsSlider;
	public UITextObject onlineOptionsReportStatsTitle;
	public UITextureObject onlineOptionsReportStatsIcon;

	public UIToggleSliderObject onlineOptionsSubmitHiScoresSlider;
	public UITextObject onlineOptionsSubmitHiScoresTitle;
	public UITextureObject onlineOptionsSubmitHiScoresIcon;
	
	public UIButtonObject onlineOptionsFacebookConnectButton;
	public UITextObject onlineOptionsFacebookConnectTitle;
	public UITextureObject onlineOptionsFacebookConnectIcon;
	
	// Account Settings
	private string editName = String.Empty;
    /// <summary>
    /// editName and editEmail hold the account text: OnGUI refreshes both from the text fields on
    /// every GUI pass while the account screen is shown, and the back button saves them to the
    /// profile.
    /// </summary>
    private string editEmail = String.Empty;
	/// <summary>
	/// Four text items: indexes 0 and 1 are the editable name and email fields, 2 and 3 their
	/// labels; AccountSettingsUIActivate and OnGUI rely on this order.
	/// </summary>
	public UITextObject[] accountSettingOptions;
	public UIPaperObject accountSettingPaperBackground;
	public UITextureObject accountSettingsSetupTitle;
	public UITextureObject accountSettingsSetupCog;
	public UIHeaderStickerObject accountSettingsHeaderSticker;
	public UIButtonObject accountSettingsSignOutButton;
	
	// Help Settings
	public UIPaperObject helpScreenPaperObject;
	public UITextureObject helpScreenSetupTitle;
	public UITextureObject helpScreenSetupCog;
	/// <summary>
	/// Chooses what the help screen shows: HELP builds the topic list, and any other value shows
	/// that topic's image. SetupScreen resets it to HELP.
	/// </summary>
	public OptionsScreenType helpScreenType = OptionsScreenType.HELP;
	public UITextureObject helpScreenTextureObject;
	public Texture2D helpScreenTexture;
	
	// Credits
	public Vector2 optionsBackButtonOnscreenPosition;
	public Vector2 optionsBackButtonOffscreenPosition;
	public UITextureObject fennoroLogo;

	public VerticalScrollList creditsList;
	
	public UIPaperObject creditScreenPaperObject;
	
	//*PUBLIC METHODS
	public virtual void Awake()
	{
		GameObject applicationController=null;
		applicationController = GameObject.Find("ApplicationController");
		if(applicationController)
		{
			taskMgrScript = (TaskManagerScript)applicationController.GetComponent(typeof(TaskManagerScript));
		}
		// MenuControllerScript must sit on the same GameObject, since SetupScreen calls it
		// straight away.
		parentScript = (MenuControllerScript)this.GetComponent(typeof(MenuControllerScript));
		
		// Assets must be loaded before SetupScreen, because the first screen's Setup method sizes
		// rects from titleSettings, buttonSettings and other textures.
		LoadUIAssetOptions();
		SetupScreen();
	}

	/// <summary>
	/// Loads every texture the options screens use from Resources. The three environment arrays get
	/// two entries to match environmentString, and the first unlock message is null.
	/// </summary>
	public virtual void LoadUIAssetOptions()
	{
        titleSettings = (Texture2D)Resources.Load("Textures/Title_Settings", typeof(Texture2D));
        buttonFacebook = (Texture2D)Resources.Load("Textures/facebook_icon", typeof(Texture2D));
        buttonSettings = (Texture2D)Resources.Load("Textures/Button_Settings", typeof(Texture2D));
        sliderBG = (Texture2D)Resources.Load("Textures/SliderBG", typeof(Texture2D));
        sliderBGshort = (Texture2D)Resources.Load("Textures/SliderBGshort", typeof(Texture2D));
        sliderBlock = (Texture2D)Resources.Load("Textures/Slider_block", typeof(Texture2D));
        buttonPaperSlipTexture = (Texture2D)Resources.Load("Textures/Button_PaperSlip", typeof(Texture2D));
        sticker_SFX = (Texture2D)Resources.Load("Textures/Sticker_SFX", typeof(Texture2D));
        sticker_Music = (Texture2D)Resources.Load("Textures/Sticker_Music", typeof(Texture2D));
        stickerOnline = (Texture2D)Resources.Load("Textures/Sticker_Online", typeof(Texture2D));
        stickerHighScore = (Texture2D)Resources.Load("Textures/Sticker_HiScore", typeof(Texture2D));
        stickerPlay = (Texture2D)Resources.Load("Textures/Sticker_Play", typeof(Texture2D));
        environmentBGTexture = new Texture2D[2] { (Texture2D)Resources.Load("Textures/EnviroA_image", typeof(Texture2D)), (Texture2D)Resources.Load("Textures/EnviroB_image", typeof(Texture2D)) };
		environmentNameTexture = new Texture2D[2] { (Texture2D)Resources.Load("Textures/Apartment", typeof(Texture2D)), (Texture2D)Resources.Load("Textures/Patio", typeof(Texture2D))};
		environmentUnlockMessageTexture = new Texture2D[2] { null, (Texture2D)Resources.Load("Textures/Build_24_Layers", typeof(Texture2D))};
		
		padlock 			= (Texture2D)Resources.Load("Textures/padlock", typeof(Texture2D) );
        enviroLeftButton 	= (Texture2D)Resources.Load("Textures/Large_Left_Arrow", typeof(Texture2D));
        enviroRightButton 	= (Texture2D)Resources.Load("Textures/Large_Right_Arrow", typeof(Texture2D));
        fennoroLogoTexture = (Texture2D)Resources.Load("Textures/Fennoro_logoFE", typeof(Texture2D));
	}
	
	/// <summary>
	/// Prepares shared state and builds the first screen. That is the account screen when the menu
	/// controller reports a transition to or from the lobby, and the main options list otherwise.
	/// </summary>
	public virtual void SetupScreen()
	{		
		sideBlocks = new UISideBlocks();
		currentEnvironString = environmentString[environIndex];
		
		// paper main background
		paperRect = CreateRect(26, 188, 590, 142);
		
		nextScreen = OptionsScreenType.NONE;
		transitioningOut = false;
		// Entering the options always starts help at the topic list rather than at a topic left
		// from an earlier visit.
		helpScreenType = OptionsScreenType.HELP;
		
		// uiInput must be fetched before SetNewScreen, which resets it.
		this.uiInput = parentScript.GetUIInputData();
		
		if (parentScript.GetTransitionToFromLobby())
			nextScreen = OptionsScreenType.ACCOUNT;
		else
			nextScreen = OptionsScreenType.NONE;
		
		SetNewScreen();
	}
	
	//PUBLIC Setup main UI
	public virtual void SetupMainOptionsUI()
	{		
		// Builds the main list: back button, paper, title and cog, then one paper-slip button per
		// sub-screen, stacked top to bottom in the order added.
		Rect imgRect = new Rect();
		
		// The array holds up to 15 buttons but only five are added. Its length also decides which
		// row AddOptionScreenButton leaves untilted: 15 / 2 = 7, a row this screen never reaches,
		// so all five slips are tilted.
		optionScreenButtons = new OptionScreenButton[15];
		numOptionScreenButtons = 0;
		
		// Options back button - All Screens
		optionsBackButton = Controls.CreateBackButton(taskMgrScript.buttonBack);
		
		// Paper Background
		mainOptionsPaperBackground = new UIPaperObject(paperRect, 2, 0.0f, taskMgrScript.paperTop, 
							taskMgrScript.paperMiddle, taskMgrScript.paperBottom, true);
		
		imgRect = CreateRect(66, 19, titleSettings);
		mainOptionsSetupTitle = new UITextureObject(imgRect, titleSettings);
		mainOptionsSetupTitle.m_position = imgRect;
		imgRect = CreateRect(241, 19, buttonSettings);
		mainOptionsSetupCog = new UITextureObject(imgRect, buttonSettings);
		mainOptionsSetupCog.m_position = imgRect;
		
		// create the ScreenCollection
		optionsScreenCollection = new ScreenCollection(new Rect(0.0f, 0.0f, Screen.width, Screen.height), 4 + 15);
		
		// Capacity 4 + 15 covers the four fixed items and up to fifteen buttons; nine items are
		// actually added.
		optionsScreenCollection.AddItem(mainOptionsPaperBackground);
		
		optionsScreenCollection.AddItem(optionsBackButton);
		optionsScreenCollection.AddItem(mainOptionsSetupCog);
		optionsScreenCollection.AddItem(mainOptionsSetupTitle);
		
		AddOptionScreenButton(OptionsScreenType.AUDIO, "Audio options", optionsScreenCollection);
		AddOptionScreenButton(OptionsScreenType.ONLINE, "Online options", optionsScreenCollection);
		AddOptionScreenButton(OptionsScreenType.ACCOUNT, "Account settings", optionsScreenCollection);
		AddOptionScreenButton(OptionsScreenType.HELP, "Help", optionsScreenCollection);
		AddOptionScreenButton(OptionsScreenType.CREDITS, "Credits", optionsScreenCollection);
	}
	
	/// <summary>
	/// Appends one paper-slip button to optionScreenButtons and to the given collection, stacking
	/// rows downward. The array must have a free slot at numOptionScreenButtons, or the write
	/// throws.
	/// </summary>
	public virtual void AddOptionScreenButton(OptionsScreenType type, String name, ScreenCollection collection)
	{
		optionScreenButtons[numOptionScreenButtons] = new OptionScreenButton();
		float texWidth = (buttonPaperSlipTexture.width * TaskManagerScript.uiScaleFactor.x);
		float texHeight = (buttonPaperSlipTexture.height * TaskManagerScript.uiScaleFactor.y);
		Rect position = new Rect();
		// Centres the slip horizontally in the UI width, then subtracts the UI position offset.
		position.x = (taskMgrScript.UIWidth / 2f) - (texWidth/2) - taskMgrScript.GetUIPositionOffsetX();
		// Rows start 230 scaled units down and step by one slip height. With scale 1 and a
		// 60-pixel-high slip, row 2 sits at 230 + 120 = 350.
		position.y = ((200 + 30) * TaskManagerScript.uiScaleFactor.y) + (texHeight * numOptionScreenButtons);
		position.width = texWidth;
		position.height = texHeight;
		
		optionScreenButtons[numOptionScreenButtons].optionScreenType = type;
		optionScreenButtons[numOptionScreenButtons].button = new UIButtonObject(position, position, 0, name, TextStyle.BLACK, 
			buttonPaperSlipTexture, 0, 0, new Vector2( 1.0f, 1.0f ) );
		
		
		// Slip every other paper slip
		if (numOptionScreenButtons != (optionScreenButtons.Length / 2))
		{
			// Odd rows tilt by -2.436943 and shift sideways by a random amount between -8 and 8
			// scaled units. Even rows tilt by -1.319999 without shifting. The row at half the
			// array length stays flat, which is index 3 for the help list's seven slots.
			float xSlipOffset = UnityEngine.Random.Range(-8f,8f) * TaskManagerScript.uiScaleFactor.x;
			if (numOptionScreenButtons % 2 == 1)
			{
				optionScreenButtons[numOptionScreenButtons].button.m_textureObject.m_rotation = -2.436943f;
				
				// The shift is applied to both the texture and the button, so the hit area follows
				// the drawn slip.
				optionScreenButtons[numOptionScreenButtons].button.m_textureObject.m_position.x += xSlipOffset;
				optionScreenButtons[numOptionScreenButtons].button.m_position.x += xSlipOffset;
			}
			else 
				optionScreenButtons[numOptionScreenButtons].button.m_textureObject.m_rotation = -1.319999f;
		}
		
		collection.AddItem(optionScreenButtons[numOptionScreenButtons].button);
		// Incremented last, so the row index used above is this button's own index.
		numOptionScreenButtons++;
	}
	
	
	/// <summary>
	/// Resets the back button's animation with the same settings every screen uses. It runs after
	/// Setup because it needs the newly created back button.
	/// </summary>
	public virtual void MainOptionScreenActivate()
	{
		// set up back button for main options screen
		optionsBackButton.ResetAnimationSettings(0.423f, new Vector2(0.01f, 0.01f));
		
	}
	
	/// <summary>
	/// Clicks are ignored while the collection scrolls. A release over a slip queues that
	/// sub-screen, and the back button or Escape queues MAIN_MENU, which leaves the options
	/// entirely. Because QueueNewScreen only overwrites nextScreen, a later hit in the same frame
	/// wins.
	/// </summary>
	public virtual void MainOptionScreenUpdate()
	{
		// + Animate each don't have the back button
		optionsBackButton.PerformShakeAnimation();
		
		// Update UI Objects
		optionsScreenCollection.UpdateItems(uiInput);

		// Check to see if options can be pressed
		if (!optionsScreenCollection.GetScrolling())
		{
			for (int i = 0; i < numOptionScreenButtons; ++i)
			{
				if (optionScreenButtons[i].button.Check(uiInput.m_position, uiInput.m_released))
				{
					QueueNewScreen(optionScreenButtons[i].optionScreenType);
				}
			}
			
			// Back Button
			if ((optionsBackButton.Check(uiInput.m_position, uiInput.m_released )) || (Input.GetKeyUp( KeyCode.Escape ) ))
			{
				QueueNewScreen(OptionsScreenType.MAIN_MENU);
			}
		}
	}
	
	/// <summary>
	/// Builds the audio screen. Two sliders run from 0 to 100, each starting at the volume stored
	/// in ProfileManager and paired with a percentage text, an icon and a caption; 13 items go into
	/// a collection sized 2 + 13.
	/// </summary>
	public virtual void SetupAudioSettingsUI()
	{		
		Rect imgRect = new Rect();
		
		// Options back button - All Screens
		optionsBackButton = Controls.CreateBackButton(taskMgrScript.buttonBack);
		
		// Paper Background
		audioSettingsPaperBackground = new UIPaperObject(paperRect, 2, 0.0f, taskMgrScript.paperTop, 
										taskMgrScript.paperMiddle, taskMgrScript.paperBottom, true);
		
		
		// Header
		audioSettingsHeaderSticker = new UIHeaderStickerObject(CreateRect(audioSettingsTitleX, 200-36, taskMgrScript.headerSticker), -4.4f, 
											taskMgrScript.headerSticker, "Audio options");
		imgRect = CreateRect(66, 19, titleSettings);
		audioSettingsSetupTitle = new UITextureObject(imgRect, titleSettings);
		audioSettingsSetupTitle.m_position = imgRect;
		imgRect = CreateRect(241, 19, buttonSettings);
		audioSettingsSetupCog = new UITextureObject(imgRect, buttonSettings);
		audioSettingsSetupCog.m_position = imgRect;
		
		// Audio Sliders
		float audioSFX = ProfileManager.GetPrefSFXVolume();
		audioSettingsSFXOption = new UISliderObject(CreateRect(audioSettingsTextX, 360-37, sliderBG), audioSFX, 0, 100, sliderBG, sliderBlock);
		// Convert.ToInt32 rounds the float to the nearest whole percent, and halves go to the even
		// number: 42.5 shows 42% and 43.6 shows 44%.
		audioSettingsSFXValueText = new UITextObject(CreateRect(audioSettingsPercentX, 360-41, 150, 30), Convert.ToInt32(audioSFX) + "%", TextStyle.BLACK, false);
		audioSettingsSFXIcon = new UITextureObject(CreateRect(audioSettingsIconX+5, 275, sticker_SFX), sticker_SFX);
		audioSettingsSFXIconText = new UITextObject(CreateRect(audioSettingsTextX, 360-100, 130, 50), "SFX", TextStyle.BLACK, false);

		float audioMusic = ProfileManager.GetPrefAudioVolume();
		audioSettingsMusicOption = new UISliderObject(CreateRect(audioSettingsTextX, 456, sliderBG), audioMusic, 0, 100, sliderBG, sliderBlock);
		audioSettingsMusicValueText = new UITextObject(CreateRect(audioSettingsPercentX, 452, 150, 30), Convert.ToInt32(audioMusic) + "%", TextStyle.BLACK, false);
		audioSettingsMusicIcon = new UITextureObject(CreateRect(audioSettingsIconX, 458-47, sticker_Music), sticker_Music);
		audioSettingsMusicIconText = new UITextObject(CreateRect(audioSettingsTextX, 393, 130, 50), "Music", TextStyle.BLACK, false);

		// Left anchoring makes each text start at its x position.
		audioSettingsSFXValueText.m_anchor = TextAnchor.MiddleLeft;
		audioSettingsSFXIconText.m_anchor = TextAnchor.MiddleLeft;		
		audioSettingsMusicValueText.m_anchor = TextAnchor.MiddleLeft;
		audioSettingsMusicIconText.m_anchor = TextAnchor.MiddleLeft;
		
		optionsScreenCollection = new ScreenCollection(new Rect(0.0f, 0.0f, Screen.width, Screen.height), 2 + 13);

		optionsScreenCollection.AddItem(audioSettingsPaperBackground);
		optionsScreenCollection.AddItem(audioSettingsHeaderSticker);
		optionsScreenCollection.AddItem(optionsBackButton);
		optionsScreenCollection.AddItem(audioSettingsSetupCog);
		optionsScreenCollection.AddItem(audioSettingsSetupTitle);
		optionsScreenCollection.AddItem(audioSettingsSFXIconText);
		optionsScreenCollection.AddItem(audioSettingsSFXOption);
		optionsScreenCollection.AddItem(audioSettingsSFXValueText);
		optionsScreenCollection.AddItem(audioSettingsSFXIcon);
		optionsScreenCollection.AddItem(audioSettingsMusicIconText);
		optionsScreenCollection.AddItem(audioSettingsMusicOption);
		optionsScreenCollection.AddItem(audioSettingsMusicValueText);
		optionsScreenCollection.AddItem(audioSettingsMusicIcon);
	}

	/// <summary>
	/// Writes both slider values to ProfileManager every frame, changed or not, and refreshes the
	/// percentage texts to match.
	/// </summary>
	public virtual void AudioOptionScreenUpdate()
	{
		// * Animate each item in the screen collection ( not the back button )
		optionsBackButton.PerformShakeAnimation();

		//*	Update UI Objects
		optionsScreenCollection.UpdateItems(uiInput);
		
		float sfxVolume = audioSettingsSFXOption.GetValue();
		ProfileManager.SetPrefSFXVolume(sfxVolume);
		audioSettingsSFXValueText.m_text = Convert.ToInt32(sfxVolume) + "%";
		
		float musicVolume = audioSettingsMusicOption.GetValue();
		ProfileManager.SetPrefAudioVolume(musicVolume);
		audioSettingsMusicValueText.m_text = Convert.ToInt32(musicVolume) + "%";

		//*	Check to see if options can be pressed
		if (!optionsScreenCollection.GetScrolling())
		{
			//*	Back Button
			if ((optionsBackButton.Check(uiInput.m_position, uiInput.m_released)) || (Input.GetKeyUp(KeyCode.Escape)))
			{
			    // Back returns to the main options list (NONE) rather than leaving the options.
			    uiInput.Reset();
				QueueNewScreen(OptionsScreenType.NONE);
			}			
		}
	}

	public virtual void AudioOptionScreenActivate()
	{
		// set up back button for audio options screen
		optionsBackButton.ResetAnimationSettings(0.423f, new Vector2(0.01f, 0.01f));
	}

	/// <summary>
	/// Builds the online screen: two on/off sliders seeded from the stored report-stats and
	/// submit-hi-scores flags, plus a Facebook sign-in button with caption and icon unless the task
	/// manager disables it.
	/// </summary>
	public virtual void SetupOnlineOptionUI()
	{
		Rect imgRect = new Rect();
		
		// Options back button - All Screens
		optionsBackButton = Controls.CreateBackButton(taskMgrScript.buttonBack);
		
		// Paper Background
		onlineOptionsPaperBackground = new UIPaperObject(paperRect, 2, 0.0f, taskMgrScript.paperTop, taskMgrScript.paperMiddle, 
										taskMgrScript.paperBottom, true);


		// Header
		onlineOptionsHeaderSticker = new UIHeaderStickerObject(CreateRect(152, 200-36, taskMgrScript.headerSticker), -4.4f, 
											taskMgrScript.headerSticker, "Online options");


		// Setup Title and Icon
		imgRect = CreateRect(66, 19, titleSettings);
		onlineOptionsSetupTitle = new UITextureObject(imgRect, titleSettings);
		onlineOptionsSetupTitle.m_position = imgRect;
		imgRect = CreateRect(241, 19, buttonSettings);
		onlineOptionsSetupCog = new UITextureObject(imgRect, buttonSettings);
		onlineOptionsSetupCog.m_position = imgRect;
		
		
		// Report Stats
		onlineOptionsReportStatsSlider = new UIToggleSliderObject(CreateRect(405, 350, sliderBGshort), ProfileManager.GetReportStats(), "on", "off", sliderBGshort, sliderBlock );
		onlineOptionsReportStatsTitle = new UITextObject(CreateRect(200, 315, 200, 80), "Report stats", TextStyle.BLACK, false);
		onlineOptionsReportStatsIcon = new UITextureObject(CreateRect(52, 305-2, stickerOnline), stickerOnline);
		
		// Submit Hi-Scores
		onlineOptionsSubmitHiScoresSlider = new UIToggleSliderObject(CreateRect(405, 482, sliderBGshort), ProfileManager.GetReportOnlineScores(), "on", "off", sliderBGshort, sliderBlock);
		onlineOptionsSubmitHiScoresTitle = new UITextObject(CreateRect(200, 460, 200, 80), "Submit hi-scores", TextStyle.BLACK, false);
		onlineOptionsSubmitHiScoresIcon = new UITextureObject(CreateRect(33, 437-2, stickerHighScore), stickerHighScore);
		
		// Facebook
		if (!taskMgrScript.disableFacebook)
		{
			Rect iconPosition = CreateRect(405, 590, 178, 65);
			// The button starts with no texture and empty text; OnlineOptionScreenUpdate sets its
			// text every frame from the login state.
			onlineOptionsFacebookConnectButton= new UIButtonObject(iconPosition, iconPosition, 0, 
													"", TextStyle.DROP_SHADOW, null, 0, 0, new Vector2( 1.0f, 1.0f ) );
			onlineOptionsFacebookConnectTitle = new UITextObject(CreateRect(200, 590, 200, 80), "Facebook Connect", TextStyle.BLACK, false);
			onlineOptionsFacebookConnectIcon = new UITextureObject(CreateRect(75, 580+5, buttonFacebook), buttonFacebook);
		}
		onlineOptionsReportStatsTitle.m_anchor = TextAnchor.MiddleLeft;
		onlineOptionsSubmitHiScoresTitle.m_anchor = TextAnchor.MiddleLeft;
		onlineOptionsFacebookConnectTitle.m_anchor = TextAnchor.MiddleLeft;
		
		// Up to 14 items are added to a collection sized 2 + 13.
		optionsScreenCollection = new ScreenCollection(new Rect(0.0f, 0.0f, Screen.width, Screen.height), 2 + 13);

		// add the UI items
		optionsScreenCollection.AddItem(onlineOptionsPaperBackground);
		optionsScreenCollection.AddItem(onlineOptionsHeaderSticker);
		optionsScreenCollection.AddItem(optionsBackButton);
		optionsScreenCollection.AddItem(onlineOptionsSetupCog);
		optionsScreenCollection.AddItem(onlineOptionsSetupTitle);
		optionsScreenCollection.AddItem(onlineOptionsReportStatsSlider);
		optionsScreenCollection.AddItem(onlineOptionsReportStatsTitle);
		optionsScreenCollection.AddItem(onlineOptionsReportStatsIcon);
		
		optionsScreenCollection.AddItem(onlineOptionsSubmitHiScoresSlider);
		optionsScreenCollection.AddItem(onlineOptionsSubmitHiScoresTitle);
		optionsScreenCollection.AddItem(onlineOptionsSubmitHiScoresIcon);
		optionsScreenCollection.AddItem(onlineOptionsFacebookConnectButton);
		optionsScreenCollection.AddItem(onlineOptionsFacebookConnectTitle);
		optionsScreenCollection.AddItem(onlineOptionsFacebookConnectIcon);
	}

	public virtual void OnlineOptionScreenActivate()
	{
		// set up back button for online options screen
		optionsBackButton.ResetAnimationSettings(0.423f, new Vector2(0.01f, 0.01f));
	}
	
	public virtual void OnlineOptionScreenUpdate()
	{
		// + Animate each item in the screen collection ( not the back button )
		optionsBackButton.PerformShakeAnimation();

		// Update UI Objects
		optionsScreenCollection.UpdateItems(uiInput);

		// == Report Stats == //
		bool reportStatsSliderValue = onlineOptionsReportStatsSlider.GetValue();
		// The profile is written only when a slider differs from the stored flag, so an untouched
		// slider causes no write.
		bool reportStatsSaved = ProfileManager.GetReportStats();
		if (reportStatsSliderValue != reportStatsSaved)
		{
			ProfileManager.SetReportStats(reportStatsSliderValue);
		}

		// == Submit Hi-Scores == //
		bool submitHiScoresSliderValue = onlineOptionsSubmitHiScoresSlider.GetValue();
		bool submitHiScoresSaved = ProfileManager.GetReportOnlineScores();
		
		if (submitHiScoresSliderValue != submitHiScoresSaved) 
		{
			ProfileManager.SetReportOnlineScores(submitHiScoresSliderValue);
		}
		
		// SocialLibPlugin reports login as an int, and any nonzero value counts as signed in.
		if (SocialLibPlugin.SL_IsLoggedIntoFacebook() != 0)
		{
			onlineOptionsFacebookConnectButton.SetText("Sign Out");
		}
		else
		{
			onlineOptionsFacebookConnectButton.SetText("Sign In");
		}
		onlineOptionsFacebookConnectButton.Update(uiInput, false);
		
		// Check to see if options can be pressed
		if (!optionsScreenCollection.GetScrolling())
		{
			// While the pointer is down, both buttons are checked with false and their results are
			// ignored; actions happen only in the release branch below.
			if (uiInput.m_pressed || uiInput.m_touching)
			{
				onlineOptionsFacebookConnectButton.Check(uiInput.m_position, false);
				optionsBackButton.Check(uiInput.m_position, false);
			}
			else if (uiInput.m_released || Input.GetKeyUp(KeyCode.Escape))
			{
				// The Facebook button toggles the login state: when signed in it logs out, and
				// when signed out it starts a login.
				if (onlineOptionsFacebookConnectButton.Check(uiInput.m_position, uiInput.m_released))
				{
					if (SocialLibPlugin.SL_IsLoggedIntoFacebook() != 0)
					{
						SocialLibPlugin.SL_LogoutOfFacebook();
					}
					else
					{
						SocialLibPlugin.SL_LoginToFacebook();
					}
				}
				
				// Back Button
				if ((optionsBackButton.Check(uiInput.m_position, true)) || (Input.GetKeyUp(KeyCode.Escape)))
				{
				    // In this branch the back button is checked as released even when only Escape
				    // brought control here. Either way the screen returns to the main options
				    // list.
				    uiInput.Reset();
					QueueNewScreen(OptionsScreenType.NONE);
				}			
			}
		}
	}

	/// <summary>
	/// Forwards to Controls.CreateRect; every layout rect on these screens is built through this
	/// overload or the texture overload below.
	/// </summary>
	public virtual Rect CreateRect(int x, int y, int width, int height) //int x, int y, int width, int height 
	{
		return Controls.CreateRect(x, y, width, height);
	}

	/// <summary>
	/// Sizes the rect to the texture's pixel width and height, so the texture must already be
	/// loaded.
	/// </summary>
	public virtual Rect CreateRect(int x, int y, Texture2D texture) //int x, int y, Texture2D texture
	{
		return CreateRect(x, y, texture.width, texture.height);
	}
		
	/// <summary>
	/// Builds the account screen: labels and editable fields for name and email, header, title,
	/// back button and a paper-slip Sign Out button. AccountSettingsUIActivate fills the fields
	/// later. Ten items go into a collection sized 7 + 4.
	/// </summary>
	public virtual void SetupAccountSettingsUI()
	{
		Rect imgRect = new Rect();
		
		accountSettingOptions = new UITextObject[ 4 ];
			//Username
		accountSettingOptions[2] = new UITextObject( CreateRect(68, 288, 384, 64), "Username:", TextStyle.DROP_SHADOW, false);
		// The name field sits at y 348, between the username label at 288 and the email label at
		// 398; the email field is at 448.
		accountSettingOptions[0] = new UITextObject( CreateRect(68,  448-100, 384, 64), this.editName, TextStyle.BLACK, true);
			//Email
		accountSettingOptions[3] = new UITextObject( CreateRect(68, 288+110, 384, 64), "E-mail Address", TextStyle.DROP_SHADOW, false);
		accountSettingOptions[1] = new UITextObject( CreateRect(68, 448, 384, 64), this.editEmail, TextStyle.BLACK, true);
			
		
		// Options back button - All Screens
		optionsBackButton = Controls.CreateBackButton(taskMgrScript.buttonBack);
		
		// Paper Background
		accountSettingPaperBackground = new UIPaperObject(paperRect, 2, 0.0f, taskMgrScript.paperTop, taskMgrScript.paperMiddle, 
										taskMgrScript.paperBottom, true);


		// Header
		accountSettingsHeaderSticker = new UIHeaderStickerObject( CreateRect(152, 200-36, taskMgrScript.headerSticker), -4.4f, 
										taskMgrScript.headerSticker, "Account Setting" );

		
		// Setup Title and Icon
		imgRect = CreateRect(66, 19, titleSettings);
		accountSettingsSetupTitle = new UITextureObject(imgRect, titleSettings);
		accountSettingsSetupTitle.m_position = imgRect;
		imgRect = CreateRect(241, 19, buttonSettings);
		accountSettingsSetupCog = new UITextureObject(imgRect, buttonSettings);
		accountSettingsSetupCog.m_position = imgRect;

		optionsScreenCollection = new ScreenCollection(new Rect(0.0f, 0.0f, Screen.width, Screen.height), 
				7 + accountSettingOptions.Length );

		
		optionsScreenCollection.AddItem(accountSettingPaperBackground);
		optionsScreenCollection.AddItem(accountSettingsHeaderSticker);
		optionsScreenCollection.AddItem(accountSettingsSetupCog);
		optionsScreenCollection.AddItem(accountSettingsSetupTitle);
		optionsScreenCollection.AddItem(optionsBackButton);

		// Each text item, label or field, is left-anchored and added in index order.
		for( int i = 0; i < accountSettingOptions.Length; ++i ){
			accountSettingOptions[i].m_anchor = TextAnchor.MiddleLeft;
			optionsScreenCollection.AddItem( accountSettingOptions[ i ] );
		}
		imgRect = CreateRect(72, 580, 300, 80);
		accountSettingsSignOutButton = new UIButtonObject( imgRect, imgRect, 0, 
											"Sign Out", TextStyle.DROP_SHADOW, buttonPaperSlipTexture, 
											0, 0, new Vector2( 1.0f, 1.0f ) );
		
		optionsScreenCollection.AddItem(accountSettingsSignOutButton);
	}

	/// <summary>
	/// Loads the stored display name and email, turns a value made only of spaces into an empty
	/// string, maps null to empty, then sanitises both through ProfileManager and writes them into
	/// the fields.
	/// </summary>
	public virtual void AccountSettingsUIActivate()
	{
		editName = ProfileManager.GetOnlineUserName_Display();
		editEmail = ProfileManager.GetOnlineEmail();

		// Strip spaces in editEmail and editName in case it's not wiped off during sanitse
		String editNameNoSpaces = editName;
		String editEmailNoSpaces = editEmail;
		// When ContainsOnlySpaces reports true, every space is removed, so three spaces become an
		// empty string. Values with other characters keep their spaces here and go on to
		// sanitising.
		if(ProfileManager.ContainsOnlySpaces(editName))	editNameNoSpaces =	!String.IsNullOrEmpty(editName) ? editName.Replace(" ", String.Empty) : String.Empty;
		if(ProfileManager.ContainsOnlySpaces(editEmail))	editEmailNoSpaces = !String.IsNullOrEmpty(editEmail) ? editEmail.Replace(" ", String.Empty) : String.Empty;
		
		// Set the Username to an empty string if null or empty otherwise set it to the username no spaces
		editName = String.IsNullOrEmpty(editNameNoSpaces) ? String.Empty : editNameNoSpaces;

		// Set the email to an empty string if null or empty otherwise set it to the email no spaces
		editEmail = String.IsNullOrEmpty(editEmailNoSpaces) ? String.Empty : editEmailNoSpaces;
		
		// Sanitising runs after the null and space handling, so the sanitisers always receive a
		// non-null string.
		editName = ProfileManager.SanitiseOnlineUserName(editName);
        editEmail = ProfileManager.SanitiseOnlineEmail(editEmail);

		// Indexes 0 and 1 are the editable fields created in SetupAccountSettingsUI, so Setup must
		// run first.
		accountSettingOptions[0].SetText(editName);
		accountSettingOptions[1].SetText(editEmail);
		
		// set up back button for account settings screen
		optionsBackButton.ResetAnimationSettings(0.423f, new Vector2(0.01f, 0.01f));
	}
	
	/// <summary>
	/// Handles the Sign Out button and the back button. Unlike the other screens, the back check
	/// here runs even while the collection is scrolling.
	/// </summary>
	public virtual void AccountSettingsUIUpdate()
	{
		// + Animate each item in the screen collection ( not the back button )
		optionsBackButton.PerformShakeAnimation();
		
		
		// Update UI Objects
		optionsScreenCollection.UpdateItems(uiInput);
		
		//Update Sign out button in case signed to or from FB.
		accountSettingsSignOutButton.Update(uiInput, false);

		// Check to see if options can be pressed
		if (!optionsScreenCollection.GetScrolling())
		{
			if (uiInput.m_pressed || uiInput.m_touching)
			{
				//Check if sign out pressed
				accountSettingsSignOutButton.Check(uiInput.m_position, false);
			}
			else if (uiInput.m_released)
			{
				//Check if sign pressed
				if (accountSettingsSignOutButton.Check(uiInput.m_position, true))
				{
					//Destroy the saved account name and email
					this.editName = String.Empty;
					this.editEmail = String.Empty;

					// Sign Out clears both fields and the stored name and email, and resets the
					// email-message flag, but the screen stays open.
					accountSettingOptions[0].SetText(String.Empty);
					accountSettingOptions[1].SetText(String.Empty);
					ProfileManager.SetOnlineUserName(String.Empty);
					ProfileManager.SetOnlineEmail(String.Empty);
					ProfileManager.SetEmailMessageDisplayed(false);
				}
			}
		}

		// Back Button
		if ((optionsBackButton.Check(uiInput.m_position, uiInput.m_released)) || (Input.GetKeyUp(KeyCode.Escape)))
		{
    		// Strip leading and trailing spaces off the username and email before saving
            String nameNoSpaces = editName;
            String emailNoSpaces = editEmail;
            if(ProfileManager.ContainsOnlySpaces(editName))	nameNoSpaces =	editName.Replace(" ", String.Empty);
            if(ProfileManager.ContainsOnlySpaces(editEmail))emailNoSpaces=	editEmail.Replace(" ", String.Empty);

			// Cheater Check - As if some slimey folk would prepend a single GC a rank about 7,000,000 to their name! how low!
			if ( (GCLibPlugin.GCLib_CheckSupported() == 1) && (GCLibPlugin.GCLib_IsAuthenticated() ==1 ) &&
				( GCLibPlugin.GCLib_GetLocalPlayerAlias().ToLower() == editName.ToLower() ) )
			{
				// editName here is the value OnGUI last read from the field and sanitised. The
				// alias comparison ignores case, so a name of Player1 against an alias of player1
				// is saved as gc_Player1.
				ProfileManager.SetOnlineUserName("gc_" + editName);
			}
			else
			{
				ProfileManager.SetOnlineUserName(editName);
			}
			ProfileManager.SetOnlineEmail(editEmail);
			// An empty email also resets the email-message flag, as Sign Out does.
			if( String.IsNullOrEmpty( editEmail ) ) {
				ProfileManager.SetEmailMessageDisplayed(false);
			}
		    uiInput.Reset();
			
			// When the options were entered from the lobby, back leaves them entirely; otherwise
			// it returns to the main options list.
			if(parentScript.GetTransitionToFromLobby())
				QueueNewScreen(OptionsScreenType.MAIN_MENU);
			else
				QueueNewScreen(OptionsScreenType.NONE);
			
		}
	}
	
	//Help UI
	public virtual void SetupHelpUI()
	{
		// Builds either the topic list or one topic's image, depending on helpScreenType. The
		// texture is loaded before the items below so that the image branch can use it.
		int originalUIWidth = taskMgrScript.UIWidth;
		int originalUIHeight = taskMgrScript.UIHeight;
		// This local rect hides the paperRect field but holds the same values SetupScreen stores
		// there.
		Rect paperRect = CreateRect(26, 188, 590, 142);
		
		// Load Help Texture
		HelpScreen_LoadSubScreen(this.helpScreenType);
	
		// Options back button - All Screens
		optionsBackButton = Controls.CreateBackButton(this.taskMgrScript.buttonBack);
		
		// Paper Background
		helpScreenPaperObject = new UIPaperObject(paperRect, 2, 0.0f, this.taskMgrScript.paperTop, this.taskMgrScript.paperMiddle, 
										this.taskMgrScript.paperBottom, true);
		
		Rect imgRect = CreateRect(66, 19, titleSettings);
		helpScreenSetupTitle = new UITextureObject(imgRect, titleSettings);
		helpScreenSetupTitle.m_position = imgRect;
		imgRect = CreateRect(241, 19, buttonSettings);
		helpScreenSetupCog = new UITextureObject(imgRect, buttonSettings);
		helpScreenSetupCog.m_position = imgRect;
		
		Rect rect = new Rect(0.0f, 0.0f, originalUIWidth, originalUIHeight);
		optionsScreenCollection = new ScreenCollection(new Rect(0.0f, 0.0f, Screen.width, Screen.height), 2 + 9);

		optionsScreenCollection.AddItem(helpScreenPaperObject);
		optionsScreenCollection.AddItem(helpScreenSetupCog);
		optionsScreenCollection.AddItem(helpScreenSetupTitle);
		
		// Seven slots for the seven topics; with length 7, the row at index 3 is the one
		// AddOptionScreenButton leaves untilted. In image mode no buttons are added, so
		// HelpScreenUpdate's button loop does nothing.
		optionScreenButtons = new OptionScreenButton[7];
		numOptionScreenButtons = 0;
		
		
		if(helpScreenType == OptionsScreenType.HELP)
		{
			AddOptionScreenButton(OptionsScreenType.PLAY_TIPS, "Gameplay tips", optionsScreenCollection);
			AddOptionScreenButton(OptionsScreenType.CLASSIC_HELP, "Classic help", optionsScreenCollection);
			AddOptionScreenButton(OptionsScreenType.CLASSIC_TIPS_1, "Classic rules tips", optionsScreenCollection);
			AddOptionScreenButton(OptionsScreenType.CLASSIC_TIPS_2, "Classic playing tips", optionsScreenCollection);
			AddOptionScreenButton(OptionsScreenType.ARCADE_HELP, "Arcade help", optionsScreenCollection);
			AddOptionScreenButton(OptionsScreenType.ARCADE_TIPS_1, "Arcade rules tips", optionsScreenCollection);
			AddOptionScreenButton(OptionsScreenType.ARCADE_TIPS_2, "Arcade scoring tips", optionsScreenCollection);
		}
		else
		{
			// On the GAME_SCREEN_MAC size the image is 1366 wide per 768 of screen height and
			// centred. At height 768, helpWidth is 683 and the rect spans 683 either side of
			// Screen.width / 2 (integer division). Other sizes stretch the image over the whole
			// screen.
			if (taskMgrScript.UIScreenSize == ScreenSize.GAME_SCREEN_MAC)
			{
				float helpWidth = 683.0f * ((float)Screen.height / 768.0f);
				helpScreenTextureObject = new UITextureObject(new Rect(0.0f, 0.0f, Screen.width, Screen.height), helpScreenTexture);
				helpScreenTextureObject.m_position = new Rect((Screen.width / 2) - helpWidth, 0.0f, (helpWidth * 2.0f), Screen.height);
			}
			else
			{
				helpScreenTextureObject = new UITextureObject(new Rect(0.0f, 0.0f, Screen.width, Screen.height), helpScreenTexture);
				helpScreenTextureObject.m_position = new Rect(0.0f, 0.0f, Screen.width, Screen.height);
			}
			// The collection gets three fixed items, then seven buttons or one image, then the
			// back button: at most 11, matching 2 + 9.
			optionsScreenCollection.AddItem(helpScreenTextureObject);
		}
		optionsScreenCollection.AddItem(optionsBackButton);
	}

	public virtual void HelpScreenActivate()
	{
		// set up back button for help screen
		optionsBackButton.ResetAnimationSettings(0.423f, new Vector2(0.01f, 0.01f));
	}
	
	// Help Screen
	public virtual void HelpScreen_LoadSubScreen(OptionsScreenType screenType)
	{
		// Remove any leftover old help
		helpScreenTexture = null;
		
		// Clearing the texture first means HELP, or any unlisted type, leaves helpScreenTexture
		// null. Each topic maps to one texture, and UnloadUnusedAssets afterwards lets a
		// previously shown help texture be released once nothing refers to it.
		switch(screenType)
		{
		case OptionsScreenType.PLAY_TIPS:
			helpScreenTexture = (Texture2D)Resources.Load("Textures/Tips_TDD", typeof(Texture2D));
			break;
		case OptionsScreenType.CLASSIC_HELP:
			helpScreenTexture = (Texture2D)Resources.Load("Textures/Help_Classic", typeof(Texture2D));
			break;
		case OptionsScreenType.ARCADE_HELP:
			helpScreenTexture = (Texture2D)Resources.Load("Textures/Help_Arcade", typeof(Texture2D));
			break;
		case OptionsScreenType.CLASSIC_TIPS_1:
			helpScreenTexture = (Texture2D)Resources.Load("Textures/Tips_Classic1", typeof(Texture2D));
			break;
		case OptionsScreenType.CLASSIC_TIPS_2:
			helpScreenTexture = (Texture2D)Resources.Load("Textures/Tips_Classic2", typeof(Texture2D));
			break;
		case OptionsScreenType.ARCADE_TIPS_1:
			helpScreenTexture = (Texture2D)Resources.Load("Textures/Tips_Arcade1", typeof(Texture2D));
			break;	
		case OptionsScreenType.ARCADE_TIPS_2:
			helpScreenTexture = (Texture2D)Resources.Load("Textures/Tips_Arcade2", typeof(Texture2D));
			break;
		default:
			break;
		}
		
		// Unload any unnecessary assets
		Resources.UnloadUnusedAssets();
	}
	
	/// <summary>
	/// Choosing a topic stores it in helpScreenType and queues HELP again, so the transition reruns
	/// SetupHelpUI, which then shows that topic's image.
	/// </summary>
	public virtual void HelpScreenUpdate()
	{
		optionsBackButton.Update(uiInput, optionsScreenCollection.GetScrolling());
		
		optionsBackButton.PerformShakeAnimation();
		// Update UI Objects
		optionsScreenCollection.UpdateItems(uiInput);

		// Check to see if options can be pressed
		if (!optionsScreenCollection.GetScrolling())
		{
			for (int i = 0; i < numOptionScreenButtons; ++i)
			{
				if (optionScreenButtons[i].button.Check(uiInput.m_position, uiInput.m_released))
				{
					helpScreenType = optionScreenButtons[i].optionScreenType;
					QueueNewScreen(OptionsScreenType.HELP);
					
					// Classic and arcade topics each log their own stat; Gameplay tips logs none.
					if ( helpScreenType == OptionsScreenType.CLASSIC_HELP || helpScreenType == OptionsScreenType.CLASSIC_TIPS_1
						|| helpScreenType == OptionsScreenType.CLASSIC_TIPS_2)
					{
						StatLog.LogStat( EStatItem.ACCESSED_CLASSIC_HELP, 0 );
					}else if (helpScreenType == OptionsScreenType.ARCADE_HELP || helpScreenType == OptionsScreenType.ARCADE_TIPS_1 
						|| helpScreenType == OptionsScreenType.ARCADE_TIPS_2)
					{
						StatLog.LogStat( EStatItem.ACCESSED_ARCADE_HELP, 0 );
					}
				}
			}
			
			// Back Button
			if ((optionsBackButton.Check(uiInput.m_position, uiInput.m_released)) || (Input.GetKeyUp(KeyCode.Escape)))
			{
				uiInput.Reset();
				// Back from a topic returns to the topic list, and back from the list returns to
				// the main options.
				if(helpScreenType != OptionsScreenType.HELP)
				{
					helpScreenType = OptionsScreenType.HELP;
					QueueNewScreen(OptionsScreenType.HELP);
				}
				else
					QueueNewScreen(OptionsScreenType.NONE);
			}
		}
	}
	
	// Credit UI
	public virtual void SetupCreditsUI()
	{
		// Builds a scrolling credits list on paper sized to the number of lines, with the logo
		// above it. The back button is kept out of the collection, so it is updated and drawn
		// separately.
		int zero = 0;
		int uiWidth = taskMgrScript.UIWidth;
		int uiHeight = taskMgrScript.UIHeight;
		float lineSpacing = 0;
		float numberLinesHeight = 45;
		Rect mask = CreateRect(30, 330, taskMgrScript.paperMiddle.width - 4, (int)numberLinesHeight);
		String[] creditsStrings = LoadCreditsList();
		
		// The paper segment count is the list height divided by the middle paper texture height,
		// truncated. For example, 20 lines at 45 each plus one spare line, over a 100-pixel
		// texture, give 45 * 21 / 100 = 9.45, so 9.
		int creditsHeight = (int)((numberLinesHeight + lineSpacing) * (creditsStrings.Length + 1) / taskMgrScript.paperMiddle.height);
		Rect paperRect = CreateRect(26, 188, 590, 142);
		Rect fennoroLogoRect = CreateRect(137, 47, fennoroLogoTexture.width, fennoroLogoTexture.height);
		//Options back button - All Screens
		optionsBackButton = Controls.CreateBackButton(this.taskMgrScript.buttonBack);
		
		// Fennoro Logo
		fennoroLogo = new UITextureObject(fennoroLogoRect, fennoroLogoTexture);
		
		// Paper Background
		creditScreenPaperObject = new UIPaperObject(paperRect, creditsHeight, 0.0f, this.taskMgrScript.paperTop, this.taskMgrScript.paperMiddle, 
											this.taskMgrScript.paperBottom, true);
		
		// On a GAME_SCREEN_MAC window whose width differs from the small window width, the
		// onscreen x moves left by the button's width; elsewhere the button keeps its own x.
		if(taskMgrScript.UIScreenSize==ScreenSize.GAME_SCREEN_MAC && Screen.width != TaskManagerScript.uiSmallWindowWidth)
		{
			this.optionsBackButtonOnscreenPosition.x = optionsBackButton.m_position.x-optionsBackButton.m_position.width; 
		}
		else
		{
			this.optionsBackButtonOnscreenPosition.x = this.optionsBackButton.m_position.x;	 
		}
		this.optionsBackButtonOnscreenPosition.y = this.optionsBackButton.m_position.y;
		
		
		optionsBackButtonOffscreenPosition = optionsBackButtonOnscreenPosition;
		// The offscreen x is the button's negative width, which puts its right edge at x 0.
		optionsBackButtonOffscreenPosition.x = -optionsBackButton.m_position.width;
		
		// The scroll area is the paper height plus 500: with 9 segments of 100 pixels, that gives
		// 1400.
		float creditsInnerHeight = (creditsHeight*taskMgrScript.paperMiddle.height) + 500.0f  ;
		
		
		Rect screenRect = CreateRect(zero , zero , zero , (int) creditsInnerHeight );
		// The width CreateRect produced is replaced with the raw UI width.
		screenRect.width = uiWidth;
		
		creditsList = new VerticalScrollList(screenRect, creditsStrings, TextStyle.DROP_SHADOW, TextAnchor.MiddleCenter, mask, lineSpacing*TaskManagerScript.uiScaleFactor.y );
		creditsList.SetAllTextScale(new Vector2(0.92f,0.95f));


		// This collection spans screenRect rather than the whole screen, and CreditsScreenUpdate
		// moves it with the input to scroll the list.
		optionsScreenCollection = new ScreenCollection(screenRect, 4 );
		optionsScreenCollection.AddItem(creditScreenPaperObject);
		optionsScreenCollection.AddItem(fennoroLogo);
		optionsScreenCollection.AddItem(creditsList);
	}
	
	/// <summary>
	/// Reads Data/CreditsList as bytes. The first five bytes are an ASCII line count, the next two
	/// are skipped, and the rest is split into ASCII lines at each CR LF pair.
	/// </summary>
	public virtual String[] LoadCreditsList()
	{
		// Load Credits From File
		TextAsset fileData = (TextAsset) Resources.Load("Data/CreditsList", typeof(TextAsset));
		int fileSize = fileData.bytes.Length;
		
		IOUtil.IOU_OpenMemoryFile( fileData.bytes, EIOUMode.IO_READMEMFILE );
		byte[] strNumOfStrings = IOUtil.IOU_ReadBytes(5);
		IOUtil.IOU_ReadBytes(2);
		int numOfStrings = UnityBuiltins.parseInt(System.Text.Encoding.ASCII.GetString(strNumOfStrings));
		// The header count sizes the result, so it must equal the number of lines; any slot
		// without a line stays null.
		String[] returnStrings = new String[numOfStrings];

		int j=0;
		byte[] theDataArray = IOUtil.IOU_ReadBytes(fileSize - 7);
	    int startIndex = 0;

		//Create an array of strings from the return carriage strings
		for( int i=0; i < fileSize - 7; ++i )
		{
		    // The last byte of the data ends a final line with no CR LF, that byte included; after a
		    // final CR LF no line is left.
		    if( (i == (fileSize-8) && startIndex <= i) || (theDataArray[i] == '\x000D' && theDataArray[(i+1)] == '\x000A'))
		    {
		        // The length is i - startIndex at a CR LF, and one more for the final byte. For
		        // data AB, CR, LF, CD (file size 13), the pair at index 2 gives AB and sets
		        // startIndex to 4; the last index, 5, gives CD.
		        returnStrings[ j ] = System.Text.Encoding.ASCII.GetString(theDataArray, startIndex, i-startIndex + (i == (fileSize-8) ? 1 : 0));
		        j++;
		        // Moves past the CR LF pair.
		        startIndex = i+2;

		    }
		}
		
		IOUtil.IOU_CloseFile();
		return returnStrings;
	}

	public virtual void CreditsScreenActivate()
	{
		// set up back button for credits screen
		optionsBackButton.ResetAnimationSettings(0.423f, new Vector2(0.01f, 0.01f));
	}
	
	/// <summary>
	/// Unlike the other screens, the collection is moved by input so the list scrolls, and the back
	/// button is updated here because it is not in the collection.
	/// </summary>
	public virtual void CreditsScreenUpdate()
	{
		// Update UI Objects
		optionsBackButton.PerformShakeAnimation();
		optionsScreenCollection.UpdateItems(uiInput);
		
		// Move
		optionsScreenCollection.Move(uiInput);

		// Slide the back button away while scrolling
		if (optionsScreenCollection.GetScrolling() && (taskMgrScript.UIScreenSize != ScreenSize.GAME_SCREEN_MAC || Screen.width == TaskManagerScript.uiSmallWindowWidth))
		{
			// The button slides offscreen while the list scrolls and back when scrolling stops. On
			// a GAME_SCREEN_MAC window whose width differs from the small window width, it always
			// stays onscreen.
			optionsBackButton.PerformSlideAnimation(this.optionsBackButtonOffscreenPosition);
		}
		else
		{
			optionsBackButton.PerformSlideAnimation(this.optionsBackButtonOnscreenPosition);
		}

		// The back check here isn't gated on scrolling; instead, the button's own Update receives
		// the scrolling flag.
		optionsBackButton.Update(uiInput, optionsScreenCollection.GetScrolling());
		
		// Back Button
		if ((optionsBackButton.Check(uiInput.m_position, uiInput.m_released)) || (Input.GetKeyUp(KeyCode.Escape)))
		{
			uiInput.Reset();
			QueueNewScreen(OptionsScreenType.NONE);
		}
	}
	

	/// <summary>
	/// Only records the target and starts the exit. The switch happens in Update once the back
	/// button's shrink animation completes, so the back button must exist.
	/// </summary>
	public virtual void QueueNewScreen(OptionsScreenType screenType)
	{
		nextScreen = screenType;
		transitioningOut = true;
		
		optionsBackButton.SetTransitioningOut( true );
	}

	/// <summary>
	/// Applies nextScreen: each case runs its Setup method, then its Activate method, which needs
	/// the new back button. MAIN_MENU instead ends the scene and calls NavigateBackUI;
	/// currentScreen then stays MAIN_MENU, which Update's switch ignores.
	/// </summary>
	public virtual void SetNewScreen()
	{
		sideBlocks.SetTransistionIn();

		currentScreen = nextScreen;
        // Resets the shared input before the new screen reads it.
        uiInput.Reset();

		switch (currentScreen)
		{
		case OptionsScreenType.AUDIO:
			{
				SetupAudioSettingsUI();
				AudioOptionScreenActivate();
			}
			break;

		case OptionsScreenType.ONLINE:
			{
				SetupOnlineOptionUI();
				OnlineOptionScreenActivate();
			}
			break;
			
		case OptionsScreenType.ACCOUNT:
			{
				SetupAccountSettingsUI();
				AccountSettingsUIActivate();
			}
			break;
			
		case OptionsScreenType.HELP:
			{
				SetupHelpUI();
				HelpScreenActivate();
			}
			break;
			
		case OptionsScreenType.CREDITS:
			{
				SetupCreditsUI();
				CreditsScreenActivate();
			}
			break;
					
		case OptionsScreenType.NONE:
			{
				// Setting up main options
				SetupMainOptionsUI();
				// NONE stands for the main options list, not an empty state.
				MainOptionScreenActivate();
			}
			break;
		
		case OptionsScreenType.MAIN_MENU:
			{
				uiInput.Reset();
				EndScene();
				parentScript.NavigateBackUI();
			}
			break;
		
		default: break;
		}
	}
  
	public virtual void Update()
	{
       	// Input is fetched again each frame from the menu controller before anything reads it.
       	uiInput = parentScript.GetUIInputData();
		sideBlocks.Update(uiInput);
			
		if (transitioningOut)
		{
			// During the exit, screen logic is skipped and only animations and item updates run,
			// so no other screen can be queued meanwhile.
			sideBlocks.SetTransistionOut();
			
			if( optionsBackButton != null )
				optionsBackButton.PerformShrinkAnimation();

			if( optionsScreenCollection != null )
				optionsScreenCollection.UpdateItems(uiInput);
			
			// Credits keeps its back button outside the collection, so the button needs its own
			// update here.
			if(currentScreen == OptionsScreenType.CREDITS)
				optionsBackButton.Update(uiInput, false );

			// The end of the back button's animation is the signal to build the next screen;
			// transitioningOut is cleared before SetNewScreen runs.
			if( optionsBackButton != null && optionsBackButton.GetAnimationComplete() )
			{
				transitioningOut = false;
				SetNewScreen();
				
			}
		}
		else 
		{
			switch (currentScreen)
			{
			case OptionsScreenType.CREDITS : CreditsScreenUpdate(); break;
			case OptionsScreenType.AUDIO : AudioOptionScreenUpdate(); break;
			case OptionsScreenType.ACCOUNT : AccountSettingsUIUpdate(); break;
			case OptionsScreenType.ONLINE : OnlineOptionScreenUpdate(); break;
			case OptionsScreenType.HELP : HelpScreenUpdate(); break;		
			case OptionsScreenType.NONE : MainOptionScreenUpdate(); break;
			default: break;
			}
		}
	}
    
    public virtual void OnGUI()
    {
        // Sets the shared skin on every GUI pass before drawing.
        GUI.skin = taskMgrScript.fennoroSkin;

		// The side blocks are drawn first, so the collection appears over them.
		sideBlocks.Draw(TaskManagerScript.uiSmallWindowWidth, taskMgrScript.currentUIStage);
		if( optionsScreenCollection != null )
			optionsScreenCollection.Draw();
		
		// if it is accounts screen, then get the texts
		if (currentScreen == OptionsScreenType.ACCOUNT)
		{
			// On the account screen, the typed text is read back and sanitised on every GUI pass;
			// this is where the values the back button saves come from.
			editName = accountSettingOptions[0].GetText();
			editEmail = accountSettingOptions[1].GetText();
			
			// sanitise online strings
			editName = ProfileManager.SanitiseOnlineUserName(editName);
			editEmail = ProfileManager.SanitiseOnlineEmail(editEmail);
		}
		
		// Credits draws its back button itself, because the button is not in the collection.
		if(currentScreen == OptionsScreenType.CREDITS)
			optionsBackButton.Draw();
    }
	
	/// <summary>
	/// Drops the texture references, destroys this component and asks Resources to unload assets
	/// nothing uses. Unity carries out Destroy at the end of the frame, so SetNewScreen still goes
	/// on to call NavigateBackUI afterwards.
	/// </summary>
	public virtual void EndScene()
	{
		titleSettings = null;
		buttonFacebook = null;
		buttonSettings = null;
		sliderBG = null;
		sliderBGshort = null;
		sliderBlock = null;
		buttonPaperSlipTexture = null	;
		sticker_SFX = null;
		sticker_Music = null;
		stickerOnline = null;
		stickerHighScore = null;
		stickerPlay = null;
		environmentBGTexture = null;
		environmentNameTexture	= null;
		environmentUnlockMessageTexture = null;
		padlock = null;
		enviroLeftButton = null;
		enviroRightButton = null;
		fennoroLogoTexture = null;
		
		UnityEngine.Object.Destroy(this);
		Resources.UnloadUnusedAssets();
	}
}
