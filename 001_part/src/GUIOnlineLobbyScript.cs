/*
 * Awake finds the managers, loads the textures and builds the screen, and SetupScreen runs again
 * after every list refresh the manager reports. Each request to the manager sets one marker
 * (findingRandom, searching, resuming, resigning or challengeName) and opens a notice. The
 * matching callback checks that marker, clears it, and then either sets startGamePending or shows
 * an error, so a reply to another screen's request is ignored. Update starts the game once
 * startGamePending is set and the notice has been up long enough. Leaving runs Leave, then
 * UpdateTransitionOut until the fixed buttons have shrunk, then EndScene, which destroys this
 * component.
 */
using UnityEngine;

/// <summary>
/// The online lobby (UIStage.MultiPlayerLobby): the player's record, the games by OnlineGameType with
/// a row each (play or watch, resign, rematch), new games against a random or a named opponent (or an
/// invitation by mail to an e-mail address nobody plays under), the rank-up banner, and the ways to the
/// friends list, account settings and back to the main menu. Server results arrive through the online
/// manager's callbacks, sent by name to this object.
/// </summary>
[System.Serializable]
public class GUIOnlineLobbyScript : MonoBehaviour
{
	// Set when the player accepts the e-mail prompt; the 25 coins are given once the lobby is back
	// with an e-mail in the profile.
	public static bool s_emailPromptAccepted = false;

	/// <summary>
	/// Taken in Awake from this same GameObject; it owns the popups, the input data and the
	/// navigation between stages.
	/// </summary>
	public MenuControllerScript parentScript;
	/// <summary>
	/// Both managers are taken in Awake from the object named ApplicationController.
	/// </summary>
	public TaskManagerScript taskMgrScript;
	public OnlineMultiplayerManagerScript onlineMgrScript;
	public UISideBlocks sideBlocks;
	public ScreenCollection lobbyScreenCollection;
	public UIPaperObject paperBackground;
	public UIHeaderStickerObject headerSticker;
	public UITextureObject titleObject;
	public UITextureObject titleStickerObject;
	public UITextObject rankText;
	public UITextObject recordText;
	public UITextObject searchTitleText;
	public UITextObject searchTextObject;
	public UITextObject statusText;
	public UIButtonObject randomButton;
	public UIButtonObject findButton;
	public UIButtonObject settingsButton;
	public UIButtonObject friendsButton;
	public UIButtonObject backButton;
	/// <summary>
	/// One title per list, indexed like OnlineGameType; an entry stays null when its list is empty.
	/// </summary>
	public UITextObject[] listTitles;
	/// <summary>
	/// gameRows, gameRowTypes and gameRowIndices run in parallel: row r shows game
	/// gameRowIndices[r] of list gameRowTypes[r], so a click on a row finds its game again through
	/// GetGame. SetupScreen rebuilds all three together.
	/// </summary>
	public FriendsListEntry[] gameRows;
	public OnlineGameType[] gameRowTypes;
	public int[] gameRowIndices;
	public Texture2D onlineTexture;
	public Texture2D stickerOnline;
	public Texture2D buttonPlay;
	public Texture2D buttonRematch;
	public Texture2D buttonResign;
	public Texture2D buttonFriends;
	public Texture2D buttonSettings;
	public Texture2D paperSlip;
	public Texture2D boostsWhiteBGBox;
	/// <summary>
	/// In design units, scaled by R along with the rest of the layout.
	/// </summary>
	public float rowHeight = 130f;
	public float buttonSpeed = 12f;
	public Vector2 buttonStartScale = new Vector2(0.1f, 0.1f);
	public UIInputData uiInput;
	/// <summary>
	/// Set by Leave; from then on Update only runs the shrink animation until the stage changes.
	/// </summary>
	public bool transitioningOut;
	public UIStage nextStage;
	/// <summary>
	/// False until the first list refresh reaches OnlineDataUpdateCompletedCallback. UpdateNotices
	/// waits for it, and while it is false Update shows any connection error the manager holds.
	/// </summary>
	public bool dataReady;
	/// <summary>
	/// Each of these four flags marks one request in flight, so only the callback for that request
	/// acts on its reply.
	/// </summary>
	public bool findingRandom;
	public bool searching;
	public bool resuming;
	public bool resigning;
	/// <summary>
	/// Set by a callback when a game is ready; Update then starts the game once the notice has been
	/// up long enough.
	/// </summary>
	public bool startGamePending;
	/// <summary>
	/// True when ChallengeSearchResult had to add the user as a friend;
	/// OnlineConfirmUserExistCallback reads it to show ADDED_FRIEND, then resets it.
	/// </summary>
	public bool addedFriend;
	public EStatItem challengeStat;
	/// <summary>
	/// Non-null only while Challenge's request is in flight; OnlineConfirmUserExistCallback ignores
	/// any reply that arrives while it is null.
	/// </summary>
	public string challengeName;
	/// <summary>
	/// The search text. It is copied from the field before SetupScreen replaces that field, and
	/// trimmed when Find is pressed. SendInvitation uses it as the recipient.
	/// </summary>
	public string searchName = string.Empty;
	/// <summary>
	/// Saved when the flag is pressed, so that the YES_NO answer and the result popup know which
	/// game and which opponent.
	/// </summary>
	public int resignGameID;
	public string resignName;
	/// <summary>
	/// Made in OnlineDataUpdateCompletedCallback after a rank-up and drawn last in OnGUI, so it
	/// sits on top.
	/// </summary>
	public AchievementPopup rankUpBanner;

