/*
 * Draws text as a label or, when editable, as an IMGUI text field, with optional scale and
 * rotation about a pivot derived from the anchor. Draw temporarily rewrites alignment, word wrap
 * and padding on the shared Controls GUI styles, then sets them back, so every text object can use
 * the same styles; it also saves and restores GUI.matrix. Email fields skip GUI.TextField: Check
 * opens the iPhone email keyboard on a click, and Draw pulls the typed text back through
 * GetIPhoneKeyboardText. Two helpers trim text with a ".." suffix until it fits a width measured
 * with the matching style.
 */
using System;
using UnityEngine;

[System.Serializable]
public class UITextObject : UIObject
{
    public string m_text;
    public TextStyle m_style;
    /// <summary>
    /// Middle-left for editable text and middle-centre otherwise; it also decides the pivot that
    /// GetCentre returns.
    /// </summary>
    public TextAnchor m_anchor;
    public bool m_isEditable;
    public bool m_isEmailField;
    public bool m_openKeyboardTypeEmail;
    /// <summary>
    /// Set by Check when an email field is clicked, and cleared by GetIPhoneKeyboardText once the
    /// keyboard reports done.
    /// </summary>
    public iPhoneKeyboard m_keyboard;
    public bool m_bUsingKeyboard;
    public Vector2 m_scale;
    public float m_rotation;
    /// <summary>
    /// Character limit passed to GUI.TextField for editable WHITE and BLACK fields; defaults to 80.
    /// </summary>
    public int m_maxCharacters;
    public UITextObject(Rect position, string text, TextStyle style, bool editable)
    {
        // The position passes through Controls.ConvertRectToScreenResolution here and in
        // SetPosition.
        m_position = Controls.ConvertRectToScreenResolution(position);
        m_style = style;
        m_isEditable = editable;
        m_scale = new Vector2(1f, 1f);
        m_rotation = 0;
        m_maxCharacters = 80;
        m_isEmailField = false;
        m_keyboard = null;
        m_bUsingKeyboard = false;
        if (m_isEditable)
            m_anchor = TextAnchor.MiddleLeft;
        else
            m_anchor = TextAnchor.MiddleCenter;
        SetText(text);
    }

    public virtual void SetStyle(TextStyle style)
    {
        m_style = style;
    }

    public virtual void SetPropertyEmailText(bool flag)
    {
        m_isEmailField = flag;
    }

    /// <summary>
    /// Returns the anchor point used as the scale and rotation pivot. For a rect at (100, 50) sized
    /// 200x40 with MiddleCenter, the pivot is (200, 70); with UpperLeft it stays (100, 50).
    /// </summary>
    public virtual Vector2 GetCentre()
    {
        Vector2 centre = new Vector2(m_position.x, m_position.y);
        if ((m_anchor == TextAnchor.UpperCenter) || (m_anchor == TextAnchor.MiddleCenter) || (m_anchor == TextAnchor.LowerCenter))
            centre.x = m_position.x + (m_position.width * 0.5f);
        else if ((m_anchor == TextAnchor.UpperRight) || (m_anchor == TextAnchor.MiddleRight) || (m_anchor == TextAnchor.LowerRight))
            centre.x = m_position.x + m_position.width;
        if ((m_anchor == TextAnchor.MiddleLeft) || (m_anchor == TextAnchor.MiddleCenter) || (m_anchor == TextAnchor.MiddleRight))
            centre.y = m_position.y + (m_position.height * 0.5f);
        else if ((m_anchor == TextAnchor.LowerLeft) || (m_anchor == TextAnchor.LowerCenter) || (m_anchor == TextAnchor.LowerRight))
            centre.y = m_position.y + m_position.height;
        return centre;
    }

