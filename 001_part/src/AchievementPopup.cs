/*
 * Queues and draws achievement popups as paper-styled banners that slide up from the bottom of the
 * screen and back down. CreateNew and CreateNewCustom each spawn a persistent GameObject, load its
 * image and text style, and give it the next value of a shared add counter as its show ID. Only
 * the popup whose show ID equals the shared show counter advances its timer and draws, so popups
 * appear one at a time in creation order. When that popup's timer passes its display time, it
 * destroys itself and increments the show counter, handing over to the next popup.
 */
using UnityEngine;

[System.Serializable]
public class AchievementPopup : MonoBehaviour
{
	/// <summary>
	/// Shared ticket counters: iAPAddIndex is given to each new popup as its show ID and then
	/// incremented; iAPShowIndex names the one popup currently allowed to run.
	/// </summary>
	static int 				iAPAddIndex;
	static int				iAPShowIndex;

	public float 			fAPMaxDisplayTime = 3.0f;
	/// <summary>
	/// Length in seconds of the slide-in and slide-out; with the defaults a popup rises over 0 to
	/// 0.5 s, holds until 2.5 s, and falls until 3.0 s.
	/// </summary>
	public float			fAPTransTime = 0.5f;
	
	public int 				iAPID;
	public float 			fAPDisplayTimer;
	/// <summary>
	/// Cycles from 0 up to 1 to pulse the width of the custom ID 1 image.
	/// </summary>
	public float			fAPEffectTimer;
	
	public Texture2D 		pAPImage;
	public bool				bAPIsCustom;
	public bool				bManualCall;
	
	public GUIStyle 		pAPTextStyle;
	public int				iAPShowID;
	public string			sAPText = string.Empty;
	
	public virtual void SetID( int id ){ iAPID = id; }
	public virtual int  GetID()		   { return iAPID; }
	public virtual void SetCustom( bool isCustom ){ bAPIsCustom = isCustom; }
	public virtual bool  IsCustom()		   { return bAPIsCustom; }
	
	public virtual void SetManualCall( bool isManual ){ bManualCall = isManual; }
	public virtual bool  IsManualCall()		   { return bManualCall; }
	
	public virtual void SetText( string sText ){ sAPText = sText; }
	public virtual void SetShowID(int id)	{ iAPShowID = id; }
	

	/// <summary>
	/// Resets both timers and picks a texture path: custom IDs use fixed paths, while others ask
	/// ProfileManager by achievement enum. An unmatched custom ID leaves the path null, so no image
	/// is drawn. Needs a GameObject named ApplicationController carrying a TaskManagerScript.
	/// </summary>
	public virtual void LoadResources()
	{
		bool doCustom = true;
		string resourcePath = null;
		TaskManagerScript taskScript = null;
		bool boolSmallFont = false;
		
		taskScript = (TaskManagerScript) GameObject.Find( "ApplicationController" ).GetComponent( typeof( TaskManagerScript ) );
		
		fAPDisplayTimer = 0;
		fAPEffectTimer = 0;
		if( bAPIsCustom == doCustom )
		{
			switch( iAPID )
			{
			case 0:
				resourcePath = "Textures/EnviroB_image";
				
				break;
			case 1:
				resourcePath = "Textures/XPLevelUp";
				// The custom ID 1 popup stays longer than the default three seconds.
				fAPMaxDisplayTime = 5.0f;
				break;
			}
		}
		else
			resourcePath = ProfileManager.GetAchievementResourceName( (EProfileAchievement)iAPID );		
		
		if( resourcePath != null )
			pAPImage = ( Texture2D )Resources.Load( resourcePath, typeof(Texture2D) );
		else
			pAPImage = null;
		pAPTextStyle = new GUIStyle();
		pAPTextStyle.normal.background = null;
		pAPTextStyle.normal.textColor = Color.black;
		// boolSmallFont is false here, so UIFont is used.
		pAPTextStyle.font = (boolSmallFont) ? taskScript.UIFontSmall : taskScript.UIFont;
		pAPTextStyle.alignment = TextAnchor.MiddleCenter;
		pAPTextStyle.wordWrap = true;

	} // LoadResources
	
