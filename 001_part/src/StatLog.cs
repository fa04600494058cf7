/*
 * Turns gameplay events, reported through LogStat, into analytics events, profile tracker updates,
 * item unlocks and achievement awards. Analytics go out only while ProfileManager.GetReportStats
 * is true. All state is static and shared across calls. It includes the current and previous mode
 * text set by STARTED_GAME and START_FE, the last score or height used to detect threshold
 * crossings, a per-game count array, and a two-slot record of which stats were logged this frame
 * and the frame before. Setup must run before any frame recording or a new game. StartNewStatFrame
 * is then called between frames so StatOccurredOnFrame can look back one frame.
 */
using System;
using UnityEngine;

[System.Serializable]
public class StatLog : MonoBehaviour {
	/// <summary>
	/// Mode picked by the last STARTED_GAME or START_FE. It starts at MODE_FE, so a FINISHED_GAME
	/// that arrives before any game has started ends no timed event.
	/// </summary>
	static EStatGameMode eStateGameMode = EStatGameMode.MODE_FE;
	/// <summary>
	/// Text placed after "Mode|" in analytics parameters. Before each mode change the old value is
	/// copied to sStateLastGameModeText.
	/// </summary>
	static string sStateGameModeText = "";
	/// <summary>
	/// Mode text from before the latest change. SENT_FRIEND_CHALLENGE and POSTED_TO_FACEBOOK use
	/// it, so they report the game just left. For example, after an Arcade game followed by
	/// START_FE, it holds "Arcade".
	/// </summary>
	static string sStateLastGameModeText = "";
	/// <summary>
	/// Prefix for the score, rating, achievement and environment parameters, such as "Arcade
	/// Mode|5000".
	/// </summary>
	static string sStateGameModeTitleText = "";
	/// <summary>
	/// Baseline for crossing tests. It is reset to 0 on STARTED_GAME. GOT_LAYER sets it to tower
	/// height outside arcade, and GOT_SCORE sets it to the arcade score.
	/// </summary>
	static int iLastScore = 0;
	static string sLastMoveText = "";
	/// <summary>
	/// These three lookups are filled on the first LogStat call and reused for all later calls.
	/// </summary>
	static GameObject tAppController = null;
	static TaskManagerScript tTaskMgrScript = null;
	static OnlineMultiplayerManagerScript tOnlineMgrScript = null;
	
	/// <summary>
	/// When iTimed is 1 the event is timed. STARTED_GAME and START_FE pass 1 and are closed later
	/// by MetricLogEnd with the same event name.
	/// </summary>
	public static void MetricLog(string sName, string sParameters, int iTimed)
	{
		if(ProfileManager.GetReportStats())
			MetricsPlugin.MP_LogEvent(sName, sParameters,  iTimed);
	}
	
	public static void MetricLogEnd(string sName, string sParameters)
	{
		if(ProfileManager.GetReportStats())
			MetricsPlugin.MP_EndTimedLogEvent(sName, sParameters);
	}
	
	/// <summary>
	/// Per-game counters indexed by EStatCountItem. It is allocated by SetupInGame on STARTED_GAME
	/// and set back to null by FreeInGame, so it can only be read while a game is running.
	/// </summary>
	static int[] iInGameCountList = null;
	/// <summary>
	/// Two slots of stats logged per frame. iEventRecordFrame (0 or 1) selects the slot being
	/// written, and the other slot holds the previous frame.
	/// </summary>
	static TFrameEvents[] aFrameEvents = null;
	static int iEventRecordFrame = 0;
	
	/// <summary>
	/// Capacity of each frame slot. An event arriving when all 7 entries are used is not recorded.
	/// </summary>
	static int iMaxEventsPerFrame = 7;
	
	/// <summary>
	/// Clears the first counter entry and empties both frame slots by writing the -1 free marker,
	/// then records into slot 0. Both arrays are indexed directly, so SetupInGame and Setup must
	/// have run first.
	/// </summary>
	static void ResetGameCountStatsForNewGame()
	{
		int i = 0;
		for(i = 0; i < 1; i++)
			iInGameCountList[i] = 0;
		
		for(i = 0; i < iMaxEventsPerFrame; i++)
		{
			aFrameEvents[0].iEvents[i] = -1;
			aFrameEvents[1].iEvents[i] = -1;
		}
		iEventRecordFrame = 0;
	}
	
	/// <summary>
	/// Throws if called while iInGameCountList is null, which is before the first STARTED_GAME or
	/// after FINISHED_GAME.
	/// </summary>
	public static int GetCurrentGameStatCount(EStatCountItem stat)
	{
		return iInGameCountList[(int)stat];
	}
	
	/// <summary>
	/// Setting progress to 1 is the value every caller tests with "!= 1", which keeps an
	/// achievement from being awarded twice. The popup is skipped when the app reports itself as a
	/// demo.
	/// </summary>
	public static void TriggerGotAchievement(EProfileAchievement eAchievement)
	{
		ProfileManager.SetAchievementProgress(eAchievement, 1);
		
		if (!SysInfoLibPlugin.SI_AppIsDemo())
			AchievementPopup.CreateNew((int)eAchievement);
	}
	
