/// <summary>
/// eBGTYPES is the count and the "nothing set yet" value of Background.backgroundType.
/// </summary>
public enum EBACKGROUND
{
	eTITLE,
	eEMPTY,
	eBGTYPES
}
