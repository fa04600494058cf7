/*
 * Holds shared GUI settings as static fields (materials, text styles, screen size, scale factor
 * and offsets) plus static helpers that read them. CreateRect turns design coordinates into screen
 * coordinates, and the Convert methods shift values only on the iPad screen size. The helpers read
 * these fields each time they are called, so the fields must be set before any rect is built, and
 * rects built earlier do not follow later changes.
 */
using UnityEngine;

/// <summary>
//! \class Controls
//! \brief global functions/controls for simplifying gui task
//! 
//! * description:
//! 	useful GUI Functions & other global / static data
//! 
//====================*/
//====================*/
/// </summary>
[System.Serializable]
public class Controls : MonoBehaviour
{
    public static Material additiveMaterial;
    public static Material outlineMaterial;
    public static GUIStyle guiStyle_WhiteText;
    public static GUIStyle guiStyle_BlackText;
    public static GUIStyle guiStyle_WhiteTextField;
    public static GUIStyle guiStyle_BlackTextField;
    public static GUIStyle guiStyle_SmallWhiteText;
    public static GUIStyle guiStyle_SmallBlackText;
    public static ScreenSize screenSize;
    public static Vector2 positionOffset;
    public static float uiPlatformOffsetX;
    public static Vector2 uiScaleFactor;
    public static int bigFontPadding;
    public static int smallFontPadding;
    /// <summary>
    /// Both boxes use the same rect: the first is empty and the second carries the message. The OK
    /// button rect is computed from screenWidth and screenHeight alone, with posX and posY ignored.
    /// The method returns true only on the call in which the button is clicked.
    /// </summary>
    public static bool Popup(float posX, float posY, float screenWidth, float screenHeight, string message, bool showOKButton)
    {
       
        GUI.Box(new Rect(posX, posY, screenWidth, screenHeight), string.Empty);
        GUI.Box(new Rect(posX, posY, screenWidth, screenHeight), message);

        if (showOKButton && GUI.Button(new Rect(screenWidth / 2 - 50, screenHeight / 2 + 20, 100, 50), "OK"))
        {
            return true;
        }
        return false;
    }
    
    public static UIButtonObject CreateBackButton(Texture2D backButtonTexture)
    {
        // The fixed design position (4, 865) and the texture's pixel size both go through
        // CreateRect scaling.
        Rect backButtonPosition = Controls.CreateRect(4, 865, backButtonTexture.width, backButtonTexture.height);

        UIButtonObject backButton = new UIButtonObject(backButtonPosition, backButtonPosition, false, string.Empty, TextStyle.WHITE, backButtonTexture, Controls.bigFontPadding, 0.423f, new Vector2( 0.1f, 0.1f ));

        // Only the x of the target comes from the scaled rect; the button keeps its own current
        // m_position.y.
        backButton.MoveTo( new Vector2( backButtonPosition.x, backButton.m_position.y ) );
        
        return backButton;
    }
    
    public static Rect CreateRect(float x, float y, float width, float height)
    {
        // The platform offset is added before scaling, so it is in design units. Example:
        // uiPlatformOffsetX 10 and uiScaleFactor (2, 1.5) turn (4, 865, 50, 40) into x (4+10)*2 =
        // 28, y 1297.5, width 100 and height 60.
        return new Rect
            {
                x = (x + uiPlatformOffsetX) * uiScaleFactor.x,
                y = y * uiScaleFactor.y,
                width = width * uiScaleFactor.x,
                height = height * uiScaleFactor.y,   
            };
    }

    public static Rect CreateRect(int x, int y, Texture2D texture)
    {
        return CreateRect(x, y, texture.width, texture.height);
    }
    
    public static float Interpclamp( float a, float b, float t, float tmin, float tmax )
	{
		// Maps t from [tmin, tmax] onto 0..1, clamps it, then lerps from a to b, so tmax must
		// differ from tmin. Example: a 0, b -80, t 100 over 0..400 gives 0.25, which yields -20.
		return Mathf.Lerp(a, b, Mathf.Clamp( ( t - tmin ) / (tmax - tmin), 0, 1 ) );
	} 
    
    public static Rect ConvertRectToScreenResolution( Rect rect )
    {
        // Only GAME_SCREEN_IPAD adds positionOffset; every other screen size returns the rect
        // unchanged.
        if ( screenSize == ScreenSize.GAME_SCREEN_IPAD )
        {
            rect.x += positionOffset.x;
			rect.y += positionOffset.y;
        }

        return rect;
    }
    
    public static Vector2 ConvertVectorToScreenResolution( Vector2 vec )
    {
        if (screenSize == ScreenSize.GAME_SCREEN_IPAD)
        {
            vec.x += positionOffset.x;
            vec.y += positionOffset.y;
        }

        return vec;
    }
    
    public static bool PointInsidePosition( Vector3 point, Rect position )
    {
        // All four edges count as inside, and point.z is ignored.
        return (
            ((point.x >= position.x)
                && ((point.x <= (position.x + position.width))
                && ((point.y >= position.y)
                && (point.y <= (position.y + position.height))))));
    }
    
    public virtual void Main()
    {
    }
}
