/// <summary>
/// The arcade's names for clips of the game table (SoundEffectsIDs). COMBO, NICE and GOOD must stay
/// consecutive: ArcadeScript plays ARCADE_COMBO_COMBO + 0..2 for combos 1, 2 and 3+.
/// </summary>
public enum AudioCue
{
	ARCADE_COMBO_COMBO					= (int)SoundEffectsIDs.REMOVAL_1,
	ARCADE_COMBO_NICE					= (int)SoundEffectsIDs.REMOVAL_2,
	ARCADE_COMBO_GOOD					= (int)SoundEffectsIDs.REMOVAL_2PLUS,
	ARCADE_COMBO_GREAT					= (int)SoundEffectsIDs.SPEED_COMBO_1,
	ARCADE_COMBO_OUTSTANDING			= (int)SoundEffectsIDs.SPEED_COMBO_2,
	ARCADE_COMBO_AWESOME				= (int)SoundEffectsIDs.SPEED_COMBO_3,
	ARCADE_SBEC_GREAT					= (int)SoundEffectsIDs.SCORE_COMBO,
	ARCADE_NEW_LAYER_COMPLETED			= (int)SoundEffectsIDs.COMPLETE_NEW_LAYER,
	ARCADE_COUNT_DOWN_TIMER				= (int)SoundEffectsIDs.TICK_TOCK,
	ARCADE_COUNT_DOWN_ENDED				= (int)SoundEffectsIDs.OUT_OF_TIME,
	ARCADE_BOOSTER_WILD_BLOCK			= (int)SoundEffectsIDs.POWER_UP_FREE_LAYER_COMBO,
	ARCADE_BOOSTER_TIMER_30SEC			= (int)SoundEffectsIDs.POWER_UP_EXTRA_TIME,
	ARCADE_BOOSTER_REWIND				= (int)SoundEffectsIDs.POWER_UP_EXTRA_REWIND,
	ARCADE_BOOSTER_LAYER_COMBO_COMPLETE	= (int)SoundEffectsIDs.POWER_UP_COMBO_BONUS
}
