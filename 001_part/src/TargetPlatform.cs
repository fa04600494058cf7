/// <summary>
/// Compared with SysInfoLibPlugin.SI_GetPlatform(), so the values are ESIPlat numbers; the two
/// with no ESIPlat counterpart take the nearest one (simulator, PC).
/// </summary>
public enum TargetPlatform
{
	eiPHONE			= (int)ESIPlat.SI_PLAT_IPHONE_1STGEN,
	eANDROIDPHONE	= (int)ESIPlat.SI_PLAT_ANDROID,
	eANDROIDTABLET	= (int)ESIPlat.SI_PLAT_ANDROID,
	eMAC_X			= (int)ESIPlat.SI_PLAT_MAC_OSX,
	eiPHONEOPTEST	= (int)ESIPlat.SI_PLAT_IPHONE_SIMULATOR,
	eSDLLINUX		= (int)ESIPlat.SI_PLAT_PC
}
