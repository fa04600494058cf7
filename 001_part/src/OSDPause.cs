/*
 * Runs the pause menu. Awake looks up its collaborators by object name and builds up to four image
 * buttons, Continue, Restart, Tutorial and Quit, choosing which exist from the game mode; the
 * static eleStatus array, indexed the same way, marks which are live. Show and Hide toggle those
 * images and the paper background and enable or disable the component, so Update runs only while
 * shown. Update fires a button when a touch presses and releases on the same live element. Quit is
 * split over two frames through quitFlag, and TurnOff ends by destroying the component.
 */
using UnityEngine;
using System;

[Serializable]
public class OSDPause : MonoBehaviour
{
    public TaskManagerScript taskMgrScript;
    public ArcadeScript arcadeScript;
    public OnlineMultiplayerManagerScript onlineMgrScript;
    public GameFlow gameFlow;
    public TowerSetUp towerSetUpScript;
    public InputMgr inpMgr;
    /// <summary>
    /// The layer on which every pause image is created.
    /// </summary>
    public static int OSDLayer = 9;

    /// <summary>
    /// Static, so every instance shares the camera used for hit tests; each Awake sets it again.
    /// </summary>
    public static Camera OSDCam;
    public OSD_ImageElement[] PauseOSDImageEles;
    public Texture2D[] pauseMenuImage;
    public static OSDElements OSDEle;
    /// <summary>
    /// Set by a Quit press; the next Update performs the exit and then destroys this component.
    /// </summary>
    public bool quitFlag;

    /// <summary>
    /// The element under the touch at press time, as returned by CheckTouchText (-1 for none); it
    /// persists until the next press.
    /// </summary>
    public int iTouchEle;
    /// <summary>
    /// The element under the touch at release; a button fires only when it equals iTouchEle.
    /// </summary>
    public int iReleasedEle;

    /// <summary>
    /// Static, so all instances share it and each Awake overwrites it; index order must match
    /// PauseOSDImageEles, pauseMenuImage and the switch in Update.
    /// </summary>
    static bool[] eleStatus = {true,true,true,true};    // Continue,Restart,Tutorial,Quit

