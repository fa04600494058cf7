/// <summary>
/// Global, weekly or local board, with INVALID meaning none.
/// </summary>
public enum LeaderboardType
{
	GLOBAL,
	WEEKLY,
	LOCAL,
	INVALID
}
