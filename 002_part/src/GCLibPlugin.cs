/*
 * Declares managed bindings to native leaderboard, achievement, player and friend functions linked
 * into the app binary, with no managed logic of its own. Leaderboards and achievements are
 * addressed by int index, and their definitions are registered as strings. Authentication, score
 * and achievement submission, leaderboard requests and achievement reset are each split into a
 * call that starts the work, an int result getter and, for most of them, an acknowledge call.
 * Requested leaderboard entries are read back one at a time by item index and released with a
 * separate free call.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class GCLibPlugin : MonoBehaviour 
{
	[DllImport("__Internal", EntryPoint="GCLib_Init")]
	public static extern void GCLib_Init();
	
	[DllImport("__Internal", EntryPoint="GCLib_Shutdown")]
	public static extern void GCLib_Shutdown();
	
	[DllImport("__Internal", EntryPoint="GCLib_CheckSupported")]
	public static extern int GCLib_CheckSupported();
	
	/// <summary>
	/// Read after GCLib_AuthenticateUser starts authentication; unlike the other result getters
	/// here, this result has no matching acknowledge call.
	/// </summary>
	[DllImport("__Internal", EntryPoint="GCLib_GetAuthenticationResult")]
	public static extern int GCLib_GetAuthenticationResult();
	
	[DllImport("__Internal", EntryPoint="GCLib_AuthenticateUser")]
	public static extern void GCLib_AuthenticateUser();
	
	[DllImport("__Internal", EntryPoint="GCLib_IsAuthenticated")]
	public static extern int GCLib_IsAuthenticated();
	
	[DllImport("__Internal", EntryPoint="GCLib_GetLocalPlayerPlayerID")]
	public static extern string GCLib_GetLocalPlayerPlayerID();
	
	[DllImport("__Internal", EntryPoint="GCLib_IsLocalPlayerLoaded")]
	public static extern int GCLib_IsLocalPlayerLoaded();
	
	[DllImport("__Internal", EntryPoint="GCLib_GetLocalPlayerAlias")]
	public static extern string GCLib_GetLocalPlayerAlias();
	
	/// <summary>
	/// Returns an int, not a bool; none of these bindings declare a bool return, so callers must
	/// compare the value themselves.
	/// </summary>
	[DllImport("__Internal", EntryPoint="GCLib_GetLocalPlayerUnderAge")]
	public static extern int GCLib_GetLocalPlayerUnderAge();

	
	
	
	/// <summary>
	/// The score comes first and the leaderboard index second; swapping them still compiles because
	/// both are int.
	/// </summary>
	[DllImport("__Internal", EntryPoint="GCLib_SubmitScore")]
	public static extern void GCLib_SubmitScore( int iScore, int iLeaderboardIndex );
	
	[DllImport("__Internal", EntryPoint="GCLib_GetSubmitScoreResult")]
	public static extern int GCLib_GetSubmitScoreResult();
	
	[DllImport("__Internal", EntryPoint="GCLib_AcknowledgeSubmitScoreResult")]
	public static extern void GCLib_AcknowledgeSubmitScoreResult();
	
	
	/// <summary>
	/// Time scope and player scope are passed as raw ints, so any enum the caller uses must be cast
	/// and its values must match what the native side expects; the from index and count select
	/// which slice of entries to fetch.
	/// </summary>
	[DllImport("__Internal", EntryPoint="GCLib_RequestLeaderboardItems")]
	public static extern void GCLib_RequestLeaderboardItems( int iLeaderboardIndex, int iIndexFrom, int iCount, int eTimeScope, int ePlayerScope );
	
	/// <summary>
	/// Releases the natively held entries from the last request, which are the entries the item
	/// getters below read.
	/// </summary>
	[DllImport("__Internal", EntryPoint="GCLib_FreeRequestedLeaderboardItems")]
	public static extern void GCLib_FreeRequestedLeaderboardItems();
	
	[DllImport("__Internal", EntryPoint="GCLib_GetNumRequestedLeaderboardItems")]
	public static extern int GCLib_GetNumRequestedLeaderboardItems();
	
	/// <summary>
	/// Each per-item getter takes an item index into the requested set;
	/// GCLib_GetNumRequestedLeaderboardItems reports the size of that set.
	/// </summary>
	[DllImport("__Internal", EntryPoint="GCLib_GetLeaderboardItemScore")]
	public static extern int GCLib_GetLeaderboardItemScore( int iItemIndex );

	[DllImport("__Internal", EntryPoint="GCLib_GetLeaderboardItemRank")]
	public static extern int GCLib_GetLeaderboardItemRank( int iItemIndex );
	
	[DllImport("__Internal", EntryPoint="GCLib_GetLeaderboardItemFormattedScore")]
	public static extern string GCLib_GetLeaderboardItemFormattedScore( int iItemIndex );
	
	[DllImport("__Internal", EntryPoint="GCLib_GetLeaderboardItemPlayerID")]
	public static extern string GCLib_GetLeaderboardItemPlayerID( int iItemIndex );

	[DllImport("__Internal", EntryPoint="GCLib_GetLeaderboardItemPlayerAlias")]
	public static extern string GCLib_GetLeaderboardItemPlayerAlias( int iItemIndex );

	/// <summary>
	/// The local player's score, rank and formatted score take no index, so they are read
	/// separately from the per-item entries.
	/// </summary>
	[DllImport("__Internal", EntryPoint="GCLib_GetLeaderboardItemLocalPlayerScore")]
	public static extern int GCLib_GetLeaderboardItemLocalPlayerScore();
	
	[DllImport("__Internal", EntryPoint="GCLib_GetLeaderboardItemLocalPlayerRank")]
	public static extern int GCLib_GetLeaderboardItemLocalPlayerRank();

	[DllImport("__Internal", EntryPoint="GCLib_GetLeaderboardItemLocalPlayerFormattedScore")]
	public static extern string GCLib_GetLeaderboardItemLocalPlayerFormattedScore();
	
	[DllImport("__Internal", EntryPoint="GCLib_GetRequestLeaderboardItemsResult")]
	public static extern int GCLib_GetRequestLeaderboardItemsResult();
	
	[DllImport("__Internal", EntryPoint="GCLib_AcknowledgeRequestLeaderboardResult")]
	public static extern void GCLib_AcknowledgeRequestLeaderboardResult();
	
	/// <summary>
	/// Takes a whole definition as one string and returns an int;
	/// GCLib_GetLeaderboardDefinitionCount reports how many definitions are held.
	/// </summary>
	[DllImport("__Internal", EntryPoint="GCLib_AddLeaderboardDefinition")]
	public static extern int GCLib_AddLeaderboardDefinition( string pLeaderboardDefinition );

	[DllImport("__Internal", EntryPoint="GCLib_GetLeaderboardDefinitionCount")]
	public static extern int GCLib_GetLeaderboardDefinitionCount();
	
	
	
	[DllImport("__Internal", EntryPoint="GCLib_AddAchievementDefinition")]
	public static extern int GCLib_AddAchievementDefinition( string pAchievementDefinition );
	
	[DllImport("__Internal", EntryPoint="GCLib_GetAchievementDefinitionCount")]
	public static extern int GCLib_GetAchievementDefinitionCount();
	
	/// <summary>
	/// Progress is passed as a float, and GCLib_GetAchievementProgress returns it as a float for
	/// the same index.
	/// </summary>
	[DllImport("__Internal", EntryPoint="GCLib_SubmitAchievement")]
	public static extern void GCLib_SubmitAchievement( int iAchievementIndex, float fProgress );

	[DllImport("__Internal", EntryPoint="GCLib_GetAchievementIdentifier")]
	public static extern string GCLib_GetAchievementIdentifier( int iAchievementIndex );
	
	[DllImport("__Internal", EntryPoint="GCLib_GetAchievementHidden")]
	public static extern int GCLib_GetAchievementHidden( int iAchievementIndex );
	
	[DllImport("__Internal", EntryPoint="GCLib_GetAchievementProgress")]
	public static extern float GCLib_GetAchievementProgress( int iAchievementIndex );
	
	/// <summary>
	/// Starts a reset whose outcome is read with GCLib_GetResetAllAchievementsResult and then
	/// cleared with GCLib_AcknowledgeResetAllAchievementsResult.
	/// </summary>
	[DllImport("__Internal", EntryPoint="GCLib_ResetAllAchievements")]
	public static extern void GCLib_ResetAllAchievements();
	
	[DllImport("__Internal", EntryPoint="GCLib_GetSubmitAchievementResult")]
	public static extern int GCLib_GetSubmitAchievementResult();
	
	[DllImport("__Internal", EntryPoint="GCLib_AcknowledgeSubmitAchievementResult")]
	public static extern void GCLib_AcknowledgeSubmitAchievementResult();
	
	[DllImport("__Internal", EntryPoint="GCLib_GetResetAllAchievementsResult")]
	public static extern int GCLib_GetResetAllAchievementsResult();
	
	[DllImport("__Internal", EntryPoint="GCLib_AcknowledgeResetAllAchievementsResult")]
	public static extern void GCLib_AcknowledgeResetAllAchievementsResult();
	
	// GC friends stuff
	[DllImport("__Internal", EntryPoint="GCLib_GetFriendCount")]
	public static extern int GCLib_GetFriendCount();
	
	/// <summary>
	/// The alias and the player ID are looked up by the same friend index, alongside the count from
	/// GCLib_GetFriendCount.
	/// </summary>
	[DllImport("__Internal", EntryPoint="GCLib_GetFriendAlias")]
	public static extern string GCLib_GetFriendAlias(int iFriendIndex);

	[DllImport("__Internal", EntryPoint="GCLib_GetFriendPlayerID")]
	public static extern string GCLib_GetFriendPlayerID(int iFriendIndex);
	
	[DllImport("__Internal", EntryPoint="GCLib_IsAllPlayerDataLoaded")]
	public static extern int GCLib_IsAllPlayerDataLoaded();
	

	// Dialog
	[DllImport("__Internal", EntryPoint="GCLib_ShowLeaderboard")]
	public static extern void GCLib_ShowLeaderboard( int iLeaderboardIndex );
}
