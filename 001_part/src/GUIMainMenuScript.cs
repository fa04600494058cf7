/*
 * Runs the game's main menu as a Unity component: it builds the animated logo and eight buttons,
 * reads input each frame, and on a choice plays a leave animation before handing control to
 * MenuControllerScript for the chosen mode or screen. Awake loads textures, lays out the screen
 * and handles any pending incoming app URL. Update then drives popups, button input, the online
 * auto-login polling, first-run and random-opponent suggestions, and pending push notifications.
 * OnGUI only draws. The transitionAway and clickedButton fields carry the player's choice from
 * input handling to UpdateTransitionAway, which acts once every button has finished shrinking.
 * EndScene releases the textures and destroys the component.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

/// <summary>
/// The main menu component. It takes its popup, input and navigation services from
/// MenuControllerScript on the same GameObject, and online and task state from the
/// ApplicationController object.
/// </summary>
[System.Serializable]
public class GUIMainMenuScript : MonoBehaviour
{
	/// <summary>
	/// Countdown length for the random-opponent check. Update subtracts Time.deltaTime from it, so
	/// this is in seconds.
	/// </summary>
	public static int CHECK_RANDOM_OPPONENT_TIMER_VALUE = ( int )5.0;
	public MenuControllerScript parentScript;
	public OnlineMultiplayerManagerScript onlineMgrScript;
	public TaskManagerScript taskMgrScript;
	public Background backgroundScript;
	/// <summary>
	/// Indices are fixed by SetupScreen: 0 online, 1 classic, 2 arcade, 3 pass-and-play, 4
	/// hiscores, 5 options (no texture), 6 cross-sell, 7 quit. Input, drawing and animation all
	/// refer to them by index.
	/// </summary>
	public UIButtonObject[] buttons;
	public Rect fennoroLogoStartPostion;
	/// <summary>
	/// Target rect for the logo intro. It is converted to screen resolution in SetupScreen, and
	/// UpdateButtonsAndAnimate copies it into fennoroLogoPostion when the intro ends.
	/// </summary>
	public Rect fennoroLogoFinalPostion;
	public Rect fennoroLogoPostion;
	/// <summary>
	/// Interpolation factor for the logo's y position. It rises toward 1 in UpdateButtonsAndAnimate
	/// and falls in UpdateTransitionAway, by transitionSpeedFennoroLogo per second.
	/// </summary>
	public float transitionTimeFennoroLogo;
	public float transitionSpeedFennoroLogo;
	/// <summary>
	/// The choice UpdateTransitionAway acts on once every button reports IDLE.
	/// </summary>
	public MainButtonIDs clickedButton;
	/// <summary>
	/// When this is true, input handling stops and the buttons and logo run their leave animation.
	/// </summary>
	public bool transitionAway;
	/// <summary>
	/// Set by AttemptAutoLoginRegisterOnFail and cleared by UpdateAsynchLogic when the connection
	/// succeeds or fails with a known error. While it is set, the login result is polled every
	/// frame.
	/// </summary>
	public bool attemptingAutoLogin;
	public bool checkInternetConnection;
	public bool noInternetConnectionAvailable;
	/// <summary>
	/// Counted down once per Repaint or Layout OnGUI pass while a popup is shown. The connectivity
	/// check runs when it goes below zero.
	/// </summary>
	public int checkInternetCounter;
	public NotificationBubble crossSellNotify;
	public NotificationBubble onlineGameCountNotify;
	/// <summary>
	/// Where a successful online login should lead. UpdateTransitionAway reads it for the ONLINE
	/// choice and resets it to Idle after navigating.
	/// </summary>
	public UIStage onlineDesiredTransition;
	/// <summary>
	/// Seconds remaining before the next random-opponent check. It counts down only while no popup
	/// is shown.
	/// </summary>
	public float checkRandomOpponentTimer;
	public UISideBlocks sideBlocks;
	public Texture2D tempBGTexture;
	public Texture2D fennoroLogoTexture;
	public Texture2D buttonClassic;
	public Texture2D buttonArcade;
	public Texture2D buttonOnline;
	public Texture2D buttonPnp;
	public Texture2D buttonSettings;
	public Texture2D buttonHiscores;
	public Texture2D buttonCrossSellMoreGames;
	public Texture2D bubbleEnd;
	public Texture2D bubbleMid;
	public Texture2D buttonQuit;
	public UIInputData uiInput;
	public Vector2 workingPosition;
	public float posX;
	public float posY;
	
	/// <summary>
	/// Steps run in dependency order: parentScript must exist before SetupGUIStyles, and textures
	/// must be loaded before SetupScreen reads their sizes. Any incoming app URL is then handled,
	/// and every recognised branch acknowledges it and returns.
	/// </summary>
	public virtual void Awake()
	{
		GameObject applicationController = null;
		// SetupScreen, Update and SetGameModeNone all use taskMgrScript, so the
		// ApplicationController object must be present for this menu to work.
		applicationController = GameObject.Find( "ApplicationController" );
		if( applicationController )
		{
			taskMgrScript = ( TaskManagerScript )applicationController.GetComponent( typeof( TaskManagerScript ) );
			onlineMgrScript = ( OnlineMultiplayerManagerScript )applicationController.GetComponent( typeof( OnlineMultiplayerManagerScript ) );
			backgroundScript = ( Background )GetComponent( typeof( Background ) );
		}
		// Later calls use MenuControllerScript without a null check, so it must sit on the same
		// GameObject.
		parentScript = ( MenuControllerScript )GetComponent( typeof( MenuControllerScript ) );
		parentScript.SetupGUIStyles();
		LoadUIAssetMainMenu();
		onlineDesiredTransition = UIStage.Idle;
		SetupScreen();
		taskMgrScript.SetGameModeNone();
		if( SysInfoLibPlugin.SI_HaveOpenURLReq() != 0 )
		{
			string incommingURL = SysInfoLibPlugin.SI_GetOpenURLReq();
			int index = 0;
			int reward = 0;
			int gameID = 0;
			int itemID = 0;
			// The numeric suffix after the prefix is credited as currency only when it is 1 to
			// 9999. For example, ".../Reward/500" adds 500, while a non-numeric suffix parses to 0
			// and credits nothing.
			if( incommingURL.IndexOf( "nm-fennoro://Reward/" ) != -1 )
			{
				index = "nm-fennoro://Reward/".Length;
				string temp = incommingURL.Substring( index );
				int.TryParse( temp, out reward );
				if( reward > 0 && reward < 10000 )
				{
					ProfileManager.SetCurrency( ProfileManager.GetCurrency() + reward );
				}
				SysInfoLibPlugin.SI_AcknowledgeOpenURLReq();
				return;
			}
			// The suffix is the game ID to challenge. A suffix that does not parse becomes -1. The
			// menu then goes straight into the online login flow, as if the online button had been
			// released.
			if( incommingURL.IndexOf( "nm-fennoro://PlayAgainst/" ) != -1 )
			{
				index = "nm-fennoro://PlayAgainst/".Length;
				string temp2 = incommingURL.Substring( index );
				if( !int.TryParse( temp2, out gameID ) )
				{
					gameID = -1;
				}
				SysInfoLibPlugin.SI_AcknowledgeOpenURLReq();
				onlineMgrScript.SetAutoChallengeOpponent( gameID );
				clickedButton = MainButtonIDs.ONLINE;
				AttemptAutoLoginRegisterOnFail( true );
				return;
			}
			// The suffix is parsed into itemID, then the request is only acknowledged.
			if( incommingURL.IndexOf( "nm-fennoro://Gift/" ) != -1 )
			{
				index = "nm-fennoro://Gift/".Length;
				string temp3 = incommingURL.Substring( index );
				int.TryParse( temp3, out itemID );
				SysInfoLibPlugin.SI_AcknowledgeOpenURLReq();
				return;
			}
			// The suffix is parsed as an item ID, and ProfileManager.SetItemUnlocked is called
			// only when the parse succeeds and the value is below 1.
			if( incommingURL.IndexOf( "nm-fennoro://Unlock/" ) != -1 )
			{
				index = "nm-fennoro://Unlock/".Length;
				string temp4 = incommingURL.Substring( index );
				if( int.TryParse( temp4, out itemID ) && itemID < 1 )
				{
					ProfileManager.SetItemUnlocked( itemID, true );
				}
				SysInfoLibPlugin.SI_AcknowledgeOpenURLReq();
				return;
			}
			// Any other URL with this scheme is acknowledged without action. URLs without this
			// scheme are left unacknowledged.
			if( incommingURL.IndexOf( "nm-fennoro://" ) != -1 )
			{
				SysInfoLibPlugin.SI_AcknowledgeOpenURLReq();
			}
		}
	}

	/// <summary>
	/// Loads every menu texture from Resources. SetupScreen reads their width and height, so this
	/// must run first. EndScene nulls the same fields before unloading unused assets.
	/// </summary>
	public virtual void LoadUIAssetMainMenu()
	{
		fennoroLogoTexture = ( Texture2D )Resources.Load( "Textures/Fennoro_logoFE", typeof( Texture2D ) );
		buttonClassic = ( Texture2D )Resources.Load( "Textures/Button_Classic", typeof( Texture2D ) );
		buttonArcade = ( Texture2D )Resources.Load( "Textures/Button_Arcade", typeof( Texture2D ) );
		buttonOnline = ( Texture2D )Resources.Load( "Textures/Button_Online", typeof( Texture2D ) );
		buttonPnp = ( Texture2D )Resources.Load( "Textures/Button_Pnp", typeof( Texture2D ) );
		buttonHiscores = ( Texture2D )Resources.Load( "Textures/Button_HiScores", typeof( Texture2D ) );
		buttonSettings = ( Texture2D )Resources.Load( "Textures/Button_Settings", typeof( Texture2D ) );
		buttonQuit = ( Texture2D )Resources.Load( "Textures/Quit", typeof( Texture2D ) );
		buttonCrossSellMoreGames = ( Texture2D )Resources.Load( "Textures/Xsell_moreGames_VarB", typeof( Texture2D ) );
		bubbleEnd = ( Texture2D )Resources.Load( "Textures/notification_bubble_end", typeof( Texture2D ) );
		bubbleMid = ( Texture2D )Resources.Load( "Textures/notification_bubble_mid", typeof( Texture2D ) );
	}
	
	/// <summary>
	/// Creates the button objects, notification bubbles and logo rects from fixed layout
	/// coordinates, then resets the per-visit flags and the random-opponent timer. Each button gets
	/// a clip rect and a transition rect, a rotation, its texture and a staggered start delay (0.1
	/// to 0.7) so the buttons animate in one after another.
	/// </summary>
	public virtual void SetupScreen()
	{
		Rect clipRect = new Rect ();
		Rect transitionRect = new Rect ();
		Vector2 buttonShakeSize = new Vector2( 0.01f, 0.01f );
		float shakeDuration = 12;
		float fennoroLogoXPos = 0;
		// Chooses the alternate coordinates used in the ternaries below. It is true only on the
		// Mac screen size when the screen width differs from TaskManagerScript.uiSmallWindowWidth.
		bool isSmallWindowMode = ( ( ( taskMgrScript.UIScreenSize == ScreenSize.GAME_SCREEN_MAC ) && ( Screen.width != TaskManagerScript.uiSmallWindowWidth ) ) );
		bool useClipForAnimation = ( taskMgrScript.UIScreenSize == ScreenSize.GAME_SCREEN_MAC );
		sideBlocks = new UISideBlocks();
		buttons = new UIButtonObject[8];
		// Logo rects are kept in unscaled layout units multiplied by uiScaleFactor. The start rect
		// is left unconverted, while the live and final rects also go through
		// ConvertRectToScreenResolution.
		fennoroLogoXPos = ( 151 + taskMgrScript.GetUIPlatformOffsetX() );
		transitionTimeFennoroLogo = 0.1f;
		transitionSpeedFennoroLogo = 6.0f;
		fennoroLogoStartPostion.x = ( fennoroLogoXPos * TaskManagerScript.uiScaleFactor.x );
		fennoroLogoStartPostion.y = ( -250 * TaskManagerScript.uiScaleFactor.y );
		fennoroLogoStartPostion.width = ( ( float )fennoroLogoTexture.width * TaskManagerScript.uiScaleFactor.x );
		fennoroLogoStartPostion.height = ( ( float )fennoroLogoTexture.height * TaskManagerScript.uiScaleFactor.y );
		fennoroLogoFinalPostion.x = ( fennoroLogoXPos * TaskManagerScript.uiScaleFactor.x );
		fennoroLogoFinalPostion.y = ( 26 * TaskManagerScript.uiScaleFactor.y );
		fennoroLogoFinalPostion.width = ( ( float )fennoroLogoTexture.width * TaskManagerScript.uiScaleFactor.x );
		fennoroLogoFinalPostion.height = ( ( float )fennoroLogoTexture.height * TaskManagerScript.uiScaleFactor.y );
		fennoroLogoPostion.x = ( fennoroLogoXPos * TaskManagerScript.uiScaleFactor.x );
		// The y of -300 is only a placeholder. The first UpdateButtonsAndAnimate call overwrites
		// it by interpolating from the start rect.
		fennoroLogoPostion.y = ( -300 * TaskManagerScript.uiScaleFactor.y );
		fennoroLogoPostion.width = ( ( float )fennoroLogoTexture.width * TaskManagerScript.uiScaleFactor.x );
		fennoroLogoPostion.height = ( ( float )fennoroLogoTexture.height * TaskManagerScript.uiScaleFactor.y );
		fennoroLogoPostion = Controls.ConvertRectToScreenResolution( fennoroLogoPostion );
		fennoroLogoFinalPostion = Controls.ConvertRectToScreenResolution( fennoroLogoFinalPostion );
		clipRect = Controls.CreateRect( ( ( !isSmallWindowMode ) ? 164 : 152 ), ( ( !isSmallWindowMode ) ? 296 : 305 ), ( float )buttonOnline.width, ( float )buttonOnline.height );
		transitionRect = Controls.CreateRect( 129, 301, 267, 92 );
		buttons[ 0 ] = new UIButtonObject( clipRect, transitionRect, -4.000000f, string.Empty, TextStyle.WHITE, buttonOnline, shakeDuration, 0.100000f, buttonShakeSize );
		clipRect = Controls.CreateRect( ( ( !isSmallWindowMode ) ? 308 : 420 ), ( ( !isSmallWindowMode ) ? 410 : 415 ), ( float )buttonClassic.width, ( float )buttonClassic.height );
		transitionRect = Controls.CreateRect( ( ( !isSmallWindowMode ) ? 251 : 360 ), 396, 317, 92 );
		buttons[ 1 ] = new UIButtonObject( clipRect, transitionRect, 0, string.Empty, TextStyle.WHITE, buttonClassic, shakeDuration, 0.2f, buttonShakeSize );
		clipRect = Controls.CreateRect( ( ( !isSmallWindowMode ) ? 134 : -25 ), 512, ( float )buttonArcade.width, ( float )buttonArcade.height );
		transitionRect = Controls.CreateRect( ( ( !isSmallWindowMode ) ? 83 : -100 ), 495, 310, 92 );
		buttons[ 2 ] = new UIButtonObject( clipRect, transitionRect, ( ( !isSmallWindowMode ) ? 0 : -1.000000f ), string.Empty, TextStyle.WHITE, buttonArcade, shakeDuration, 0.3f, buttonShakeSize );
		clipRect = Controls.CreateRect( ( ( !isSmallWindowMode ) ? 316 : 400 ), 598, ( float )buttonPnp.width, ( float )buttonPnp.height );
		transitionRect = Controls.CreateRect( ( ( !isSmallWindowMode ) ? 313 : 380 ), 616, 288, 112 );
		buttons[ 3 ] = new UIButtonObject( clipRect, transitionRect, -1.755010f, string.Empty, TextStyle.WHITE, buttonPnp, shakeDuration, 0.400000f, buttonShakeSize );
		clipRect = Controls.CreateRect( ( ( !isSmallWindowMode ) ? 140 : 50 ), ( ( !isSmallWindowMode ) ? 726 : 690 ), ( float )buttonHiscores.width, ( float )buttonHiscores.height );
		transitionRect = Controls.CreateRect( ( ( !isSmallWindowMode ) ? 135 : 40 ), ( ( !isSmallWindowMode ) ? 726 : 675 ), ( float )buttonHiscores.width, ( float )buttonHiscores.height );
		buttons[ 4 ] = new UIButtonObject( clipRect, transitionRect, ( ( !isSmallWindowMode ) ? 4.490747f : -3.000000f ), string.Empty, TextStyle.WHITE, buttonHiscores, shakeDuration, ( ( !useClipForAnimation ) ? 0.479f : 0.5f ), buttonShakeSize );
		// The hiscores button pulses only when a recent high score or achievement still has
		// notification time left and online play has never been used. UpdateButtonsAndAnimate
		// stops the pulse once a notification timer runs out.
		if( ( ProfileManager.RecentlyGotHighScore() && ( ProfileManager.GetRecentHighScoreNotificationTime() > 0 ) ) || ( ProfileManager.RecentlyGotAchievement() && ( ProfileManager.GetRecentAchievementNotificationTime() > 0 ) ) )
		{
			if( !ProfileManager.GetUsedOnline() )
			{
				buttons[ 4 ].m_bPulse = true;
				buttons[ 4 ].m_fPulseSize = 0.1f;
				buttons[ 4 ].m_fPulseDuration = 0.45f;
			}
			else
			{
				buttons[ 4 ].m_bPulse = false;
			}
		}
		else
		{
			buttons[ 4 ].m_bPulse = false;
		}
		clipRect = Controls.CreateRect( 260, 844, 100, 104 );
		transitionRect = Controls.CreateRect( 260, ( ( !isSmallWindowMode ) ? 844 : 820 ), 100, 104 );
		// The options button is drawn without a texture (null).
		buttons[ 5 ] = new UIButtonObject( clipRect, transitionRect, 4.490747f, string.Empty, TextStyle.WHITE, null, shakeDuration, 0.423f, buttonShakeSize );
		if( SysInfoLibPlugin.SI_AppIsDemo() )
		{
			buttons[ 5 ].SetEnabled( false );
		}
		clipRect = Controls.CreateRect( 5, 880, ( float )buttonQuit.width, ( float )buttonQuit.height );
		transitionRect = Controls.CreateRect( -100, 865, 317, 92 );
		// The quit button is filled into slot 7 before slot 6. It is enabled only on the Mac
		// screen size.
		buttons[ 7 ] = new UIButtonObject( clipRect, transitionRect, 1.000000f, string.Empty, TextStyle.WHITE, buttonQuit, shakeDuration, 0.7f, buttonShakeSize );
		if( taskMgrScript.UIScreenSize == ScreenSize.GAME_SCREEN_MAC )
		{
			buttons[ 7 ].m_enabled = true;
		}
		else
		{
			buttons[ 7 ].m_enabled = false;
		}
		clipRect = Controls.CreateRect( 464, 798, ( float )buttonCrossSellMoreGames.width, ( float )buttonCrossSellMoreGames.height );
		transitionRect = Controls.CreateRect( 464, 798, ( float )buttonCrossSellMoreGames.width, ( float )buttonCrossSellMoreGames.height );
		buttons[ 6 ] = new UIButtonObject( clipRect, transitionRect, 0.000000f, string.Empty, TextStyle.WHITE, buttonCrossSellMoreGames, shakeDuration, ( ( !useClipForAnimation ) ? 0.479f : 0.6f ), buttonShakeSize );
		if( SysInfoLibPlugin.SI_AppIsDemo() )
		{
			buttons[ 6 ].SetEnabled( false );
		}
		Vector2 position = new Vector2();
		// Bubble anchors are 1x1 rects, so only their scaled position plus uiPositionOffset is
		// used. The bubble heights are scaled by uiScaleFactor.y alone.
		clipRect = Controls.CreateRect( 505, 780, 1, 1 );
		position.x = clipRect.x + TaskManagerScript.uiPositionOffset.x;
		position.y = clipRect.y + TaskManagerScript.uiPositionOffset.y;
		crossSellNotify = new NotificationBubble( "0", TextStyle.DROP_SHADOW, position, ( 46 * TaskManagerScript.uiScaleFactor.y ), bubbleEnd, bubbleMid );
		clipRect = Controls.CreateRect( 370, 286, 1, 1 );
		position.x = clipRect.x + TaskManagerScript.uiPositionOffset.x;
		position.y = clipRect.y + TaskManagerScript.uiPositionOffset.y;
		onlineGameCountNotify = new NotificationBubble( "0", TextStyle.DROP_SHADOW, position, ( 43 * TaskManagerScript.uiScaleFactor.y ), bubbleEnd, bubbleMid );
		// The returned input data is discarded here. Update fetches fresh input every frame.
		parentScript.GetUIInputData();
		transitionAway = false;
		attemptingAutoLogin = false;
		checkInternetConnection = false;
		noInternetConnectionAvailable = false;
		checkRandomOpponentTimer = CHECK_RANDOM_OPPONENT_TIMER_VALUE;
	}
	
	/// <summary>
	/// Runs one frame of the menu in a fixed order. First it handles the sign-in notice and answers
	/// to YES_NO and OKAY popups. Then, unless leaving, it processes button input and login
	/// polling. Next it either runs the leave animation or the intro and suggestion logic. Last it
	/// handles at most one pending push notification.
	/// </summary>
	public virtual void Update()
	{
		bool YesPopup = true;
		uiInput = parentScript.GetUIInputData();
		sideBlocks.Update( uiInput );
		ProfileManager.UpdateNotificationTimers();
		// While GCLibPlugin reports an authentication result of 2, the sign-in notice is shown if
		// no popup is up. Any other result closes that notice, and only that notice.
		if( GCLibPlugin.GCLib_CheckSupported() == 1 )
		{
			if( GCLibPlugin.GCLib_GetAuthenticationResult() == 2 )
			{
				if( !parentScript.GetDisplayPopup() )
				{
					parentScript.DefinePopup( ( PopupMessageType.SIGNING_INTO_GAMECENTER ), null, ( PopupType.NOTICE ), ( PopupSize.SMALL ) );
				}
			}
			else if( ( parentScript.GetDisplayPopup() == YesPopup ) && ( parentScript.GetPopupMessageType() == PopupMessageType.SIGNING_INTO_GAMECENTER ) )
			{
				parentScript.ClosePopup();
			}
		}
		if( parentScript.GetPopupType() == PopupType.YES_NO )
		{
			// Both answers are read up front. Each popup message type below reacts to its own
			// buttons and resets the input so the same release is not also seen as a menu button
			// press.
			bool popYYes = parentScript.CheckPopupYesClicked( uiInput );
			bool popYNo = parentScript.CheckPopupNoClicked( uiInput );
			if( parentScript.GetPopupMessageType() == PopupMessageType.APPLICATION_OUTDATED )
			{
				if( popYNo )
				{
					uiInput.Reset();
					parentScript.ClosePopup();
				}
				else if( popYYes )
				{
					uiInput.Reset();
					SysInfoLibPlugin.SI_GoToAppPurchaseLink();
					parentScript.ClosePopup();
				}
			}
			else if( parentScript.GetPopupMessageType() == PopupMessageType.QUIT_ARE_YOU_SURE )
			{
				if( popYNo )
				{
					uiInput.Reset();
					parentScript.ClosePopup();
				}
				else if( popYYes )
				{
					uiInput.Reset();
					parentScript.ClosePopup();
					transitionAway = true;
					clickedButton = MainButtonIDs.QUIT;
				}
			}
			else if( parentScript.GetPopupMessageType() == PopupMessageType.SUGGESTION_TRY_ONLINE_MODE )
			{
				// Either answer increments RAN_FENNORO_ONLINE. That keeps the tracker at 1 or
				// more, and the random-opponent check in this method needs it below 1, so the
				// suggestion is offered only once.
				if( popYNo )
				{
					uiInput.Reset();
					parentScript.ClosePopup();
					ProfileManager.SetTrackerValue( EProfileTrackers.RAN_FENNORO_ONLINE, ( ProfileManager.GetTrackerValue( EProfileTrackers.RAN_FENNORO_ONLINE ) + 1 ) );
					onlineMgrScript.SetAutoCreateGameForNewUser( false );
				}
				else if( popYYes )
				{
					ProfileManager.SetTrackerValue( EProfileTrackers.RAN_FENNORO_ONLINE, ( ProfileManager.GetTrackerValue( EProfileTrackers.RAN_FENNORO_ONLINE ) + 1 ) );
					onlineMgrScript.SetAutoCreateGameForNewUser( true );
					clickedButton = MainButtonIDs.ONLINE;
					// The suggestion popup is not closed here. AttemptAutoLoginRegisterOnFail
					// defines the connecting popup in its place.
					AttemptAutoLoginRegisterOnFail( true );
				}
			}
		}
		else if( parentScript.GetPopupType() == PopupType.OKAY )
		{
			if( uiInput.m_pressed || uiInput.m_touching )
			{
				bool popOK = parentScript.CheckPopupOKClicked( uiInput );
				if( popOK && ( parentScript.GetPopupMessageType() == PopupMessageType.SUGGESTION_TRY_CLASSIC_MODE ) )
				{
					parentScript.ClosePopup();
				}
			}
		}
		// While a popup is shown, menu buttons take no input, but login polling still runs so the
		// connecting popup can resolve.
		if( !transitionAway )
		{
			if( !parentScript.GetDisplayPopup() )
			{
				// UpdateProcessInput is an iterator, and StartCoroutine runs it at once up to its
				// first yield. Every path except the windowed-resolution switch therefore finishes
				// within this call.
				StartCoroutine( UpdateProcessInput() );
			}
			UpdateAsynchLogic();
			if( parentScript.GetDisplayPopup() && uiInput.m_released )
			{
				if( ( parentScript.GetPopupType() == PopupType.OKAY ) && parentScript.CheckPopupOKClicked( uiInput ) )
				{
					parentScript.ClosePopup();
				}
			}
		}
		if( transitionAway )
		{
			sideBlocks.SetTransistionOut();
			UpdateTransitionAway();
		}
		else
		{
			bool allButtonsComplete;
			allButtonsComplete = UpdateButtonsAndAnimate();
			if( !SysInfoLibPlugin.SI_AppIsDemo() )
			{
				if( !ProfileManager.GetHasRunFennoroBefore() )
				{
					// On first run, the classic-mode hint waits until every button has finished
					// its intro and shake. The flag is saved at once, so the hint and the "New
					// User" metric happen only once.
					if( allButtonsComplete && !parentScript.GetDisplayPopup() )
					{
						parentScript.DefinePopup( ( PopupMessageType.SUGGESTION_TRY_CLASSIC_MODE ), null, ( PopupType.OKAY ), ( PopupSize.SMALL ) );
						ProfileManager.SetHasRunFennoroBefore( true );
						StatLog.MetricLog( "New User", null, 0 );
					}
				}
				else if( !parentScript.GetDisplayPopup() )
				{
					int offlineGamesRun;
					// Offline games are summed across pass-and-play, classic and arcade. For
					// example, 1 + 2 + 0 = 3 passes the "> 2" test, while 2 total does not.
					offlineGamesRun = ( ProfileManager.GetTrackerValue( EProfileTrackers.PLAYED_PNP ) + ProfileManager.GetTrackerValue( EProfileTrackers.PLAYED_CLASSIC ) + ProfileManager.GetTrackerValue( EProfileTrackers.PLAYED_ARCADE ) );
					checkRandomOpponentTimer -= Time.deltaTime;
					if( ( checkRandomOpponentTimer <= 0 ) && ( ProfileManager.GetTrackerValue( EProfileTrackers.RAN_FENNORO_ONLINE ) < 1 ) && ( offlineGamesRun > 2 ) )
					{
						// The check only sets the online manager's state. The result is expected
						// back through OnlineCheckRandomOpponentAvailableCallback. The timer is
						// reset so the next check comes a full period later.
						onlineMgrScript.SetState( OnlineMgrState.CheckRandomOpponentAvailable );
						checkRandomOpponentTimer = CHECK_RANDOM_OPPONENT_TIMER_VALUE;
					}
				}
			}
		}
		// Notifications are processed only on the menu with no mode selected and no popup shown.
		// The second loop breaks after any action, so at most one notification is handled per
		// frame.
		if( ( PNSPlugin.PN_GetPushNotificationCount() > 0 ) && !parentScript.GetDisplayPopup() && taskMgrScript.GetGameModeNone() )
		{
			string customMessage = null;
			int notificationCount = 0;
			int notificationKind = 0;
			int weekReward = 0;
			string weekValue = null;
			string customValue = null;
			int i = 0;
			notificationCount = PNSPlugin.PN_GetPushNotificationCount();
			bool foundNewOnlineGame;
			foundNewOnlineGame = true;
			// Decides whether every pending notification is an online-game notice, meaning its
			// custom value holds one of the six markers. A null or unmatched custom value makes
			// this false.
			for( i = 0; i < notificationCount; i = ( i + 1 ) )
			{
				if( PNSPlugin.PN_GetNotificationCustomVal( i ) == ( string )null )
				{
					foundNewOnlineGame = false;
					break;
				}
				customMessage = PNSPlugin.PN_GetNotificationCustomVal( i );
				if( ( ( ( ( ( ( customMessage.IndexOf( "Turn" ) == -1 ) && ( customMessage.IndexOf( "NewChallenge" ) == -1 ) ) && ( customMessage.IndexOf( "RandomGameCreated" ) == -1 ) ) && ( customMessage.IndexOf( "DeclineNotice" ) == -1 ) ) && ( customMessage.IndexOf( "NudgeOpponent" ) == -1 ) ) && ( customMessage.IndexOf( "ForfeitWarning" ) == -1 ) ) )
				{
					foundNewOnlineGame = false;
					break;
				}
			}
			// Each notification is sorted by kind: 0 is an unrecognised custom value, 1 has no
			// custom value, 2 is a weekly reward, and 3 is an online-game notice.
			for( i = 0; i < notificationCount; i = ( i + 1 ) )
			{
				notificationKind = 0;
				if( PNSPlugin.PN_GetNotificationCustomVal( i ) == ( string )null )
				{
					notificationKind = 1;
					customValue = string.Empty;
				}
				else
				{
					customValue = PNSPlugin.PN_GetNotificationCustomVal( i );
					if( customValue.IndexOf( "WEEKLYREWARD" ) != -1 )
					{
						notificationKind = 2;
						// The reward amount is whatever follows the marker length. For example,
						// "WEEKLYREWARD25" gives "25", and 25 is added to currency once the
						// notification has been seen.
						weekValue = customValue.Substring( "WEEKLYREWARD".Length );
					}
					else if( customValue.IndexOf( "Turn" ) != -1 || customValue.IndexOf( "NewChallenge" ) != -1 || customValue.IndexOf( "RandomGameCreated" ) != -1 || customValue.IndexOf( "DeclineNotice" ) != -1 || customValue.IndexOf( "NudgeOpponent" ) != -1 || customValue.IndexOf( "ForfeitWarning" ) != -1 )
					{
						notificationKind = 3;
					}
				}
				// An unseen online-game notice is skipped here when the pending list also holds
				// other kinds.
				if( ( notificationKind == 3 ) && !foundNewOnlineGame && ( PNSPlugin.PN_GetNotificationBeenSeen( i ) == 0 ) )
				{
					continue;
				}
				// A notification already marked seen is cleared and acted on. Kind 3 then starts
				// the online login, just like pressing the online button.
				if( PNSPlugin.PN_GetNotificationBeenSeen( i ) == 1 )
				{
					switch( notificationKind )
					{
					case 0:
						{
							PNSPlugin.PN_ClearNotification( i );
						}
						break;
					case 1:
						{
							PNSPlugin.PN_ClearNotification( i );
						}
						break;
					case 2:
						{
							PNSPlugin.PN_ClearNotification( i );
							weekReward = Convert.ToInt32( weekValue );
							if( weekReward > 0 )
							{
								ProfileManager.SetCurrency( ProfileManager.GetCurrency() + weekReward );
								weekReward = 0;
							}
						}
						break;
					case 3:
						{
							PNSPlugin.PN_ClearNotification( i );
							clickedButton = MainButtonIDs.ONLINE;
							AttemptAutoLoginRegisterOnFail( true );
						}
						break;
					}
					break;
				}
				// A pending alert answer is applied to the current index. Result 0 clears the
				// notification, and any other result marks it seen so a later frame acts on it.
				// The answer is then acknowledged.
				if( PNSPlugin.PN_GetAlertResult() != -1 )
				{
					if( PNSPlugin.PN_GetAlertResult() == 0 )
					{
						PNSPlugin.PN_ClearNotification( i );
					}
					else
					{
						PNSPlugin.PN_SetNotificationBeenSeen( i, 1 );
					}
					PNSPlugin.PN_AcknowledgeAlertResult();
					break;
				}
				else if( PNSPlugin.PN_AlertOpen() == 0 )
				{
					PNSPlugin.PN_ShowAlert( i );
					break;
				}
			}
		}
	}
	
	public virtual void OnGUI()
	{
		// really important to include these tests, otherwise we'll test against every event!
		if( Event.current.type.Equals( EventType.Repaint ) || Event.current.type.Equals( EventType.Layout ) )
		{
			// The logo is drawn first so the side blocks and buttons draw over it.
			Graphics.DrawTexture( fennoroLogoPostion, fennoroLogoTexture ); // draw the logo
			sideBlocks.Draw( TaskManagerScript.uiSmallWindowWidth, taskMgrScript.currentUIStage );
			if( tempBGTexture )
			{
				Graphics.DrawTexture( new Rect( 0, 0, tempBGTexture.width * TaskManagerScript.uiScaleFactor.x, tempBGTexture.height * TaskManagerScript.uiScaleFactor.y ), tempBGTexture );
			}
			// Draw order sets overlap: later buttons paint over earlier ones. UpdateProcessInput
			// checks presses in this same order.
			buttons[ 1 ].Draw();
			buttons[ 2 ].Draw();
			buttons[ 3 ].Draw();
			buttons[ 0 ].Draw();
			buttons[ 5 ].Draw();
			buttons[ 4 ].Draw();
			buttons[ 6 ].Draw();
			buttons[ 7 ].Draw();
			// The count bubbles appear only after the cross-sell button's transition state reaches
			// IDLE, and never in the demo build.
			if( buttons[ 6 ].m_transitionState == UIAnimationStates.IDLE )
			{
				if( ( SocialLibPlugin.SL_GetNewCrossSellCount() > 0 ) && !SysInfoLibPlugin.SI_AppIsDemo() )
				{
					crossSellNotify.SetNotificationValue( ( string.Empty + SocialLibPlugin.SL_GetNewCrossSellCount() ) );
					crossSellNotify.Draw();
				}
				if( ( PNSPlugin.PN_GetBadgeNumber() != 0 ) && !SysInfoLibPlugin.SI_AppIsDemo() )
				{
					onlineGameCountNotify.SetNotificationValue( ( string.Empty + PNSPlugin.PN_GetBadgeNumber() ) );
					onlineGameCountNotify.Draw();
				}
			}
			if( parentScript.GetDisplayPopup() )
			{
				parentScript.DisplayPopup();
				// This counter moves once per Repaint or Layout pass. With the value 2 set at
				// login start, the connectivity check runs on the third such pass. It runs only
				// once per login attempt, because checkInternetConnection is cleared.
				checkInternetCounter -= 1;
				if( checkInternetCounter < 0 && checkInternetConnection )
				{
					checkInternetConnection = false;
					if( SysInfoLibPlugin.SI_IsConnectedToWeb() == 0 )
					{
						noInternetConnectionAvailable = true;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Polls the login started by AttemptAutoLoginRegisterOnFail. Nothing happens while the popup
	/// duration is above 27. On success it waits until the manager is no longer updating games
	/// before leaving for the lobby. Each recognised error clears the error and stops polling.
	/// Unrecognised errors keep polling.
	/// </summary>
	public virtual void UpdateAsynchLogic()
	{
		if( attemptingAutoLogin )
		{
			if( onlineMgrScript.GetSuccessfullyConneted() )
			{
				if( !( parentScript.GetDisplayPopupDuration() > 27 ) )
				{
					if( !onlineMgrScript.IsUpdatingGames() )
					{
						attemptingAutoLogin = false;
						transitionAway = true;
						onlineDesiredTransition = UIStage.MultiPlayerLobby;
						// transitionAway hands the work to UpdateTransitionAway, which calls
						// SetupAsynchMultiplayer once the buttons have shrunk.
						onlineMgrScript.ForceGameRefresh();
					}
				}
			}
			else if( !( parentScript.GetDisplayPopupDuration() > 27 ) )
			{
				if( onlineMgrScript.GetError() == OnlineMgrErrorCodes.ServerError )
				{
					onlineMgrScript.ClearError();
					attemptingAutoLogin = false;
					parentScript.DefinePopup( ( PopupMessageType.CONNECTION_FAILED ), null, ( PopupType.OKAY ), ( PopupSize.SMALL ) );
				}
				else if( onlineMgrScript.GetError() == OnlineMgrErrorCodes.InvalidPassword )
				{
					attemptingAutoLogin = false;
					onlineMgrScript.ClearError();
					// If the stored user name belongs to a GCLibPlugin account, the menu goes to
					// registration instead of showing the invalid-password popup.
					if( onlineMgrScript.GetUserNameHasGameCentre( ProfileManager.GetOnlineUserName() ) )
					{
						attemptingAutoLogin = false;
						onlineMgrScript.ClearError();
						parentScript.ClosePopup();
						transitionAway = true;
						onlineDesiredTransition = UIStage.MultiPlayerRegistration;
					}
					else
					{
						parentScript.DefinePopup( ( PopupMessageType.INVALID_PASSWORD ), null, ( PopupType.OKAY ), ( PopupSize.SMALL ) );
					}
				}
				else if( onlineMgrScript.GetError() == OnlineMgrErrorCodes.AccountDoesNotExist )
				{
					attemptingAutoLogin = false;
					onlineMgrScript.ClearError();
					parentScript.ClosePopup();
					transitionAway = true;
					onlineDesiredTransition = UIStage.MultiPlayerRegistration;
				}
				else if( onlineMgrScript.GetError() == OnlineMgrErrorCodes.AppVersionOutdated )
				{
					onlineMgrScript.ClearError();
					attemptingAutoLogin = false;
					// This YES_NO popup is answered in Update. Yes opens the purchase link, and
					// either answer closes it.
					parentScript.DefinePopup( ( PopupMessageType.APPLICATION_OUTDATED ), null, ( PopupType.YES_NO ), ( PopupSize.SMALL ) );
				}
				else if( onlineMgrScript.GetError() == OnlineMgrErrorCodes.ServerDownForMaintenance )
				{
					onlineMgrScript.ClearError();
					attemptingAutoLogin = false;
					parentScript.DefinePopup( ( PopupMessageType.SERVER_DOWN_MAINTENANCE ), null, ( PopupType.OKAY ), ( PopupSize.SMALL ) );
				}
			}
		}
	}
	
	/// <summary>
	/// Runs the leave animation every frame while transitionAway is set, then acts on clickedButton
	/// once every button is IDLE. The logo factor falls by transitionSpeedFennoroLogo per second.
	/// For example, at 6.0 and 60 fps it drops 0.1 per frame from 1.
	/// </summary>
	public virtual void UpdateTransitionAway()
	{
		int count = 0;
		int i = 0;
		transitionTimeFennoroLogo = ( transitionTimeFennoroLogo - ( transitionSpeedFennoroLogo * Time.deltaTime ) );
		if( !( transitionTimeFennoroLogo >= 1 ) )
		{
			fennoroLogoPostion.y = ( fennoroLogoStartPostion.y + ( ( fennoroLogoFinalPostion.y - fennoroLogoStartPostion.y ) * transitionTimeFennoroLogo ) );
		}
		for( i = 0; i < buttons.Length; i = ( i + 1 ) )
		{
			// Each button is marked as leaving, updated without input (false) and shrunk. A button
			// counts as done when its transition state returns to IDLE.
			buttons[ i ].SetTransitioningOut( true );
			buttons[ i ].Update( uiInput, false );
			buttons[ i ].PerformShrinkAnimation();
			if( buttons[ i ].m_transitionState == UIAnimationStates.IDLE )
			{
				count = ( count + 1 );
			}
		}
		// For ONLINE, the scene stays in place, with all buttons already IDLE, until the
		// registration target is set or the connection succeeds.
		if( count >= buttons.Length )
		{
			if( clickedButton == MainButtonIDs.CLASSIC )
			{
				taskMgrScript.SetLastClassicGameScore( 0 );
				taskMgrScript.SetLastClassicGameTime( 0.000000f );
				// EndScene destroys this component and clears the background, and must be called
				// before the parent sets up the next mode.
				EndScene();
				parentScript.SetupClassicMode();
				StatLog.LogStat( EStatItem.SELECTED_CLASSIC_MODE, 0 );
			}
			else if( clickedButton == MainButtonIDs.ARCADE )
			{
				taskMgrScript.SetLastArcadeGameScore( 0 );
				taskMgrScript.SetLastArcadeGameTime( 0.000000f );
				EndScene();
				parentScript.SetupArcadeMode();
				StatLog.LogStat( EStatItem.SELECTED_ARCADE_MODE, 0 );
			}
			else if( clickedButton == MainButtonIDs.PNP )
			{
				EndScene();
				parentScript.SetupPassNPlayMode();
			}
			else if( clickedButton == MainButtonIDs.ONLINE )
			{
				if( onlineDesiredTransition == UIStage.MultiPlayerRegistration )
				{
					EndScene();
					onlineDesiredTransition = UIStage.Idle;
					parentScript.NavigateToUIStage( UIStage.MultiPlayerRegistration );
				}
				else if( onlineMgrScript.GetSuccessfullyConneted() )
				{
					EndScene();
					onlineDesiredTransition = UIStage.Idle;
					parentScript.SetupAsynchMultiplayer();
				}
			}
			else if( clickedButton == MainButtonIDs.OPTIONS )
			{
				EndScene();
				parentScript.NavigateToUIStage( UIStage.GameOptions );
			}
			else if( clickedButton == MainButtonIDs.HIGHSCORES )
			{
				EndScene();
				parentScript.NavigateToUIStage( UIStage.LeaderBoardOptions );
			}
			else if( clickedButton == MainButtonIDs.QUIT )
			{
			}
		}
	}
	
	/// <summary>
	/// Handles menu input. A press or touch only updates each button's pressed look (Check with
	/// false). A release clears the flag and fires only the first button, in draw order, whose
	/// Check with true succeeds.
	/// </summary>
	public virtual IEnumerator UpdateProcessInput()
	{
		bool YesPopup = true;
		if( uiInput.m_pressed || uiInput.m_touching )
		{
			buttons[ 1 ].Check( uiInput.m_position, false );
			buttons[ 2 ].Check( uiInput.m_position, false );
			buttons[ 3 ].Check( uiInput.m_position, false );
			buttons[ 0 ].Check( uiInput.m_position, false );
			buttons[ 5 ].Check( uiInput.m_position, false );
			buttons[ 4 ].Check( uiInput.m_position, false );
			buttons[ 6 ].Check( uiInput.m_position, false );
			buttons[ 7 ].Check( uiInput.m_position, false );
		}
		else if( uiInput.m_released )
		{
			// The release flag is cleared first, so a single release triggers at most one button.
			uiInput.m_released = false;
			if( buttons[ 1 ].Check( uiInput.m_position, true ) )
			{
				transitionAway = true;
				clickedButton = MainButtonIDs.CLASSIC;
			}
			else if( buttons[ 2 ].Check( uiInput.m_position, true ) )
			{
				transitionAway = true;
				clickedButton = MainButtonIDs.ARCADE;
			}
			else if( buttons[ 3 ].Check( uiInput.m_position, true ) )
			{
				if( SysInfoLibPlugin.SI_AppIsDemo() )
				{
					parentScript.DefinePopup( ( PopupMessageType.FEATURE_NOT_ENABLED ), null, ( PopupType.OKAY ), ( PopupSize.SMALL ) );
				}
				else
				{
					transitionAway = true;
					clickedButton = MainButtonIDs.PNP;
				}
			}
			else if( buttons[ 0 ].Check( uiInput.m_position, true ) )
			{
				if( SysInfoLibPlugin.SI_AppIsDemo() )
				{
					parentScript.DefinePopup( ( PopupMessageType.FEATURE_NOT_ENABLED ), null, ( PopupType.OKAY ), ( PopupSize.SMALL ) );
				}
				else
				{
					// Online does not set transitionAway here. The menu stays until
					// UpdateAsynchLogic sees the login succeed or send the player to registration.
					clickedButton = MainButtonIDs.ONLINE;
					AttemptAutoLoginRegisterOnFail( true );
				}
			}
			else if( buttons[ 5 ].Check( uiInput.m_position, true ) )
			{
				if( SysInfoLibPlugin.SI_AppIsDemo() )
				{
					parentScript.DefinePopup( ( PopupMessageType.FEATURE_NOT_ENABLED ), null, ( PopupType.OKAY ), ( PopupSize.SMALL ) );
				}
				else
				{
					transitionAway = true;
					clickedButton = MainButtonIDs.OPTIONS;
					StatLog.LogStat( EStatItem.ACCESSED_OPTIONS, 0 );
				}
			}
			else if( buttons[ 4 ].Check( uiInput.m_position, true ) )
			{
				if( SysInfoLibPlugin.SI_AppIsDemo() )
				{
					parentScript.DefinePopup( ( PopupMessageType.FEATURE_NOT_ENABLED ), null, ( PopupType.OKAY ), ( PopupSize.SMALL ) );
				}
				else
				{
					transitionAway = true;
					clickedButton = MainButtonIDs.HIGHSCORES;
				}
			}
			else if( buttons[ 6 ].Check( uiInput.m_position, true ) )
			{
				if( taskMgrScript.UIScreenSize == ScreenSize.GAME_SCREEN_MAC )
				{
					Process.Start( "http://apps.example/gb/artist/moregames/id000000000" );
					// In full screen, the game first drops to a 1024x820 window. It waits one
					// frame so the new resolution is in effect before fonts are rebuilt, then
					// tears down and reopens the main menu.
					if( Screen.fullScreen == YesPopup )
					{
						Screen.SetResolution( 1024, 820, false );
						taskMgrScript.SetResolution();
						yield return null;
						taskMgrScript.SetupFonts();
						EndScene();
						taskMgrScript.TransitionToUI( UIStage.MainMenu );
					}
				}
				else
				{
					StatLog.LogStat( EStatItem.ACCESSED_CROSS_SELL, 0 );
					SocialLibPlugin.SL_AcknowledgeCrossSell();
					// On other platforms, the new-item count behind the bubble is acknowledged
					// before the cross-sell screen opens.
					SocialLibPlugin.SL_LaunchCrossSell();
				}
			}
			else if( buttons[ 7 ].Check( uiInput.m_position, true ) )
			{
				// Quit only asks here. The "yes" answer in Update sets transitionAway and QUIT.
				parentScript.DefinePopup( ( PopupMessageType.QUIT_ARE_YOU_SURE ), null, ( PopupType.YES_NO ), ( PopupSize.SMALL ) );
			}
		}
	}
	
	/// <summary>
	/// Advances the intro animation for the logo and every button, and returns true only when every
	/// button reports its animation complete. Update uses that result to time the first-run hint.
	/// </summary>
	public virtual bool UpdateButtonsAndAnimate()
	{
		// For example, starting at 0.1 with speed 6.0 at 60 fps, the factor grows 0.1 per frame.
		// It reaches 1 after 9 frames, and is then clamped so the logo settles exactly on the
		// final rect.
		transitionTimeFennoroLogo = ( transitionTimeFennoroLogo + ( transitionSpeedFennoroLogo * Time.deltaTime ) );
		if( !( transitionTimeFennoroLogo >= 1 ) )
		{
			fennoroLogoPostion.y = ( fennoroLogoStartPostion.y + ( ( fennoroLogoFinalPostion.y - fennoroLogoStartPostion.y ) * transitionTimeFennoroLogo ) );
		}
		else
		{
			transitionTimeFennoroLogo = 1;
			fennoroLogoPostion = fennoroLogoFinalPostion;
		}
		// The pulse set in SetupScreen stops as soon as either notification timer has run out.
		if( ( ProfileManager.GetRecentHighScoreNotificationTime() <= 0 ) || ( ProfileManager.GetRecentAchievementNotificationTime() <= 0 ) )
		{
			buttons[ 4 ].m_bPulse = false;
		}
		buttons[ 0 ].Update( uiInput, false ); // first update the button internal states
		buttons[ 0 ].PerformShakeAnimation(); // then update the animation
		buttons[ 2 ].Update( uiInput, false ); // first update the button internal states
		buttons[ 2 ].PerformShakeAnimation(); // then update the animation
		buttons[ 1 ].Update( uiInput, false ); // first update the button internal states
		buttons[ 1 ].PerformShakeAnimation(); // then update the animation
		buttons[ 3 ].Update( uiInput, false ); // first update the button internal states
		buttons[ 3 ].PerformShakeAnimation(); // then update the animation
		buttons[ 4 ].Update( uiInput, false ); // first update the button internal states
		buttons[ 4 ].PerformShakeAnimation(); // then update the animation
		buttons[ 5 ].Update( uiInput, false ); // first update the button internal states
		buttons[ 5 ].PerformShakeAnimation(); // then update the animation
		buttons[ 6 ].Update( uiInput, false ); // first update the button internal states
		buttons[ 6 ].PerformShakeAnimation(); // then update the animation
		buttons[ 7 ].Update( uiInput, false ); // first update the button internal states
		buttons[ 7 ].PerformShakeAnimation(); // then update the animation
		bool allButtonsComplete = true;
		for( int i = 0; i < buttons.Length; ++i ) // check if all buttons have finished their animation
		{
			if( !buttons[ i ].GetAnimationComplete() ) // if they all are in the IDLE state (meaning at their transitionRect positions) and stopped shaking
			{
				allButtonsComplete = false;
				break;
			}
		}
		return allButtonsComplete;
	}
	
	/// <summary>
	/// Nulls every texture field before UnloadUnusedAssets, so these textures are no longer
	/// referenced by this component. Unity's Destroy takes effect at the end of the frame, so the
	/// remaining lines still run.
	/// </summary>
	public virtual void EndScene()
	{
		fennoroLogoTexture = null;
		buttonClassic = null;
		buttonArcade = null;
		buttonOnline = null;
		buttonPnp = null;
		buttonSettings = null;
		buttonHiscores = null;
		buttonCrossSellMoreGames = null;
		bubbleEnd = null;
		bubbleMid = null;
		buttonQuit = null;
		Destroy( this );
		Resources.UnloadUnusedAssets();
		backgroundScript.SetBG( EBACKGROUND.eEMPTY );
	}
	
	/// <summary>
	/// Starts an online login and shows the connecting notice. The flags it sets are read by
	/// UpdateAsynchLogic (the result) and OnGUI (the connectivity check). Marking online as used
	/// also stops the hiscores pulse from being enabled on later visits.
	/// </summary>
	public virtual void AttemptAutoLoginRegisterOnFail( bool tryAutoGCLogin )
	{
		string hardwareID;  // for normal Apple platforms this would be the DeviceID
		attemptingAutoLogin = true;
		ProfileManager.SetUsedOnline( true );
		hardwareID = SysInfoLibPlugin.SI_GetHardwareID();
		parentScript.DefinePopup( ( PopupMessageType.CONNECTING_FENNORO_ONLINE ), null, ( PopupType.NOTICE ), ( PopupSize.SMALL ) );
		// A GCLibPlugin-based name ("gc_" plus the local player alias, with a null email) is used
		// only when requested, supported, no user name is stored, and the local player is
		// authenticated and loaded.
		if( tryAutoGCLogin && ( GCLibPlugin.GCLib_CheckSupported() == 1 ) && ( ( ProfileManager.GetOnlineUserName() == ( string )null ) || ProfileManager.GetOnlineUserName() == string.Empty ) && ( GCLibPlugin.GCLib_IsAuthenticated() == 1 && GCLibPlugin.GCLib_IsLocalPlayerLoaded() == 1 ) )
		{
			ProfileManager.SetOnlineUserName( ( "gc_" + GCLibPlugin.GCLib_GetLocalPlayerAlias() ) );
			ProfileManager.SetOnlineEmail( ( string )null );
		}
		checkInternetConnection = true;
		checkInternetCounter = 2;
		noInternetConnectionAvailable = false;
		parentScript.DefinePopup( ( PopupMessageType.CONNECTING_FENNORO_ONLINE ), null, ( PopupType.NOTICE ), ( PopupSize.SMALL ) );
		// The connection coroutine runs on the online manager's GameObject, so it is not stopped
		// when EndScene destroys this component.
		onlineMgrScript.StartCoroutine( onlineMgrScript.ConnectToServer( ProfileManager.GetOnlineUserName(), ProfileManager.GetOnlineEmail(), hardwareID ) );
	}
	
	/// <summary>
	/// Receives the random-opponent check started from Update. The suggestion popup appears only
	/// when an opponent was found with no error. The error is cleared in every case, so the next
	/// check starts clean.
	/// </summary>
	public virtual void OnlineCheckRandomOpponentAvailableCallback( bool opponentFound )
	{
		if( onlineMgrScript.GetError() == OnlineMgrErrorCodes.None )
		{
			if( opponentFound )
			{
				parentScript.DefinePopup( ( PopupMessageType.SUGGESTION_TRY_ONLINE_MODE ), null, ( PopupType.YES_NO ), ( PopupSize.SMALL ) );
			}
		}
		else if( ( onlineMgrScript.GetError() == OnlineMgrErrorCodes.RandomMatchNotFound ) || ( onlineMgrScript.GetError() == OnlineMgrErrorCodes.UserMaxNumberGamesReached ) )
		{
		}
		onlineMgrScript.ClearError();
	}
	
	public virtual void Main()
	{
	}
}
