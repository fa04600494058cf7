/*
 * Implements a horizontal slider made of a bar texture and a thumb texture, with the thumb's x
 * derived from m_value. The constructor lays out both, computes m_sliderSelectableRegion (the span
 * the thumb's centre can travel), and calls SetValue to place the thumb. Update starts a drag on a
 * press inside the hit area and, while touching, eases the value toward the finger. SetValue
 * clamps the value and repositions the thumb; GetValue reads the result.
 */
using System;
using UnityEngine;

[System.Serializable]
public class UISliderObject : UIObject
{
	float m_value;
	float m_minValue;
	float m_maxValue;
    /// <summary>
    /// Half the thumb's width, used to convert between the thumb's left edge and its centre.
    /// </summary>
    float m_thumbHalfWidth;
	/// <summary>
	/// Spans the bar minus one thumb width, starting half a thumb in, so thumb-centre positions map
	/// linearly onto min to max.
	/// </summary>
	Rect m_sliderSelectableRegion;
    UITextureObject m_sliderBar;
    UITextureObject m_sliderThumb;
	bool m_sliderSelected;
	
    public UISliderObject( Rect position, float defaultValue, float minValue, float maxValue, Texture2D sliderBar, Texture2D sliderThumb )
	{
        int defaultOffsetX = 0;
		m_position = Controls.ConvertRectToScreenResolution( position );
		m_value = 0;
		m_minValue = minValue;
		m_maxValue = maxValue;
		m_sliderSelected = false;
		
		// Position
		Rect barRect = Controls.CreateRect( defaultOffsetX, defaultOffsetX, sliderBar );
		barRect.x = position.x;
		barRect.y = position.y;
		Rect thumbRect = Controls.CreateRect( defaultOffsetX, defaultOffsetX, sliderThumb );
		thumbRect.x = position.x;
        thumbRect.y = position.y;
        m_thumbHalfWidth = thumbRect.width * 0.5f;
		// Centres the thumb vertically on the bar.
		thumbRect.y += (barRect.height - thumbRect.height) * 0.5f;
		
		// Set slider bar
		m_sliderBar = new UITextureObject( position, sliderBar );

		// Set slider thumb
		m_sliderThumb = new UITextureObject( thumbRect, sliderThumb );

        // Calculate selectable range
        m_sliderSelectableRegion.width = m_sliderBar.m_position.width - m_sliderThumb.m_position.width;
        m_sliderSelectableRegion.height = m_sliderThumb.m_position.height;
        // For a 200-wide bar and a 20-wide thumb, the region is 180 wide and starts 10 in from the
        // bar's left edge.
        m_sliderSelectableRegion.x = m_sliderBar.m_position.x + m_thumbHalfWidth;
        m_sliderSelectableRegion.y = m_sliderThumb.m_position.y;
		
		SetValue(defaultValue);
	}
	
	public virtual void SetValue(float value)
	{
		m_value = Mathf.Clamp(value, m_minValue, m_maxValue);
        // Maps the value to the thumb's left edge: with min 0, max 100, value 50 and the 180-wide
        // region, x = region x + 90 - 10. Requires maxValue greater than minValue.
        m_sliderThumb.m_position.x = m_sliderSelectableRegion.x + (m_sliderSelectableRegion.width * ((m_value - m_minValue) / (m_maxValue - m_minValue))) - m_thumbHalfWidth;
	}
	
	public override void Draw()
	{
		if( m_enabled == true )
		{
			m_sliderBar.Draw();
			m_sliderThumb.Draw();
		}
	}
	
    public override void Move(Vector2 offset)
    {
        m_position.x += offset.x;
        m_position.y += offset.y;
        m_sliderSelectableRegion.x += offset.x;
        m_sliderSelectableRegion.y += offset.y;
        m_sliderBar.Move( offset );
        m_sliderThumb.Move( offset );
    }

    bool SliderSelected(Vector2 position)
    {
        // The hit area reaches half a thumb past each end of the region, covering the full bar
        // width.
        bool selected = ((position.x >= m_sliderSelectableRegion.x - m_thumbHalfWidth &&
        position.x <= m_sliderSelectableRegion.x + m_sliderSelectableRegion.width + m_thumbHalfWidth &&
        position.y >= m_sliderSelectableRegion.y &&
        position.y <= m_sliderSelectableRegion.y + m_sliderSelectableRegion.height));
        return selected;
    }
	
	public override void Update(UIInputData inputData, bool scrolling)
	{
		if( m_enabled == true )
		{
			// Check if the slider been pressed
			if( inputData.m_pressed == true )
			{
				// Selection is decided only at press time, so dragging off the bar keeps control
				// until release.
				m_sliderSelected = SliderSelected(inputData.m_position);
			}
            if (inputData.m_released == true)
            {
                m_sliderSelected = false;
            }
            
			if( m_sliderSelected == true && inputData.m_touching == true )
			{
				// First find the percentage along the slider bar
				float valuePercentage = (inputData.m_position.x - m_sliderSelectableRegion.x) / m_sliderSelectableRegion.width;
				
				// Set the new value after taking into account interpolation
				float desiredValue = Mathf.Lerp( m_value, m_minValue + valuePercentage * (m_maxValue - m_minValue), 0.2f );
				SetValue(desiredValue);
			}
		}
	}

    public virtual float GetValue()
    {
        return m_value;
    }
}
