/*
 * Runs the achievements menu screen as a Unity component. Awake loads one texture per achievement
 * and lays out one button for each in a three-column grid inside a scrolling screen collection.
 * Update reads input from the parent menu controller and drives the buttons, and OnGUI draws them:
 * acquired achievements in full, the rest as an outline. Pressing an achievement opens a popup
 * with its title and description. Pressing back or Escape shrinks every button, and once all of
 * them finish, the component destroys itself and asks the menu controller to navigate back.
 */
using System;
using UnityEngine;

[Serializable]
public class GUIAchievementsScript : MonoBehaviour
{
	public MenuControllerScript parentScript = null;
	public TaskManagerScript taskMgrScript = null;
	
	// UI Objects
	public UIPaperObject paperBackground;
	public UITextureObject popupBackground;
	public UIPaperObject popupPaper;
	public UITextObject popupText;
	public UITextureObject achivementTitle;
	public UIButtonObject backButton;	
	public UIButtonObject[] achivementButtons;
	/// <summary>
	/// Indexed by achievement enum value. An entry is true when ProfileManager reports progress
	/// above zero for that achievement.
	/// </summary>
	public bool[] achivementAcquired;
	/// <summary>
	/// The back button's resting spot. While the collection scrolls, Update slides the button one
	/// width to the left of this spot.
	/// </summary>
	public Rect backButtonPosition;
	public float scale;
		
	// Screen Collections
	public ScreenCollection achievementScreenCollection;
	public Vector2 slideDestination;
	
	// Misc
	public bool displayingPopup;
	/// <summary>
	/// Once this is set, Update only runs shrink animations until every button reports completion,
	/// and then calls SetNewScreen.
	/// </summary>
	public bool transitioningOut;
	/// <summary>
	/// Holds -1 while no popup is shown; otherwise it holds the achievement index whose popup OnGUI
	/// draws.
	/// </summary>
	public int selectedIndex;
	
	// UI Data	
	public UISideBlocks sideBlocks;	
	public UIInputData uiInput = null;	

	// Title resources
	public Texture2D stickerPlay = null;	
	public Texture2D titleAchievements = null;
	public Texture2D buttonAchievements = null;		
	public Texture2D boostsWhiteBGBox = null;
	
	public Texture2D[] achievement_texture = null;
	
	public Color outlineColor = Color.gray;
	
	public virtual void Awake()
	{
		GameObject dataController = null;
		dataController = GameObject.Find("ApplicationController");
				
		if(dataController)
			taskMgrScript = (TaskManagerScript) dataController.GetComponent(typeof(TaskManagerScript));
		
		parentScript = (MenuControllerScript) GetComponent(typeof(MenuControllerScript));
		
		// Textures must load before SetupScreen, because SetupScreen sizes each button from its
		// achievement texture.
		LoadUIAssetAchievements();
		
		SetupScreen();
		
		//Clear the recently gotten info
		ProfileManager.ClearRecentlyGotAchievement();
	}


