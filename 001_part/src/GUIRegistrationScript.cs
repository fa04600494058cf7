using System;
using UnityEngine;
 
/// <summary>
/// Registration screen where the player picks a user name and e-mail before going online. Awake
/// resolves the managers, loads textures, builds the layout and may start an automatic check right
/// away. OnGUI draws the screen and reads the text fields back every GUI pass. Update routes input,
/// animates the buttons and polls the online manager through three flags, verifyingUserName,
/// tryingToConnect and waitingTologinInExistingAccount, each of which starts a request and waits
/// for its error code.
/// </summary>
[System.Serializable]
public class GUIRegistrationScript : MonoBehaviour {
	
	/// <summary>
	/// Found with GetComponent on this same GameObject in Awake; it owns popups, input data and
	/// navigation, and most screen decisions are made by querying its popup type and message.
	/// </summary>
	public MenuControllerScript parentScript;	// Stores our Middleman
 	public TaskManagerScript taskMgrScript;
 	public OnlineMultiplayerManagerScript onlineMgrScript;
 	
	/// <summary>
	/// Unscaled; it is multiplied by uiScaleFactor.y whenever the suggestion list closes and the
	/// paper shrinks back.
	/// </summary>
	public float NORMAL_HEIGHT = 166; // Stores the normal height of the mid-section of the paper
	/// <summary>
	/// Unscaled; SetupSuggestionsList multiplies it by uiScaleFactor.y when it grows the paper to
	/// fit the list.
	/// </summary>
	public float LARGE_HEIGHT = 260;	// Stores the larger height (which occurs when the suggested user names are displayed) of the mid-section of the paper
 	
	// screen layout members
 	public string editUserEmail = String.Empty;
 	/// <summary>
 	/// Overwritten every OnGUI pass from the name field and then sanitised; this is the value sent
 	/// with each check, register and connect request.
 	/// </summary>
 	public string editUserName = String.Empty;
 	/// <summary>
 	/// Set once the availability check reports AccountAlreadyExists or AccountDoesNotExist and
 	/// RegisterAccount is started; Update polls the registration result while it is true.
 	/// </summary>
 	public bool tryingToConnect = false;
 	/// <summary>
 	/// Set whenever CheckUsernameAvailable is started, from Awake or from the register button;
 	/// cleared when Update maps a result or a timeout to a popup.
 	/// </summary>
 	public bool verifyingUserName = false;
	/// <summary>
	/// Set when registration reports AccountAlreadyExists and ConnectToServer is started instead;
	/// Update then waits for a successful connection or an error.
	/// </summary>
	public bool waitingTologinInExistingAccount = false;
	/// <summary>
	/// True only while the automatic check from Awake is running; it keeps OnGUI from sanitising
	/// the saved name, and on failure it makes Update wipe the saved profile.
	/// </summary>
	public bool bAttemptingAutoGCLogin = false;
 	 
 	/// <summary>
 	/// Re-fetched from parentScript each Update while not transitioning, and reset in SetupScreen.
 	/// </summary>
 	public UIInputData uiInput;
 	public UISideBlocks sideBlocks;
 	
 	// UI Objects on the screen
	public UITextObject userNameTextObject;
	public UITextObject userEmailTextObject;
	public UITextObject userNameTitleObject;
	public UITextObject userEmailTitleObject;
	public UIPaperObject paperBackground;
	public UIHeaderStickerObject headerStickerObject;
	public UIButtonObject backButton;
	public UIButtonObject registerButton;
	public Texture2D onlineTexture;

	public Texture2D registerButtonTexture;
	public Texture2D stickerOnline;
	public UITextureObject titleObject;
	public Texture2D boostsWhiteBGBox;
	public UITextureObject titleStickerObject;
 	
 	/// <summary>
 	/// Recomputed every OnGUI pass from whether the sanitised user name is empty; it gates both the
 	/// press and the release checks on the register button.
 	/// </summary>
 	public bool disableRegisterButton = false;
 	/// <summary>
 	/// While true, Update skips all interaction handling and runs the shrink animation on both
 	/// buttons instead of the shake.
 	/// </summary>
 	public bool transitionAway = false;
 	
 	// buttons that are transitioning away
 	public RegButtonIDs clickedButton;
 	/// <summary>
 	/// Rebuilt from zero each transition frame; it counts how many of the two buttons have reached
 	/// FULLY_DONE.
 	/// </summary>
 	public int doneCount; // a hack to let me transition two buttons at once.
 	
 	// line positions
 	public float posX = 0f;
 	public float posY = 0f;
 	
 	// some background section container variables
 	public Texture2D tempBGTexture;
 	
 	// Device ID
 	public string uniqueDeviceID;
 	

 	// suggested User Name Member Variables
 	public bool displaySuggestionsList = false;
 	/// <summary>
 	/// One button per suggested name, sized in SetupSuggestionsList; divisionLines is a parallel
 	/// array of the same length and OnGUI indexes both with the same i.
 	/// </summary>
 	public UIButtonObject[] suggestedUserNameButtons;
 	public UILineObject[] divisionLines;
 	
 	/// <summary>
 	/// Latched from the popup checks on release and cleared again as soon as they are acted on.
 	/// </summary>
 	public bool yesButtonClicked = false;
 	public bool noButtonClicked = false;
 	/// <summary>
 	/// Set when the player accepts the Facebook popup; Update polls the plugin until details are
 	/// available, copies them into the fields and clears it.
 	/// </summary>
 	public bool registerUsingFacebook = false;
	