    public override void Draw()
    {
        if (m_enabled == true)
        {
            // GUI.matrix is saved before ScaleAroundPivot and RotateAroundPivot change it and is
            // restored at the end, so later GUI calls are not transformed.
            Matrix4x4 matrix = GUI.matrix;
            Vector2 centre = GetCentre();
            Rect textPos = m_position;

            // Scale
            GUIUtility.ScaleAroundPivot(m_scale, centre);
            GUIUtility.RotateAroundPivot(m_rotation, centre);

            // These styles are shared by all text objects, so each Draw sets its own alignment and
            // word wrap before drawing.
            Controls.guiStyle_BlackText.alignment = m_anchor;
            Controls.guiStyle_WhiteText.alignment = m_anchor;
            Controls.guiStyle_BlackTextField.alignment = m_anchor;
            Controls.guiStyle_WhiteTextField.alignment = m_anchor;
            Controls.guiStyle_SmallWhiteText.alignment = m_anchor;
            Controls.guiStyle_SmallBlackText.alignment = m_anchor;

            Controls.guiStyle_BlackText.wordWrap = true;
            Controls.guiStyle_WhiteText.wordWrap = true;
            Controls.guiStyle_BlackTextField.wordWrap = true;
            Controls.guiStyle_WhiteTextField.wordWrap = true;
            Controls.guiStyle_SmallWhiteText.wordWrap = true;
            Controls.guiStyle_SmallBlackText.wordWrap = true;

            // Editable text gets left padding (right padding too on the field styles) and stays on
            // one line; the block after drawing puts padding back to 0 and wrap back to true.
            if (m_isEditable)
            {
                Controls.guiStyle_BlackText.padding.left = Controls.bigFontPadding;
                Controls.guiStyle_WhiteText.padding.left = Controls.bigFontPadding;
                Controls.guiStyle_BlackTextField.padding.left = Controls.bigFontPadding;
                Controls.guiStyle_WhiteTextField.padding.left = Controls.bigFontPadding;
                Controls.guiStyle_BlackTextField.padding.right = Controls.bigFontPadding;
                Controls.guiStyle_WhiteTextField.padding.right = Controls.bigFontPadding;
                Controls.guiStyle_SmallWhiteText.padding.left = Controls.smallFontPadding;
                Controls.guiStyle_SmallBlackText.padding.left = Controls.smallFontPadding;
                Controls.guiStyle_SmallWhiteText.wordWrap = false;
                Controls.guiStyle_SmallBlackText.wordWrap = false;
                Controls.guiStyle_BlackText.wordWrap = false;
                Controls.guiStyle_WhiteText.wordWrap = false;
                Controls.guiStyle_BlackTextField.wordWrap = false;
                Controls.guiStyle_WhiteTextField.wordWrap = false;
            }

            // Draw drop shadow first
            if (m_style == TextStyle.DROP_SHADOW)
            {
                // The shadow is drawn in black, offset by 2 pixels (1 for the small style), before
                // the white main text goes on top.
                textPos.x += 2;
                textPos.y += 2;
                // For an editable DROP_SHADOW field, the black text field is the input layer and a
                // white label is drawn over it; this path passes no m_maxCharacters limit.
                if (m_isEditable)
                {
                    if (m_isEmailField)
                    {
                        GetIPhoneKeyboardText();
                        GUI.Label(textPos, m_text, Controls.guiStyle_BlackTextField);
                    }
                    else
                    {
                        m_text = GUI.TextField(textPos, m_text, Controls.guiStyle_BlackTextField);
                    }
                    // If the edited text equals "Enter your name", it is emptied.
                    if (m_text == "Enter your name")
                        m_text = string.Empty;
                }
                else
                {
                    GUI.Label(textPos, m_text, Controls.guiStyle_BlackText);
                }
            }
            else if (m_style == TextStyle.DROP_SHADOW_SMALL)
            {
                textPos.x += 1;
                textPos.y += 1;
                GUI.Label(textPos, m_text, Controls.guiStyle_SmallBlackText);
            }

            // Draw main text second
            if (m_style == TextStyle.DROP_SHADOW)
                GUI.Label(m_position, m_text, Controls.guiStyle_WhiteText);
            else if (m_style == TextStyle.DROP_SHADOW_SMALL)
                GUI.Label(m_position, m_text, Controls.guiStyle_SmallWhiteText);
            else if (m_style == TextStyle.WHITE)
            {
                if (m_isEditable)
                {
                    if (m_isEmailField)
                    {
                        GetIPhoneKeyboardText();
                        GUI.Label(m_position, m_text, Controls.guiStyle_WhiteTextField);
                    }
                    else
                    {
                        // GUI.TextField returns the edited string each frame; storing it back into
                        // m_text is what keeps typed input.
                        m_text = GUI.TextField(m_position, m_text, m_maxCharacters, Controls.guiStyle_WhiteTextField);
                    }
                }
                else
                {
                    GUI.Label(m_position, m_text, Controls.guiStyle_WhiteText);
                }
            }
            else if (m_style == TextStyle.BLACK)
            {
                if (m_isEditable)
                {
                    if (m_isEmailField)
                    {
                        GetIPhoneKeyboardText();
                        GUI.Label(m_position, m_text, Controls.guiStyle_BlackTextField);
                    }
                    else
                    {
                        m_text = GUI.TextField(m_position, m_text, m_maxCharacters, Controls.guiStyle_BlackTextField);
                    }

                }
                else
                {
                    GUI.Label(m_position, m_text, Controls.guiStyle_BlackText);
                }
            }
            else if (m_style == TextStyle.BLACK_SMALL)
                GUI.Label(m_position, m_text, Controls.guiStyle_SmallBlackText);
            else if (m_style == TextStyle.WHITE_SMALL)
                GUI.Label(m_position, m_text, Controls.guiStyle_SmallWhiteText);

            // Restore
            if (m_isEditable)
            {
                // Padding and wrap are only reset when this element changed them, that is, when it
                // is editable.
                Controls.guiStyle_BlackText.padding.left = 0;
                Controls.guiStyle_WhiteText.padding.left = 0;
                Controls.guiStyle_BlackTextField.padding.left = 0;
                Controls.guiStyle_WhiteTextField.padding.left = 0;
                Controls.guiStyle_BlackTextField.padding.right = 0;
                Controls.guiStyle_WhiteTextField.padding.right = 0;
                Controls.guiStyle_SmallWhiteText.padding.left = 0;
                Controls.guiStyle_SmallBlackText.padding.left = 0;
                Controls.guiStyle_BlackText.wordWrap = true;
                Controls.guiStyle_WhiteText.wordWrap = true;
                Controls.guiStyle_BlackTextField.wordWrap = true;
                Controls.guiStyle_WhiteTextField.wordWrap = true;
                Controls.guiStyle_SmallWhiteText.wordWrap = true;
                Controls.guiStyle_SmallBlackText.wordWrap = true;
                m_text.ToLower();
                // Commas and line breaks are stripped from editable text after every draw.
                m_text = m_text.Replace(",", string.Empty);
                m_text = m_text.Replace("\n", string.Empty);
                m_text = m_text.Replace("\r", string.Empty);
            }
            // Alignment is reset to middle-centre whether or not the element is editable.
            Controls.guiStyle_BlackText.alignment = TextAnchor.MiddleCenter;
            Controls.guiStyle_WhiteText.alignment = TextAnchor.MiddleCenter;
            Controls.guiStyle_BlackTextField.alignment = TextAnchor.MiddleCenter;
            Controls.guiStyle_WhiteTextField.alignment = TextAnchor.MiddleCenter;
            Controls.guiStyle_SmallWhiteText.alignment = TextAnchor.MiddleCenter;
            Controls.guiStyle_SmallBlackText.alignment = TextAnchor.MiddleCenter;
            GUI.matrix = matrix;
        }
    }

