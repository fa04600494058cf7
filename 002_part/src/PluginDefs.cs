/// <summary>
/// Values are exchanged with native code as ints, so the numbers must not change.
/// </summary>
public enum EGCResult
{
	GC_RESULT_FAIL				= 0,
	GC_RESULT_SUCCESS			= 1,
	GC_RESULT_INPROGRESS		= 2,
	GC_RESULT_CANCELLED			= 3,
	GC_RESULT_NOTAUTHENTICATED	= 4,
	GC_RESULT_NOTSUPPORTED		= 5,
	GC_RESULT_INVALID			= 6,
}

/// <summary>
/// The ordering here differs from EGCResult: 0 means invalid and success is 3.
/// </summary>
public enum ECLResult
{
	CL_RESULT_INVALID		= 0,
	CL_RESULT_INPROGRESS	= 1,
	CL_RESULT_FAILED		= 2,
	CL_RESULT_SUCCESS		= 3,
	CL_RESULT_CANCELLED		= 4,
	CL_RESULT_SAVED			= 5,
}

public enum EGCTimeScope
{
	GC_TIMESCOPE_TODAY		= 0,
	GC_TIMESCOPE_THISWEEK	= 1,
	GC_TIMESCOPE_ALLTIME	= 2,
}

public enum EGCPlayerScope
{
	GC_PLAYERSCOPE_GLOBAL	= 0,
	GC_PLAYERSCOPE_FRIENDSONLY	= 1,
}

public enum EIOUMode
{
	IO_WRITE				= 0,
	IO_READ					= 1,
	IO_READANDWRITE			= 2,
	IO_READMEMFILE			= 3,
	IO_WRITEMEMFILE			= 4,
}

/// <summary>
/// Indices are shared with native code and saved profiles; add entries at the end and keep
/// TRACKER_MAX last, since loops run up to it.
/// </summary>
public enum EProfileTrackers
{
	//when adding new needs to updated both here and in ProfileMan.cpp (enum EProfileTrackers)
	//adding them at the end is better as it avoids user complaints

	//update PROFILETRACKERS_MAX even if new ones were added at the end
	//that is used in loops ofcourse

	PLAYED_CLASSIC				= 0,
	PLAYED_ARCADE				= 1,
	PLAYED_MULTI				= 2,
	PLAYED_PNP					= 3,
	
	COLLAPSED_TOWER				= 4,
	PLAYER_INVITES				= 5,

	BOOST1_USED					= 6,
	BOOST2_USED					= 7,
	BOOST3_USED					= 8,
	BOOST4_USED					= 9,

	FACEBOOK_POST				= 10,
	CHALLENGE_EMAIL				= 11,

	ONLINE_WINS					= 12,
	ONLINE_LOSSES				= 13,
	ONLINE_STREAK				= 14,
	ONLINE_TURNS				= 15,

	TOTAL_HEIGHT_CLASSIC		= 16,
	TOTAL_SCORE_ARCADE			= 17,
	RAN_FENNORO_ONLINE			= 18,

	TRACKER_MAX					= 19,
}

// the order and index of the items in this List MUST match the following:
//	1. The order and index of achievements specified in PlayerProfileManager.h in class EAchievementID
//	2. The names and index of achievements specified in AchievementList Resource file for leaderboard X2
// 	3. The index of items in "csProfileAchievements" List in ProfileManager.cs

