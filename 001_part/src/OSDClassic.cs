/*
 * Draws and drives the in-game heads-up display for the classic tower mode. One 15-quad mesh holds
 * the height, clock, gyro, brick, score-digit, settling, replay-hint and button icons, while
 * separate text and image elements carry the time, names, messages and popups. Awake looks up its
 * collaborators by object name, builds every element and places it once; Update then draws the
 * mesh each frame, turns touches on quads into pause, camera, gyro or friend-tower actions, and,
 * in pass-and-play and online games, drives the status display from the game phase. Online games
 * add a connection-error popup, a sending dialog, a ready banner and a smiley/chat messenger, and
 * outgoing and incoming messages share the online manager's current-game message field. Quads are
 * shown and hidden only through QuadFlipX, eleStatus records each quad's current state, and the
 * code calls SubmitMesh after changing quads.
 */
using UnityEngine;
using Boo.Lang.Runtime;
using UnityScript.Lang;

/// <summary>
/// GUI Implementation of the Classic game's HUD.
/// </summary>
[System.Serializable]
public class OSDClassic : MonoBehaviour
{
    /// <summary>
    /// Filled in Awake from the "ApplicationController" object; Awake also reads it at once for
    /// screen size and game mode, so that object must exist before this component wakes.
    /// </summary>
    public TaskManagerScript taskMgrScript;                     // main UI/task script
    /// <summary>
    /// Looked up only in online games, so it stays null in other modes; it is read from the
    /// online-mode code in Update, OnGUI and the messenger.
    /// </summary>
    public OnlineMultiplayerManagerScript onlineMgrScript;      // online multiplayer manager
    public GameFlow gameFlow;                                   // main game phase script
    public TowerSetUp towerSetUpScript;                         // Tower setup script
    public InputMgr inpMgr;                                     // single point to handle input
    public GameTimer gameTimer;                                 // timer for game
    public GyroCam gyroCam;                                     // handle gyro
    /// <summary>
    /// Static, so the most recently awakened instance sets it; it is the camera for
    /// Graphics.DrawMesh and for every GUITexture hit test on buttons and messenger icons.
    /// </summary>
    public static Camera OSDCam;                                // OSD camera, for checking point collision
    /// <summary>
    /// Awake fills its quads by index: 0 height, 1 clock (a tap pauses), 2 gyro, 3 to 5 bricks, 6
    /// and 7 score digits, 8 to 11 settling indicator, 12 replay hint, 13 take-picture, 14 the
    /// online-mode button.
    /// </summary>
    public OSD_Mesh mesh;                                       // main element to store elements used in OSDClassic
    public OSD_TextElement scoreOSDTime;                        // to display time
    public OSD_TextElement playerName;                          // set this to get platform id or username
    public OSD_TextElement gameMsg;                             // to display game messages
    public OSD_TextElement serverErrorMessage;                  // error message for online multiplayer
    public OSD_TextElement sendingOSDText;                      // sending message for online multiplayer
    public OSD_TextElement xpOSDText;                           // to display game xp
    /// <summary>
    /// One visible flag per quad index. HideElement and ShowElement flip a quad only when this flag
    /// disagrees with the request, so the flags must match the mesh's real state, or a call hides a
    /// visible quad or shows a hidden one. Update also reads entry 2 for the gyro red-out, entry 8
    /// for the settling animation and entry 12 for the replay-hint pulse and message handling.
    /// </summary>
    private bool[] eleStatus = new bool[] { true, true, true, true, true, true, false, false, true, true, true, true, true, true, true, false }; // flag status of elements
    /// <summary>
    /// Static like OSDCam; this instance supplies fonts, the mesh material, the paper popup, Mac
    /// centering and the caution update, while the static OSDElements.eles table supplies each
    /// quad's source.
    /// </summary>
    public static OSDElements OSDEle;                           // for pool of images
    // in game stats
    public int score;                                           // Classic Score
    /// <summary>
    /// Whole seconds last written to the clock text. Starting it at -10 makes the first frame with
    /// a non-negative second count differ from it, so the clock text is written at once.
    /// </summary>
    public int timeCached;                                      // cache seconds elapsed
    // positioning 
    public float fScreenXPosShiftFactor;                // Factor by X position shift for wide screen
    // settling indicator
    public int iNameMode;                                       // currently displaying mode, 0-blank, 1&2 turn infos
    public int iStatusMode;                                     // currently displaying status, 0-blank, 1, 2, turn infos 3-settling, 4-win, 5-lose
    public float  fSettlingIndicatorBaseXValue;                 // base X value, used in calculation for each element
    /// <summary>
    /// Three phases, one per settling brick. Awake seeds them at random so the bricks sway out of
    /// step, and Update advances and wraps them.
    /// </summary>
    public float[] fSettlingIndicatorMoveValues;                // movement values, must always be 0~2pi (in rad)
    // replay move hint/ready text
    public Vector2 vReplayTextPos;                              // Position of replay text, used for throbing hint replay move
    public float fReplayTextThrobFactor;
    // error popup and blank dialog popup
    public bool displayConnectionErrorPopup;                    // currently displaying connection error popup (for online only)
    /// <summary>
    /// Grows by 0.05 each frame while the sending dialog is open and wraps at 4; its whole part is
    /// the number of dots after "Sending".
    /// </summary>
    public float fSendingTimer;                                 // Sending dialog timer
    public bool bSendingDialogOpen;                             // currently displaying sending dialog (for retracting settling indicator)
    public OSD_ImageElement[] OnlineOSDButtons;                 // buttons array
    public Texture2D[] OnlineOSDButtonsImage;                   // buttons image array
    // online ready timer
    public Texture2D readyTex;
    /// <summary>
    /// Time left to show the ready banner. Awake sets it to 2 when resuming a game that already has
    /// moves and did not end in a collapse, and Update counts it down.
    /// </summary>
    public float fReadyTimer;
	public OSD_ImageElement readyElement;

    // in-game messenger
    public OSD_TextElement pMessengerSmileyTitleText;           // Title of smiley choice list
    public OSD_TextElement pMessengerChatTitleText;             // Title of chat choice list
    /// <summary>
    /// Sizes the smiley arrays, bounds the received "ICON:" index and drives every smiley loop;
    /// iMessengerSmileyDispY is derived from it once, in the constructor.
    /// </summary>
    public int iMessengerSmileyCount = 6;                       // amount of smileys available
    /// <summary>
    /// Columns in the smiley grid; with the default 6 smileys and 3 columns the grid has 2 rows.
    /// </summary>
    public int iMessengerSmileyDispX = 3;
    /// <summary>
    /// Rows in the smiley grid, found by integer division (6 / 3 = 2). The layout loop in
    /// StartMessenger positions only rows × columns smileys.
    /// </summary>
    public int iMessengerSmileyDispY;
    public bool bMessengerEnabled;                              // flag for messenger enabled or disabled
    public Texture2D[] pMessengerSmileyImages;                  // smiley textures, used to display list
    public OSD_ImageElement[] pMessengerSmileyElements;         // the OSDelement, separated from smiley image for easy accesss
    public Texture2D pMessengerChatImage;                       // texture of the chat button
    public OSD_ImageElement pMessengerChatElement;              // the OSDelement, separated from smiley image for easy accesss
    public Texture2D pMessengerSkipImage;                       // texture of the sipped button
    public OSD_ImageElement pMessengerSkipElement;              // the OSDelement, separated from smiley image for easy accesss
    /// <summary>
    /// Page rectangle of the smiley grid in UI coordinates. StartMessenger computes it when it
    /// first builds the elements, and UpdateMessenger uses it to map a tap to a grid cell.
    /// </summary>
    public Rect rSmileyPageRect;                           // pixelinset of page of smileys
    public string pMessengerPlaceHolderText = "Type a message..";  // initial text for the textfield
    /// <summary>
    /// OnGUI shows it in the messenger box, strips line breaks from it on each pass, and clears it
    /// whenever the messenger is closed.
    /// </summary>
    public string pMessengerText;                               // current entered text

    public Texture2D pMessengerSmileyReceivedImage;             // smiley received by opponent
    public OSD_ImageElement pMessengerSmileyReceivedElement;    // smiley received by opponent
    /// <summary>
    /// Created in Awake only for online games, like the other messenger texts.
    /// </summary>
    public OSD_TextElement pMessengerChatReceivedElement;       // message received by opponent

    // multifunctional touch index variables
    public int iTouchEle;
    public int iReleasedEle;

    /// <summary>
    /// iMessengerSmileyDispY is computed here once from the count and column fields as they stand
    /// at construction; it is not recomputed later.
    /// </summary>
    public OSDClassic()
    {
        iMessengerSmileyDispY = iMessengerSmileyCount / iMessengerSmileyDispX;
    }

    /// <summary>
    /// Layer given to every created text and image element and to Graphics.DrawMesh, so the whole
    /// HUD renders through the OSD camera on one layer.
    /// </summary>
    public static int OSDLayer = 9;
    /// <summary>
    /// Shows the score as two digits by picking quad sources from OSDElements.eles, starting at 26
    /// and indexed by digit value. For score 37, e is 3 and f is 7, so quad 6 gets eles[29] and
    /// quad 7 gets eles[33]; the mesh is then submitted at once.
    /// </summary>
    public virtual void SetScore()
    {
        int e;
        int f;
        // e holds the tens digit and f the ones digit, the remainder after removing e tens.
        e = score / 10;
        f = score - (e * 10);
        OSDMeshUtils.SetQuad(mesh, 6, OSDElements.eles[26+e]);
        OSDMeshUtils.SetQuad(mesh, 7, OSDElements.eles[26+f]);
        OSDMeshUtils.SubmitMesh(mesh);
    }

