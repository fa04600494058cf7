using UnityEngine;

/// <summary>
/// Draws a texture, or a sub-rect of it (m_textureCoords, normalised), rotated by m_rotation
/// degrees about its centre and tinted by m_color. The default colour is the neutral grey of
/// Graphics.DrawTexture, which leaves the texture as it is.
/// </summary>
[System.Serializable]
public class UITextureObject : UIObject
{
	public Texture2D m_texture;
	public Rect m_textureCoords;
	public float m_rotation;
	public Color m_color;

	public UITextureObject(Rect position, Texture2D texture)
	{
		m_position = Controls.ConvertRectToScreenResolution(position);
		m_texture = texture;
		m_textureCoords = new Rect(0, 0, 1, 1);
		m_rotation = 0;
		m_color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
	}

	public virtual void SetTexture(Texture2D texture)
	{
		m_texture = texture;
	}

	public virtual void SetColor(Color color)
	{
		m_color = color;
	}

	public virtual Rect GetPosition()
	{
		return m_position;
	}

	/// <summary>
	/// Mirrors the texture left to right by reversing the horizontal texture coordinates.
	/// </summary>
	public virtual void FlipH()
	{
		m_textureCoords.x = m_textureCoords.x + m_textureCoords.width;
		m_textureCoords.width = -m_textureCoords.width;
	}

	public override void Draw()
	{
		DrawAt(m_position, m_color, null);
	}

	public virtual void Draw(Color color)
	{
		DrawAt(m_position, color, null);
	}

	public virtual void Draw(Rect position)
	{
		DrawAt(position, m_color, null);
	}

	public virtual void DrawAt(Rect position, Color color, Material material)
	{
		if (m_enabled && m_texture != null)
		{
			Matrix4x4 matrix = GUI.matrix;
			if (m_rotation != 0)
				GUIUtility.RotateAroundPivot(m_rotation, new Vector2(position.x + position.width * 0.5f, position.y + position.height * 0.5f));
			if (material != null)
				Graphics.DrawTexture(position, m_texture, m_textureCoords, 0, 0, 0, 0, color, material);
			else
				Graphics.DrawTexture(position, m_texture, m_textureCoords, 0, 0, 0, 0, color);
			GUI.matrix = matrix;
		}
	}
}