	public virtual void Update()
	{
		// Input data is fetched from the parent controller every frame, before anything reads it.
		uiInput = parentScript.GetUIInputData();
		
		sideBlocks.Update(uiInput);
		
		if(transitioningOut == true)
		{
			// This stays true only if every achievement button and the back button have finished
			// shrinking this frame.
			bool ready = true;			
			
			//Move all the objects
			sideBlocks.SetTransistionOut();
		
			for(int i = 0; i < achivementButtons.Length; ++i)
			{
				achivementButtons[i].PerformShrinkAnimation();
				achivementButtons[i].Update(uiInput, achievementScreenCollection.GetScrolling());
				if(achivementButtons[i].GetAnimationComplete() == false)
					ready = false;
			}

			backButton.PerformShrinkAnimation();
			backButton.Update(uiInput, achievementScreenCollection.GetScrolling());
			if(backButton.GetAnimationComplete() == false)
				ready = false;
			
			if(ready == true)
				SetNewScreen();
		}
		else
		{
			//Performs checks and moves all the objects on the screen within the collection
			achievementScreenCollection.Move(uiInput);
			
			// if still is scrolling, then move all the dialogs up and let them fall into place		
			if(achievementScreenCollection.GetScrolling() == true && (taskMgrScript.UIScreenSize != ScreenSize.GAME_SCREEN_MAC || Screen.width == TaskManagerScript.uiSmallWindowWidth))
			{
				// While the collection scrolls (except on the large Mac layout at full width), the
				// back button slides one width left, hover states clear and any open popup closes.
				slideDestination.x = backButtonPosition.x-backButtonPosition.width;
				slideDestination.y = backButtonPosition.y;
				backButton.PerformSlideAnimation(slideDestination); 
			
				for(int i = 0; i < achivementButtons.Length; ++i)
					achivementButtons[i].m_hoveredOver = false;		
				
				StopDisplayingPopup();
			}
			else
			{
				// When scrolling stops, the back button slides back to its resting spot.
				slideDestination.x = backButtonPosition.x;
				slideDestination.y = backButtonPosition.y;
				backButton.PerformSlideAnimation(slideDestination);
			}
			
			//Update the outside button is moving
			backButton.Update(uiInput, achievementScreenCollection.GetScrolling());
								
			//Perform animation				
			backButton.PerformShakeAnimation();
			for(int i = 0; i < achivementButtons.Length; ++i)
			{
				achivementButtons[i].Update(uiInput, achievementScreenCollection.GetScrolling());
				achivementButtons[i].PerformShakeAnimation();
			}
			
			//Perform place checks
			if((uiInput.m_touching == true || uiInput.m_released == true) && achievementScreenCollection.GetScrolling() == false && displayingPopup == false)
			{	
				// This pass only updates button state. Presses are acted on in the release block
				// below.
				backButton.Check(uiInput.m_position, false);			
				for(int i = 0; i < achivementButtons.Length; ++i)
					achivementButtons[i].Check(uiInput.m_position, uiInput.m_released);
			}
			else
			{
				// With no touch, while scrolling, or while a popup is open, hover highlights are
				// cleared so no button stays lit.
				for(int i = 0; i < achivementButtons.Length; ++i)
					achivementButtons[i].m_hoveredOver = false;
			}
						
			// Escape closes an open popup first. It starts leaving the screen only when no popup
			// is shown.
			if(Input.GetKeyUp(KeyCode.Escape))
			{
				//doing back screen
				if(displayingPopup == false)
				{
					transitioningOut = true;		
					
					for(int i = 0; i < achivementButtons.Length; ++i)
						achivementButtons[i].SetTransitioningOut(true);
					
					backButton.SetTransitioningOut(true);
					
					// Any click already playing is stopped before the click is played again, so
					// the sound restarts.
					AudioManager.StopSoundEffect((int)UISoundEffectsIDs.UI_CLICK);			
					AudioManager.Play(AudioTag.SOUNDFX, (int)UISoundEffectsIDs.UI_CLICK, 1.0f, 1.0f, false);		
				}
				else
				{
					StopDisplayingPopup();			
				}
			}
			
			// A release while scrolling or while a popup is open closes the popup instead of
			// pressing any button.
			if(uiInput.m_released == true)
			{	
				if(achievementScreenCollection.GetScrolling() == false && displayingPopup == false)
				{
					//check achievement button  presses					  
					for(int i = 0; i < achivementButtons.Length; ++i)
						if(achivementButtons[i].Check(uiInput.m_position, true))
							StartDisplayingPopup(i);
					
					//check back button  presses	
					if(backButton.Check(uiInput.m_position, true))
					{
						transitioningOut = true;
						
						for(int i = 0; i < achivementButtons.Length; ++i)
							achivementButtons[i].SetTransitioningOut(true);
					
						backButton.SetTransitioningOut(true);
					}		
				}
				else
				{			
					StopDisplayingPopup();
				}
			}		
		}
	}
	
	
	public virtual void LoadUIAssetAchievements()
	{		
		stickerPlay = (Texture2D) Resources.Load("Textures/Sticker_Play", typeof(Texture2D));	
		titleAchievements = (Texture2D) Resources.Load("Textures/Title_achievements", typeof(Texture2D));	
		buttonAchievements = (Texture2D) Resources.Load("Textures/Button_achievement", typeof(Texture2D));
		boostsWhiteBGBox = (Texture2D) Resources.Load("Textures/boost_Box", typeof(Texture2D));
		
		string resourceName = null;
		
		// The array is indexed by enum value, and the resource path for each entry comes from
		// ProfileManager.
		achievement_texture = new Texture2D[(int)EProfileAchievement.ACHIEVEMENT_MAX];
		for(int i = 0; i < (int)EProfileAchievement.ACHIEVEMENT_MAX; ++i)
		{
			resourceName = ProfileManager.GetAchievementResourceName((EProfileAchievement)i);
			achievement_texture[i] = (Texture2D) Resources.Load(resourceName, typeof(Texture2D));		
		}
	}
	