    /// <summary>
    /// Looks up collaborators, creates the text elements (the online-only ones just in online mode)
    /// and applies fonts. It then fills and positions the quads, hides those that don't apply to
    /// the mode or platform, and submits the mesh once at the end. The OSDCamera lookup comes after
    /// the texts are created but before fonts are applied, because applying fonts needs OSDEle.
    /// </summary>
    public virtual void Awake()
    {
        int i;
        taskMgrScript = (TaskManagerScript)GameObject.Find("ApplicationController").GetComponent(typeof(TaskManagerScript));
        gameFlow = (GameFlow)GameObject.Find("GameControlObj").GetComponent(typeof(GameFlow));
        towerSetUpScript = (TowerSetUp)GameObject.Find("GameControlObj").GetComponent(typeof(TowerSetUp));
        inpMgr = (InputMgr)GameObject.Find("GameControlObj").GetComponent(typeof(InputMgr));
        gameTimer = (GameTimer)GameObject.Find("GameControlObj").GetComponent(typeof(GameTimer));
        gyroCam = (GyroCam)Camera.main.GetComponent(typeof(GyroCam));
		// In a Mac layout several elements are centered or anchored differently instead of using
		// fixed x positions; this flag picks between the two throughout Awake.
		bool isMacOSX = (taskMgrScript.UIScreenSize == ScreenSize.GAME_SCREEN_MAC);
        if (taskMgrScript.UIScreenSize == ScreenSize.GAME_SCREEN_IPAD)
        	fScreenXPosShiftFactor = 0;
        else
        	fScreenXPosShiftFactor = 0;
        // text items
        this.scoreOSDTime = OSDMeshUtils.CreateText("TIME", OSDLayer);
        this.playerName = OSDMeshUtils.CreateText("PNAME", OSDLayer);
        // Starts blank; in online games Update later writes the turn text here whenever the name
        // mode changes.
        SetPNPName(string.Empty);
        // messenger text elements
        if (taskMgrScript.GetGameModeOnlineMultiplayer())
        {
            this.sendingOSDText = OSDMeshUtils.CreateText("Sending...", OSDLayer);
            this.xpOSDText = OSDMeshUtils.CreateText("XpOSD", OSDLayer);
            this.gameMsg = OSDMeshUtils.CreateText(string.Empty, OSDLayer);
            this.serverErrorMessage = OSDMeshUtils.CreateText("Connection to server lost.\nRetry to Connect?", OSDLayer);
            pMessengerSmileyTitleText = OSDMeshUtils.CreateText("Send a Smiley!", OSDLayer);
            pMessengerChatTitleText = OSDMeshUtils.CreateText("or Send a Message!", OSDLayer);
            pMessengerChatReceivedElement = OSDMeshUtils.CreateText("MESSAGE", OSDLayer);
            // Every online text is created, but only the xp text and the game message start
            // visible; the others are turned on by their own dialogs.
            sendingOSDText.go.active = false;
            xpOSDText.go.active = true;
            gameMsg.go.active = true;
            serverErrorMessage.go.active = false;
            pMessengerSmileyTitleText.go.active = false;
            pMessengerChatTitleText.go.active = false;
            pMessengerChatReceivedElement.go.active = false;
        }
        // get manager
        OSDCam = (Camera)GameObject.Find("OSDCamera").GetComponent(typeof(Camera));
        OSDEle = (OSDElements)GameObject.Find("OSDCamera").GetComponent(typeof(OSDElements));
        // fonts
        OSDEle.OSD_TextApplyFont(scoreOSDTime);
        OSDEle.OSD_TextApplyFont(playerName);
        if (taskMgrScript.GetGameModeOnlineMultiplayer())
        {
            OSDEle.OSD_TextApplyFont(this.sendingOSDText);
            OSDEle.OSD_TextApplyFont(this.xpOSDText);
            OSDEle.OSD_TextApplyFont(this.gameMsg);
            OSDEle.OSD_TextApplyFont(this.serverErrorMessage);
            OSDEle.OSD_TextApplyFont(this.pMessengerSmileyTitleText);
            OSDEle.OSD_TextApplyFont(this.pMessengerChatTitleText);
            OSDEle.OSD_TextApplyFont(this.pMessengerChatReceivedElement);
		}
        // back element
        mesh = OSDMeshUtils.CreateMesh(15, OSDEle.material);
        OSDMeshUtils.SetQuad(mesh, 0, OSDElements.eles[(int)EHE.eHeight]);
        OSDMeshUtils.SetQuad(mesh, 1, OSDElements.eles[(int)EHE.eClockClassic]);
		// The gyro quad's source follows the saved profile setting, but it is positioned below
		// with the gyro-off size in both cases.
		if (ProfileManager.GetUseGyroCamera())
        	OSDMeshUtils.SetQuad(mesh, 2, OSDElements.eles[8]);
		else 
        	OSDMeshUtils.SetQuad(mesh, 2, OSDElements.eles[(int)EHE.eGyroOff]);
		// Quads 8 to 10 reuse the three brick sources of quads 3 to 5 to form the settling
		// indicator, with quad 11 as its label; they are filled only in pass-and-play and online
		// games.
		if (taskMgrScript.GetGameModeOnlineMultiplayer() || taskMgrScript.GetGameModePassNPlay())
        {   // xp
            OSDMeshUtils.SetQuad(mesh, 8, OSDElements.eles[(int)EHE.eBrickBottom]);
            OSDMeshUtils.SetQuad(mesh, 9, OSDElements.eles[(int)EHE.eBrickMid]);
            OSDMeshUtils.SetQuad(mesh, 10, OSDElements.eles[(int)EHE.eBrickTop]);
            OSDMeshUtils.SetQuad(mesh, 11, OSDElements.eles[(int)EHE.eSettlingText]);
        }
        OSDMeshUtils.SetQuad(mesh, 3, OSDElements.eles[(int)EHE.eBrickBottom]);
        OSDMeshUtils.SetQuad(mesh, 4, OSDElements.eles[(int)EHE.eBrickMid]);
        OSDMeshUtils.SetQuad(mesh, 5, OSDElements.eles[(int)EHE.eBrickTop]);
        // Starting digit sources for the score quads; SetScore replaces them once the tower height
        // changes.
        OSDMeshUtils.SetQuad(mesh, 6, OSDElements.eles[27]);
        OSDMeshUtils.SetQuad(mesh, 7, OSDElements.eles[34]);
        // Online games put the online button in quad 14 and hide 13; other modes use 13 for taking
        // a picture and hide 14 further down.
        if (taskMgrScript.GetGameModeOnlineMultiplayer())
            OSDMeshUtils.SetQuad(mesh, 14, OSDElements.eles[(int)EHE.ePig]); // online button
        else
            OSDMeshUtils.SetQuad(mesh, 13, OSDElements.eles[(int)EHE.eTakePicture]); // take pic button
        OSDMeshUtils.SetQuad(mesh, 12, OSDElements.eles[(int)EHE.eReplayText]); // hint, and replay hint
        //
        Vector3 vEleSize;
        // Each placement passes an anchor point minus the element size. For the height quad of
        // size (w, h), the anchor (w, 480) becomes (0, 480 - h), which puts the quad against x 0
        // and under y 480; fScreenXPosShiftFactor is 0 in both screen branches, so it shifts
        // nothing.
        vEleSize = OSDElements.ODSEle_GetSize(EHE.eHeight);
        OSDMeshUtils.SetQuadRectLeft(mesh, 0, new Vector3(vEleSize.x-(fScreenXPosShiftFactor), 480, 5) - vEleSize, vEleSize);
        vEleSize = OSDElements.ODSEle_GetSize(EHE.eClockClassic);
        OSDMeshUtils.SetQuadRectRight(mesh, 1, new Vector3(320 + fScreenXPosShiftFactor, 480, 5) - vEleSize, vEleSize);
        vEleSize = OSDElements.ODSEle_GetSize(EHE.eGyroOff);
        OSDMeshUtils.SetQuadRectRight(mesh, 2, new Vector3(315 + fScreenXPosShiftFactor, 45, 5) - vEleSize, vEleSize);
        vEleSize = OSDElements.ODSEle_GetSize(EHE.eBrickBottom);
        // The three brick anchors step 8 up and 2 left per row: (76, 464), (74, 472), (72, 480).
        OSDMeshUtils.SetQuadRectLeft(mesh, 3, new Vector3(76- (fScreenXPosShiftFactor), 464, 5) - vEleSize, vEleSize);
        vEleSize = OSDElements.ODSEle_GetSize(EHE.eBrickMid);
        OSDMeshUtils.SetQuadRectLeft(mesh, 4, new Vector3(74-fScreenXPosShiftFactor, 472, 5) - vEleSize, vEleSize);
        vEleSize = OSDElements.ODSEle_GetSize(EHE.eBrickTop);
        OSDMeshUtils.SetQuadRectLeft(mesh, 5, new Vector3(72- (fScreenXPosShiftFactor), 480, 5) - vEleSize, vEleSize);
        vEleSize = OSDElements.ODSEle_GetSize(EHE.e3);
        // The digit positions divide x by orthoScale and are not offset by the element size,
        // unlike the rects above.
        OSDMeshUtils.SetQuadPosSize(mesh, 6, new Vector3(72 / OSDMeshUtils.orthoScale, 460, 5), vEleSize);
        vEleSize = OSDElements.ODSEle_GetSize(EHE.e8);
        OSDMeshUtils.SetQuadPosSize(mesh, 7, new Vector3((92-fScreenXPosShiftFactor) / OSDMeshUtils.orthoScale, 460, 5), vEleSize);
        if (taskMgrScript.GetGameModeOnlineMultiplayer())
        {
            vEleSize = OSDElements.ODSEle_GetSize(EHE.ePig);
            // The online button goes at the origin without the size subtraction used for the other
            // corner elements.
            OSDMeshUtils.SetQuadRectLeft(mesh, 14, new Vector3(0-fScreenXPosShiftFactor, 0, 5), vEleSize);
            HideElement(13);
        }
        else
        {
            vEleSize = OSDElements.ODSEle_GetSize(EHE.eTakePicture);
            OSDMeshUtils.SetQuadRectLeft(mesh, 13, new Vector3(45 + fScreenXPosShiftFactor, 45, 5) - vEleSize, vEleSize);
            HideElement(14);
        }
		if (taskMgrScript.GetGameModeOnlineMultiplayer() || taskMgrScript.GetGameModePassNPlay())
        {
			// On Mac the label is anchored from orthoWidth plus half of its 1.5× scaled width;
			// elsewhere it uses x 246. The label quad itself is sized at 1.5× below.
			float settlingTextPosX = isMacOSX?(OSDMeshUtils.orthoWidth + OSDElements.ODSEle_GetSize(EHE.eSettlingText).x*1.5f*0.5f):246-fScreenXPosShiftFactor;
		
            fSettlingIndicatorMoveValues = new float[3];
			// The three indicator bricks share this base x, which is 126 left of the label anchor
			// on Mac and 120 elsewhere; Update sways them around it.
			fSettlingIndicatorBaseXValue = isMacOSX?(settlingTextPosX-126):120-fScreenXPosShiftFactor;
            // Random starting phases between 0 and 2π keep the three bricks from swaying in step.
            fSettlingIndicatorMoveValues[2] = Random.Range(0.0f, (Mathf.PI * 2.0f));
            fSettlingIndicatorMoveValues[1] = Random.Range(0.0f, (Mathf.PI * 2.0f));
            fSettlingIndicatorMoveValues[0] = Random.Range(0.0f, (Mathf.PI * 2.0f));
            vEleSize = OSDElements.ODSEle_GetSize(EHE.eBrickBottom);
            OSDMeshUtils.SetQuadRectLeft(mesh, 8, new Vector3(fSettlingIndicatorBaseXValue, 34, 5) - vEleSize, vEleSize);
            vEleSize = OSDElements.ODSEle_GetSize(EHE.eBrickMid);
            OSDMeshUtils.SetQuadRectLeft(mesh, 9, new Vector3(fSettlingIndicatorBaseXValue, 34 + 8, 5) - vEleSize, vEleSize);
            vEleSize = OSDElements.ODSEle_GetSize(EHE.eBrickTop);
            OSDMeshUtils.SetQuadRectLeft(mesh, 10, new Vector3(fSettlingIndicatorBaseXValue, 34 + 16, 5) - vEleSize, vEleSize);
            vEleSize = OSDElements.ODSEle_GetSize(EHE.eSettlingText) * 1.5f;
            OSDMeshUtils.SetQuadRectLeft(mesh, 11, new Vector3(settlingTextPosX, 32, 5) - vEleSize, vEleSize);
            // The indicator is placed but hidden until a settling status in Update shows it.
            HideElement(8);
            HideElement(9);
            HideElement(10);
            HideElement(11);
        }
        // online multiplayer extras
        if (taskMgrScript.GetGameModeOnlineMultiplayer())
        {
            onlineMgrScript = (OnlineMultiplayerManagerScript)GameObject.Find("ApplicationController").GetComponent(typeof(OnlineMultiplayerManagerScript));
            // Anchor of the replay hint; Update re-centers the pulsing hint on this point every
            // frame.
            vReplayTextPos.x = 215 - fScreenXPosShiftFactor;
            vReplayTextPos.y = 42;
            fReplayTextThrobFactor = 0;
            vEleSize = OSDElements.ODSEle_GetSize(EHE.eReplayText);
            OSDMeshUtils.SetQuadRectLeft(mesh, 12, new Vector3(vReplayTextPos.x, vReplayTextPos.y, 5) - vEleSize, vEleSize);
            //
            int textPosX;
            // Mac layouts put these texts at x 160 with LowerCenter anchoring; other layouts use
            // fixed x positions and keep each text's existing anchor.
            textPosX = isMacOSX?160:120;
            sendingOSDText.guiText.anchor = isMacOSX?TextAnchor.LowerCenter:sendingOSDText.guiText.anchor;
            sendingOSDText.guiText.transform.position = OSDMeshUtils.FontCoord(new Vector3(textPosX, 220, 4));
            textPosX = isMacOSX?160:90;
            pMessengerSmileyTitleText.guiText.anchor = isMacOSX?TextAnchor.LowerCenter:pMessengerSmileyTitleText.guiText.anchor;
            pMessengerSmileyTitleText.guiText.transform.position = OSDMeshUtils.FontCoord(new Vector3(textPosX, 370, 4));
            textPosX = isMacOSX?160:70;
            pMessengerChatTitleText.guiText.anchor = isMacOSX?TextAnchor.LowerCenter:pMessengerChatTitleText.guiText.anchor;
            pMessengerChatTitleText.guiText.transform.position = OSDMeshUtils.FontCoord(new Vector3(textPosX, 175, 4));
            serverErrorMessage.guiText.transform.position = OSDMeshUtils.FontCoord(new Vector3(8-fScreenXPosShiftFactor, 412, 4));
            serverErrorMessage.go.active = false;
            // Continue is index 0 and Quit is index 1. CheckErrorTouchText returns these indices,
            // and Update maps 0 to a retry and 1 to abandoning the game.
            OnlineOSDButtonsImage = new Texture2D[2];
            OnlineOSDButtonsImage[0] = (Texture2D)Resources.Load("Textures/Continue");
            OnlineOSDButtonsImage[1] = (Texture2D)Resources.Load("Textures/Quit");
            OnlineOSDButtons = new OSD_ImageElement[2];
            OnlineOSDButtons[0] = OSDMeshUtils.CreateImage(OnlineOSDButtonsImage[0], OSDLayer, TaskManagerScript.uiScaleFactor); // Continue
            OnlineOSDButtons[1] = OSDMeshUtils.CreateImage(OnlineOSDButtonsImage[1], OSDLayer, TaskManagerScript.uiScaleFactor); // Quit
            OnlineOSDButtons[0].go.transform.position = OSDMeshUtils.FontCoord(new Vector3(55, 208 + 15, 5)); // Continue
            OnlineOSDButtons[1].go.transform.position = OSDMeshUtils.FontCoord(new Vector3(200, 208 + 15, 5)); // Quit
            OnlineOSDButtons[0].go.active = false;
            OnlineOSDButtons[1].go.active = false;
            // A resumed game with earlier moves shows the ready banner for up to 2 units of
            // countdown; a new game, or one that ended by collapse, shows none.
            if (onlineMgrScript.userOnlineGames.m_gameMoveCount > 0 && !onlineMgrScript.userOnlineGames.m_gameEndedByTowerCollapse)
                fReadyTimer = 2;
            else
                fReadyTimer = 0;
            // The replay hint starts hidden, and both display modes start at 0, so Update changes
            // elements only when a non-blank status first appears.
            HideElement(12);
            iNameMode = 0;
            iStatusMode = 0;

            displayConnectionErrorPopup = false;
            bSendingDialogOpen = false;
            fSendingTimer = 0;

            readyTex = (Texture2D)Resources.Load("Textures/ready");
			readyElement = OSDMeshUtils.CreateImage(readyTex, OSDLayer, TaskManagerScript.uiScaleFactor);
            // Outside Mac the banner's x is 160 minus a quarter of the texture width.
            int readyPosx = isMacOSX?(int)OSDEle.OSD_GetMacCenteredPosX(readyTex.width):(160-readyTex.width/4);
            readyElement.go.transform.position = OSDMeshUtils.FontCoord(new Vector3(readyPosx, 240, 5));
			readyElement.go.active = false;
			
			// The xp display shows the sum of the winner's and the loser's earned xp.
			SetGameXp(onlineMgrScript.GetEarnedXpForWinner() + onlineMgrScript.GetEarnedXpForLoser());
			xpOSDText.go.transform.position = OSDMeshUtils.FontCoord(new Vector3(25/OSDMeshUtils.orthoScale, 22, 4));
        }
        scoreOSDTime.go.transform.position = OSDMeshUtils.FontCoord(new Vector3(isMacOSX?320-(OSDElements.ODSEle_GetSize(EHE.eClockClassic).x/OSDMeshUtils.orthoScale):224, 446, 4));
        playerName.guiText.transform.position = OSDMeshUtils.FontCoord(new Vector3(8, 416, 4));

        // score starts equal to the tower height, so Update calls SetScore only after the height
        // changes; until then the digit quads keep the sources set above.
        score = towerSetUpScript.height;
        timeCached = -10;
        playerName.go.active = false;
        if (taskMgrScript.GetGameModePassNPlay() || taskMgrScript.GetGameModeOnlineMultiplayer())
            playerName.go.active = true;
        // The take-picture quad is hidden for the listed platform ids and for demo apps; on other
        // platforms it stays unless online mode already hid it.
        if (SysInfoLibPlugin.SI_GetPlatform() == (int)TargetPlatform.eiPHONE ||
            SysInfoLibPlugin.SI_GetPlatform() == (int)TargetPlatform.eANDROIDPHONE ||
            SysInfoLibPlugin.SI_GetPlatform() == (int)TargetPlatform.eANDROIDTABLET ||
            SysInfoLibPlugin.SI_GetPlatform() == (int)TargetPlatform.eMAC_X ||
            SysInfoLibPlugin.SI_GetPlatform() == (int)TargetPlatform.eiPHONEOPTEST ||
            SysInfoLibPlugin.SI_GetPlatform() == (int)TargetPlatform.eSDLLINUX ||
            SysInfoLibPlugin.SI_AppIsDemo())
        {
            HideElement(13);    // click preview (take picture) button - only for tablets and standalone versions
        }
        // A zero result means full motion is unsupported, and the gyro quad is then hidden.
        if (MotLibPlugin.MotLib_IsFullMotionSupported() == 0)
        {   // disable Gyro button if it's not supported
            HideElement(2);
        }
        // One submit covers every quad change made in Awake.
        OSDMeshUtils.SubmitMesh(mesh);
        // With both indices at -1, a release with no recorded press can only match -1, which
        // triggers no action.
        iTouchEle = -1;
        iReleasedEle = -1;
    }

