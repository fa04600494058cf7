/// <summary>
/// Classic or arcade leaderboard mode, with INVALID meaning neither.
/// </summary>
public enum LeaderboardGameMode
{
	CLASSIC,
	ARCADE,
	INVALID
}