    public virtual void SetMaxCharacters(int maxCharacters)
    {
        m_maxCharacters = maxCharacters;
    }

    public virtual void SetScale(Vector2 scale)
    {
        m_scale = scale;
    }

    public virtual string GetText()
    {
        return m_text;
    }

    public virtual Vector2 GetTextSize()
    {
        Vector2 textSize = new Vector2();
        // Measures with the white style of the matching size, so black and drop-shadow variants
        // share that measurement; an unlisted style returns (0, 0).
        switch (m_style)
        {
            case TextStyle.BLACK:
            case TextStyle.WHITE:
            case TextStyle.DROP_SHADOW:
                textSize = Controls.guiStyle_WhiteText.CalcSize(new GUIContent(m_text));
                break;
            case TextStyle.BLACK_SMALL:
            case TextStyle.WHITE_SMALL:
            case TextStyle.DROP_SHADOW_SMALL:
                textSize = Controls.guiStyle_SmallWhiteText.CalcSize(new GUIContent(m_text));
                break;
        }
        return textSize;
    }

    /// <summary>
    /// Measures and shortens the text until its single-line width is below maxLength. The first cut
    /// removes one character and appends "..", and later cuts remove three, taking off the previous
    /// ".." plus one more character: "Forest" becomes "Fores..", then "Fore..". It stops once the
    /// text is no longer than cutAmount, even if still too wide. For an unlisted style, max stays 0
    /// and the text comes back unchanged.
    /// </summary>
    public static string BoundTextToLength(string text, int maxLength, TextStyle style)
    {
        float min = 0;
        float max = 0;
        bool done = false;
        int cutAmount = 1;
        string boundedText = text;
        while (done == false)
        {
            switch (style)
            {
                case TextStyle.BLACK:
                case TextStyle.WHITE:
                case TextStyle.DROP_SHADOW:
                    Controls.guiStyle_WhiteText.CalcMinMaxWidth(new GUIContent(boundedText), out min, out max);
                    break;
                case TextStyle.BLACK_SMALL:
                case TextStyle.WHITE_SMALL:
                case TextStyle.DROP_SHADOW_SMALL:
                    Controls.guiStyle_SmallWhiteText.CalcMinMaxWidth(new GUIContent(boundedText), out min, out max);
                    break;
            }

            if (max >= maxLength && boundedText.Length > cutAmount)
            {
                boundedText = boundedText.Substring(0, boundedText.Length - cutAmount);
                boundedText += "..";
                cutAmount = 3;
            }
            else
            {
                done = true;
            }
        }
        return boundedText;
    }

