using System;
using UnityEngine;

/// <summary>
/// A bubble style element that can store a number or character as a notification
/// value.
/// </summary>
[System.Serializable]
public class NotificationBubble : UIObject
{
    public string sNotificationValue;
    public UITextObject pNumberTextObject;
    public UITextureObject[] pBubbleTextureObjects;
    public float fBubbleEndPieceWidth;
    public float fBubbleMidPieceWidth;
    public Vector2 vPosition;
    public float fHeight;
    public NotificationBubble( string sNotifyValue, TextStyle eTextStyle, Vector2 vItemPositionVec, float fObjectHeight, Texture2D pBubbleEnd, Texture2D pBubbleMid)
    {
        Rect pItemPosition = new Rect();

        vPosition = vItemPositionVec;
        fHeight = fObjectHeight;

        //Create the bubble parts textures.
        pBubbleTextureObjects = new UITextureObject[3];
        pBubbleTextureObjects[0] = new UITextureObject(pItemPosition, pBubbleEnd);
        pBubbleTextureObjects[1] = new UITextureObject(pItemPosition, pBubbleMid);
        pBubbleTextureObjects[2] = new UITextureObject(pItemPosition, pBubbleEnd);
        pBubbleTextureObjects[2].FlipH();

        //Create the Text object that will display the number.
        this.pNumberTextObject = new UITextObject( pItemPosition, string.Empty, eTextStyle, false);
        this.pNumberTextObject.m_anchor = TextAnchor.MiddleCenter;

        // Make sure the notification value will be updated. 
        sNotificationValue = null;
        SetNotificationValue( sNotifyValue );
    }

    // SetNotificationValue
    public virtual void SetNotificationValue(string sNotifyValue)
    {
        if ((sNotificationValue != sNotifyValue))
        {
            // sNotifyValue must not be null, since its length is read here.
            int iStringLength = sNotifyValue.Length;
            Rect pItemPosition = new Rect();
            float fOffSetX = -2;
            float fOffSetY = -2;
            float fTotalWidth = 0;

            fBubbleEndPieceWidth = (fHeight / 2);
            // Each character beyond the first widens the middle by 1.5 end-piece widths. Example:
            // height 20 and a 3-character value give ends of 10 and a middle of 30.
            fBubbleMidPieceWidth = ((iStringLength - 1) * (fBubbleEndPieceWidth * 1.5f));

            if ((fBubbleMidPieceWidth == 0))
            {
                // A one-character value still gets a 1-pixel middle piece.
                fBubbleMidPieceWidth = 1;
            }

            fTotalWidth = (fBubbleEndPieceWidth + (fBubbleMidPieceWidth + fBubbleEndPieceWidth));

            // Position, then set the end and middle bubble pieces.
            pItemPosition.x = (vPosition.x - (fTotalWidth / 2f));
            pItemPosition.y = vPosition.y;
            pItemPosition.width = fBubbleEndPieceWidth;
            pItemPosition.height = fHeight;
            pBubbleTextureObjects[0].m_position = pItemPosition;

            pItemPosition.x = (pItemPosition.x + fBubbleEndPieceWidth);
            pItemPosition.y = vPosition.y;
            pItemPosition.width = fBubbleMidPieceWidth;
            pItemPosition.height = fHeight;
            pBubbleTextureObjects[1].m_position = pItemPosition;

            pItemPosition.x = (pItemPosition.x + fBubbleMidPieceWidth);
            pItemPosition.y = vPosition.y;
            pItemPosition.width = fBubbleEndPieceWidth;
            pItemPosition.height = fHeight;
            pBubbleTextureObjects[2].m_position = pItemPosition;

            // Store the new notification value, position, and create the number display.
            sNotificationValue = sNotifyValue;

            // The text is nudged 2 pixels left and up from the bubble.
            pItemPosition.x = (vPosition.x - (fTotalWidth / 2f)) + fOffSetX;
            pItemPosition.y = vPosition.y + fOffSetY;
            pItemPosition.width = fBubbleEndPieceWidth + fBubbleMidPieceWidth + fBubbleEndPieceWidth;
            pItemPosition.height = fHeight;
            pNumberTextObject.m_position = pItemPosition;
            pNumberTextObject.SetText(sNotificationValue);
        }
    }

    //!
    //! \fn GetNotificationValue()
    //!	\brief Gets the value that is stored within this 
    //!		notification bubble element.
    //!

    // GetNotificationValue
    public virtual string GetNotificationValue()
    {
        return sNotificationValue;
    }

    //!
    //! \fn Draw()
    //!	\brief Draws the bubble element.
    //!

    // Draw

    public override void Draw()
    {
        if (m_enabled)
        {
            pBubbleTextureObjects[0].Draw();
            pBubbleTextureObjects[1].Draw();
            pBubbleTextureObjects[2].Draw();
            pNumberTextObject.Draw();
        }
    }
}