	/// <summary>
	/// Order matters here: the managers are looked up first because SetupScreen reads textures from
	/// taskMgrScript and clears errors on onlineMgrScript, LoadUIAssetRegistration must come before
	/// SetupScreen because the layout is sized from the loaded textures, and SetupScreen fills
	/// editUserName from the profile before the check below reads it.
	/// </summary>
	public virtual void Awake () {
		
		GameObject appController = null;

		//find applicationcontroller script
		appController = GameObject.Find("ApplicationController");
		//if ApplictionController found (should be)
		if (appController)
		{
			// The rest of Awake calls both managers directly, so it relies on this lookup
			// succeeding.
			taskMgrScript = (TaskManagerScript) appController.GetComponent(typeof(TaskManagerScript));
			onlineMgrScript = (OnlineMultiplayerManagerScript) appController.GetComponent(typeof(OnlineMultiplayerManagerScript));
		}

	
		parentScript = (MenuControllerScript)GetComponent(typeof(MenuControllerScript));
		
		// The hardware id is passed with every availability, register and connect request made
		// from this screen.
		uniqueDeviceID = SysInfoLibPlugin.SI_GetHardwareID();
		
		LoadUIAssetRegistration();
		
		SetupScreen();

		// Check if we need to perform a quick auto login with username/email from GC
		bAttemptingAutoGCLogin = false;
		// A saved name that passes this test skips manual entry: the same flags, popup and request
		// are used as on a register-button release, so the verifyingUserName polling in Update
		// handles the result.
		if(onlineMgrScript.GetUserNameHasGameCentre(editUserName))
		{
			bAttemptingAutoGCLogin = true;
			clickedButton = RegButtonIDs.REGISTER;
			verifyingUserName = true;
			parentScript.DefinePopup(PopupMessageType.REGISTERING, null, PopupType.NOTICE, PopupSize.SMALL);
			
			// Perform an initial check to see if their username or email is available before moving onto the next screen
			onlineMgrScript.StartCoroutine_Auto(onlineMgrScript.CheckUsernameAvailable(editUserName, editUserEmail, uniqueDeviceID));
		}
		else
		{
			// Otherwise the Facebook yes/no popup is offered; its answer is handled in
			// UpdateRegistrationInteractions.
			if(!taskMgrScript.disableFacebook)
			{
				parentScript.DefinePopup(PopupMessageType.REGISTER_USING_FACEBOOK, null, PopupType.YES_NO_IMGCONFIRM, PopupSize.SMALL);
			}
		}
		
	}
	
