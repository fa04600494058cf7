using UnityEngine;

/// <summary>
/// Base of every menu widget: a screen-space rect and an enabled flag. The base messages do
/// nothing, so a ScreenCollection can update and draw any mix of widgets.
/// </summary>
[System.Serializable]
public class UIObject
{
	public Rect m_position;
	public bool m_enabled = true;

	public UIObject()
	{
	}

	public virtual void Draw()
	{
	}

	public virtual void Draw(int uiSmallWindowWidth, UIStage currentUIStage)
	{
		Draw();
	}

	public virtual void Update(UIInputData inputData)
	{
	}

	public virtual void Update(UIInputData inputData, bool scrolling)
	{
		Update(inputData);
	}

	public virtual void Move(Vector2 offset)
	{
		m_position.x += offset.x;
		m_position.y += offset.y;
	}

	public virtual void MoveTo(Vector2 position)
	{
		Move(new Vector2(position.x - m_position.x, position.y - m_position.y));
	}

	public virtual void SetEnabled(bool bEnabled)
	{
		m_enabled = bEnabled;
	}
}
