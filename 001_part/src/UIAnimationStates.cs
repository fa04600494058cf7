/// <summary>
/// IDLE (0) is the settled state: fully in after the intro and shake, or fully out after a shrink.
/// </summary>
public enum UIAnimationStates
{
	IDLE,
	WAITING,
	GROWING,
	SHAKING,
	SHRINKING
}
