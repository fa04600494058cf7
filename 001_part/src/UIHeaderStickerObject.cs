using UnityEngine;

/// <summary>
/// A tilted sticker with a label on it, used as a page header; texture and label share the tilt.
/// </summary>
[System.Serializable]
public class UIHeaderStickerObject : UIObject
{
	public UITextureObject m_texture;
	public UITextObject m_text;

	public UIHeaderStickerObject(Rect position, float rotation, Texture2D texture, string text)
	{
		m_texture = new UITextureObject(position, texture);
		m_texture.m_rotation = rotation;
		m_position = m_texture.m_position;
		m_text = new UITextObject(position, text, TextStyle.BLACK, false);
		m_text.m_rotation = rotation;
	}

	public override void Move(Vector2 offset)
	{
		base.Move(offset);
		m_texture.Move(offset);
		m_text.Move(offset);
	}

	public override void Draw()
	{
		if (m_enabled)
		{
			m_texture.Draw();
			m_text.Draw();
		}
	}
}
