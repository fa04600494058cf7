/// <summary>
/// StatLog's name for a clip of the game table (SoundEffectsIDs): the "Congratulations" jingle.
/// </summary>
public enum EAudioGameFX
{
	WELL_DONE	= (int)SoundEffectsIDs.LAYER_COLOURS_MATCHED1
}