    public virtual void Awake()
    {
        int i;
        int width;
        bool mac;
        // The scene needs objects named ApplicationController, GameControlObj and OSDCamera; if
        // Find returns null, the GetComponent call throws.
        taskMgrScript = (TaskManagerScript)GameObject.Find( "ApplicationController").GetComponent( typeof(TaskManagerScript ) );
        onlineMgrScript = (OnlineMultiplayerManagerScript)GameObject.Find( "ApplicationController").GetComponent( typeof(OnlineMultiplayerManagerScript ) );
        gameFlow = (GameFlow)GameObject.Find( "GameControlObj" ).GetComponent( typeof(GameFlow ) );
        towerSetUpScript = (TowerSetUp)GameObject.Find( "GameControlObj" ).GetComponent( typeof(TowerSetUp ) );
        inpMgr = (InputMgr)GameObject.Find( "GameControlObj" ).GetComponent( typeof(InputMgr ) );
        arcadeScript = (ArcadeScript)GameObject.Find( "GameControlObj" ).GetComponent( typeof(ArcadeScript ) );

        OSDCam = (Camera)GameObject.Find("OSDCamera").GetComponent(typeof(Camera));
        OSDEle = (OSDElements)GameObject.Find("OSDCamera").GetComponent(typeof(OSDElements));

        // In the GAME_SCREEN_MAC layout, buttons are centered by OSD_GetMacCenteredPosX from the
        // texture width; other layouts use fixed x values.
        mac = (taskMgrScript.UIScreenSize == ScreenSize.GAME_SCREEN_MAC);

        pauseMenuImage = new Texture2D[4];
        PauseOSDImageEles = new OSD_ImageElement[4];

        // Slots for buttons the mode doesn't use stay null, which is why Show, Hide and
        // CheckTouchText check for null.
        for( i=0; i<PauseOSDImageEles.Length; ++i )
        PauseOSDImageEles[i] = null;

        if( taskMgrScript.GetGameModeOnlineMultiplayer() )
        {
            // Online play offers only Continue and Quit, leaving slots 1 and 2 empty.
            eleStatus[0] = true;      // Continue
            eleStatus[1] = false; // Restart
            eleStatus[2] = false;  // Tutorial
            eleStatus[3] = true;  // Quit

            pauseMenuImage[0] = (Texture2D)Resources.Load("Textures/Continue");
            pauseMenuImage[3] = (Texture2D)Resources.Load("Textures/Quit");

            // create our elements
            PauseOSDImageEles[0] = OSDMeshUtils.CreateImage(pauseMenuImage[0], OSDLayer, TaskManagerScript.uiScaleFactor);
            PauseOSDImageEles[3] = OSDMeshUtils.CreateImage(pauseMenuImage[3], OSDLayer, TaskManagerScript.uiScaleFactor);

            // position image in 320 x 480 space
            width = (int)( !mac ? 115 : OSDEle.OSD_GetMacCenteredPosX(pauseMenuImage[0].width));
            // x and y are pixels in 320x480 space that FontCoord turns into 0..1; e.g. (115,292,5)
            // becomes about (0.359,0.608,5).
            PauseOSDImageEles[0].go.transform.position = OSDMeshUtils.FontCoord(new Vector3(width , 292, 5 ));
            width = (int)( !mac ? 140 : OSDEle.OSD_GetMacCenteredPosX(pauseMenuImage[3].width));
            PauseOSDImageEles[3].go.transform.position = OSDMeshUtils.FontCoord(new Vector3(width , 232, 5 ));
        }
        else if( taskMgrScript.GetGameModePassNPlay() )
        {
            // Pass-and-play shows Continue, Restart and Quit at y 312, 252 and 202, with no
            // Tutorial.
            eleStatus[0] = true;      // Continue
            eleStatus[1] = true; // Restart
            eleStatus[2] = false;  // Tutorial
            eleStatus[3] = true;  // Quit

            pauseMenuImage[0] = (Texture2D)Resources.Load("Textures/Continue");
            pauseMenuImage[1] = (Texture2D)Resources.Load("Textures/Restart");
            pauseMenuImage[3] = (Texture2D)Resources.Load("Textures/Quit");

            // create our elements
            PauseOSDImageEles[0] = OSDMeshUtils.CreateImage(pauseMenuImage[0], OSDLayer, TaskManagerScript.uiScaleFactor);
            PauseOSDImageEles[1] = OSDMeshUtils.CreateImage(pauseMenuImage[1], OSDLayer, TaskManagerScript.uiScaleFactor);
            PauseOSDImageEles[3] = OSDMeshUtils.CreateImage(pauseMenuImage[3], OSDLayer, TaskManagerScript.uiScaleFactor);

            // position image in 320 x 480 space
            width = (int)( !mac ? 115 : OSDEle.OSD_GetMacCenteredPosX(pauseMenuImage[0].width));
            PauseOSDImageEles[0].go.transform.position = OSDMeshUtils.FontCoord(new Vector3(width , 312, 5 ));
            width = (int)( !mac ? 125 : OSDEle.OSD_GetMacCenteredPosX(pauseMenuImage[1].width));
            PauseOSDImageEles[1].go.transform.position = OSDMeshUtils.FontCoord(new Vector3(width , 252, 5 ));
            width = (int)( !mac ? 140 : OSDEle.OSD_GetMacCenteredPosX(pauseMenuImage[3].width));
            PauseOSDImageEles[3].go.transform.position = OSDMeshUtils.FontCoord(new Vector3(width , 202, 5 ));
        }
        else
        {
            // Any other mode shows all four buttons, from y 332 down to 192.
            eleStatus[0] = true;      // Continue
            eleStatus[1] = true; // Restart
            eleStatus[2] = true;  // Tutorial
            eleStatus[3] = true;  // Quit

            pauseMenuImage[0] = (Texture2D)Resources.Load("Textures/Continue");
            pauseMenuImage[1] = (Texture2D)Resources.Load("Textures/Restart");
            pauseMenuImage[2] = (Texture2D)Resources.Load("Textures/Tutorial");
            pauseMenuImage[3] = (Texture2D)Resources.Load("Textures/Quit");

            // create our elements
            PauseOSDImageEles[0] = OSDMeshUtils.CreateImage(pauseMenuImage[0], OSDLayer, TaskManagerScript.uiScaleFactor);
            PauseOSDImageEles[1] = OSDMeshUtils.CreateImage(pauseMenuImage[1], OSDLayer, TaskManagerScript.uiScaleFactor);
            PauseOSDImageEles[2] = OSDMeshUtils.CreateImage(pauseMenuImage[2], OSDLayer, TaskManagerScript.uiScaleFactor);
            PauseOSDImageEles[3] = OSDMeshUtils.CreateImage(pauseMenuImage[3], OSDLayer, TaskManagerScript.uiScaleFactor);

            // position image in 320 x 480 space
            width = (int)( !mac ? 115 : OSDEle.OSD_GetMacCenteredPosX(pauseMenuImage[0].width));
            PauseOSDImageEles[0].go.transform.position = OSDMeshUtils.FontCoord(new Vector3(width , 332, 5 ));
            width = (int)( !mac ? 125 : OSDEle.OSD_GetMacCenteredPosX(pauseMenuImage[1].width));
            PauseOSDImageEles[1].go.transform.position = OSDMeshUtils.FontCoord(new Vector3(width , 282, 5 ));
            width = (int)( !mac ? 117 : OSDEle.OSD_GetMacCenteredPosX(pauseMenuImage[2].width));
            PauseOSDImageEles[2].go.transform.position = OSDMeshUtils.FontCoord(new Vector3(width , 235, 5 ));
            width = (int)( !mac ? 140 : OSDEle.OSD_GetMacCenteredPosX(pauseMenuImage[3].width));
            PauseOSDImageEles[3].go.transform.position = OSDMeshUtils.FontCoord(new Vector3(width , 192, 5 ));

        }

        // Cleared so a new menu starts with no pending quit.
        quitFlag = false;
    }