	public virtual void Awake()
	{
		GameObject applicationController = GameObject.Find("ApplicationController");
		if (applicationController)
		{
			taskMgrScript = (TaskManagerScript)applicationController.GetComponent(typeof(TaskManagerScript));
			onlineMgrScript = (OnlineMultiplayerManagerScript)applicationController.GetComponent(typeof(OnlineMultiplayerManagerScript));
		}
		parentScript = (MenuControllerScript)GetComponent(typeof(MenuControllerScript));
		parentScript.SetupGUIStyles();
		// The textures must be loaded before SetupScreen, which sizes its widgets from their width
		// and height.
		LoadUIAssetOnlineLobby();
		// The player said yes to the e-mail prompt and went to account settings. The reward is
		// given only if an address was actually saved there, and the flag is cleared either way so
		// it is judged once.
		if (s_emailPromptAccepted)
		{
			s_emailPromptAccepted = false;
			if (!string.IsNullOrEmpty(ProfileManager.GetOnlineEmail()))
				ProfileManager.SetCurrency(ProfileManager.GetCurrency() + 25);
		}
		// The first build may show empty lists; OnlineDataUpdateCompletedCallback builds the
		// screen again once the refresh is in.
		SetupScreen();
		uiInput = parentScript.GetUIInputData();
		// Clears input left over from the previous screen.
		uiInput.Reset();
		// The lists are shown as held and refreshed at once; the callback rebuilds the screen and
		// closes the "connecting" notice the previous screen left up. Straight after registering,
		// the connection still runs and refreshes them itself.
		if (onlineMgrScript.GetSuccessfullyConneted())
			onlineMgrScript.ForceGameRefresh();
	}

	public virtual void LoadUIAssetOnlineLobby()
	{
		onlineTexture = (Texture2D)Resources.Load("Textures/Button_Online", typeof(Texture2D));
		stickerOnline = (Texture2D)Resources.Load("Textures/Sticker_Online", typeof(Texture2D));
		buttonPlay = (Texture2D)Resources.Load("Textures/Button_LobbyPlay", typeof(Texture2D));
		buttonRematch = (Texture2D)Resources.Load("Textures/PlayAgain", typeof(Texture2D));
		buttonResign = (Texture2D)Resources.Load("Textures/Button_Flag", typeof(Texture2D));
		buttonFriends = (Texture2D)Resources.Load("Textures/Button_Add_player", typeof(Texture2D));
		buttonSettings = (Texture2D)Resources.Load("Textures/Button_Settings", typeof(Texture2D));
		paperSlip = (Texture2D)Resources.Load("Textures/Button_PaperSlip", typeof(Texture2D));
		boostsWhiteBGBox = (Texture2D)Resources.Load("Textures/boost_Box", typeof(Texture2D));
	}

	/// <summary>
	/// Maps design coordinates to the screen by uiScaleFactor on each axis. With a factor of (0.5,
	/// 0.5), R(76, 250, 480, 50) gives a rect at (38, 125) sized 240 by 25.
	/// </summary>
	static Rect R(float x, float y, float width, float height)
	{
		return new Rect(x * TaskManagerScript.uiScaleFactor.x, y * TaskManagerScript.uiScaleFactor.y, width * TaskManagerScript.uiScaleFactor.x, height * TaskManagerScript.uiScaleFactor.y);
	}

	static UITextObject Text(Rect rect, string text, TextStyle style, TextAnchor anchor)
	{
		UITextObject textObject = new UITextObject(rect, text, style, false);
		textObject.m_anchor = anchor;
		return textObject;
	}

