/*
 * Keeps the game's UI and session state on one object that survives scene loads. Start picks a
 * screen size class from the display width, then runs the DoStartup coroutine, which sets fonts,
 * starts native libraries with frame yields between them, builds the UI stage stack, computes
 * resolution scales and enters MainMenu. Navigation is a fixed-depth stack of saved UIStage values
 * plus currentUIStage, and TransitionToUI, TransitionBackUI, TransitionUIMainMenu and
 * RollBackToUIStage can each end in StartTaskMainMenu, which reloads build scene 1. StartGameScene
 * and StartTutorialScene load play scenes and set inGame, which Update uses to gate per-frame stat
 * logging beside a real-time timer. Game mode, player names, brick sets and last results live in
 * gameOptions and plain fields for other scripts to read and write.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//global enums : enums used throught the game that depend on naming conventions for code access or have values used in external file
public enum UIStage {BackBoxCam, MainMenu,OptionsMenu,ScoreMenu,GameOptions,FennoroSets, TowerHeight, Play, CameraCalibration, Pause, ShopLanding, MultiPlayerLogin, MultiPlayerOptionsLogin, MultiPlayerRegistration, MultiPlayerStart,MultiPlayerQuickStart,MultiPlayerMatchLobby,MultiPlayerBrickSelect1, WaitForOpponentToJoin, BrickSelect, PauseToMainMenuConfirmation, ViewScoreHistory, ViewFriends, MyProfile, MyProfileEditName, MyProfileAvatarList, ViewLeaderboard, ViewMyBoardScores, PostScore, RestoreFromFacebook, Options, Credits, GameOver, ConfirmAction, JenGamePresent, CompleteTask, PlayNowDialog,StartSinglePlayer, MatchMakingLandingPage, Idle, StatePlayerFennoroAlert,TutorialNotice,TutorialNoticeEnd, AwardedAchievements, Launch, MultiPlayerLobby, LeaderBoardOptions, GameOptions_AccountSetting, EnvironmentOptions, ArcadePowerUp, FriendsList, CustomiseTower, Achievements, Invalid, NumUIStages};

/// <summary>
/// Static scale, offset and timer fields are shared by every instance and read by other scripts
/// without a reference. Instance fields outlive level loads through the DontDestroyOnLoad call in
/// Start.
/// </summary>
[System.Serializable]
public class TaskManagerScript : MonoBehaviour
{
	public virtual void Main () {}
	
    // Collection of game options
    public GameOptions gameOptions;	
	
	/// <summary>
	/// Holds two brick sets, one per slot. SetFennoroBrickSet overwrites both, and
	/// GetFennoroBrickSet returns this same array, so a caller writing into the result changes the
	/// sets in use.
	/// </summary>
	public EJENGASET[] fennoroSetsInUse = new EJENGASET[2] {EJENGASET.eSetDefault, EJENGASET.eSetDefault};
	private int GAME_DIFFICULTY_EASY = 20;
	private int GAME_DIFFICULTY_MEDIUM = 21;
	private int GAME_DIFFICULTY_HARD = 22;
	
	// Collection of screen sizes
	public ScreenSize UIScreenSize = ScreenSize.GAME_SCREEN_IPHONE;
	
	// UI Stage that this script is using as a branch in the hierarchy of the UI
	public UIStage currentUIStage;
	
	// UI stack used for return to previous screens from a position in the hierarchy
	public UIStage[] previousUIStageStack;
	/// <summary>
	/// Index of the newest saved stage. -1 means empty, and the deepest usable index is
	/// MAX_STACK_DEPTH - 1, which is 9 with the default depth.
	/// </summary>
	public int topPreviousUIStageStack;
	/// <summary>
	/// Array length used when CreateUIStageStack allocates the stack. PushUIStage refuses pushes
	/// once the top index reaches this value minus one.
	/// </summary>
	private int MAX_STACK_DEPTH = 10;
	
	public int bannerAdID = -1;
	public int interstitialAdID = -1;
	public bool bInterstitialAdOpen = false;
    
    public int lastClassicGameScore;
    public float lastClassicGameTime;
    
    public int lastArcadeGameScore;
    public float lastArcadeGameTime;
    
    /// <summary>
    /// DoStartup allocates this with four slots, all zero. It stays null until that coroutine
    /// reaches the allocation.
    /// </summary>
    public int[] playerPlacesPNP;

	// Flag to determine if play scene is loaded
	public bool gameSceneLoaded = false;
	// Flag to determine if facebook initialization has been disabled
	public bool disableFacebook = false;
	// Flag to determine if we're in the game
	public bool inGame = false;
	
	/// <summary>
	/// resolutionScale maps the UI size back to a 320x480 base, so 640x960 gives 0.5 on both axes.
	/// SetResolution sets orthoOSDScale.x per screen class and never touches its y.
	/// </summary>
	public static Vector2 resolutionScale;
	public static Vector2 orthoOSDScale;
	
	/// <summary>
	/// uiScaleFactor is the UI size over a 640x960 base, so 320x480 gives 0.5. The IPAD class
	/// forces it to 1 and also gets a (64, 32) position offset.
	/// </summary>
	public static Vector2 uiScaleFactor;
	public static Vector2 uiPositionOffset;
	public static float uiPlatformOffsetX;
	
	/// <summary>
	/// SetupFonts picks these padding values together with the font sizes.
	/// </summary>
	public static float uiTextEntryPaddingLarge;
	public static float uiTextEntryPaddingSmall;
	
	/// <summary>
	/// Start keeps both skins across scene loads, and every OnGUI call reassigns their fonts.
	/// </summary>
	public GUISkin fennoroSkin;
	public GUISkin fennoroSkinSmall;
	
	public Font UIFont;
	public Font UIFontSmall;
	/// <summary>
	/// SetResolution chooses this logical UI size. It equals the physical screen only for
	/// GAME_SCREEN_OTHER.
	/// </summary>
	public int UIWidth;
	public int UIHeight;
	public static int uiSmallWindowWidth = 320;
	
	/// <summary>
	/// OnGUI sets the button size by screen class: 150x30 for GAME_SCREEN_IPHONE, 360x72 for IPAD
	/// and 300x60 for the rest.
	/// </summary>
	public int UIButtonWidth;
	public int UIButtonHeight;
	
	// Leaderboard User Interface data
	public LeaderboardViewMode lastViewedLeaderBoard;
	
	/// <summary>
	/// Start resets this to EProfileUnlockable.INVALID. Only SetRecentlyUnlockedItem and
	/// ResetRecentlyUnlockedItem change it afterwards.
	/// </summary>
	public EProfileUnlockable recentlyUnlockedItem;
	
	public GUIStyle styleWhiteText;
	public GUIStyle styleBlackText;
	
	// Common texture resources used in several parts of the UI
	public Texture2D paperTop;
	public Texture2D paperMiddle;
	public Texture2D paperBottom;
	public Texture2D headerSticker;
	
	public Texture2D buttonBack;
	public Texture2D buttonHighscores;
	
	// GameScene highlight texture
	public Texture2D highlightTexture;
	
	// Real time timer data
	public static float realTimerPrevious = 0;
	/// <summary>
	/// A static wall-clock timer that reads Time.realtimeSinceStartup, so Time.timeScale does not
	/// affect it. RealTimerReset at the end of DoStartup and RealTimerUpdate in each Update keep
	/// realTimerDelta as the seconds between frames.
	/// </summary>
	public static float realTimerDelta = 0;
	
	/// <summary>
	/// Derives the logical UI size from UIScreenSize, then both scale vectors from that size. For
	/// GAME_SCREEN_IPAD, 768x1024 gives a resolutionScale of 320/768 ≈ 0.417 and 480/1024 =
	/// 0.46875, while uiScaleFactor is first 1.2 by 1.0667 and is then overridden to 1. Start must
	/// set UIScreenSize before this runs, and OnGUI calls it again on every GUI event for the three
	/// fixed classes.
	/// </summary>
	public virtual void SetResolution()
	{
		if (UIScreenSize == ScreenSize.GAME_SCREEN_IPHONE) {
			UIWidth = 320;
			UIHeight = 480;
    		orthoOSDScale.x = 1;
		} else if (UIScreenSize == ScreenSize.GAME_SCREEN_IPHONE_4) {
		    UIWidth = 320 * 2;
		    UIHeight = 480 * 2;
    	    orthoOSDScale.x = 1;
		} else if (UIScreenSize == ScreenSize.GAME_SCREEN_IPAD) {
		    UIWidth = 768;
		    UIHeight = 1024;
    	    orthoOSDScale.x = 1.125f;
		} else if (UIScreenSize == ScreenSize.GAME_SCREEN_OTHER) {
			// Only this class follows the real screen size, so its scale vectors vary by device.
			UIWidth = Screen.width;
			UIHeight = Screen.height;
    	    orthoOSDScale.x = 1;
		}

        resolutionScale.x = 320.0f / UIWidth;
        resolutionScale.y = 480.0f / UIHeight;

	    uiScaleFactor.x = UIWidth / 640.0f;
	    uiScaleFactor.y = UIHeight / 960.0f;
	    
	    if (UIScreenSize == ScreenSize.GAME_SCREEN_IPAD)
	    {
	        uiPositionOffset.x = 64;
	        uiPositionOffset.y = 32;
	        uiScaleFactor.x = 1.0f;
	        uiScaleFactor.y = 1.0f;			
		} else {
	        uiPositionOffset.x = 0;
	        uiPositionOffset.y = 0;	
		}
	}
	
	/// <summary>
	/// Chooses font assets and text entry padding from the platform that SysInfoLibPlugin reports
	/// and from the screen size. IPad always gets the 16/8 fonts. iPhone steps on Screen.height:
	/// 1024 and up gives 32/16, 768 and up gives 24/16. The remaining platforms step on
	/// Screen.currentResolution.width at 640 and 480. Resources.Load returns null for a missing
	/// path, which leaves that font field null.
	/// </summary>
	public virtual void SetupFonts()
	{
		if (SysInfoLibPlugin.SI_GetPlatform () == (int)AppPlatform.kPlatform_IPad) {
			UIFont = (Font)Resources.Load("Fonts/FuturBol_16");
			UIFontSmall = (Font)Resources.Load("Fonts/FuturBol_8");
			
			uiTextEntryPaddingLarge = 8.0f;
	        uiTextEntryPaddingSmall = 4.0f;
		} else if (SysInfoLibPlugin.SI_GetPlatform () == (int)AppPlatform.kPlatform_iPhone)  {
			if (Screen.height >= 1024) {
					UIFont = (Font)Resources.Load("Fonts/FuturBol_32");
					UIFontSmall = (Font)Resources.Load("Fonts/FuturBol_16");
		    
				    uiTextEntryPaddingLarge = 16;
				    uiTextEntryPaddingSmall = 10;			
			} else if (Screen.height >= 768) {
					UIFont = (Font)Resources.Load("Fonts/FuturBol_24");
					UIFontSmall = (Font)Resources.Load("Fonts/FuturBol_16");
		    
				    uiTextEntryPaddingLarge = 12;
				    uiTextEntryPaddingSmall = 8;			
			} else {
				UIFont = (Font)Resources.Load("Fonts/FuturBol_16");
				UIFontSmall = (Font)Resources.Load("Fonts/FuturBol_8");
		    
			    uiTextEntryPaddingLarge = 8.0f;
		        uiTextEntryPaddingSmall = 4.0f;
			}
		} else if (SysInfoLibPlugin.SI_GetPlatform () == (int)AppPlatform.kPlatform_Android) {
			if (Screen.currentResolution.width >= 640) {
					UIFont = (Font)Resources.Load("Fonts/FuturBol_32");
					UIFontSmall = (Font)Resources.Load("Fonts/FuturBol_16");
			} else if (Screen.currentResolution.width >= 480) {
					UIFont = (Font)Resources.Load("Fonts/FuturBol_24");
					UIFontSmall = (Font)Resources.Load("Fonts/FuturBol_16");
			} else {
					UIFont = (Font)Resources.Load("Fonts/FuturBol_16");
					UIFontSmall = (Font)Resources.Load("Fonts/FuturBol_8");
			}
			
			uiTextEntryPaddingLarge = 16;
	        uiTextEntryPaddingSmall = 8;
		} else {
			if (Screen.currentResolution.width >= 640) {
					UIFont = (Font)Resources.Load("Fonts/FuturBol_32");
					UIFontSmall = (Font)Resources.Load("Fonts/FuturBol_16");
	        
				    uiTextEntryPaddingLarge = 16;
				    uiTextEntryPaddingSmall = 8;
			} else if (Screen.currentResolution.width >= 480) {
					UIFont = (Font)Resources.Load("Fonts/FuturBol_24");
					UIFontSmall = (Font)Resources.Load("Fonts/FuturBol_24");
	        
				    uiTextEntryPaddingLarge = 12;
				    uiTextEntryPaddingSmall = 12;
			} else {
				UIFont = (Font)Resources.Load("Fonts/FuturBol_16");
				UIFontSmall = (Font)Resources.Load("Fonts/FuturBol_8");
		    
			    uiTextEntryPaddingLarge = 8.0f;
		        uiTextEntryPaddingSmall = 4.0f;
			}
		}
	}
			
	/// <summary>
	/// Runs as a coroutine started from Start and yields a frame after each native library step,
	/// spreading the work over several frames. CreateUIStageStack must run before the final
	/// TransitionToUI. PushUIStage indexes previousUIStageStack and relies on currentUIStage being
	/// Invalid, so MainMenu becomes current without anything being saved.
	/// </summary>
	public virtual IEnumerator DoStartup()
	{
		// Platforms other than IPad and iPhone keep Unity's default target frame rate.
		if(SysInfoLibPlugin.SI_GetPlatform() == (int)AppPlatform.kPlatform_IPad)
			Application.targetFrameRate = 60;
		else if(SysInfoLibPlugin.SI_GetPlatform() == (int)AppPlatform.kPlatform_iPhone)
			Application.targetFrameRate = 60;
			
		SetupFonts();
   
	    CLLibPlugin.CL_Init();
		yield return null;  //////////////////////////////////// 10
	    
		// Definitions and sign-in run only when GCLib_CheckSupported returns nonzero.
		// OnApplicationQuit applies the same check before shutting GCLib down.
		if (GCLibPlugin.GCLib_CheckSupported() != 0)
		{
			GCLibPlugin.GCLib_Init();
			yield return null; //////////////////////////////////// 11
			
			// Both blocks register two boards and the same list of achievements under different
			// identifier prefixes, and SI_AppIsHD returning 1 picks the first block. Each string
			// is passed through exactly as written, including the letter-case differences between
			// the blocks.
			if (SysInfoLibPlugin.SI_AppIsHD () == 1)
			{
				GCLibPlugin.GCLib_AddLeaderboardDefinition("com.welsavel.j3ng4hd.classicmodeboard");
				GCLibPlugin.GCLib_AddLeaderboardDefinition("com.welsavel.j3ng4hd.arcademodeboard");
				
				GCLibPlugin.GCLib_AddAchievementDefinition("com.welsavel.j3ng4hd.Lumberjack");
				GCLibPlugin.GCLib_AddAchievementDefinition("com.welsavel.j3ng4hd.Carpenter");
				GCLibPlugin.GCLib_AddAchievementDefinition("com.welsavel.j3ng4hd.MasterCraftsman");
				GCLibPlugin.GCLib_AddAchievementDefinition("com.welsavel.j3ng4hd.SpeedFreak");
				GCLibPlugin.GCLib_AddAchievementDefinition("com.welsavel.j3ng4hd.StyleOverSubstance");
				GCLibPlugin.GCLib_AddAchievementDefinition("com.welsavel.j3ng4hd.AdrenalineJunkie");
				GCLibPlugin.GCLib_AddAchievementDefinition("com.welsavel.j3ng4hd.HighFlyer");
				GCLibPlugin.GCLib_AddAchievementDefinition("com.welsavel.j3ng4hd.BigHitter");
				GCLibPlugin.GCLib_AddAchievementDefinition("com.welsavel.j3ng4hd.Unbeatable");
				GCLibPlugin.GCLib_AddAchievementDefinition("com.welsavel.j3ng4hd.DemolitionMan");
				GCLibPlugin.GCLib_AddAchievementDefinition("com.welsavel.j3ng4hd.Architect");
				GCLibPlugin.GCLib_AddAchievementDefinition("com.welsavel.j3ng4hd.EndangeredSpecies");
				GCLibPlugin.GCLib_AddAchievementDefinition("com.welsavel.j3ng4hd.NervesOfSteel");
				GCLibPlugin.GCLib_AddAchievementDefinition("com.welsavel.j3ng4hd.PracticeMakesPerfect");
				GCLibPlugin.GCLib_AddAchievementDefinition("com.welsavel.j3ng4hd.ActionHero");
				GCLibPlugin.GCLib_AddAchievementDefinition("com.welsavel.j3ng4hd.MindOverMatter");
				GCLibPlugin.GCLib_AddAchievementDefinition("com.welsavel.j3ng4hd.BraggingRights");
				GCLibPlugin.GCLib_AddAchievementDefinition("com.welsavel.j3ng4hd.Blogger");
				GCLibPlugin.GCLib_AddAchievementDefinition("com.welsavel.j3ng4hd.HouseProud");
				GCLibPlugin.GCLib_AddAchievementDefinition("com.welsavel.j3ng4hd.NewKidOnTheBlock");
				GCLibPlugin.GCLib_AddAchievementDefinition("com.welsavel.j3ng4hd.RecordBreaker");
				GCLibPlugin.GCLib_AddAchievementDefinition("com.welsavel.j3ng4hd.FunForAll");
				GCLibPlugin.GCLib_AddAchievementDefinition("com.welsavel.j3ng4hd.RSVP");
				GCLibPlugin.GCLib_AddAchievementDefinition("com.welsavel.j3ng4hd.Rafiki");
				GCLibPlugin.GCLib_AddAchievementDefinition("com.welsavel.j3ng4hd.Victorious");
				GCLibPlugin.GCLib_AddAchievementDefinition("com.welsavel.j3ng4hd.FriendsInHighPlaces");
				GCLibPlugin.GCLib_AddAchievementDefinition("com.welsavel.j3ng4hd.Undermined");
				GCLibPlugin.GCLib_AddAchievementDefinition("com.welsavel.j3ng4hd.HesOnFire");
			} else {
				GCLibPlugin.GCLib_AddLeaderboardDefinition("com.welsavel.j3n64.classicmodeboard");
				GCLibPlugin.GCLib_AddLeaderboardDefinition("com.welsavel.j3n64.arcademodeboard");
				
				GCLibPlugin.GCLib_AddAchievementDefinition("com.welsavel.j3n64.Lumberjack");
				GCLibPlugin.GCLib_AddAchievementDefinition("com.welsavel.j3n64.Carpenter");
				GCLibPlugin.GCLib_AddAchievementDefinition("com.welsavel.j3n64.MasterCraftsman");
				GCLibPlugin.GCLib_AddAchievementDefinition("com.welsavel.j3n64.SpeedFreak");
				GCLibPlugin.GCLib_AddAchievementDefinition("com.welsavel.j3n64.StyleOverSubstance");
				GCLibPlugin.GCLib_AddAchievementDefinition("com.welsavel.j3n64.AdrenalineJunkie");
				GCLibPlugin.GCLib_AddAchievementDefinition("com.welsavel.j3n64.HighFlyer");
				GCLibPlugin.GCLib_AddAchievementDefinition("com.welsavel.j3n64.BigHitter");
				GCLibPlugin.GCLib_AddAchievementDefinition("com.welsavel.j3n64.Unbeatable");
				GCLibPlugin.GCLib_AddAchievementDefinition("com.welsavel.j3n64.DemolitionMan");
				GCLibPlugin.GCLib_AddAchievementDefinition("com.welsavel.j3n64.Architect");
				GCLibPlugin.GCLib_AddAchievementDefinition("com.welsavel.j3n64.EndangeredSpecies");
				GCLibPlugin.GCLib_AddAchievementDefinition("com.welsavel.j3n64.NervesofSteel");
				GCLibPlugin.GCLib_AddAchievementDefinition("com.welsavel.j3n64.PracticemakesPerfect");
				GCLibPlugin.GCLib_AddAchievementDefinition("com.welsavel.j3n64.ActionHero");
				GCLibPlugin.GCLib_AddAchievementDefinition("com.welsavel.j3n64.MindoverMatter");
				GCLibPlugin.GCLib_AddAchievementDefinition("com.welsavel.j3n64.BraggingRights");
				GCLibPlugin.GCLib_AddAchievementDefinition("com.welsavel.j3n64.Blogger");
				GCLibPlugin.GCLib_AddAchievementDefinition("com.welsavel.j3n64.HouseProud");
				GCLibPlugin.GCLib_AddAchievementDefinition("com.welsavel.j3n64.NewKidOnTheBlock");
				GCLibPlugin.GCLib_AddAchievementDefinition("com.welsavel.j3n64.RecordBreaker");
				GCLibPlugin.GCLib_AddAchievementDefinition("com.welsavel.j3n64.FunForAll");
				GCLibPlugin.GCLib_AddAchievementDefinition("com.welsavel.j3n64.RSVP");
				GCLibPlugin.GCLib_AddAchievementDefinition("com.welsavel.j3n64.Rafiki");
				GCLibPlugin.GCLib_AddAchievementDefinition("com.welsavel.j3n64.Victorious");
				GCLibPlugin.GCLib_AddAchievementDefinition("com.welsavel.j3n64.FriendsInHighPlaces");
				GCLibPlugin.GCLib_AddAchievementDefinition("com.welsavel.j3n64.Undermined");
				GCLibPlugin.GCLib_AddAchievementDefinition("com.welsavel.j3n64.HesOnFire");
			}

			// Demo builds skip user sign-in and the frame yield that follows it.
			if (SysInfoLibPlugin.SI_AppIsDemo() == false)
			{
				GCLibPlugin.GCLib_AuthenticateUser();
				yield return null; //////////////////////////////////// 12
			}
		}
		
		// SocialLibPlugin starts whether or not GCLib is supported.
		SocialLibPlugin.SL_Init();
		
		yield return null; //////////////////////////////////// 13
	    
		CreateUIStageStack();
	    
		// Start has already set UIScreenSize, so the scale values computed here match the detected
		// screen class.
		SetResolution();

		yield return null; //////////////////////////////////// 14
	    
		gameSceneLoaded = false;
	    disableFacebook = false;
    
		playerPlacesPNP = new int[4];
        
        // Leaderboard screens start on the arcade view until SetLastViewedLeaderboard changes it.
        SetLastViewedLeaderboard(LeaderboardViewMode.VIEW_ARCADE);
		MotLibPlugin.MotLib_Init();
		
		// A zero from MotLib_IsFullMotionSupported turns the gyro camera profile setting off. A
		// nonzero result leaves the stored setting as it is.
		if (MotLibPlugin.MotLib_IsFullMotionSupported() == 0)
			ProfileManager.SetUseGyroCamera(false);
		
		ProfileManager.SetShowTutorial(false);

		// Entering the first screen also loads scene 1 through StartTaskMainMenu. RealTimerReset
		// follows, so the first delta is measured from here rather than from application start.
		TransitionToUI(UIStage.MainMenu);
		RealTimerReset();
	}
    
	/// <summary>
	/// Marks this object and both skins DontDestroyOnLoad so they outlive the Application.LoadLevel
	/// call made on each UI transition. UIScreenSize comes from an exact match on the current
	/// resolution width (320, 640 or 768), and any other width falls to GAME_SCREEN_OTHER.
	/// DoStartup is started by its name as a string, so that method name must stay as written.
	/// </summary>
	public virtual void Start() {
		DontDestroyOnLoad(this);
		DontDestroyOnLoad(fennoroSkin);
		DontDestroyOnLoad(fennoroSkinSmall);

		StatLog.Setup();
		
		LoadCommonTextureResources();
		
		if (Screen.currentResolution.width == 320)
			UIScreenSize = ScreenSize.GAME_SCREEN_IPHONE;
		else if (Screen.currentResolution.width == 640)
			UIScreenSize = ScreenSize.GAME_SCREEN_IPHONE_4;
		else if (Screen.currentResolution.width == 768)
			UIScreenSize = ScreenSize.GAME_SCREEN_IPAD;
		else
			UIScreenSize = ScreenSize.GAME_SCREEN_OTHER;
		
		ResetRecentlyUnlockedItem();
		
		AudioManager.LoadMusic();
		
		StartCoroutine("DoStartup");
	}
	
	/// <summary>
	/// Resets navigation to an empty stack with no current stage. A new array replaces the old one,
	/// which discards any saved history.
	/// </summary>
	public virtual void CreateUIStageStack()
	{
		// Invalid UI stage as default value
		currentUIStage = UIStage.Invalid;
		previousUIStageStack = new UIStage[MAX_STACK_DEPTH];
		topPreviousUIStageStack = -1;  // base zero
	}
	
	/// <summary>
	/// Returns the newest saved stage, not currentUIStage. At least one entry must be saved first:
	/// on an empty stack the index is -1 and the lookup throws IndexOutOfRangeException.
	/// </summary>
	public virtual UIStage GetTopUIStage()
	{
		return previousUIStageStack[topPreviousUIStageStack];
	}
	
	/// <summary>
	/// Saves the current stage and makes newUIStage current. For example, with MainMenu current and
	/// an empty stack, pushing Options leaves [MainMenu] at index 0 and Options current. Pushing
	/// the stage that is already current changes nothing.
	/// </summary>
	public virtual void PushUIStage(UIStage newUIStage)
	{
		// A full stack (MAX_STACK_DEPTH entries) takes no more: the new stage is left unset rather
		// than the stack growing past its array.
		if (topPreviousUIStageStack < MAX_STACK_DEPTH - 1)
		{
			if (currentUIStage != newUIStage)
			{
				// Check to see if the UI stage is invalid, which will be the stage when the game starts or
				// a idle stage for the open game components 
				if (currentUIStage != UIStage.Invalid && currentUIStage != UIStage.Idle)
				{
					topPreviousUIStageStack++;
					previousUIStageStack[topPreviousUIStageStack] = currentUIStage;
				}
				// Set the new UI stage
				currentUIStage = newUIStage;
			}
		}
	}
	
	/// <summary>
	/// Takes the newest saved stage, clears its slot to Invalid and makes it current. On an empty
	/// stack it returns Invalid and leaves currentUIStage unchanged; callers that assign the result
	/// then set Invalid themselves.
	/// </summary>
	public virtual UIStage PopUIStage()
	{
		UIStage popStage = UIStage.Invalid;
		
		if (topPreviousUIStageStack > -1)
		{
			popStage = previousUIStageStack[topPreviousUIStageStack];
			previousUIStageStack[topPreviousUIStageStack] = UIStage.Invalid;
			topPreviousUIStageStack--;
			
			currentUIStage = popStage;
		}
		
		return popStage;
	}
	
	/// <summary>
	/// Copies newUIStack in order and leaves the top index and currentUIStage on its last element,
	/// so that stage is both current and saved. For example, {MainMenu, Options} gives top 1 with
	/// Options current. An empty array changes nothing, and newUIStack must hold at most
	/// MAX_STACK_DEPTH entries.
	/// </summary>
	public virtual void BuildCustomUIStageStack(UIStage[] newUIStack)
	{		
		for (int x = 0; x < newUIStack.Length; ++x)
		{
			previousUIStageStack[x] = newUIStack[x];
			topPreviousUIStageStack = x;
			currentUIStage = previousUIStageStack[x];
		}
	}
	
    /// <summary>
    /// Saves the profile before shutting down the native libraries. GCLib is shut down only under
    /// the same support check used at startup.
    /// </summary>
    public virtual void OnApplicationQuit() 
    {
       	ProfileManager.SaveForExit();

        CLLibPlugin.CL_Shutdown();
		
		if (GCLibPlugin.GCLib_CheckSupported() != 0)
			GCLibPlugin.GCLib_Shutdown();
		
		SocialLibPlugin.SL_Shutdown();
    }
	
    /// <summary>
    /// Going to the background saves the profile. Returning updates retention data, except in demo
    /// builds.
    /// </summary>
    public virtual void OnApplicationPause(bool pause) {
		if(pause)
		{
			ProfileManager.SaveForExit();
		}
		else
		{
			if (SysInfoLibPlugin.SI_AppIsDemo () == false)
			{
	   			SysInfoLibPlugin.UpdateRetentionData();
			}
		}
    }
	
	public virtual int GetEnvironmentIndex()
	{
		return gameOptions.environmentIndex;
	}
	
	/// <summary>
	/// Each mode query compares gameOptions.m_gameMode with one GameMode value. gameOptions must be
	/// assigned, or the query throws NullReferenceException.
	/// </summary>
	public virtual bool GetGameModeArcade()
	{
	    return (gameOptions.m_gameMode == GameMode.ARCADE) ? true : false;
	}
	
	public virtual bool GetGameModeClassic()
	{
	    return (gameOptions.m_gameMode == GameMode.CLASSIC) ? true : false;
	}
	
	public virtual bool GetGameModePassNPlay()
	{
	    return (gameOptions.m_gameMode == GameMode.PASS_AND_PLAY) ? true : false;
	}
	
	public virtual bool GetGameModeOnlineMultiplayer()
	{
	    return (gameOptions.m_gameMode == GameMode.ONLINE_MULTI_PLAYER) ? true : false;
	}
	
	public virtual bool GetGameModeNone()
	{
	    return (gameOptions.m_gameMode == GameMode.NONE) ? true : false;
	}
	
	public virtual void SetEnvironmentIndex(int index)
	{
		gameOptions.environmentIndex = index;
	}
	
	/// <summary>
	/// Sets the count and allocates fresh name and display-name arrays of that length, each entry
	/// an empty string, which discards earlier names. Zero gives empty arrays. A negative count
	/// throws OverflowException at allocation, after m_numberPlayers has already been stored.
	/// </summary>
	public virtual void SetPlayers(int numberPlayers)
	{
	    // Set the number of players and assign space for their names
	    gameOptions.m_numberPlayers = numberPlayers;
	    gameOptions.m_playerNames = new string[numberPlayers];
	    gameOptions.m_playerDisplayNames = new string[numberPlayers];
	    
	    for (int x = 0; x < numberPlayers; ++x)
	    {
	        gameOptions.m_playerNames[x] = string.Empty;
	        gameOptions.m_playerDisplayNames[x] = string.Empty;
	    }
	}
	
	/// <summary>
	/// Ignores indexes outside 0 to m_numberPlayers - 1. The bound is the stored count, which
	/// relies on m_numberPlayers matching the array length, as SetPlayers and the one-player mode
	/// setters keep it.
	/// </summary>
	public virtual void SetPlayerName(int index, string name)
	{
		if ((index >= 0) && (index < gameOptions.m_numberPlayers))
		{
	   	    gameOptions.m_playerNames[index] = name;
	        SetDisplayPlayerName(index, name);
	    }
	}
	
	/// <summary>
	/// Stores the name cut to fit 210 UI units scaled by uiScaleFactor.x, giving 105 on
	/// GAME_SCREEN_IPHONE (0.5) and 210 on IPHONE_4 or IPAD (1.0). There is no index check here;
	/// SetPlayerName checks before calling.
	/// </summary>
	public virtual void SetDisplayPlayerName(int index, string name)
	{
		gameOptions.m_playerDisplayNames[index] = UITextObject.BoundTextToLength(name, (int)(210 * uiScaleFactor.x), TextStyle.WHITE);
	}

	public virtual void SetGameModeNone()
	{
	    gameOptions.m_gameMode = GameMode.NONE;
	}
	
	/// <summary>
	/// Arcade and classic both reset to one player with an empty name, replacing any earlier player
	/// list.
	/// </summary>
	public virtual void SetGameModeArcade()
	{
	    gameOptions.m_gameMode = GameMode.ARCADE;
	    
	    gameOptions.m_numberPlayers = 1;
		gameOptions.m_playerNames = new string[1];   // ARCADE mode - default form length 1
	    gameOptions.m_playerNames[0] = string.Empty;
	    gameOptions.m_playerDisplayNames = new string[1];
	    gameOptions.m_playerDisplayNames[0] = string.Empty;	
	}
	
	public virtual void SetGameModeClassic()
	{
	    gameOptions.m_numberPlayers = 1;
		gameOptions.m_playerNames = new string[1];    // Classic mode - default form length 1
	    gameOptions.m_playerNames[0] = string.Empty;
	    gameOptions.m_playerDisplayNames = new string[1];
	    gameOptions.m_playerDisplayNames[0] = string.Empty;	
		
	    gameOptions.m_gameMode = GameMode.CLASSIC;
	}
	
	/// <summary>
	/// Only the mode changes here; the player count and names come from a separate SetPlayers call.
	/// </summary>
	public virtual void SetGameModePassNPlay()
	{
	    gameOptions.m_gameMode = GameMode.PASS_AND_PLAY;
	}
	
	/// <summary>
	/// SetPlayers(2) supplies two empty name and display-name entries for the online match.
	/// </summary>
	public virtual void SetGameModeOnlineMultiplayer()
	{
	    gameOptions.m_gameMode = GameMode.ONLINE_MULTI_PLAYER;
	    gameOptions.m_numberPlayers = 2;
		SetPlayers(2);
	}
	
	/// <summary>
	/// Loads build scene 1 with the UI audio and logs a finished game and a front-end start, even
	/// when called at startup or for a UI-to-UI move. Outside demo builds it may show the rank
	/// dialog. The five tracker values are summed and compared with 5 when the dialog has shown 0
	/// times, or with 30 after one showing. For example, a count of 0 with 3 classic and 2 arcade
	/// plays sums to 5, so the dialog shows.
	/// </summary>
	public virtual void StartTaskMainMenu()
	{
	    // Load the UI scene from the build settings 
		AudioManager.LoadUIAudio();
		
	 	Application.LoadLevel(1);
		
		StatLog.LogStat(EStatItem.FINISHED_GAME, 0);
		StatLog.LogStat(EStatItem.START_FE, 0);
		
		if( SysInfoLibPlugin.SI_AppIsDemo() == false ) {
			if( (SocialLibPlugin.SL_GetRankMeDialogShowCount() == 0 &&
					ProfileManager.GetTrackerValue(EProfileTrackers.PLAYED_CLASSIC) + ProfileManager.GetTrackerValue(EProfileTrackers.PLAYED_ARCADE) +
					ProfileManager.GetTrackerValue(EProfileTrackers.PLAYED_PNP) + ProfileManager.GetTrackerValue(EProfileTrackers.PLAYED_MULTI) +
					ProfileManager.GetTrackerValue(EProfileTrackers.CHALLENGE_EMAIL) >= 5) || 
					(SocialLibPlugin.SL_GetRankMeDialogShowCount() == 1 &&
					ProfileManager.GetTrackerValue(EProfileTrackers.PLAYED_CLASSIC) + ProfileManager.GetTrackerValue(EProfileTrackers.PLAYED_ARCADE) +
					ProfileManager.GetTrackerValue(EProfileTrackers.PLAYED_PNP) + ProfileManager.GetTrackerValue(EProfileTrackers.PLAYED_MULTI) +
					ProfileManager.GetTrackerValue(EProfileTrackers.CHALLENGE_EMAIL) >= 30) )
				SocialLibPlugin.SL_ShowRankMeDialog();
		}
		
		inGame = false;
	}
	
	/// <summary>
	/// Coroutine that loads GameScene and sets gameSceneLoaded only after loading finishes, so
	/// callers can poll that flag. On the Unity version named in the check, the scene is added with
	/// LoadLevelAdditive instead of loaded asynchronously.
	/// </summary>
	public virtual IEnumerator StartGameScene()
	{
		AudioManager.LoadGameAudio();
		
		gameSceneLoaded = false;
		if (Application.unityVersion != "2.6.1f3")
		{
			var async = Application.LoadLevelAsync("GameScene");
			yield return async;
		}
		else
			Application.LoadLevelAdditive("GameScene");
	
		gameSceneLoaded = true;
		
		StatLog.LogStat(EStatItem.END_FE, 0);
		StatLog.LogStat(EStatItem.STARTED_GAME, 0);
		inGame = true;
		
		// The metric request runs only with stat reporting on, a web connection, and a platform
		// other than Android or IPad. The event is logged once the request finishes, without
		// reading the response.
		if(ProfileManager.GetReportStats() && (SysInfoLibPlugin.SI_IsConnectedToWeb() == 1 ) && (SysInfoLibPlugin.SI_GetPlatform() != (int)AppPlatform.kPlatform_Android) && (SysInfoLibPlugin.SI_GetPlatform() != (int)AppPlatform.kPlatform_IPad) )
		{
			string url = SysInfoLibPlugin.SI_GetAsynchHostRoot(0) + "metricTest.php";
			WWW www = new WWW(url);
			yield return www;
			
			MetricsPlugin.MP_LogEvent("Metric Test", null, 0);
		}
	}
	
	/// <summary>
	/// Loads build scene 3 the same way StartGameScene loads its scene and sets inGame, but leaves
	/// gameSceneLoaded and the stats untouched.
	/// </summary>
	public virtual IEnumerator StartTutorialScene()
	{
		if (Application.unityVersion != "2.6.1f3")
		{
		    var async = Application.LoadLevelAsync(3);    //TUTORIAL SCENE
			yield return async;
		}
		else
			Application.LoadLevelAdditive(3);
			
		inGame = true;
	}

	/// <summary>
	/// Runs on every GUI event, reapplying the skin, button size and the fonts that SetupFonts
	/// loaded. For the three fixed screen classes it also recomputes the resolution values each
	/// time, while GAME_SCREEN_OTHER keeps what DoStartup computed.
	/// </summary>
	public virtual void OnGUI()
	{
	    GUI.skin = fennoroSkin;
		if (UIScreenSize == ScreenSize.GAME_SCREEN_IPHONE)
		{
		    UIButtonWidth = 150;
		    UIButtonHeight = 30;
			fennoroSkin.font = UIFont;
			fennoroSkinSmall.font = UIFontSmall;
	    
			SetResolution();
		}
		else if (UIScreenSize == ScreenSize.GAME_SCREEN_IPHONE_4)
		{
		    UIButtonWidth = 300;
		    UIButtonHeight = 60;
			fennoroSkin.font = UIFont;
			fennoroSkinSmall.font = UIFontSmall;
	    
			SetResolution();   			
		}
		else if (UIScreenSize == ScreenSize.GAME_SCREEN_IPAD)
		{
		     UIButtonWidth = 360;
		     UIButtonHeight = 72;
			fennoroSkin.font = UIFont;
			fennoroSkinSmall.font = UIFontSmall;
	    
	        SetResolution();		
		}
		else
		{
			UIButtonWidth = 300;
		    UIButtonHeight = 60;
			fennoroSkin.font = UIFont;
			fennoroSkinSmall.font = UIFontSmall;
		}
	}
		
	public virtual int GetNumberPlayers()
	{
	    return gameOptions.m_numberPlayers;
	}
	
	/// <summary>
	/// Checks the index against the array length; an index out of range returns null instead of
	/// throwing.
	/// </summary>
	public virtual string GetPlayerName(int index)
	{
	    if ((index >= 0) && (index < gameOptions.m_playerNames.Length))
	        return gameOptions.m_playerNames[index];
	    return null;
	}
    
	/// <summary>
	/// Bounded by m_playerNames.Length. Every setter shown here allocates the display array with
	/// that same length.
	/// </summary>
	public virtual string GetPlayerDisplayName(int index)
	{
	    if ((index >= 0) && (index < gameOptions.m_playerNames.Length))
	        return gameOptions.m_playerDisplayNames[index];
	    return null;
	}
	
	public virtual UIStage GetUIStage()
	{
		return currentUIStage;
	}
	
	/// <summary>
	/// Pushes the stage and reloads scene 1 every time, even when the stage was already current and
	/// the push changed nothing.
	/// </summary>
	public virtual void TransitionToUI(UIStage stage)
	{
		PushUIStage(stage);
		
		
		StartTaskMainMenu();
	}
	
	/// <summary>
	/// Goes back one level unless MainMenu is current. For example, stack [MainMenu] with Options
	/// current gives MainMenu current and an empty stack. With an empty stack on any other screen,
	/// the current stage becomes Invalid before the reload.
	/// </summary>
	public virtual void TransitionBackUI()
	{
        if (currentUIStage != UIStage.MainMenu)
		{
			currentUIStage = PopUIStage();
			
			StartTaskMainMenu();
		}
	}
	
	/// <summary>
	/// Drops the registration screen without reloading the scene. Any other current stage is left
	/// as it is.
	/// </summary>
	public virtual void RemoveMultiPlayerRegistration()
	{
		if (currentUIStage == UIStage.MultiPlayerRegistration)
			currentUIStage = PopUIStage();
	}
	
	/// <summary>
	/// Pops until the empty stack reports Invalid, then makes MainMenu current. The following
	/// TransitionToUI saves nothing, because MainMenu is already current, so the stack ends empty
	/// and scene 1 reloads.
	/// </summary>
	public virtual void TransitionUIMainMenu()
	{
		currentUIStage = PopUIStage();
		
		while (currentUIStage != UIStage.Invalid)
		{
			currentUIStage = PopUIStage();
		}
		
		currentUIStage = UIStage.MainMenu;
		
		TransitionToUI(currentUIStage);
	}
	
    /// <summary>
    /// Searches the saved stages from the top down. currentUIStage itself is not checked, so asking
    /// for the current stage gives false unless it is also saved.
    /// </summary>
    public virtual bool GetStageExistInStack(UIStage targetStage)
    {
		for (int s = topPreviousUIStageStack; s >= 0; s--)
			if (previousUIStageStack[s] == targetStage)
				return true;
				
		return false;
	}
	
	/// <summary>
	/// Pops until targetStage is current, discarding every newer entry. For example, stack
	/// [MainMenu, A, B] with C current and target A pops B, then A, leaving [MainMenu] with A
	/// current; TransitionToUI then saves nothing and reloads scene 1. The existence check keeps
	/// the loop from popping an empty stack.
	/// </summary>
	public virtual void RollBackToUIStage(UIStage targetStage)
	{
		if (GetStageExistInStack(targetStage))
		{
			currentUIStage = PopUIStage();
		
			while (currentUIStage != targetStage)
			{
				currentUIStage = PopUIStage();	
			}
		
			TransitionToUI(currentUIStage);
			
		}
	}
	
    public virtual void SetFennoroBrickSet(EJENGASET entry1, EJENGASET entry2)
    {
		fennoroSetsInUse[0] = entry1;
        fennoroSetsInUse[1] = entry2;
    }
	
    public virtual EJENGASET[] GetFennoroBrickSet()
    {
        return fennoroSetsInUse;
    }
    
    public virtual void SetLastClassicGameScore(int score)
    {
        lastClassicGameScore = score; 
    }
    
    /// <summary>
    /// The online height and time accessors use lastClassicGameScore and lastClassicGameTime, so
    /// online and classic results overwrite each other.
    /// </summary>
    public virtual void SetLastOnlineGameTowerHeight(int height)
    {
        lastClassicGameScore = height; 
    }
    
    public virtual void SetLastOnlineGameTime(float time)
    {
        lastClassicGameTime = time;
    }
    
    public virtual int GetLastClassicGameScore()
    {
        return lastClassicGameScore;
    }
    
    public virtual int GetLastOnlineGameTowerHeight()
    {
        return lastClassicGameScore;
    }
    
    public virtual float GetLastOnlineGameTime()
    {
        return lastClassicGameTime;
    }
    
    public virtual void SetLastClassicGameTime(float time)
    {
        lastClassicGameTime = time;
    }
    
    public virtual float GetLastClassicGameTime()
    {
        return lastClassicGameTime;
    }

    public virtual void SetLastArcadeGameScore(int score)
    {
        lastArcadeGameScore = score; 
    }
    
    public virtual int GetLastArcadeGameScore()
    {
        return lastArcadeGameScore;
    }
    
    public virtual void SetLastArcadeGameTime(float time)
    {
        lastArcadeGameTime = time;
    }
    
    public virtual float GetLastArcadeGameTime()
    {
        return lastArcadeGameTime;
    }
    
	public virtual bool GetInGame()	
	{
		return inGame;
	}
	
	// Load references to common texture resources
	public virtual void LoadCommonTextureResources()
	{
		// Start calls this before any UI draws. A path missing from a Resources folder leaves its
		// field null rather than failing here.
		highlightTexture = (Texture2D)Resources.Load("Textures/SelectionGlow[add]", typeof(Texture2D));
		
		paperTop = (Texture2D)Resources.Load("Textures/Paper_top", typeof(Texture2D));
		paperMiddle = (Texture2D)Resources.Load("Textures/Paper_mid", typeof(Texture2D));
		paperBottom = (Texture2D)Resources.Load("Textures/Paper_bottom", typeof(Texture2D));
		headerSticker = (Texture2D)Resources.Load("Textures/header_sticker", typeof(Texture2D));
		buttonHighscores = (Texture2D)Resources.Load("Textures/Sticker_HighScores_Large", typeof(Texture2D));
		buttonBack = (Texture2D)Resources.Load("Textures/Button_Back", typeof(Texture2D));
	}
	
	public virtual void ResetRecentlyUnlockedItem()
	{
		recentlyUnlockedItem = EProfileUnlockable.INVALID;
	}
	
	public virtual EProfileUnlockable GetRecentlyUnlockedItem()
	{
		return recentlyUnlockedItem;
	}
	
	public virtual void SetRecentlyUnlockedItem(EProfileUnlockable unlockable)
	{
		recentlyUnlockedItem = unlockable;
	}
	
	public virtual float GetUIPlatformOffsetX()
	{
		return uiPlatformOffsetX;
	}
    
	public virtual float GetUIPositionOffsetX()
	{
		return uiPositionOffset.x;
	}
    
	public virtual float GetUIPositionOffsetY()
	{
		return uiPositionOffset.y;
	}

	public virtual Vector2 GetUIPositionOffset()
	{
		return uiPositionOffset;
	}
	
	public virtual float GetUITextEntryPaddingLarge()
	{
		return uiTextEntryPaddingLarge;
	}
	
	public virtual float GetUITextEntryPaddingSmall()
	{
		return uiTextEntryPaddingSmall;
	}
	
	/// <summary>
	/// Only the GiveRatingCoins message has an effect: it adds 50 to the profile currency each time
	/// it arrives, and other messages are ignored.
	/// </summary>
	public virtual void RespondToMessage(string sMessage)
	{
		if (sMessage == "GiveRatingCoins")
			ProfileManager.SetCurrency(ProfileManager.GetCurrency() + 50);
	}
	
	/// <summary>
	/// Advances the real timer every frame. StatLog frames start only while inGame is set;
	/// StartGameScene and StartTutorialScene set it, and StartTaskMainMenu clears it.
	/// </summary>
	public virtual void Update()
	{
		RealTimerUpdate();
		
		if (GetInGame())
			StatLog.StartNewStatFrame();
	}
	
	// Returns the data for the last viewed leaderboard
	public virtual LeaderboardViewMode GetLastViewedLeaderboard()
	{
		return lastViewedLeaderBoard;
	}
	
	public virtual void SetLastViewedLeaderboard(LeaderboardViewMode viewMode)
	{
		lastViewedLeaderBoard = viewMode;
	}
	
	// Resets the real time timer
	public virtual void RealTimerReset()
	{
		realTimerPrevious = Time.realtimeSinceStartup;
		realTimerDelta = 0;
	}
	
	// Updates the real time timer
	public virtual void RealTimerUpdate()
	{
		// The delta is wall-clock seconds since the previous call, so readings of 10.50 then 10.52
		// give 0.02. It keeps moving when Time.timeScale is zero.
		realTimerDelta = Time.realtimeSinceStartup - realTimerPrevious;
		realTimerPrevious = Time.realtimeSinceStartup;
	}
	
	// Returns the last delta in real time timer
	public virtual float RealTimerDelta()
	{
		return realTimerDelta;
	}
}
