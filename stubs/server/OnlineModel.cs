// Stand-in for the game's web servers: the online games and moves the server keeps (owned by the ONLINE routes).
using System;

public class Game
{
	public int Id;
	public int PlayerOne, PlayerTwo, WinnerId = -1, Turn, TowerHeight, MoveCount;
	public bool Collapsed, Random, Ended;
	public DateTime Created, LastMove;
	public string Tower = "", Message = "";
}

public class Move
{
	public int GameId, UserId, Index;
	public string Data = "", Message = "";
	public DateTime When;
}