	/// <summary>
	/// Builds the whole screen from the manager's current record and lists. It runs again after each
	/// refresh; the search text is kept.
	/// </summary>
	public virtual void SetupScreen()
	{
		OnlineGamesInformation info = onlineMgrScript.userOnlineGames;
		// The platform offset shifts every x; design x 76 is the left edge of the text column.
		float offsetX = taskMgrScript.GetUIPlatformOffsetX();
		float x = 76 + offsetX;
		// The total number of rows in all three lists; each row adds five items to the collection.
		int rowCount = info.m_numberGames[0] + info.m_numberGames[1] + info.m_numberGames[2];
		// Keeps what the player typed, since the field is replaced below.
		if (searchTextObject != null)
			searchName = searchTextObject.GetText();

		sideBlocks = new UISideBlocks();
		// Capacity: 11 fixed items, the status text and up to three list titles make 15, so 16
		// plus five per row always has room. For example, 4 games give 36.
		lobbyScreenCollection = new ScreenCollection(new Rect(0f, 0f, Screen.width, Screen.height), 16 + rowCount * 5);
		titleStickerObject = new UITextureObject(R(24 + offsetX, 28, stickerOnline.width, stickerOnline.height), stickerOnline);
		titleObject = new UITextureObject(R(111 + offsetX, 24, onlineTexture.width, onlineTexture.height), onlineTexture);
		titleObject.m_rotation = -10;
		paperBackground = new UIPaperObject(R(26 + offsetX, 188, taskMgrScript.paperTop.width, taskMgrScript.paperTop.height), 1, 0f, taskMgrScript.paperTop, taskMgrScript.paperMiddle, taskMgrScript.paperBottom, true);
		headerSticker = new UIHeaderStickerObject(R(152 + offsetX, 164, taskMgrScript.headerSticker.width, taskMgrScript.headerSticker.height), -4.4f, taskMgrScript.headerSticker, ProfileManager.GetOnlineUserName_Display());
		rankText = Text(R(x, 250, 480, 50), "Rank: " + info.m_userRank + "   XP: " + (int)info.m_userXP + " / " + (int)info.m_userNextRankXp, TextStyle.DROP_SHADOW, TextAnchor.MiddleLeft);
		recordText = Text(R(x, 300, 480, 50), "Wins: " + info.m_userWins + "   Losses: " + info.m_userLosses, TextStyle.DROP_SHADOW, TextAnchor.MiddleLeft);
		randomButton = new UIButtonObject(R(x, 362, paperSlip.width, paperSlip.height), R(x, 362, paperSlip.width, paperSlip.height), 0, "Random Opponent", TextStyle.DROP_SHADOW, paperSlip, buttonSpeed, 0.1f, buttonStartScale);
		settingsButton = new UIButtonObject(R(440 + offsetX, 350, buttonSettings.width, buttonSettings.height), R(440 + offsetX, 350, buttonSettings.width, buttonSettings.height), 0, string.Empty, TextStyle.WHITE, buttonSettings, buttonSpeed, 0.2f, buttonStartScale);
		searchTitleText = Text(R(x, 456, 480, 40), "Play someone by name or e-mail:", TextStyle.DROP_SHADOW_SMALL, TextAnchor.MiddleLeft);
		searchTextObject = new UITextObject(R(x, 500, 300, 64), searchName, TextStyle.BLACK, true);
		findButton = new UIButtonObject(R(400 + offsetX, 496, 160, 72), R(400 + offsetX, 496, 160, 72), 0, "Find", TextStyle.DROP_SHADOW, paperSlip, buttonSpeed, 0.3f, buttonStartScale);
		lobbyScreenCollection.AddItem(titleStickerObject);
		lobbyScreenCollection.AddItem(titleObject);
		lobbyScreenCollection.AddItem(paperBackground);
		lobbyScreenCollection.AddItem(headerSticker);
		lobbyScreenCollection.AddItem(rankText);
		lobbyScreenCollection.AddItem(recordText);
		lobbyScreenCollection.AddItem(randomButton);
		lobbyScreenCollection.AddItem(settingsButton);
		lobbyScreenCollection.AddItem(searchTitleText);
		lobbyScreenCollection.AddItem(searchTextObject);
		lobbyScreenCollection.AddItem(findButton);

		// The lists follow, each under its title: my turn, their turn, previous games.
		string[] titles = { "Your Turn", "Their Turn", "Previous Games" };
		float y = 590;
		int row = 0;
		listTitles = new UITextObject[titles.Length];
		gameRows = new FriendsListEntry[rowCount];
		gameRowTypes = new OnlineGameType[rowCount];
		gameRowIndices = new int[rowCount];
		// The status text sits where the first list title would go. It has text only when there
		// are no games, and in that case nothing else is placed there.
		statusText = Text(R(x, y, 480, 60), rowCount == 0 ? "No games yet. Start one!" : string.Empty, TextStyle.DROP_SHADOW, TextAnchor.MiddleCenter);
		lobbyScreenCollection.AddItem(statusText);
		// type walks 0 to 2 and is cast to OnlineGameType, so the titles must stay in the order of
		// the manager's lists.
		for (int type = 0; type < titles.Length; type++)
		{
			// An empty list gets no title and takes no space.
			if (info.m_numberGames[type] == 0)
				continue;
			listTitles[type] = Text(R(x, y, 480, 60), titles[type], TextStyle.DROP_SHADOW, TextAnchor.MiddleLeft);
			lobbyScreenCollection.AddItem(listTitles[type]);
			y += 60;
			// row counts across all lists while i counts within one list, and y moves down one
			// rowHeight per game. Example: with two games in the first list and one previous game,
			// the first title goes at 590 and its rows at 650 and 780. The next title goes at 910
			// and its row at 970, which leaves y at 1100.
			for (int i = 0; i < info.m_numberGames[type]; i++, row++, y += rowHeight)
			{
				gameRowTypes[row] = (OnlineGameType)type;
				gameRowIndices[row] = i;
				gameRows[row] = NewGameRow(onlineMgrScript.GetGame((OnlineGameType)type, i), (OnlineGameType)type, i, x, y);
				lobbyScreenCollection.AddItem(gameRows[row].m_friendText);
				lobbyScreenCollection.AddItem(gameRows[row].m_infoText);
				lobbyScreenCollection.AddItem(gameRows[row].m_playButton);
				lobbyScreenCollection.AddItem(gameRows[row].m_removeButton);
				lobbyScreenCollection.AddItem(gameRows[row].m_divisionLine);
			}
		}
		// The paper grows by middle strips to hold the lists; the collection scrolls once it is
		// taller than the screen.
		paperBackground.ReSize(taskMgrScript.paperTop, taskMgrScript.paperMiddle, taskMgrScript.paperBottom, Mathf.Max(1, Mathf.CeilToInt((y + 20 - 308) / taskMgrScript.paperMiddle.height)));
		// Adds a margin of 260 scaled units below the paper; a short layout takes the screen
		// height instead, so the collection scrolls only when its content is taller than the
		// screen.
		lobbyScreenCollection.SetSize(new Rect(0f, 0f, Screen.width, Mathf.Max(paperBackground.GetTotalHeight() + 260f * TaskManagerScript.uiScaleFactor.y, Screen.height)));

		// friendsButton and backButton are not in the collection; OnGUI draws them on their own,
		// after it.
		friendsButton = new UIButtonObject(R(520 + offsetX, 850, buttonFriends.width, buttonFriends.height), R(520 + offsetX, 850, buttonFriends.width, buttonFriends.height), 0, string.Empty, TextStyle.WHITE, buttonFriends, buttonSpeed, 0.4f, buttonStartScale);
		backButton = new UIButtonObject(R(4 + offsetX, 865, taskMgrScript.buttonBack.width, taskMgrScript.buttonBack.height), R(4 + offsetX, 865, taskMgrScript.buttonBack.width, taskMgrScript.buttonBack.height), 0, string.Empty, TextStyle.WHITE, taskMgrScript.buttonBack, buttonSpeed, 0.423f, buttonStartScale);
		// Every build clears the transition; the callback that rebuilds returns early while
		// transitioningOut is set.
		transitioningOut = false;
	}

