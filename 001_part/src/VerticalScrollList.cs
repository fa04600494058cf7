/*
 * Builds a column of UI items, either textures or text objects, that all start from the same
 * itemDimensions rect and are pushed down by index in SetupItems. Move shifts the list rect and
 * every item, and Update forwards input only when the list is enabled. Draw skips items outside
 * the screen's vertical bounds. The text helpers cast items to UITextObject, so they serve lists
 * built from strings.
 */
using System;
using UnityEngine;

[System.Serializable]
public class VerticalScrollList : UIObject
{
    public int m_totalNumberItems;
    public UIObject[] items;

    /// <summary>
    /// This overload leaves m_position unset.
    /// </summary>
    public VerticalScrollList(Texture2D[] textures, Rect itemDimensions, float itemSpacing)
    {
        items = new UIObject[textures.Length];

        m_totalNumberItems = textures.Length;

        for (int i = 0; i < m_totalNumberItems; i++)
        {
            items[i] = new UITextureObject(itemDimensions, textures[i]);
        }

        SetupItems(itemSpacing);
    }

    public VerticalScrollList(Rect position, string[] texts, TextStyle style, TextAnchor anchor, Rect itemDimensions, float itemSpacing)
    {
        m_position = position;
        items = new UIObject[texts.Length];
        m_totalNumberItems = texts.Length;
        for (int i = 0; i < m_totalNumberItems; i++)
        {
            UITextObject textObject = new UITextObject(itemDimensions, texts[i], style, false);
            textObject.m_anchor = anchor;
            items[i] = textObject;
        }
        SetupItems(itemSpacing);
    }

    private void SetupItems(float itemSpacing)
    {
        for (int i = 0; i < m_totalNumberItems; i++)
            items[i].m_position.y = items[i].m_position.y + (i * (items[i].m_position.height + itemSpacing));
    }

    public override void Move(Vector2 offset)
    {
        m_position.x = m_position.x + offset.x;
        m_position.y = m_position.y + offset.y;

        for (int i = 0; i < m_totalNumberItems; i++)
        {
            items[i].Move(offset);
        }
    }

    public override void Update(UIInputData inputData, bool scrolling)
    {
        if (m_enabled)
        {
            for (int i = 0; i < m_totalNumberItems; i++)
            {
                items[i].Update(inputData, scrolling);
            }
        }
    }

    public virtual void SetItemEnabled(int index, bool flag)
    {
        // Indexes are not range-checked.
        items[index].SetEnabled(flag);
    }

    public virtual string GetItemText(int index)
    {
        // The text helpers cast items to UITextObject, so they serve lists built from texts.
        UITextObject textObject = ((UITextObject)items[index]);
        return textObject.GetText();
    }

    public virtual void SetItemText(int index, string text)
    {
        UITextObject textObject = ((UITextObject)items[index]);
        textObject.SetTextWithinBounds(text);
    }

    public virtual void SetAllTextScale(Vector2 scale)
    {
        for (int i = 0; i < m_totalNumberItems; i++)
        {
            UITextObject textObject = ((UITextObject)items[i]);
            textObject.SetScale(scale);
        }
    }

    public override void Draw()
    {
        if (m_enabled)
        {
            // items.Length equals m_totalNumberItems, because both are set from the same array
            // length.
            int len = items.Length;
            if ((len < 1))
            {
                return;
            }

            for (int i = 0; (i < len); i++)
            {
                Rect pItemPosition = items[i].m_position;
                float fItemTopEdge = pItemPosition.y;
                float fItemBottomEdge = (fItemTopEdge + pItemPosition.height);
                // An item is drawn only when its top is not below the screen and its bottom is not
                // above 0. The loop stops at the first item whose top is below the screen, because
                // SetupItems lays the items out top-down.
                bool bTopCheckOk = ((fItemTopEdge > Screen.height) == false);
                bool bBottomCheckOk = ((fItemBottomEdge < 0) == false);
                if (bTopCheckOk)
                {
                    if (bBottomCheckOk)
                    {
                        items[i].Draw();
                    }
                }
                if ((bTopCheckOk == false))
                {
                    break;
                }
            }
        }
    }
}
