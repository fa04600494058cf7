/*
 * Shows a ranked score table as two stacked pages of 25 rows, each page built from three parallel
 * scroll lists for rank, name and score, with medal icons over the first three ranks. Changing the
 * game mode or board type wipes both pages to animated "Retrieving data" placeholders. Update then
 * fills the pages one at a time, checking the top page first. Local boards are read at once from
 * ProfileManager, while global and weekly boards are posted as a form and their comma-separated
 * reply is parsed on later frames. Failures, empty boards and a 30 second timeout put an error
 * text in the rows and in the user title.
 */
using System.Globalization;
using UnityEngine;

[System.Serializable]
public class Leaderboard : UIObject
{
	//display variables
	private VerticalScrollList[] leaderboardNameList;
	private VerticalScrollList[] leaderboardRankList;
	private VerticalScrollList[] leaderboardScoreList;
	
	/// <summary>
	/// Drawn over the rank text of the first three rows of the top page; Draw hides those rank
	/// texts and shows an icon only when its row has an entry.
	/// </summary>
	private UITextureObject numberOneIcon;
	private UITextureObject numberTwoIcon;
	private UITextureObject numberThreeIcon;

	//data variables
	private LeaderboardType m_leaderboardType;
	/// <summary>
	/// Pending server requests; each is polled by its UpdateCollectingData method and set to null
	/// once a reply has been read.
	/// </summary>
	private WWW m_globalLeaderboardWWW;
	private WWW m_weeklyLeaderboardWWW;
	private LeaderboardGameMode m_gameMode;
		
	/// <summary>
	/// Running total of entries filled across both pages since the last wipe; zero after a
	/// completed fetch means the board is empty.
	/// </summary>
	private int numItems;
	//either 0(top list) or 1(bottom list)
	private int currentListIndex; //updated when the currently active collection process ends
	/// <summary>
	/// Page offset of the top page; a list's first rank is (listIndexOffset + its visual offset) *
	/// 25 + 1, so with 0 the bottom page starts at rank 26.
	/// </summary>
	private int listIndexOffset;
	
	/// <summary>
	/// Which array slot acts as the top and which as the bottom page; ClearLeaderboardData resets
	/// them to 0 and 1.
	/// </summary>
	private int topListIndex;
	private int bottomListIndex;
	private int maxItemsPerList; //pagesize
	/// <summary>
	/// Rows in use per list: 25 while loading and the real entry count once filled; it sets the
	/// list bottom Y and which medal icons show.
	/// </summary>
	private int[] numActiveItemsInList;
	
	private float itemHeight;
	
	//data tracking
	private bool collectingData;
	/// <summary>
	/// Set when a list has its data or has failed; Update keeps starting fetches and animating
	/// placeholders until both entries are true.
	/// </summary>
	private bool[] collectedData; //0 - top list, 1 - bottom list
	/// <summary>
	/// Sum of every vertical Move offset, added to the actual list edges to get their on-screen
	/// edges.
	/// </summary>
	private float yPositionOffset;
	private bool reachedEnd;
	
	/// <summary>
	/// Seconds spent with a list still unfilled; each server request resets it, and past
	/// maxTimeoutCounter (30) the current list fails.
	/// </summary>
	private float timeoutCounter;
	private float maxTimeoutCounter;
	
	/// <summary>
	/// Per-list countdown that advances the dot animation every 0.3 seconds.
	/// </summary>
	private float[] updateLoadingListTimer; //0 - top list, 1 - bottom list
	
	/// <summary>
	/// Non-local type or mode changes reset this to zero, and Update starts no fetch until it
	/// exceeds maxInputDelay (1 second), so a request goes out only once the choice has stayed
	/// unchanged for a second.
	/// </summary>
	private float inputDelay;
	private float maxInputDelay;
	
	/// <summary>
	/// User title: name, rank, score and time of the player's own entry, or a status text with
	/// zeros while loading or after a failure.
	/// </summary>
	private string m_userName;
	private int m_userRank;
	private int m_userScore;
	private float m_userTime;
	