    /// <summary>
    /// Uses the same trimming loop as BoundTextToLength, but the limit is this element's rectangle
    /// width and the result is stored through SetText.
    /// </summary>
    public virtual void SetTextWithinBounds(string text)
    {
        float min = 0;
        float max = 0;
        bool done = false;
        int cutAmount = 1;
        string boundedText = text;
        while (done == false)
        {
            if (m_style == TextStyle.BLACK || m_style == TextStyle.WHITE || m_style == TextStyle.DROP_SHADOW)
                Controls.guiStyle_WhiteText.CalcMinMaxWidth(new GUIContent(boundedText), out min, out max);
            else if (m_style == TextStyle.BLACK_SMALL || m_style == TextStyle.WHITE_SMALL || m_style == TextStyle.DROP_SHADOW_SMALL)
                Controls.guiStyle_SmallWhiteText.CalcMinMaxWidth(new GUIContent(boundedText), out min, out max);

            if (max >= m_position.width && boundedText.Length > cutAmount)
            {
                boundedText = boundedText.Substring(0, boundedText.Length - cutAmount);
                boundedText += "..";
                cutAmount = 3;
            }
            else
            {
                done = true;
            }
        }
        SetText(boundedText);
    }

    public virtual void SetText(string text)
    {
        m_text = text;
    }

    public virtual void SetPosition(Rect position)
    {
        m_position = Controls.ConvertRectToScreenResolution(position);
    }

    public virtual bool GetHoverOver(Vector3 position)
    {
        return Controls.PointInsidePosition(position, m_position);
    }

    /// <summary>
    /// Hit-tests the point and returns false when disabled. On a click inside an email field, it
    /// opens the email keyboard, seeded with the current text and set to autorotate only to
    /// portrait; Draw then mirrors the keyboard's text.
    /// </summary>
    public virtual bool Check(Vector3 inputPosition, bool clicked = false)
    {
        bool hoveredOver = false;
        if (m_enabled == true)
        {
            hoveredOver = GetHoverOver(inputPosition);

            if (hoveredOver == true)
            {
                if (clicked == true)
                {
                    // Play fx
                    AudioManager.StopSoundEffect(1);
                    AudioManager.Play(AudioTag.SOUNDFX, 1, 1f, 1f, false);

                    if (m_isEmailField)
                    {
                        m_bUsingKeyboard = true;
                        m_keyboard = iPhoneKeyboard.Open(m_text, iPhoneKeyboardType.EmailAddress, false, false, false, false, string.Empty);
                        iPhoneKeyboard.autorotateToPortrait = true;
                        iPhoneKeyboard.autorotateToPortraitUpsideDown = false;
                        iPhoneKeyboard.autorotateToLandscapeLeft = false;
                        iPhoneKeyboard.autorotateToLandscapeRight = false;
                    }
                }
            }
        }
        return hoveredOver;
    }

    /// <summary>
    /// Copies the keyboard's text into m_text and drops the keyboard once it reports done; after
    /// that, m_text keeps the last copied value.
    /// </summary>
    public virtual void GetIPhoneKeyboardText()
    {
        if (m_bUsingKeyboard && m_keyboard != null)
        {
            m_text = m_keyboard.text;
            if (m_keyboard.done)
                m_keyboard = null;
        }
    }
}
