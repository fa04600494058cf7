/*
 * Builds a sheet of paper by stacking texture pieces in a ScreenCollection: an optional top, some
 * middle sections and an optional bottom, with each piece placed directly below the one before it.
 * m_totalHeight sums the stacked heights, and m_centre is the pivot that Draw rotates the whole
 * stack around. The pieces are always stored in the order top, middles, bottom. SetPosition,
 * SetMidSectionHeight and ReSize find the pieces by index on that basis and cast each one to
 * UITextureObject.
 */
using UnityEngine;

/// <summary>
/// UIPaperObject.
/// Screen collection, containing the numerous parts of a paper background.
/// Paper is made up of a top, middle, and bottom section.
/// </summary>
[System.Serializable]
public class UIPaperObject : UIObject
{		
	/// <summary>
	/// Its rect covers the whole screen, so it passes the 80% height check in ScreenCollection.Move
	/// and its pieces follow Move.
	/// </summary>
	public ScreenCollection 	m_screenCollection;
	public Vector2				m_centre;
	public float				m_rotation;
	/// <summary>
	/// Either 0 or -1. When it is -1, Draw lifts each piece after the first by its index in pixels.
	/// </summary>
	public float				m_yItemsOffset;
	public int					m_numberMiddleSections;
	public float				m_totalHeight;
	public bool					m_haveTop;
	public bool					m_haveBottom;
	
    public UIPaperObject( Rect position, int numMidSections, float rotation, Texture2D paperTop, Texture2D paperMiddle, Texture2D paperBottom, bool hasPaperTop) : base()
	{		
		UITextureObject item = null;
		
		
		m_yItemsOffset = 0;
		if ( Mathf.Abs( rotation ) > 0 )
			m_yItemsOffset = -1;
		
		
		m_totalHeight = 0;
		// The capacity of 2 + numMidSections leaves room for a top, the middles and a bottom.
		m_screenCollection = new ScreenCollection( new Rect( 0, 0, Screen.width, Screen.height ), 2 + numMidSections);
		
		m_position = position;
		m_rotation = rotation;
		m_numberMiddleSections = numMidSections;
		
		
		// This constructor always adds a bottom piece, while the top is optional.
		m_haveBottom = true;
		m_centre.x = position.x + position.width / 2;
		m_centre.y = 0;
		
		if( hasPaperTop )
		{
			item = new UITextureObject( position, paperTop);
			m_screenCollection.AddItem( item );
			// The top piece keeps the caller's rect size, while every later piece is sized from
			// its texture times uiScaleFactor.
			position.y = position.y + paperTop.height * Controls.uiScaleFactor.y;
			m_centre.y = position.y;
			m_totalHeight = paperTop.height * Controls.uiScaleFactor.y;
			m_haveTop = true;
		}
		else
		{
			m_haveTop = false;
		}
		
		
		// Example: at scale 1, a top 20 high placed at y 100, three middles 50 high and a bottom
		// 30 high give a centre y of 120 + (150+30)/2 = 210. Without a top, the centre starts at
		// 0, so position.y is not included.
		m_centre.y = m_centre.y + ( numMidSections * paperMiddle.height + paperBottom.height ) * Controls.uiScaleFactor.y / 2;
		
		
		position.width = paperMiddle.width * Controls.uiScaleFactor.x;
		position.height = paperMiddle.height * Controls.uiScaleFactor.y;
		
		for (int i = 0; i < numMidSections; i++)
		{		
			item = new UITextureObject( position, paperMiddle);
			m_screenCollection.AddItem( item );
			position.y = position.y + paperMiddle.height * Controls.uiScaleFactor.y;
			m_totalHeight += paperMiddle.height * Controls.uiScaleFactor.y;
		}
		
		
		position.width = paperBottom.width * Controls.uiScaleFactor.x;
		position.height = paperBottom.height * Controls.uiScaleFactor.y;
		
		item = new UITextureObject( position, paperBottom);
		m_screenCollection.AddItem( item );
		m_totalHeight += paperBottom.height * Controls.uiScaleFactor.y;
		
		
		} // PaperElement
		
