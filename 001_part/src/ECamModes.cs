/// <summary>
/// Camera modes: normal game view or looking at something.
/// </summary>
public enum ECamModes
{
	GAME,
	LOOKAT
}