	/// <summary>
	/// Draws the text black, offset one pixel down and right, then white in place. It changes the
	/// passed style's text colour, leaving it white.
	/// </summary>
	public virtual void DropShadowLabel( Rect position, string text, GUIStyle style )
	{
		position.x++;
		position.y++;
		style.normal.textColor = Color.black;
		GUI.Label( position, text, style );
		position.x--;
		position.y--;
		style.normal.textColor = Color.white;
		GUI.Label( position, text, style );
	}
	   
	public virtual void Awake()
	{
		fAPDisplayTimer = 0;
	}
	
	public virtual void Update()
	{
		TaskManagerScript taskScript = null;
				
		if( iAPShowID == iAPShowIndex )
		{
				taskScript = (TaskManagerScript) GameObject.Find( "ApplicationController" ).GetComponent( typeof( TaskManagerScript ) );
				// Clamping each step to 0.05 s stops a frame stall from skipping the animation; a
				// 0.4 s hitch advances the timer by only 0.05.
				fAPDisplayTimer += Mathf.Min( taskScript.RealTimerDelta(), 0.05f );
				
				if( fAPDisplayTimer >= fAPMaxDisplayTime )
				{
					pAPImage = null;
					pAPTextStyle = null;
					GameObject.DestroyObject( gameObject );
					// Raising the shared show index lets the popup holding the next show ID start
					// counting and drawing.
					iAPShowIndex++;
				}
		}
		
	} // Update
	
	public virtual void OnGUI()
	{
		// Manual-call popups are skipped here and draw only when their owner calls Display; their
		// Update still runs, so they still time out and pass the turn on.
		if( !IsManualCall() )
			Display();
	} // OnGUI	
	
