// Index into the game lists of OnlineGamesInformation.
public enum OnlineGameType
{
	MY_TURN = 0,
	THEIR_TURN = 1,
	PREVIOUS = 2
}
