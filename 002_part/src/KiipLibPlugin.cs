/*
 * Both static methods have empty bodies, so calls do nothing.
 */
using UnityEngine;

public class KiipLibPlugin : MonoBehaviour
{
	public static void PresentReward()
	{
	}

	public static void UnlockAchievement()
	{
	}
}