    /// <summary>
    /// Set displayed text for playerName element (opponent name if online, SIID if local)
    /// </summary>
    public virtual void SetPNPName(string name)
    {
        playerName.guiText.text = name;
    }

    /// <summary>
    /// Update the gyro element
    /// </summary>
    public virtual void ApplyGyro()
    {
        if (ProfileManager.GetUseGyroCamera() == true)
        {
            OSDMeshUtils.SetQuad(mesh, 2, OSDElements.eles[8]);
            Vector3 vEleSize = OSDElements.ODSEle_GetSize(EHE.eGyroOff);
            OSDMeshUtils.SetQuadRectRight(mesh, 2, new Vector3(315 + fScreenXPosShiftFactor, 45, 5) - vEleSize, vEleSize);
            // Setting the used flag ends Update's red-out block, which runs only while this flag
            // is false.
            ProfileManager.SetGyroCameraUsed(true);
            gameFlow.GyroStart();
        }
        else
        {
            OSDMeshUtils.SetQuad(mesh, 2, OSDElements.eles[(int)EHE.eGyroOff]);
            gameFlow.GyroStop();
        }
        OSDMeshUtils.SubmitMesh(mesh);
    }

    /// <summary>
    /// Runs in this order each frame: sync the gyro, refresh the score and clock, draw the mesh,
    /// handle HUD input, red out the gyro, update the mode-specific status, animate the settling
    /// bricks, update the caution display. Most element changes happen only when a tracked mode
    /// value changes, so the UI is not rebuilt every frame.
    /// </summary>
    public virtual void Update()
    {
        int iStatus;        // target display mode
        int iNameStatus;    // target display path name
        int iSmileyIndex;
        const float fPI2 = Mathf.PI * 2.0f;
        Vector3 vEleSize;
        bool bShouldBeInExtractMode;
        int iSeconds;
		
        // global updates
        if (ProfileManager.GetUseGyroCamera() != this.gyroCam.enabled)
        {
            this.ApplyGyro();
        }
        //
        if (this.score != this.towerSetUpScript.height)
        {
            this.score = this.towerSetUpScript.height;
            this.SetScore();
        }
        iSeconds = (int)this.gameTimer.GetFloatTotalSeconds();
        // The clock text is frozen while the sending dialog, messenger or error popup is up, and
        // catches up on the first frame after they close.
        if (this.timeCached != iSeconds && !this.bSendingDialogOpen && !this.bMessengerEnabled && !this.displayConnectionErrorPopup)
        {
            scoreOSDTime.guiText.text = this.gameTimer.GetString();
            this.timeCached = iSeconds;
        }
        // The mesh is drawn each frame through the OSD camera, so submitted quads appear only
        // while this Update keeps running.
        Graphics.DrawMesh(this.mesh.mesh, Matrix4x4.identity, this.mesh.material, OSDLayer, OSDCam);
        bool bConsumeInput;
        Vector3 vInpPos;
        vInpPos = this.inpMgr.InpMgr_GetTouchPos(0);
        // The touch position is scaled into the mesh's coordinate space for PointInQuad; the error
        // popup code later uses the raw position because it hit-tests GUITextures instead.
        vInpPos.x *= TaskManagerScript.resolutionScale.x;
        vInpPos.y *= TaskManagerScript.resolutionScale.y;
        // process input, only when it's not displaying error popup, sending dialog or messenger
        if (!this.displayConnectionErrorPopup && !this.bSendingDialogOpen && !this.bMessengerEnabled)
        {
            // Consume input only while the tower is not settling and no move is replayed
            bConsumeInput = (this.gameFlow.GetGamePhase() != GamePhases.iWAITFORSTABLE &&
                                     this.gameFlow.GetGamePhase() != GamePhases.iMOVEREPLAY);
            // Menu and Escape take the first branch, so a touch press or release in the same frame
            // is ignored; they pause only outside pause, camera mode and tutorial.
            if ((Input.GetKeyUp(KeyCode.Menu) || Input.GetKeyUp(KeyCode.Escape)) && bConsumeInput)
            {
                if (!this.gameFlow.IsPaused() && !this.gameFlow.IsInCameraMode() && !gameFlow.IsInTutorial())
                    this.gameFlow.StartPause();
            }
            else if (this.inpMgr.InpMgr_GetTouchPressed(0) && bConsumeInput)
            {   // record the element that is pressed    
                // A press records the quad under the finger; a later release is compared against
                // it.
                this.iTouchEle = OSDMeshUtils.PointInQuad(this.mesh, vInpPos);
            }
            else if (this.inpMgr.InpMgr_GetTouchReleased(0) && bConsumeInput)
            {   // check if the element is the same one, ignore this press
                this.iReleasedEle = OSDMeshUtils.PointInQuad(this.mesh, vInpPos);
                if (this.iTouchEle == this.iReleasedEle)
                {   // check and deal with element pressed
                    if (this.iReleasedEle == 1)
                    {   // pause button - unpausing is handled in pause screen
                        if (!this.gameFlow.IsPaused() && !this.gameFlow.IsInCameraMode() && !gameFlow.IsInTutorial())
                            this.gameFlow.StartPause();
                    }
                    else if (this.iReleasedEle == 13)
                    {   // take picture button
                        // Camera mode also requires that no screenshot request is pending.
                        if (!this.gameFlow.IsPaused() && !this.gameFlow.IsInCameraMode() && !gameFlow.IsInTutorial() && SysInfoLibPlugin.SI_ScreenshotRequested() == 0)
                            this.gameFlow.StartCameraMode();
                    }
                    else if (this.iReleasedEle == 2)
                    {   // gyro button
                        if (!this.gameFlow.IsPaused() && !this.gameFlow.IsInCameraMode() && !gameFlow.IsInTutorial())
                        {   // toggle between camera OFF and ON
                            // Flips the saved setting and logs the toggle; ApplyGyro then applies
                            // it at once.
                            ProfileManager.SetUseGyroCamera(!ProfileManager.GetUseGyroCamera());
                            StatLog.LogStat(EStatItem.TOGGLED_GYRO, 0);
                            ApplyGyro();                            
                        }
                    }
                    else
                    {
                        FriendTower friendTower;

                        friendTower = null;

                        // The condition is true when iReleasedEle is 0 or 3 to 7: the height quad,
                        // the brick stack or the score digits.
                        if (!(this.iReleasedEle != 0 && !(this.iReleasedEle >= 3 && this.iReleasedEle <= 7)))
                        {   // height or brick, show ghost if available
                            // The friend comparison is offered only during extraction, outside
                            // pause, tutorial and camera mode, and only when friend target scores
                            // exist for the classic board.
                            if (this.gameFlow.GetGamePhase() == GamePhases.iEXTRACT &&
                                !this.gameFlow.IsPaused() && !this.gameFlow.IsInTutorial() && !this.gameFlow.IsInCameraMode() && ProfileManager.HaveFriendTargetScores(EProfileLeaderboard.CLASSIC) == true)
                            {
                                friendTower = (FriendTower)GameObject.Find("GameControlObj").
                                                     GetComponent(typeof(FriendTower));

                                // The timeScale check blocks the toggle while the game is frozen,
                                // for example while the messenger has set timeScale to 0.
                                if (friendTower != null && Time.timeScale > 0.1f)
                                {
                                    // Each accepted tap toggles the friend tower: if hidden, it
                                    // shows the friend's target score and name for the current
                                    // height; if shown, it hides it.
                                    if (friendTower.enabled == false)
                                    {
                                        friendTower.Show(ProfileManager.GetFriendTargetScore(EProfileLeaderboard.CLASSIC,
                                            this.towerSetUpScript.height),
                                            ProfileManager.GetFriendTargetName(EProfileLeaderboard.CLASSIC,
                                            this.towerSetUpScript.height));
                                        StatLog.LogStat(EStatItem.USED_FRIEND_COMPARISON, 0);
                                    }
                                    else
                                    {
                                        friendTower.Hide();
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        // update the gyro info correctness
        if (this.eleStatus[2] == true && ProfileManager.GetGyroCameraUsed() == false)
        {   // if gyrocamera is not used, red out gyro!
            vEleSize = OSDElements.ODSEle_GetSize(EHE.eGyroOff);
            OSDMeshUtils.SetQuadPosSize(this.mesh, 2, new Vector3(315 + fScreenXPosShiftFactor, 45, 5) - vEleSize / 2, vEleSize);
            OSDMeshUtils.SubmitMesh(this.mesh);
        }            
        if (taskMgrScript.GetGameModePassNPlay())
        {
            // Pass-and-play shows only the settling indicator: status 3 while waiting for the
            // tower to settle and 0 otherwise, with elements changed only when the status changes.
            if (gameFlow.GetGamePhase() == GamePhases.iWAITFORSTABLE)
                iStatus = 3;
            else
                iStatus = 0;
            if (this.iStatusMode != iStatus)
            {
                if (iStatus == 0)
                {
                    HideElement(8);
                    HideElement(9);
                    HideElement(10);
                    HideElement(11);
                }
                else
                {
                    // Bricks 8 to 10 get their flags set directly rather than through ShowElement,
                    // so no QuadFlipX runs for them here; the animation near the end of Update
                    // rewrites their rects while flag 8 is true. The label, quad 11, goes through
                    // ShowElement.
                    this.eleStatus[8] = true;
                    this.eleStatus[9] = true;
                    this.eleStatus[10] = true;
                    ShowElement(11);
                }
                OSDMeshUtils.SubmitMesh(this.mesh);
                this.iStatusMode = iStatus;
            }
        }
        // online multiplayer updates
        else if (taskMgrScript.GetGameModeOnlineMultiplayer())
        {
            // Time.deltaTime is 0 while timeScale is 0, as when the messenger is open, so both
            // name and status fall back to blank and the hint, indicator and game message are
            // hidden.
            if (Time.deltaTime == 0)
            {   // do not update during pause
                iNameStatus = 0;
                iStatus = 0;
            }            
            else
            {
                // Player-controlled phases show "Your turn" with a blank status, settling shows
                // the indicator, and replay shows the opponent's name with the pulsing hint.
                switch (this.gameFlow.GetGamePhase())
                {
                    case GamePhases.iEXTRACT:
                    case GamePhases.iTRANSITION:
                    case GamePhases.iREPLACE:
                    case GamePhases.iMOVEOK:
                    case GamePhases.iPAUSED:
                    case GamePhases.iCAMERAMODE:
                        iNameStatus = 1;                // Your Turn
                        iStatus = 0;                    // blank
                        break;
                    case GamePhases.iWAITFORSTABLE:
                        // Settling and game over keep whatever name is already shown.
                        iNameStatus = this.iNameMode;
                        iStatus = 3;                    // display settling indicator                    
                        break;
                    case GamePhases.iGAMEOVER:
                        iNameStatus = this.iNameMode;
                        iStatus = 0;
                        break;
                    case GamePhases.iMOVEREPLAY:
                        iNameStatus = 2;                // Display Opponent's Move
                        iStatus = 1;    // Display Hint Replay
                        break;
                    default:
                        iNameStatus = 0;
                        iStatus = 0;
                        break;
                }
            }
            // The Name displayed above the online multiplayer individual game
            if (this.iNameMode != iNameStatus)
            {
                if (iNameStatus == 0)
                    this.playerName.guiText.text = string.Empty;
                else if (iNameStatus == 2)
                    this.playerName.guiText.text = "Replay: " + onlineMgrScript.GetCurrentGameOpponentDisplayName() + "'s move";
                else if (iNameStatus == 1)
                    this.playerName.guiText.text = "Your turn";
                this.iNameMode = iNameStatus;
            }
            // The game status displayed below the brick area
            if (this.iStatusMode != iStatus)
            {
                // Each status fully sets the game message and the visibility of quads 8 to 12, and
                // one submit follows the switch.
                switch (iStatus)
                {
                    case 0: // blank
                        this.gameMsg.guiText.text = string.Empty;
                        this.HideElement(8);
                        this.HideElement(9);
                        this.HideElement(10);
                        this.HideElement(11);
                        this.HideElement(12);
                        break;
                    case 1: // draw hint replay only
                        this.gameMsg.guiText.text = string.Empty;
                        this.HideElement(8);
                        this.HideElement(9);
                        this.HideElement(10);
                        this.HideElement(11);
                        // Flag 12 is set directly; the pulse block below rewrites quad 12's rect
                        // every frame while it is true.
                        this.eleStatus[12] = true;
                        break;
                    case 2: // Your Turn
                        this.gameMsg.guiText.text = "Your Turn";
                        this.HideElement(8);
                        this.HideElement(9);
                        this.HideElement(10);
                        this.HideElement(11);
                        this.HideElement(12);
                        break;
                    case 3: // Tower is settling!
                        this.gameMsg.guiText.text = string.Empty;
                        this.eleStatus[8] = true;
                        this.eleStatus[9] = true;
                        this.eleStatus[10] = true;
                        this.ShowElement(11);
                        this.HideElement(12);
                        break;
                    case 4: // You Win
                        this.gameMsg.guiText.text = "You Win!";
                        this.HideElement(8);
                        this.HideElement(9);
                        this.HideElement(10);
                        this.HideElement(11);
                        this.HideElement(12);
                        break;
                    case 5: // You Lose
                        this.gameMsg.guiText.text = "You Lose!";
                        this.HideElement(8);
                        this.HideElement(9);
                        this.HideElement(10);
                        this.HideElement(11);
                        this.HideElement(12);
                        break;
                }
                OSDMeshUtils.SubmitMesh(this.mesh);
                this.iStatusMode = iStatus;
            }
            // draw replay hint
            if (this.eleStatus[12] == true)
            {
                // The replay-hint flag also gates incoming messages: received smileys and chats
                // are read only while the hint is shown, and are cleared in the else branch once
                // it goes away.
                vEleSize = OSDElements.ODSEle_GetSize(EHE.eReplayText);
                vEleSize *= 1.75f;
                // The hint is centered on vReplayTextPos using its 1.75× size, and its drawn size
                // pulses between 0.9 and 1.1 of that size, one cycle every 2π/5 ≈ 1.26 seconds.
                OSDMeshUtils.SetQuadPosSize(this.mesh, 12, new Vector3(this.vReplayTextPos.x, this.vReplayTextPos.y, 5) - vEleSize / 2, vEleSize * (Mathf.Sin(Time.time * 5) * 0.1f + 1));
                OSDMeshUtils.SubmitMesh(this.mesh);
                // check online gameMessage for iMessengerSmileyReceivedElement
                if (onlineMgrScript.userOnlineGames.m_currentGameMessage != null)
                {
                    // check for smileys first
                    if (onlineMgrScript.userOnlineGames.m_currentGameMessage.IndexOf("ICON:") == 0)
                    {
                        // The message field carries "ICON:" plus a smiley index or "TEXT:" plus
                        // URL-escaped text, the same prefixes the messenger writes when sending.
                        // Substring(5) drops the prefix, so "ICON:4" gives index 4 and loads
                        // "Textures/Mess_Smiley4"; an index outside 0 to count-1 shows nothing.
                        iSmileyIndex = UnityBuiltins.parseInt(onlineMgrScript.userOnlineGames.m_currentGameMessage.Substring(5));
                        if (iSmileyIndex != -1 && iSmileyIndex >= 0 && iSmileyIndex < this.iMessengerSmileyCount)
                        {
                            float fSmileyPosX;
                            // get textures
                            pMessengerSmileyReceivedImage = (Texture2D)Resources.Load("Textures/Mess_Smiley" + iSmileyIndex);
                            // create element
                            pMessengerSmileyReceivedElement = OSDMeshUtils.CreateImage(pMessengerSmileyReceivedImage, OSDLayer, TaskManagerScript.uiScaleFactor);
                            // Mac centers the received smiley on its texture width; elsewhere it
                            // sits at x 130.
                            fSmileyPosX = (taskMgrScript.UIScreenSize == ScreenSize.GAME_SCREEN_MAC)?OSDEle.OSD_GetMacCenteredPosX(pMessengerSmileyReceivedImage.width):130;
                            // position
                            pMessengerSmileyReceivedElement.go.transform.position = OSDMeshUtils.FontCoord(new Vector3(fSmileyPosX, 45, 5));
                            pMessengerSmileyReceivedElement.go.active = true;
                        }
                    }
                    else
                    {   // check for text message
                        // Any other prefix shows nothing. The field is set to null after either
                        // kind is handled, so each message is shown once, and a null field means
                        // nothing is pending.
                        if (onlineMgrScript.userOnlineGames.m_currentGameMessage.IndexOf("TEXT:") == 0)
                        {
                            string sChatText;
                            sChatText = onlineMgrScript.userOnlineGames.m_currentGameMessage.Substring(5);
                            // Empty text is ignored. Other text is unescaped, wrapped at 30
                            // characters and centered about x 160 by subtracting half its scaled
                            // screen width, so a block 100 wide at scale 1 starts at x 110.
                            if (sChatText != string.Empty)
                            {
								// wrap text and unescape it
								pMessengerChatReceivedElement.guiText.text = CommonUtils.WrapTextAtCharCount(WWW.UnEscapeURL(sChatText),30);
								// get new bounding box
								Rect screenRect = pMessengerChatReceivedElement.guiText.GetScreenRect();
								// reposition
								pMessengerChatReceivedElement.go.transform.position = OSDMeshUtils.FontCoord(new Vector3(160 - TaskManagerScript.resolutionScale.x*screenRect.width/2, 55, 5));
                                pMessengerChatReceivedElement.go.active = true;
                            }
                        }
                    }
                    // reset
                    onlineMgrScript.userOnlineGames.m_currentGameMessage = null;
                }
            }
            else
            {   // hide any received message
                // Once the hint is gone, the received smiley element is destroyed and the chat
                // text is hidden, so a received message stays up only during the replay.
                if (pMessengerSmileyReceivedImage)
                    pMessengerSmileyReceivedImage = null;
                if (this.pMessengerSmileyReceivedElement != null)
                {
                    pMessengerSmileyReceivedElement.go.active = false;
                    Destroy(pMessengerSmileyReceivedElement.go);
                    pMessengerSmileyReceivedElement = null;
                }
                if (pMessengerChatReceivedElement != null)
                    pMessengerChatReceivedElement.go.active = false;
            }
            // Runs every online frame, even with the messenger closed, so its element visibility
            // sync also runs then.
            this.UpdateMessenger();
            // check if it's supposed to be in extract mode
            if (!this.displayConnectionErrorPopup && !this.bMessengerEnabled)
            {
                // The sending dialog is wanted while the online manager is creating the game,
                // posting tower data, ending, or finishing a watched game over, and while it is
                // offline or processing once the move is accepted (iMOVEOK). An error popup or
                // open messenger suppresses it.
                if (this.onlineMgrScript.onlineCurrentState == OnlineMgrState.CreateGame ||
                    this.onlineMgrScript.onlineCurrentState == OnlineMgrState.WaitCreateGameCompleted ||
                    this.onlineMgrScript.onlineCurrentState == OnlineMgrState.PostTowerData ||
                    this.onlineMgrScript.onlineCurrentState == OnlineMgrState.WaitPostTowerDataCompleted ||
                    this.onlineMgrScript.onlineCurrentState == OnlineMgrState.End ||
                    this.onlineMgrScript.onlineCurrentState == OnlineMgrState.ResumeWatchGameOverDone ||
                    this.onlineMgrScript.onlineCurrentState == OnlineMgrState.ResumeWatchGameOverDoneUpdating ||
                    ((this.onlineMgrScript.onlineCurrentState == OnlineMgrState.Offline ||
                     this.onlineMgrScript.onlineCurrentState == OnlineMgrState.Process) &&
                     this.gameFlow.GetGamePhase() == GamePhases.iMOVEOK))
                {
                    bShouldBeInExtractMode = true;
                }
                else
                {
                    bShouldBeInExtractMode = false;
                }
            }
            else
            {
                bShouldBeInExtractMode = false;
            }

            // The popup opens once per error because the flag blocks repeat calls; resetting both
            // touch indices keeps a press made before the popup from matching a release on one of
            // its buttons.
            if (!this.displayConnectionErrorPopup && this.onlineMgrScript.GetError() != OnlineMgrErrorCodes.None)
            {
                this.displayConnectionErrorPopup = true;
                this.iTouchEle = -1;
                this.iReleasedEle = -1;
                this.ShowErrorPopup();
            }
            // The sending text is turned on or off only when the wanted state changes.
            if (this.bSendingDialogOpen != bShouldBeInExtractMode)
            {
                this.bSendingDialogOpen = bShouldBeInExtractMode;
                if (this.bSendingDialogOpen)
                {
                    this.sendingOSDText.go.active = true;
                }
                else
                {
                    this.sendingOSDText.go.active = false;
                }
            }
            // if any popups is displayed then set the alpha and draw a paper on top
            if (this.displayConnectionErrorPopup || this.bMessengerEnabled || this.bSendingDialogOpen)
            {
                float fPaperPosX;
                // The paper's x depends on screen size: 32 on iPad, centered on the paper texture
                // width on Mac, 10 elsewhere.
                if (this.taskMgrScript.UIScreenSize == ScreenSize.GAME_SCREEN_IPAD)
                {
                    fPaperPosX = 32;
                }
                else if (this.taskMgrScript.UIScreenSize == ScreenSize.GAME_SCREEN_MAC)
                {
                    fPaperPosX = OSDEle.OSD_GetMacCenteredPosX(this.taskMgrScript.paperTop.width);
                }
                else
                {
                    fPaperPosX = 10;
                }
                // One paper is shown, by priority: error over sending over messenger, each with
                // its own height and paper length.
                if (this.displayConnectionErrorPopup)
                {
                    OSDEle.OSDPaper_Set(new Vector3(fPaperPosX, 300, 3), EPAPERLENGTH.eONE, false);
                }
                else if (this.bSendingDialogOpen)
                {
                    OSDEle.OSDPaper_Set(new Vector3(fPaperPosX, 210, 3), EPAPERLENGTH.eZERO, false);
                }
                else if (this.bMessengerEnabled)
                {
                    OSDEle.OSDPaper_Set(new Vector3(fPaperPosX, 340, 3), EPAPERLENGTH.eTHREE, false);
                }
            }
            // if not paused, hide the paper
            else if (!this.gameFlow.IsPaused())
                OSDEle.OSDPaper_Hide();
            // update ready timer
            if (fReadyTimer > 0 && gameFlow.GetGamePhase() != GamePhases.iMOVEREPLAY
                                && gameFlow.GetGamePhase() != GamePhases.iIDLE
                                && gameFlow.GetGamePhase() != GamePhases.iINTRO)
            {
                // Each frame takes at least 0.05 off the timer, so a timer of 2 runs out after at
                // most 40 counted frames; at 60 frames per second that is about 0.67 seconds. It
                // counts only outside replay, idle and intro.
                fReadyTimer -= Mathf.Max(Time.deltaTime, 0.05f);
                this.readyElement.go.active = true;
            }
            else
                this.readyElement.go.active = false;
            //
            if (this.bSendingDialogOpen)
            {
                int i;               
                // The timer grows by a fixed step per frame, not by time. After 47 frames it is
                // 2.35 and the text reads "Sending.."; after about 80 frames it wraps back to 0
                // dots.
                fSendingTimer += 0.05f;
                if (fSendingTimer >= 4)
                    fSendingTimer -= 4;
                i = (int)fSendingTimer;
                //
                this.sendingOSDText.guiText.text = "Sending";
                for (int h = 0; h < i; h++)
                    this.sendingOSDText.guiText.text += ".";
            }
            if (this.displayConnectionErrorPopup)
            {
                // Popup input uses the raw touch position with GUITexture hit tests, and needs
                // press and release on the same button; -1 means neither button was hit.
                if (this.inpMgr.InpMgr_GetTouchPressed(0))
                {
                    this.iTouchEle = this.CheckErrorTouchText(this.inpMgr.InpMgr_GetTouchPos(0));
                }
                if (this.inpMgr.InpMgr_GetTouchReleased(0))
                {
                    this.iReleasedEle = this.CheckErrorTouchText(this.inpMgr.InpMgr_GetTouchPos(0));
                    if (this.iReleasedEle != -1 && this.iTouchEle == this.iReleasedEle)
                    {
                        // Either button closes the popup first; Quit (1) then abandons the game
                        // and Continue (0) retries it.
                        this.displayConnectionErrorPopup = false;
                        this.HideErrorPopup();
                        if (this.iReleasedEle == 1)
                        {   // Back to main menu
                            this.onlineMgrScript.AbandonProcessingGame();
                        }
                        else if (this.iReleasedEle == 0)
                        {   // try again
                            this.onlineMgrScript.RetryProcessingGame();
                        }
                    }
                }
            }
        }
        if (taskMgrScript.GetGameModeOnlineMultiplayer() || taskMgrScript.GetGameModePassNPlay())
        {   // the FancyIndicator at the back
            // The animation runs while flag 8 is set, in pass-and-play and online games.
            if (this.eleStatus[8] == true)
            {
                float fVal;
                // Each phase advances 2 radians per second and wraps below 2π, so one full sway
                // takes π ≈ 3.14 seconds.
                this.fSettlingIndicatorMoveValues[2] += Time.deltaTime * 2;
                if (this.fSettlingIndicatorMoveValues[2] >= fPI2) this.fSettlingIndicatorMoveValues[2] -= fPI2;
                this.fSettlingIndicatorMoveValues[1] += Time.deltaTime * 2;
                if (this.fSettlingIndicatorMoveValues[1] >= fPI2) this.fSettlingIndicatorMoveValues[1] -= fPI2;
                this.fSettlingIndicatorMoveValues[0] += Time.deltaTime * 2;
                if (this.fSettlingIndicatorMoveValues[0] >= fPI2) this.fSettlingIndicatorMoveValues[0] -= fPI2;

                // The sway is sin(phase) times the tower's instability magnitude, capped at 3, so
                // a brick moves at most 3 units either side of the base x and stands still when
                // the tower is stable. With isUnstable at -5 and phase π/2 the brick sits at base
                // + 3.
                fVal = this.fSettlingIndicatorBaseXValue + Mathf.Sin(this.fSettlingIndicatorMoveValues[2]) * Mathf.Min(3.0f, Mathf.Abs(this.towerSetUpScript.
                    isUnstable));
                vEleSize = OSDElements.ODSEle_GetSize(EHE.eBrickBottom);
                // While animating, the rows use anchors at y 24, 32 and 40, each 10 below the 34,
                // 42 and 50 set in Awake.
                OSDMeshUtils.SetQuadRectLeft(this.mesh, 8, new Vector3(fVal, 24, 5) - vEleSize, vEleSize);

                fVal = this.fSettlingIndicatorBaseXValue + Mathf.Sin(this.fSettlingIndicatorMoveValues[1]) * Mathf.Min(3.0f, Mathf.Abs(this.towerSetUpScript.
                    isUnstable));
                vEleSize = OSDElements.ODSEle_GetSize(EHE.eBrickMid);
                OSDMeshUtils.SetQuadRectLeft(this.mesh, 9, new Vector3(fVal, 32, 5) - vEleSize, vEleSize);

                fVal = this.fSettlingIndicatorBaseXValue + Mathf.Sin(this.fSettlingIndicatorMoveValues[0]) * Mathf.Min(3.0f, Mathf.Abs(this.towerSetUpScript.
                    isUnstable));
                vEleSize = OSDElements.ODSEle_GetSize(EHE.eBrickTop);
                OSDMeshUtils.SetQuadRectLeft(this.mesh, 10, new Vector3(fVal, 40, 5) - vEleSize, vEleSize);

                OSDMeshUtils.SubmitMesh(this.mesh);
            }
        }
        // The caution display gets the scaled touch position every frame, whatever the mode.
        OSDEle.OSD_CautionUpdate(vInpPos);
    }

    public virtual void OnGUI()
    {
        // this method draws the messenger's text-input-box
        // OnGUI gets called several times per frame, for input events and for layout/repaint

        if (taskMgrScript.GetGameModeOnlineMultiplayer())
        {
            // Only these event types are handled; other events pass without drawing or keyboard
            // handling.
            if (Event.current.type == EventType.Repaint ||
                Event.current.type == EventType.Layout ||
                Event.current.type == EventType.KeyDown ||
                Event.current.type == EventType.KeyUp ||
                Event.current.type == EventType.MouseDown ||
                Event.current.type == EventType.MouseUp ||
                Event.current.type == EventType.MouseDrag)
            {
                // While the messenger is closed, the text is cleared on each handled event, so the
                // next opening starts with the placeholder.
                if (bMessengerEnabled)
                {
                    Rect box;
                    bool wordWrap;
                    int tmpPaddingLeft, tmpPaddingRight;
                    int padding;
                    // The text box rect in screen pixels: x 80 plus the platform offset, y 640,
                    // size 400 by 64, all scaled by uiScaleFactor and shifted by uiPositionOffset.
                    // With scale 1 and zero offsets it spans x 80 to 480 and y 640 to 704; the
                    // mouse test below uses the same rect.
                    box = new Rect((80 + taskMgrScript.GetUIPlatformOffsetX())*TaskManagerScript.uiScaleFactor.x + TaskManagerScript.uiPositionOffset.x, 640 * TaskManagerScript.uiScaleFactor.y + TaskManagerScript.uiPositionOffset.y, 400*TaskManagerScript.uiScaleFactor.x, 64*TaskManagerScript.uiScaleFactor.y);
                    // The white text field style is shared, so its wordWrap and padding are saved
                    // here and restored at the end of the block, leaving other users of the style
                    // unaffected.
                    wordWrap = Controls.guiStyle_WhiteTextField.wordWrap;
                    padding = (int)taskMgrScript.GetUITextEntryPaddingLarge();
                    tmpPaddingLeft = Controls.guiStyle_WhiteTextField.padding.left;
                    tmpPaddingRight = Controls.guiStyle_WhiteTextField.padding.right;
                    Controls.guiStyle_WhiteTextField.wordWrap = false;
                    Controls.guiStyle_WhiteTextField.padding.left = padding;
                    Controls.guiStyle_WhiteTextField.padding.right = padding;
                    GUI.Label(box, (pMessengerText != string.Empty) ? pMessengerText : this.pMessengerPlaceHolderText, Controls.guiStyle_WhiteTextField);
                    if (SysInfoLibPlugin.SI_IsOnScreenKeyboardOpen())
                    {   // keyboardOpen - do nothing, check if keyboard is closed
                        // The keyboard is polled on each handled event. Once it is done, the
                        // result is read and acknowledged a single time.
                        if (SysInfoLibPlugin.SI_IsOnScreenKeyboardDone())
                        {   // keyboard is closed, update
                            pMessengerText = SysInfoLibPlugin.SI_GetOnScreenKeyboardResult();
                            SysInfoLibPlugin.SI_AcknowledgeOnScreenKeyboard();
                            // Only real text is sent: an empty result or the placeholder coming
                            // back leaves the messenger open with that text. A sent message is
                            // sanitised, prefixed "TEXT:", and closes the messenger.
                            if (pMessengerText != string.Empty && pMessengerText != this.pMessengerPlaceHolderText)
                            {   // send
                                onlineMgrScript.userOnlineGames.m_currentGameMessage = "TEXT:" + SanitiseMessageForSending(pMessengerText);
                                StatLog.LogStat(EStatItem.SEND_MESSAGE, 0);
                                EndMessenger();
                            }
                        }
                    }
                    else
                    {   // check for mouse press
                        if (Event.current.type == EventType.MouseDown)
                        {
                            // The bounds check includes the left and top edges and excludes the
                            // right and bottom edges.
                            if (Event.current.mousePosition.x >= (box.x))
                                if (Event.current.mousePosition.y >= (box.y))
                                    if (Event.current.mousePosition.x < (box.x + box.width))
                                        if (Event.current.mousePosition.y < (box.y + box.height))
                                            SysInfoLibPlugin.SI_TriggerOnScreenKeyboard(this.pMessengerText, ESIOSKeyboardType.Default, this.pMessengerPlaceHolderText, true, false, false, false);
                        }
                    }
                    // remove newlines now
                    this.pMessengerText = this.pMessengerText.Replace("\n\r", " ");
                    // The two-character \n\r pair is handled first, so it becomes one space. Any
                    // lone \n or \r left over then becomes a space too, keeping the text on one
                    // row.
                    this.pMessengerText = this.pMessengerText.Replace("\n", " ");
                    this.pMessengerText = this.pMessengerText.Replace("\r", " ");
                    Controls.guiStyle_WhiteTextField.wordWrap = wordWrap;
                    Controls.guiStyle_WhiteTextField.padding.left = tmpPaddingLeft;
                    Controls.guiStyle_WhiteTextField.padding.right = tmpPaddingRight;
                }
                else
                    pMessengerText = string.Empty;
            }
        }
    }
    /// <summary>
    /// Flips the quad only when its flag says visible, so repeated calls are harmless; the caller
    /// must still submit the mesh.
    /// </summary>
    public virtual void HideElement(int ele)
    {
        if (this.eleStatus[ele] == true)
        {
            OSDMeshUtils.QuadFlipX(this.mesh, ele);
            this.eleStatus[ele] = false;
        }
    }
    /// <summary>
    /// The mirror of HideElement: flips only a quad whose flag says hidden.
    /// </summary>
    public virtual void ShowElement(int ele)
    {
        if (this.eleStatus[ele] == false)
        {
            OSDMeshUtils.QuadFlipX(this.mesh, ele);
            this.eleStatus[ele] = true;
        }
    }
    /// <summary>
    /// Flips unconditionally and inverts the flag, so the two stay in step whatever the starting
    /// state.
    /// </summary>
    public virtual void ToggleElement(int ele)
    {
        OSDMeshUtils.QuadFlipX(this.mesh, ele);
        this.eleStatus[ele] = (eleStatus[ele] == true) ? (false) : (true);
    }
    /// <summary>
    /// Hides only the bottom brick quad, the player name and, online, the error message, and
    /// submits the mesh; every other quad keeps its state.
    /// </summary>
    public virtual void HideElements()
    {
        HideElement(3);
        OSDMeshUtils.SubmitMesh(this.mesh);
        this.playerName.go.active = false;
        if (taskMgrScript.GetGameModeOnlineMultiplayer())
            this.serverErrorMessage.go.active = false;
    }
    /// <summary>
    /// A count of 1 shows the bottom brick, 2 shows bottom and middle, and 0 or 3 show all three.
    /// Any other count changes no quad but still submits the mesh.
    /// </summary>
    public virtual void SetBricks(int count)
    {
        if (count == 0 || count == 3)
        {
            ShowElement(3);
            ShowElement(4);
            ShowElement(5);
        }
        else if (count == 1)
        {
            ShowElement(3);
            HideElement(4);
            HideElement(5);
        }
        else if (count == 2)
        {
            ShowElement(3);
            ShowElement(4);
            HideElement(5);
        }
        OSDMeshUtils.SubmitMesh(this.mesh);
    }
    /// <summary>
    /// Disables the component first so Update and OnGUI stop, then deactivates and destroys the
    /// text objects and the online extras, and finally destroys the component itself.
    /// </summary>
    public virtual void TurnOff()
    {
        enabled = false;
        // Destroy all text elements; workaround for removing fonts!; hope GC is deterministic!
        this.scoreOSDTime.go.active = false;
        Destroy(this.scoreOSDTime.go);
        Destroy(this.scoreOSDTime.guiText);
        this.playerName.go.active = false;
        Destroy(this.playerName.go);
        Destroy(this.playerName.guiText);
        // The online-only elements exist only in online mode, so destroying them is guarded by the
        // same mode check as their creation in Awake.
        if (taskMgrScript.GetGameModeOnlineMultiplayer())
        {
            this.xpOSDText.go.active = false;
            Destroy(this.xpOSDText.go);
            Destroy(this.xpOSDText.guiText);
            this.serverErrorMessage.go.active = false;
            Destroy(this.serverErrorMessage.go);
            Destroy(this.serverErrorMessage.guiText);
            this.pMessengerSmileyTitleText.go.active = false;
            Destroy(this.pMessengerSmileyTitleText.go);
            this.pMessengerSmileyTitleText = null;
            this.pMessengerChatTitleText.go.active = false;
            Destroy(this.pMessengerChatTitleText.go);
            this.pMessengerChatTitleText = null;
            this.pMessengerChatReceivedElement.go.active = false;
            Destroy(this.pMessengerChatReceivedElement.go);
            this.pMessengerChatReceivedElement = null;
            this.sendingOSDText.go.active = false;
            Destroy(this.sendingOSDText.go);
            this.gameMsg.go.active = false;
            Destroy(this.gameMsg.go);
            Destroy(this.readyElement.go);
            Destroy(this.OnlineOSDButtons[0].go);
            Destroy(this.OnlineOSDButtons[1].go);
        }
        Destroy(this);
    }
    /// <summary>
    /// Acts only while the message is hidden. It moves the message to (55, 270), shows Continue and
    /// Quit, and re-enables the component so Update runs the popup's touch handling.
    /// </summary>
    public virtual void ShowErrorPopup()
    {
        if (this.serverErrorMessage.go.active == false)
        {
            this.serverErrorMessage.guiText.transform.position = OSDMeshUtils.FontCoord(new Vector3(55 - fScreenXPosShiftFactor, 270, 4));
            this.serverErrorMessage.go.active = true;
            this.OnlineOSDButtons[0].go.active = true;
            this.OnlineOSDButtons[1].go.active = true;
            this.enabled = true;
        }
    }
    /// <summary>
    /// Acts only while the message is shown, hiding it together with both buttons.
    /// </summary>
    public virtual void HideErrorPopup()
    {
        if (this.serverErrorMessage.go.active == true)
        {
            this.serverErrorMessage.go.active = false;
            this.OnlineOSDButtons[0].go.active = false;
            this.OnlineOSDButtons[1].go.active = false;
        }
    }
    /// <summary>
    /// Opens the messenger unless it is already open. Textures and elements are created only when
    /// missing, because EndMessenger destroys them. Setting timeScale to 0 freezes gameplay;
    /// Update's deltaTime check then blanks the online status until EndMessenger restores timeScale
    /// to 1.
    /// </summary>
    public virtual void StartMessenger()
    {
        if (!bMessengerEnabled)
        {
            int tmp;
            int tmp2;
            float fTmp;
            Rect rTmp;
			// for mac size adjustment
			bool isMacOSX = (taskMgrScript.UIScreenSize == ScreenSize.GAME_SCREEN_MAC);
            // create smiley elements
            if (this.pMessengerSmileyImages == null)
            {
                // Textures load by name from Mess_Smiley0 up to count-1, the same names the
                // receive side in Update uses.
                this.pMessengerSmileyImages = new Texture2D[iMessengerSmileyCount];
                for (tmp = 0; tmp < iMessengerSmileyCount; tmp++)
                    this.pMessengerSmileyImages[tmp] = (Texture2D)Resources.Load("Textures/Mess_Smiley" + tmp);
            }
            if (!this.pMessengerSkipImage)
            {
                this.pMessengerSkipImage = (Texture2D)Resources.Load("Textures/Mess_Skip");
            }
            if (!this.pMessengerChatImage)
            {
                this.pMessengerChatImage = (Texture2D)Resources.Load("Textures/Button_Chat_player");
            }
            // create elements if they are not created
            if (this.pMessengerSmileyElements == null)
            {   // create elements
                this.pMessengerSmileyElements = new OSD_ImageElement[iMessengerSmileyCount];
                // set position of images
                for (tmp = 0; tmp < iMessengerSmileyCount; tmp++)
                {
                    this.pMessengerSmileyElements[tmp] = OSDMeshUtils.CreateImage(this.pMessengerSmileyImages[tmp], OSDLayer, TaskManagerScript.uiScaleFactor);
                    // Each smiley's pixelInset grows 1.3× in width and height; the grid cell size
                    // is later taken from element 0 alone.
                    fTmp = this.pMessengerSmileyElements[tmp].guiTexture.pixelInset.width*1.3f;
                    rTmp = this.pMessengerSmileyElements[tmp].guiTexture.pixelInset;
                    rTmp.width = fTmp;
                    this.pMessengerSmileyElements[tmp].guiTexture.pixelInset = rTmp;
                    fTmp = this.pMessengerSmileyElements[tmp].guiTexture.pixelInset.height*1.3f;
                    rTmp = this.pMessengerSmileyElements[tmp].guiTexture.pixelInset;
                    rTmp.height = fTmp;
                    this.pMessengerSmileyElements[tmp].guiTexture.pixelInset = rTmp;
                }
                // get group bounding box:
                this.rSmileyPageRect.width = this.pMessengerSmileyElements[0].guiTexture.pixelInset.width * iMessengerSmileyDispX;
                this.rSmileyPageRect.height = this.pMessengerSmileyElements[0].guiTexture.pixelInset.height * iMessengerSmileyDispY;
                // calculate center positions
                this.rSmileyPageRect.x = (this.taskMgrScript.UIWidth - this.rSmileyPageRect.width) / 2;
                // Vertically the leftover height is divided by 1.6 rather than 2: with UIHeight
                // 960 and a page 200 high, y is (960 - 200) / 1.6 = 475.
                this.rSmileyPageRect.y = (this.taskMgrScript.UIHeight - this.rSmileyPageRect.height) / 1.6f;
                // move separate smileys:
                for (tmp = 0; tmp < iMessengerSmileyDispY; tmp++)
                    for (tmp2 = 0; tmp2 < iMessengerSmileyDispX; tmp2++)
                        this.pMessengerSmileyElements[(iMessengerSmileyDispY - 1 - tmp) * iMessengerSmileyDispX + tmp2].go.transform.position = OSDMeshUtils.FontCoord(new Vector3(this.rSmileyPageRect.x * TaskManagerScript.resolutionScale.x + tmp2 * this.pMessengerSmileyElements[0].guiTexture.pixelInset.width * TaskManagerScript.resolutionScale.x,
                                                                                                                                                           this.rSmileyPageRect.y * TaskManagerScript.resolutionScale.y + tmp * this.pMessengerSmileyElements[0].guiTexture.pixelInset.height * TaskManagerScript.resolutionScale.y,
                                                                                                                                                          5));
            }
            if (this.pMessengerSkipElement == null)
            {
                this.pMessengerSkipElement = OSDMeshUtils.CreateImage(this.pMessengerSkipImage, OSDLayer, TaskManagerScript.uiScaleFactor);
                // The skip button is centered on Mac and at x 125 elsewhere; y adds a quarter of
                // uiPositionOffset.y.
                this.pMessengerSkipElement.go.transform.position = OSDMeshUtils.FontCoord(new Vector3(isMacOSX?OSDEle.OSD_GetMacCenteredPosX(this.pMessengerSkipImage.width):125, 60+TaskManagerScript.uiPositionOffset.y/4, 5));
            }
            // create chat button
            if (this.pMessengerChatElement == null)
            {   // create elements
                this.pMessengerChatElement = OSDMeshUtils.CreateImage(this.pMessengerChatImage, OSDLayer, TaskManagerScript.uiScaleFactor);
                // The chat button is placed right of center, then shrunk to 0.8 of its size in
                // width and height.
                this.pMessengerChatElement.go.transform.position = OSDMeshUtils.FontCoord(new Vector3(isMacOSX?160 + 320 * TaskManagerScript.uiScaleFactor.x * 0.5f * TaskManagerScript.resolutionScale.x:240-TaskManagerScript.uiPositionOffset.x/4, 126+TaskManagerScript.uiPositionOffset.y/4, 5));
                fTmp = this.pMessengerChatElement.guiTexture.pixelInset.width * 0.8f;
                rTmp = this.pMessengerChatElement.guiTexture.pixelInset;
                rTmp.width = fTmp;
                this.pMessengerChatElement.guiTexture.pixelInset = rTmp;
                fTmp = this.pMessengerChatElement.guiTexture.pixelInset.height * 0.8f;
                rTmp = this.pMessengerChatElement.guiTexture.pixelInset;
                rTmp.height = fTmp;
                this.pMessengerChatElement.guiTexture.pixelInset = rTmp;
            }
            this.bMessengerEnabled = true;
            Time.timeScale = 0;
        }
    }
    /// <summary>
    /// Does nothing if the messenger is closed. Otherwise it drops the texture references, destroys
    /// each element's object so StartMessenger rebuilds them next time, hides both titles, and
    /// restores timeScale to 1.
    /// </summary>
    public virtual void EndMessenger()
    {
        if (this.bMessengerEnabled)
        {
            int tmp;
            if (this.pMessengerSmileyImages != null)
            {
                for (tmp = 0; tmp < iMessengerSmileyCount; tmp++)
                    this.pMessengerSmileyImages[tmp] = null;
                this.pMessengerSmileyImages = null;
            }
            if (this.pMessengerSkipImage)
            {
                this.pMessengerSkipImage = null;
            }
            if (this.pMessengerChatImage)
            {
                this.pMessengerChatImage = null;
            }
            if (this.pMessengerSmileyElements != null)
            {
                for (tmp = 0; tmp < iMessengerSmileyCount; tmp++)
                {
                    Destroy(this.pMessengerSmileyElements[tmp].go);
                    this.pMessengerSmileyElements[tmp] = null;
                }
                this.pMessengerSmileyElements = null;
            }
            if (this.pMessengerSkipElement != null)
            {
                Destroy(this.pMessengerSkipElement.go);
                this.pMessengerSkipElement = null;
            }
            if (this.pMessengerChatElement != null)
            {
                Destroy(this.pMessengerChatElement.go);
                this.pMessengerChatElement = null;
            }
            this.pMessengerSmileyTitleText.go.active = false;
            this.pMessengerChatTitleText.go.active = false;
            Time.timeScale = 1.0f;
            this.bMessengerEnabled = false;
        }
    }

    public virtual string SanitiseMessageForSending(string sMessage)
    {
        int truncateMsg;
        truncateMsg = 128;
        // word filtering
        sMessage = CommonUtils.FilterStringForProfanity(sMessage);
        // url escape it
        sMessage = WWW.EscapeURL(sMessage);
        // truncate
        if (sMessage.Length > truncateMsg)
        {
            // an escape (%XX) cut in two moves the cut to before it
            int iEscape = sMessage.LastIndexOf('%', truncateMsg - 1, 2);
            // The search covers only indices 127 and 126, the two places where a three-character
            // escape would cross the cut. A '%' at 126 moves the cut to 126; one at 125 ends at
            // 127, stays whole and is not found.
            if (iEscape >= 0)
                truncateMsg = iEscape;
            sMessage = sMessage.Substring(0, truncateMsg) + "..";
        }
        return sMessage;
    }
    /// <summary>
    /// Handles messenger taps on touch release and then syncs the messenger elements' visibility to
    /// whether the messenger is open.
    /// </summary>
    public virtual void UpdateMessenger()
    {
        int tmp;
        if (this.bMessengerEnabled && inpMgr.InpMgr_GetTouchReleased(0))
        {
            Vector3 vTouchPos;
            // Cell size is the page size divided by the grid columns and rows.
            Vector2 vIconElemBound = new Vector2(this.rSmileyPageRect.width / this.iMessengerSmileyDispX,
                                                 this.rSmileyPageRect.height / this.iMessengerSmileyDispY);
            vTouchPos = inpMgr.InpMgr_GetTouchPos(0);
            // Hits are tried in order, smiley page, chat button, skip button, and only the first
            // match acts.
            if (vTouchPos.x >= this.rSmileyPageRect.x && vTouchPos.y >= this.rSmileyPageRect.y &&
               (vTouchPos.x < (this.rSmileyPageRect.x + this.rSmileyPageRect.width)) &&
               (vTouchPos.y < (this.rSmileyPageRect.y + this.rSmileyPageRect.height)))
            {
                int iSmileyIndex;
                // The far right and bottom edges are outside (<), so iColumn stays below
                // iMessengerSmileyDispX and iRow below iMessengerSmileyDispY, and iSmileyIndex
                // within 0..count-1.
                int iColumn = (int)((vTouchPos.x - this.rSmileyPageRect.x) / vIconElemBound.x);
                int iRow = (int)((vTouchPos.y - this.rSmileyPageRect.y) / vIconElemBound.y);
                // Both the smiley layout loop and this hit test flip the row, so row 0 of the
                // index is the top row on screen. With 3 columns and 2 rows, a tap in the
                // bottom-left cell (iRow 0, iColumn 0) gives (2-1-0)*3+0 = 3. Change the layout
                // loop and this line together or taps will send the wrong smiley.
                iSmileyIndex = (this.iMessengerSmileyDispY - 1 - iRow) * this.iMessengerSmileyDispX + iColumn;
                // Sending a smiley writes the outgoing "ICON:" message, logs it and closes the
                // messenger.
                onlineMgrScript.userOnlineGames.m_currentGameMessage = "ICON:" + iSmileyIndex;
                StatLog.LogStat(EStatItem.SEND_SMILEY, 0);
                EndMessenger();
            }
            else if (this.pMessengerChatElement.guiTexture.HitTest(vTouchPos, OSDCam))
            {
                SysInfoLibPlugin.SI_TriggerOnScreenKeyboard(this.pMessengerText, ESIOSKeyboardType.Default, this.pMessengerPlaceHolderText, true, false, false, false);
            }
            else if (this.pMessengerSkipElement.guiTexture.HitTest(vTouchPos, OSDCam))
            {
                // Skip writes an empty message, which differs from the null that means nothing
                // pending, then closes the messenger.
                onlineMgrScript.userOnlineGames.m_currentGameMessage = string.Empty;
                EndMessenger();
            }
        }
        // This block is skipped once EndMessenger has cleared the smiley array.
        if (this.pMessengerSmileyElements != null)
        {
            for (tmp = 0; tmp < iMessengerSmileyCount; tmp++)
            {
                this.pMessengerSmileyElements[tmp].go.active = this.bMessengerEnabled;
            }
            this.pMessengerSkipElement.go.active = this.bMessengerEnabled;
            this.pMessengerSmileyTitleText.go.active = this.bMessengerEnabled;
            this.pMessengerChatTitleText.go.active = this.bMessengerEnabled;
            this.pMessengerChatElement.go.active = this.bMessengerEnabled;
        }
    }
    /// <summary>
    /// Returns the index of the hit button, the later index winning if both hit, or -1 for none.
    /// Null buttons are skipped, so calling it before the buttons exist is harmless.
    /// </summary>
    public virtual int CheckErrorTouchText(Vector3 pos)
    {
        int pressed = -1;
        for (int tmp = 0; tmp < 2; tmp++)
            if (this.OnlineOSDButtons[tmp] != null)
                if (this.OnlineOSDButtons[tmp].guiTexture.HitTest(pos, OSDCam))
                    pressed = tmp;
        return pressed;
    }
    /// <summary>
    /// Acts only online and when the xp text exists. Values above 99 move the text to x 15, and the
    /// shown number is floored, so 123.7 displays "123".
    /// </summary>
    public virtual void SetGameXp(float value)
    {
        if ((taskMgrScript.GetGameModeOnlineMultiplayer()) && (this.xpOSDText != null))
        {
            if (value > 99)
                this.xpOSDText.go.transform.position = OSDMeshUtils.FontCoord(new Vector3(15, 22, 4));
            this.xpOSDText.guiText.text = string.Empty + Mathf.FloorToInt(value);
        }
    }
}
