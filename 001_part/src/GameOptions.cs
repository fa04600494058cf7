using UnityEngine;

/// <summary>
/// Serializable lets Unity save these settings with the scene and show them in the Inspector.
/// </summary>
[System.Serializable]
public class GameOptions 
{
	public GameMode m_gameMode; //Whether tournament or one game
	public int m_numberPlayers; //number of players
	public string[] m_playerNames; //The names of the players
	public string[] m_playerDisplayNames; //The names used for display in main game
	public int environmentIndex; //In one time games, what stage is chosen
}
