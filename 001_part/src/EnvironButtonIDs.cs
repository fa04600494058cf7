/// <summary>
/// Ids 0 to 2 for back, play and the hi-scores text.
/// </summary>
public enum EnvironButtonIDs
{
	BACK,
	PLAY,
	HI_SCORES_TEXT
}
