/*
 * Each server call is a coroutine. It builds a form with CreateForm, posts it, reads the reply
 * with ParseReply, stores what it needs in userOnlineGames or the search arrays, then sends a
 * named callback to clientGameObject. A failure leaves a code in m_error for the screen to read
 * and clear. During an online game, OnLevelWasLoaded hooks the scene and Update watches the game
 * phase: a finished move is saved to MOVE_FILE and posted. SetGameOver posts a collapse or
 * acknowledges a win, and LeaveGame then returns to the menus and refreshes the lists.
 */
using System;
using System.Collections;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityScript.Lang;

/// <summary>
/// Talks to the game server for online play: account, game lists, matchmaking and the turn of the
/// game being played. Requests are POST forms carrying the auth block; replies are comma-separated,
/// "1,..." on success and "0,<OnlineMgrErrorCodes>" on failure. Results reach the screens through
/// GetError() and the callbacks sent by name to clientGameObject.
/// </summary>
[Serializable]
public class OnlineMultiplayerManagerScript : MonoBehaviour
{
	/// <summary>
	/// The size of each list's array; games beyond this in one list are skipped on refresh.
	/// </summary>
	public const int MAX_GAMES_PER_LIST = 50;
	/// <summary>
	/// The file name, under the persistent path, for the move passed between the server and
	/// MoveRecorder.
	/// </summary>
	public const string MOVE_FILE = "OnlineMove";
	/// <summary>
	/// Marks some user names; GetCleanedGCUserName strips it, so "gc_abc" shows as "abc".
	/// </summary>
	public const string GC_PREFIX = "gc_";

	/// <summary>
	/// The target of every callback sent by name. When it is null, replies are still processed but
	/// nobody is told.
	/// </summary>
	public GameObject clientGameObject;
	public OnlineGamesInformation userOnlineGames;
	/// <summary>
	/// Drives Update; the Wait states are held while a post is in flight.
	/// </summary>
	public OnlineMgrState onlineCurrentState;

	/// <summary>
	/// Set by ParseReply on failure and reset to None at the start of most requests. Update does
	/// nothing while it is set, until RetryProcessingGame or AbandonProcessingGame clears it.
	/// </summary>
	private OnlineMgrErrorCodes m_error;
	private bool m_registrationInProgress;
	private bool m_updatingGames;
	private bool m_posting;
	/// <summary>
	/// True while the messenger opened for this move is still up.
	/// </summary>
	private bool m_messengerShown;
	/// <summary>
	/// The Time.time of the last good refresh; GetGameDurationString adds the time since then.
	/// </summary>
	private float m_gamesRefreshTime;
	private string m_userName = string.Empty;
	private string m_userEmail;
	private string m_deviceID = string.Empty;
	private string[] m_suggestedUsernames = new string[0];
	private int[] m_searchIDs = new int[0];
	private string[] m_searchNames = new string[0];
	private string[] m_searchDisplayNames = new string[0];
	/// <summary>
	/// -1 means there is no game to open; set from outside and read once by
	/// TakeAutoChallengeOpponent.
	/// </summary>
	private int m_autoChallengeGameID = -1;
	private bool m_autoCreateGameForNewUser;
	/// <summary>
	/// The message as fetched with the game. PostTurn compares by reference so that this same
	/// string is not sent back.
	/// </summary>
	private string m_receivedMessage;
	/// <summary>
	/// The fields of the last reply with a valid header, kept even when the reply reported failure,
	/// so FindOpponent can read extra fields of an error reply.
	/// </summary>
	private string[] m_replyFields;
	/// <summary>
	/// Oldest first: PushPendingNoticeStack appends and PopPendingNoticeStack takes from the front.
	/// </summary>
	private PushStackEntry[] m_noticeStack = new PushStackEntry[0];
	/// <summary>
	/// Set in OnLevelWasLoaded only for an online game; while it is null, Update does nothing.
	/// </summary>
	private GameFlow gameFlow;
	private TowerSetUp towerSetUp;
	private TowerStateCache towerStateCache;

	public virtual void Awake()
	{
		// Three lists, indexed by the int value of OnlineGameType; the lobby reads them as my
		// turn, their turn and previous at 0, 1 and 2.
		if (userOnlineGames == null)
			userOnlineGames = new OnlineGamesInformation();
		// -1 until a register or connect reply gives the real id; CreateForm sends whatever value
		// is held.
		userOnlineGames.m_uniqueUserID = -1;
		userOnlineGames.m_numberGames = new int[3];
		userOnlineGames.m_gamesList = new OnlineGameList[3];
		for (int i = 0; i < userOnlineGames.m_gamesList.Length; i++)
		{
			userOnlineGames.m_gamesList[i] = new OnlineGameList();
			userOnlineGames.m_gamesList[i].m_games = new OnlineGame[MAX_GAMES_PER_LIST];
		}
		userOnlineGames.ClearCurrentGameInformation();
		onlineCurrentState = OnlineMgrState.Offline;
	}

