/// <summary>
/// The registration screen's name for the settled button state it waits for before moving on.
/// </summary>
public static class RegistrationTransitionState
{
	public const UIAnimationStates FULLY_DONE = UIAnimationStates.IDLE;
}
