/*
 * Keeps a fixed-capacity array of UI objects and moves them together as one scrolling screen.
 * Items are appended with AddItem and are then drawn, updated and shifted in insertion order.
 * Every shift is also added to m_positionOffset, and MoveTo uses that running total to reach an
 * absolute offset. The input-driven Move turns touch deltas into a velocity that decays after
 * release. It adds a rubber-band pull once the running offset passes either end of the content,
 * and it does nothing when the collection is shorter than 80% of the screen.
 */
using UnityEngine;

[System.Serializable]
public class ScreenCollection
{
    /// <summary>
    /// Slots from m_numItems up to m_maxItemCount are null; every loop stops at m_numItems.
    /// </summary>
    public int m_numItems;
    public int m_maxItemCount;

    public UIObject[] m_items;

    public Rect 	m_position;		
	
	public Vector2	m_positionOffset;
	public Vector2	m_screenVelocity;
	public bool 	m_scrolling;
	public bool		m_clamping;
	public Vector2	m_clampingInputDelta;
	public bool		m_released;

    public ScreenCollection(Rect position, int maxItems)
    {
        // The rect is converted once here, so a later change to the shared offset does not reach
        // it.
        m_position = Controls.ConvertRectToScreenResolution(position);
        m_maxItemCount = maxItems;

        m_items = new UIObject[maxItems];
		
		m_screenVelocity = new Vector2( 0, 0);
		m_scrolling = false;
		
		m_released = false;
		m_clamping = false;
		m_clampingInputDelta = new Vector2( 0, 0);

        m_numItems = 0;
		
		m_positionOffset = new Vector2( 0, 0 );
    }
	
	/// <summary>
	/// The old array is discarded, which removes every item; m_positionOffset and the scroll state
	/// are kept.
	/// </summary>
	public virtual void Resize( int maxItems )
	{
        m_maxItemCount = maxItems;

        m_items = new UIObject[maxItems];

        m_numItems = 0;
	}
 
    public virtual void AddItem(UIObject item)
    {
        // The count must stay below the capacity set at construction or Resize, because one add
        // past it throws an IndexOutOfRangeException.
        m_items[m_numItems] = item;
        m_numItems++;
    }

	public virtual Vector2 GetSize( int itemIndex )
	{
        Vector2 size = new Vector2();

        // An index outside 0..m_numItems-1 yields a zero vector instead of throwing.
        if (((itemIndex >= 0)
            && (itemIndex < m_numItems)))
        {
            size.x = m_items[itemIndex].m_position.width;
            size.y = m_items[itemIndex].m_position.height;
        }
		
		return size;
	}

	public virtual UIObject GetItem( int itemIndex )
	{
		// Unlike GetSize, this method does not check the index, so an index at or past m_numItems
		// returns an empty slot.
		return m_items[ itemIndex ];
	}
	
	public virtual void Draw()
	{
		int i;
		
        for (i = 0; i < m_numItems; i++)
        {
            Rect pItemPosition = m_items[i].m_position;
            float fItemTopEdge = pItemPosition.y;
            float fItemBottomEdge = fItemTopEdge + pItemPosition.height;
            bool bTopCheckOk = fItemTopEdge <= Screen.height;
            bool bBottomCheckOk = fItemBottomEdge >= 0;
            if ((bTopCheckOk
                        || bBottomCheckOk))
            {
                m_items[i].Draw();
            }
        }
	}

    public virtual bool GetScrolling()
    {
        return m_scrolling;
    }
	
	public virtual void Move( Vector2 offset )
	{
		// Example: with Screen.height 1000, a collection 700 high never moves. The same check
		// guards the input-driven overload.
		if ( m_position.height < ( Screen.height * 0.8f ) )
			return;

        // Truncates toward zero, so 2.7 becomes 2 and -2.7 becomes -2, and any step smaller than 1
        // moves nothing.
        offset.x = offset.x <= 0 ? Mathf.Ceil(offset.x) : Mathf.Floor(offset.x);
        offset.y = offset.y <= 0 ? Mathf.Ceil(offset.y) : Mathf.Floor(offset.y);

        m_positionOffset += offset;
		
		for( int i = 0; i < m_numItems; i++ )
		{
			m_items[ i ].Move( offset );
		}		
	}

    public virtual void MoveTo(Vector2 vPosition)
    {
        Vector2 vMoveAmount = new Vector2();
        // The gap between the target and the running offset is truncated in the same way as in
        // Move. Unlike Move(Vector2), this method has no height check.
        vMoveAmount = vPosition - m_positionOffset;
        vMoveAmount.x = vMoveAmount.x <= 0 ? Mathf.Ceil(vMoveAmount.x) : Mathf.Floor(vMoveAmount.x);
        vMoveAmount.y = vMoveAmount.y <= 0 ? Mathf.Ceil(vMoveAmount.y) : Mathf.Floor(vMoveAmount.y);

        m_positionOffset += vMoveAmount;

        for (int i = 0; i < m_numItems; i++)
        {
            m_items[i].Move(vMoveAmount);
        }
    }