	// The protocol's one-way encoding: lowercase hex SHA-1 of the UTF-8 text.
	public static string EncryptString(string s)
	{
		// A null input is hashed as empty. SHA-1 gives 20 bytes, so the result is always 40 hex
		// characters.
		byte[] digest = SHA1.Create().ComputeHash(Encoding.UTF8.GetBytes(s ?? string.Empty));
		StringBuilder sb = new StringBuilder(digest.Length * 2);
		foreach (byte b in digest)
			sb.Append(b.ToString("x2"));
		return sb.ToString();
	}

	// A reply starts with its integer result code.
	public virtual bool CheckValidReturnedProtocolHeader(string text)
	{
		// Examples: "1,abc" and "12" pass; "", ",1", "ok,1" and "-1,2" fail.
		if (string.IsNullOrEmpty(text))
			return false;
		int end = text.IndexOf(',');
		if (end < 0)
			end = text.Length;
		if (end == 0)
			return false;
		for (int i = 0; i < end; i++)
			if (text[i] < '0' || text[i] > '9')
				return false;
		return true;
	}

	protected virtual WWWForm CreateForm()
	{
		WWWForm form = new WWWForm();
		// Every request carries these fields. The hash joins the id, the name and the device hash
		// with the profile's key, so those three must be sent exactly as they were hashed.
		string uniqueID = "" + userOnlineGames.m_uniqueUserID;
		string encryptedID = EncryptString(m_deviceID);
		form.AddField("uniqueUserID", uniqueID);
		form.AddField("protocolVersion", SysInfoLibPlugin.SI_GetNetworkProtocolVersion());
		form.AddField("userName", m_userName);
		// The address is sent only as a hash, and only when one is known.
		if (!string.IsNullOrEmpty(m_userEmail))
			form.AddField("userEmail", EncryptString(m_userEmail));
		form.AddField("encyptID", encryptedID);
		form.AddField("hash", EncryptString(uniqueID + m_userName + encryptedID + ProfileManager.GetSecretKey()));
		return form;
	}

	// With the player's ids on the social networks, so friends there can be found.
	protected virtual WWWForm CreateAccountForm()
	{
		WWWForm form = CreateForm();
		// Each id is added only when that service is signed in and returns an id.
		if (SocialLibPlugin.SL_IsLoggedIntoFacebook() == 1 && SocialLibPlugin.SL_GetFacebookID() != null)
			form.AddField("fbID", SocialLibPlugin.SL_GetFacebookID());
		if (GCLibPlugin.GCLib_CheckSupported() == 1 && GCLibPlugin.GCLib_IsAuthenticated() == 1 && GCLibPlugin.GCLib_GetLocalPlayerPlayerID() != null)
			form.AddField("gcID", GCLibPlugin.GCLib_GetLocalPlayerPlayerID());
		return form;
	}

	protected virtual WWW Post(string page, WWWForm form)
	{
		return new WWW(SysInfoLibPlugin.SI_GetAsynchHostRoot(0) + page, form);
	}

	// The reply's fields on success; null after setting the error otherwise.
	protected virtual string[] ParseReply(WWW www)
	{
		m_replyFields = null;
		// A transport error and a malformed header both become ServerError, with m_replyFields
		// left null.
		if (www.error != null || !CheckValidReturnedProtocolHeader(www.text))
		{
			m_error = OnlineMgrErrorCodes.ServerError;
			return null;
		}
		string[] fields = www.text.Split(',');
		m_replyFields = fields;
		// Any code other than 1 is a failure, and the second field gives the error: "0,3" sets
		// code 3. A bare "0", or a failure naming None, becomes ServerError, so a failed reply
		// never reads as success.
		if (UnityBuiltins.parseInt(fields[0]) != 1)
		{
			m_error = fields.Length > 1 ? (OnlineMgrErrorCodes)UnityBuiltins.parseInt(fields[1]) : OnlineMgrErrorCodes.ServerError;
			if (m_error == OnlineMgrErrorCodes.None)
				m_error = OnlineMgrErrorCodes.ServerError;
			return null;
		}
		return fields;
	}

	protected virtual void SetCredentials(string userName, string email, string deviceID)
	{
		// A null name or device id becomes empty so the form and hash still build; a null e-mail
		// means no userEmail field is sent.
		m_userName = userName ?? string.Empty;
		m_userEmail = email;
		m_deviceID = deviceID ?? string.Empty;
	}

	// Account

	public virtual IEnumerator CheckUsernameAvailable(string userName, string email, string deviceID)
	{
		// A screen can poll m_registrationInProgress to learn when the request ends.
		m_registrationInProgress = true;
		m_error = OnlineMgrErrorCodes.None;
		m_suggestedUsernames = new string[0];
		SetCredentials(userName, email, deviceID);
		WWW www = Post("checkUsername.php", CreateForm());
		yield return www;
		string[] fields = ParseReply(www);
		if (fields != null)
		{
			// On a good reply the second field is the availability result, given as an error code
			// (None when the name is free). An optional third field lists suggested names split by
			// '/', so "a/b" gives two.
			m_error = (OnlineMgrErrorCodes)UnityBuiltins.parseInt(fields[1]);
			if (fields.Length > 2 && fields[2] != string.Empty)
				m_suggestedUsernames = fields[2].Split('/');
		}
		m_registrationInProgress = false;
	}

