/*
 * Holds one frame's pointer state for UI objects; Reset parks the position at -10000 on both axes
 * and clears the press flags and delta.
 */
using UnityEngine;
using System;

[System.Serializable]
public class LeaderboardScript : MonoBehaviour
{
}

[System.Serializable]
public class UIInputData
{
	public bool m_pressed;
	public bool m_touching;
	public bool m_released;
	
	public Vector3 m_position;
	public Vector3 m_pointerDelta;
	
	public virtual void Reset()
	{
		m_position.x = -10000;
		m_position.y = -10000;
		
		m_released = false;
		m_pressed = false;
		m_touching = false;
		
		m_pointerDelta.x = 0;
		m_pointerDelta.y = 0;
	}
}