	/// <summary>
	/// One game: the opponent, what the game waits for and when it was last played. The play button
	/// takes my turn (or watches the move that lost my opponent the game), or asks for a rematch of a
	/// previous game; the flag resigns a game still running.
	/// </summary>
	public virtual FriendsListEntry NewGameRow(OnlineGame game, OnlineGameType type, int index, float x, float y)
	{
		FriendsListEntry entry = new FriendsListEntry();
		string state;
		// Example: a my-turn game whose tower collapsed reads "You won! Watch the last move". A
		// previous game whose winner id is the player's, with a tower of 12, reads "You won at
		// height 12".
		if (type == OnlineGameType.MY_TURN)
			state = game.m_towerCollapsed ? "You won! Watch the last move" : game.m_newChallengeGame ? "New challenge" : game.m_newRandomGame ? "New random game" : "Your turn";
		else if (type == OnlineGameType.THEIR_TURN)
			state = "Their turn";
		else
			state = (game.m_winnerID == onlineMgrScript.GetUserUniqueID() ? "You won" : "You lost") + " at height " + game.m_towerHeight;
		// Previous games get the rematch texture; all others get the play texture.
		Texture2D playTexture = type == OnlineGameType.PREVIOUS ? buttonRematch : buttonPlay;
		entry.m_friendText = Text(R(x + 80, y, 300, rowHeight * 0.6f), game.m_opponentDisplayName, TextStyle.DROP_SHADOW, TextAnchor.MiddleLeft);
		entry.m_infoText = Text(R(x + 80, y + rowHeight * 0.6f, 400, rowHeight * 0.35f), state + ". Last played " + onlineMgrScript.GetGameDurationString(type, index), TextStyle.BLACK_SMALL, TextAnchor.UpperLeft);
		// The play button is drawn at half its texture size, with its right edge at x + 490 and
		// centred in the row's height.
		Rect rect = R(x + 490 - playTexture.width * 0.5f, y + (rowHeight - playTexture.height * 0.5f) * 0.5f, playTexture.width * 0.5f, playTexture.height * 0.5f);
		entry.m_playButton = new UIButtonObject(rect, rect, 0, string.Empty, TextStyle.WHITE, playTexture, buttonSpeed, 0.01f, buttonStartScale);
		// The play button is off on the opponent's turn, as there is nothing for the player to do.
		entry.m_playButton.SetEnabled(type != OnlineGameType.THEIR_TURN);
		rect = R(x, y + (rowHeight - buttonResign.height) * 0.5f, buttonResign.width, buttonResign.height);
		entry.m_removeButton = new UIButtonObject(rect, rect, 0, string.Empty, TextStyle.WHITE, buttonResign, buttonSpeed, 0.01f, buttonStartScale);
		// The flag is off for finished games, including a my-turn game already won by a collapse.
		entry.m_removeButton.SetEnabled(type != OnlineGameType.PREVIOUS && !game.m_towerCollapsed);
		// A thin strip along the bottom of the row, tinted black below.
		entry.m_divisionLine = new UILineObject(R(x, y + rowHeight - 4, 488, 4), boostsWhiteBGBox);
		entry.m_divisionLine.SetColor(Color.black);
		return entry;
	}

	/// <summary>
	/// Builds a new array on every call: the five fixed buttons at 0 to 4, then each row's play and
	/// resign pair. With three rows there are 11 entries, and row 1's buttons are at 7 and 8.
	/// UpdateTransitionOut relies on the fixed buttons coming first.
	/// </summary>
	public virtual UIButtonObject[] GetButtons()
	{
		UIButtonObject[] buttons = new UIButtonObject[5 + gameRows.Length * 2];
		buttons[0] = randomButton;
		buttons[1] = findButton;
		buttons[2] = settingsButton;
		buttons[3] = friendsButton;
		buttons[4] = backButton;
		for (int i = 0; i < gameRows.Length; i++)
		{
			buttons[5 + i * 2] = gameRows[i].m_playButton;
			buttons[6 + i * 2] = gameRows[i].m_removeButton;
		}
		return buttons;
	}

	public virtual void Update()
	{
		UIButtonObject[] buttons = GetButtons();
		uiInput = parentScript.GetUIInputData();
		sideBlocks.Update(uiInput);
		if (transitioningOut)
		{
			UpdateTransitionOut(buttons);
			return;
		}
		// A found opponent or a fetched game is played once its notice has been up for 3 seconds.
		if (startGamePending && parentScript.GetDisplayPopupDuration() <= 27)
		{
			StartOnlineGame();
			return;
		}
		// Applies only while no list has arrived. A failed connection's error is shown once, since
		// ShowError clears it, and it waits on the same popup duration as the start above.
		if (!dataReady && !onlineMgrScript.GetSuccessfullyConneted() && onlineMgrScript.GetError() != OnlineMgrErrorCodes.None && parentScript.GetDisplayPopupDuration() <= 27)
			ShowError(null);
		// While a popup is up the list neither scrolls nor raises notices, but the buttons still
		// update and animate.
		bool popup = parentScript.GetDisplayPopup();
		if (!popup)
		{
			lobbyScreenCollection.Move(uiInput);
			UpdateNotices();
		}
		bool scrolling = lobbyScreenCollection.GetScrolling();
		for (int i = 0; i < buttons.Length; i++)
		{
			buttons[i].Update(uiInput, scrolling);
			buttons[i].PerformShakeAnimation();
		}
		if (!popup && !scrolling)
		{
			// A touch or press only checks the buttons with false; the action happens on release,
			// through UpdateLobbyInteractions, which checks with true. Returning once a button has
			// acted keeps that same release from reaching UpdatePopupMessagesInteractions, where
			// it would be read against the popup the button just opened.
			if (uiInput.m_touching || uiInput.m_pressed)
			{
				for (int i = 0; i < buttons.Length; i++)
					buttons[i].Check(uiInput.m_position, false);
			}
			else if (uiInput.m_released && UpdateLobbyInteractions())
				return;
			// Escape leaves for the main menu, but only when no popup is shown and the list is not
			// scrolling.
			if (Input.GetKeyUp(KeyCode.Escape))
				Leave(UIStage.MainMenu);
		}
		// Runs every frame and returns at once when no popup is shown.
		UpdatePopupMessagesInteractions();
	}