	/// <summary>
	/// Each texture is loaded from a Resources path; EndScene drops these references and unloads
	/// unused assets.
	/// </summary>
	public virtual void LoadUIAssetRegistration()
	{
		// Texts
		onlineTexture					 = (Texture2D)Resources.Load("Textures/Button_Online", typeof(Texture2D));
		
		// Text
		stickerOnline					 = (Texture2D)Resources.Load("Textures/sticker_online", typeof(Texture2D));
		
		// Buttons
		registerButtonTexture			= (Texture2D)Resources.Load("Textures/Button_register", typeof(Texture2D));

		// Edit Box
		boostsWhiteBGBox                = (Texture2D)Resources.Load("Textures/boost_Box", typeof(Texture2D));
	}		
	
	
	/// <summary>
	/// Positions are written in base units plus the platform X offset, then multiplied by
	/// uiScaleFactor. For example, the header x is (111 + offset) * scale.x, so an offset of 0 and
	/// a scale of 1.5 give 166.5.
	/// </summary>
	public virtual void SetupScreen()
	{
		Vector2 startScale = new Vector2(0.1f,0.1f);
		int uiBtnRotation = 0;
		float btnSpeed = 12f;
		
		Rect tempRect;
		
		sideBlocks = new UISideBlocks();
		// One Rect is reused for every object; Rect is a struct, so each constructor receives a
		// copy and later edits here do not move objects already built.
		tempRect = new Rect();
		
			// HEADER - 'ONLINE'

			tempRect.x = (111 + taskMgrScript.GetUIPlatformOffsetX()) * TaskManagerScript.uiScaleFactor.x;
			tempRect.y = 24 * TaskManagerScript.uiScaleFactor.y;
			tempRect.width = onlineTexture.width * TaskManagerScript.uiScaleFactor.x;
			tempRect.height = onlineTexture.height* TaskManagerScript.uiScaleFactor.y;
			titleObject = new UITextureObject(tempRect, onlineTexture);
			
			titleObject.m_rotation = -10;
			
			tempRect.x = (24 + taskMgrScript.GetUIPlatformOffsetX()) * TaskManagerScript.uiScaleFactor.x;
			tempRect.y = 28 * TaskManagerScript.uiScaleFactor.y;
			tempRect.width = stickerOnline.width * TaskManagerScript.uiScaleFactor.x;
			tempRect.height = stickerOnline.height* TaskManagerScript.uiScaleFactor.y;
			titleStickerObject = new UITextureObject(tempRect, stickerOnline);
			
			
			//INITIALIZE PAPERBACKGROUND
			tempRect.x = (26 + taskMgrScript.GetUIPlatformOffsetX()) * TaskManagerScript.uiScaleFactor.x;
			tempRect.y = 188 * TaskManagerScript.uiScaleFactor.y;
			
			tempRect.width =  taskMgrScript.paperTop.width * TaskManagerScript.uiScaleFactor.x;
			tempRect.height = taskMgrScript.paperTop.height * TaskManagerScript.uiScaleFactor.y;
			// The paper is assembled from the top, middle and bottom textures; its middle height
			// is changed later by the suggestion code.
			paperBackground = new UIPaperObject(tempRect,2, 0, taskMgrScript.paperTop, taskMgrScript.paperMiddle, taskMgrScript.paperBottom, true);
			
			//INITIALIZE HEADER STICKER
			tempRect.x = (152 + taskMgrScript.GetUIPlatformOffsetX()) * TaskManagerScript.uiScaleFactor.x;
			tempRect.y = 164 * TaskManagerScript.uiScaleFactor.y;
			
			// The sticker is stretched to 1.2 times its texture width but keeps its texture
			// height.
			tempRect.width  = taskMgrScript.headerSticker.width * 1.2f * TaskManagerScript.uiScaleFactor.x;
			tempRect.height = taskMgrScript.headerSticker.height * TaskManagerScript.uiScaleFactor.y;
			headerStickerObject = new UIHeaderStickerObject(tempRect, -4.4f, taskMgrScript.headerSticker, "Last Step!");
	
// BUTTONS

			uiBtnRotation = 0;
			// Back Button
			tempRect.x = (4 + taskMgrScript.GetUIPlatformOffsetX()) * TaskManagerScript.uiScaleFactor.x;
			tempRect.y = 865 * TaskManagerScript.uiScaleFactor.y;
			tempRect.width = taskMgrScript.buttonBack.width * TaskManagerScript.uiScaleFactor.x;
			tempRect.height = taskMgrScript.buttonBack.height * TaskManagerScript.uiScaleFactor.y;
			backButton = new UIButtonObject(tempRect, tempRect, uiBtnRotation,"",TextStyle.WHITE,taskMgrScript.buttonBack, btnSpeed, 0.423f, startScale);
			backButton.MoveTo(new Vector2(tempRect.x, backButton.m_position.y));
			
			// Register Button
			tempRect.x = taskMgrScript.UIWidth / 2f - (registerButtonTexture.width * TaskManagerScript.uiScaleFactor.x) /2f;
			tempRect.y = 618 * TaskManagerScript.uiScaleFactor.y;
			tempRect.width = registerButtonTexture.width * TaskManagerScript.uiScaleFactor.x;
			tempRect.height = registerButtonTexture.height * TaskManagerScript.uiScaleFactor.y;
			registerButton= new UIButtonObject(tempRect, tempRect, uiBtnRotation,"",TextStyle.DROP_SHADOW,registerButtonTexture, btnSpeed, 0.423f, startScale);
			registerButton.MoveTo(new Vector2(tempRect.x, registerButton.m_position.y));

			

			// The fields are pre-filled from the saved profile, and null or empty values become
			// String.Empty so the text objects and later checks always get a string.
			editUserName = ProfileManager.GetOnlineUserName();
			editUserEmail = ProfileManager.GetOnlineEmail();
			
			if (String.IsNullOrEmpty(editUserName))
				editUserName = String.Empty;
			
			if (String.IsNullOrEmpty(editUserEmail))
				editUserEmail = String.Empty;
			
			tempRect.x = (122 + taskMgrScript.GetUIPlatformOffsetX()) * TaskManagerScript.uiScaleFactor.x;
			tempRect.y = 384 * TaskManagerScript.uiScaleFactor.y;
			tempRect.width = 384 * TaskManagerScript.uiScaleFactor.x;
			tempRect.height = 64 * TaskManagerScript.uiScaleFactor.y;
			
			userNameTextObject = new UITextObject(tempRect, editUserName, TextStyle.BLACK, true);
			
			// The title sits 64 scaled units above its field and reuses the field's x and width.
			tempRect.y = tempRect.y - (64 * TaskManagerScript.uiScaleFactor.y);
			userNameTitleObject = new UITextObject(tempRect, "Choose a Fennoro Name", TextStyle.DROP_SHADOW, false);
			userNameTitleObject.m_anchor = TextAnchor.UpperLeft;
			
			// The e-mail field is placed at 520 and its title 68 scaled units above it.
			tempRect.y = 520 * TaskManagerScript.uiScaleFactor.y;
			userEmailTextObject = new UITextObject(tempRect, editUserEmail, TextStyle.BLACK, true );
			
			// setup the email text to accept an email address
			if(SysInfoLibPlugin.SI_GetPlatform() != (int)ESIPlat.SI_PLAT_PC && SysInfoLibPlugin.SI_GetPlatform() != (int)ESIPlat.SI_PLAT_MAC_OSX)
			{
				userEmailTextObject.SetPropertyEmailText(true);
			}			
			
			tempRect.y = tempRect.y - (68 * TaskManagerScript.uiScaleFactor.y);
			userEmailTitleObject = new UITextObject(tempRect, "E-mail address", TextStyle.DROP_SHADOW, false);
			userEmailTitleObject.m_anchor = TextAnchor.UpperLeft;
		
			// Every flag is reset, so running SetupScreen again starts from a clean state.
			tryingToConnect = false;
			verifyingUserName = false;
			waitingTologinInExistingAccount = false;
			transitionAway = false;
			clickedButton = RegButtonIDs.NUMBER_ID;
			displaySuggestionsList = false;
			registerUsingFacebook = false;
			
			// A stale error would otherwise be read by the polling blocks in Update as the result
			// of a new request.
			onlineMgrScript.ClearError();
			
			// Resetting here keeps input left from before this screen from being read by the first
			// Update.
			uiInput = parentScript.GetUIInputData();
			uiInput.Reset();
			
	}
	
	
	/// <summary>
	/// Draw order sets the layering: side blocks, paper and titles first, then either the form or
	/// the suggestion list, then the back button, and the popup last so it sits on top.
	/// </summary>
	public virtual void OnGUI()
	{	
		sideBlocks.Draw(TaskManagerScript.uiSmallWindowWidth, taskMgrScript.currentUIStage);
		
		paperBackground.Draw();
		
		
		titleStickerObject.Draw();
		titleObject.Draw();
		headerStickerObject.Draw();
		
		if (!displaySuggestionsList)
		{
			// OnGUI runs for several event types each frame; Graphics.DrawTexture is only used on
			// Repaint.
			if (tempBGTexture && Event.current.type.Equals(EventType.Repaint))
			{
				Graphics.DrawTexture(new Rect(0f, 0f, (tempBGTexture.width * TaskManagerScript.uiScaleFactor.x), (tempBGTexture.height  * TaskManagerScript.uiScaleFactor.y)), tempBGTexture);
			}
			
			
			userNameTitleObject.Draw();
			userEmailTitleObject.Draw();
			userNameTextObject.Draw();
			userEmailTextObject.Draw();
			registerButton.Draw(); 
			
			
			// The text is read back after the fields are drawn, and the register button state
			// below follows the sanitised result.
			editUserName = userNameTextObject.GetText();
			editUserEmail = userEmailTextObject.GetText();
			
			// 'Sanitise' the user name and email text (so that we can ensure that it is fully valid)
			if(!bAttemptingAutoGCLogin)
				editUserName = ProfileManager.SanitiseOnlineUserName(editUserName);
			
			editUserEmail = ProfileManager.SanitiseOnlineEmail(editUserEmail);

			// An empty sanitised name greys the button text (BLACK instead of DROP_SHADOW) and
			// blocks it in UpdateRegistrationInteractions.
			if (String.IsNullOrEmpty(editUserName))
			{
				registerButton.m_textObject.m_style = TextStyle.BLACK;
				disableRegisterButton = true;
			}
			else
			{	
				registerButton.m_textObject.m_style = TextStyle.DROP_SHADOW;
				disableRegisterButton = false;
			}
		}
		else
		{
			// Both arrays are indexed with the same i because SetupSuggestionsList gives them the
			// same length.
			for (int i = 0; i < suggestedUserNameButtons.Length; i++)
			{
				suggestedUserNameButtons[i].Draw();
				divisionLines[i].Draw();
			}
		}
		
		backButton.Draw();
		
		
		if(parentScript.GetDisplayPopup())
		{
			parentScript.DisplayPopup();
		}
	}
	
	
	
