/// <summary>
/// Button identifiers BACK and REGISTER; NUMBER_ID, valued 2, counts the entries before it.
/// </summary>
public enum RegButtonIDs
{
	BACK,
	REGISTER,
	NUMBER_ID
}
