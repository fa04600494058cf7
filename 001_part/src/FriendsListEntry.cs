/*
 * Groups the text, line and button widgets of one list row so they can be set and switched as a
 * unit. Every method skips a widget left null, so a row may lack any of them. The lobby builds
 * these rows and reads their buttons directly.
 */
using UnityEngine;

// One row of the friends list: name, info line, play and remove buttons and the divider.
[System.Serializable]
public class FriendsListEntry
{
	public UITextObject m_friendText;
	public UITextObject m_infoText;
	public UIButtonObject m_playButton;
	public UIButtonObject m_removeButton;
	public UILineObject m_divisionLine;

	public virtual void SetText(string name, string info)
	{
		if (m_friendText != null)
			m_friendText.SetText(name);
		if (m_infoText != null)
			m_infoText.SetText(info);
	}

	/// <summary>
	/// enabled switches the two texts and the divider, while buttonsEnabled switches the two
	/// buttons, so a row can stay on with its buttons off.
	/// </summary>
	public virtual void SetEnable(bool enabled, bool buttonsEnabled)
	{
		if (m_friendText != null)
			m_friendText.SetEnabled(enabled);
		if (m_infoText != null)
			m_infoText.SetEnabled(enabled);
		if (m_divisionLine != null)
			m_divisionLine.SetEnabled(enabled);
		if (m_playButton != null)
			m_playButton.SetEnabled(buttonsEnabled);
		if (m_removeButton != null)
			m_removeButton.SetEnabled(buttonsEnabled);
	}

	// Takes the other row's contents; this row's widgets keep their places on screen.
	public virtual void Copy(FriendsListEntry other)
	{
		// Only the texts and the enabled flags of texts and buttons are taken; the divider keeps
		// its own state. A widget missing on the other row passes null text.
		SetText(other.m_friendText != null ? other.m_friendText.m_text : null, other.m_infoText != null ? other.m_infoText.m_text : null);
		if (m_friendText != null && other.m_friendText != null)
			m_friendText.SetEnabled(other.m_friendText.m_enabled);
		if (m_infoText != null && other.m_infoText != null)
			m_infoText.SetEnabled(other.m_infoText.m_enabled);
		if (m_playButton != null && other.m_playButton != null)
			m_playButton.SetEnabled(other.m_playButton.m_enabled);
		if (m_removeButton != null && other.m_removeButton != null)
			m_removeButton.SetEnabled(other.m_removeButton.m_enabled);
	}
}
