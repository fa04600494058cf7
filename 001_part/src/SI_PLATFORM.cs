/// <summary>
/// Compared with SysInfoLibPlugin.SI_GetPlatform(), so the values are ESIPlat numbers; APPLE_II has
/// no ESIPlat counterpart and matches no device.
/// </summary>
public enum SI_PLATFORM
{
	APPLE_II		= -1,
	IPHONE			= (int)ESIPlat.SI_PLAT_IPHONE_1STGEN,
	IPHONE_4RETINA	= (int)ESIPlat.SI_PLAT_IPHONE_4,
	IPAD_1			= (int)ESIPlat.SI_PLAT_IPAD_1STGEN
}