	/// <summary>
	/// Builds both pages and the icons before setting mode and type, because those setters wipe and
	/// relabel the lists; mode and type start as INVALID so that a valid argument counts as a
	/// change and the setters run.
	/// </summary>
	public Leaderboard(Rect position, LeaderboardGameMode gameMode, LeaderboardType leaderboardType, Texture2D numberOneTexture, Texture2D numberTwoTexture, Texture2D numberThreeTexture)
	{
		m_position = position;
		
		m_gameMode = LeaderboardGameMode.INVALID;
		m_leaderboardType = LeaderboardType.INVALID;
		
		numActiveItemsInList = new int[2];
		collectedData = new bool[2];
			
		yPositionOffset = 0;
		
		numItems = 0;
		currentListIndex = 0;
		listIndexOffset = 0;
		
		// Page size; also the row count of every scroll list and the endIndex value sent to the
		// server.
		maxItemsPerList = 25;
		
		topListIndex = 0;
		bottomListIndex = 1;
		numActiveItemsInList[0] = maxItemsPerList;
		numActiveItemsInList[1] = maxItemsPerList;
		
		//initialize data tracking variables
		collectedData[0] = false;
		collectedData[1] = false;
		collectingData = false;		
		reachedEnd = false;
		
		maxInputDelay = 1.0f;
		inputDelay = maxInputDelay;
		
		maxTimeoutCounter = 30.0f;
		timeoutCounter = 0;
		
		updateLoadingListTimer = new float[2];
		updateLoadingListTimer[0] = 0;
		updateLoadingListTimer[1] = 0;
		
		//create arrays
		string[] nameArray = null;
		string[] rankArray = null;
		string[] scoreArray = null;
		
		nameArray = new string[maxItemsPerList];
		
		rankArray = new string[maxItemsPerList];
		scoreArray = new string[maxItemsPerList];
		
		//populate names and scores
		int i;
		// Placeholder rows only; WipeLeaderboard, reached through the setters at the end, rewrites
		// every rank, name and score text.
		for(i = 0;i < maxItemsPerList;i++)
		{
			nameArray[i] = "Retrieving data";
			
			rankArray[i] = (i).ToString() + ".";
			scoreArray[i] = "200000";
		}
		
		//insert data
		leaderboardNameList = new VerticalScrollList[2];
		leaderboardRankList = new VerticalScrollList[2];
		leaderboardScoreList = new VerticalScrollList[2];
		
		// Row height scaled to the screen; with uiScaleFactor.y of 1 a row is 60 and a full page
		// 1500 units tall.
		itemHeight = (60 + 0) * Controls.uiScaleFactor.y;

		for(int k = 0;k < leaderboardNameList.Length;k++)
		{
			//base position
			float xPos = position.x;
			// The bottom page (k = 1) starts a full page below the top one, e.g. 1500 units down
			// at scale 1.
			float yPos = position.y + (itemHeight * maxItemsPerList * k);
			
			Rect namePosition = Controls.CreateRect(100, 0, 340, 0);
			namePosition.height = itemHeight * maxItemsPerList;
			namePosition.x += xPos;
			namePosition.y += yPos;
			
			Rect rankPosition = Controls.CreateRect(10, 0, 80, 0);
			rankPosition.height = itemHeight * maxItemsPerList;
			rankPosition.x += xPos;
			rankPosition.y += yPos;
			
			Rect scorePosition = Controls.CreateRect(350, 0, 250, 0);
			scorePosition.height = itemHeight * maxItemsPerList;
			scorePosition.x += xPos;
			scorePosition.y += yPos;
			
			// Item rects hold one row's height, while the list rects above span all 25 rows.
			Rect nameItemSize = Controls.CreateRect(100, 0, 340, 0);
			nameItemSize.height = (60) * Controls.uiScaleFactor.y;
			nameItemSize.x += xPos;
			nameItemSize.y += yPos;
			
			Rect rankItemSize = Controls.CreateRect(10, 0, 80, 0);
			rankItemSize.height = (60) * Controls.uiScaleFactor.y;
			rankItemSize.x += xPos;
			rankItemSize.y += yPos;
			
			Rect scoreItemSize = Controls.CreateRect(350, 0, 250, 0);
			scoreItemSize.height = (60) * Controls.uiScaleFactor.y;
			scoreItemSize.x += xPos;
			scoreItemSize.y += yPos;
			
			leaderboardNameList[k] = new VerticalScrollList(namePosition, nameArray, TextStyle.BLACK, TextAnchor.MiddleLeft,  nameItemSize, 0 * Controls.uiScaleFactor.y);
			leaderboardRankList[k] = new VerticalScrollList(rankPosition, rankArray, TextStyle.BLACK, TextAnchor.MiddleRight,  rankItemSize, 0 * Controls.uiScaleFactor.y);
			leaderboardScoreList[k] = new VerticalScrollList(scorePosition, scoreArray, TextStyle.BLACK, TextAnchor.MiddleRight,  scoreItemSize, 0 * Controls.uiScaleFactor.y);
		}
		
		// Each icon is centred vertically in its row: with a 60 unit row and a 40 unit icon it
		// sits 10 units below the row top. The rank lists must already exist, since their row
		// positions are read here.
		Rect iconRect = Controls.CreateRect(90 - numberOneTexture.width, 0, numberOneTexture);	
		iconRect = Controls.ConvertRectToScreenResolution(iconRect);
		iconRect.y = (leaderboardRankList[0].items[0].m_position.y) + ((itemHeight - iconRect.height) * 0.5f);
		numberOneIcon = new UITextureObject(iconRect, numberOneTexture);
		numberOneIcon.m_position = iconRect;
		
		iconRect.y = (leaderboardRankList[0].items[1].m_position.y) + ((itemHeight - iconRect.height) * 0.5f);
		numberTwoIcon = new UITextureObject(iconRect, numberTwoTexture);
		numberTwoIcon.m_position = iconRect;
		
		iconRect.y = (leaderboardRankList[0].items[2].m_position.y) + ((itemHeight - iconRect.height) * 0.5f);
		numberThreeIcon = new UITextureObject(iconRect, numberThreeTexture);
		numberThreeIcon.m_position = iconRect;
		
		UpdatePositioning();
		
		// Both calls wipe the lists to loading placeholders and log a viewing stat; the mode call
		// logs nothing while the type is still INVALID.
		SetLeaderboardGameMode(gameMode);
		SetLeaderboardType(leaderboardType);
	}
	
	/// <summary>
	/// Scrolls the whole board by offset, moving all six lists and the three icons and recording
	/// the vertical part for the visual edge getters.
	/// </summary>
	public override void Move(Vector2 offset)
	{
		yPositionOffset += offset.y;
		
		for(int i = 0;i < leaderboardNameList.Length;i++)
		{
			leaderboardNameList[i].Move(offset);
			leaderboardRankList[i].Move(offset);
			leaderboardScoreList[i].Move(offset);
		}
		
		numberOneIcon.Move(offset);
		numberTwoIcon.Move(offset);
		numberThreeIcon.Move(offset);
		
		UpdatePositioning();
	}
	