	public virtual void Display()
	{

		const bool doCustom = true;
	
		// OnGUI runs for several event types per frame, so drawing is limited to repaint and to
		// the active popup.
		if( Event.current.type.Equals(EventType.repaint) && iAPShowID == iAPShowIndex )
		{	
			float fRatio;
			float fRevRatio;
			TaskManagerScript taskScript = null;
			ScreenSize uiScreenSize;
			float fDW;
			float fDH;
			float fTX;
			float fTY;
			float fDY;
			float fBlowUp;
			Rect drawRect = new Rect();
			int iPhase;
			
			
			taskScript = (TaskManagerScript) GameObject.Find( "ApplicationController" ).GetComponent( typeof( TaskManagerScript ) );
			
			GUI.skin = taskScript.fennoroSkin;
			uiScreenSize = taskScript.UIScreenSize;
			
			fDW = (taskScript.UIWidth / 6) * 5; // ~83% width from center
			fDH = taskScript.UIHeight / 6;
			// Phase 0 grows, 1 holds, 2 shrinks; with defaults a timer of 0.25 gives blow-up 0.5,
			// and 2.75 gives 1 - 0.25/0.5 = 0.5.
			if( fAPDisplayTimer < fAPTransTime )
			{
				fBlowUp = fAPDisplayTimer/fAPTransTime;
				iPhase = 0;
			}
			else if( fAPDisplayTimer >= fAPMaxDisplayTime - fAPTransTime )
			{
				fBlowUp = 1.0f - ((fAPDisplayTimer-(fAPMaxDisplayTime - fAPTransTime))/fAPTransTime);
				iPhase = 2;
			}
			else
			{
				fBlowUp = 1;
				iPhase = 1;
			}
			
			fDY = taskScript.UIHeight; // Bottom of screen
			fRatio = fDH;
			fTX = (taskScript.UIWidth - fDW) / 2;
			// The banner top rises from the screen bottom by fDH times blow-up; with UIHeight 600,
			// fDH is 100 and blow-up 0.5 puts the top at 550.
			fTY = fDY - ( fRatio * fBlowUp );
			
			drawRect.x = fTX;
			drawRect.y = fTY;
			drawRect.width = fDW;
			drawRect.height = fDH/4;
			// Top quarter of the banner uses paperTop and the lower three quarters paperMiddle.
			Graphics.DrawTexture( drawRect,taskScript.paperTop );
			
			drawRect.x = fTX;
			drawRect.y = fTY + fDH/4;
			drawRect.width = fDW;
			drawRect.height = (fDH/4)*3;
			Graphics.DrawTexture( drawRect, taskScript.paperMiddle );
			
			if( bAPIsCustom == doCustom )
			{
				switch( iAPID )
				{
				case 0: // Environment
					drawRect.width = fDW/4.75f;
					drawRect.height = drawRect.width*0.66f;
					drawRect.x = fTX + ( fDW/14.0f );
					drawRect.y = fTY + ( fDH - drawRect.height)/2;
					break;
				case 1:
					fRatio = ((pAPImage.width+0.0f)/(pAPImage.height+0.0f));
					fRevRatio = ((pAPImage.height+0.0f)/(pAPImage.width+0.0f));
					
					if( iPhase == 1 )
					{
						// Advancing at twice the clamped delta and wrapping at 1 completes one
						// pulse roughly every half second of hold time.
						fAPEffectTimer += Mathf.Min( taskScript.RealTimerDelta(), 0.05f )*2;
						if( fAPEffectTimer >= 1.0f )
							fAPEffectTimer -= 1.0f;
					}
					
					if( (iPhase == 0) || (iPhase == 1) )
						// Always fit width
						drawRect.width = fDW*1.3f*fBlowUp;
					else
						// Stay wide after initial phase
						drawRect.width = fDW*1.3f;
					
					// Triangle wave adding 0 to 14 pixels: an effect value of 0.25 or 0.75 adds 7,
					// and 0.5 adds the peak 14.
					if( fAPEffectTimer < 0.5f )
						drawRect.width += fAPEffectTimer*28;
					else
						drawRect.width += (0.5f - ( fAPEffectTimer - 0.5f ))*28;
					
					// Height follows the image's own aspect ratio.
					drawRect.height = drawRect.width*fRevRatio;
					
					// Centres the wider image over the banner and lifts it above the banner top by
					// 60% of its height, scaled by blow-up.
					drawRect.x = fTX - (drawRect.width - fDW)/2;
					drawRect.y = fTY - (fBlowUp*drawRect.height*0.6f);
					break;
				}
			}
			else
			{
				// On the Mac screen size outside the small window, the square icon is sized from
				// banner height instead of width.
				if( (uiScreenSize == ScreenSize.GAME_SCREEN_MAC) && ( Screen.width != TaskManagerScript.uiSmallWindowWidth ) )
				{
					drawRect.width = fDH*0.8f;
					drawRect.height = fDH*0.8f;
				}
				else
				{
					drawRect.width = fDW/4.75f;
					drawRect.height = fDW/4.75f;
				}
				
				drawRect.x = fTX + ( fDW/14.0f );
				drawRect.y = fTY + ( fDH - drawRect.height)/2;
			}
			
			if( pAPImage != null )
				Graphics.DrawTexture( drawRect, pAPImage );
			
			if( bAPIsCustom == doCustom )
			{
				switch( iAPID )
				{
				case 0: // Environment
					// Text fills the area right of the icon, with margins of fDW/20.
					drawRect.x += drawRect.width + ( fDW/20.0f );
					drawRect.y = fTY;
					drawRect.width = fTX + fDW - drawRect.x - ( fDW/20.0f );
					drawRect.height = fTY + fDH - drawRect.y - ( fDW/20.0f );			
					DropShadowLabel( drawRect, sAPText, pAPTextStyle );
					break;
				case 1:
					// The custom ID 1 text spans the full banner width across its middle part.
					drawRect.x = fTX;
					drawRect.y= fTY + fDH*0.3f;
					drawRect.width = fDW;
					drawRect.height= fDH*0.6f;
					DropShadowLabel( drawRect, sAPText, pAPTextStyle );
					break;
				}
			}
			else
			{
				drawRect.x += drawRect.width + ( fDW/20.0f );
				drawRect.y = fTY;
				drawRect.width = fTX + fDW - drawRect.x - ( fDW/20.0f );
				drawRect.height = fTY + fDH - drawRect.y - ( fDW/20.0f );
				DropShadowLabel( drawRect, sAPText, pAPTextStyle );
			}	
		}
	} // Display
	
