/*
 * Passes a string to a native Log function linked into the app binary.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class DebugUtil : MonoBehaviour 
{
	[DllImport("__Internal", EntryPoint="Log")]
	public static extern void Log( string sDebugOut );
}