	public virtual IEnumerator RegisterAccount(string userName, string email, string deviceID)
	{
		m_registrationInProgress = true;
		m_error = OnlineMgrErrorCodes.None;
		SetCredentials(userName, email, deviceID);
		WWW www = Post("registerAccount.php", CreateAccountForm());
		yield return www;
		string[] fields = ParseReply(www);
		if (fields != null)
			userOnlineGames.m_uniqueUserID = UnityBuiltins.parseInt(fields[1]);
		m_registrationInProgress = false;
	}

	public virtual IEnumerator ConnectToServer(string userName, string email, string deviceID)
	{
		m_error = OnlineMgrErrorCodes.None;
		userOnlineGames.m_successfullyOnline = false;
		SetCredentials(userName, email, deviceID);
		// Reset before posting, so the form sends -1 and ReadUserRecord sees an unknown user; a
		// connect therefore never flags a rank-up.
		userOnlineGames.m_uniqueUserID = -1;
		WWW www = Post("connect.php", CreateAccountForm());
		yield return www;
		string[] fields = ParseReply(www);
		if (fields != null)
		{
			ReadUserRecord(fields, 1);
			userOnlineGames.m_successfullyOnline = true;
			// On success the game lists are fetched at once. On failure no callback is sent, and
			// the caller reads GetError.
			ForceGameRefresh();
		}
	}

	// id, rank, rank value, wins, losses, XP, previous and next rank XP
	protected virtual void ReadUserRecord(string[] fields, int at)
	{
		int previousRankValue = userOnlineGames.m_userRankValue;
		// known is true only when the reply is for the user already held, and only then can a
		// higher rank value flag a rank-up. Held user 42 at value 3 with a reply of 42 at value 4
		// gives 1; a different id gives 0.
		bool known = userOnlineGames.m_uniqueUserID == UnityBuiltins.parseInt(fields[at]);
		userOnlineGames.m_uniqueUserID = UnityBuiltins.parseInt(fields[at]);
		userOnlineGames.m_userRank = fields[at + 1];
		userOnlineGames.m_userRankValue = UnityBuiltins.parseInt(fields[at + 2]);
		userOnlineGames.m_userWins = UnityBuiltins.parseInt(fields[at + 3]);
		userOnlineGames.m_userLosses = UnityBuiltins.parseInt(fields[at + 4]);
		userOnlineGames.m_userXP = ParseFloat(fields[at + 5]);
		userOnlineGames.m_userPrevRankXp = ParseFloat(fields[at + 6]);
		userOnlineGames.m_userNextRankXp = ParseFloat(fields[at + 7]);
		userOnlineGames.m_userJustLevelledUp = (known && userOnlineGames.m_userRankValue > previousRankValue) ? 1 : 0;
	}

	protected static float ParseFloat(string s)
	{
		float value;
		// Uses the invariant culture, so "1.5" parses the same in every locale; text that fails to
		// parse gives 0.
		return float.TryParse(s, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value) ? value : 0;
	}

	public virtual bool GetRegistrationInProgress() { return m_registrationInProgress; }
	public virtual bool GetSuccessfullyConneted() { return userOnlineGames.m_successfullyOnline; }
	public virtual int GetUserUniqueID() { return userOnlineGames.m_uniqueUserID; }
	public virtual string GetUserRank() { return userOnlineGames.m_userRank; }
	public virtual int GetUserRankValue() { return userOnlineGames.m_userRankValue; }
	public virtual int GetNumberSuggestedUsernames() { return m_suggestedUsernames.Length; }
	public virtual string GetSuggestedUsername(int index) { return m_suggestedUsernames[index]; }

	public virtual bool GetUserNameHasGameCentre(string userName)
	{
		return userName != null && userName.StartsWith(GC_PREFIX);
	}

	public virtual string GetCleanedGCUserName(string name)
	{
		return GetUserNameHasGameCentre(name) ? name.Substring(GC_PREFIX.Length) : name;
	}

	public virtual OnlineMgrErrorCodes GetError() { return m_error; }
	public virtual void ClearError() { m_error = OnlineMgrErrorCodes.None; }

	// Game lists

	public virtual bool IsUpdatingGames() { return m_updatingGames; }

	public virtual void ForceGameRefresh()
	{
		// A refresh already running is not doubled; its own callback will follow.
		if (m_updatingGames)
			return;
		m_updatingGames = true;
		StartCoroutine(RefreshGames());
	}