	public override void Draw()
	{
		//top list contains #1 to 25
		//therefore, the top list should always show the icons as long as it's actually top
		//this assumes the client will always have at least 25 items in the leaderboard
		if(listIndexOffset == 0)
		{
			// Rank texts 1 to 3 of the top page give way to the icons; each icon is enabled only
			// when the top page has at least that many active rows.
			leaderboardRankList[0].items[0].SetEnabled(false);
			leaderboardRankList[0].items[1].SetEnabled(false);
			leaderboardRankList[0].items[2].SetEnabled(false);
			
			numberOneIcon.SetEnabled(numActiveItemsInList[0] > 0);
			numberTwoIcon.SetEnabled(numActiveItemsInList[0] > 1);
			numberThreeIcon.SetEnabled(numActiveItemsInList[0] > 2);
		}
		else
		{
			numberOneIcon.SetEnabled(false);
			numberTwoIcon.SetEnabled(false);
			numberThreeIcon.SetEnabled(false);
		}
		
		for(int i = 0;i < leaderboardNameList.Length;i++)
		{
			leaderboardNameList[i].Draw();
			leaderboardRankList[i].Draw();
			leaderboardScoreList[i].Draw();
		}
		
		numberOneIcon.Draw();
		numberTwoIcon.Draw();
		numberThreeIcon.Draw();
	}
	
	/// <summary>
	/// Per frame: poll any pending request, then start the next fetch, then animate placeholders
	/// and count toward the timeout while either page is unfilled.
	/// </summary>
	public override void Update(UIInputData inputData, bool scrolling)
	{
		inputDelay += Time.deltaTime;
		
		// Polling runs before the start check so that when the top page finishes, the bottom
		// page's request can begin in the same frame.
		if(collectingData)
		{
			UpdateCollectingData();
		}
		
		if(!collectingData && inputDelay > maxInputDelay)
		{
			// Pages are fetched one at a time, top first; CollectData reads currentListIndex to
			// pick the start rank and the target lists.
			if(!collectedData[topListIndex])
			{
				currentListIndex = topListIndex;
				CollectData();
			}
			else if(!collectedData[bottomListIndex])
			{
				currentListIndex = bottomListIndex;
				CollectData();
			}
		}

		if(!collectedData[topListIndex] || !collectedData[bottomListIndex])
		{
			// The timeout also counts while Update waits out the input delay, but starting a
			// request resets it.
			timeoutCounter += Time.deltaTime;

			if(!collectedData[topListIndex])
			{
				UpdateLoadingList(topListIndex);
			}

			if(!collectedData[bottomListIndex])
			{
				UpdateLoadingList(bottomListIndex);
			}
			
			// After 30 seconds without both pages filled, the list being fetched fails; when it is
			// the top page, FailedToCollectData fails the bottom page too.
			if(timeoutCounter > maxTimeoutCounter)
			{
				FailedToCollectData("Connection timed out");
			}
		}
		
		UpdatePositioning();
	}
	
	/// <summary>
	/// Shows or hides a whole list and each of its rows, and sets its active row count to 25 or 0
	/// to match.
	/// </summary>
	private void EnableList(int listIndex, bool flag)
	{
		numActiveItemsInList[listIndex] = (flag == true) ? maxItemsPerList : 0;
		
		leaderboardNameList[listIndex].SetEnabled(flag);
		leaderboardRankList[listIndex].SetEnabled(flag);
		leaderboardScoreList[listIndex].SetEnabled(flag);
		
		for(int i = 0;i < maxItemsPerList;i++)
		{
			leaderboardNameList[listIndex].SetItemEnabled(i, flag);
			leaderboardRankList[listIndex].SetItemEnabled(i, flag);
			leaderboardScoreList[listIndex].SetItemEnabled(i, flag);
		}
	}
	
	public virtual float GetListActualTopY()
	{
		// Height of the pages above the top page is added; with listIndexOffset 0 this is
		// m_position.y itself.
		return m_position.y + (listIndexOffset * itemHeight * maxItemsPerList);
	}
	
	public virtual float GetListActualBottomY()
	{
		// Adds the height of every active row in both pages, e.g. at offset 0 with 25 and 7 rows
		// of 60 units, 1920 below m_position.y.
		return m_position.y + (itemHeight * (listIndexOffset * maxItemsPerList + numActiveItemsInList[0] + numActiveItemsInList[1]));
	}
	
	public virtual float GetListVisualTopY()
	{
		// The visual edges add the accumulated Move offset to the actual edges.
		return GetListActualTopY() + yPositionOffset;
	}
	
	public virtual float GetListVisualBottomY()
	{
		return GetListActualBottomY() + yPositionOffset;
	}
	
	public virtual void UpdatePositioning()
	{
		float topY = GetListVisualTopY();
		float bottomY = GetListVisualBottomY();
	}
	
	/// <summary>
	/// A change of type logs a stat and wipes both pages; for a non-local type it also restarts the
	/// input delay so the fetch waits a second, while switching to the local board leaves the delay
	/// as it is.
	/// </summary>
	public virtual void SetLeaderboardType(LeaderboardType leaderboardType)
	{
		if(m_leaderboardType != leaderboardType)
		{
			if(leaderboardType != LeaderboardType.LOCAL)
			{
				inputDelay = 0.0f;
			}
			
			m_leaderboardType = leaderboardType;
			
			SendViewingStats();
			
			WipeLeaderboard();
		}
	}
	
	/// <summary>
	/// Same as SetLeaderboardType, except the delay reset depends on the type already set, since
	/// the type does not change here.
	/// </summary>
	public virtual void SetLeaderboardGameMode(LeaderboardGameMode gameMode)
	{
		if(m_gameMode != gameMode)
		{
			if(m_leaderboardType != LeaderboardType.LOCAL)
			{
				inputDelay = 0.0f;
			}
			
			m_gameMode = gameMode;
			
			SendViewingStats();
			
			WipeLeaderboard();
		}
	}
	
	public virtual LeaderboardType GetLeaderboardType()
	{
		return m_leaderboardType;
	}
	