    public virtual int CheckTouchText( Vector3 pos )
    {
        int iHitEle = -1;

        // Every slot is scanned, and disabled or null slots are skipped; where hit areas overlap
        // the higher index wins, and -1 is returned when nothing is hit.
        for( int i = 0; i < eleStatus.Length; i++ )
        {
            if( !eleStatus[i] )
            {
                continue;
            }

            if( PauseOSDImageEles[i] != null && PauseOSDImageEles[i].guiTexture.HitTest(pos, OSDCam) )
                iHitEle = i;
        }
        return iHitEle;
    }

    public virtual void Update()
    {
        // Read every frame, but only used on a press or a release.
        Vector3 pos = inpMgr.InpMgr_GetTouchPos(0);

        // The quit transition runs one frame after the Quit press, once Fennoro_Shutdown has already
        // run in that frame.
        if( quitFlag )
        {
            // Unpauses before TurnOff destroys this component; online mode leaves the match and
            // goes back to the previous UI, and other modes go to the main menu.
            gameFlow.ResumeFromPaused();
            this.TurnOff();
            if( taskMgrScript.GetGameModeOnlineMultiplayer() )
            {
                onlineMgrScript.QuitGame();
                taskMgrScript.TransitionBackUI();
            }
            else
                taskMgrScript.TransitionUIMainMenu();
        }
        else
        {
            // Press and release are checked independently, so a tap that starts and ends in one
            // frame still works.
            if( inpMgr.InpMgr_GetTouchPressed(0) )
                iTouchEle = CheckTouchText( pos );

            if( inpMgr.InpMgr_GetTouchReleased(0) )
            {
                iReleasedEle = CheckTouchText( pos );
                // A drag from one button to another, or a release off all buttons, does nothing.
                if( iTouchEle == iReleasedEle && iReleasedEle != -1 )
                {
                    switch( iReleasedEle )
                    {
                        case 0:	// Continue
                            gameFlow.ResumeFromPaused();
                            // Each button stops any current click sound and then plays it again.
                            AudioManager.StopSoundEffect( (int)SoundEffectsIDs.CLICK );
                            AudioManager.Play( AudioTag.SOUNDFX, (int)SoundEffectsIDs.CLICK, 1, 1, false );
                            inpMgr.InpMgr_TouchClearPressedReleased(0);
                            break;
                        case 1:	// Restart
                        case 2:
                            StatLog.LogStat(EStatItem.RESTART_GAME, 0);
                            AudioManager.StopSoundEffect((int)SoundEffectsIDs.CLICK);
                            AudioManager.Play( AudioTag.SOUNDFX, (int)SoundEffectsIDs.CLICK, 1, 1, false );
                            gameFlow.ResumeFromPaused();
                            // Tutorial shares the restart path but first clears the profile's
                            // completed-tutorial and seen-caution flags.
                            if( iReleasedEle == 2 )  // restart tutorial
                            {
                                ProfileManager.SetCompletedTutorial( false );
                                ProfileManager.SetSeenCautionLink( false );

                            }

                            // Arcade restarts through ArcadeScript, while other modes reset the
                            // tower and the shared game timer; both then re-enter the intro phase.
                            if( taskMgrScript.GetGameModeArcade() )
                            {
                                arcadeScript.RestartGame();
                                gameFlow.SetGamePhase_Intro();
                            }
                            else
                            {
                                towerSetUpScript.ResetTower();
                                GameFlow.gameTimer.Reset();
                                gameFlow.SetGamePhase_Intro();
                            }

                            inpMgr.InpMgr_TouchClearPressedReleased(0);
                            break;
                        case 3:	// Quit
                            AudioManager.StopSoundEffect( (int)SoundEffectsIDs.CLICK );
                            AudioManager.Play( AudioTag.SOUNDFX, (int)SoundEffectsIDs.CLICK, 1, 1, false );
                            // Shutdown runs now, but the screen change waits for the quitFlag
                            // branch at the top of the next Update.
                            gameFlow.Fennoro_Shutdown();
                            if( taskMgrScript.GetGameModeArcade() )
                                arcadeScript.QuitGame();
                            quitFlag = true;
                            inpMgr.InpMgr_TouchClearPressedReleased(0);
                            break;
                        default:
                            break;
                    }
                }
            }
        }
    }