	/// <summary>
	/// A release on a button; true when it acted.
	/// </summary>
	public virtual bool UpdateLobbyInteractions()
	{
		Vector3 position = uiInput.m_position;
		// Rows are checked first; the first button that takes the release acts and ends the
		// search.
		for (int i = 0; i < gameRows.Length; i++)
		{
			OnlineGame game = onlineMgrScript.GetGame(gameRowTypes[i], gameRowIndices[i]);
			if (gameRows[i].m_playButton.Check(position, true))
			{
				// A finished game starts a new game against the same opponent; m_playerTwoID holds
				// the opponent in every listed game.
				if (gameRowTypes[i] == OnlineGameType.PREVIOUS)
					Challenge(game.m_playerTwoID, game.m_opponentDisplayName, EStatItem.CREATE_REMATCH_GAME, PopupMessageType.LOADING_GAME);
				else
				{
					// resuming tells OnlineResumeGameCompletedCallback that this fetch belongs to
					// the lobby.
					resuming = true;
					onlineMgrScript.ResumeGame(game.m_gameID);
					parentScript.DefinePopup(PopupMessageType.LOADING_GAME, null, PopupType.NOTICE, PopupSize.SMALL);
				}
				return true;
			}
			if (gameRows[i].m_removeButton.Check(position, true))
			{
				// Nothing is sent yet; UpdatePopupMessagesInteractions resigns only on yes.
				resignGameID = game.m_gameID;
				resignName = game.m_opponentDisplayName;
				parentScript.DefinePopup(PopupMessageType.RESIGN_GAME, null, PopupType.YES_NO, PopupSize.SMALL);
				return true;
			}
		}
		if (randomButton.Check(position, true))
		{
			findingRandom = true;
			onlineMgrScript.FindRandomOpponent();
			parentScript.DefinePopup(PopupMessageType.RANDOM_GAME_REQUEST, null, PopupType.NOTICE, PopupSize.SMALL);
		}
		else if (findButton.Check(position, true))
		{
			// An empty search is treated as handled, so the release goes no further.
			searchName = searchTextObject.GetText().Trim();
			if (searchName == string.Empty)
				return true;
			// A case-insensitive match against the player's own display name or e-mail address.
			if (string.Compare(searchName, ProfileManager.GetOnlineUserName_Display(), true) == 0 || string.Compare(searchName, ProfileManager.GetOnlineEmail(), true) == 0)
			{
				parentScript.DefinePopup(PopupMessageType.CANNOT_PLAY_YOURSELF, null, PopupType.OKAY, PopupSize.SMALL);
				return true;
			}
			searching = true;
			onlineMgrScript.FindSpecifiedOpponent(searchName);
			// The popup text is the stored FINDING_OPPONENT string with its <username> placeholder
			// filled in.
			parentScript.DefinePopup(PopupMessageType.FINDING_OPPONENT, MenuControllerScript.PopupMessageString[(int)PopupMessageType.FINDING_OPPONENT].Replace("<username>", searchName), PopupType.NOTICE, PopupSize.SMALL);
		}
		else if (friendsButton.Check(position, true))
			Leave(UIStage.FriendsList);
		else if (settingsButton.Check(position, true))
			Leave(UIStage.GameOptions_AccountSetting);
		else if (backButton.Check(position, true))
			Leave(UIStage.MainMenu);
		else
			return false;
		return true;
	}

	/// <summary>
	/// Once the lists are in and nothing else is shown: a game a link asked to play or a random game
	/// asked for before the lobby opened, then the pending notices, then (once) the prompt for an e-mail address.
	/// </summary>
	public virtual void UpdateNotices()
	{
		// Only one thing is shown per call, in priority order, and each step returns after opening
		// its popup. Update calls this only while no popup is up, so the next item waits until the
		// current one is closed.
		if (!dataReady)
			return;
		// The Take calls read and clear, so each request is acted on once; -1 means there is no
		// linked game.
		int linkedGameID = onlineMgrScript.TakeAutoChallengeOpponent();
		if (linkedGameID != -1)
		{
			resuming = true;
			onlineMgrScript.ResumeGame(linkedGameID);
			parentScript.DefinePopup(PopupMessageType.LOADING_GAME, null, PopupType.NOTICE, PopupSize.SMALL);
			return;
		}
		if (onlineMgrScript.TakeAutoCreateGameForNewUser())
		{
			findingRandom = true;
			onlineMgrScript.FindRandomOpponent();
			parentScript.DefinePopup(PopupMessageType.RANDOM_GAME_REQUEST, null, PopupType.NOTICE, PopupSize.SMALL);
			return;
		}
		// One notice per call; a notice of any type other than REMATCH_REMINDER is taken off
		// without a popup.
		PushStackEntry notice = onlineMgrScript.PopPendingNoticeStack();
		if (notice != null)
		{
			if (notice.m_type == PushNotificationType.REMATCH_REMINDER)
			{
				ProfileManager.SetRemindedAboutRematch(true);
				parentScript.DefinePopup(PopupMessageType.REMATCH_REMINDER, notice.m_message, PopupType.OKAY, PopupSize.SMALL);
			}
			return;
		}
		// Asked once per profile: the displayed flag is set before the popup, whatever the answer.
		if (string.IsNullOrEmpty(ProfileManager.GetOnlineEmail()) && !ProfileManager.GetEmailMessageDisplayed())
		{
			ProfileManager.SetEmailMessageDisplayed(true);
			parentScript.DefinePopup(PopupMessageType.FILL_USER_EMAIL, null, PopupType.YES_NO, PopupSize.MEDIUM);
		}
	}

