/// <summary>
/// An empty enumeration: it names no values, so only its default zero exists.
/// </summary>
public enum ReviewPopupIDs
{
}
