/// <summary>
/// Identifiers for the power-up screen's two buttons.
/// </summary>
public enum PowerUpButtonIDs
{
	BACK,
	PLAY_TEXT
}