	public virtual LeaderboardGameMode GetLeaderboardGameMode()
	{
		return m_gameMode;
	}
	
	/// <summary>
	/// Logs one access stat for the current mode and type pair; with either one INVALID nothing is
	/// logged.
	/// </summary>
	public virtual void SendViewingStats()
	{
		if(m_gameMode == LeaderboardGameMode.ARCADE)
		{
			if(m_leaderboardType == LeaderboardType.GLOBAL)
			{
				StatLog.LogStat(EStatItem.ACCESSED_ARCADE_GLOBAL_LEADERBOARD, 0);
			}
			else if(m_leaderboardType == LeaderboardType.WEEKLY)
			{
				StatLog.LogStat(EStatItem.ACCESSED_ARCADE_WEEKLY_LEADERBOARD, 0);
			}
			else if(m_leaderboardType == LeaderboardType.LOCAL)
			{
				StatLog.LogStat(EStatItem.ACCESSED_ARCADE_LOCAL_LEADERBOARD, 0);
			}
		}
		else if(m_gameMode == LeaderboardGameMode.CLASSIC)
		{
			if(m_leaderboardType == LeaderboardType.GLOBAL)
			{
				StatLog.LogStat(EStatItem.ACCESSED_CLASSIC_GLOBAL_LEADERBOARD, 0);
			}
			else if(m_leaderboardType == LeaderboardType.WEEKLY)
			{
				StatLog.LogStat(EStatItem.ACCESSED_CLASSIC_WEEKLY_LEADERBOARD, 0);
			}
			else if(m_leaderboardType == LeaderboardType.LOCAL)
			{
				StatLog.LogStat(EStatItem.ACCESSED_CLASSIC_LOCAL_LEADERBOARD, 0);
			}
		}
	}
	
	/// <summary>
	/// Resets all fetch state and shows loading placeholders on both pages; a request still pending
	/// is no longer polled, since collectingData is cleared.
	/// </summary>
	private void WipeLeaderboard()
	{
		ClearLeaderboardData();
		// A title with score 0 is what UpdateLoadingList animates with dots.
		SetUserTitle("Retrieving data", 0, 0, 0);
		SetupListForLoading(0);
		SetupListForLoading(1);
	}
	
	private void SetupListForLoading(int listIndex)
	{
		EnableList(listIndex, true);
		
		updateLoadingListTimer[listIndex] = 0;
		
		for(int i = 0;i < maxItemsPerList;i++)
		{
			leaderboardNameList[listIndex].SetItemText(i, "Retrieving data");
			// Rank is row + page start + 1, e.g. row 0 of the bottom page at offset 0 reads "26.".
			leaderboardRankList[listIndex].SetItemText(i, (((i + ((listIndexOffset + GetVisualListIndexOffset(listIndex)) *  maxItemsPerList)) + 1).ToString()) + ".");
			leaderboardScoreList[listIndex].SetItemText(i, "");
		}
	}
	
	/// <summary>
	/// Restores the state a fresh board starts from: top page at index 0, bottom at 1, both
	/// unfilled with 25 rows each, nothing in flight and the timeout cleared.
	/// </summary>
	private void ClearLeaderboardData()
	{
		numItems = 0;
		currentListIndex = 0;
		listIndexOffset = 0;
		
		topListIndex = 0;
		bottomListIndex = 1;
		numActiveItemsInList[0] = maxItemsPerList;
		numActiveItemsInList[1] = maxItemsPerList;
		
		//initialize data tracking variables
		collectedData[0] = false;
		collectedData[1] = false;
		collectingData = false;		
		reachedEnd = false;
		
		timeoutCounter = 0;
	}
	
	/// <summary>
	/// Page position of a list relative to the top page: 0 for the top list, 1 for any other index.
	/// </summary>
	private int GetVisualListIndexOffset(int index)
	{
		int listIndexOffset;
		
		if(index == topListIndex)
			listIndexOffset = 0;
		else
			listIndexOffset = 1;
		
		return listIndexOffset;
	}
	
	/// <summary>
	/// Starts a fetch for currentListIndex according to the board type; an INVALID type starts
	/// nothing.
	/// </summary>
	private void CollectData()
	{
		LeaderboardType leaderboardType = m_leaderboardType;
			
		if(leaderboardType == LeaderboardType.GLOBAL)
		{
			CollectGlobalLeaderboardData();
		}
		else if(leaderboardType == LeaderboardType.WEEKLY)
		{
			CollectWeeklyLeaderboardData();
		}
		else if(leaderboardType == LeaderboardType.LOCAL)
		{
			CollectLocalLeaderboardData();
		}
	}
	
	private EProfileLeaderboard GetEProfileLeaderboard()
	{
		// Profile board for the mode: CLASSIC maps to CLASSIC and every other mode, INVALID
		// included, to ARCADE.
		return (m_gameMode == LeaderboardGameMode.ARCADE) ? EProfileLeaderboard.ARCADE : ((m_gameMode == LeaderboardGameMode.CLASSIC) ? EProfileLeaderboard.CLASSIC : EProfileLeaderboard.ARCADE);
	}
		
