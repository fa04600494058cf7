// Stand-in for the game's web servers: the online games the server keeps (owned by the ONLINE routes).
using System;

public class Game
{
	public int Id;
	public int PlayerOne, PlayerTwo, WinnerId = -1, Turn, TowerHeight, MoveCount;
	public bool Collapsed, Random, Ended;
	public DateTime LastMove;
	public string Tower = "", Message = "";
}