	/// <summary>
	/// Sets ID and custom flag before LoadResources, which chooses the texture from them. It takes
	/// the show ID before the add counter increments, then logs the stat, plays a sound, flags the
	/// recent achievement and sets the title text.
	/// </summary>
	public static AchievementPopup	CreateNew( int id )
	{
		const bool doCustom = false;
		GameObject apObj = null;
		AchievementPopup apScript = null;
		
		apObj = new GameObject();
		
		apScript = (AchievementPopup)apObj.AddComponent( "AchievementPopup" );
		// Keeps the popup alive across scene loads so a queued popup can still show.
		DontDestroyOnLoad( apScript );
		
		apScript.SetID( id );
		apScript.SetCustom( doCustom );
		apScript.SetManualCall( false );
		apScript.LoadResources( );
		apScript.SetShowID( iAPAddIndex );
		
		
		apObj.active = true;
		
		
		iAPAddIndex++;

		StatLog.LogStat( EStatItem.GOT_ACHIEVEMENT, id );
		
		AudioManager.Play( AudioTag.SOUNDFX, (int)SoundEffectsIDs.GAINED_ACHIEVEMENT, 1.0f, 1.0f, false );
		ProfileManager.SetRecentlyGotAchievement(true);
		
		apScript.SetText(ProfileManager.GetAchievementTitle((EProfileAchievement)id));
		
		return apScript;
	} // CreateNew
	
	/// <summary>
	/// Custom popups: ID 0 announces an unlocked environment, and ID 1 announces a rank reached,
	/// with its text taken from the multiplayer manager.
	/// </summary>
	public static AchievementPopup	CreateNewCustom( int id )
	{
		const bool doCustom = true;
		GameObject apObj = null;
		AchievementPopup apScript = null;
		OnlineMultiplayerManagerScript multiplayerScript = null;
		
		apObj = new GameObject( "AchievementPopupObj" );
		
		apScript = (AchievementPopup)apObj.AddComponent( "AchievementPopup" );
		DontDestroyOnLoad( apScript );
		
		apScript.SetID( id );
		apScript.SetCustom( doCustom );
		// The ID 1 popup is drawn only by an outside Display call.
		if( id == 1 )
			apScript.SetManualCall( true );
		else
			apScript.SetManualCall( false );
		apScript.LoadResources( );
		apScript.SetShowID( iAPAddIndex );
		
		apObj.active = true;
		
		Vector3 v3Pos = apObj.transform.position;
		v3Pos.z = 10;
		apObj.transform.position = v3Pos;
		
		iAPAddIndex++;

		
		switch( id )
		{
		case 0:
			apScript.SetText( "Unlocked a new Environment!" );
			AudioManager.Play( AudioTag.SOUNDFX, (int)SoundEffectsIDs.GAINED_ACHIEVEMENT, 1.0f, 1.0f, false );
			break;
		case 1:
			multiplayerScript = (OnlineMultiplayerManagerScript) GameObject
																	.Find( "ApplicationController" )
																	.GetComponent( typeof( OnlineMultiplayerManagerScript ) );
			
			apScript.SetText( "You've reached " + multiplayerScript.GetUserRank() + " (Level " + multiplayerScript.GetUserRankValue() + ")" );
			AudioManager.Play( AudioTag.SOUNDFX, 4, 1.0f, 1.0f, false );
			break;
		}
		
		return apScript;
	} // CreateNewCustom
} // AchievementPopup