	// Each game: type, id, opponent id, name, display name, rank, rank value, wins, losses, tower height,
	// winner id, collapsed, seconds since the last move, new challenge, new random game, needs notification.
	protected virtual IEnumerator RefreshGames()
	{
		WWW www = Post("getGames.php", CreateForm());
		yield return www;
		string[] fields = ParseReply(www);
		if (fields != null)
		{
			// Fields 1 to 8 hold the user record and field 9 the game count, then each game takes
			// 16 fields from field 10. Game 2 starts at field 42, with its id at 43.
			ReadUserRecord(fields, 1);
			int count = UnityBuiltins.parseInt(fields[9]);
			// The counts are reset, not the arrays; entries past each count are left in place and
			// never read.
			for (int t = 0; t < userOnlineGames.m_numberGames.Length; t++)
				userOnlineGames.m_numberGames[t] = 0;
			userOnlineGames.m_totalNumberGames = 0;
			for (int i = 0; i < count; i++)
			{
				int at = 10 + i * 16;
				// The type field indexes the lists directly, 0 to 2.
				int type = UnityBuiltins.parseInt(fields[at]);
				if (userOnlineGames.m_numberGames[type] >= MAX_GAMES_PER_LIST)
					continue;
				OnlineGame game = new OnlineGame();
				game.m_gameID = UnityBuiltins.parseInt(fields[at + 1]);
				// Player one is always the user, and player two the opponent.
				game.m_playerOneID = userOnlineGames.m_uniqueUserID;
				game.m_playerTwoID = UnityBuiltins.parseInt(fields[at + 2]);
				game.m_opponentName = fields[at + 3];
				game.m_opponentDisplayName = fields[at + 4];
				game.m_opponentRank = fields[at + 5];
				game.m_opponentRankValue = UnityBuiltins.parseInt(fields[at + 6]);
				game.m_opponentWins = UnityBuiltins.parseInt(fields[at + 7]);
				game.m_opponentLosses = UnityBuiltins.parseInt(fields[at + 8]);
				game.m_towerHeight = UnityBuiltins.parseInt(fields[at + 9]);
				game.m_winnerID = UnityBuiltins.parseInt(fields[at + 10]);
				game.m_towerCollapsed = fields[at + 11] == "1";
				game.m_secsSinceLastPlayed = UnityBuiltins.parseInt(fields[at + 12]);
				game.m_newChallengeGame = fields[at + 13] == "1";
				game.m_newRandomGame = fields[at + 14] == "1";
				game.m_userTwoNeedsNotification = fields[at + 15] == "1";
				game.m_dateCreated = string.Empty;
				game.m_dateLastMove = string.Empty;
				// Appended at the list's current count, which then grows by one.
				userOnlineGames.m_gamesList[type].m_games[userOnlineGames.m_numberGames[type]++] = game;
				userOnlineGames.m_totalNumberGames++;
			}
			// Only a good refresh resets the clock used by GetGameDurationString.
			m_gamesRefreshTime = Time.time;
		}
		// The flag is cleared and the callback sent whatever the reply, so a failure still reaches
		// the lobby with m_error set.
		m_updatingGames = false;
		if (clientGameObject != null)
			clientGameObject.SendMessage("OnlineDataUpdateCompletedCallback");
	}

	public virtual int GetNumberGamesWaitingMyTurn() { return userOnlineGames.m_numberGames[(int)OnlineGameType.MY_TURN]; }
	public virtual int GetNumberGamesWaitingTheirTurn() { return userOnlineGames.m_numberGames[(int)OnlineGameType.THEIR_TURN]; }
	public virtual int GetNumberPreviousGames() { return userOnlineGames.m_numberGames[(int)OnlineGameType.PREVIOUS]; }

	public virtual OnlineGame GetGame(OnlineGameType type, int gameIndex)
	{
		return userOnlineGames.m_gamesList[(int)type].m_games[gameIndex];
	}

	public virtual int GetOpponentID(OnlineGameType type, int gameIndex)
	{
		return GetGame(type, gameIndex).m_playerTwoID;
	}

	public virtual string GetGameDurationString(OnlineGameType type, int gameIndex)
	{
		// The server's age plus the seconds since the refresh, with division truncating. Examples:
		// 3500 s at refresh and 200 s later gives 3700, "1 hour ago"; 59 gives "just now"; 90000
		// gives "1 day ago".
		int secs = GetGame(type, gameIndex).m_secsSinceLastPlayed + (int)(Time.time - m_gamesRefreshTime);
		if (secs < 60)
			return "just now";
		if (secs < 3600)
			return Plural(secs / 60, "minute");
		if (secs < 86400)
			return Plural(secs / 3600, "hour");
		return Plural(secs / 86400, "day");
	}

	private static string Plural(int n, string unit)
	{
		// Singular only for exactly 1: "1 minute ago", but "2 minutes ago".
		return n + " " + unit + (n == 1 ? string.Empty : "s") + " ago";
	}

	public virtual int GetOpponentIDFromGameID(int gameID)
	{
		// Searches only the counted entries of all three lists; returns -1 when no game has that
		// id.
		for (int t = 0; t < userOnlineGames.m_numberGames.Length; t++)
			for (int i = 0; i < userOnlineGames.m_numberGames[t]; i++)
				if (userOnlineGames.m_gamesList[t].m_games[i].m_gameID == gameID)
					return userOnlineGames.m_gamesList[t].m_games[i].m_playerTwoID;
		return -1;
	}

	// Matchmaking

	public virtual void SetAutoChallengeOpponent(int gameID) { m_autoChallengeGameID = gameID; }
	public virtual void SetAutoCreateGameForNewUser(bool autoCreate) { m_autoCreateGameForNewUser = autoCreate; }

