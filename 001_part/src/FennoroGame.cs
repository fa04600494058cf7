/*
 * Holds the game mode, player count and whose turn it is; nextTurn advances playerTurn and wraps
 * it to 0 after players - 1.
 */
using System;
using UnityEngine;

[Serializable]
public class FennoroGame : MonoBehaviour
{
	public int mode;

	public int players;

	public int playerTurn;

	public virtual void setupGame(int setMode, int numPlayers)
	{
		mode = setMode;
		players = numPlayers;
	}

	public virtual void startGame()
	{
		playerTurn = 0;
	}

	public virtual void nextTurn()
	{
		playerTurn++;
		if (playerTurn >= players)
		{
			playerTurn = 0;
		}
	}
}
