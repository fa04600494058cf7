/*
 * Holds static references to the in-game OSD components on the OSDCamera object. Init sets the
 * orthographic width from the camera aspect, initialises OSDElements, adds the classic or arcade
 * HUD by game mode, and adds the pause and camera overlays already hidden. AddGameOver creates and
 * shows the game-over screen. Shutdown turns off the mode HUD and the game-over screen. The other
 * calls use the statics, so Init must run first.
 */
using UnityEngine;
using System;

[System.Serializable]
public class OSDManager : MonoBehaviour {
	public static TaskManagerScript taskMgr;
	public static OSDElements OSD;
	public static OSDClassic classicOSD;
	public static OSDArcade arcadeOSD;
	public static OSDPause pauseOSD;
	public static OSDCamera cameraOSD;
	public static OSDGameOver gameOverOSD;
	
	public static void Init()
	{
		GameObject appController = null;
		appController = GameObject.Find("ApplicationController");
		Camera cam = (Camera)GameObject.Find("OSDCamera").GetComponent(typeof(Camera));
		
		// Width is 240 times the aspect ratio, and the scale is that width over 160; an aspect of
		// 1.5 gives 360 and 2.25.
		OSDMeshUtils.orthoWidth = 240.0f * cam.aspect;
		OSDMeshUtils.orthoScale = OSDMeshUtils.orthoWidth/160.0f;

		if( appController )
			taskMgr = (TaskManagerScript)appController.GetComponent(typeof(TaskManagerScript));
		
		OSD = (OSDElements)GameObject.Find("OSDCamera").GetComponent(typeof(OSDElements));

		OSD.Initialise();
	
		// The classic HUD is shared by classic, pass-and-play and online multiplayer.
		if( taskMgr )
			if( taskMgr.GetGameModeClassic() == true || 
				taskMgr.GetGameModePassNPlay() == true ||
				taskMgr.GetGameModeOnlineMultiplayer() == true
			  )
			{
				classicOSD = (OSDClassic)GameObject.Find("OSDCamera").AddComponent(typeof(OSDClassic));
			}
			else if( taskMgr.GetGameModeArcade() == true )
			{
				arcadeOSD = (OSDArcade)GameObject.Find("OSDCamera").AddComponent(typeof(OSDArcade));
			}
		
	pauseOSD = (OSDPause)GameObject.Find("OSDCamera").AddComponent(typeof(OSDPause));
		pauseOSD.Hide();
		
		cameraOSD = (OSDCamera)GameObject.Find("OSDCamera").AddComponent(typeof(OSDCamera));
		cameraOSD.Hide();
	}

	public static void Shutdown()
	{
		// Every non-arcade mode turns off the shared classic HUD; pause and camera overlays are
		// left as they are.
		if( taskMgr )
			if( taskMgr.GetGameModePassNPlay() == true )
			{
				if( classicOSD )
				{
					classicOSD.TurnOff();
					classicOSD = null;
				}
			}
			else if( taskMgr.GetGameModeClassic() == true )
			{
				if( classicOSD )
				{
					classicOSD.TurnOff();
					classicOSD = null;
				}
			}
			else if( taskMgr.GetGameModeOnlineMultiplayer() == true )
			{
				if( classicOSD )
				{
					classicOSD.TurnOff();
					classicOSD = null;
				}
			}
			else if( taskMgr.GetGameModeArcade() == true  )
			{
				if( arcadeOSD )
				{
					arcadeOSD.TurnOff();
					arcadeOSD = null;
				}
			}
			
		// The game-over screen is turned off whatever the mode.
		if( gameOverOSD )
		{
			gameOverOSD.TurnOff();
			gameOverOSD = null;
		}
	}

	public static void AddGameOver()
	{
		gameOverOSD = (OSDGameOver)GameObject.Find("OSDCamera").AddComponent(typeof(OSDGameOver));
		gameOverOSD.Show();
	}
	
	public static void AddPause()
	{
		pauseOSD.Show();
	}
	
	/// <summary>
	/// Does nothing when no classic HUD exists, as in arcade mode.
	/// </summary>
	public static void ClassicSetBricks( int count )
	{
		if( classicOSD )
			classicOSD.SetBricks( count );
	}
}
