/// <summary>
/// Index into the 5-slot menu table that AudioManager.LoadUIAudio fills; menu code also plays
/// 1 (click), 3 (scroll) and 4 (rank up) as literals.
/// </summary>
public enum UISoundEffectsIDs
{
	NONE				= 0,
	UI_CLICK			= 1,
	UI_POP				= 2,
	UI_SCROLL			= 3,
	LEVELLED_UP_RANK	= 4
}