	/// <summary>
	/// Fills the current list at once from profile data, so collectingData is never set on this
	/// path and UpdateCollectingData has nothing to poll.
	/// </summary>
	private void CollectLocalLeaderboardData()
	{
		if(!collectingData)
		{
			// First entry index for this page: 0 for the top page and 25 for the bottom.
			int startIndex = (listIndexOffset + GetVisualListIndexOffset(currentListIndex)) * maxItemsPerList;
			
			int itemCounter = 0;

			string bestName = ProfileManager.GetBestNameForLeaderboard(GetEProfileLeaderboard());
			int bestScore = ProfileManager.GetBestScoreForLeaderboard(GetEProfileLeaderboard());
			float bestTime = ProfileManager.GetBestTimeForLeaderboard(GetEProfileLeaderboard());
			
			bool notEnteredScore = true;
			
			//find the player's best entry
			for(int i = 0;i < ProfileManager.GetLocalLeaderboardEntryCount();i++)
			{
				// The title takes the first entry matching the player's best name, score and time
				// exactly, and its rank is that entry's position plus one.
				if(i < ProfileManager.GetLocalLeaderboardEntryCount())
				{
					string itemName = ProfileManager.GetLocalLeaderboardItemName(GetEProfileLeaderboard(), i);
					int itemScore = ProfileManager.GetLocalLeaderboardItemScore(GetEProfileLeaderboard(), i);
					float itemTime = ProfileManager.GetLocalLeaderboardItemTime(GetEProfileLeaderboard(), i);
										
					if(itemName == bestName && itemScore == bestScore && itemTime == bestTime)
					{
						//displaying # (rank), name (whichever occurred first), score, time
						SetUserTitle(itemName, i + 1, itemScore, itemTime);
						
						notEnteredScore = false;
						
						break;
					}
				}
			}
			
			// With no exact match the title says the player has no score.
			if(notEnteredScore)
			{
				SetUserTitle("You haven\'t entered a score", 0, 0, 0);
			}
			
			for(int i = 0;i < maxItemsPerList;i++) 
			{
				// Rows past the last stored entry are hidden; the rest get rank index + 1 and the
				// formatted score.
				int index = i + startIndex;
				
				if(index < ProfileManager.GetLocalLeaderboardEntryCount())
				{
					string itemName = ProfileManager.GetLocalLeaderboardItemName(GetEProfileLeaderboard(), index);
					int itemScore = ProfileManager.GetLocalLeaderboardItemScore(GetEProfileLeaderboard(), index);
					float itemTime = ProfileManager.GetLocalLeaderboardItemTime(GetEProfileLeaderboard(), index);
					
					int itemValue = index + 1;
					
					// The time is written with the invariant culture because
					// GetScoreAndTimeInString parses it back the same way in classic mode.
					string itemText = GetScoreAndTimeInString(itemScore.ToString(), itemTime.ToString(CultureInfo.InvariantCulture));
					
					leaderboardNameList[currentListIndex].SetItemEnabled(i, true);
					leaderboardRankList[currentListIndex].SetItemEnabled(i, true);
					leaderboardScoreList[currentListIndex].SetItemEnabled(i, true);

					leaderboardNameList[currentListIndex].SetItemText(i, itemName);
					leaderboardRankList[currentListIndex].SetItemText(i, (itemValue).ToString() + ".");
					leaderboardScoreList[currentListIndex].SetItemText(i, itemText);
					
					itemCounter++;
				}
				else
				{
					leaderboardNameList[currentListIndex].SetItemEnabled(i, false);
					leaderboardRankList[currentListIndex].SetItemEnabled(i, false);
					leaderboardScoreList[currentListIndex].SetItemEnabled(i, false);
					
					reachedEnd = true;
				}
			}
			
			numItems += itemCounter;
			
			//check if empty
			if(numItems == 0)
			{
				// numItems counts both pages, so only a board with no entries at all fails here,
				// and the error text replaces the rows and the title.
				FailedToCollectData("Empty Scoreboard");
				ReachedListEnd();
			}
			else
			{
				// Success marks this page filled and sets its active rows to the entries found,
				// e.g. 7 for a board of 32 fetched as the bottom page.
				collectedData[currentListIndex] = true;
				
				numActiveItemsInList[currentListIndex] = itemCounter;
				
				collectingData = false;
			}
		}
	}
	
	/// <summary>
	/// Posts a request for one page of the global board, whose reply is read on later frames by
	/// UpdateCollectingData_Global; game modes other than CLASSIC ask for the arcade board.
	/// </summary>
	private void CollectGlobalLeaderboardData()
	{
		if(!collectingData)
		{
			WWWForm form = new WWWForm();
			
			string hardwareId = SysInfoLibPlugin.SI_GetHardwareID();
			
			string encryptedHardwareId = OnlineMultiplayerManagerScript.EncryptString(hardwareId);
				
			string url = SysInfoLibPlugin.SI_GetLeaderboardHostRoot(0) + "getFennoroLeaderboard.php";
			
			form.AddField("type", (m_gameMode == LeaderboardGameMode.ARCADE) ? "arcade" : ((m_gameMode == LeaderboardGameMode.CLASSIC) ? "classic" : "arcade"));
			form.AddField("deviceID", encryptedHardwareId);
			// startIndex is the page's first entry index (0 or 25), and endIndex is sent the page
			// size, 25.
			form.AddField("startIndex", (listIndexOffset + GetVisualListIndexOffset(currentListIndex)) * maxItemsPerList);
			form.AddField("endIndex", maxItemsPerList);
			
			m_globalLeaderboardWWW = new WWW(url, form);
			// collectingData blocks further requests until the reply is handled or the fetch
			// fails, and the timeout restarts for this request.
			collectingData = true;
			
			timeoutCounter = 0;
		}
	}
	
