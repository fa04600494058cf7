/*
 * Runs a screenshot-and-share flow as a phase machine held in static fields. Show requests a
 * screenshot and enters TAKE_PICTURE. Update then moves through DO_FLASH, LOAD_PICTURE and
 * INTERFACE, and OnGUI draws the white flash or a paper-style panel with the photo, the buttons
 * and any popup. Awake computes the layout once. Update sets iPressedElement for OnGUI to
 * highlight, while OnGUI sets the popup OK rect that Update hit-tests on a later frame. The
 * continue button resumes the game and returns to IDLE. TurnOff drops the textures and destroys
 * the component.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;

[System.Serializable]
public class OSDCamera : MonoBehaviour
{
	private static int OSDLayer = 9;
	
	// Singleton INTs:
	private static TaskManagerScript		taskMgrScript;
	private static OnlineMultiplayerManagerScript onlineMgrScript;
	private static GameFlow					gameFlow;
	private static InputMgr					inpMgr;
	private static TowerSetUp				towerSetUpScript;
	
	/// <summary>
	/// Draws the text twice: first in black, shifted one pixel right and down, then in white at the
	/// given spot. It overrides the style's alignment, wrap and colour only for these two draws and
	/// then restores them, so the shared pCameraTextStyle keeps its own settings.
	/// </summary>
	private static void DropShadowLabel(Rect position, string text, GUIStyle style, TextAnchor anchor, bool wrap)
	{
		bool wasWithWrap;
		TextAnchor wasAlignment;
		Color wasFontColor;
		wasWithWrap = style.wordWrap;
		wasAlignment = style.alignment;
		wasFontColor = style.normal.textColor;
		style.alignment = anchor;
		style.wordWrap = wrap;
		
		// Rect is a struct, so this shift changes only the local copy.
		position.x++;
		position.y++;
		style.normal.textColor = Color.black;
        GUI.Label(position, text, style);
		
		position.x--;
		position.y--;
		style.normal.textColor = Color.white;
        GUI.Label(position, text, style);
		
		style.wordWrap = wasWithWrap;
		style.alignment = wasAlignment;
		style.normal.textColor = wasFontColor;
	}
	
	// Main Camera Variables
	private static Camera OSDCam;
	
	// Phase Variables:
	private static float fCameraFlashTimer = 0;
	/// <summary>
	/// The flash timer runs from 0 to 2, and the alpha rises from 0 to 1 and falls back.
	/// </summary>
	private static float fCameraFlashAlpha = 0;
	private static Texture2D pCameraFlashImage;
	private static Texture2D pPictureImage;
	private static float fPhotoWidth;
	private static float fPhotoHeight;
	
	// UI Button Textures:
	private static Texture2D pEmailImage;
	private static Texture2D pFacebookImage;
	private static Texture2D pAlbumImage;
	private static Texture2D pContinueImage;
	private static Texture2D pPopupButtonImage;
	
	private static Material pAdditiveMaterial;
	
	private static CameraPhase cameraPhase;
	
	/// <summary>
	/// Holds the vElementRect index of the button pressed this frame, or -1. Update clears it on
	/// every frame, and OnGUI reads it to draw the highlight.
	/// </summary>
	private static int iPressedElement;
	/// <summary>
	/// Index 0 is the photo, 1 email, 2 Facebook, 3 album and 4 continue. Index 0 is sized only in
	/// LOAD_PICTURE, once the photo's aspect is known.
	/// </summary>
	private static Rect[] vElementRect;
	private static float fDispY;
	private static float fDispX;
	private static float fInterfaceDrawWidth;
	private static float fInterfaceDrawHeight;
	private static float fTopHeight;
	private static float fMidHeight;
	private static float fBottomHeight;
	
	private static float fPhotoWToH;
	private static float fPhotoHToW;
	
	private static float fButtonSize;
	
	// Popup Buttons:
	private static float fPopupHeight;
	private static float fPopupPaperMidHeight;
	private static float fPopupPaperTopBotHeight;
	private static float fPopupPaperY;

	private static bool bPopupShowOK;
	private static bool bPopupShowCancel;
	
	private static Rect rPopupOKRect;
	private static Rect rPopupCancelRect;
	
	/// <summary>
	/// 0 means no popup, 1 means mail can't be composed, and 2 means a Facebook publish is already
	/// running.
	/// </summary>
	private static int iCurrentPopup = 0;
	
	private static GUIStyle pCameraTextStyle;
	
	// Bools to remember actions:
	private static bool bWantFacebookPublish = false;
	
	private static string sDeviceName;
	
	public virtual void Awake()
	{
		// A tiny white texture that OnGUI tints, both for the full-screen flash and for the dim
		// overlay.
		Color[] whiteFlash = new Color[2];
		whiteFlash[0] = Color.white;
		whiteFlash[1] = Color.white;
		
        // prepare screenshot canvas:
        pCameraFlashImage = new Texture2D(2,1,TextureFormat.RGB24,false);
		pCameraFlashImage.SetPixels(whiteFlash, 0);
        pCameraFlashImage.Apply();
		
		// A 2x2 placeholder; LoadImage later replaces its size and pixels.
		pPictureImage = new Texture2D(2,2,TextureFormat.RGB24,false);
		pPictureImage.Apply();
		pEmailImage = (Texture2D) Resources.Load("Textures/Button_Challenge_email", typeof(Texture2D));
		pFacebookImage = (Texture2D) Resources.Load("Textures/facebook_icon", typeof(Texture2D));
		pAlbumImage = (Texture2D) Resources.Load("Textures/Button_Photo_album", typeof(Texture2D));
		pContinueImage = (Texture2D) Resources.Load("Textures/Button_PlayWithSticker", typeof(Texture2D));
		pPopupButtonImage = (Texture2D) Resources.Load("Textures/Button_PaperSlip", typeof(Texture2D));
		pAdditiveMaterial = (Material) Resources.Load("Materials/ButtonHighlight", typeof(Material));
        
		
		// Initial Set-Up
		cameraPhase = CameraPhase.IDLE;
		
		// These lookups need both scene objects and their components to exist; otherwise the casts
		// or the later calls fail.
		taskMgrScript = (TaskManagerScript) GameObject.Find("ApplicationController").GetComponent(typeof(TaskManagerScript));
		onlineMgrScript = (OnlineMultiplayerManagerScript) GameObject.Find("ApplicationController").GetComponent(typeof(OnlineMultiplayerManagerScript));
		gameFlow = (GameFlow) GameObject.Find("GameControlObj").GetComponent(typeof(GameFlow));
		inpMgr = (InputMgr) GameObject.Find("GameControlObj").GetComponent(typeof(InputMgr));
		towerSetUpScript = (TowerSetUp) GameObject.Find("GameControlObj").GetComponent(typeof(TowerSetUp));
		
		// For a 320x480 UI this gives a 288x432 panel, a 64.8 button size, offsets of 16 and 24,
		// and bands of 64.8, 302.4 and 64.8 in height.
		fInterfaceDrawWidth = (float)taskMgrScript.UIWidth*.9f;
		fInterfaceDrawHeight = (float)taskMgrScript.UIHeight*.9f;
		fButtonSize = fInterfaceDrawHeight*.15f;
		fDispX = ((float)taskMgrScript.UIWidth-fInterfaceDrawWidth)/2;
        fDispY = ((float)taskMgrScript.UIHeight-fInterfaceDrawHeight)/2;
		fTopHeight = fInterfaceDrawHeight * .15f;
		fMidHeight = fInterfaceDrawHeight * .7f;
		fBottomHeight = fInterfaceDrawHeight * .15f;
		
		vElementRect = new Rect[5];
		vElementRect[1].width = vElementRect[1].height = fButtonSize;
		// Buttons 1 to 3 are centred at 1/5, 1/2 and 4/5 of the panel width and sit 55% down it.
		// With the 320x480 numbers, button 1 lands at x=41.2, y=261.6.
		vElementRect[1].x = fDispX + fInterfaceDrawWidth/5*1 - fButtonSize/2;
		vElementRect[1].y = fDispY + fInterfaceDrawHeight*.55f;
		
		vElementRect[2].width = vElementRect[2].height = fButtonSize;
		vElementRect[2].x = fDispX + fInterfaceDrawWidth/2 - fButtonSize/2;
		vElementRect[2].y = fDispY + fInterfaceDrawHeight*.55f;
		
		vElementRect[3].width = vElementRect[3].height = fButtonSize;
		vElementRect[3].x = fDispX + fInterfaceDrawWidth/5*4 - fButtonSize/2;
		vElementRect[3].y = fDispY + fInterfaceDrawHeight*.55f;
		
		// The continue button is half-size and inset from the panel's bottom-right corner by 0.9
		// button sizes, which puts it at about (245.7, 397.7) in the example.
		vElementRect[4].width = vElementRect[4].height = fButtonSize/2;
		vElementRect[4].x = fDispX + fInterfaceDrawWidth - fButtonSize*.9f;
		vElementRect[4].y = fDispY + fInterfaceDrawHeight - fButtonSize*.9f;
		
		iCurrentPopup = 0;
		
		pCameraTextStyle = new GUIStyle();
		pCameraTextStyle.normal.background = null;
		pCameraTextStyle.normal.textColor=Color.black;
		pCameraTextStyle.font = taskMgrScript.UIFont;
		pCameraTextStyle.alignment = TextAnchor.MiddleCenter;
		pCameraTextStyle.wordWrap = true;
		
		bWantFacebookPublish = false;
		
		sDeviceName = SysInfoLibPlugin.SI_GetDeviceFamilyName();
	}

	/// <summary>
	/// The touch position counts y from the bottom of the screen, while the GUI rects count from
	/// the top, so y is flipped against Screen.height. All four edges count as inside.
	/// </summary>
	private static bool TouchInRect(Rect rect, Vector3 pos)
	{
		return ((pos.x >= rect.x) && (Screen.height - pos.y >= rect.y) && (pos.x <= rect.x + rect.width) && (Screen.height - pos.y <= rect.y + rect.height));	
	}
	
	public virtual void Update()
	{
		iPressedElement = -1;
		
		if(cameraPhase == CameraPhase.TAKE_PICTURE)
		{
		    // Leaves TAKE_PICTURE once the plugin no longer reports the request made in Show as
		    // pending.
		    if (SysInfoLibPlugin.SI_ScreenshotRequested() == 0)
			{
				cameraPhase = CameraPhase.DO_FLASH;
			}
			
		}else if(cameraPhase == CameraPhase.DO_FLASH)
	    {
		    // The timer climbs at 25 per second to the halfway mark of 1, which takes about 0.04
		    // s. It then climbs at 15 per second to 2, about 0.067 s more. The alpha follows it,
		    // rising from 0 to 1 and falling back to 0.
		    float fFlashDuration = 2.0f;
			float fFlashHalfWay = fFlashDuration/2;
			float fSpeedup1 = 25;
			float fSpeedup2 = 15;
			float delta = taskMgrScript.RealTimerDelta();
			
			if (fCameraFlashTimer < fFlashHalfWay)
		    {
			    fCameraFlashTimer += delta * fSpeedup1;
				// Clamping at halfway means the shutter sound plays once, on the frame the peak is
				// crossed.
				if (fCameraFlashTimer>=fFlashHalfWay)
				{
					fCameraFlashTimer = fFlashHalfWay;
					// Stops any shutter already playing before starting it again.
					AudioManager.StopSoundEffect((int)SoundEffectsIDs.CAMERA_SHUTTER);
					AudioManager.Play(AudioTag.SOUNDFX, (int)SoundEffectsIDs.CAMERA_SHUTTER, 1.0f, 1.0f, false);
				}
			    fCameraFlashAlpha = fCameraFlashTimer/fFlashHalfWay;
			}else
		    {
				fCameraFlashTimer += delta * fSpeedup2;	
			    if ( fCameraFlashTimer >= fFlashDuration)
				    fCameraFlashTimer = fFlashDuration;
			    // On the way down, a timer of 1.5 gives an alpha of 1 − 0.5/1 = 0.5.
			    fCameraFlashAlpha = 1.0f-((fCameraFlashTimer-fFlashHalfWay)/fFlashHalfWay);
			}
			
			if ( fCameraFlashAlpha < 0 )
				fCameraFlashAlpha = 0;
			else if ( fCameraFlashAlpha > 1.0f )
				fCameraFlashAlpha = 1.0f;
			
			// The timer is reset so that the next Show starts its flash from zero.
			if ( fCameraFlashTimer >= fFlashDuration )
			{
				cameraPhase = CameraPhase.LOAD_PICTURE;
				fCameraFlashTimer = 0;
			}
		}else if(cameraPhase == CameraPhase.LOAD_PICTURE)
	    {
			string sLocalFilename = null;
			int iLocalFileSize = 0;
			byte[] vLocalImageBytes = null;
			
			// Reads the whole screenshot file and decodes it into pPictureImage. LoadImage resizes
			// the texture, which is why the width and height are read back afterwards.
			if (SysInfoLibPlugin.SI_HaveLastScreenshot () != 0)
			{
				sLocalFilename = SysInfoLibPlugin.SI_GetLastScreenshotFilename();
				
				iLocalFileSize = IOUtil.IOU_FileSize(sLocalFilename);
				IOUtil.IOU_OpenFile(sLocalFilename, EIOUMode.IO_READ);
				vLocalImageBytes = IOUtil.IOU_ReadBytes(iLocalFileSize);
				IOUtil.IOU_CloseFile();
				
				pPictureImage.LoadImage(vLocalImageBytes);
				pPictureImage.Apply();
				
				fPhotoWidth = pPictureImage.width;
				fPhotoHeight = pPictureImage.height;
			}else
		    {
				sLocalFilename = null;
				iLocalFileSize = 0;
				vLocalImageBytes = null;
				pPictureImage.LoadImage(vLocalImageBytes);
				pPictureImage.Apply();
				// With no screenshot, a fixed 480x960 size, an aspect of 0.5, is used to lay out
				// the photo rect.
				fPhotoWidth = 480;
				fPhotoHeight = 960;
			}
			
			
			
			fPhotoWToH = fPhotoWidth/fPhotoHeight;
			fPhotoHToW = fPhotoHeight/fPhotoWidth;
			
			// The photo is 40% of the panel height, with its width set by the aspect, and it is
			// centred on the UI width. At a 432 panel height with 480x960 this gives 86.4x172.8 at
			// x=116.8, y=68.8.
			vElementRect[0].height = fInterfaceDrawHeight*.4f;
			vElementRect[0].width = vElementRect[0].height*fPhotoWToH;
			vElementRect[0].x = (taskMgrScript.UIWidth-vElementRect[0].width)/2;
			vElementRect[0].y = fDispY+fTopHeight-20;
			
			cameraPhase = CameraPhase.INTERFACE;
		}else if(cameraPhase == CameraPhase.INTERFACE)
	    {
			// The publish is put off until a login is seen, because the login started by the
			// button may finish on a later frame. This check repeats on every INTERFACE frame.
			if (bWantFacebookPublish)
		    {
				if (SocialLibPlugin.SL_IsLoggedIntoFacebook() != 0)
			    {
				    SocialLibPlugin.SL_PublishImageToFacebook(SysInfoLibPlugin.SI_GetLastScreenshotFilename());
					bWantFacebookPublish = false;
				}
			}
			
			// Buttons are hit-tested only while no popup is open, so an open popup takes all
			// input.
			if (iCurrentPopup == 0)
		    {
				bool bTouchBegan = inpMgr.InpMgr_GetTouch(0);
				bool bTouchReleased = inpMgr.InpMgr_GetTouchReleased(0);
				Vector3 vTouchPos = inpMgr.InpMgr_GetTouchPos(0);
				
				// The photo rect is tested first, and a touch on it does nothing. Because this is
				// an else-if chain, only the first rect that matches acts.
				if (TouchInRect(vElementRect[0], vTouchPos))
				{
				}else if (TouchInRect(vElementRect[1], vTouchPos))
				{
					// A touch that begins highlights the button; its action runs only when the
					// release falls inside the same rect.
					if (bTouchBegan)
					{
						iPressedElement = 1;
					}else if (bTouchReleased)
				    {
						if (CLLibPlugin.CL_IsComposeMailSupported() != 0 && CLLibPlugin.CL_CanComposeMail() != 0)
					    {
							string gameBodyText = null;
							// If the game is online multiplayer, use the challenge email:
							if(taskMgrScript.GetGameModeOnlineMultiplayer())
							{  
								gameBodyText = "<html><body>" + 
									  		   "<p>Check out my Fennoro Tower! - I'm playing " + onlineMgrScript.GetCurrentGameOpponentDisplayName() + " online!</p>" + 
									           "<p>My Fennoro Username is '" + ProfileManager.GetOnlineUserName_Display() + "'</p>" + 
									           "<p>Think you can beat me? Are you up to the challenge?</p>" + 
									           "<p>Then DOWNLOAD IT NOW and let's find out!</p>" + 
									           "<p>You can get Fennoro on the App Store HERE:</p>" + 
									  		   "<a href=\"" + SysInfoLibPlugin.SI_GetAppPurchaseLink() + "\">" + "<img src=" + "\"http://cs.studio.example/crosssell_iphone_data/fennoro_appstore_comboicon.png\"></a>" + 
											   "<p>And - keep Fennoro installed for new content and updates!</p>" + 
									  		   "</body></html>";
							}
							// Check whether this is classic mode, if it is we can use a specific email:
							else if(taskMgrScript.GetGameModeClassic())
							{  
								gameBodyText = "<html><body>" + 
									  		   "<p>Check out my Fennoro Tower! - " + towerSetUpScript.height + " Layers!!</p>" + 
									           "<p>If you don't have Fennoro installed already... DOWNLOAD IT NOW! It's ridiculously ADDICTIVE.</p>" + 
									           "<p>You can get Fennoro on the App Store HERE:</p>" + 
									  		   "<a href=\"" + SysInfoLibPlugin.SI_GetAppPurchaseLink() + "\">" + "<img src=" + "\"http://cs.studio.example/crosssell_iphone_data/fennoro_appstore_comboicon.png\"></a>" + 
											   "<p>And - keep Fennoro installed for new content and updates!</p>" + 
									  		   "</body></html>";
							}
				
							// Attaches the last screenshot as a JPEG named "My Tower.jpg".
							CLLibPlugin.CL_TriggerComposeMail(null, null, null, "Check out my Fennoro Tower!", gameBodyText, true, SysInfoLibPlugin.SI_GetLastScreenshotFilename(), "image/jpeg", "My Tower.jpg");
						}else
					    {
							iCurrentPopup = 1;
						}
					}
				}else if (TouchInRect(vElementRect[2], vTouchPos))
			    {
					if (bTouchBegan)
					{
						iPressedElement = 2;
					}else if (bTouchReleased)
					{
						// If a publish is already running, popup 2 opens. Otherwise the flag is
						// set, a login is started if one is needed, and the publish itself runs at
						// the top of the INTERFACE branch.
						if (SocialLibPlugin.SL_IsPublishingImageToFacebook() == 1)
						{
							iCurrentPopup = 2;
						}else
					    {
							bWantFacebookPublish = true;
							
							if (SocialLibPlugin.SL_IsLoggedIntoFacebook() == 0)
						    {
								SocialLibPlugin.SL_LoginToFacebook();
						    }
						}
					}
				}else if (TouchInRect(vElementRect[3], vTouchPos))
			    {
					if (bTouchBegan)
					{
						iPressedElement = 3;
					}else if (bTouchReleased)
					{
						SysInfoLibPlugin.SI_PutLastScreenshotInAlbum();
					}
				}else if (TouchInRect(vElementRect[4], vTouchPos))
			    {
					if (bTouchBegan)
					{
						iPressedElement = 4;
					}else if (bTouchReleased)
					{
						// Besides resuming the game and returning to IDLE, it clears touch 0's
						// pressed and released state, so this release does not reach the game's
						// input.
						gameFlow.ResumeFromCameraMode();
						cameraPhase = CameraPhase.IDLE;
						  
						inpMgr.InpMgr_TouchClearPressedReleased(0);
					}
				}
			}else
		    {
				if (iCurrentPopup == 1) // Email PopUp
				{
					// Both popups use the same height and show only an OK button.
					fPopupHeight = fInterfaceDrawHeight*.4f;
					bPopupShowOK = true;
					bPopupShowCancel = false;
				}else if (iCurrentPopup == 2) // Facebook PopUp
				{
					fPopupHeight = fInterfaceDrawHeight*.4f;
					bPopupShowOK = true;
					bPopupShowCancel = false;
				}
				
				// The popup is split into a middle half with a quarter above and a quarter below.
				// With a height of 172.8 that is 86.4 for the middle and 43.2 for each edge,
				// centred on Screen.height.
				fPopupPaperMidHeight = fPopupHeight*.5f;
				fPopupPaperTopBotHeight = (fPopupHeight-fPopupPaperMidHeight)/2;
			    fPopupPaperY = (Screen.height-fPopupHeight)/2;
				
				if (iCurrentPopup == 1)
				{
					// rPopupOKRect is set by OnGUI's last repaint. A release inside it closes the
					// popup, and releases elsewhere are ignored.
					if (inpMgr.InpMgr_GetTouchReleased(0))
					{
						Vector3 vTouchPos = inpMgr.InpMgr_GetTouchPos(0);
						
						if (TouchInRect(rPopupOKRect, vTouchPos))
						{
							iCurrentPopup = 0;
						}
					}
				}else if (iCurrentPopup == 2)
				{
					if (inpMgr.InpMgr_GetTouchReleased(0))
					{
						Vector3 vTouchPos = inpMgr.InpMgr_GetTouchPos(0);
						
						if (TouchInRect(rPopupOKRect, vTouchPos))
						{
							iCurrentPopup = 0;
						}
					}
				}
			}
		}
	}
	
	public virtual void Hide()
	{
		// Disabling the component stops Unity from calling Update and OnGUI.
		this.enabled = false;
	}
	
	public virtual void Show()
	{ 
		// Starts only when the component is idle and no screenshot is pending, so calls made
		// during a flow that is already running are ignored.
		if ((SysInfoLibPlugin.SI_ScreenshotRequested() == 0) && (cameraPhase == CameraPhase.IDLE))
		{
			SysInfoLibPlugin.SI_RequestScreenshot();
			cameraPhase = CameraPhase.TAKE_PICTURE;
			fCameraFlashTimer = 0;
			
			StatLog.LogStat(EStatItem.CAMERA_USED, 0);
			
			this.enabled = true;
		}	
	}
	
	public virtual void TurnOff()
	{
		Hide();
		
		// These fields are static, so they outlive the instance unless they are cleared here
		// before the component is destroyed.
		pCameraFlashImage = null;
		pPictureImage = null;
		pEmailImage = null;
		pFacebookImage = null;
		pAlbumImage = null;
		pContinueImage = null;
		pPopupButtonImage = null;
		pAdditiveMaterial = null;
		vElementRect = null;
		pCameraTextStyle = null;
		
		UnityEngine.Object.Destroy(this);
	}
	
	public virtual void OnGUI()
	{
		// OnGUI runs several times per frame, once for each GUI event, so drawing is limited to
		// the Repaint pass.
		if (Event.current.type.Equals(EventType.Repaint))
        {
			// Should Be called only NOW once, when the picture has been taked:
			if (cameraPhase == CameraPhase.DO_FLASH)
		    {
			    Rect flashRect = new Rect(0, 0, Screen.width, Screen.height);
				Color tempColor = new Color();
				tempColor.r = 1.0f;
				tempColor.g = 1.0f;
				tempColor.b = 1.0f;
				tempColor.a = fCameraFlashAlpha;
				// Stretches the white texture over the whole screen, tinted by the current flash
				// alpha.
				Graphics.DrawTexture(flashRect, pCameraFlashImage, flashRect, 0, 0, 0, 0, tempColor);
			}else if(cameraPhase == CameraPhase.INTERFACE)
			{
				Rect destRect = new Rect();
				Color tempColor = new Color();
				
				GUI.skin = taskMgrScript.fennoroSkin;
				
				destRect.x = 0;
				destRect.y = 0;
				destRect.width = Screen.width;
				destRect.height = Screen.height;
				
				tempColor.r = 0.2f;
				tempColor.g = 0.2f;
				tempColor.b = 0.2f;
				tempColor.a = 0.4f;
				
				// Dims the game behind the panel with a grey at 0.4 alpha.
				Graphics.DrawTexture(destRect, pCameraFlashImage, destRect, 0, 0, 0, 0, tempColor);
				destRect.x = fDispX;
				destRect.y = fDispY;
				destRect.width = fInterfaceDrawWidth;
				destRect.height = fTopHeight;
				Graphics.DrawTexture(destRect, taskMgrScript.paperTop);
				
				destRect.x = fDispX;
				destRect.y = fDispY + fTopHeight;
				destRect.width = fInterfaceDrawWidth;
				// The middle band is drawn as two stacked halves, each fMidHeight/2 tall.
				destRect.height = fMidHeight/2;
				Graphics.DrawTexture(destRect, taskMgrScript.paperMiddle);
				
				destRect.x = fDispX;
				destRect.y = fDispY + fTopHeight + fMidHeight/2;
				destRect.width = fInterfaceDrawWidth;
				destRect.height = fMidHeight/2;
				Graphics.DrawTexture(destRect, taskMgrScript.paperMiddle);
				
				destRect.x = fDispX;
				destRect.y = fDispY + fTopHeight + fMidHeight;
				destRect.width = fInterfaceDrawWidth;
				destRect.height = fBottomHeight;
				Graphics.DrawTexture(destRect, taskMgrScript.paperBottom);
				
				Graphics.DrawTexture(vElementRect[0], pPictureImage);
				
				
				Graphics.DrawTexture(vElementRect[1], pEmailImage);
				// Each label sits 1.1 button heights below its button, is 1.4 times as wide and is
				// shifted left by 0.2 widths so it stays centred. At a button size of 64.8 that is
				// 90.72 wide, starting 12.96 left.
				destRect = vElementRect[1];
				destRect.x -= destRect.width*.2f;
				destRect.y += destRect.height*1.1f;
				destRect.width *= 1.4f;
				DropShadowLabel(destRect, "Send Email", pCameraTextStyle, TextAnchor.UpperCenter, true);	
				
				Graphics.DrawTexture(vElementRect[2], pFacebookImage);
				destRect = vElementRect[2];
				destRect.x -= destRect.width*.2f;
				destRect.y += destRect.height*1.1f;
				destRect.width *= 1.4f;
				DropShadowLabel(destRect, "To Facebook", pCameraTextStyle, TextAnchor.UpperCenter, true);	
				
				Graphics.DrawTexture(vElementRect[3], pAlbumImage);
				destRect = vElementRect[3];
				destRect.x -= destRect.width*.2f;
				destRect.y += destRect.height*1.1f;
				destRect.width *= 1.4f;
				DropShadowLabel(destRect, "To Photo Album", pCameraTextStyle, TextAnchor.UpperCenter, true);	
				
				Graphics.DrawTexture(vElementRect[4], pContinueImage);
				
				// The highlight is 1.5 times the button size and is shifted by a quarter on each
				// axis, so it shares the button's centre.
				if (iPressedElement != -1)
			    {
					Rect additiveRect = new Rect();
					additiveRect = vElementRect[iPressedElement];
					additiveRect.x -= additiveRect.width*.25f;
					additiveRect.y -= additiveRect.height*.25f;
					additiveRect.width *= 1.5f;
					additiveRect.height *= 1.5f;
					Graphics.DrawTexture(additiveRect, taskMgrScript.highlightTexture, pAdditiveMaterial);
				}
			
				if (iCurrentPopup != 0)
			    {
					destRect.x = 0;
					destRect.y = 0;
					destRect.width = Screen.width;
					destRect.height = Screen.height;
					// tempColor still holds the grey dim from above, so this second overlay
					// darkens the panel behind the popup.
					Graphics.DrawTexture(destRect, pCameraFlashImage, destRect, 0, 0, 0, 0, tempColor);
					
					destRect.x = fDispX;
					destRect.y = fPopupPaperY;
					destRect.width = fInterfaceDrawWidth;
					destRect.height = fPopupPaperTopBotHeight;
					Graphics.DrawTexture(destRect, taskMgrScript.paperTop);
					
					destRect.x = fDispX;
					destRect.y = fPopupPaperY+fPopupPaperTopBotHeight;
					destRect.width = fInterfaceDrawWidth;
					destRect.height = fPopupPaperMidHeight;
					Graphics.DrawTexture(destRect, taskMgrScript.paperMiddle);
					
					destRect.x = fDispX;
					destRect.y = fPopupPaperY+fPopupPaperTopBotHeight+fPopupPaperMidHeight;
					destRect.width = fInterfaceDrawWidth;
					destRect.height = fPopupPaperTopBotHeight;
					Graphics.DrawTexture(destRect, taskMgrScript.paperBottom);
					destRect.x = fDispX;
					destRect.y = fPopupPaperY;
					destRect.width = fInterfaceDrawWidth;
					destRect.height = fPopupHeight;
					// When a button is shown, the text takes only the top 66% of the popup.
					if (bPopupShowOK || bPopupShowCancel)
						destRect.height *= .66f;
					
					if (iCurrentPopup == 1)
			        {
						DropShadowLabel(destRect, "Sorry, you need to set up a Mail Account first", pCameraTextStyle, TextAnchor.MiddleCenter, true);	
					}else if (iCurrentPopup == 2)
					{
						DropShadowLabel(destRect, "Sorry, you're already publishing a Photo to Facebook..", pCameraTextStyle, TextAnchor.MiddleCenter, true);	
					}
					
					if (bPopupShowOK && bPopupShowCancel)// Draw two buttons
					{
						rPopupOKRect = destRect;
						rPopupOKRect.y += destRect.height/4*3;
						rPopupOKRect.height /= 2;
						rPopupOKRect.width /= 2;
						Graphics.DrawTexture(rPopupOKRect, pPopupButtonImage);
						DropShadowLabel(rPopupOKRect, "OK", pCameraTextStyle, TextAnchor.MiddleCenter, true);	
						
						rPopupCancelRect = rPopupOKRect;
						rPopupCancelRect.x += rPopupCancelRect.width;
						Graphics.DrawTexture(rPopupCancelRect, pPopupButtonImage);
						DropShadowLabel(rPopupCancelRect, "Cancel", pCameraTextStyle, TextAnchor.MiddleCenter, true);	
						
					}else if (bPopupShowOK)// Draw only OK Buttion
					{
						// The OK rect starts 3/4 of the way down the text area and is half as
						// tall. For a popup height of 172.8, the text area is 114.048, so OK
						// starts 85.536 below the popup top and is 57.024 tall.
						rPopupOKRect = destRect;
						rPopupOKRect.y += destRect.height/4*3;
						rPopupOKRect.height /= 2;
						Graphics.DrawTexture(rPopupOKRect, pPopupButtonImage);
						DropShadowLabel(rPopupOKRect, "OK", pCameraTextStyle, TextAnchor.MiddleCenter, true);	
					}else if (bPopupShowCancel) // Draw only Cancel Button
					{
						rPopupCancelRect = destRect;
						rPopupCancelRect.y += destRect.height/4*3;
						rPopupCancelRect.height /= 2;
						Graphics.DrawTexture(rPopupCancelRect, pPopupButtonImage);
						DropShadowLabel(rPopupCancelRect, "Cancel", pCameraTextStyle, TextAnchor.MiddleCenter, true);	
					}
				}
			}
		}
	}
	
}
