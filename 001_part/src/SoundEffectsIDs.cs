/// <summary>
/// Index into the 34-slot game table that AudioManager.LoadGameAudio fills. Game code also plays
/// literals, which fix 1 (click), 2 (brick slide loop), 4 (rank up), 7 (result), 9-12 (layer
/// colour flashes 1-4), 13 (coin landed), 17 (brick knock), 32 (achievement) and 33 (camera
/// shutter); the other clips keep their load order in the free slots. 31 stays empty.
/// </summary>
public enum SoundEffectsIDs
{
	NONE						= 0,
	CLICK						= 1,
	DRAG						= 2,
	DROP_ON_TOP_OF_TOWER		= 3,
	HIGH_SCORE_2				= 4,
	DROP_ON_HARDWOOD_TABLE		= 5,
	DROP_ON_TILE_TABLE			= 6,
	HIGH_SCORE_1				= 7,
	COMPLETE_NEW_LAYER			= 8,
	LAYER_COLOURS_MATCHED1		= 9,
	LAYER_COLOURS_MATCHED2		= 10,
	LAYER_COLOURS_MATCHED3		= 11,
	LAYER_COLOURS_MATCHED4		= 12,
	EARNED_COINS				= 13,
	REMOVAL_1					= 14,
	REMOVAL_2					= 15,
	REMOVAL_2PLUS				= 16,
	PLACE_ON_TOP_OF_TOWER		= 17,
	POWER_UP_FREE_LAYER_COMBO	= 18,
	POWER_UP_EXTRA_TIME			= 19,
	POWER_UP_EXTRA_REWIND		= 20,
	POWER_UP_COMBO_BONUS		= 21,
	TOWER_COLLAPSE_ON_HARDWOOD	= 22,
	TOWER_COLLAPSE_ON_TILE		= 23,
	TOWER_CONSTRUCTION			= 24,
	OUT_OF_TIME					= 25,
	TICK_TOCK					= 26,
	SCORE_COMBO					= 27,
	SPEED_COMBO_1				= 28,
	SPEED_COMBO_2				= 29,
	SPEED_COMBO_3				= 30,
	GAINED_ACHIEVEMENT			= 32,
	CAMERA_SHUTTER				= 33
}