	public virtual void UpdatePopupMessagesInteractions()
	{
		if (!parentScript.GetDisplayPopup())
			return;
		// NOTICE popups are not handled here; the code that opened them closes or replaces them.
		PopupType popupType = parentScript.GetPopupType();
		PopupMessageType messageType = parentScript.GetPopupMessageType();
		if (popupType == PopupType.OKAY)
		{
			// Acts only on a release over OK.
			if (!parentScript.CheckPopupOKClicked(uiInput) || !uiInput.m_released)
				return;
			parentScript.ClosePopup();
			// Without the server the lobby has nothing to show: back to the main menu.
			if (messageType == PopupMessageType.CONNECTION_FAILED || messageType == PopupMessageType.SERVER_DOWN_MAINTENANCE)
			{
				EndScene();
				parentScript.NavigateBackToMainMenuUI();
			}
		}
		else if (popupType == PopupType.YES_NO)
		{
			bool yes = parentScript.CheckPopupYesClicked(uiInput);
			bool no = parentScript.CheckPopupNoClicked(uiInput);
			// Either answer closes the popup; only the cases below act on the answer.
			if (!uiInput.m_released || !(yes || no))
				return;
			parentScript.ClosePopup();
			if (messageType == PopupMessageType.RESIGN_GAME && yes)
			{
				// resigning makes OnlineDataUpdateCompletedCallback report the result. The manager
				// calls it after the resign request whether the request worked or not.
				resigning = true;
				StatLog.LogStat(EStatItem.RESIGN_MULTIPLAYER_GAME, resignGameID);
				onlineMgrScript.ResignGame(resignGameID);
			}
			else if (messageType == PopupMessageType.FILL_USER_EMAIL && yes)
			{
				// The next lobby's Awake reads this flag to give the reward.
				s_emailPromptAccepted = true;
				Leave(UIStage.GameOptions_AccountSetting);
			}
			else if (messageType == PopupMessageType.CONFIRM_SEND_INVITATION && yes)
				SendInvitation();
			else if (messageType == PopupMessageType.APPLICATION_OUTDATED)
			{
				// Both answers leave the lobby; yes also opens the app's purchase link first.
				if (yes)
					SysInfoLibPlugin.SI_GoToAppPurchaseLink();
				EndScene();
				parentScript.NavigateBackToMainMenuUI();
			}
		}
		else if (popupType == PopupType.SELECTION)
		{
			// One button per search result, in the order the manager returned them.
			for (int i = 0; i < onlineMgrScript.GetNumberUsersFound(); i++)
			{
				if (parentScript.CheckPopupSelectionButtonsClicked(uiInput, i))
				{
					parentScript.ClosePopup();
					ChallengeSearchResult(i);
					return;
				}
			}
			// A release beside the names closes the choice.
			if (uiInput.m_released)
				parentScript.ClosePopup();
		}
	}

	/// <summary>
	/// Plays the user found: added to the friends list first if new (ADDED_FRIEND then shows while
	/// the game is set up).
	/// </summary>
	public virtual void ChallengeSearchResult(int index)
	{
		// The friend is added locally and on the server before the challenge goes out.
		int userID = onlineMgrScript.GetSearchResultUserID(index);
		addedFriend = !ProfileManager.HaveFriendID(userID);
		if (addedFriend)
		{
			ProfileManager.AddFriend(userID);
			StatLog.LogStat(EStatItem.FRIEND_ADDED, 0);
			onlineMgrScript.AddFriend(userID);
		}
		Challenge(userID, onlineMgrScript.GetSearchResultUserDisplayName(index), EStatItem.CREATE_USERNAME_GAME, PopupMessageType.FINDING_OPPONENT);
	}

	/// <summary>
	/// The phone's mail composer, addressed to the e-mail searched for, with an invitation naming the
	/// player; a phone without a mail account is told to set one up.
	/// </summary>
	public virtual void SendInvitation()
	{
		// The plugin returns 0 for no. Either a missing mail feature or no account set up gives
		// NO_EMAIL_ACCOUNT.
		if (CLLibPlugin.CL_IsComposeMailSupported() == 0 || CLLibPlugin.CL_CanComposeMail() == 0)
		{
			parentScript.DefinePopup(PopupMessageType.NO_EMAIL_ACCOUNT, null, PopupType.OKAY, PopupSize.SMALL);
			return;
		}
		string name = ProfileManager.GetOnlineUserName_Display();
		// searchName is the address for which OnlineFindSpecifiedOpponentCallback found no player.
		// The body carries the player's display name and the app's purchase link.
		CLLibPlugin.CL_TriggerComposeMail(searchName, null, null, name + " invites you to play online!", "Let's play a tower game online! Search for my username '" + name + "' and take me on.\n" + SysInfoLibPlugin.SI_GetAppPurchaseLink(), false, null, null, null);
		StatLog.LogStat(EStatItem.INVITED_PLAYER, 0);
	}