    public virtual void Hide()
    {
        int i;

        // Images are deactivated rather than destroyed, so Show can bring them back; disabling the
        // component stops Update from reading touches.
        for( i=0; i<PauseOSDImageEles.Length; i++)
        {
            if( PauseOSDImageEles[i] != null )
                PauseOSDImageEles[i].go.active = false;
        }

        OSDEle.OSDPaper_Hide();
        this.enabled = false;
    }

    public virtual void Show()
    {
        int i;
        float posX;

        // The paper's x depends on the screen: 32 for GAME_SCREEN_IPAD, centered on paperTop's
        // width for GAME_SCREEN_MAC, and 10 otherwise.
        if( taskMgrScript.UIScreenSize == ScreenSize.GAME_SCREEN_IPAD )
            posX = 32;
        else if( taskMgrScript.UIScreenSize == ScreenSize.GAME_SCREEN_MAC )
            posX = OSDEle.OSD_GetMacCenteredPosX(taskMgrScript.paperTop.width);
        else
            posX = 10;

        // Any on-screen message is hidden before the buttons and the paper are shown.
        OSDEle.OSDMessage_Hide();
        for( i=0; i<PauseOSDImageEles.Length; i++)
        {
            if( PauseOSDImageEles[i] != null )
                PauseOSDImageEles[i].go.active = true;
        }
        OSDEle.OSDPaper_Set( new Vector3(posX, 300, 3), EPAPERLENGTH.eONE, false );
        this.enabled = true;
    }

    public virtual void TurnOff()
    {
        // Hide already disables the component; Destroy removes only this component, at the end of
        // the frame, so the image objects remain inactive.
        Hide();
        this.enabled = false;
        Destroy(this);
    }

}