public enum EProfileAchievement
{
	/// <summary>
	/// Order and index are shared with other lists, so append new entries before ACHIEVEMENT_MAX
	/// and never reorder.
	/// </summary>
	LUMBERJACK = 0,		// 1. You chop down 999,999 blocks
	CARPENTER,			// 2. You place 999,999 blocks
	MASTER_CRAFTSMAN,	// 3. You have a PERFECT tower (no blocks apart)
	SPEED_FREAK,		// 4. You complete a game quickly
	STYLE_OVER_SUBSTANCE,	// 5. Your towers and blocks are covered in graffitti
	ADRENALINE_JUNKIE,	// 6. You complete a game in VERY Short Time
	HIGH_FLYER,				// 7. Your tower reach the sky
	BIG_HITTER,				// 8. You hit 50 blocks in one move - Classic
	UNBEATABLE,				// 9. You get 50 in a Turn
	DEMOLITION_MAN,			// 10. You dropdown 50 blocks in Arcade with one move
	ARCHITECT,				// 11. You build a 100 block High Tower - Unlocks Icicles
	ENDANGERED_SPECIES,		// 12. Panda Hits 30 blocks
	NERVES_OF_STEEL,		// 13. You play online - Unlocks Steel Blocks
	PRACTICE_MAKES_PERFECT,	// 14. You play 500 games
	ACTION_HERO,			// 15. You Demolish 500 blocks in Arcade
	MIND_OVER_MATTER,		// 16. You play 100 Online Games
	BRAGGING_RIGHTS,		// 17. You win your first online game
	BLOGGER,				// 18. You brag on Facebook (once for each happenning)
	HOUSE_PROUD,			// 19. You play your first game
	NEW_KID_ON_THE_BLOCK,	// 20. You demolish your first block
	RECORD_BREAKER,			// 21. You break a record in any mode - Unlocks Crumble Blocks
	FUN_FOR_ALL,			// 22. A friend plays a game of your choice - Unlocks Stone Blocks
	RSVP,					// 23.
	RAFIKI,					// 24. Invoke Rafiki - Unlocks Lava Blocks
	VICTORIOUS,					//25. You complete the challenge - Unlock ice blocks
	FRIENDS_IN_HIGH_PLACES,		// 26. You get someone to join the Rank Me group
	UNDERMINED,					// 27. You get the ice blocks to collapse
	HES_ON_FIRE,				// 28. You get the lave blocks to combust
	ACHIEVEMENT_MAX
};

public enum EProfileLeaderboard
{
	CLASSIC = 0,
	ARCADE,
	MAX_LEADERBOARDS
};

public enum EProfileUnlockable
{
	ENVIRONMENT_B = 0,
	MAX_UNLOCKABLES,
	/// <summary>
	/// INVALID is set to 2 on purpose, one past MAX_UNLOCKABLES, so it stays outside the valid
	/// range if entries are added.
	/// </summary>
	INVALID				= 2,
};

/// <summary>
/// Values come from the native SI_GetPlatform as ints; SI_GetDeviceFamilyName maps anything
/// unlisted to "Unknown".
/// </summary>
public enum ESIPlat
{
	SI_PLAT_IPOD_TOUCH_1STGEN	= 0,
	SI_PLAT_IPOD_TOUCH_2NDGEN	= 1,
	SI_PLAT_IPOD_TOUCH_3RDGEN	= 2,
	SI_PLAT_IPOD_TOUCH_4THGEN	= 3,	
	SI_PLAT_IPHONE_SIMULATOR	= 4,
	SI_PLAT_IPHONE_1STGEN		= 5,
	SI_PLAT_IPHONE_3G			= 6,
	SI_PLAT_IPHONE_3GS			= 7,
	SI_PLAT_IPHONE_4			= 8,
	SI_PLAT_IPAD_1STGEN			= 9,	
	SI_PLAT_IPAD_2NDGEN			= 10,
	SI_PLAT_ANDROID				= 11,
	SI_PLAT_PC					= 12,
	SI_PLAT_MAC_OSX				= 13,
}

/// <summary>
/// Kept separate from the Unity keyboard type; SI_TriggerOnScreenKeyboard maps each value by name.
/// </summary>
public enum ESIOSKeyboardType
{
	ASCIICapable = 0,
	Default = 1,
	EmailAddress = 2,
	NamePhonePad = 3,
	NumberPad = 4,
	NumbersAndPunctuation = 5,
	PhonePad = 6,
	URL = 7,
}
