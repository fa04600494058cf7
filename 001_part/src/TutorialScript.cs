/*
 * Shows a full-screen help or tip image while the game scene loads, then hands control to the game
 * and removes itself. Awake picks the image from the game mode and from how many games of that
 * mode the profile has recorded, then starts the task manager's scene-load coroutine;
 * DontDestroyOnLoad lets the object survive the scene change. Update waits until the scene is
 * loaded, then, on a touch or when the delay runs out, calls the game's begin method once and, on
 * a later frame, destroys itself.
 */
using System;
using UnityEngine;

[System.Serializable]
public class TutorialScript : MonoBehaviour
{
    public TaskManagerScript taskMgrScript;
    public GameFlow gameFlow;
    public InputMgr inputMgrScript;

    public Texture2D tutorialTexture;
    public int numberGamesPlayed = 0;
    public int threshHold = 3;
    public float delayTimer;
    public bool quitFlag;
    public bool unlicensed = false;

    public bool CheckForLicense() { return true; }

    public void Awake()
    {
        GameObject go = null;

        DontDestroyOnLoad(this);

        go = GameObject.Find("ApplicationController");
        if(go)
        {
            taskMgrScript = (TaskManagerScript)go.GetComponent(typeof(TaskManagerScript));
        }

        // Online multiplayer waits only 1 second before starting the game by itself; other modes
        // wait 10.
        if(!taskMgrScript.GetGameModeOnlineMultiplayer()) delayTimer = 10.0f;
        else delayTimer = 1;

        int rand = 0;
        bool macScreen = (taskMgrScript.UIScreenSize==ScreenSize.GAME_SCREEN_MAC);

        unlicensed = false;

        if(taskMgrScript.GetGameModeClassic() || 
            taskMgrScript.GetGameModePassNPlay() || 
            taskMgrScript.GetGameModeOnlineMultiplayer())
        {
            numberGamesPlayed = ProfileManager.GetTrackerValue(EProfileTrackers.PLAYED_CLASSIC);
            // Below threshHold games (3 by default), the mode's help sheet is always shown.
            if(numberGamesPlayed < threshHold)
            {
                tutorialTexture = (Texture2D)Resources.Load("Textures/Help_Classic", typeof(Texture2D));          
            }
            else
            {
                // Random.Range with int bounds excludes the upper bound, so rand is 0 to 3, or 0
                // to 4 on the Mac screen, where the extra case 4 adds the touch tip.
                rand = UnityEngine.Random.Range(0,macScreen?5:4);
                if(rand==0) tutorialTexture = (Texture2D)Resources.Load("Textures/Help_Classic", typeof(Texture2D));          
                else if(rand==1) tutorialTexture = (Texture2D)Resources.Load("Textures/Tips_Classic1", typeof(Texture2D));          
                else if(rand==2) tutorialTexture = (Texture2D)Resources.Load("Textures/Tips_Classic2", typeof(Texture2D));          
                else if(rand==3) tutorialTexture = (Texture2D)Resources.Load("Textures/Tips_TDD", typeof(Texture2D));          
                else if(rand==4) tutorialTexture = (Texture2D)Resources.Load("Textures/Tips_TouchMac", typeof(Texture2D));          
            }
        }
        else if(taskMgrScript.GetGameModeArcade())
        {
            numberGamesPlayed = ProfileManager.GetTrackerValue(EProfileTrackers.PLAYED_ARCADE);
            if(numberGamesPlayed < threshHold)
            {
                tutorialTexture = (Texture2D)Resources.Load("Textures/Help_Arcade", typeof(Texture2D));          
            }
            else
            {
                rand = UnityEngine.Random.Range(0,macScreen?5:4);
                if(rand==0) tutorialTexture = (Texture2D)Resources.Load("Textures/Help_Arcade", typeof(Texture2D));          
                else if(rand==1) tutorialTexture = (Texture2D)Resources.Load("Textures/Tips_Arcade1", typeof(Texture2D));          
                else if(rand==2) tutorialTexture = (Texture2D)Resources.Load("Textures/Tips_Arcade2", typeof(Texture2D));          
                else if(rand==3) tutorialTexture = (Texture2D)Resources.Load("Textures/Tips_TDD", typeof(Texture2D));          
                else if(rand==4) tutorialTexture = (Texture2D)Resources.Load("Textures/Tips_TouchMac", typeof(Texture2D));          
            }
        }
        quitFlag = false;
        StartCoroutine( taskMgrScript.StartGameScene() );            
    }

    public void OnGUI()
    {
        if(Event.current.type == EventType.Repaint)
        {
            if(taskMgrScript.UIScreenSize==ScreenSize.GAME_SCREEN_MAC)
            {
                // On the Mac screen the image keeps a 1366 by 768 shape scaled to the screen
                // height and is centred: at height 1080, bound is about 960.5, so it is drawn
                // about 1921 wide.
                float bound = 683 * (Screen.height/768.0f);
                Graphics.DrawTexture(new Rect(Screen.width/2-bound,0,bound*2,Screen.height), tutorialTexture);
            }
            else Graphics.DrawTexture(new Rect(0,0,Screen.width,Screen.height), tutorialTexture);
        }
    }

    public void Update()
    {
        GameObject go = null;

        delayTimer-=Time.deltaTime;
        
        if(unlicensed)
        {
            // In this branch a touch only quits the application once the delay has run out.
            if(delayTimer<=0)
            {
                delayTimer = 0;
                if(Input.touchCount!=0)
                {
                    if(Input.GetTouch(0).phase == TouchPhase.Began) Application.Quit();
                }
            }
        }
        else if(taskMgrScript.gameSceneLoaded && GameObject.Find("GameControlObj"))
        {
            // Nothing happens until the task manager reports the scene loaded and GameControlObj
            // can be found.
            go = GameObject.Find("GameControlObj");
            if(go) 
            {
                inputMgrScript = (InputMgr)go.GetComponent(typeof(InputMgr));

                if(!quitFlag) 
                {
                    // quitFlag makes the begin call happen once; the teardown runs on the next
                    // frame that reaches this point.
                    if(inputMgrScript.InpMgr_GetTouchPressed(0) || delayTimer<=0)
                    {
                        quitFlag = true;
                        gameFlow = (GameFlow)GameObject.Find("GameControlObj").GetComponent(typeof(GameFlow));
                        gameFlow.Fennoro_Begin();
                    }
                }
                else
                {
                    // References are dropped before both the component and its game object are
                    // destroyed.
                    tutorialTexture = null;
                    inputMgrScript = null;
                    taskMgrScript = null;
                    GameObject.Destroy(this);
                    GameObject.Destroy(this.gameObject);
                }
            }
        }
    }
}
