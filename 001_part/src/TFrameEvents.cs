/*
 * Holds one serializable integer array, iEvents, with no behaviour of its own.
 */
using UnityEngine;

[System.Serializable]
public class TFrameEvents {

	public int[] iEvents;
}
