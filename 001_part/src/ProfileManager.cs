/*
 * Holds the whole player profile in static fields: settings and flags, coins, boost levels,
 * trackers, badge progress, unlockables, two or more local high-score tables with personal and
 * weekly bests, and win records per friend. Each public accessor first calls Load, which sets
 * every field to its default once and then overlays whatever the saved file holds. Save writes the
 * same fields back in exactly the order Read expects. SubmitScore ties the parts together: it
 * updates a table and its bests, restarts the notice timers, and can pass the score on to the
 * leaderboard host and the phone's game network.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// The player's saved profile. It is read from Profile.dat in the persistent data folder on first use
/// and written only by SaveForExit and RequestFlush.
/// </summary>
public static class ProfileManager
{
	/// <summary>
	/// What HaveFriendID returns: true when the friend is held, and equal to -1 (as the friends list
	/// tests it through RuntimeServices.EqualityOperator) when not.
	/// </summary>
	public struct FriendIndex
	{
		/// <summary>
		/// Position in the friends list as FindFriend returns it, or -1 when the friend is absent.
		/// </summary>
		public int index;
		public static implicit operator bool(FriendIndex f) { return f.index >= 0; }
		public override bool Equals(object o) { return o is int ? (int)o == index : o is FriendIndex && ((FriendIndex)o).index == index; }
		public override int GetHashCode() { return index; }
	}

	/// <summary>
	/// One high-score row; time is a float that the default rows fill in minutes.
	/// </summary>
	class ScoreEntry
	{
		public string name;
		public int score;
		public float time;
	}

	/// <summary>
	/// Results against one friend; streak is signed, as GetRecordedStreakAgainstFriendID describes.
	/// </summary>
	class FriendRecord
	{
		public int id;
		public int wins;
		public int losses;
		public int streak;
	}

	/// <summary>
	/// Every table is padded by Load to this many rows, and the code indexes rows 0 to 9 on that
	/// basis.
	/// </summary>
	const int LOCAL_ENTRIES = 10;
	/// <summary>
	/// Number of boost slots, indexed from zero by GetPowerupLevel.
	/// </summary>
	const int BOOSTS = 4;
	/// <summary>
	/// Seconds, since UpdateNotificationTimers subtracts Time.deltaTime from timers started at this
	/// value.
	/// </summary>
	const float NOTIFICATION_TIME = 60f;
	const string FILE_NAME = "Profile.dat";
	/// <summary>
	/// Read ignores a file whose first int differs from this, so all fields keep their defaults.
	/// </summary>
	const int FILE_VERSION = 1;
	/// <summary>
	/// Handed out by GetSecretKey and appended to the text that PostScore hashes.
	/// </summary>
	const string SECRET_KEY = "local-secret";

	/// <summary>
	/// Being non-null also marks the profile as loaded, so Load does its work only once.
	/// </summary>
	static string loadedFrom;
	static int[] trackers;
	static int[] achievements;
	static int[] boosts;
	static bool[] unlocked;
	static int currency;
	static float sfxVolume, musicVolume;
	static int defaultEnvironment;
	static bool useGyro, gyroUsed, reportStats, reportOnlineScores, showTutorial, completedTutorial, hasRunBefore,
		seenCautionLink, usedOnline, emailMessageDisplayed, remindedAboutRematch;
	static string onlineName, onlineEmail;
	/// <summary>
	/// One list per EProfileLeaderboard value, with best, weekBest and weekOfBest indexed the same
	/// way.
	/// </summary>
	static List<ScoreEntry>[] tables;
	static ScoreEntry[] best;
	static ScoreEntry[] weekBest;
	/// <summary>
	/// Holds the Week() value, year times 100 plus week, for the run that set weekBest.
	/// </summary>
	static int[] weekOfBest;
	static List<FriendRecord> friends;
	/// <summary>
	/// Load resets these, and Save never writes them, so notices do not outlast a session.
	/// </summary>
	static bool recentHighScore, recentAchievement;
	static float highScoreTimer, achievementTimer;

	/// <summary>
	/// Indexed by EProfileAchievement, and also the source of the texture names built by
	/// GetAchievementResourceName.
	/// </summary>
	static readonly string[] badgeNames = {
		"Lumberjack", "Carpenter", "Master Craftsman", "Speed Freak", "Style Over Substance", "Adrenaline Junkie", "High Flyer",
		"Big Hitter", "Unbeatable", "Demolition Man", "Architect", "Endangered Species", "Nerves of Steel", "Practice Makes Perfect",
		"Action Hero", "Mind Over Matter", "Bragging Rights", "Blogger", "House Proud", "New Kid on the Block", "Record Breaker",
		"Fun for All", "RSVP", "Rafiki", "Victorious", "Friends in High Places", "Undermined", "He's on Fire" };

	// How to earn each badge (as StatLog awards it), said as a goal and as a deed.
	static readonly string[,] badgeTexts = {
		{ "Collapse the tower 15 times.", "You collapsed the tower 15 times." },
		{ "Reach a height of 21 in a classic game.", "You reached a height of 21 in a classic game." },
		{ "Reach a height of 24 in a classic game.", "You reached a height of 24 in a classic game." },
		{ null, null },
		{ "Leave 5 layers standing on just their centre block in a classic game.", "You left 5 layers standing on just their centre block." },
		{ "Score 100,000 points in an arcade game.", "You scored 100,000 points in an arcade game." },
		{ "Reach a height of 31 in a classic game.", "You reached a height of 31 in a classic game." },
		{ "Score 10,000 points in an arcade game.", "You scored 10,000 points in an arcade game." },
		{ "Win 5 online games in a row.", "You won 5 online games in a row." },
		{ "Score 40,000 points in an arcade game.", "You scored 40,000 points in an arcade game." },
		{ "Reach a height of 41 in a classic game.", "You reached a height of 41 in a classic game." },
		{ null, null },
		{ "Reach a height of 22 in an online game.", "You reached a height of 22 in an online game." },
		{ "Play 50 classic games.", "You played 50 classic games." },
		{ "Play 50 arcade games.", "You played 50 arcade games." },
		{ "Finish 10 online games.", "You finished 10 online games." },
		{ "Win an online game.", "You won an online game." },
		{ "Post a score to Facebook.", "You posted a score to Facebook." },
		{ "Keep a game going for 10 minutes.", "You kept a game going for 10 minutes." },
		{ null, null },
		{ "Get your own scores onto both local high-score tables.", "You got your own scores onto both local high-score tables." },
		{ "Play 5 online games against the same friend.", "You played 5 online games against the same friend." },
		{ "Invite 5 players.", "You invited 5 players." },
		{ null, null },
		{ "Take the top place on both local high-score tables.", "You took the top place on both local high-score tables." },
		{ "Have 5 friends on your friends list.", "You have 5 friends on your friends list." },
		{ "Leave 10 layers standing on just their centre block in a classic game.", "You left 10 layers standing on just their centre block." },
		{ "Match the colours of 3 layers in an arcade game.", "You matched the colours of 3 layers in an arcade game." } };

	static void Load()
	{
		// loadedFrom is set before the file is read, so a read that throws is not tried again on
		// later calls.
		if (loadedFrom != null)
			return;
		string path = GetPersistentPath();
		loadedFrom = path;
		trackers = new int[(int)EProfileTrackers.TRACKER_MAX];
		achievements = new int[(int)EProfileAchievement.ACHIEVEMENT_MAX];
		boosts = new int[BOOSTS];
		unlocked = new bool[(int)EProfileUnlockable.MAX_UNLOCKABLES];
		currency = 0;
		// Defaults come first, so a missing, older-version or short file leaves the remaining
		// fields at these values.
		sfxVolume = musicVolume = 100;
		defaultEnvironment = 0;
		useGyro = gyroUsed = showTutorial = completedTutorial = hasRunBefore = seenCautionLink = usedOnline = false;
		emailMessageDisplayed = remindedAboutRematch = recentHighScore = recentAchievement = false;
		reportStats = reportOnlineScores = true;
		onlineName = onlineEmail = string.Empty;
		tables = new List<ScoreEntry>[(int)EProfileLeaderboard.MAX_LEADERBOARDS];
		best = new ScoreEntry[tables.Length];
		weekBest = new ScoreEntry[tables.Length];
		weekOfBest = new int[tables.Length];
		for (int b = 0; b < tables.Length; b++)
		{
			tables[b] = new List<ScoreEntry>();
			best[b] = NewEntry(string.Empty, 0, 0);
			weekBest[b] = NewEntry(string.Empty, 0, 0);
		}
		friends = new List<FriendRecord>();
		highScoreTimer = achievementTimer = 0;
		if (File.Exists(path + FILE_NAME))
		{
			try
			{
				using (BinaryReader r = new BinaryReader(File.OpenRead(path + FILE_NAME)))
					Read(r);
			}
			catch (Exception e)
			{
				// Fields read before the failure keep their values, and the rest keep the defaults
				// set above.
				Debug.Log("ProfileManager: profile unreadable, partly loaded: " + e.Message);
			}
		}
		// Tops each table up to ten rows with default rows at the missing positions. For example,
		// a classic table that loaded 3 rows gets defaults for indices 3 to 9, scoring 21 down to
		// 3.
		for (int b = 0; b < tables.Length; b++)
			while (tables[b].Count < LOCAL_ENTRIES)
				tables[b].Add(DefaultEntry((EProfileLeaderboard)b, tables[b].Count));
	}

	static void Read(BinaryReader r)
	{
		// Nothing is read when the version differs, and the caller then pads the tables as if no
		// file existed.
		if (r.ReadInt32() != FILE_VERSION)
			return;
		ReadInts(r, trackers);
		ReadInts(r, achievements);
		ReadInts(r, boosts);
		// The stored count may differ from the array length. Every stored value is still read so
		// the stream stays aligned, and values past the end are dropped.
		int n = r.ReadInt32();
		for (int i = 0; i < n; i++)
		{
			bool v = r.ReadBoolean();
			if (i < unlocked.Length) unlocked[i] = v;
		}
		currency = r.ReadInt32();
		sfxVolume = r.ReadSingle();
		musicVolume = r.ReadSingle();
		defaultEnvironment = r.ReadInt32();
		useGyro = r.ReadBoolean(); gyroUsed = r.ReadBoolean(); reportStats = r.ReadBoolean(); reportOnlineScores = r.ReadBoolean();
		showTutorial = r.ReadBoolean(); completedTutorial = r.ReadBoolean(); hasRunBefore = r.ReadBoolean(); seenCautionLink = r.ReadBoolean();
		usedOnline = r.ReadBoolean(); emailMessageDisplayed = r.ReadBoolean(); remindedAboutRematch = r.ReadBoolean();
		onlineName = r.ReadString();
		onlineEmail = r.ReadString();
		n = r.ReadInt32();
		for (int b = 0; b < n; b++)
		{
			int count = r.ReadInt32();
			// Boards beyond the current enum range are read into a throwaway list so the later
			// fields still line up.
			List<ScoreEntry> table = b < tables.Length ? tables[b] : new List<ScoreEntry>();
			for (int i = 0; i < count; i++)
				table.Add(ReadEntry(r));
			// The best and weekly entries are read for every stored board, even when they are
			// discarded.
			ScoreEntry bestEntry = ReadEntry(r), weekEntry = ReadEntry(r);
			int week = r.ReadInt32();
			if (b < tables.Length) { best[b] = bestEntry; weekBest[b] = weekEntry; weekOfBest[b] = week; }
		}
		n = r.ReadInt32();
		for (int i = 0; i < n; i++)
		{
			FriendRecord f = new FriendRecord();
			f.id = r.ReadInt32(); f.wins = r.ReadInt32(); f.losses = r.ReadInt32(); f.streak = r.ReadInt32();
			friends.Add(f);
		}
	}

	/// <summary>
	/// Reads a count and then that many ints, keeping only those that fit into the array. Slots the
	/// file does not cover keep their defaults.
	/// </summary>
	static void ReadInts(BinaryReader r, int[] into)
	{
		int n = r.ReadInt32();
		for (int i = 0; i < n; i++)
		{
			int v = r.ReadInt32();
			if (i < into.Length) into[i] = v;
		}
	}

	static ScoreEntry ReadEntry(BinaryReader r)
	{
		// C# evaluates arguments left to right, so this reads the name, the score and then the
		// time, matching WriteEntry.
		return NewEntry(r.ReadString(), r.ReadInt32(), r.ReadSingle());
	}

	static ScoreEntry NewEntry(string name, int score, float time)
	{
		ScoreEntry e = new ScoreEntry();
		e.name = name; e.score = score; e.time = time;
		return e;
	}

	static void WriteInts(BinaryWriter w, int[] values)
	{
		// The length is written first so that ReadInts can cope with arrays that change size.
		w.Write(values.Length);
		foreach (int v in values) w.Write(v);
	}

	static void WriteEntry(BinaryWriter w, ScoreEntry e)
	{
		w.Write(e.name); w.Write(e.score); w.Write(e.time);
	}

	static void Save()
	{
		// Load runs first so that a save made before any other access writes defaults, not null
		// arrays.
		Load();
		Directory.CreateDirectory(loadedFrom);
		string file = loadedFrom + FILE_NAME;
		// Writing to a separate file and copying it over the real one afterwards means a write
		// that throws part way leaves the old profile in place.
		using (BinaryWriter w = new BinaryWriter(File.Create(file + ".tmp")))
		{
			w.Write(FILE_VERSION);
			WriteInts(w, trackers);
			WriteInts(w, achievements);
			WriteInts(w, boosts);
			w.Write(unlocked.Length);
			foreach (bool v in unlocked) w.Write(v);
			w.Write(currency); w.Write(sfxVolume); w.Write(musicVolume); w.Write(defaultEnvironment);
			// The flags must stay in the same order as the three lines in Read that read them.
			foreach (bool v in new bool[] { useGyro, gyroUsed, reportStats, reportOnlineScores, showTutorial, completedTutorial, hasRunBefore,
				seenCautionLink, usedOnline, emailMessageDisplayed, remindedAboutRematch })
				w.Write(v);
			// BinaryWriter throws on a null string, which is why the setters replace null with an
			// empty string.
			w.Write(onlineName);
			w.Write(onlineEmail);
			w.Write(tables.Length);
			for (int b = 0; b < tables.Length; b++)
			{
				w.Write(tables[b].Count);
				foreach (ScoreEntry e in tables[b]) WriteEntry(w, e);
				WriteEntry(w, best[b]); WriteEntry(w, weekBest[b]); w.Write(weekOfBest[b]);
			}
			w.Write(friends.Count);
			foreach (FriendRecord f in friends) { w.Write(f.id); w.Write(f.wins); w.Write(f.losses); w.Write(f.streak); }
		}
		File.Copy(file + ".tmp", file, true);
		File.Delete(file + ".tmp");
	}

	public static string GetPersistentPath()
	{
		// The trailing slash lets callers append FILE_NAME directly.
		return Application.persistentDataPath + "/";
	}

	public static void SaveForExit() { Save(); }

	public static void RequestFlush() { Save(); }

	public static string GetSecretKey() { return SECRET_KEY; }

	// ---- preferences and flags

	public static float GetPrefSFXVolume() { Load(); return sfxVolume; }
	public static void SetPrefSFXVolume(float volume) { Load(); sfxVolume = volume; }
	public static float GetPrefAudioVolume() { Load(); return musicVolume; }
	public static void SetPrefAudioVolume(float volume) { Load(); musicVolume = volume; }
	public static int GetPrefDefaultEnvironment() { Load(); return defaultEnvironment; }
	public static bool GetUseGyroCamera() { Load(); return useGyro; }
	public static void SetUseGyroCamera(bool use) { Load(); useGyro = use; }
	public static bool GetGyroCameraUsed() { Load(); return gyroUsed; }
	public static void SetGyroCameraUsed(bool used) { Load(); gyroUsed = used; }
	public static bool GetReportStats() { Load(); return reportStats; }
	public static void SetReportStats(bool flag) { Load(); reportStats = flag; }
	public static bool GetReportOnlineScores() { Load(); return reportOnlineScores; }
	public static void SetReportOnlineScores(bool flag) { Load(); reportOnlineScores = flag; }
	public static void SetShowTutorial(bool flag) { Load(); showTutorial = flag; }
	public static bool GetCompletedTutorial() { Load(); return completedTutorial; }
	public static void SetCompletedTutorial(bool flag) { Load(); completedTutorial = flag; }
	public static bool GetSeenCautionLink() { Load(); return seenCautionLink; }
	public static void SetSeenCautionLink(bool flag) { Load(); seenCautionLink = flag; }
	public static bool GetHasRunFennoroBefore() { Load(); return hasRunBefore; }
	public static void SetHasRunFennoroBefore(bool flag) { Load(); hasRunBefore = flag; }
	public static bool GetUsedOnline() { Load(); return usedOnline; }
	public static void SetUsedOnline(bool flag) { Load(); usedOnline = flag; }
	public static bool GetEmailMessageDisplayed() { Load(); return emailMessageDisplayed; }
	public static void SetEmailMessageDisplayed(bool flag) { Load(); emailMessageDisplayed = flag; }
	public static bool GetRemindedAboutRematch() { Load(); return remindedAboutRematch; }
	public static void SetRemindedAboutRematch(bool flag) { Load(); remindedAboutRematch = flag; }

	// ---- coins, boosts, trackers, unlockables

	public static int GetCurrency() { Load(); return currency; }
	public static void SetCurrency(int coins) { Load(); currency = coins; }

	/// <summary>The slot is zero-based: (int)EPowerUp.X - 1.</summary>
	public static int GetPowerupLevel(int powerup) { Load(); return boosts[powerup]; }
	public static void SetPowerupLevel(int powerup, int level) { Load(); boosts[powerup] = level; }

	public static int GetTrackerValue(EProfileTrackers tracker) { Load(); return trackers[(int)tracker]; }
	public static void SetTrackerValue(EProfileTrackers tracker, int value) { Load(); trackers[(int)tracker] = value; }

	public static bool IsItemUnlocked(int itemID) { Load(); return itemID >= 0 && itemID < unlocked.Length && unlocked[itemID]; }
	public static void SetItemUnlocked(int itemID, bool isUnlocked) { Load(); if (itemID >= 0 && itemID < unlocked.Length) unlocked[itemID] = isUnlocked; }

	// ---- achievements

	public static int GetAchievementProgress(EProfileAchievement id) { Load(); return achievements[(int)id]; }
	public static void SetAchievementProgress(EProfileAchievement id, int progress)
	{
		Load();
		achievements[(int)id] = progress;
		// The badge is submitted only when the network is supported and the player is signed in,
		// and progress is always stored locally.
		if (OnGameNetwork())
			GCLibPlugin.GCLib_SubmitAchievement((int)id, progress * 100f);	// progress 1 = earned; the game network counts percent
	}

	/// <summary>The phone's game network is there and the player is signed in (badges and boards share the registration order).</summary>
	static bool OnGameNetwork()
	{
		return GCLibPlugin.GCLib_CheckSupported() != 0 && GCLibPlugin.GCLib_IsAuthenticated() != 0;
	}

	public static string GetAchievementTitle(EProfileAchievement id)
	{
		// Reads only the static table, so it needs no Load.
		return badgeNames[(int)id];
	}

	public static string GetAchievementDescription(EProfileAchievement id, bool acquired)
	{
		// Column 1 is the deed text for an earned badge, and column 0 is the goal. Rows holding
		// null fall back to the fixed message below.
		string text = badgeTexts[(int)id, acquired ? 1 : 0];
		return text != null ? text : "This badge cannot be earned yet.";
	}

	public static string GetAchievementResourceName(EProfileAchievement id)
	{
		// Removes spaces and apostrophes, so "He's on Fire" becomes
		// Textures/Achievements/HesonFire.
		return "Textures/Achievements/" + badgeNames[(int)id].Replace(" ", string.Empty).Replace("'", string.Empty);
	}

	// ---- notices

	public static bool RecentlyGotHighScore() { Load(); return recentHighScore; }
	public static bool RecentlyGotAchievement() { Load(); return recentAchievement; }
	public static void ClearRecentlyGotHighScore() { Load(); recentHighScore = false; }
	public static void ClearRecentlyGotAchievement() { Load(); recentAchievement = false; }
	public static float GetRecentHighScoreNotificationTime() { Load(); return highScoreTimer; }
	public static float GetRecentAchievementNotificationTime() { Load(); return achievementTimer; }

	/// <summary>
	/// Either notice restarts both timers: the menus stop the pulse once either timer has run out.
	/// </summary>
	public static void SetRecentlyGotAchievement(bool flag)
	{
		Load();
		recentAchievement = flag;
		// Clearing the flag leaves the timers running.
		if (flag)
			highScoreTimer = achievementTimer = NOTIFICATION_TIME;
	}

	public static void UpdateNotificationTimers()
	{
		Load();
		// Called once per frame, this counts both timers down by the frame time and stops them at
		// zero.
		highScoreTimer = Mathf.Max(0, highScoreTimer - Time.deltaTime);
		achievementTimer = Mathf.Max(0, achievementTimer - Time.deltaTime);
	}

	// ---- online account

	public static string GetOnlineUserName() { Load(); return onlineName; }
	/// <summary>
	/// Null is stored as empty so that Save can write it.
	/// </summary>
	public static void SetOnlineUserName(string name) { Load(); onlineName = name != null ? name : string.Empty; }
	public static string GetOnlineEmail() { Load(); return onlineEmail; }
	public static void SetOnlineEmail(string email) { Load(); onlineEmail = email != null ? email : string.Empty; }

	/// <summary>The stored name without the Game Center "gc_" marker.</summary>
	public static string GetOnlineUserName_Display()
	{
		Load();
		// The comparison is ordinal, so "gc_abc" gives "abc" and any other name is returned
		// unchanged.
		return onlineName.StartsWith("gc_", StringComparison.Ordinal) ? onlineName.Substring(3) : onlineName;
	}

	/// <summary>True for a non-empty string made of spaces only.</summary>
	public static bool ContainsOnlySpaces(string s)
	{
		// Only the space character is trimmed: "   " gives true, while "" and "\t" give false.
		return !string.IsNullOrEmpty(s) && s.Trim(' ').Length == 0;
	}

	/// <summary>Keeps letters, digits, '_', '-' and '.'; spaces and every other character go.</summary>
	public static string SanitiseOnlineUserName(string name)
	{
		// For example, "Jo hn!_1.x" becomes "John_1.x".
		return Keep(name, "_-.");
	}

	/// <summary>Keeps the characters an e-mail address is written with; spaces and the rest go.</summary>
	public static string SanitiseOnlineEmail(string email)
	{
		return Keep(email, "@._-+");
	}

	/// <summary>
	/// The c &lt; 128 test keeps only ASCII letters and digits, so "é" is dropped even though
	/// char.IsLetterOrDigit accepts it. Null or empty input gives an empty string.
	/// </summary>
	static string Keep(string s, string extra)
	{
		if (string.IsNullOrEmpty(s))
			return string.Empty;
		System.Text.StringBuilder sb = new System.Text.StringBuilder(s.Length);
		foreach (char c in s)
			if ((c < 128 && char.IsLetterOrDigit(c)) || extra.IndexOf(c) >= 0)
				sb.Append(c);
		return sb.ToString();
	}

	// ---- friends

	static int FindFriend(int friendID)
	{
		// Load happens here, so the friend accessors that go through FindFriend need not load for
		// themselves.
		Load();
		for (int i = 0; i < friends.Count; i++)
			if (friends[i].id == friendID)
				return i;
		return -1;
	}

	static FriendRecord Friend(int friendID)
	{
		int i = FindFriend(friendID);
		return i >= 0 ? friends[i] : null;
	}

	public static int GetFriendCount() { Load(); return friends.Count; }
	public static int GetFriendIDForIndex(int index) { Load(); return index >= 0 && index < friends.Count ? friends[index].id : -1; }
	public static FriendIndex HaveFriendID(int friendID) { FriendIndex f = new FriendIndex(); f.index = FindFriend(friendID); return f; }
	/// <summary>
	/// HaveFriendID loads the profile, and its implicit bool makes a friend already held a no-op,
	/// so ids stay unique.
	/// </summary>
	public static void AddFriend(int friendID) { if (HaveFriendID(friendID)) return; FriendRecord f = new FriendRecord(); f.id = friendID; friends.Add(f); }

	public static void RemoveFriend(int friendID)
	{
		Load();
		// Walking backwards keeps RemoveAt from shifting an unvisited entry into the current
		// index.
		for (int i = friends.Count - 1; i >= 0; i--)
			if (friends[i].id == friendID)
				friends.RemoveAt(i);
	}

	public static int GetRecordedWinsAgainstFriendID(int friendID) { FriendRecord f = Friend(friendID); return f != null ? f.wins : 0; }
	public static int GetRecordedLossesAgainstFriendID(int friendID) { FriendRecord f = Friend(friendID); return f != null ? f.losses : 0; }

	/// <summary>Signed: consecutive wins count up from 1, consecutive losses down from -1.</summary>
	public static int GetRecordedStreakAgainstFriendID(int friendID) { FriendRecord f = Friend(friendID); return f != null ? f.streak : 0; }

	public static void RecordWinAgainstFriendID(int friendID)
	{
		FriendRecord f = Friend(friendID);
		// Results against ids not on the friends list are ignored.
		if (f == null) return;
		f.wins++;
		// A win extends a winning streak and otherwise restarts at 1. For example, streak 2
		// becomes 3, and streak -4 becomes 1.
		f.streak = f.streak > 0 ? f.streak + 1 : 1;
	}

	public static void RecordLossAgainstFriendID(int friendID)
	{
		FriendRecord f = Friend(friendID);
		if (f == null) return;
		f.losses++;
		// A loss extends a losing streak and otherwise restarts at -1. For example, streak -2
		// becomes -3, and streak 5 becomes -1.
		f.streak = f.streak < 0 ? f.streak - 1 : -1;
	}

	// ---- friend targets: the other players' entries in the local high-score table

	static ScoreEntry FriendTarget(EProfileLeaderboard board, int height)
	{
		Load();
		ScoreEntry above = null, top = null;
		// Relies on Load having padded every table to at least ten rows.
		for (int i = 0; i < LOCAL_ENTRIES; i++)
		{
			ScoreEntry e = tables[(int)board][i];
			// Default rows and rows whose name matches the personal best are skipped, leaving only
			// the other players' scores.
			if (IsDefault(board, i, e) || e.name == best[(int)board].name)
				continue;
			if (top == null || e.score > top.score) top = e;
			// Finds the lowest score above height, and top keeps the highest score as a fallback.
			// With scores 12, 18 and 25, height 15 picks 18, and height 30 has none above it, so
			// 25 is used.
			if (e.score > height && (above == null || e.score < above.score)) above = e;
		}
		return above != null ? above : top;
	}

	static bool IsDefault(EProfileLeaderboard board, int index, ScoreEntry e)
	{
		// Matches the row against all ten defaults on the board, not just the one at its own
		// position.
		for (int i = 0; i < LOCAL_ENTRIES; i++)
		{
			ScoreEntry d = DefaultEntry(board, i);
			if (e.name == d.name && e.score == d.score && e.time == d.time)
				return true;
		}
		return false;
	}

	/// <summary>
	/// Height 0 means any other player's row with a positive score is enough for a target to exist.
	/// </summary>
	public static bool HaveFriendTargetScores(EProfileLeaderboard board) { return FriendTarget(board, 0) != null; }
	public static int GetFriendTargetScore(EProfileLeaderboard board, int height) { ScoreEntry e = FriendTarget(board, height); return e != null ? e.score : 0; }
	public static string GetFriendTargetName(EProfileLeaderboard board, int height) { ScoreEntry e = FriendTarget(board, height); return e != null ? e.name : string.Empty; }

	// ---- local high scores

	public static int GetLocalLeaderboardEntryCount() { return LOCAL_ENTRIES; }
	public static string GetLocalLeaderboardItemName(EProfileLeaderboard board, int index) { Load(); return tables[(int)board][index].name; }
	public static int GetLocalLeaderboardItemScore(EProfileLeaderboard board, int index) { Load(); return tables[(int)board][index].score; }
	public static float GetLocalLeaderboardItemTime(EProfileLeaderboard board, int index) { Load(); return tables[(int)board][index].time; }

	static ScoreEntry DefaultEntry(EProfileLeaderboard board, int index)
	{
		return NewEntry("---", GetDefaultLocalLeaderboardEntryScore(board, index), GetDefaultLocalLeaderboardEntryTime(board, index));
	}

	/// <summary>Classic boards count layers (30 down to 3), arcade boards points (20,000 down to 2,000).</summary>
	public static int GetDefaultLocalLeaderboardEntryScore(EProfileLeaderboard board, int index)
	{
		// Classic index 0 gives 30 and index 9 gives 3; arcade index 0 gives 20000 and index 9
		// gives 2000.
		return board == EProfileLeaderboard.CLASSIC ? (LOCAL_ENTRIES - index) * 3 : (LOCAL_ENTRIES - index) * 2000;
	}

	/// <summary>Minutes: a quarter of a minute per classic layer; arcade entries carry no time.</summary>
	public static float GetDefaultLocalLeaderboardEntryTime(EProfileLeaderboard board, int index)
	{
		// Classic index 0 gives 30 × 0.25 = 7.5, and index 9 gives 0.75.
		return board == EProfileLeaderboard.CLASSIC ? GetDefaultLocalLeaderboardEntryScore(board, index) * 0.25f : 0;
	}

	public static string GetBestNameForLeaderboard(EProfileLeaderboard board) { Load(); return best[(int)board].name; }
	public static int GetBestScoreForLeaderboard(EProfileLeaderboard board) { Load(); return best[(int)board].score; }
	public static float GetBestTimeForLeaderboard(EProfileLeaderboard board) { Load(); return best[(int)board].time; }

	/// <summary>A higher score wins; an equal score wins with less time.</summary>
	static bool Beats(int score, float time, ScoreEntry e)
	{
		// A strict comparison, so an exact tie of score and time does not beat the entry. For
		// example, 20 in 5.0 beats 20 in 6.0 but not 20 in 5.0.
		return score > e.score || (score == e.score && time < e.time);
	}

	static bool BeatsBest(ScoreEntry e, int score, float time)
	{
		// An empty name marks "no best yet", and then any positive score counts as a best.
		return string.IsNullOrEmpty(e.name) ? score > 0 : Beats(score, time, e);
	}

	static int Week()
	{
		DateTime now = DateTime.UtcNow;
		// Weeks start on Monday, and the first week of the year is the one holding four or more of
		// its days. Year Y, week 7 gives Y×100+7.
		return now.Year * 100 + CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(now, CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday);
	}

	static bool BeatsWeek(int b, int score, float time)
	{
		// A weekly best from an earlier week no longer counts, so any positive score sets a new
		// one.
		return weekOfBest[b] != Week() ? score > 0 : BeatsBest(weekBest[b], score, time);
	}

	/// <summary>
	/// 0 none, 1 personal best, 2 a place in the local table, 4 both, 3 the best of this week only.
	/// </summary>
	public static int IsHighScore(EProfileLeaderboard board, int score, float time)
	{
		Load();
		int b = (int)board;
		bool personal = BeatsBest(best[b], score, time);
		// The last row is the lowest one in the ordered table, so beating it earns a place.
		bool local = Beats(score, time, tables[b][LOCAL_ENTRIES - 1]);
		if (personal)
			return local ? 4 : 1;
		if (local)
			return 2;
		// The weekly check is made only when neither a personal best nor a table place is earned,
		// so code 3 never combines with the others.
		return BeatsWeek(b, score, time) ? 3 : 0;
	}

	/// <summary>
	/// Inserts the score in order (the last entry drops off), keeps the personal and weekly bests, starts
	/// the high-score notice and, with "Submit hi-scores" on, posts the score to the leaderboard host; signed in to
	/// the game network, it submits it to that board there too.
	/// </summary>
	public static void SubmitScore(EProfileLeaderboard board, string name, int score, float time)
	{
		Load();
		int b = (int)board;
		ScoreEntry entry = NewEntry(name != null ? name : string.Empty, score, time);
		// The entry is inserted before the first row it beats. With ten rows, RemoveAt(10) drops
		// the old last row and keeps ten. A score that beats no row is not inserted.
		for (int at = 0; at < tables[b].Count; at++)
			if (Beats(score, time, tables[b][at]))
			{
				tables[b].Insert(at, entry);
				tables[b].RemoveAt(LOCAL_ENTRIES);
				break;
			}
		// The same entry object can become the table row, the personal best and the weekly best at
		// once.
		if (BeatsBest(best[b], score, time))
			best[b] = entry;
		if (BeatsWeek(b, score, time))
		{
			weekBest[b] = entry;
			weekOfBest[b] = Week();
		}
		// The notice is raised on every submission, whether or not the score placed anywhere.
		recentHighScore = true;
		highScoreTimer = achievementTimer = NOTIFICATION_TIME;
		// The online post follows the "Submit hi-scores" preference, while the game-network
		// submission below depends only on being signed in.
		if (reportOnlineScores)
			PostScore(board, entry);
		if (OnGameNetwork())
			GCLibPlugin.GCLib_SubmitScore(score, b);
	}

	static void PostScore(EProfileLeaderboard board, ScoreEntry entry)
	{
		// The hardware id is encrypted here, and this encrypted form is both sent and hashed.
		string deviceID = OnlineMultiplayerManagerScript.EncryptString(SysInfoLibPlugin.SI_GetHardwareID());
		// Invariant culture keeps the decimal separator fixed, so the hash input is the same on
		// every device locale.
		string score = entry.score.ToString(CultureInfo.InvariantCulture);
		string time = entry.time.ToString(CultureInfo.InvariantCulture);
		WWWForm form = new WWWForm();
		form.AddField("type", board == EProfileLeaderboard.CLASSIC ? "classic" : "arcade");
		form.AddField("deviceID", deviceID);
		form.AddField("name", entry.name);
		form.AddField("score", score);
		form.AddField("time", time);
		// The hash covers the encrypted device id, name, score and time in that order, followed by
		// the key constant. The receiving side would need the same concatenation to check it.
		form.AddField("hash", OnlineMultiplayerManagerScript.EncryptString(deviceID + entry.name + score + time + GetSecretKey()));
		// The request starts when the WWW object is created; it is not kept, so its response is
		// not read here.
		new WWW(SysInfoLibPlugin.SI_GetLeaderboardHostRoot(0) + "submitLeaderboardScore.php", form);
	}
}
