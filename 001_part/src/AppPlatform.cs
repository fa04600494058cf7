/// <summary>
/// Compared with SysInfoLibPlugin.SI_GetPlatform(), so the values are ESIPlat numbers.
/// </summary>
public enum AppPlatform
{
	kPlatform_iPhone	= (int)ESIPlat.SI_PLAT_IPHONE_4,
	kPlatform_IPad		= (int)ESIPlat.SI_PLAT_IPAD_1STGEN,
	kPlatform_Android	= (int)ESIPlat.SI_PLAT_ANDROID
}
