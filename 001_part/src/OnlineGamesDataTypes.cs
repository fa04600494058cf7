/*
 * Keeps the client's record of online play. OnlineGame describes one game, and
 * OnlineGamesInformation holds the active game, the user's stats and game lists per category.
 * m_gamesList and m_numberGames are both indexed by OnlineGameType cast to int, and only the first
 * m_numberGames entries of each fixed-size array are valid. Add, Move and Remove keep that prefix
 * packed, and the arrays must already be allocated with room before they are called.
 * GameUpdateInformation carries the same count and list shape.
 */
using UnityEngine;

// helper classes to do with online gaming.
[System.Serializable]
public class OnlineGame {
	public int m_gameID;
	public int m_playerOneID;
	public int m_playerTwoID;
	public int m_winnerID;
	public int m_towerHeight;
	public string m_dateCreated;
	public string m_dateLastMove;
	public string m_opponentName;
	public string m_opponentDisplayName;
	public string m_opponentRank;
	public int m_opponentRankValue;
	public int m_opponentWins;
	public int m_opponentLosses;
	public bool m_towerCollapsed;
	public bool m_newChallengeGame;
	public bool m_newRandomGame;
	public bool m_userTwoNeedsNotification;
	/// <summary>
	/// This is the sort key, where lower means played more recently. New and moved games are set to
	/// 0 so they come first.
	/// </summary>
	public int m_secsSinceLastPlayed;
}

[System.Serializable]
public class OnlineGameList {
	public OnlineGame[] m_games;
}

[System.Serializable]
public class GameUpdateInformation {
	public int m_totalNumberGames;
	/// <summary>
	/// Per-category counts that run in parallel with m_gamesList.
	/// </summary>
	public int[] m_numberGames;
	public OnlineGameList[] m_gamesList;
}


/////////////////////////////////////////////////////////////

[System.Serializable]
public class OnlineGamesInformation {
	
	// details from the active game whilst playing multiplayer.
	public int m_currentOnlineGameID;
	public int m_gameMoveCount;
	public int m_towerHeight;
	public int m_currentGameOpponentID;
	public float m_currentGameWinnerXP;
	public float m_currentGameLoserXP;
	public float m_currentGameSuccessfulMoveXP;
	public float m_gameRunningTime;
	
	
	public bool m_createNewGame;
	public bool m_resumingGame;
	public bool m_newGameIsRandomGame;
	public bool m_gameEndedByTowerCollapse;
	public bool m_gameCompleted;
	public bool m_postingDataCompleted;
	
	public string m_currentGameOpponentEmail;
	public string m_currentGameOpponentName;
	public string m_currentGameOpponentDisplayName;
	
	public string m_lastGameOpponentName;
	public string m_lastGameOpponentDisplayName;
	
	public string m_currentGameMessage;
	
	
	
	// common to both single and multiplayer
	public bool m_successfullyOnline;
	public bool m_searchingForRandomOpponent;
	
	// user details
	public int m_uniqueUserID;
	public string m_userRank;
	public int m_userRankValue;
	public int m_userWins;
	public int m_userLosses;
	public float m_userXP;
	public float m_userPrevRankXp;
	public float m_userNextRankXp;
	public int m_userJustLevelledUp;
	
	// games lists
	public int m_totalNumberGames;
	/// <summary>
	/// m_numberGames for a category is how many leading entries of that category's m_games are
	/// valid.
	/// </summary>
	public int[] m_numberGames;
	public OnlineGameList[] m_gamesList;
	
	/// <summary>
	/// Marks that no game is active, using -1 for the game and opponent IDs.
	/// </summary>
	public virtual void ClearCurrentGameInformation()
	{
		m_currentOnlineGameID = -1;
		m_gameMoveCount = 0;
		m_towerHeight = 0;
		m_currentGameOpponentID = -1;
		m_currentGameWinnerXP = 0;
		m_currentGameLoserXP = 0;
		m_currentGameSuccessfulMoveXP = 0;
		m_gameRunningTime = 0;
		
		m_createNewGame = false;
		m_resumingGame = false;
		m_newGameIsRandomGame = false;	
		m_gameEndedByTowerCollapse = false;
		m_gameCompleted = false;
		 
		m_postingDataCompleted = false;
		
		// The names are copied into the last-game fields before being blanked; doing these steps
		// in the other order would lose them.
		m_lastGameOpponentName = m_currentGameOpponentName;
		m_lastGameOpponentDisplayName = m_currentGameOpponentDisplayName;
		m_currentGameOpponentEmail = "";
		m_currentGameOpponentName = "";
		m_currentGameOpponentDisplayName = "";
		
		m_currentGameMessage = null;
		
	}
	
	/// <summary>
	/// An exchange sort, ascending by seconds since last play, that puts the most recently played
	/// game at index 0. Only the first numberGames entries are compared, and equal values are never
	/// swapped.
	/// </summary>
	private void SortGamesByTimeLastPlayed( OnlineGame[] gamesTable, int numberGames )
	{
		OnlineGame tempGame = null;

		// sorting by time 
		for( int i = 0; i < numberGames-1; i++ )
		{
			for( int j = i; j < numberGames; j++ )
			{
				if( gamesTable[i].m_secsSinceLastPlayed > gamesTable[j].m_secsSinceLastPlayed)
				{
					tempGame = gamesTable[i];
					gamesTable[i] = gamesTable[j];
					gamesTable[j] = tempGame;
				}
			}			
		}
		
	}
	