	public virtual int TakeAutoChallengeOpponent()
	{
		// Reads and clears in one call, so a request is acted on once.
		int gameID = m_autoChallengeGameID;
		m_autoChallengeGameID = -1;
		return gameID;
	}

	public virtual bool TakeAutoCreateGameForNewUser()
	{
		bool autoCreate = m_autoCreateGameForNewUser;
		m_autoCreateGameForNewUser = false;
		return autoCreate;
	}

	public virtual void SetState(OnlineMgrState state)
	{
		// Starting a check hands the coroutine the current state before it is overwritten, and the
		// coroutine puts that state back when the reply is in. A second request while a check runs
		// is ignored.
		if (state == OnlineMgrState.CheckRandomOpponentAvailable)
		{
			if (onlineCurrentState == OnlineMgrState.CheckRandomOpponentAvailable)
				return;
			StartCoroutine(CheckRandomOpponentAvailable(onlineCurrentState));
		}
		onlineCurrentState = state;
	}

	// Asked from the main menu, possibly before signing in, so it uses the stored account.
	protected virtual IEnumerator CheckRandomOpponentAvailable(OnlineMgrState previousState)
	{
		// Without a connection, the stored profile name, e-mail and hardware id fill the form.
		if (!userOnlineGames.m_successfullyOnline)
			SetCredentials(ProfileManager.GetOnlineUserName(), ProfileManager.GetOnlineEmail(), SysInfoLibPlugin.SI_GetHardwareID());
		WWWForm form = CreateForm();
		form.AddField("checkOnly", 1);
		WWW www = Post("findRandomOpponent.php", form);
		yield return www;
		m_error = OnlineMgrErrorCodes.None;
		// A successful reply counts as an opponent found; the result goes to the client as a bool.
		bool found = ParseReply(www) != null;
		onlineCurrentState = previousState;
		if (clientGameObject != null)
			clientGameObject.SendMessage("OnlineCheckRandomOpponentAvailableCallback", found);
	}

	public virtual void FindRandomOpponent()
	{
		StartCoroutine(FindOpponent("findRandomOpponent.php", null, true, "OnlineFindRandomOpponentCallback"));
	}

	public virtual void StartGameAgainstUser(int userID)
	{
		// Follows the same flow as a random match, but against one user through checkUser.php; its
		// callback is OnlineConfirmUserExistCallback.
		StartCoroutine(FindOpponent("checkUser.php", "" + userID, false, "OnlineConfirmUserExistCallback"));
	}

	// Reply: opponent id, name, display name, winner XP, loser XP. Success sets up a new game against them.
	protected virtual IEnumerator FindOpponent(string page, string opponentID, bool random, string callback)
	{
		m_error = OnlineMgrErrorCodes.None;
		WWWForm form = CreateForm();
		if (opponentID != null)
			form.AddField("opponentID", opponentID);
		WWW www = Post(page, form);
		yield return www;
		string[] fields = ParseReply(www);
		if (fields != null)
		{
			// Success sets up a fresh current game: m_createNewGame makes the first post go to
			// createGame.php, and the Process state lets Update watch for the move.
			userOnlineGames.ClearCurrentGameInformation();
			userOnlineGames.m_createNewGame = true;
			userOnlineGames.m_newGameIsRandomGame = random;
			userOnlineGames.m_currentGameOpponentID = UnityBuiltins.parseInt(fields[1]);
			userOnlineGames.m_currentGameOpponentName = fields[2];
			userOnlineGames.m_currentGameOpponentDisplayName = fields[3];
			userOnlineGames.m_currentGameWinnerXP = ParseFloat(fields[4]);
			userOnlineGames.m_currentGameLoserXP = ParseFloat(fields[5]);
			// No message was received for a new game, so the player's own message is never
			// mistaken for a received one.
			m_receivedMessage = null;
			onlineCurrentState = OnlineMgrState.Process;
		}
		else if (m_replyFields != null && m_replyFields.Length > 2)
			userOnlineGames.m_currentGameOpponentDisplayName = m_replyFields[2];   // the one without free game slots
		if (clientGameObject != null)
			clientGameObject.SendMessage(callback, fields != null);
	}

	// A name or e-mail address; results: id, name, display name each.
	public virtual void FindSpecifiedOpponent(string search)
	{
		StartCoroutine(SearchUsers(search));
	}

	protected virtual IEnumerator SearchUsers(string search)
	{
		m_error = OnlineMgrErrorCodes.None;
		WWWForm form = CreateForm();
		form.AddField("searchName", search);
		// The search text is sent both as typed and hashed, the same way CreateForm hashes the
		// player's e-mail, so it can match either a name or an address.
		form.AddField("searchEmail", EncryptString(search));
		WWW www = Post("searchUsers.php", form);
		yield return www;
		string[] fields = ParseReply(www);
		// A failed reply leaves the result arrays empty. Each user takes 3 fields from field 2, so
		// two users use fields 2 to 4 and 5 to 7.
		int count = fields != null ? UnityBuiltins.parseInt(fields[1]) : 0;
		m_searchIDs = new int[count];
		m_searchNames = new string[count];
		m_searchDisplayNames = new string[count];
		for (int i = 0; i < count; i++)
		{
			m_searchIDs[i] = UnityBuiltins.parseInt(fields[2 + i * 3]);
			m_searchNames[i] = fields[3 + i * 3];
			m_searchDisplayNames[i] = fields[4 + i * 3];
		}
		if (clientGameObject != null)
			clientGameObject.SendMessage("OnlineFindSpecifiedOpponentCallback");
	}