	/// <summary>
	/// Same request as the global one, with the weekly board names.
	/// </summary>
	private void CollectWeeklyLeaderboardData()
	{
		if(!collectingData)
		{
			WWWForm form = new WWWForm();
			
			string hardwareId = SysInfoLibPlugin.SI_GetHardwareID();
			
			string encryptedHardwareId = OnlineMultiplayerManagerScript.EncryptString(hardwareId);
				
			string url = SysInfoLibPlugin.SI_GetLeaderboardHostRoot(0) + "getFennoroLeaderboard.php";
			
			form.AddField("type", (m_gameMode == LeaderboardGameMode.ARCADE) ? "arcadeweekly" : ((m_gameMode == LeaderboardGameMode.CLASSIC) ? "classicweekly" : "arcadeweekly"));
			form.AddField("deviceID", encryptedHardwareId);
			form.AddField("startIndex", (listIndexOffset + GetVisualListIndexOffset(currentListIndex)) * maxItemsPerList);
			form.AddField("endIndex", maxItemsPerList);
			
			m_weeklyLeaderboardWWW = new WWW(url, form);
			collectingData = true;
			
			timeoutCounter = 0;
		}
	}
	
	private void UpdateCollectingData()
	{
		LeaderboardType leaderboardType = m_leaderboardType;
			
		if(leaderboardType == LeaderboardType.GLOBAL)
		{
			UpdateCollectingData_Global();
		}
		else if(leaderboardType == LeaderboardType.WEEKLY)
		{
			UpdateCollectingData_Weekly();
		}
		else if(leaderboardType == LeaderboardType.LOCAL)
		{
			// Local boards are filled synchronously in CollectLocalLeaderboardData, so there is
			// nothing to poll.
			return;
		}
	}
	
	/// <summary>
	/// Animates the loading text every 0.3 seconds: each row name gains a dot until it ends in
	/// three, then drops them, so "Retrieving data" cycles through one, two and three dots and back
	/// every four ticks.
	/// </summary>
	private void UpdateLoadingList(int listIndex)
	{
		updateLoadingListTimer[listIndex] -= Time.deltaTime;
		
		if(updateLoadingListTimer[listIndex] <= 0.0f)
		{
			updateLoadingListTimer[listIndex] = 0.3f;
			
			// The title animates only for the list being fetched and only while the title score is
			// 0. Each dot is paired with a leading space, and at three of each Substring(3, Length
			// - 6) removes both, e.g. "   Retrieving data..." of 21 characters back to its 15
			// characters.
			if(m_userScore == 0 && currentListIndex == listIndex)
			{
				if(m_userName.Contains("..."))
					m_userName = m_userName.Substring(3, m_userName.Length - 6);
				else
					m_userName = " " + m_userName + ".";
			}
		
			for(int i = 0;i < maxItemsPerList;i++)
			{
				string name = leaderboardNameList[listIndex].GetItemText(i);
				
				if(name.Contains("..."))
					name = name.Substring(0, name.Length - 3);
				else
					name += ".";
				
				leaderboardNameList[listIndex].SetItemText(i, name);
			}
		}
	}
	
	/// <summary>
	/// Handles the global reply once the request is done. When field 0 is "0", entry groups start
	/// at field 0 and the title is left as it is; otherwise field 1 is the user's rank, "0" when
	/// the user has none. Entries come in groups of four whose last three fields are name, score
	/// and time.
	/// </summary>
	private void UpdateCollectingData_Global()
	{
		//place data from query
		if(collectingData)
		{
			string[] nameString = new string[maxItemsPerList];
			string[] scoreString = new string[maxItemsPerList];
			string[] timeString = new string[maxItemsPerList];
		
			//go to error specific or highest catch-all first
			if(m_globalLeaderboardWWW.error != null)
			{
				// A request error fails this page, and a failing top page also fails the bottom
				// one.
				FailedToCollectData("Failed retrieving data");
			}
			else
			{
				bool parseError = false;
				
				// Until the request is done nothing else happens, and the next Update polls again.
				if(m_globalLeaderboardWWW.isDone) 
				{
					string leaderboardData = m_globalLeaderboardWWW.text;
					
					int leaderboardIndex = 0;
					
					//process data
					string[] data = leaderboardData.Split(',');
				
					int dataIndex = 0;
					bool nonZeroScore = false;
		
					// A one-field reply other than "0" (an error text without commas) has no
					// user rank to read, so it fails the fetch.
					if(data.Length < 2 && data[0] != "0")
					{
						parseError = true;
					}
					else if(data[0] == "0")
					{
						//no database error
						nonZeroScore = true;
					}
					else if(data[1] == "0")
					{
						// The user has no rank on this board, so the title says so and entries
						// start at field 2.
						dataIndex = 2;
					
						//if 0, reached end before reaching a specific position
						SetUserTitle("You haven\'t entered a score", 0, 0, 0);
					}
					else
					{
						// Fields 1 to 4 hold the user's rank, name, score and time, the time
						// written with "." as the decimal mark; entries start at field 5.
						dataIndex = 5;
						
						int userRank = int.Parse(data[1]);
						string userName = data[2];
						int userScore = int.Parse(data[3]);
						float userTime = float.Parse(data[4], CultureInfo.InvariantCulture);
					
						SetUserTitle(userName, userRank, userScore, userTime);
					}
					
					if(parseError)
					{
						FailedToCollectData("Failed retrieving data");
					}
					else
					{				
						// A group is read only while more than four fields remain from its start,
						// so the last group needs at least one more field after it: with entries
						// from field 5 and 14 fields, groups at 5 and 9 are read and field 13 is
						// not.
						for(int i = dataIndex;i < data.Length - 4;i += 4)
						{
							nameString[leaderboardIndex] = data[i + 1];
							scoreString[leaderboardIndex] = data[i + 2];
							timeString[leaderboardIndex] = data[i + 3];
							
							leaderboardIndex += 1;
						}
						
						// Filled rows get rank page start + row + 1; each row with no entry is
						// hidden and calls ReachedListEnd, which on the top page hides the bottom
						// page.
						for(int i = 0;i < maxItemsPerList;i++) 
						{	
							if(i < leaderboardIndex)
							{
								int itemValue = i + ((listIndexOffset + GetVisualListIndexOffset(currentListIndex)) * maxItemsPerList) + 1;
								
								string itemText = GetScoreAndTimeInString(scoreString[i], timeString[i]);
								
								leaderboardNameList[currentListIndex].SetItemEnabled(i, true);
								leaderboardRankList[currentListIndex].SetItemEnabled(i, true);
								leaderboardScoreList[currentListIndex].SetItemEnabled(i, true);
								
								leaderboardNameList[currentListIndex].SetItemText(i, nameString[i]);
								leaderboardRankList[currentListIndex].SetItemText(i, (itemValue).ToString() + ".");
								leaderboardScoreList[currentListIndex].SetItemText(i, itemText);
							}
							else
							{
								leaderboardNameList[currentListIndex].SetItemEnabled(i, false);
								leaderboardRankList[currentListIndex].SetItemEnabled(i, false);
								leaderboardScoreList[currentListIndex].SetItemEnabled(i, false);
								
								ReachedListEnd();
							}
						}
						
						numItems += leaderboardIndex;
						
						//check if empty
						if(numItems == 0)
						{
							// Only a board with no entries in either page fails as empty, e.g. a
							// reply of just "0".
							FailedToCollectData("Empty Scoreboard");
							ReachedListEnd();
						}
						else
						{
							// Clearing collectingData lets Update start the next page's request.
							numActiveItemsInList[currentListIndex] = leaderboardIndex;
							collectedData[currentListIndex] = true;
							
							collectingData = false;
						}
					}
					
					// Dropped after every completed reply, whether it parsed or failed.
					m_globalLeaderboardWWW = null;
				}
			}
		}
	}
	
