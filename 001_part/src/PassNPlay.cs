/*
 * Tracks pass-and-play turns for up to four players on one device. PNP_StartGame marks the first
 * players active, and PNP_NextTurn rotates the turn past eliminated players.
 * PNP_PlayerFail_Continue eliminates the current player and records finishing places in the
 * TaskManagerScript found in Awake.
 */
using System;
using UnityEngine;
[System.Serializable]
public class PassNPlay : MonoBehaviour
{
	public static TaskManagerScript taskMgr;
	public virtual void  Awake (){
		GameObject control = null;
		control = GameObject.Find("ApplicationController");
		if(control)
			taskMgr = (TaskManagerScript)control.GetComponent(typeof(TaskManagerScript));
	}

	public virtual void PNP_StartGame (int players){
		int iPlayer = default(int);
		playerCount = players;
		playersActive = new bool[4];
		iPlayer = 0;
		while(iPlayer < playerCount){
			playersActive[iPlayer] = true;
			iPlayer++;
		}
		playerTurn = 0;
	}

	public virtual void PNP_NextTurn (){
		// Without this guard the skip loop below would never end once every player is out.
		if(PNP_GetPlayerActiveCount() == 0){
			return ;
		}
		playerTurn = playerTurn + 1;
		if(playerTurn >= playerCount)
			playerTurn = playerTurn - playerCount;
		while(!playersActive[playerTurn]){
			playerTurn = playerTurn + 1;
			if(playerTurn >= playerCount)
				playerTurn = playerTurn - playerCount;
		}
	}

	public virtual bool PNP_PlayerFail_Continue (){
		int iPlayersRemaining = default(int);
		// The place index is the number of players left after this elimination. With three
		// players, the first one out goes to place 2, the next to place 1, and the survivor to
		// place 0, which ends the game.
		playersActive[playerTurn] = false;
		iPlayersRemaining = PNP_GetPlayerActiveCount();
		taskMgr.playerPlacesPNP[iPlayersRemaining] = playerTurn;
		if(iPlayersRemaining > 1)
			return true;
		taskMgr.playerPlacesPNP[0] = PNP_GetWinner();
		return false;
	}

	public virtual int PNP_GetWinner (){
		int iIndex = default(int);
		iIndex = 0;
		while(iIndex < playerCount){
			if(playersActive[iIndex])
				return iIndex;
			iIndex++;
		}
		return -1;
	}

	public virtual int PNP_GetPlayerActiveCount (){
		int iIndex = default(int);
		int iActivePlayerCount = default(int);
		iActivePlayerCount = 0;
		iIndex = 0;
		while(iIndex < playerCount){
			if(playersActive[iIndex])
				iActivePlayerCount++;
			iIndex++;
		}
		return iActivePlayerCount;
	}

	public virtual void PNP_Message (){
		GUI.Box(new Rect(0, 100, taskMgr.UIWidth, taskMgr.UIButtonHeight<<1), "PLAYER " + (playerTurn + 1) + " " + taskMgr.GetPlayerDisplayName(playerTurn) + "\n TAP TO CONTINUE!");
	}

	public virtual void Main (){
	}

	public int playerCount;
	public bool[] playersActive;
	public int playerTurn;
}