	public virtual void Challenge(int userID, string displayName, EStatItem stat, PopupMessageType popup)
	{
		// Stored for the callback: the stat to log and the name for its popups. Used both for
		// rematches and for found users; the popup passed in chooses the notice (LOADING_GAME or
		// FINDING_OPPONENT).
		challengeName = displayName;
		challengeStat = stat;
		onlineMgrScript.StartGameAgainstUser(userID);
		parentScript.DefinePopup(popup, MenuControllerScript.PopupMessageString[(int)popup].Replace("<username>", displayName), PopupType.NOTICE, PopupSize.SMALL);
	}

	/// <summary>
	/// Shows the error the manager reports and clears it. name is the opponent asked for, null for a
	/// random game.
	/// </summary>
	public virtual void ShowError(string name)
	{
		// The error is read and then cleared, so a caller that runs every frame shows it once. Any
		// code not named below, ServerError included, shows CONNECTION_FAILED, whose OK returns to
		// the main menu.
		OnlineMgrErrorCodes error = onlineMgrScript.GetError();
		onlineMgrScript.ClearError();
		if (error == OnlineMgrErrorCodes.UserMaxNumberGamesReached)
			parentScript.DefinePopup(PopupMessageType.MAX_NUMBER_GAMES_REACHED, name == null ? "You have no more free game slots." : name + " has no more free game slots.", PopupType.OKAY, PopupSize.MEDIUM);
		else if (error == OnlineMgrErrorCodes.AccountDoesNotExist)
			parentScript.DefinePopup(PopupMessageType.USER_DOES_NOT_EXIST, name + " is not a user anymore.", PopupType.OKAY, PopupSize.SMALL);
		else if (error == OnlineMgrErrorCodes.RandomMatchNotFound)
			parentScript.DefinePopup(PopupMessageType.RANDOM_GAME_REQUEST, "No opponent is free right now.\nYou will play the next one looking!", PopupType.OKAY, PopupSize.LARGE);
		else if (error == OnlineMgrErrorCodes.AppVersionOutdated)
			parentScript.DefinePopup(PopupMessageType.APPLICATION_OUTDATED, null, PopupType.YES_NO, PopupSize.SMALL);
		else if (error == OnlineMgrErrorCodes.ServerDownForMaintenance)
			parentScript.DefinePopup(PopupMessageType.SERVER_DOWN_MAINTENANCE, null, PopupType.OKAY, PopupSize.SMALL);
		else
			parentScript.DefinePopup(PopupMessageType.CONNECTION_FAILED, null, PopupType.OKAY, PopupSize.SMALL);
	}

	// Into the game scene in online mode, as the game options screen starts a game.
	public virtual void StartOnlineGame()
	{
		// Cleared first so that Update cannot start the game twice before the component is gone.
		startGamePending = false;
		taskMgrScript.ResetRecentlyUnlockedItem();
		EndScene();
		parentScript.NavigateToUIStage(UIStage.Idle);
		// Run on the task manager: EndScene destroys this component, and a coroutine started on a
		// destroyed MonoBehaviour stops.
		taskMgrScript.StartCoroutine(taskMgrScript.StartTutorialScene());
	}

	public virtual void Leave(UIStage stage)
	{
		// The buttons start shrinking; Update stops reading input and calls UpdateTransitionOut
		// until they finish.
		nextStage = stage;
		transitioningOut = true;
		UIButtonObject[] buttons = GetButtons();
		for (int i = 0; i < buttons.Length; i++)
			buttons[i].SetTransitioningOut(true);
	}

	public virtual void UpdateTransitionOut(UIButtonObject[] buttons)
	{
		bool animationComplete = true;
		sideBlocks.SetTransistionOut();
		for (int i = 0; i < buttons.Length; i++)
		{
			buttons[i].Update(uiInput, false);
			buttons[i].PerformShrinkAnimation();
			// Only the five fixed buttons are waited for; the row buttons shrink alongside but may
			// still be animating when the stage changes.
			if (i < 5 && !buttons[i].GetAnimationComplete())
				animationComplete = false;
		}
		if (!animationComplete)
			return;
		EndScene();
		// The main menu has its own navigation call; every other stage goes through
		// NavigateToUIStage.
		if (nextStage == UIStage.MainMenu)
			parentScript.NavigateBackToMainMenuUI();
		else
			parentScript.NavigateToUIStage(nextStage);
	}

	public virtual void EndScene()
	{
		// The texture fields are cleared so that UnloadUnusedAssets can free the textures once
		// nothing holds them.
		onlineTexture = null;
		stickerOnline = null;
		buttonPlay = null;
		buttonRematch = null;
		buttonResign = null;
		buttonFriends = null;
		buttonSettings = null;
		paperSlip = null;
		boostsWhiteBGBox = null;
		// An empty gameRows keeps GetButtons to the five fixed buttons.
		gameRows = new FriendsListEntry[0];
		// A null collection stops OnGUI drawing and makes OnlineDataUpdateCompletedCallback ignore
		// late replies.
		lobbyScreenCollection = null;
		// Object.Destroy takes effect at the end of the frame, so the rest of this call and its
		// caller still run.
		Object.Destroy(this);
		Resources.UnloadUnusedAssets();
	}

