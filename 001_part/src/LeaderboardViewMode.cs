/// <summary>
/// VIEW_ARCADE is 0 here, while ARCADE is 1 in LeaderboardGameMode.
/// </summary>
public enum LeaderboardViewMode
{
	VIEW_ARCADE,
	VIEW_CLASSIC
}