	public virtual int GetNumberUsersFound() { return m_searchIDs.Length; }
	public virtual int GetSearchResultUserID(int index) { return m_searchIDs[index]; }
	public virtual string GetSearchResultUsername(int index) { return m_searchNames[index]; }
	public virtual string GetSearchResultUserDisplayName(int index) { return m_searchDisplayNames[index]; }

	// Lets the server know of a friend the player added.
	public virtual void AddFriend(int userID)
	{
		WWWForm form = CreateForm();
		form.AddField("friendID", userID);
		// The request is not waited on, and its reply is not read.
		Post("addFriend.php", form);
	}

	public virtual void ResignGame(int gameID)
	{
		StartCoroutine(Resign(gameID));
	}

	protected virtual IEnumerator Resign(int gameID)
	{
		m_error = OnlineMgrErrorCodes.None;
		WWWForm form = CreateForm();
		form.AddField("gameID", gameID);
		WWW www = Post("resignGame.php", form);
		yield return www;
		if (ParseReply(www) != null)
		{
			// The game may be in either running list, so a move out of both is tried; a refresh
			// then brings the callback. On failure the callback is sent at once, with the error
			// set.
			userOnlineGames.MoveGameInGames(OnlineGameType.PREVIOUS, OnlineGameType.MY_TURN, gameID, 0);
			userOnlineGames.MoveGameInGames(OnlineGameType.PREVIOUS, OnlineGameType.THEIR_TURN, gameID, 0);
			ForceGameRefresh();
		}
		else if (clientGameObject != null)
			clientGameObject.SendMessage("OnlineDataUpdateCompletedCallback");
	}

	// The game in play

	// Fetches the game's last move, tower state and message, then makes it the current game.
	public virtual void ResumeGame(int gameID)
	{
		StartCoroutine(FetchGame(gameID));
	}

	// Reply: move count, collapsed, winner id, tower height, winner XP, loser XP, opponent id, name,
	// display name, message, move (base 64 of the MoveRecorder file).
	protected virtual IEnumerator FetchGame(int gameID)
	{
		m_error = OnlineMgrErrorCodes.None;
		WWWForm form = CreateForm();
		form.AddField("gameID", gameID);
		WWW www = Post("getGame.php", form);
		yield return www;
		string[] fields = ParseReply(www);
		if (fields != null)
		{
			userOnlineGames.ClearCurrentGameInformation();
			userOnlineGames.m_currentOnlineGameID = gameID;
			userOnlineGames.m_gameMoveCount = UnityBuiltins.parseInt(fields[1]);
			userOnlineGames.m_gameEndedByTowerCollapse = fields[2] == "1";
			userOnlineGames.m_towerHeight = UnityBuiltins.parseInt(fields[4]);
			userOnlineGames.m_currentGameWinnerXP = ParseFloat(fields[5]);
			userOnlineGames.m_currentGameLoserXP = ParseFloat(fields[6]);
			userOnlineGames.m_currentGameOpponentID = UnityBuiltins.parseInt(fields[7]);
			userOnlineGames.m_currentGameOpponentName = fields[8];
			userOnlineGames.m_currentGameOpponentDisplayName = fields[9];
			userOnlineGames.m_currentGameMessage = fields[10] == string.Empty ? null : fields[10];
			m_receivedMessage = userOnlineGames.m_currentGameMessage;
			// Only a game with moves already made has a move to replay; OnLevelWasLoaded loads it.
			userOnlineGames.m_resumingGame = userOnlineGames.m_gameMoveCount > 0;
			// The move is written to disk before the game scene loads, where MoveRecorder reads
			// it.
			File.WriteAllBytes(ProfileManager.GetPersistentPath() + MOVE_FILE, Convert.FromBase64String(fields[11]));
			// When the tower collapsed and the player is the winner, the game opens to watch the
			// last move rather than to play.
			bool won = userOnlineGames.m_gameEndedByTowerCollapse && UnityBuiltins.parseInt(fields[3]) == userOnlineGames.m_uniqueUserID;
			onlineCurrentState = won ? OnlineMgrState.ResumeWatchGameOver : OnlineMgrState.Process;
		}
		if (clientGameObject != null)
			clientGameObject.SendMessage("OnlineResumeGameCompletedCallback");
	}

