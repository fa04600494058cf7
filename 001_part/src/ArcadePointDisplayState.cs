/// <summary>
/// Three phases, Start, Process and End, of showing arcade points.
/// </summary>
public enum ArcadePointDisplayState
{
	Start,
	Process,
	End
}
