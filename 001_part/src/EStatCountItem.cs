/// <summary>
/// Index into StatLog's in-game counters; BLOCK is the overall placed-block count at index 0.
/// </summary>
public enum EStatCountItem
{
	BLOCK	= 0,
	COUNT
}
