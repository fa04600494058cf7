/*
 * Binds motion-sensor functions linked into the app: support queries, starting with an update
 * interval, stopping, and per-index reads of acceleration vectors and rotation matrices. Support
 * and status results come back as ints. Vector3 and Matrix4x4 are returned by value, so the native
 * side must lay them out like Unity's structs.
 */
using System.Runtime.InteropServices;
using UnityEngine;


public class MotLibPlugin : MonoBehaviour
{
	[DllImport("__Internal", EntryPoint="MotLib_Init")]
	public static extern void MotLib_Init();
	
	[DllImport("__Internal", EntryPoint="MotLib_Shutdown")]
	public static extern void MotLib_Shutdown();
	
	[DllImport("__Internal", EntryPoint="MotLib_IsAccelSupported")]
	public static extern int MotLib_IsAccelSupported();

    [DllImport("__Internal", EntryPoint = "MotLib_IsFullMotionSupported")]
    public static extern int MotLib_IsFullMotionSupported();
	
	/// <summary>
	/// The interval float is passed through unchanged, and this class enforces no range on it.
	/// </summary>
	[DllImport("__Internal", EntryPoint="MotLib_StartAccel")]
	public static extern void MotLib_StartAccel( float fUpdateInterval );
	
    [DllImport("__Internal", EntryPoint = "MotLib_StartFullMotion")]
    public static extern void MotLib_StartFullMotion(float fUpdateInterval);
	
	[DllImport("__Internal", EntryPoint="MotLib_Stop")]
	public static extern void MotLib_Stop();
	
	[DllImport("__Internal", EntryPoint="MotLib_Running")]
	public static extern int MotLib_Running();
	
	[DllImport("__Internal", EntryPoint="MotLib_GetAccel")]
	public static extern Vector3 MotLib_GetAccel(int iIndex);
	
	[DllImport("__Internal", EntryPoint="MotLib_GetRotation")]
	public static extern Matrix4x4 MotLib_GetRotation(int iIndex);
	
    [DllImport("__Internal", EntryPoint = "MotLib_ResetGravity")]
    public static extern void MotLib_ResetGravity();
	
	[DllImport("__Internal", EntryPoint="MotLib_DataAvailable")]
	public static extern int MotLib_DataAvailable();
}