	/// <summary>
	/// Single entry point for every stat. iValue is read by only some cases: as a rating, an
	/// achievement id, an environment id or an online game id, and it is ignored elsewhere.
	/// </summary>
	public static void LogStat(EStatItem eStat, int iValue)
	{
		bool go = true;
		GameObject theGameControl = null;
		ArcadeScript theArcadeScript = null;
		TowerSetUp theTowerScript = null;
		
		// The ApplicationController object and its scripts are cached in statics, so they are
		// looked up only once.
		if (tAppController == null)
			tAppController = GameObject.Find("ApplicationController");
		if (tTaskMgrScript == null)
			tTaskMgrScript = (TaskManagerScript)tAppController.GetComponent(typeof(TaskManagerScript));
		
		// GameControlObj is looked up on every call. When it is absent, theArcadeScript and
		// theTowerScript stay null, and the cases that read them expect to be logged while a game
		// scene is loaded.
		theGameControl = GameObject.Find("GameControlObj");
		if(theGameControl != null)
		{
			theArcadeScript = (ArcadeScript)theGameControl.GetComponent(typeof(ArcadeScript));
			theTowerScript = (TowerSetUp)theGameControl.GetComponent(typeof(TowerSetUp));
		}
		
		if (tOnlineMgrScript == null)
			tOnlineMgrScript = (OnlineMultiplayerManagerScript)tAppController.GetComponent(typeof(OnlineMultiplayerManagerScript));
		
		// The stat is recorded before the switch, so StatOccurredOnFrame sees every stat,
		// including those with no case below.
		AddStatToFrameEvents(eStat);
		switch(eStat)
		{
		case EStatItem.STARTED_GAME:
			{
				// SetupInGame has to come before the reset, because the reset writes into
				// iInGameCountList.
				SetupInGame();
				ResetGameCountStatsForNewGame();
				
				// The first mode getter that returns true wins. If none does, the mode and its
				// texts stay as they were before this call.
				if(tTaskMgrScript.GetGameModeArcade() == go)
				{
					eStateGameMode = EStatGameMode.MODE_ARCADE;
					sStateLastGameModeText = sStateGameModeText;
					sStateGameModeText = "Arcade";
					sStateGameModeTitleText = "Arcade Mode";
				}
				else if(tTaskMgrScript.GetGameModeClassic() == go)
				{
					eStateGameMode = EStatGameMode.MODE_CLASSIC;
					sStateLastGameModeText = sStateGameModeText;
					sStateGameModeText = "Classic";
					sStateGameModeTitleText = "Classic Mode";
				}
				else if(tTaskMgrScript.GetGameModePassNPlay() == go)
				{
					eStateGameMode = EStatGameMode.MODE_PNP;
					sStateLastGameModeText = sStateGameModeText;
					sStateGameModeText = "PnP";
					sStateGameModeTitleText = "PnP Mode";
				}
				else if(tTaskMgrScript.GetGameModeOnlineMultiplayer() == go)
				{
					eStateGameMode = EStatGameMode.MODE_MULTI;
					sStateLastGameModeText = sStateGameModeText;
					sStateGameModeText = "Multi";
					sStateGameModeTitleText = "Multi Mode";
				}
				
				// Starts a timed event. FINISHED_GAME ends it using the same name and parameter.
				MetricLog("Played Game", "Mode|" + sStateGameModeText, 1);
				// Clearing the baseline lets the GOT_SCORE milestones count up from zero in the
				// new game.
				iLastScore = 0;
			}
			break;
		
		case EStatItem.FINISHED_GAME:
			{
				// Skipped in front-end mode, so no timed game event is ended there and the count
				// array is kept.
				if(eStateGameMode != EStatGameMode.MODE_FE)
				{
					MetricLogEnd("Played Game", "Mode|" + sStateGameModeText);
					FreeInGame();
				}
			break;
			}
			
		case EStatItem.PLACED_BLOCK:
			{
				iInGameCountList[(int)EStatCountItem.BLOCK]++; //overall placed block count
				
				// The 5- and 10-pivot tests are separate ifs, so a single block can award both
				// achievements.
				if(eStateGameMode == EStatGameMode.MODE_CLASSIC && ProfileManager.GetAchievementProgress(EProfileAchievement.STYLE_OVER_SUBSTANCE) != 1 && theTowerScript.Tower_FindPivotCount() >= 5)
					TriggerGotAchievement(EProfileAchievement.STYLE_OVER_SUBSTANCE);
				if(eStateGameMode == EStatGameMode.MODE_CLASSIC && ProfileManager.GetAchievementProgress(EProfileAchievement.UNDERMINED) != 1 && theTowerScript.Tower_FindPivotCount() >= 10)
					TriggerGotAchievement(EProfileAchievement.UNDERMINED);
				
				if(eStateGameMode == EStatGameMode.MODE_ARCADE && theArcadeScript.layerColourMatchedBonusCount >= 3 && ProfileManager.GetAchievementProgress(EProfileAchievement.HES_ON_FIRE) != 1)
					TriggerGotAchievement(EProfileAchievement.HES_ON_FIRE);
				
				// Checked in every mode. It awards HOUSE_PROUD once the game timer reaches 10
				// minutes at the moment a block is placed.
				if(ProfileManager.GetAchievementProgress(EProfileAchievement.HOUSE_PROUD) != 1)
				{
					GameTimer theGameTimeScript = null;
					
					theGameTimeScript = (GameTimer)GameObject.Find("GameControlObj").GetComponent(typeof(GameTimer));
					if(theGameTimeScript.GetFloatMinutes() >= 10)
						TriggerGotAchievement(EProfileAchievement.HOUSE_PROUD);
				}
				break;
			}
			
		case EStatItem.GOT_LAYER:
			{
				// Reads the current tower height. It is used for the classic and multi thresholds
				// and becomes the new baseline outside arcade.
				int iHeight = theTowerScript.height;
				
				if(eStateGameMode == EStatGameMode.MODE_CLASSIC)
				{
					// The same unlock sequence (flag, recent-item note, sound, popup) also runs in
					// GOT_SCORE at an arcade score of 5000 and in COLLAPSED_TOWER after 10 games.
					// The IsItemUnlocked guard lets whichever path comes first run it once.
					if(iHeight >= 24 && !ProfileManager.IsItemUnlocked((int)EProfileUnlockable.ENVIRONMENT_B))
					{
						ProfileManager.SetItemUnlocked((int)EProfileUnlockable.ENVIRONMENT_B, true);
						tTaskMgrScript.SetRecentlyUnlockedItem(EProfileUnlockable.ENVIRONMENT_B);
						AudioManager.Play(AudioTag.SOUNDFX, (int)EAudioGameFX.WELL_DONE, 1, 1, false);
						
						AchievementPopup.CreateNewCustom((int)EProfileUnlockable.ENVIRONMENT_B);
					}
					
					// Only the highest unearned tier is awarded per call. For example, at height
					// 41 with nothing earned, only the layer-40 achievement fires, and the lower
					// tiers stay unearned until later calls.
					if(iHeight >= 41 && ProfileManager.GetAchievementProgress(EProfileAchievement.ARCHITECT) != 1)
						TriggerGotAchievement(EProfileAchievement.ARCHITECT);
					else if(iHeight >= 31 && ProfileManager.GetAchievementProgress(EProfileAchievement.HIGH_FLYER) != 1)
						TriggerGotAchievement(EProfileAchievement.HIGH_FLYER);
					else if(iHeight >= 24 && ProfileManager.GetAchievementProgress(EProfileAchievement.MASTER_CRAFTSMAN) != 1)
						TriggerGotAchievement(EProfileAchievement.MASTER_CRAFTSMAN);
					else if(iHeight >= 21 && ProfileManager.GetAchievementProgress(EProfileAchievement.CARPENTER) != 1)
						TriggerGotAchievement(EProfileAchievement.CARPENTER);
				}
				else if(eStateGameMode == EStatGameMode.MODE_MULTI)
				{
					// NERVES_OF_STEEL is also checked on STARTED_ONLINE_TURN using the same height
					// of 22.
					if(iHeight >= 22 && ProfileManager.GetAchievementProgress(EProfileAchievement.NERVES_OF_STEEL) != 1)
						TriggerGotAchievement(EProfileAchievement.NERVES_OF_STEEL);
				}
				
				// iLastScore holds tower height after a layer event, except in arcade, where it
				// keeps the last score that GOT_SCORE compares the arcade score against.
				if(eStateGameMode != EStatGameMode.MODE_ARCADE)
					iLastScore = iHeight;
				
				}
				break;
			
			case EStatItem.GOT_SCORE:
			{
				if(eStateGameMode == EStatGameMode.MODE_ARCADE)
				{
					// Each milestone is logged only when the score moves from below it to at or
					// above it. For example, going from 2500 to 5200 logs 3000 and 5000 but not
					// 1000.
					int iScore = theArcadeScript.GetPlayerScore();
					
					if(iLastScore < 1000 && iScore >= 1000)
						MetricLog("Got Score", sStateGameModeTitleText + "|1000", 0);
					if(iLastScore < 3000 && iScore >= 3000)
						MetricLog("Got Score", sStateGameModeTitleText + "|3000", 0);
					if(iLastScore < 5000 && iScore >= 5000)
						MetricLog("Got Score", sStateGameModeTitleText + "|5000", 0);
					if(iLastScore < 10000 && iScore >= 10000)
						MetricLog("Got Score", sStateGameModeTitleText + "|10000", 0);
					if(iLastScore < 15000 && iScore >= 15000)
						MetricLog("Got Score", sStateGameModeTitleText + "|15000", 0);
					if(iLastScore < 20000 && iScore >= 20000)
						MetricLog("Got Score", sStateGameModeTitleText + "|20000", 0);
					if(iLastScore < 25000 && iScore >= 25000)
						MetricLog("Got Score", sStateGameModeTitleText + "|25000", 0);
					if(iLastScore < 50000 && iScore >= 50000)
						MetricLog("Got Score", sStateGameModeTitleText + "|50000", 0);
					if(iLastScore < 100000 && iScore >= 100000)
						MetricLog("Got Score", sStateGameModeTitleText + "|100000", 0);
				
				
					// This test has no iLastScore part, so it runs on every score event until the
					// environment is unlocked.
					if(iScore >= 5000 && !ProfileManager.IsItemUnlocked((int)EProfileUnlockable.ENVIRONMENT_B))
					{
						ProfileManager.SetItemUnlocked((int)EProfileUnlockable.ENVIRONMENT_B, true);
						tTaskMgrScript.SetRecentlyUnlockedItem(EProfileUnlockable.ENVIRONMENT_B);
						AudioManager.Play(AudioTag.SOUNDFX, (int)EAudioGameFX.WELL_DONE, 1, 1, false);
						
						AchievementPopup.CreateNewCustom((int)EProfileUnlockable.ENVIRONMENT_B);
					}
					
					// At most one of these achievements is awarded per call, with the highest
					// tested first. A jump from 9000 to 45000 passes both the 40000 and 10000
					// tests, but only DEMOLITION_MAN is awarded here.
					if(iLastScore < 100000 && iScore >= 100000 && ProfileManager.GetAchievementProgress(EProfileAchievement.ADRENALINE_JUNKIE) != 1)
						TriggerGotAchievement(EProfileAchievement.ADRENALINE_JUNKIE);
					else if(iLastScore < 40000 && iScore >= 40000 && ProfileManager.GetAchievementProgress(EProfileAchievement.DEMOLITION_MAN) != 1)
						TriggerGotAchievement(EProfileAchievement.DEMOLITION_MAN);
					else if(iLastScore < 10000 && iScore >= 10000 && ProfileManager.GetAchievementProgress(EProfileAchievement.BIG_HITTER) != 1)
						TriggerGotAchievement(EProfileAchievement.BIG_HITTER);
					
					// Becomes the baseline for the next GOT_SCORE, and GOT_LAYER leaves it
					// unchanged in arcade.
					iLastScore = iScore;
				}
				
				}
				break;
				
			case EStatItem.GOT_RATING:
			{
				// iValue is appended directly as the rating.
				MetricLog("Got Rating", sStateGameModeTitleText + "|" + iValue, 0);
				
				break;
				}
				
				case EStatItem.GOT_ACHIEVEMENT:
			{
				// iValue is cast to an achievement to look up its title.
				MetricLog("Unlocked Achievement", sStateGameModeTitleText + "|" + ProfileManager.GetAchievementTitle((EProfileAchievement)iValue), 0);
				
				break;
				}
			
			case EStatItem.SENT_FRIEND_CHALLENGE:
			{
				// Uses the previous mode text, so the challenge is tagged with the game that was
				// just left.
				MetricLog("Sent Friend Challenge Email", "Mode|" + sStateLastGameModeText, 0);
				
				break;
				}
				
			case EStatItem.POSTED_TO_FACEBOOK:
			{
				MetricLog("Posted Score to Facebook", "Mode|" + sStateLastGameModeText, 0);
				
				if(ProfileManager.GetAchievementProgress(EProfileAchievement.BLOGGER) != 1)
					TriggerGotAchievement(EProfileAchievement.BLOGGER);
				
				break;
				}
					
				case EStatItem.INVITED_PLAYER:
			{
				MetricLog("Sent Invite To Player", null, 0);

				// The lifetime invite count is kept in the profile. RSVP is awarded once it
				// reaches 5.
				ProfileManager.SetTrackerValue(EProfileTrackers.PLAYER_INVITES, ProfileManager.GetTrackerValue(EProfileTrackers.PLAYER_INVITES) + 1);
				
				if(ProfileManager.GetAchievementProgress(EProfileAchievement.RSVP) != 1)
					if(ProfileManager.GetTrackerValue(EProfileTrackers.PLAYER_INVITES) >= 5)
						TriggerGotAchievement(EProfileAchievement.RSVP);
				
				break;
				}
					
				case EStatItem.FRIEND_ADDED:
			{
				// Each count is logged only when the friend total is exactly 1, 5 or 10. The
				// achievement uses >= 5, so it is still awarded if the total skipped past 5.
				if(ProfileManager.GetFriendCount() == 1)
					MetricLog("Got 1 Friend", null, 0);
				else if(ProfileManager.GetFriendCount() == 5)
					MetricLog("Got 5 Friends", null, 0);
				else if(ProfileManager.GetFriendCount() == 10)
					MetricLog("Got 10 Friends", null, 0);
				
				if(ProfileManager.GetFriendCount() >= 5) 
					if(ProfileManager.GetAchievementProgress(EProfileAchievement.FRIENDS_IN_HIGH_PLACES) != 1)
						TriggerGotAchievement(EProfileAchievement.FRIENDS_IN_HIGH_PLACES);
				
				break;
				}
					
				case EStatItem.CREATE_FRIEND_GAME:
			{
				// The four CREATE_* cases share one event name and differ only in the "From|"
				// parameter.
				MetricLog("Created Online Game", "From|Friend List", 0);
				break;
				}
					
				case EStatItem.CREATE_USERNAME_GAME:
			{
				MetricLog("Created Online Game", "From|Username", 0);
				break;
			}
					
				case EStatItem.CREATE_RANDOM_GAME:
			{
				MetricLog("Created Online Game", "From|Random", 0);
				break;
			}
					
			case EStatItem.CREATE_REMATCH_GAME:
			{
				MetricLog("Created Online Game", "From|Rematch", 0);
				break;
				}
			
			case EStatItem.STARTED_ONLINE_TURN:
			{
				// Counts turns only in multiplayer mode. Calls in other modes change nothing.
				if(eStateGameMode == EStatGameMode.MODE_MULTI)
				{
					ProfileManager.SetTrackerValue(EProfileTrackers.ONLINE_TURNS, ProfileManager.GetTrackerValue(EProfileTrackers.ONLINE_TURNS) + 1);
					
					if(theTowerScript.height >= 22 && ProfileManager.GetAchievementProgress(EProfileAchievement.NERVES_OF_STEEL) != 1)
							TriggerGotAchievement(EProfileAchievement.NERVES_OF_STEEL);
				}
				break;
			}
			
			case EStatItem.START_FE:
			{
				// Saves the current mode text as the last one before switching, so the front-end
				// stats that follow can report the game just left.
				eStateGameMode = EStatGameMode.MODE_FE;
				sStateLastGameModeText = sStateGameModeText;
				sStateGameModeText = "FrontEnd";
				sStateGameModeTitleText = "FrontEnd Mode";
				
				// Timed event that END_FE closes.
				MetricLog("In FrontEnd", null, 1);
				break;
				}
				
				case EStatItem.END_FE:
				{
				MetricLogEnd("In FrontEnd", null);
				break;
				}
					
				case EStatItem.ENV_USED:
				{
				// iValue is appended directly as the environment id.
				MetricLog("Used Environment", sStateGameModeTitleText + "|" + iValue, 0);
				break;
			}
				
				case EStatItem.COLLAPSED_TOWER:
				{
				// Logs the finish, then updates play counts, average metrics and achievements for
				// the current mode. Counters shared by all modes follow.
				MetricLog("Finished Game", "Mode|" + sStateGameModeText, 0);
					
				if(eStateGameMode == EStatGameMode.MODE_CLASSIC)
				{
					ProfileManager.SetTrackerValue(EProfileTrackers.PLAYED_CLASSIC, ProfileManager.GetTrackerValue(EProfileTrackers.PLAYED_CLASSIC) + 1);
					
					// While the running total is still 0, it is seeded with height times games
					// played. On a first classic game of height 12 this gives 12 * 1 = 12. After
					// that, each game's height is added on.
					if(ProfileManager.GetTrackerValue(EProfileTrackers.TOTAL_HEIGHT_CLASSIC) == 0)
						ProfileManager.SetTrackerValue(EProfileTrackers.TOTAL_HEIGHT_CLASSIC, theTowerScript.height * ProfileManager.GetTrackerValue(EProfileTrackers.PLAYED_CLASSIC));
					else
						ProfileManager.SetTrackerValue(EProfileTrackers.TOTAL_HEIGHT_CLASSIC, ProfileManager.GetTrackerValue(EProfileTrackers.TOTAL_HEIGHT_CLASSIC) + theTowerScript.height);
					
					int iGameCount = ProfileManager.GetTrackerValue(EProfileTrackers.PLAYED_CLASSIC);
					// Average metrics are sent only for games 1 to 5, 10, 25 and 50.
					if(iGameCount <= 5 || iGameCount == 10 || iGameCount == 25 || iGameCount == 50)
					{
						// Both trackers are ints, so the division truncates before the result
						// becomes a float. The average is then rounded down to a multiple of 3: a
						// total of 50 over 4 games gives 12, then 12 / 3 = 4, then 4 * 3 = 12.
						float fAverage = ProfileManager.GetTrackerValue(EProfileTrackers.TOTAL_HEIGHT_CLASSIC) / ProfileManager.GetTrackerValue(EProfileTrackers.PLAYED_CLASSIC);
						int iRoundedAverage = (int)(fAverage / 3);
						iRoundedAverage *= 3;
						
						if(iGameCount == 1) MetricLog("1st Classic Game", "Score|"+iRoundedAverage, 0);
						else if(iGameCount == 2) MetricLog("2nd Classic Game", "Score|"+iRoundedAverage, 0);
						else if(iGameCount == 3) MetricLog("3rd Classic Game", "Score|"+iRoundedAverage, 0);
						else if(iGameCount == 4) MetricLog("4th Classic Game", "Score|"+iRoundedAverage, 0);
						else if(iGameCount == 5) MetricLog("5th Classic Game", "Score|"+iRoundedAverage, 0);
						else if(iGameCount == 10) MetricLog("10th Classic Game", "Score|"+iRoundedAverage, 0);
						else if(iGameCount == 25) MetricLog("25th Classic Game", "Score|"+iRoundedAverage, 0);
						else if(iGameCount == 50) MetricLog("50th Classic Game", "Score|"+iRoundedAverage, 0);
					}
					
					if(ProfileManager.GetAchievementProgress(EProfileAchievement.PRACTICE_MAKES_PERFECT) != 1)
						if(ProfileManager.GetTrackerValue(EProfileTrackers.PLAYED_CLASSIC) >= 50)
							TriggerGotAchievement(EProfileAchievement.PRACTICE_MAKES_PERFECT);
				}
				else if(eStateGameMode == EStatGameMode.MODE_ARCADE)
				{
					// Mirrors the classic branch, using the arcade score and arcade trackers.
					ProfileManager.SetTrackerValue(EProfileTrackers.PLAYED_ARCADE, ProfileManager.GetTrackerValue(EProfileTrackers.PLAYED_ARCADE) + 1);
					
					if(ProfileManager.GetTrackerValue(EProfileTrackers.TOTAL_SCORE_ARCADE) == 0)
						ProfileManager.SetTrackerValue(EProfileTrackers.TOTAL_SCORE_ARCADE, theArcadeScript.GetPlayerScore() * ProfileManager.GetTrackerValue(EProfileTrackers.PLAYED_ARCADE));
					else
						ProfileManager.SetTrackerValue(EProfileTrackers.TOTAL_SCORE_ARCADE, ProfileManager.GetTrackerValue(EProfileTrackers.TOTAL_SCORE_ARCADE) + theArcadeScript.GetPlayerScore());
					
					int iGameCount = ProfileManager.GetTrackerValue(EProfileTrackers.PLAYED_ARCADE);
					if(iGameCount <= 5 || iGameCount == 10 || iGameCount == 25 || iGameCount == 50)
					{
						float fAverage = ProfileManager.GetTrackerValue(EProfileTrackers.TOTAL_SCORE_ARCADE) / ProfileManager.GetTrackerValue(EProfileTrackers.PLAYED_ARCADE);
						// Rounds down to a multiple of 50000. An average of 30000 becomes 0 and
						// 120000 becomes 100000.
						int iRoundedAverage = (int)(fAverage / 50000);
						iRoundedAverage *= 50000;
						
						if(iGameCount == 1) MetricLog("1st Arcade Game", "Score|"+iRoundedAverage, 0);
						else if(iGameCount == 2) MetricLog("2nd Arcade Game", "Score|"+iRoundedAverage, 0);
						else if(iGameCount == 3) MetricLog("3rd Arcade Game", "Score|"+iRoundedAverage, 0);
						else if(iGameCount == 4) MetricLog("4th Arcade Game", "Score|"+iRoundedAverage, 0);
						else if(iGameCount == 5) MetricLog("5th Arcade Game", "Score|"+iRoundedAverage, 0);
						else if(iGameCount == 10) MetricLog("10th Arcade Game", "Score|"+iRoundedAverage, 0);
						else if(iGameCount == 25) MetricLog("25th Arcade Game", "Score|"+iRoundedAverage, 0);
						else if(iGameCount == 50) MetricLog("50th Arcade Game", "Score|"+iRoundedAverage, 0);
					}
					
					if(ProfileManager.GetAchievementProgress(EProfileAchievement.ACTION_HERO) != 1)
						if(ProfileManager.GetTrackerValue(EProfileTrackers.PLAYED_ARCADE) >= 50)
							TriggerGotAchievement(EProfileAchievement.ACTION_HERO);
				}
				else if(eStateGameMode == EStatGameMode.MODE_PNP)
				{
					// Pass and play only updates its game count. It has no average metrics or
					// achievement here.
					ProfileManager.SetTrackerValue(EProfileTrackers.PLAYED_PNP, ProfileManager.GetTrackerValue(EProfileTrackers.PLAYED_PNP) + 1);
				}
				
				// Sums the classic, arcade and pass and play counts. PLAYED_MULTI is not included.
				int iMatchesCount = ProfileManager.GetTrackerValue(EProfileTrackers.PLAYED_CLASSIC) + 
						ProfileManager.GetTrackerValue(EProfileTrackers.PLAYED_ARCADE) +
						ProfileManager.GetTrackerValue(EProfileTrackers.PLAYED_PNP);
				if(iMatchesCount <= 5 || iMatchesCount == 10 || iMatchesCount == 25 || iMatchesCount == 50)
				{
					if(iMatchesCount == 1) MetricLog("1st Game was "+sStateGameModeText, null, 0);
					else if(iMatchesCount == 2) MetricLog("2nd Game was "+sStateGameModeText, null, 0);
					else if(iMatchesCount == 3) MetricLog("3rd Game was "+sStateGameModeText, null, 0);
					else if(iMatchesCount == 4) MetricLog("4th Game was "+sStateGameModeText, null, 0);
					else if(iMatchesCount == 5) MetricLog("5th Game was "+sStateGameModeText, null, 0);
					else if(iMatchesCount == 10) MetricLog("10th Game was "+sStateGameModeText, null, 0);
					else if(iMatchesCount == 25) MetricLog("25th Game was "+sStateGameModeText, null, 0);
					else if(iMatchesCount == 50) MetricLog("50th Game was "+sStateGameModeText, null, 0);
				}
				
				// Reads the BLOCK counter, so this case expects iInGameCountList to still be
				// allocated, between STARTED_GAME and FINISHED_GAME.
				MetricLog("Collapsed the Tower", "Total Move Count|"+iInGameCountList[(int)EStatCountItem.BLOCK]+"", 0);
					
				ProfileManager.SetTrackerValue(EProfileTrackers.COLLAPSED_TOWER, ProfileManager.GetTrackerValue(EProfileTrackers.COLLAPSED_TOWER) + 1);
				
				// The milestone events match exact totals (1 to 5, 10, 25 and 50), so every other
				// count logs nothing.
				int iCollapseCount = ProfileManager.GetTrackerValue(EProfileTrackers.COLLAPSED_TOWER);
				if(iCollapseCount == 1) MetricLog("Collapsed 1 Tower","Mode|"+sStateGameModeText, 0);
				else if(iCollapseCount == 2) MetricLog("Collapsed 2 Towers","Mode|"+sStateGameModeText, 0);
				else if(iCollapseCount == 3) MetricLog("Collapsed 3 Towers","Mode|"+sStateGameModeText, 0);
				else if(iCollapseCount == 4) MetricLog("Collapsed 4 Towers","Mode|"+sStateGameModeText, 0);
				else if(iCollapseCount == 5) MetricLog("Collapsed 5 Towers","Mode|"+sStateGameModeText, 0);
				else if(iCollapseCount == 10) MetricLog("Collapsed 10 Towers","Mode|"+sStateGameModeText, 0);
				else if(iCollapseCount == 25) MetricLog("Collapsed 25 Towers","Mode|"+sStateGameModeText, 0);
				else if(iCollapseCount == 50) MetricLog("Collapsed 50 Towers","Mode|"+sStateGameModeText, 0);
				
				if(ProfileManager.GetAchievementProgress(EProfileAchievement.LUMBERJACK) != 1)
					if(ProfileManager.GetTrackerValue(EProfileTrackers.COLLAPSED_TOWER) >= 15)
						TriggerGotAchievement(EProfileAchievement.LUMBERJACK);
				
				// Same sum as iMatchesCount. It is the trigger for the third path to the
				// environment unlock.
				int iTotalGamesPlayedCount = ProfileManager.GetTrackerValue(EProfileTrackers.PLAYED_CLASSIC) + ProfileManager.GetTrackerValue(EProfileTrackers.PLAYED_ARCADE) + ProfileManager.GetTrackerValue(EProfileTrackers.PLAYED_PNP);
				
				if(iTotalGamesPlayedCount >= 10 && !ProfileManager.IsItemUnlocked((int)EProfileUnlockable.ENVIRONMENT_B))
				{
					ProfileManager.SetItemUnlocked((int)EProfileUnlockable.ENVIRONMENT_B, true);
					tTaskMgrScript.SetRecentlyUnlockedItem(EProfileUnlockable.ENVIRONMENT_B);
					AudioManager.Play(AudioTag.SOUNDFX, (int)EAudioGameFX.WELL_DONE, 1, 1, false);
					
					AchievementPopup.CreateNewCustom((int)EProfileUnlockable.ENVIRONMENT_B);
				}
				
				break;
				}
				
				case EStatItem.WIN_MULTIPLAYER_GAME:
				{
				// PLAYED_MULTI rises on both wins and losses, so MIND_OVER_MATTER counts finished
				// online games whatever their result.
				ProfileManager.SetTrackerValue(EProfileTrackers.PLAYED_MULTI, ProfileManager.GetTrackerValue(EProfileTrackers.PLAYED_MULTI) + 1);
				
				if(ProfileManager.GetAchievementProgress(EProfileAchievement.MIND_OVER_MATTER) != 1)
					if(ProfileManager.GetTrackerValue(EProfileTrackers.PLAYED_MULTI) >= 10)
						TriggerGotAchievement(EProfileAchievement.MIND_OVER_MATTER);
					
				ProfileManager.SetTrackerValue(EProfileTrackers.ONLINE_WINS, ProfileManager.GetTrackerValue(EProfileTrackers.ONLINE_WINS) + 1);
				
				// A positive streak counts wins and a negative one counts losses. A win after
				// losses resets it to 0 before adding, so -3 becomes 0 and then 1.
				if(ProfileManager.GetTrackerValue(EProfileTrackers.ONLINE_STREAK) < 0)
					ProfileManager.SetTrackerValue(EProfileTrackers.ONLINE_STREAK, 0);
				
				ProfileManager.SetTrackerValue(EProfileTrackers.ONLINE_STREAK, ProfileManager.GetTrackerValue(EProfileTrackers.ONLINE_STREAK) + 1);
				
				// Wins against a known friend are recorded per friend. FUN_FOR_ALL needs at least
				// 5 recorded games against that one friend, won or lost.
				if(ProfileManager.HaveFriendID(tOnlineMgrScript.userOnlineGames.m_currentGameOpponentID))
				{
					ProfileManager.RecordWinAgainstFriendID(tOnlineMgrScript.userOnlineGames.m_currentGameOpponentID);
					
					if(ProfileManager.GetAchievementProgress(EProfileAchievement.FUN_FOR_ALL) != 1)
						if((ProfileManager.GetRecordedWinsAgainstFriendID(tOnlineMgrScript.userOnlineGames.m_currentGameOpponentID) + ProfileManager.GetRecordedLossesAgainstFriendID(tOnlineMgrScript.userOnlineGames.m_currentGameOpponentID)) >= 5)
							TriggerGotAchievement(EProfileAchievement.FUN_FOR_ALL);
				}
				
				if(ProfileManager.GetTrackerValue(EProfileTrackers.ONLINE_STREAK) >= 5)
					if(ProfileManager.GetAchievementProgress(EProfileAchievement.UNBEATABLE) != 1)
						TriggerGotAchievement(EProfileAchievement.UNBEATABLE);
					
				// Awarded on the first win online.
				if(ProfileManager.GetAchievementProgress(EProfileAchievement.BRAGGING_RIGHTS) != 1)
						TriggerGotAchievement(EProfileAchievement.BRAGGING_RIGHTS);
				
				break;
				}
				
				case EStatItem.LOSE_MULTIPLAYER_GAME:
				{
				ProfileManager.SetTrackerValue(EProfileTrackers.PLAYED_MULTI, ProfileManager.GetTrackerValue(EProfileTrackers.PLAYED_MULTI) + 1);
				
				if(ProfileManager.GetAchievementProgress(EProfileAchievement.MIND_OVER_MATTER) != 1)
					if(ProfileManager.GetTrackerValue(EProfileTrackers.PLAYED_MULTI) >= 10)
						TriggerGotAchievement(EProfileAchievement.MIND_OVER_MATTER);
				
				ProfileManager.SetTrackerValue(EProfileTrackers.ONLINE_LOSSES, ProfileManager.GetTrackerValue(EProfileTrackers.ONLINE_LOSSES) + 1);
					
				// A loss after wins resets the streak to 0 before subtracting, so 4 becomes 0 and
				// then -1.
				if(ProfileManager.GetTrackerValue(EProfileTrackers.ONLINE_STREAK) > 0)
						ProfileManager.SetTrackerValue(EProfileTrackers.ONLINE_STREAK, 0);
					
				ProfileManager.SetTrackerValue(EProfileTrackers.ONLINE_STREAK, ProfileManager.GetTrackerValue(EProfileTrackers.ONLINE_STREAK) - 1);
				
				if(ProfileManager.HaveFriendID(tOnlineMgrScript.userOnlineGames.m_currentGameOpponentID))
				{
					ProfileManager.RecordLossAgainstFriendID(tOnlineMgrScript.userOnlineGames.m_currentGameOpponentID);
					if(ProfileManager.GetAchievementProgress(EProfileAchievement.FUN_FOR_ALL) != 1)
						if((ProfileManager.GetRecordedWinsAgainstFriendID(tOnlineMgrScript.userOnlineGames.m_currentGameOpponentID) + ProfileManager.GetRecordedLossesAgainstFriendID(tOnlineMgrScript.userOnlineGames.m_currentGameOpponentID)) >= 5)
							TriggerGotAchievement(EProfileAchievement.FUN_FOR_ALL);
				}
				
				break;
			}
			
			case EStatItem.RESIGN_MULTIPLAYER_GAME:
				{
				// The opponent is taken from the game id passed in iValue, not from the current
				// game. A resignation counts as a loss and moves the streak negative, but it does
				// not change PLAYED_MULTI or check FUN_FOR_ALL.
				int iOpponentFriendID = tOnlineMgrScript.GetOpponentIDFromGameID(iValue);
				
				MetricLog("Resign a Multiplayer Game", null, 0);
				
				ProfileManager.SetTrackerValue(EProfileTrackers.ONLINE_LOSSES, ProfileManager.GetTrackerValue(EProfileTrackers.ONLINE_LOSSES) + 1);
					
				if(ProfileManager.GetTrackerValue(EProfileTrackers.ONLINE_STREAK) > 0)
						ProfileManager.SetTrackerValue(EProfileTrackers.ONLINE_STREAK, 0);
					
				ProfileManager.SetTrackerValue(EProfileTrackers.ONLINE_STREAK, ProfileManager.GetTrackerValue(EProfileTrackers.ONLINE_STREAK) - 1);
				
				if(ProfileManager.HaveFriendID(iOpponentFriendID))
					ProfileManager.RecordLossAgainstFriendID(iOpponentFriendID);
				
				break;
			}
			
			case EStatItem.GOT_LOCAL_LEADERBOARD_ENTRY:
				{
				// Scans every leaderboard entry. bScore is set when any classic entry differs from
				// its default in score or time, and bTime when any arcade entry's score differs.
				// RECORD_BREAKER needs both flags.
				if(ProfileManager.GetAchievementProgress(EProfileAchievement.RECORD_BREAKER) != 1)
				{
					int i;
					bool bScore = false;
					bool bTime = false;
					
					for(i = 0; i < ProfileManager.GetLocalLeaderboardEntryCount(); i++)
					{
						if(!bScore)
						{
							if(ProfileManager.GetLocalLeaderboardItemScore(EProfileLeaderboard.CLASSIC, i) != 
								ProfileManager.GetDefaultLocalLeaderboardEntryScore(EProfileLeaderboard.CLASSIC, i) || 
								ProfileManager.GetLocalLeaderboardItemTime(EProfileLeaderboard.CLASSIC, i) != 
								ProfileManager.GetDefaultLocalLeaderboardEntryTime(EProfileLeaderboard.CLASSIC, i))
									bScore = true;
						}
						
						if(!bTime)
						{
							if(ProfileManager.GetLocalLeaderboardItemScore(EProfileLeaderboard.ARCADE, i) != 
								ProfileManager.GetDefaultLocalLeaderboardEntryScore(EProfileLeaderboard.ARCADE, i))
									bTime = true;
						}
					}
					
					if(bScore)
					{
						if(bTime)
						{
							TriggerGotAchievement(EProfileAchievement.RECORD_BREAKER);
						}
					}
				}
				
				// Checks only the top entry (index 0) of each board. It requires a non-default
				// classic entry and a non-default arcade score.
				if(ProfileManager.GetAchievementProgress(EProfileAchievement.VICTORIOUS) != 1)
				{
					if(ProfileManager.GetLocalLeaderboardItemScore(EProfileLeaderboard.CLASSIC, 0) != 
						ProfileManager.GetDefaultLocalLeaderboardEntryScore(EProfileLeaderboard.CLASSIC, 0) || 
						ProfileManager.GetLocalLeaderboardItemTime(EProfileLeaderboard.CLASSIC, 0) != 
						ProfileManager.GetDefaultLocalLeaderboardEntryTime(EProfileLeaderboard.CLASSIC, 0))
							if(ProfileManager.GetLocalLeaderboardItemScore(EProfileLeaderboard.ARCADE, 0) != 
								ProfileManager.GetDefaultLocalLeaderboardEntryScore(EProfileLeaderboard.ARCADE, 0))
									TriggerGotAchievement(EProfileAchievement.VICTORIOUS);
				}
				
				break;
			}
				
			case EStatItem.SEND_MESSAGE:
				{
				// Both message cases log the same event and differ only in the "Type|" parameter.
				MetricLog("Sent Message", "Type|Text", 0);
				break;
				}
				
			case EStatItem.SEND_SMILEY:
				{
				MetricLog("Sent Message", "Type|Smiley", 0);
				break;
				}
			}
	}
	
