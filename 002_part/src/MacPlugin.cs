/*
 * Reads scroll and swipe values from a native library each frame and caches them in static fields,
 * so callers read the latest values through the static getters once Start has run Init.
 */
using System.Runtime.InteropServices;
using UnityEngine;

public class MacPlugin : MonoBehaviour
{
	private static float fScroll = 0f;
	private static float fSwipe = 0f;

	[DllImport("MacPlugin", EntryPoint="Init")]
	public static extern void Init(); 
	
	[DllImport("MacPlugin", EntryPoint="GetSwipeInternal")]
	public static extern float GetSwipeInternal();

	[DllImport("MacPlugin", EntryPoint="GetPinch")]
	public static extern float GetPinch();

	[DllImport("MacPlugin", EntryPoint="GetScrollHorizontal")]
	public static extern float GetScrollHorizontal();

	[DllImport("MacPlugin", EntryPoint="GetScrollVerticalInternal")]
	public static extern float GetScrollVerticalInternal();
	
	
	void Start()
	{
		Init();
	}
	
	
	void Update()
	{
		float fNewScroll = GetScrollVerticalInternal();
		// The new delta is added to the stored value and the sum is decayed by 0.6; for example, a
		// stored 1 plus a new 1 gives 1.2.
		fScroll = (fScroll + fNewScroll) * 0.6f;
		
		fSwipe = GetSwipeInternal();
	}

	public static float GetScrollVertical()
	{
		return fScroll;
	}
	
	public static float GetSwipe()
	{
		return fSwipe;
	}
}
