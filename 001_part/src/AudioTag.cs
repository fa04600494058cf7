/// <summary>
/// Tags a sound as ambient or as a sound effect.
/// </summary>
public enum AudioTag
{
	AMBIENT,
	SOUNDFX
}