	public virtual void OnLevelWasLoaded(int level)
	{
		GameObject gameControl = GameObject.Find("GameControlObj");
		// Cleared on every scene load, so a scene that is not an online game leaves Update idle.
		gameFlow = null;
		if (gameControl == null || !GetTaskManager().GetGameModeOnlineMultiplayer())
			return;
		gameFlow = (GameFlow)gameControl.GetComponent(typeof(GameFlow));
		towerSetUp = (TowerSetUp)gameControl.GetComponent(typeof(TowerSetUp));
		towerStateCache = (TowerStateCache)gameControl.GetComponent(typeof(TowerStateCache));
		if (userOnlineGames.m_resumingGame)
		{
			MoveRecorder.Init();
			MoveRecorder.LoadMove(MOVE_FILE);
		}
	}

	private TaskManagerScript GetTaskManager()
	{
		return (TaskManagerScript)GetComponent(typeof(TaskManagerScript));
	}

	// A finished move (iMOVEOK) is sent with the tower as it now stands (state 1, where the opponent's
	// replay takes the bricks); the in-flight states are the ones OSDClassic shows as "Sending".
	public virtual void Update()
	{
		// Idle without a game scene, while a post is in flight, and while an error waits to be
		// cleared.
		if (gameFlow == null || m_posting || m_error != OnlineMgrErrorCodes.None)
			return;
		if (onlineCurrentState == OnlineMgrState.Process && gameFlow.GetGamePhase() == GamePhases.iMOVEOK)
		{
			// The move goes out with the smiley or message chosen in the messenger (or none on Skip).
			if (!m_messengerShown)
				OSDManager.classicOSD.StartMessenger();
			// The messenger opens once per move, and the move waits while it stays enabled.
			m_messengerShown = true;
			if (OSDManager.classicOSD.bMessengerEnabled)
				return;
			m_messengerShown = false;
			towerStateCache.StoreTowerStateID(1);
			MoveRecorder.SaveMove(MOVE_FILE);
			// Falls through in the same frame to start the post.
			onlineCurrentState = userOnlineGames.m_createNewGame ? OnlineMgrState.CreateGame : OnlineMgrState.PostTowerData;
		}
		// End comes from SetGameOver, and ResumeWatchGameOverDone from the winner's tap on game
		// over.
		if (onlineCurrentState == OnlineMgrState.CreateGame || onlineCurrentState == OnlineMgrState.PostTowerData || onlineCurrentState == OnlineMgrState.End)
			StartCoroutine(PostTurn(onlineCurrentState));
		else if (onlineCurrentState == OnlineMgrState.ResumeWatchGameOverDone)
			StartCoroutine(AcknowledgeGameOver());
	}

	protected virtual IEnumerator PostTurn(OnlineMgrState state)
	{
		m_posting = true;
		// Read at the start so the whole post uses one choice of page and fields.
		bool create = userOnlineGames.m_createNewGame;
		bool collapsed = state == OnlineMgrState.End;
		// Moving to a Wait state at once keeps Update from starting the post again next frame; End
		// keeps its state and relies on m_posting instead.
		if (state == OnlineMgrState.CreateGame)
			onlineCurrentState = OnlineMgrState.WaitCreateGameCompleted;
		else if (state == OnlineMgrState.PostTowerData)
			onlineCurrentState = OnlineMgrState.WaitPostTowerDataCompleted;
		// Without a TowerSetUp, the fetched height is sent.
		int height = towerSetUp != null ? towerSetUp.height : userOnlineGames.m_towerHeight;
		string message = userOnlineGames.m_currentGameMessage;
		// A reference comparison: the message fetched with the game is not echoed back, while a
		// new one the player chose is a different string.
		if (message == null || (object)message == (object)m_receivedMessage)
			message = string.Empty;
		WWWForm form = CreateForm();
		if (create)
		{
			form.AddField("opponentID", userOnlineGames.m_currentGameOpponentID);
			form.AddField("random", userOnlineGames.m_newGameIsRandomGame ? 1 : 0);
		}
		else
			form.AddField("gameID", userOnlineGames.m_currentOnlineGameID);
		form.AddField("height", height);
		form.AddField("collapsed", collapsed ? 1 : 0);
		form.AddField("message", message);
		form.AddField("move", Convert.ToBase64String(File.ReadAllBytes(ProfileManager.GetPersistentPath() + MOVE_FILE)));
		WWW www = Post(create ? "createGame.php" : "postMove.php", form);
		yield return www;
		// Cleared before parsing. On failure m_error is set and the state stays at its Wait state
		// or End, so Update holds until RetryProcessingGame or AbandonProcessingGame.
		m_posting = false;
		string[] fields = ParseReply(www);
		if (fields == null)
			yield break;
		if (create)
		{
			// The local lists are updated now, so the lobby shows the game before the refresh that
			// LeaveGame starts.
			userOnlineGames.m_currentOnlineGameID = UnityBuiltins.parseInt(fields[1]);
			if (userOnlineGames.m_numberGames[(int)OnlineGameType.THEIR_TURN] < MAX_GAMES_PER_LIST)
				userOnlineGames.AddGameToGames(collapsed ? OnlineGameType.PREVIOUS : OnlineGameType.THEIR_TURN, userOnlineGames.m_currentOnlineGameID,
					userOnlineGames.m_currentGameOpponentID, userOnlineGames.m_currentGameOpponentName, userOnlineGames.m_currentGameOpponentDisplayName,
					userOnlineGames.m_currentGameOpponentEmail, collapsed, height, collapsed ? userOnlineGames.m_currentGameOpponentID : -1, userOnlineGames.m_newGameIsRandomGame);
		}
		else
			userOnlineGames.MoveGameInGames(collapsed ? OnlineGameType.PREVIOUS : OnlineGameType.THEIR_TURN, OnlineGameType.MY_TURN, userOnlineGames.m_currentOnlineGameID, height);
		userOnlineGames.m_gameMoveCount++;
		userOnlineGames.m_postingDataCompleted = true;
		userOnlineGames.m_gameCompleted = collapsed;
		LeaveGame();
	}