	/// <summary>
	/// Press or touch calls the one-argument Check on each button; on release the two-argument
	/// Check with true decides activation. Back is tested first, and a hit on back skips the
	/// suggestions. Picking a suggestion copies its text into the name field, where the next OnGUI
	/// pass reads it and sanitises it.
	/// </summary>
	public virtual void UpdateSuggestionsInteractions()
	{
		if ((uiInput.m_pressed || uiInput.m_touching) )
		{
			backButton.Check(uiInput.m_position);
			
			for (int i = 0; i < suggestedUserNameButtons.Length; i++)
			{
				suggestedUserNameButtons[i].Check(uiInput.m_position);
			}
		}
		
		if (uiInput.m_released)
		{
			// Back closes the list and returns the paper to its normal size.
			if (backButton.Check(uiInput.m_position, true))
			{
				displaySuggestionsList = false;
				paperBackground.SetMidSectionHeight(NORMAL_HEIGHT * TaskManagerScript.uiScaleFactor.y);
			}
			else
			{
				for (int i = 0; i < suggestedUserNameButtons.Length; i++)
				{
					if(suggestedUserNameButtons[i].Check(uiInput.m_position, true))
					{
						userNameTextObject.m_text = suggestedUserNameButtons[i].m_textObject.GetText();
						displaySuggestionsList = false;
						paperBackground.SetMidSectionHeight(NORMAL_HEIGHT * TaskManagerScript.uiScaleFactor.y);
						// Only the first matching suggestion is taken.
						break;
					}
				}
			}
		}
		
	}
	