	/// <summary>
	/// The manager and parent references are looked up again here, so this method does not depend
	/// on Awake having set them.
	/// </summary>
	public virtual void SetupScreen()
	{
		GameObject dataController = null;
		dataController = GameObject.Find("ApplicationController");
				
		if(dataController)
			taskMgrScript = (TaskManagerScript) dataController.GetComponent(typeof(TaskManagerScript));
		
		parentScript = (MenuControllerScript) GetComponent(typeof(MenuControllerScript));
	
		Rect r = new Rect();
				
		// all the side blocks - load and add
		sideBlocks = new UISideBlocks();
		
		// create the screen collection
		achievementScreenCollection = new ScreenCollection(new Rect(0, 0, Screen.width, Screen.height*1.9f), 3+(int)EProfileAchievement.ACHIEVEMENT_MAX);		
		
		// The margin of 12 is used both as the title's x position and as the button margin
		// argument.
		int margin = 12;
		Vector2 fontSize = new Vector2(0.1f,0.1f);
		
		//Create logo
		r.x = (26+taskMgrScript.GetUIPlatformOffsetX()) * TaskManagerScript.uiScaleFactor.x;
		// Positions are design coordinates multiplied by uiScaleFactor. The paper background sits
		// at (26 plus the platform offset, 153).
		r.y = 153 * TaskManagerScript.uiScaleFactor.y;		
		r.width = taskMgrScript.paperTop.width * TaskManagerScript.uiScaleFactor.x;
		r.height = taskMgrScript.paperTop.height * TaskManagerScript.uiScaleFactor.y;		
		paperBackground = new UIPaperObject(r, 8, 0, taskMgrScript.paperTop, taskMgrScript.paperMiddle, taskMgrScript.paperBottom, true);	
		achievementScreenCollection.AddItem(paperBackground);

		// The popup paper is centred: x is half the screen minus half the scaled width, and y is
		// centred on the combined top, middle and bottom heights. Both are then shifted by the UI
		// position offsets. For example, with a width of 1024, a paperTop width of 600 and a scale
		// of 1, x = 512 - 300 = 212.
		r.x = Screen.width/2.0f - (taskMgrScript.paperTop.width/2.0f * TaskManagerScript.uiScaleFactor.x);
		r.y = Screen.height/2.0f - ((taskMgrScript.paperTop.height + taskMgrScript.paperMiddle.height + taskMgrScript.paperBottom.height)/2.0f * TaskManagerScript.uiScaleFactor.y);
		r.width = taskMgrScript.paperTop.width * TaskManagerScript.uiScaleFactor.x;
		r.height = taskMgrScript.paperTop.height * TaskManagerScript.uiScaleFactor.y;
		r.x -= taskMgrScript.GetUIPositionOffsetX();
		r.y -= taskMgrScript.GetUIPositionOffsetY();

		popupPaper = new UIPaperObject(r, 1, 4.4f, taskMgrScript.paperTop, taskMgrScript.paperMiddle, taskMgrScript.paperBottom, true);
		
		// The background covers the whole screen; OnGUI draws it tinted 35% black behind the
		// popup.
		popupBackground = new UITextureObject(new Rect(0, 0, Screen.width, Screen.height), boostsWhiteBGBox);
		popupBackground.m_position = new Rect(0, 0, Screen.width, Screen.height);
		
		r = new Rect();
		r.x = Screen.width/2.0f - (taskMgrScript.paperTop.width/2.0f * TaskManagerScript.uiScaleFactor.x);
		// This starting rect is replaced in OnGUI, which repositions the text before each draw.
		r.y = popupPaper.m_position.y + (200 * TaskManagerScript.uiScaleFactor.y);
		r.width = taskMgrScript.paperTop.width * TaskManagerScript.uiScaleFactor.x;
		r.height = taskMgrScript.paperTop.height * TaskManagerScript.uiScaleFactor.y;		
		popupText = new UITextObject(r, string.Empty, TextStyle.DROP_SHADOW, false);

		//Create title
		r = Controls.CreateRect(margin, 10, titleAchievements);		
		achivementTitle = new UITextureObject(r, titleAchievements);
		achivementTitle.m_position = r;
		achievementScreenCollection.AddItem(achivementTitle);

		//Create back button
		backButtonPosition = Controls.CreateRect(4, 865, taskMgrScript.buttonBack);
		// On the large Mac layout at full width, the resting spot itself sits one width further
		// left, and Update never slides the button further on that layout.
		backButtonPosition.y += taskMgrScript.GetUIPositionOffsetY();
			
		if(taskMgrScript.UIScreenSize == ScreenSize.GAME_SCREEN_MAC && Screen.width != TaskManagerScript.uiSmallWindowWidth)
			backButtonPosition.x -= backButtonPosition.width;
		
		backButton = new UIButtonObject(backButtonPosition, backButtonPosition, 0, string.Empty, TextStyle.WHITE, taskMgrScript.buttonBack, margin, 0.423f, fontSize);
		backButton.MoveTo(new Vector2(backButtonPosition.x, backButtonPosition.y));
		
		//create button for each achievement
		
		//Buttons on the grid
		int i = 0;
		// j is the grid column and k is the row; k advances after every third placed button.
		int j = 0;
		int k = 0;
		
		int count = (int)EProfileAchievement.ACHIEVEMENT_MAX;
		achivementButtons = new UIButtonObject[count];
		achivementAcquired = new bool[count];
		
		for(i = 0; i < count; ++i)
		{
			// With Facebook disabled, BLOGGER's button slot stays null and its flag false. It
			// takes no grid cell, so later achievements move back one cell, and OnGUI skips the
			// same index.
			if(taskMgrScript.disableFacebook  && i == (int)EProfileAchievement.BLOGGER)
			{
				continue;
			}
			
			if(ProfileManager.GetAchievementProgress((EProfileAchievement)i) > 0)
				achivementAcquired[i] = true;
			else
				achivementAcquired[i] = false;
			
			// Columns are 174 design units apart starting at x 99, and rows are 141 apart starting
			// at y 232. For example, the fifth placed button has j=1 and k=1, giving x = (99 +
			// offset + 174) × scale x and y = 373 × scale y.
			r.x = (99 + taskMgrScript.GetUIPlatformOffsetX() + (j*174)) * TaskManagerScript.uiScaleFactor.x;
			r.y = (232 + (k*141)) * TaskManagerScript.uiScaleFactor.y;
			r.width = achievement_texture[i].width * TaskManagerScript.uiScaleFactor.x;
			r.height = achievement_texture[i].height * TaskManagerScript.uiScaleFactor.y;
			
			achivementButtons[i] = new UIButtonObject(r, r, 0, string.Empty, TextStyle.WHITE, achievement_texture[i], margin, 0.09f * i, fontSize);
			
			achievementScreenCollection.AddItem(achivementButtons[i]);
			
			j++;
			
			if(j >= 3)
			{
				j = 0;
				k++;
			}
		}
		
		// get the UI data
		uiInput = parentScript.GetUIInputData();
		
		// This must run after the popup objects exist, since it disables them and resets
		// selectedIndex to -1.
		StopDisplayingPopup();
		
		transitioningOut = false;
	}