	/// <summary>
	/// Writes the game into the first unused slot, increases both counts, then re-sorts. Example:
	/// with existing games at 30, 60 and 90 seconds and the new game in slot 3 at 0, the sort gives
	/// 0, 30, 60, 90, putting the new game first.
	/// </summary>
	public virtual void AddGameToGames( OnlineGameType gameType, int gameID, int opponentID, string opponentName, string opponentDisplayName, string opponentEmail, bool towerCollapsed, int towerHeight, int winnerID, bool newRandom )
	{
		m_gamesList[(int)gameType].m_games[m_numberGames[ (int)gameType ]] = new OnlineGame();
		
		m_gamesList[(int)gameType].m_games[m_numberGames[ (int)gameType ]].m_gameID = gameID;
		m_gamesList[(int)gameType].m_games[m_numberGames[ (int)gameType ]].m_playerOneID = m_uniqueUserID;
		m_gamesList[(int)gameType].m_games[m_numberGames[ (int)gameType ]].m_playerTwoID = opponentID;
		m_gamesList[(int)gameType].m_games[m_numberGames[ (int)gameType ]].m_winnerID = winnerID;
		m_gamesList[(int)gameType].m_games[m_numberGames[ (int)gameType ]].m_towerHeight = towerHeight;
		m_gamesList[(int)gameType].m_games[m_numberGames[ (int)gameType ]].m_dateCreated = "";
		m_gamesList[(int)gameType].m_games[m_numberGames[ (int)gameType ]].m_dateLastMove = "";
		m_gamesList[(int)gameType].m_games[m_numberGames[ (int)gameType ]].m_opponentName = opponentName;
		m_gamesList[(int)gameType].m_games[m_numberGames[ (int)gameType ]].m_opponentDisplayName = opponentDisplayName;
		m_gamesList[(int)gameType].m_games[m_numberGames[ (int)gameType ]].m_towerCollapsed = towerCollapsed;
		// A game counts as a challenge exactly when it is not a random game.
		m_gamesList[(int)gameType].m_games[m_numberGames[ (int)gameType ]].m_newChallengeGame = !newRandom;
		m_gamesList[(int)gameType].m_games[m_numberGames[ (int)gameType ]].m_newRandomGame = newRandom;
		m_gamesList[(int)gameType].m_games[m_numberGames[ (int)gameType ]].m_userTwoNeedsNotification = false;
		m_gamesList[(int)gameType].m_games[m_numberGames[ (int)gameType ]].m_secsSinceLastPlayed = 0;
				
		
		m_numberGames[(int)gameType]++;
		m_totalNumberGames++;

		SortGamesByTimeLastPlayed(m_gamesList[(int)gameType].m_games, m_numberGames[ (int)gameType ]);
		
	}
			
	public virtual void MoveGameInGames( OnlineGameType dstGameType, OnlineGameType srcGameType, int gameID, int updatedTowerHeight )
	{
		int i;
		int j;
		
		for( i = 0; i < m_numberGames[(int)srcGameType]; i++ )
            if( m_gamesList[(int)srcGameType].m_games[i].m_gameID == gameID)
                break;
		
		if( i < m_numberGames[(int)srcGameType] )
		{
			// Shifts the whole destination array right by one, dropping its last element even if
			// that lies beyond the count, to make room at the front.
			for( j = m_gamesList[(int)dstGameType].m_games.Length -1; j > 0; j-- )
				m_gamesList[(int)dstGameType].m_games[j] = m_gamesList[(int)dstGameType].m_games[j-1];
					
			// The same OnlineGame object now sits in the destination; removing it from the source
			// later only shifts references.
			m_gamesList[(int)dstGameType].m_games[0] = m_gamesList[(int)srcGameType].m_games[i];
			
			// Games moved into PREVIOUS keep the tower height they already had.
			if( dstGameType != OnlineGameType.PREVIOUS )
				m_gamesList[(int)dstGameType].m_games[0].m_towerHeight = updatedTowerHeight;
			
			m_gamesList[(int)dstGameType].m_games[0].m_secsSinceLastPlayed = 0;
	
			m_numberGames[(int)dstGameType]++;
			
			// When the destination was full, this clamp holds the count at capacity, matching the
			// entry the shift dropped.
			if( m_numberGames[(int)dstGameType] > m_gamesList[(int)dstGameType].m_games.Length)
				m_numberGames[(int)dstGameType] = m_gamesList[(int)dstGameType].m_games.Length;
			
			// Removal runs last and searches the source list by ID again.
			RemoveGameFromGames( srcGameType, gameID );
		}
	}
	
	/// <summary>
	/// Closes the gap by shifting later entries left. The old last slot keeps its reference but
	/// falls outside the count. An unknown ID leaves the list unchanged.
	/// </summary>
	public virtual void RemoveGameFromGames( OnlineGameType gameType, int gameID )
	{
		int i;
		
		for( i = 0; i < m_numberGames[(int)gameType]; i++ )
            if( m_gamesList[(int)gameType].m_games[i].m_gameID == gameID)
                break;
		
		if( i < m_numberGames[(int)gameType] )
		{
			for( int j = i; j < m_numberGames[(int)gameType]-1; j++)
				m_gamesList[(int)gameType].m_games[j] = m_gamesList[(int)gameType].m_games[j+1];
			
			m_numberGames[(int)gameType]--;			
		}		
	}
}


/////////////////////////////////////////////////////////////////////
[System.Serializable]
public class PushStackEntry {
	public PushNotificationType m_type;
	public string m_message;
	public int iValue;
}