	/// <summary>
	/// Each frame runs in two phases. While pressing or touching, input goes to the buttons if no
	/// popup is shown, otherwise to the popup's buttons by type. On release the hits are acted on:
	/// a button hit starts an action, and a popup hit is dispatched by the popup's message type.
	/// </summary>
	public virtual void UpdateRegistrationInteractions()
	{
		if ((uiInput.m_pressed || uiInput.m_touching) && !parentScript.GetDisplayPopup())
		{
			backButton.Check(uiInput.m_position);
			userEmailTextObject.Check(uiInput.m_position);

			if(!disableRegisterButton)
			{
				registerButton.Check(uiInput.m_position);
			}
		}
		else if((parentScript.GetPopupType() == PopupType.YES_NO) || (parentScript.GetPopupType() == PopupType.YES_NO_IMGCONFIRM))
		{
			parentScript.CheckPopupYesClicked(uiInput);
			parentScript.CheckPopupNoClicked(uiInput);
		}
		else if(parentScript.GetPopupType() == PopupType.OKAY)
		{
			parentScript.CheckPopupOKClicked(uiInput);
		}
		
		if(uiInput.m_released)
		{
			if(!parentScript.GetDisplayPopup())
			{
				// Clearing the release flag marks this release as consumed.
				uiInput.m_released = false;
		
				userEmailTextObject.Check(uiInput.m_position, true);

				// Back and register are both tested on the same release; register is tested
				// second, so if both report a hit clickedButton ends as REGISTER.
				if (backButton.Check(uiInput.m_position, true))
				{
					clickedButton = RegButtonIDs.BACK;
					transitionAway = true;
				}
				
				if(!disableRegisterButton)
				{
					if(registerButton.Check(uiInput.m_position, true))
					{
						clickedButton = RegButtonIDs.REGISTER;
						verifyingUserName = true;
						parentScript.DefinePopup(PopupMessageType.REGISTERING, null, PopupType.NOTICE, PopupSize.SMALL);
						// The result of this check is polled in Update under verifyingUserName.
						onlineMgrScript.StartCoroutine_Auto(onlineMgrScript.CheckUsernameAvailable(editUserName, editUserEmail, uniqueDeviceID));
					}
				}
			}
			else // check status of the popup
			{
				if((parentScript.GetPopupType() == PopupType.YES_NO) || (parentScript.GetPopupType() == PopupType.YES_NO_IMGCONFIRM))
				{
					// Yes and no are both checked on every release while a yes/no popup is shown.
					yesButtonClicked = parentScript.CheckPopupYesClicked(uiInput);
					noButtonClicked = parentScript.CheckPopupNoClicked(uiInput);
					
					if(yesButtonClicked)
					{
						yesButtonClicked = false;
						uiInput.Reset();
						parentScript.CheckPopupYesClicked(uiInput); // a hack to close the popup
						// The action depends on which message the popup was showing, not on the
						// button alone.
						if(parentScript.GetPopupMessageType() == PopupMessageType.USERNAME_UNAVAILABLE_WITH_SUGGESTIONS)
						{
							// The list is built from the suggestions the online manager already
							// holds, and the popup is then closed.
							SetupSuggestionsList();
							parentScript.ClosePopup();
						}
						else if (parentScript.GetPopupMessageType() == PopupMessageType.REGISTER_USING_FACEBOOK)
						{
							registerUsingFacebook = true;
							// before launching the popup, we need to make sure we are actually logged into FB
							if(SocialLibPlugin.SL_IsLoggedIntoFacebook() == 0)
							{
								parentScript.DefinePopup(PopupMessageType.GETTING_FACEBOOK_DETAILS, null, PopupType.NOTICE, PopupSize.SMALL);
								SocialLibPlugin.SL_LoginToFacebook();
							}
						} 
						else if(parentScript.GetPopupMessageType() == PopupMessageType.APPLICATION_OUTDATED)
						{
							// Accepting the outdated-app message leaves to the main menu and then
							// opens the purchase link.
							parentScript.ClosePopup();
							EndScene();
							parentScript.NavigateBackToMainMenuUI();
							SysInfoLibPlugin.SI_GoToAppPurchaseLink();
						}	
					}
					else if(noButtonClicked)
					{
						noButtonClicked = false;
						uiInput.Reset();
						parentScript.CheckPopupNoClicked(uiInput); // a hack to close the popup
						// Declining the outdated-app message also leaves to the main menu; every
						// "no" closes the popup.
						if(parentScript.GetPopupMessageType() == PopupMessageType.APPLICATION_OUTDATED)
						{
							EndScene();
							parentScript.NavigateBackToMainMenuUI();
						}
						parentScript.ClosePopup();
					}
				}
				else if(parentScript.GetPopupType() == PopupType.OKAY)
				{
					if(parentScript.CheckPopupOKClicked(uiInput))
					{
						// Clearing this lets Update resume interaction handling after the popup is
						// dismissed.
						transitionAway = false;
						
						uiInput.Reset();
						// Connection failures and maintenance leave the screen for the main menu;
						// other OK popups just close.
						if((parentScript.GetPopupMessageType() == PopupMessageType.CONNECTION_FAILED)
						|| (parentScript.GetPopupMessageType() == PopupMessageType.SERVER_DOWN_MAINTENANCE))
						{
							EndScene();
							parentScript.NavigateBackToMainMenuUI();
						}		
						else if(parentScript.GetPopupMessageType() == PopupMessageType.GC_ACCOUNT_LINKED_TO_DIFF_DEVICE)
						{
							// Even though we haven't logged to GC on this platform (Android / Amazon only), launch the popup to transition to FB Registration instead
							// This isn't perfect, but prevents players being 'stuck' on this first screen since they can't register.
							
							// Only do this on android & amazon (on iOS, either they're signed into GC or they're offline, in either case it's not breaking anything.
							if(SysInfoLibPlugin.SI_GetPlatform() != (int)ESIPlat.SI_PLAT_MAC_OSX) // Android & Amazon
							{
								parentScript.DefinePopup(PopupMessageType.REGISTER_USING_FACEBOOK, null, PopupType.YES_NO_IMGCONFIRM, PopupSize.SMALL);
							}
						}
						else
							parentScript.ClosePopup();
					}					
				}	
			}
		}
	}
	