	/// <summary>
	/// Flips the write slot and clears it with -1, so the slot just filled becomes the previous
	/// frame. Does nothing before Setup.
	/// </summary>
	public static void StartNewStatFrame()
	{
		if(aFrameEvents != null)
		{
			int i;
			
			iEventRecordFrame = 1 - iEventRecordFrame;
			for(i = 0; i < iMaxEventsPerFrame; i++)
				aFrameEvents[iEventRecordFrame].iEvents[i] = -1;
		}
	}
	
	/// <summary>
	/// With bPrevFrame set, it reads the slot not being written. It indexes aFrameEvents directly,
	/// so Setup must have run first.
	/// </summary>
	public static bool StatOccurredOnFrame(EStatItem eStat, bool bPrevFrame)
	{
		int i;
		int iFrameToCheck;
		int iStat;
		
		iStat = (int)eStat;
		if(bPrevFrame)
			iFrameToCheck = 1 - iEventRecordFrame;
		else
			iFrameToCheck = iEventRecordFrame;
		
		for(i = 0; i < iMaxEventsPerFrame; i++)
			if(aFrameEvents[iFrameToCheck].iEvents[i] == iStat)
				return true;
		
		return false;
	}
	
	/// <summary>
	/// Stores the stat in the first free entry (-1) of the current slot. The same stat logged twice
	/// takes two entries, and once all 7 are used the stat is not recorded.
	/// </summary>
	static void AddStatToFrameEvents(EStatItem eStat)
	{
		if(aFrameEvents != null)
		{
			int i;
			int iStat;
			iStat = (int)eStat;
			for(i = 0; i < iMaxEventsPerFrame; i++)
			{
				if(aFrameEvents[iEventRecordFrame].iEvents[i] == -1)
				{
					aFrameEvents[iEventRecordFrame].iEvents[i] = iStat;
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// New int arrays start at 0 rather than the -1 free marker, so nothing is recorded into a slot
	/// until StartNewStatFrame or ResetGameCountStatsForNewGame has cleared it. Calling Setup again
	/// discards both slots.
	/// </summary>
	public static void Setup()
	{
		aFrameEvents = new TFrameEvents[2];
		aFrameEvents[0] = new TFrameEvents();
		aFrameEvents[1] = new TFrameEvents();
		aFrameEvents[0].iEvents = new int[iMaxEventsPerFrame];
		aFrameEvents[1].iEvents = new int[iMaxEventsPerFrame];
	}

	/// <summary>
	/// Allocates only when the array is null, sized to EStatCountItem.COUNT. The array is kept
	/// until FreeInGame.
	/// </summary>
	public static void SetupInGame()
	{
		if(iInGameCountList == null)
			iInGameCountList = new int[(int)EStatCountItem.COUNT];
	}
	
	/// <summary>
	/// After this, GetCurrentGameStatCount and the COLLAPSED_TOWER move count need a new
	/// STARTED_GAME before they can read the counters.
	/// </summary>
	public static void FreeInGame()
	{
		if(iInGameCountList != null)
			iInGameCountList = null;
	}
}
