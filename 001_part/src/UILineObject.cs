using UnityEngine;

/// <summary>
/// A separator line: a texture (usually a plain white box) stretched over the rect and tinted with
/// SetColor.
/// </summary>
[System.Serializable]
public class UILineObject : UITextureObject
{
	public UILineObject(Rect position, Texture2D texture) : base(position, texture)
	{
	}
}