    public virtual void Move(UIInputData inputData)
    {
		if ( m_position.height < ( Screen.height * 0.8f ) )
			return;

        float clampRange = 400;
        float velocityClampRange = 80;

        if ( inputData.m_touching )
        {
            // While touching, the velocity follows the pointer's vertical delta, clamped to ±80.
            // After release it loses 10% on each call, for example 50, then 45, then 40.5.
            m_screenVelocity.y = Mathf.Clamp(inputData.m_pointerDelta.y, -velocityClampRange, velocityClampRange);
        }
        else
        {
            m_screenVelocity *= 0.9f;
        }

        // Only the vertical axis scrolls, and the sign is flipped relative to the pointer delta.
        Vector2 vWorkingVelocity = new Vector2(0, -m_screenVelocity.y);

        // m_scrolling turns on above a speed of 2. It clears only after release, once the speed
        // drops below 1, and the velocity then snaps to zero. m_released is set at the end of a
        // non-touching call, so this stop check first applies on the next call.
        if ( Mathf.Abs( m_screenVelocity.y ) > 2 )
            m_scrolling = true;

        if ( m_released && Mathf.Abs( m_screenVelocity.y ) < 1 )
        {
            m_released = false;
            m_scrolling = false;
            m_screenVelocity.y = 0;
        }

        if ( !inputData.m_touching )
        {
            m_released = true;
        }

        // Offsets between fUpperSpan and fLowerSpan need no pull. Example: y 0, height 2000 and
        // screen 1000 give a band from -1000 to 0, with a 400-pixel clamp range beyond each end.
        float fLowerSpan = m_position.y;
        float fLowerSpanClamp = fLowerSpan + clampRange;
        float fUpperSpan = (m_position.y + Screen.height) - m_position.height;
        float fUpperSpanClamp = fUpperSpan - clampRange;


        Vector2 outputVelocity = vWorkingVelocity;
        float fClampedVelocity = 0;

        float fClampDist = 0;

        if ((m_positionOffset.y > fLowerSpan))
        {
            fClampDist = (m_positionOffset.y - fLowerSpan);

            // The first call past a limit seeds m_clampingInputDelta with the overshoot, and later
            // calls add the working velocity to it.
            if (!m_clamping)
            {
                m_clamping = true;
                m_clampingInputDelta.y = fClampDist;
            }
            else
            {
                m_clampingInputDelta.y = (m_clampingInputDelta.y + vWorkingVelocity.y);
            }

            if (!inputData.m_touching)
            {

                // After release, the pull grows with the overshoot up to -80 at 400 pixels, so an
                // overshoot of 100 adds -20. When the momentum is gone and the pull is weaker than
                // 1, the pull is forced to -1 so that truncation in Move still moves one pixel per
                // call.
                fClampedVelocity = Controls.Interpclamp(0, -velocityClampRange, fClampDist, 0, clampRange);

                if ((m_screenVelocity.y == 0)
                            && (fClampedVelocity > -1))
                {
                    vWorkingVelocity.y = 0;
                    fClampedVelocity = -1;
                }
            }
            else
            {
                // While dragging, the resistance grows with the accumulated delta. Example: at 200
                // it cancels half the drag, and at 400 or more it cancels all of it.
                fClampedVelocity = Controls.Interpclamp(0, -vWorkingVelocity.y, m_clampingInputDelta.y, 0, clampRange);
            }

            outputVelocity.y = (vWorkingVelocity.y + fClampedVelocity);
        }
        else if ((m_positionOffset.y < fUpperSpan))
        {
            fClampDist = fUpperSpan - m_positionOffset.y;

            if (!m_clamping)
            {
                m_clamping = true;
                m_clampingInputDelta.y = fClampDist;
            }
            else
            {
                m_clampingInputDelta.y = m_clampingInputDelta.y - vWorkingVelocity.y;
            }

            if (!inputData.m_touching)
            {

                // Mirror of the lower case, with the pull pointing the other way.
                fClampedVelocity = Controls.Interpclamp(0, velocityClampRange, fClampDist, 0, clampRange);

                if ((m_screenVelocity.y == 0)
                            && (fClampedVelocity < 1))
                {
                    vWorkingVelocity.y = 0;
                    fClampedVelocity = 1;
                }
            }
            else
            {
                fClampedVelocity = Controls.Interpclamp(0, -vWorkingVelocity.y, m_clampingInputDelta.y, 0, clampRange);
            }

            outputVelocity.y = (vWorkingVelocity.y + fClampedVelocity);
        }
        else
        {
            // Inside the band, clamping resets so the next overshoot reseeds the delta.
            m_clamping = false;
        }

        Move(outputVelocity);
    }

    public virtual void SetPosition(int itemIndex, Rect position)
    {
        if (((itemIndex >= 0)
                    && (itemIndex < m_numItems)))
        {
            m_items[itemIndex].m_position = position;
        }
    }
	
	public virtual void Update(UIInputData inputData)
	{
	}

    public virtual void UpdateItems(UIInputData inputData)
	{
		for(int i = 0; i < m_numItems; i++ )
		{
			// Each item receives the collection's current scrolling flag.
			m_items[ i ].Update( inputData, GetScrolling() );
		}		
	}
	
	public virtual void SetSize( Rect position )
	{
		// Only the collection rect is replaced; the items and m_positionOffset stay as they are.
		m_position = Controls.ConvertRectToScreenResolution( position );
	}
}
