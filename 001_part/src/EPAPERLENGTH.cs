/// <summary>
/// Four members whose integer values 0 to 3 match their names.
/// </summary>
public enum EPAPERLENGTH
{
	eZERO,
	eONE,
	eTWO,
	eTHREE
}
