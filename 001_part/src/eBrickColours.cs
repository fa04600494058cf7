/// <summary>
/// Four brick colours, numbered RED 0, GREEN 1, PURPLE 2, BLUE 3.
/// </summary>
public enum eBrickColours
{
	RED,
	GREEN,
	PURPLE,
	BLUE
}