	/// <summary>
	/// Same parsing as UpdateCollectingData_Global, applied to the weekly request.
	/// </summary>
	private void UpdateCollectingData_Weekly()
	{
		//place data from query
		if(collectingData)
		{
			string[] nameString = new string[maxItemsPerList];
			string[] scoreString = new string[maxItemsPerList];
			string[] timeString = new string[maxItemsPerList];
		
			//go to error specific or highest catch-all first
			if(m_weeklyLeaderboardWWW.error != null)
			{
				FailedToCollectData("Failed retrieving data");
			}
			else
			{
				bool parseError = false;
				
				if(m_weeklyLeaderboardWWW.isDone) 
				{
					string leaderboardData = m_weeklyLeaderboardWWW.text;
					
					int leaderboardIndex = 0;
					
					//process data
					string[] data = leaderboardData.Split(',');
				
					int dataIndex = 0;
					bool nonZeroScore = false;
		
					if(data.Length < 2 && data[0] != "0")
					{
						parseError = true;
					}
					else if(data[0] == "0")
					{
						//no database error
						nonZeroScore = true;
					}
					else if(data[1] == "0")
					{
						dataIndex = 2;
					
						//if 0, reached end before reaching a specific position
						SetUserTitle("You haven\'t entered a score", 0, 0, 0);
					}
					else
					{
						dataIndex = 5;
						
						int userRank = int.Parse(data[1]);
						string userName = data[2];
						int userScore = int.Parse(data[3]);
						float userTime = float.Parse(data[4], CultureInfo.InvariantCulture);
					
						SetUserTitle(userName, userRank, userScore, userTime);
					}
					
					if(parseError)
					{
						FailedToCollectData("Failed retrieving data");
					}
					else
					{				
						for(int i = dataIndex;i < data.Length - 4;i += 4)
						{
							nameString[leaderboardIndex] = data[i + 1];
							scoreString[leaderboardIndex] = data[i + 2];
							timeString[leaderboardIndex] = data[i + 3];
							
							leaderboardIndex += 1;
						}
						
						for(int i = 0;i < maxItemsPerList;i++) 
						{	
							if(i < leaderboardIndex)
							{
								int itemValue = i + ((listIndexOffset + GetVisualListIndexOffset(currentListIndex)) * maxItemsPerList) + 1;
								
								string itemText = GetScoreAndTimeInString(scoreString[i], timeString[i]);
								
								leaderboardNameList[currentListIndex].SetItemEnabled(i, true);
								leaderboardRankList[currentListIndex].SetItemEnabled(i, true);
								leaderboardScoreList[currentListIndex].SetItemEnabled(i, true);
								
								leaderboardNameList[currentListIndex].SetItemText(i, nameString[i]);
								leaderboardRankList[currentListIndex].SetItemText(i, (itemValue).ToString() + ".");
								leaderboardScoreList[currentListIndex].SetItemText(i, itemText);
							}
							else
							{
								leaderboardNameList[currentListIndex].SetItemEnabled(i, false);
								leaderboardRankList[currentListIndex].SetItemEnabled(i, false);
								leaderboardScoreList[currentListIndex].SetItemEnabled(i, false);
								
								ReachedListEnd();
							}
						}
						
						numItems += leaderboardIndex;
						
						//check if empty
						if(numItems == 0)
						{
							FailedToCollectData("Empty Scoreboard");
							ReachedListEnd();
						}
						else
						{
							numActiveItemsInList[currentListIndex] = leaderboardIndex;
							collectedData[currentListIndex] = true;
							
							collectingData = false;
						}
					}
					
					m_weeklyLeaderboardWWW = null;
				}
			}
		}
	}
	
	/// <summary>
	/// Stores the user title; UpdateLoadingList animates the name while the score is 0, and the
	/// getters at the end return these fields.
	/// </summary>
	public virtual void SetUserTitle(string name, int rank, int score, float time)
	{
		m_userName = name;
		m_userRank = rank;
		m_userScore = score;
		m_userTime = time;
	}
	
