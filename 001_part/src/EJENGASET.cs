/// <summary>
/// Has a single member, eSetDefault, so it takes one value.
/// </summary>
public enum EJENGASET
{
	eSetDefault
}