	/// <summary>
	/// Each frame: side blocks update; if not transitioning, input is refreshed and routed to one
	/// of the two handlers; Facebook details are polled; the buttons animate; then the three
	/// request flags are polled in order. Because tryingToConnect is checked after
	/// verifyingUserName, a registration started in the first block is polled in the same frame.
	/// </summary>
	public virtual void Update()
	{
		sideBlocks.Update(uiInput);
		
		if(!transitionAway)
		{
			uiInput = parentScript.GetUIInputData();
			
			if (!displaySuggestionsList)
				UpdateRegistrationInteractions();
			else
				UpdateSuggestionsInteractions();
		}
		
		
		if (registerUsingFacebook)
		{
			// The plugin returns ints, and nonzero means true; both login and details are required
			// before the fields are filled.
			if (SocialLibPlugin.SL_IsLoggedIntoFacebook() != 0 && SocialLibPlugin.SL_HaveFacebookDetails() != 0)
			{
				userEmailTextObject.SetText( SocialLibPlugin.SL_GetFacebookEmail());
				userNameTextObject.SetText( SocialLibPlugin.SL_GetFacebookName());
				
				
				registerUsingFacebook = false;
				
				// close down the popup
				if((parentScript.GetPopupMessageType() == PopupMessageType.GETTING_FACEBOOK_DETAILS)
				|| (parentScript.GetPopupMessageType() == PopupMessageType.REGISTER_USING_FACEBOOK))
				{
					parentScript.ClosePopup();
				}
			}
		}
		
		// Both buttons shrink together, and doneCount reaches 2 only once both report FULLY_DONE.
		// Only BACK navigates from here; a successful register leaves through the connect block
		// below.
		if (transitionAway)
		{
			sideBlocks.SetTransistionOut();

			doneCount = 0;
			// The release flag is cleared before the shrinking buttons are updated.
			uiInput.m_released = false;
			
			//Transition out both of the buttons
			backButton.SetTransitioningOut(true);
			backButton.Update(uiInput, false);
			backButton.PerformShrinkAnimation();
			
			if (backButton.m_transitionState == RegistrationTransitionState.FULLY_DONE)
				doneCount += 1;
			 
			registerButton.SetTransitioningOut(true);
			registerButton.Update(uiInput, false);
			registerButton.PerformShrinkAnimation();
			
			if (registerButton.m_transitionState == RegistrationTransitionState.FULLY_DONE)
				doneCount += 1;
			
			// The backButton and start button Animation is done
			// the clickedButton determines the action
			if (doneCount >= 2)
			{
				if (clickedButton == RegButtonIDs.BACK)
				{
					EndScene();
					parentScript.NavigateBackUI(); 
				}
			}
		}
		else
		{
			// Outside a transition both buttons run the shake animation instead.
			backButton.Update(uiInput, false);
			backButton.PerformShakeAnimation();
			
			registerButton.Update(uiInput, false);
			registerButton.PerformShakeAnimation();
		}
		
		
		if (verifyingUserName)
		{
			// A ServerError is acted on here only while the popup duration is not above 28, and it
			// ends verification with a connection-failed popup.
			if(!(parentScript.GetDisplayPopupDuration() > 28) && onlineMgrScript.GetError() == OnlineMgrErrorCodes.ServerError)
			{
				verifyingUserName = false;
				parentScript.DefinePopup(PopupMessageType.CONNECTION_FAILED, null, PopupType.OKAY, PopupSize.SMALL);
				onlineMgrScript.ClearError();					
			}
			
			// Once the check finishes, its error code is mapped only while the popup duration is
			// not above 27. Existing-account or missing-account results go on to RegisterAccount,
			// and the other handled codes show popups. Any other code leaves verifyingUserName
			// set, so polling repeats next frame.
			if (!onlineMgrScript.GetRegistrationInProgress())
			{
				if(!(parentScript.GetDisplayPopupDuration() > 27))
				{
					if(onlineMgrScript.GetError() == OnlineMgrErrorCodes.AccountAlreadyExists || onlineMgrScript.GetError() == OnlineMgrErrorCodes.AccountDoesNotExist )
					{
						verifyingUserName = false;
						tryingToConnect = true;

						onlineMgrScript.StartCoroutine_Auto(onlineMgrScript.RegisterAccount(editUserName, editUserEmail, uniqueDeviceID));
					}
					else if(onlineMgrScript.GetError() == OnlineMgrErrorCodes.UsernameAlreadyUsed)
					{
						verifyingUserName = false;
						
						// A failed automatic check wipes the saved name and e-mail and the fields,
						// then shows an OK popup whose handler can offer Facebook instead.
						if(bAttemptingAutoGCLogin)
						{
							// Original Auto Login attempt failed (so fall back to normal Registration screen)
							
							// clear out the saved GC info
							ProfileManager.SetOnlineUserName(null);
							ProfileManager.SetOnlineEmail(null);
			
							editUserName = String.Empty;
							editUserEmail = String.Empty;
							
							ProfileManager.SetEmailMessageDisplayed(false);
							
							userEmailTextObject.SetText(String.Empty);
							userNameTextObject.SetText(String.Empty);
			
							parentScript.ClosePopup();
							bAttemptingAutoGCLogin = false;
							
							parentScript.DefinePopup(PopupMessageType.GC_ACCOUNT_LINKED_TO_DIFF_DEVICE, null, PopupType.OKAY, PopupSize.SMALL);
						}
						else
						{
							// With at least one suggestion a yes/no popup offers the list; with
							// none, an OK popup is shown.
							if(onlineMgrScript.GetNumberSuggestedUsernames() > 0)
							{
								parentScript.DefinePopup(PopupMessageType.USERNAME_UNAVAILABLE_WITH_SUGGESTIONS, null, PopupType.YES_NO, PopupSize.SMALL);
							}
							else
							{
								parentScript.DefinePopup(PopupMessageType.USERNAME_UNAVAILABLE_NO_SUGGESTIONS, null, PopupType.OKAY, PopupSize.SMALL);
							}
						}
						
						onlineMgrScript.ClearError();
					}
					else if (onlineMgrScript.GetError() == OnlineMgrErrorCodes.AppVersionOutdated)
					{
						onlineMgrScript.ClearError();
						verifyingUserName = false;
						parentScript.DefinePopup(PopupMessageType.APPLICATION_OUTDATED, null, PopupType.YES_NO, PopupSize.SMALL);
					}
					else if(onlineMgrScript.GetError() == OnlineMgrErrorCodes.ServerDownForMaintenance)
					{
						onlineMgrScript.ClearError();
						verifyingUserName = false;
						parentScript.DefinePopup(PopupMessageType.SERVER_DOWN_MAINTENANCE, null, PopupType.OKAY, PopupSize.SMALL);		
					}
				}
			}
			else if(!(parentScript.GetDisplayPopupDuration() > 0))
			{
				verifyingUserName = false;			
				parentScript.DefinePopup(PopupMessageType.CONNECTION_FAILED, null, PopupType.OKAY, PopupSize.SMALL);
				onlineMgrScript.ClearError();
			}
		}

		if (tryingToConnect)
		{
			// Same ServerError rule as in the verification block; here it also clears
			// transitionAway.
			if(!(parentScript.GetDisplayPopupDuration() > 28) && onlineMgrScript.GetError() == OnlineMgrErrorCodes.ServerError)
			{
				transitionAway = false;
				parentScript.DefinePopup(PopupMessageType.CONNECTION_FAILED, null, PopupType.OKAY, PopupSize.SMALL);
				onlineMgrScript.ClearError();					
			}
			
			if (!onlineMgrScript.GetRegistrationInProgress())
			{
				if (onlineMgrScript.GetError() == OnlineMgrErrorCodes.None)
				{
					// transitionAway is set before the duration test, so the buttons start
					// shrinking while the popup still waits.
					transitionAway = true;
					if(!(parentScript.GetDisplayPopupDuration() > 27))
					{
						parentScript.ClosePopup();
						tryingToConnect = false;

						// On success the name and e-mail are saved, the connect request starts,
						// and the screen ends and hands over to multiplayer setup.
						ProfileManager.SetOnlineUserName(editUserName);
						ProfileManager.SetOnlineEmail(editUserEmail);
						
						// An empty e-mail resets the e-mail message flag.
						if(String.IsNullOrEmpty(editUserEmail))
						{
							ProfileManager.SetEmailMessageDisplayed(false);
						}
						
						parentScript.DefinePopup(PopupMessageType.CONNECTING_FENNORO_ONLINE, null, PopupType.NOTICE, PopupSize.SMALL);
						
						onlineMgrScript.StartCoroutine_Auto(onlineMgrScript.ConnectToServer(editUserName, editUserEmail, uniqueDeviceID));
						
						EndScene();
						parentScript.SetupAsynchMultiplayer();	
					}
				}
				else if(!(parentScript.GetDisplayPopupDuration() > 27)) // a registration error occurred
				{
					// Any registration error ends this phase; the handled codes below then choose
					// a popup or a new request.
					tryingToConnect = false;
					if (onlineMgrScript.GetError() == OnlineMgrErrorCodes.InvalidPassword)
					{
						if(bAttemptingAutoGCLogin)
						{
							// clear out the saved GC info
							ProfileManager.SetOnlineUserName(null);
							ProfileManager.SetOnlineEmail(null);
			
							editUserName = String.Empty;
							editUserEmail = String.Empty;
							
							ProfileManager.SetEmailMessageDisplayed(false);
							
							userEmailTextObject.SetText(String.Empty);
							userNameTextObject.SetText(String.Empty);
			
							parentScript.ClosePopup();
							bAttemptingAutoGCLogin = false;
							
							parentScript.DefinePopup(PopupMessageType.GC_ACCOUNT_LINKED_TO_DIFF_DEVICE, null, PopupType.OKAY, PopupSize.SMALL);
							onlineMgrScript.ClearError();
						}
						else
						{
							parentScript.DefinePopup(PopupMessageType.INVALID_PASSWORD, null, PopupType.OKAY, PopupSize.SMALL);
							onlineMgrScript.ClearError();
						}
					}
					else if (onlineMgrScript.GetError() == OnlineMgrErrorCodes.AccountAlreadyExists)
					{
						// this usually happens when the user wants to attempt a login
						waitingTologinInExistingAccount = true;
						
						parentScript.DefinePopup(PopupMessageType.CONNECTING_FENNORO_ONLINE, null, PopupType.NOTICE, PopupSize.SMALL);
					
						// The connect request starts before the profile is saved; its outcome is
						// polled under waitingTologinInExistingAccount.
						onlineMgrScript.StartCoroutine_Auto(onlineMgrScript.ConnectToServer(editUserName, editUserEmail, uniqueDeviceID));
						
						ProfileManager.SetOnlineUserName(editUserName);
						ProfileManager.SetOnlineEmail(editUserEmail);
						
						if(String.IsNullOrEmpty(editUserEmail))
						{
							ProfileManager.SetEmailMessageDisplayed(false);
						}
					}
					else if (onlineMgrScript.GetError() == OnlineMgrErrorCodes.EmailAddressAlreadyUsed)
					{
						// During the automatic check the saved data and fields are wiped first; in
						// both cases the e-mail-unavailable popup follows.
						if(bAttemptingAutoGCLogin)
						{
							// clear out the saved GC info
							ProfileManager.SetOnlineUserName(null);
							ProfileManager.SetOnlineEmail(null);
			
							editUserName = String.Empty;
							editUserEmail = String.Empty;
							
							if(String.IsNullOrEmpty(editUserEmail))
							{
								ProfileManager.SetEmailMessageDisplayed(false);
							}
							
							userEmailTextObject.SetText(String.Empty);
							userNameTextObject.SetText(String.Empty);
			
							parentScript.ClosePopup();
							bAttemptingAutoGCLogin = false;
						}
						
						parentScript.DefinePopup(PopupMessageType.EMAIL_UNAVAILABLE, null, PopupType.OKAY, PopupSize.SMALL);
						onlineMgrScript.ClearError();
					}
					else if (onlineMgrScript.GetError() == OnlineMgrErrorCodes.AppVersionOutdated)
					{
						onlineMgrScript.ClearError();
						parentScript.DefinePopup(PopupMessageType.APPLICATION_OUTDATED, null, PopupType.YES_NO, PopupSize.SMALL);
					}
					else if(onlineMgrScript.GetError() == OnlineMgrErrorCodes.ServerDownForMaintenance)
					{
						onlineMgrScript.ClearError();
						parentScript.DefinePopup(PopupMessageType.SERVER_DOWN_MAINTENANCE, null, PopupType.OKAY, PopupSize.SMALL);		
					}
				}
			}
			else if(!(parentScript.GetDisplayPopupDuration() > 0) && parentScript.GetPopupMessageType() != PopupMessageType.CONNECTION_FAILED)
			{
				tryingToConnect = false;			
				parentScript.DefinePopup(PopupMessageType.CONNECTION_FAILED, null, PopupType.OKAY, PopupSize.SMALL);
				onlineMgrScript.ClearError();
			}
		}	

		// for when the 'connection succeeded' but the client tried to login
		// with an existing account on the server
		if (waitingTologinInExistingAccount)
		{
			// On success transitionAway is set at once, but the scene ends only when the popup
			// duration is not above 27.
			if (onlineMgrScript.GetSuccessfullyConneted())
			{
				transitionAway = true;
				
				if(!(parentScript.GetDisplayPopupDuration() > 27))
				{
					waitingTologinInExistingAccount = false;
					parentScript.ClosePopup();
					EndScene();
					parentScript.SetupAsynchMultiplayer();
				}
			}
			else if(!(parentScript.GetDisplayPopupDuration() > 27))
			{
				// Errors are mapped only under the same duration rule; any unhandled code keeps
				// the flag set and polling continues.
				if (onlineMgrScript.GetError() == OnlineMgrErrorCodes.InvalidPassword)
				{
					waitingTologinInExistingAccount = false;
					parentScript.DefinePopup(PopupMessageType.INVALID_PASSWORD, null, PopupType.OKAY, PopupSize.SMALL);
					onlineMgrScript.ClearError();

					// An invalid password clears the saved name and e-mail with empty strings
					// rather than null.
					ProfileManager.SetOnlineUserName(String.Empty);
					ProfileManager.SetOnlineEmail(String.Empty);
					ProfileManager.SetEmailMessageDisplayed(false);
				}
 				else if (onlineMgrScript.GetError() == OnlineMgrErrorCodes.ServerError)
 				{
 					onlineMgrScript.ClearError();
 					waitingTologinInExistingAccount = false;
					parentScript.DefinePopup(PopupMessageType.CONNECTION_FAILED, null, PopupType.OKAY, PopupSize.SMALL);
 				}
				else if (onlineMgrScript.GetError() == OnlineMgrErrorCodes.AccountDoesNotExist)
				{
					// AccountDoesNotExist just stops the wait and clears the error, with no popup.
					waitingTologinInExistingAccount = false;
					onlineMgrScript.ClearError();
				}
				else if (onlineMgrScript.GetError() == OnlineMgrErrorCodes.AppVersionOutdated)
				{
					onlineMgrScript.ClearError();
					waitingTologinInExistingAccount = false;
					parentScript.DefinePopup(PopupMessageType.APPLICATION_OUTDATED, null, PopupType.YES_NO, PopupSize.SMALL);
				}
				else if(onlineMgrScript.GetError() == OnlineMgrErrorCodes.ServerDownForMaintenance)
				{
					onlineMgrScript.ClearError();
					waitingTologinInExistingAccount = false;
					parentScript.DefinePopup(PopupMessageType.SERVER_DOWN_MAINTENANCE, null, PopupType.OKAY, PopupSize.SMALL);		
				}
			}
		}
	}
	
