/*
 * Tracks up to MAXTOUCH touches in fixed slots, from the mouse or space key on PC and from device
 * touches otherwise. InpMgr_Update must run once per frame. It matches each device touch to a
 * slot, records start, previous and current positions, and rebuilds the inpTouchesOn bitmask,
 * where bit i stands for slot i. Pressed and released masks come from comparing this mask with the
 * previous frame's, and the getters read these arrays and masks by slot index.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
public class InputMgr : MonoBehaviour
{
	/// <summary>
	/// Sets the slot count for every per-touch array; it must stay at most 32, since slot states
	/// are bits of an int.
	/// </summary>
	public static int MAXTOUCH = 10;

	public static bool IS_PC;

	public int touchCount;

	/// <summary>
	/// Per slot, Start is the position at touch-down, Prev and Pos are the last and current
	/// positions, Move is Pos minus Start, and Delta is Pos minus Prev.
	/// </summary>
	public Vector3[] inpTouchedStart;

	public Vector3[] inpTouchedPrev;

	public Vector3[] inpTouchedPos;

	public Vector3[] inpTouchedMove;

	public Vector3[] inpTouchedDelta;

	public int[] inpMapping;

	public bool[] touchUsed;

	/// <summary>
	/// Slot bitmasks: On holds the slots active this frame, Down those newly on, and Up those newly
	/// off.
	/// </summary>
	public int inpTouchesOn;

	public int inpTouchesDown;

	public int inpTouchesUp;

	/// <summary>
	/// The arrays are only allocated here, so no getter or update may run before Start.
	/// </summary>
	public virtual void Start()
	{
		touchUsed = new bool[MAXTOUCH];
		inpTouchedPrev = new Vector3[MAXTOUCH];
		inpTouchedPos = new Vector3[MAXTOUCH];
		inpTouchedMove = new Vector3[MAXTOUCH];
		inpTouchedDelta = new Vector3[MAXTOUCH];
		inpTouchedStart = new Vector3[MAXTOUCH];
		inpMapping = new int[MAXTOUCH];
		IS_PC = false;
		ClearTouches();
	}

	public virtual void ClearTouches()
	{
		for (int i = 0; i < MAXTOUCH; i++)
		{
			touchUsed[i] = false;
		}
		touchCount = 0;
		inpTouchesDown = 0;
		inpTouchesUp = 0;
		inpTouchesOn = 0;
	}

	public virtual int InpMgr_GetTouchCount()
	{
		return touchCount;
	}

	public virtual Vector3 InpMgr_GetTouchPos(int i)
	{
		return inpTouchedPos[i];
	}

	public virtual Vector3 InpMgr_GetTouchMove(int i)
	{
		return inpTouchedMove[i];
	}

	public virtual Vector3 InpMgr_GetTouchDelta(int i)
	{
		return inpTouchedDelta[i];
	}

	public virtual bool InpMgr_GetTouch(int i)
	{
		// The slot index becomes its bit; slot 2 tests mask value 1 << 2 = 4.
		i = 1 << i;
		return (inpTouchesOn & i) == i;
	}

	public virtual bool InpMgr_GetTouchPressed(int i)
	{
		i = 1 << i;
		return (inpTouchesDown & i) == i;
	}

	public virtual bool InpMgr_GetTouchReleased(int i)
	{
		i = 1 << i;
		return (inpTouchesUp & i) == i;
	}

	/// <summary>
	/// Clears only slot i's pressed and released bits and leaves its on state, so a caller can
	/// consume an edge once.
	/// </summary>
	public virtual void InpMgr_TouchClearPressedReleased(int i)
	{
		inpTouchesUp &= ~(1 << i);
		inpTouchesDown &= ~(1 << i);
	}

	public virtual int InpMgr_GetFreeTouch()
	{
		for (int i = 0; i < MAXTOUCH; i++)
		{
			if (!touchUsed[i])
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Pass -1 to begin the scan at slot 0; a result of -1 means no used slot remains after iLast.
	/// </summary>
	public virtual int InpMgr_GetNextUsed(int iLast)
	{
		for (int i = iLast + 1; i < MAXTOUCH; i++)
		{
			if (touchUsed[i])
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Returns the used slot whose position is closest by squared distance, or -1 if no slot is
	/// used; on a tie the lower slot wins.
	/// </summary>
	public virtual int GetNearestUsed(Vector3 pos)
	{
		float nearestDist = 100000000f;
		int result = -1;
		for (int i = 0; i < MAXTOUCH; i++)
		{
			if (touchUsed[i])
			{
				float sqrMagnitude = (pos - inpTouchedPos[i]).sqrMagnitude;
				if (!(sqrMagnitude >= nearestDist))
				{
					result = i;
					nearestDist = sqrMagnitude;
				}
			}
		}
		return result;
	}

	public virtual void InpMgr_Update()
	{
		int count = 0;
		int slot = -1;
		// The previous mask is kept so the final step can derive press and release edges.
		int prevTouchesOn = inpTouchesOn;
		inpTouchesOn = 0;
		Touch touch;
		// On PC only slot 0 is used; the mouse button and space key both drive it, and the
		// position always comes from the mouse.
		if (IS_PC)
		{
			if (Input.GetMouseButtonDown(0) || Input.GetKeyDown("space"))
			{
				inpTouchedMove[0] = inpTouchedDelta[0] = new Vector3(0f, 0f, 0f);
				inpTouchedPrev[0] = Input.mousePosition;
				inpTouchedStart[0] = inpTouchedPos[0] = inpTouchedPrev[0];
				touchUsed[0] = true;
				inpTouchesOn = 1;
				touchCount = 1;
			}
			else if (Input.GetMouseButtonUp(0) || Input.GetKeyUp("space"))
			{
				inpTouchedPrev[0] = inpTouchedPos[0];
				inpTouchedPos[0] = Input.mousePosition;
				inpTouchedDelta[0] = inpTouchedPos[0] - inpTouchedPrev[0];
				inpTouchedMove[0] = inpTouchedPos[0] - inpTouchedStart[0];
				touchUsed[0] = false;
				inpTouchesOn = 0;
				touchCount = 0;
			}
			else if (Input.GetMouseButton(0) || Input.GetKey("space"))
			{
				inpTouchedPrev[0] = inpTouchedPos[0];
				inpTouchedPos[0] = Input.mousePosition;
				inpTouchedDelta[0] = inpTouchedPos[0] - inpTouchedPrev[0];
				inpTouchedMove[0] = inpTouchedPos[0] - inpTouchedStart[0];
				inpTouchesOn = 1;
				touchCount = 1;
			}
			else
			{
				inpTouchedDelta[0] = new Vector3(0f, 0f, 0f);
				inpTouchedPrev[0] = inpTouchedPos[0];
				inpTouchedMove[0] = inpTouchedPos[0] - inpTouchedStart[0];
				inpTouchesOn = 0;
			}
		}
		else
		{
			count = Input.touchCount;
			slot = -1;
			if (count > MAXTOUCH)
			{
				count = MAXTOUCH;
			}
			touchCount = count;
			for (int index = 0; index < count; index++)
			{
				touch = Input.GetTouch(index);
				// A cancelled touch, an unmatched touch or an unknown phase clears every slot and
				// returns before the edge masks are rebuilt.
				if (touch.phase == TouchPhase.Canceled)
				{
					ClearTouches();
					return;
				}
				if (touch.phase == TouchPhase.Began)
				{
					slot = InpMgr_GetFreeTouch();
					if (slot == -1)
					{
						ClearTouches();
						return;
					}
					touchUsed[slot] = true;
					inpTouchedDelta[slot] = inpTouchedMove[slot] = new Vector3(0f, 0f, 0f);
					inpTouchesOn += 1 << (slot & 0x1F);
					inpTouchedStart[slot] = touch.position;
					inpTouchedPrev[slot] = touch.position;
					inpTouchedPos[slot] = inpTouchedPrev[slot];
				}
				else if (touch.phase == TouchPhase.Moved)
				{
					// Moved and Stationary touches are matched to the nearest used slot by
					// position, not by a finger id.
					slot = GetNearestUsed(touch.position);
					if (slot == -1)
					{
						ClearTouches();
						return;
					}
					inpTouchedPrev[slot] = inpTouchedPos[slot];
					inpTouchedPos[slot] = touch.position;
					inpTouchedDelta[slot] = inpTouchedPos[slot] - inpTouchedPrev[slot];
					inpTouchedMove[slot] = inpTouchedPos[slot] - inpTouchedStart[slot];
					inpTouchesOn |= 1 << (slot & 0x1F);
				}
				else if (touch.phase == TouchPhase.Ended)
				{
					// An ended touch frees its slot and leaves its bit off, so the edge step below
					// reports it as released.
					slot = GetNearestUsed(touch.position);
					if (slot == -1)
					{
						ClearTouches();
						return;
					}
					inpTouchedPrev[slot] = inpTouchedPos[slot];
					touchUsed[slot] = false;
					touchCount--;
				}
				else if (touch.phase == TouchPhase.Stationary)
				{
					slot = GetNearestUsed(touch.position);
					if (slot == -1)
					{
						ClearTouches();
						return;
					}
					inpTouchedPrev[slot] = inpTouchedPos[slot];
					inpTouchedPos[slot] = touch.position;
					inpTouchedDelta[slot] = inpTouchedPos[slot] - inpTouchedPrev[slot];
					inpTouchedMove[slot] = inpTouchedPos[slot] - inpTouchedStart[slot];
					inpTouchesOn |= 1 << (slot & 0x1F);
				}
				else
				{
					ClearTouches();
					return;
				}
			}
		}
		// Example: a previous mask of 0b011 and a current mask of 0b110 give Down 0b100 and Up
		// 0b001.
		inpTouchesDown = inpTouchesOn & ~prevTouchesOn;
		inpTouchesUp = ~inpTouchesOn & prevTouchesOn;
	}

	public virtual void DebugLogInput()
	{
	}
}