	/// <summary>
	/// Writes the error text into the first name row of the failing list, enabled only when that
	/// list is the bottom list, and hides every other row. It then marks the list filled with no
	/// active rows, so Update neither fetches nor animates it again.
	/// </summary>
	public virtual void FailedToCollectData(string error)
	{
		SetUserTitle(error, 0, 0, 0);
		
		leaderboardNameList[currentListIndex].SetItemEnabled(0, currentListIndex == bottomListIndex);
		leaderboardRankList[currentListIndex].SetItemEnabled(0, false);
		leaderboardScoreList[currentListIndex].SetItemEnabled(0, false);
		
		leaderboardNameList[currentListIndex].SetItemText(0, error);
				
		for(int i = 1;i < maxItemsPerList;i++)
		{
			leaderboardNameList[currentListIndex].SetItemEnabled(i, false);
			leaderboardRankList[currentListIndex].SetItemEnabled(i, false);
			leaderboardScoreList[currentListIndex].SetItemEnabled(i, false);
			
			// On the top list this hides the whole bottom list.
			ReachedListEnd();
		}
		
		numActiveItemsInList[currentListIndex] = 0;
		
		collectedData[currentListIndex] = true;
		
		collectingData = false;
		
		//check if failing against the top list
		//on fail, if the top list fails to collect, fail the bottom list as well
		if(currentListIndex == topListIndex)
		{
			// currentListIndex is switched so the recursive call acts on the bottom list and then
			// restored; the bottom call does not recurse again.
			currentListIndex = bottomListIndex;
			FailedToCollectData(error);
			currentListIndex = topListIndex;
		}
	}
	
	/// <summary>
	/// Called when a page runs out of entries or fails; on the top page it marks that page filled
	/// and hides the bottom page, setting its active rows to 0.
	/// </summary>
	private void ReachedListEnd()
	{
		//if this is in the top list and we end early, there's no need for a second list
		//this assumes data is collected in a sequential order
		if(currentListIndex == topListIndex)
		{
			collectedData[currentListIndex] = true;
			EnableList(bottomListIndex, false);
		}
	}
	
	/// <summary>
	/// Formats a time string for display, e.g. "45.5" becomes "45:30" and "5.25" becomes "05:15".
	/// </summary>
	public static string ConvertFloatStringToTimeString(string timeString)
	{
		return ConvertTimeFloatToTimeString(ConvertFloatStringToTimeFloat(timeString));
	}
	
	/// <summary>
	/// Keeps the whole part and turns the fraction into sixtieths held in two decimal places,
	/// rounded to hundredths: 45.5 gives 45 + 30 * 0.01 = 45.3.
	/// </summary>
	private static float ConvertFloatStringToTimeFloat(string timeString)
	{
		float intermediate = float.Parse(timeString, CultureInfo.InvariantCulture);
		int seconds = (int)Mathf.Floor(intermediate);
		float fraction = intermediate - seconds;
		intermediate = seconds + ((fraction * 60) * 0.01f);
		intermediate = Mathf.Round((intermediate * 100)) * 0.01f;
		return intermediate;
	}
	
	/// <summary>
	/// Pads or cuts the text to two decimals, adds a leading zero to a one-digit whole part and
	/// swaps the decimal point for a colon: 7 gives "07:00" and 45.3 gives "45:30".
	/// </summary>
	private static string ConvertTimeFloatToTimeString(float time)
	{
		// The time is written with "." as the decimal mark whatever the device's culture.
		string convertedTime = time.ToString(CultureInfo.InvariantCulture);
		int index = convertedTime.IndexOf(".");
		if(index < 0)
		{
			convertedTime = convertedTime + ".00";
		}
		else if(index == convertedTime.Length - 2)
		{
			convertedTime = convertedTime + "0";
		}
		else
		{
			convertedTime = convertedTime.Substring(0, index + 3);
		}
		
		index = convertedTime.IndexOf(".");
		
		if(index == 1)
			convertedTime = "0" + convertedTime;
		
		convertedTime = convertedTime.Replace(".", ":"); 
		
		return convertedTime;
	}

	/// <summary>
	/// Inserts a comma before each group of three digits counted from the right; strings of three
	/// characters or fewer come back unchanged.
	/// </summary>
	public static string AddCommasToScore(string score)
	{
		string initialScore = score;
		string commaScore = initialScore;
		
		//add commas every 3 digits
		if(initialScore.Length > 3)
		{
			// The leading group holds Length % 3 characters: "1234567" gives "1", then ",234" and
			// ",567", while "123456" has no leading group, so no comma comes before "123".
			int offset =  initialScore.Length % 3;
			commaScore = (offset > 0) ? initialScore.Substring(0, offset) : "";
			// Integer division already truncates, and the loop runs once per three-character group
			// after the leading one.
			for(int i = 0;i < Mathf.Floor(initialScore.Length / 3);i++)
			{
				if(offset != 0 || i != 0)
					commaScore = commaScore + ",";
				
				commaScore = commaScore + initialScore.Substring(offset + (3 * i), 3);
			}
		}
		
		return commaScore;
	}
	
	/// <summary>
	/// Score with commas, plus "/" and the formatted time in classic mode, e.g. "12345" and "45.5"
	/// give "12,345/45:30"; the time must use "." as its decimal mark.
	/// </summary>
	private string GetScoreAndTimeInString(string score, string time)
	{
		string scoreString = AddCommasToScore(score);
		
		if(m_gameMode == LeaderboardGameMode.CLASSIC)
			scoreString = scoreString + "/" + ConvertFloatStringToTimeString(time.ToString());
		
		return scoreString;
	}
	
	public virtual string GetUserName()
	{
		return m_userName;
	}
	
	public virtual int GetUserRank()
	{
		return m_userRank;
	}
	
	public virtual int GetUserScore()
	{
		return m_userScore;
	}
	
	public virtual float GetUserTime()
	{
		return m_userTime;
	}
}
