/// <summary>
/// The kinds of power-up, with None meaning no power-up.
/// </summary>
public enum PowerUpType
{
	None,
	ExtraTime,
	Rewind,
	FreeBrickBonus,
	LayerMultiplierBonus
}
