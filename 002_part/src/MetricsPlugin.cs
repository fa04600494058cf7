/*
 * Declares native functions linked into the app itself ("__Internal") for starting, restarting and
 * ending a metrics session and for logging events. The class keeps no state, so callers drive
 * every call.
 */
using System.Runtime.InteropServices;
using UnityEngine;


public class MetricsPlugin : MonoBehaviour
{
	[DllImport("__Internal", EntryPoint="MP_StartSession")]
	public static extern void MP_StartSession();
	
	[DllImport("__Internal", EntryPoint="MP_RestartSession")]
	public static extern void MP_RestartSession();
	
	[DllImport("__Internal", EntryPoint="MP_EndSession")]
	public static extern void MP_EndSession();
	
	
	/// <summary>
	/// bTimed crosses the native boundary as an int flag rather than a bool.
	/// </summary>
	[DllImport("__Internal", EntryPoint="MP_LogEvent")]
	public static extern void MP_LogEvent( string sEventName, string sParameters, int bTimed );
	
	[DllImport("__Internal", EntryPoint="MP_EndTimedLogEvent")]
	public static extern void MP_EndTimedLogEvent( string sEventName, string sParameters );
	
	[DllImport("__Internal", EntryPoint="MP_SetEventLogging")]
	public static extern void MP_SetEventLogging( int bEnabled );
	
}