		/// <summary>
		/// Builds a sheet of middle sections only, with no top or bottom, but keeps the same
		/// capacity of 2 + numMidSections.
		/// </summary>
		public UIPaperObject( Rect position, int numMidSections, float rotation, Texture2D paperMiddle ) : base()
	{		
		UITextureObject item = null;
		
		
		m_yItemsOffset = 0;
		if ( Mathf.Abs( rotation ) > 0 )
			m_yItemsOffset = -1;
		
		
		m_totalHeight = 0;
		m_screenCollection = new ScreenCollection( new Rect( 0, 0, Screen.width, Screen.height ), 2 + numMidSections);
		
		m_position = position;
		m_rotation = rotation;
		m_numberMiddleSections = numMidSections;
		
		m_haveTop = false;
		m_haveBottom = false;
		
		m_centre.x = position.x + position.width / 2;
		m_centre.y = 0;
		// Here the centre y is half of the middles' scaled height, and position.y is not added.
		m_centre.y = ( numMidSections * paperMiddle.height ) * Controls.uiScaleFactor.y / 2;
		
		position.width = paperMiddle.width * Controls.uiScaleFactor.x;
		position.height = paperMiddle.height * Controls.uiScaleFactor.y;
		
		for (int i = 0; i < numMidSections; i++)
		{		
			item = new UITextureObject( position, paperMiddle);
			m_screenCollection.AddItem( item );
			position.y = position.y + paperMiddle.height * Controls.uiScaleFactor.y;
			m_totalHeight += paperMiddle.height * Controls.uiScaleFactor.y;
		}
		
		
	} // PaperElement
    
	public virtual float GetTotalHeight()
    {
        return m_totalHeight;
    }



    


    public override void Move(Vector2 positionOffset)
    {
        m_position.x += positionOffset.x;
        m_position.y += positionOffset.y;

		m_screenCollection.Move(positionOffset);
    }
	
	/// <summary>
	/// Places every piece at position.x and stacks each one below the current rect of the piece
	/// before it; widths and heights stay the same. m_position and m_centre are not updated.
	/// </summary>
	public virtual void SetPosition( Vector2 position )
    {
		int i;
		
        UITextureObject item;
        Rect pos;
        for (i = 0; i < m_screenCollection.m_numItems; i++)
        {
            item = ((UITextureObject)m_screenCollection.GetItem(i));
            pos = item.GetPosition();

            if (i == 0)
            {
                pos.x = position.x;
                pos.y = position.y;
            }
            else
            {

                UITextureObject previous = ((UITextureObject)m_screenCollection.GetItem((i - 1)));
                Rect previousPos = previous.GetPosition();
                pos.x = position.x;
                pos.y = previousPos.y + previousPos.height;
            }

            item.m_position = pos;
        }
    }
	
	/// <summary>
	/// Gives the middle pieces height fHeight and re-stacks them under the first middle, whose y
	/// stays where it is. The range also covers the bottom when one is present, and the last piece
	/// in the range is moved but keeps its height. Example: with a top, two middles and a bottom,
	/// indexes 1 and 2 get fHeight and index 3 is only moved. m_totalHeight and m_centre are not
	/// updated.
	/// </summary>
	public virtual void SetMidSectionHeight( float fHeight )
	{
		int				i;
		int				iMidSection;
		int				iMidSectionEnd;
		UITextureObject	pItem;
		UITextureObject	pItemPrevious;
		Rect			pPos;
		
		if( m_numberMiddleSections > 0 )
		{
			if( m_haveTop )
				iMidSection = 1;
			else
				iMidSection = 0;
			
			if( m_haveBottom )
				iMidSectionEnd = iMidSection + m_numberMiddleSections + 1;
			else
				iMidSectionEnd = iMidSection + m_numberMiddleSections;
			
			for( i = iMidSection; i < iMidSectionEnd; i++ )
			{
                pItem = ((UITextureObject)m_screenCollection.GetItem(i));
                pPos = pItem.GetPosition();

                if (i != iMidSection)
                {

                    pItemPrevious = ((UITextureObject)m_screenCollection.GetItem((i - 1)));
                    Rect previousPos = pItemPrevious.GetPosition();

                    pPos.y = previousPos.y + previousPos.height;
                }

                if (i != (iMidSectionEnd - 1))
                {
                    pPos.height = fHeight;
                }

                pItem.m_position = pPos;
			}
		}
	}
	
