/*
 * Declares managed entry points for native functions linked into the app binary ("__Internal")
 * that compose mail and open contacts. Each of these two operations is split into a trigger call,
 * an int result getter and an acknowledge call, so callers start the work in one call and read its
 * outcome in later calls.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class CLLibPlugin : MonoBehaviour 
{
	[DllImport("__Internal", EntryPoint="CL_Init")]
	public static extern void CL_Init();

	[DllImport("__Internal", EntryPoint="CL_Shutdown")]
	public static extern void CL_Shutdown();


	[DllImport("__Internal", EntryPoint="CL_IsComposeMailSupported")]
	public static extern int CL_IsComposeMailSupported();

	[DllImport("__Internal", EntryPoint="CL_CanComposeMail")]
	public static extern int CL_CanComposeMail();

	/// <summary>
	/// Takes nine parameters in this exact order, which the native signature must match; the bool
	/// is marshalled by default as a four-byte integer.
	/// </summary>
	[DllImport("__Internal", EntryPoint="CL_TriggerComposeMail")]
	public static extern void CL_TriggerComposeMail( string pszMailToRecip, string pszMailCcRecip, string pszMailBccRecip, string pszMailSubject, string pszMailBody, bool bIsHtml, string pszAttachFilename, string pszAttachMime, string pszAttachTitle );

	[DllImport("__Internal", EntryPoint="CL_GetTriggerComposeMailResult")]
	public static extern int CL_GetTriggerComposeMailResult();

	[DllImport("__Internal", EntryPoint="CL_AcknowledgeTriggerComposeMailResult")]
	public static extern void CL_AcknowledgeTriggerComposeMailResult();


	[DllImport("__Internal", EntryPoint="CL_TriggerOpenContacts")]
	public static extern void CL_TriggerOpenContacts();

	[DllImport("__Internal", EntryPoint="CL_GetTriggerOpenContactsResult")]
	public static extern int CL_GetTriggerOpenContactsResult();

	[DllImport("__Internal", EntryPoint="CL_GetTriggerOpenContactsValue")]
    public static extern string CL_GetTriggerOpenContactsValue();

	[DllImport("__Internal", EntryPoint="CL_AcknowledgeTriggerOpenContactsResult")]
	public static extern void CL_AcknowledgeTriggerOpenContactsResult();
}
