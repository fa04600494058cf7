/// <summary>
/// Two timer directions, counting up (eUp) or down (eDown).
/// </summary>
public enum ETIMERMODE
{
	eUp,
	eDown
}