	protected virtual IEnumerator AcknowledgeGameOver()
	{
		// The state stays ResumeWatchGameOverDone during the request, and m_posting keeps Update
		// from starting another. After a failure, clearing the error sends it again.
		m_posting = true;
		WWWForm form = CreateForm();
		form.AddField("gameID", userOnlineGames.m_currentOnlineGameID);
		WWW www = Post("gameOverSeen.php", form);
		yield return www;
		m_posting = false;
		if (ParseReply(www) == null)
			yield break;
		onlineCurrentState = OnlineMgrState.ResumeWatchGameOverDoneUpdating;
		userOnlineGames.MoveGameInGames(OnlineGameType.PREVIOUS, OnlineGameType.MY_TURN, userOnlineGames.m_currentOnlineGameID, userOnlineGames.m_towerHeight);
		userOnlineGames.m_gameCompleted = true;
		LeaveGame();
	}

	// Back to the screen the game was started from, as the pause menu's quit does.
	protected virtual void LeaveGame()
	{
		// The current game is cleared before leaving, and the lists refresh so the lobby sees the
		// server's view.
		onlineCurrentState = OnlineMgrState.Offline;
		userOnlineGames.ClearCurrentGameInformation();
		if (gameFlow != null)
			gameFlow.Fennoro_Shutdown();
		gameFlow = null;
		GetTaskManager().TransitionBackUI();
		ForceGameRefresh();
	}

	public virtual string GetCurrentGameOpponentDisplayName() { return userOnlineGames.m_currentGameOpponentDisplayName; }
	public virtual float GetEarnedXpForWinner() { return userOnlineGames.m_currentGameWinnerXP; }
	public virtual float GetEarnedXpForLoser() { return userOnlineGames.m_currentGameLoserXP; }

	public virtual void RetryProcessingGame()
	{
		m_error = OnlineMgrErrorCodes.None;
		// The Wait states go back to their start states so Update posts again; End and
		// ResumeWatchGameOverDone post again as soon as the error is cleared.
		if (onlineCurrentState == OnlineMgrState.WaitCreateGameCompleted)
			onlineCurrentState = OnlineMgrState.CreateGame;
		else if (onlineCurrentState == OnlineMgrState.WaitPostTowerDataCompleted)
			onlineCurrentState = OnlineMgrState.PostTowerData;
	}

	// The turn is given up unsent.
	public virtual void AbandonProcessingGame()
	{
		m_error = OnlineMgrErrorCodes.None;
		LeaveGame();
	}

	// Left from the pause menu, which changes the screen itself.
	public virtual void QuitGame()
	{
		// Unlike LeaveGame, this does no shutdown, screen change or refresh.
		onlineCurrentState = OnlineMgrState.Offline;
		userOnlineGames.ClearCurrentGameInformation();
		gameFlow = null;
	}

	// A tap on the game-over screen: the loser sends the collapse, the winner says the result was seen.
	public virtual void SetGameOver()
	{
		// In Process the player made the collapse: the move is saved, and End then posts it with
		// collapsed set.
		if (onlineCurrentState == OnlineMgrState.Process)
		{
			MoveRecorder.SaveMove(MOVE_FILE);
			onlineCurrentState = OnlineMgrState.End;
		}
		else if (onlineCurrentState == OnlineMgrState.ResumeWatchGameOver)
			onlineCurrentState = OnlineMgrState.ResumeWatchGameOverDone;
	}

	public virtual void PushPendingNoticeStack(PushNotificationType type, string message, int value)
	{
		PushStackEntry entry = new PushStackEntry();
		entry.m_type = type;
		entry.m_message = message;
		entry.iValue = value;
		// Grows by one with a copy on each push. Pops come oldest first, so pushing A then B pops
		// A.
		PushStackEntry[] stack = new PushStackEntry[m_noticeStack.Length + 1];
		m_noticeStack.CopyTo(stack, 0);
		stack[m_noticeStack.Length] = entry;
		m_noticeStack = stack;
	}

	// The oldest pending notice, or null; it is removed.
	public virtual PushStackEntry PopPendingNoticeStack()
	{
		if (m_noticeStack.Length == 0)
			return null;
		PushStackEntry entry = m_noticeStack[0];
		PushStackEntry[] stack = new PushStackEntry[m_noticeStack.Length - 1];
		Array.Copy(m_noticeStack, 1, stack, 0, stack.Length);
		m_noticeStack = stack;
		return entry;
	}
}
