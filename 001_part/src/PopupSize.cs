/// <summary>
/// The three sizes a popup can take.
/// </summary>
public enum PopupSize
{
	SMALL,
	MEDIUM,
	LARGE
}