	public virtual void ReSize( Texture2D paperTop, Texture2D paperMiddle, Texture2D paperBottom, int numMidSections )
	{
		float			fTopWidth;
		float			fMiddleWidth;
		float			fBottomWidth;
		
		float			fTopHeight;
		float			fMiddleHeight;
		float			fBottomHeight;
		
		UITextureObject	pitem;
		Rect			pPos;
		
		
		Rect pPaperRect					= m_position;
		float fRotation					= m_rotation;

		// The current piece sizes must be read before Resize clears the collection, because the
		// rebuilt pieces reuse these sizes rather than the new textures' dimensions.
		if( m_haveTop )
		{
			pitem					= ((UITextureObject)m_screenCollection.GetItem( 0 ));
			pPos					= pitem.GetPosition();
			
			fTopHeight				= pPos.height;
			fTopWidth				= pPos.width;
		}
		else
		{
			fTopHeight				= 0;
			fTopWidth				= 0;
		}
		
		if( m_haveBottom )
		{
			// The bottom is the last item added, whether or not there is a top.
			pitem					= ((UITextureObject)m_screenCollection.GetItem( m_screenCollection.m_numItems - 1 ));
			pPos					= pitem.GetPosition();
			
			fBottomHeight			= pPos.height;
			fBottomWidth			= pPos.width;
		}
		else
		{
			fBottomHeight			= 0;
			fBottomWidth			= 0;
		}
		
		// The first middle sits at index 1 when there is a top and at index 0 otherwise.
		if( m_numberMiddleSections > 0 )
		{
			if( m_haveTop )
				pitem				= ((UITextureObject)m_screenCollection.GetItem( 1 ));
			else
				pitem				= ((UITextureObject)m_screenCollection.GetItem( 0 ));
			
			pPos					= pitem.GetPosition();
		
			fMiddleHeight			= pPos.height;
			fMiddleWidth			= pPos.width;
		}
		else
		{
			fMiddleHeight			= 0;
			fMiddleWidth			= 0;
		}
		

		m_yItemsOffset = 0;
		if ( Mathf.Abs( fRotation ) > 0 )
			m_yItemsOffset = -1;
		
		
		
		m_totalHeight = 0;
		
		// Clears all pieces, so the rebuild below starts from the stored m_position rect.
		m_screenCollection.Resize( 2 + numMidSections );
		
		m_numberMiddleSections	= numMidSections;
		
		// A texture that is present enables that piece. A piece that did not exist before gets the
		// 0 width and height read above.
		if( paperBottom != null )
			m_haveBottom	= true;
		else
			m_haveBottom	= false;

		
		if( paperTop != null )
			m_haveTop		= true;
		else
			m_haveTop		= false;
		

		m_centre.x				= pPaperRect.x + pPaperRect.width / 2;
		m_centre.y				= 0;
		
		if( m_haveTop )
		{
			// The new top takes the full m_position rect size, not fTopWidth.
			pitem			= new UITextureObject( pPaperRect, paperTop);
			m_screenCollection.AddItem( pitem );
			pPaperRect.y	= pPaperRect.y + fTopHeight;
			m_centre.y		= pPaperRect.y;
			m_totalHeight 	= fTopHeight;
		}
		
		// Uses the stored, already scaled heights, so uiScaleFactor is not applied a second time.
		m_centre.y = m_centre.y + ( numMidSections * fMiddleHeight + fBottomHeight ) / 2;
		
		pPaperRect.width = fMiddleWidth;
		pPaperRect.height = fMiddleHeight;
		
		for (int i = 0; i < numMidSections; i++)
		{		
			pitem = new UITextureObject( pPaperRect, paperMiddle);
			m_screenCollection.AddItem( pitem );
			
			pPaperRect.y			= pPaperRect.y + fMiddleHeight;
			
			m_totalHeight			+= fMiddleHeight;
		}
		
		
		if( m_haveBottom )
		{
			pPaperRect.width = fBottomWidth;
			pPaperRect.height = fBottomHeight;
			
			pitem = new UITextureObject( pPaperRect, paperBottom);
			m_screenCollection.AddItem( pitem );
			
			m_totalHeight += fBottomHeight;
		}
	}
    // Draw

    public override void Draw()
    {
		int			i;
        Matrix4x4   savedMatrix;

        if ( m_enabled )
        {
        	// The matrix is saved before rotation and restored after drawing, so later GUI drawing
        	// is not rotated.
        	savedMatrix = GUI.matrix;
			
			GUIUtility.RotateAroundPivot( m_rotation, m_centre );
			
			
			// Example: with the offset at -1, the third piece (index 2) is drawn 2 pixels higher.
			// The shift is undone right after drawing, so the stored positions do not change.
			if( m_yItemsOffset < 0 )
			{
				for( i = 1; i < m_screenCollection.m_numItems; i++ )
					m_screenCollection.m_items[i].m_position.y = m_screenCollection.m_items[i].m_position.y + i * m_yItemsOffset;
			}
			
			
			
			m_screenCollection.Draw();
		
			if( m_yItemsOffset < 0 )
			{
				for( i = 1; i < m_screenCollection.m_numItems; i++ )
					m_screenCollection.m_items[i].m_position.y = m_screenCollection.m_items[i].m_position.y - i * m_yItemsOffset;
			}
		
			
			GUI.matrix		= savedMatrix;
		}
    }

}