	/// <summary>
	/// Texture references are dropped, this component is destroyed and unused assets are unloaded.
	/// Unity defers Destroy until the end of the frame, so calls made after EndScene by its callers
	/// still run.
	/// </summary>
	public virtual void EndScene()
	{
		onlineTexture = null;

		stickerOnline = null;
		registerButtonTexture = null;
		boostsWhiteBGBox = null;

		Destroy(this);
	
		Resources.UnloadUnusedAssets();
	}
	
	
	/// <summary>
	/// Rows are 100 scaled units apart: button i sits at 290 + 100i and its line at 360 + 100i, so
	/// at scale 1 row 1 has its button at y 390 and its line at y 460. Buttons are 300 wide and
	/// centred. Lines span the paper width minus 50 scaled units on each side, so a 600-wide paper
	/// at scale 1 gets a 500-wide line at paper x + 50.
	/// </summary>
	public virtual void SetupSuggestionsList()
	{
		Rect tempRect = new Rect();
	
		float lineOffsetX = 50 * TaskManagerScript.uiScaleFactor.x;
	
		displaySuggestionsList = true;
		// Both arrays take their size from the online manager's count; this is reached only from
		// the suggestions popup, which is shown only when that count is above zero.
		suggestedUserNameButtons = new UIButtonObject[onlineMgrScript.GetNumberSuggestedUsernames() ];
		divisionLines = new UILineObject[ onlineMgrScript.GetNumberSuggestedUsernames() ];
		
		paperBackground.SetMidSectionHeight(LARGE_HEIGHT * TaskManagerScript.uiScaleFactor.y);
		
		for (int i = 0; i < suggestedUserNameButtons.Length; i++)
		{
			tempRect.y = (290 + i * 100) * TaskManagerScript.uiScaleFactor.y;
	
			tempRect.width = 300 * TaskManagerScript.uiScaleFactor.x;
			tempRect.x = taskMgrScript.UIWidth / 2f - (tempRect.width / 2f);
		
			tempRect.height = 36 * TaskManagerScript.uiScaleFactor.y;
		
			suggestedUserNameButtons[i] = new UIButtonObject(tempRect, tempRect, 0, onlineMgrScript.GetSuggestedUsername(i), TextStyle.DROP_SHADOW, null, 12f, 0, new Vector2(1f,1f) );
			suggestedUserNameButtons[i].m_textObject.m_anchor = TextAnchor.MiddleCenter;
			
			tempRect.x = paperBackground.m_position.x + lineOffsetX;
			tempRect.y = (360 + i * 100) * TaskManagerScript.uiScaleFactor.y;
			
			tempRect.width = paperBackground.m_position.width - ( 2 * lineOffsetX );
			tempRect.height = 4 * TaskManagerScript.uiScaleFactor.y;
			divisionLines[i] = new UILineObject(tempRect, boostsWhiteBGBox );
			divisionLines[i].SetColor(Color.black);
		}
	}
 	
 	
 	public virtual void Main()
 	{
 	
 	} 	
}
