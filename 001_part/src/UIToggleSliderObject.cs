/*
 * Implements an on/off switch from a UISliderObject whose thumb moves between 25 (on) and 75 (off)
 * on a 0 to 100 scale, with text labels above the left and right halves. Update decides the state
 * from where the finger is over the widget, with the left half meaning on, then eases the slider
 * toward the matching value. m_slider.Update is never called here, so the thumb moves only through
 * SetValue. GetValue returns the boolean state.
 */
using System;
using UnityEngine;

[System.Serializable]
public class UIToggleSliderObject : UIObject
{
    public UISliderObject m_slider;
    public UITextObject m_onText;
    public UITextObject m_offText;
    public bool m_on;
    public bool m_sliderSelected;
    public UIToggleSliderObject( Rect position, bool defaultValue, string onText, string offText, Texture2D sliderBar, Texture2D sliderThumb)
    {
        int defaultOffset = 0;
        // The hit area uses the bar's width and the thumb's height, shifted up by half the scaled
        // height difference so it covers a thumb taller than the bar.
        m_position = Controls.CreateRect(defaultOffset, defaultOffset, sliderBar.width, sliderThumb.height);
        m_position.x = position.x;
        m_position.y = position.y - ((sliderThumb.height - sliderBar.height) * 0.5f * Controls.uiScaleFactor.y);
        m_position = Controls.ConvertRectToScreenResolution(m_position);
        m_on = defaultValue;
        m_sliderSelected = false;

        // Starts at 25 when on and 75 when off, the same targets Update eases toward.
        m_slider = new UISliderObject(position, !m_on ? 75.0f : 25.0f, 0, 100.0f, sliderBar, sliderThumb);

        Rect onTextRect = position;
        // The on label spans 10% to 50% of the width and the off label 50% to 90%, both 50 scaled
        // units above the slider.
        onTextRect.x += position.width * 0.1f;
        onTextRect.width = position.width * 0.4f;
        onTextRect.y -= 50 * Controls.uiScaleFactor.y;
        m_onText = new UITextObject(onTextRect, onText, TextStyle.BLACK, false);

        Rect offTextRect = position;
        offTextRect.x += position.width * 0.5f;
        offTextRect.width = position.width * 0.4f;
        offTextRect.y -= 50 * Controls.uiScaleFactor.y;
        m_offText = new UITextObject(offTextRect, offText, TextStyle.BLACK, false);
    }

    bool SliderSelected(Vector2 position)
    {
        return ((position.x >= m_position.x &&
        position.x <= m_position.x + m_position.width &&
        position.y >= m_position.y &&
        position.y <= m_position.y + m_position.height));
    }

    public override void Update(UIInputData inputData, bool scrolling)
    {
        if (m_enabled == true)
        {
            if (scrolling == false)
            {
                if (inputData.m_touching == true)
                {
                    // While touching, selection follows the finger, so moving outside the widget
                    // stops it changing state.
                    m_sliderSelected = SliderSelected(inputData.m_position);
                }
                if (inputData.m_released == true)
                {
                    m_sliderSelected = false;
                }
                bool changedValue = false;
                if (m_sliderSelected == true && inputData.m_touching == true)
                {
                    // Fraction across the widget: 0.5 or more means off, below means on. For x =
                    // 130 on a widget at x = 100 that is 200 wide, 0.15 gives on.
                    float newValue = (inputData.m_position.x - m_position.x) / m_position.width;

                    if (newValue >= 0.5f)
                    {
                        changedValue = (m_on != false);
                        m_on = false;
                    }
                    else
                    {
                        changedValue = (m_on != true);
                        m_on = true;
                    }
                    
                }
                // changedValue is true only when the state actually flips, so a held finger does
                // not repeat the sound.
                if (changedValue == true)
                {
                    // Play fx
                    AudioManager.StopSoundEffect(1);
                    AudioManager.Play(AudioTag.SOUNDFX, 1, 1f, 1f, false);
                }
            }
            // Runs even while scrolling, moving 20% toward the target each frame: from 25 toward
            // 75, the value goes 35, 43, 49.4 and so on.
            float currentValue = m_slider.GetValue();
            currentValue = Mathf.Lerp(currentValue, !m_on ? 75.0f : 25.0f, 0.2f);
            m_slider.SetValue(currentValue);
        }
    }

    public override void Draw()
    {
        if (m_enabled == true)
        {
            m_slider.Draw();
            m_onText.Draw();
            m_offText.Draw();
        }
    }

    /// <summary>
    /// Shifts the hit area and all children together so they stay aligned.
    /// </summary>
    public override void Move(Vector2 offset)
    {
        m_position.x += offset.x;
        m_position.y += offset.y;
        m_slider.Move(offset);
        m_onText.Move(offset);
        m_offText.Move(offset);
    }

    public virtual bool GetValue()
    {
        return m_on;
    }
}