	public virtual void OnGUI()
	{
		if (lobbyScreenCollection == null)
			return;
		// The draw order sets what lies on top: side blocks, the scrolling collection, the two
		// fixed buttons, the popup, then the rank-up banner.
		if (Event.current.type == EventType.Repaint || Event.current.type == EventType.Layout)
		{
			sideBlocks.Draw(TaskManagerScript.uiSmallWindowWidth, taskMgrScript.currentUIStage);
			lobbyScreenCollection.Draw();
			friendsButton.Draw();
			backButton.Draw();
			if (parentScript.GetDisplayPopup())
				parentScript.DisplayPopup();
			if (rankUpBanner != null)
				rankUpBanner.Display();
		}
		// The search field takes its clicks and typing from the other events.
		else if (!parentScript.GetDisplayPopup())
			searchTextObject.Draw();
	}

	// Callbacks from the online manager.

	public virtual void OnlineDataUpdateCompletedCallback()
	{
		// The manager calls this after each list refresh, including failed refreshes and failed
		// resigns. It is ignored once the screen has ended or is leaving.
		if (lobbyScreenCollection == null || transitioningOut)
			return;
		// From here on, UpdateNotices may run.
		dataReady = true;
		// A refresh that raised the player's rank shows the rank-up banner once, drawn by this screen.
		if (onlineMgrScript.userOnlineGames.m_userJustLevelledUp == 1)
		{
			onlineMgrScript.userOnlineGames.m_userJustLevelledUp = 0;
			rankUpBanner = AchievementPopup.CreateNewCustom(1);
		}
		if (resigning)
		{
			resigning = false;
			if (onlineMgrScript.GetError() != OnlineMgrErrorCodes.None)
				ShowError(resignName);
			else
				parentScript.DefinePopup(PopupMessageType.RESIGNED_GAME, "You resigned from your game against " + resignName + ".", PopupType.OKAY, PopupSize.SMALL);
		}
		else if (onlineMgrScript.GetError() != OnlineMgrErrorCodes.None)
			ShowError(null);
		else if (parentScript.GetPopupMessageType() == PopupMessageType.CONNECTING_FENNORO_ONLINE)
			parentScript.ClosePopup();
		// Rebuilt after any popup so the lists match the manager's data; the search text survives
		// through searchName.
		SetupScreen();
	}

	public virtual void OnlineResumeGameCompletedCallback()
	{
		// Ignored unless the lobby asked for this fetch.
		if (!resuming)
			return;
		resuming = false;
		// On success the game waits for the popup duration in Update before it starts.
		if (onlineMgrScript.GetError() == OnlineMgrErrorCodes.None)
			startGamePending = true;
		else
			ShowError(null);
	}

	public virtual void OnlineFindRandomOpponentCallback(bool opponentFound)
	{
		// Ignored unless the lobby asked for a random opponent.
		if (!findingRandom)
			return;
		findingRandom = false;
		// On success, logs CREATE_RANDOM_GAME and names the opponent that FindOpponent stored. A
		// failed reply shows its error through ShowError, for example the RandomMatchNotFound
		// message.
		if (opponentFound && onlineMgrScript.GetError() == OnlineMgrErrorCodes.None)
		{
			StatLog.LogStat(EStatItem.CREATE_RANDOM_GAME, 0);
			parentScript.DefinePopup(PopupMessageType.SUCCESS_OPPONENT_FOUND, "Playing " + onlineMgrScript.GetCurrentGameOpponentDisplayName() + "!", PopupType.NOTICE, PopupSize.SMALL);
			startGamePending = true;
		}
		else
			ShowError(null);
	}

	public virtual void OnlineFindSpecifiedOpponentCallback()
	{
		if (!searching)
			return;
		// The order matters: an error comes first. No result for text shaped like an e-mail offers
		// an invitation, while plain no result says not found. One result plays at once, and
		// several open the selection list.
		searching = false;
		if (onlineMgrScript.GetError() != OnlineMgrErrorCodes.None)
			ShowError(searchName);
		else if (onlineMgrScript.GetNumberUsersFound() == 0 && searchName.IndexOf('@') > 0 && searchName.LastIndexOf('.') > searchName.IndexOf('@'))
			parentScript.DefinePopup(PopupMessageType.CONFIRM_SEND_INVITATION, searchName + " is not playing yet.\nSend an invitation?", PopupType.YES_NO, PopupSize.MEDIUM);
		else if (onlineMgrScript.GetNumberUsersFound() == 0)
			parentScript.DefinePopup(PopupMessageType.USER_DOES_NOT_EXIST, searchName + " was not found.", PopupType.OKAY, PopupSize.SMALL);
		else if (onlineMgrScript.GetNumberUsersFound() == 1)
			ChallengeSearchResult(0);
		else
			parentScript.DefinePopup(PopupMessageType.CHOOSE_OPPONENT_FROM_SEARCH, null, PopupType.SELECTION, PopupSize.LARGE);
	}

	public virtual void OnlineConfirmUserExistCallback(bool userFound)
	{
		// Replies not started by Challenge are ignored.
		if (challengeName == null)
			return;
		if (userFound && onlineMgrScript.GetError() == OnlineMgrErrorCodes.None)
		{
			// The stat chosen by Challenge: CREATE_REMATCH_GAME or CREATE_USERNAME_GAME.
			StatLog.LogStat(challengeStat, 0);
			if (addedFriend)
				parentScript.DefinePopup(PopupMessageType.ADDED_FRIEND, MenuControllerScript.PopupMessageString[(int)PopupMessageType.ADDED_FRIEND].Replace("<username>", challengeName), PopupType.NOTICE, PopupSize.SMALL);
			startGamePending = true;
		}
		else
			ShowError(challengeName);
		// Both are reset whatever the result, so the next challenge starts clean.
		addedFriend = false;
		challengeName = null;
	}
}