	public virtual void OnGUI()
	{
		// Drawing runs only on Repaint and Layout events; other GUI events draw nothing.
		if(Event.current.type.Equals(EventType.Repaint) == true || Event.current.type.Equals(EventType.Layout) == true)
		{
			Rect r = new Rect();
			
			GUI.skin = taskMgrScript.fennoroSkin;
			
		
			sideBlocks.Draw(TaskManagerScript.uiSmallWindowWidth, taskMgrScript.currentUIStage);
			
			achivementTitle.Draw();
			
			paperBackground.Draw();
	
			outlineColor = new Color(145.0f/255.0f, 135.0f/255.0f, 119.0f/255.0f, 1.0f);
			
			for(int i = 0; i < achivementButtons.Length; ++i)
			{
				//Disable the facebook thing
				if(taskMgrScript.disableFacebook  && i == (int)EProfileAchievement.BLOGGER)
				{
					continue;
				}
				
				if(achivementAcquired[i] == true)
					achivementButtons[i].Draw();
				else
					achivementButtons[i].DrawTextureOutline(outlineColor);
			}

			backButton.Draw();
	
			if(displayingPopup == true)
			{				
				Color black = new Color(0, 0, 0, 0.35f);
				popupBackground.Draw(black);						
				popupPaper.Draw();			
				
				// The selected button is moved to the popup's centre only for drawing. Its x is
				// centred on its texture width, and its y is 371 design units plus the vertical
				// offset. It is moved back at the end of this block.
				Vector2 oldPosition = new Vector2(achivementButtons[selectedIndex].m_position.x, achivementButtons[selectedIndex].m_position.y);
				Vector2 popupPosition = new Vector2();
				popupPosition.x =  (Screen.width * 0.5f) - (achivementButtons[selectedIndex].m_textureObject.m_position.width * 0.5f);
				popupPosition.y = (371 * TaskManagerScript.uiScaleFactor.y) + taskMgrScript.GetUIPositionOffsetY();
					
				achivementButtons[selectedIndex].MoveTo(popupPosition);
				
				if(achivementAcquired[selectedIndex] == true)
					achivementButtons[selectedIndex].Draw();
				else
					achivementButtons[selectedIndex].DrawTextureOutline(outlineColor);
						
					
				// set the rect size and position for the text
				r = Controls.CreateRect(26, 300, taskMgrScript.paperTop.width, 60);
				
				popupText.SetPosition(r);
				popupText.m_style = TextStyle.DROP_SHADOW;
				// One text object is drawn twice per frame: first as the title with a drop shadow,
				// then repositioned as the description in black.
				popupText.m_text = ProfileManager.GetAchievementTitle((EProfileAchievement)selectedIndex);
				popupText.Draw();	
				
				r = Controls.CreateRect(56, 450, taskMgrScript.paperTop.width - 60, 200);
				
				popupText.SetPosition(r);
				popupText.m_style = TextStyle.BLACK;
				popupText.m_text = ProfileManager.GetAchievementDescription((EProfileAchievement)selectedIndex, achivementAcquired[selectedIndex]);
				popupText.Draw();				

				// once we are done with this, move it back to the old position ready for screen change, to stop clipping issues
				achivementButtons[selectedIndex].MoveTo(oldPosition);
			}			
		}
	}

	
	public virtual void StartDisplayingPopup(int index)
	{		
		selectedIndex = index;
		displayingPopup = true;	
		
		popupBackground.SetEnabled(true);
		popupText.SetEnabled(true);
		popupPaper.SetEnabled(true);
	}
	
	public virtual void StopDisplayingPopup()
	{	
		selectedIndex = -1;
		displayingPopup = false;
		
		popupBackground.SetEnabled(false);
		popupText.SetEnabled(false);
		popupPaper.SetEnabled(false);
	}
	
	/// <summary>
	/// Texture references are dropped before UnloadUnusedAssets so those textures can be freed.
	/// Object.Destroy takes effect after the current frame's update.
	/// </summary>
	public virtual void EndScene()
	{
		stickerPlay = null;
		titleAchievements = null;
		buttonAchievements = null;
		achievement_texture = null;
			
		UnityEngine.Object.Destroy(this);
		
		Resources.UnloadUnusedAssets();
	}
	
	/// <summary>
	/// The transition flag is cleared before teardown; navigation back happens only after the scene
	/// has ended.
	/// </summary>
	public virtual void SetNewScreen()
	{
		transitioningOut = false;
		
		EndScene();
		
		parentScript.NavigateBackUI();
	}
	
	public virtual void Main() {}
}
