/*
 * Wraps native push-notification functions linked into the app. Stored notifications are read
 * field by field through an integer index, and PN_GetPushNotificationCount gives how many there
 * are. Seen flags and clearing take the same index. Other calls query device permission flags, get
 * or set the badge number, and drive an alert through open, result and acknowledge steps.
 */
using System.Runtime.InteropServices;
using UnityEngine;


public class PNSPlugin : MonoBehaviour
{
	[DllImport("__Internal", EntryPoint="PN_GetPushNotificationCount")]
	public static extern int PN_GetPushNotificationCount();
	
	/// <summary>
	/// The interop marshaller converts strings returned from native code into managed strings. The
	/// badge comes back as text here, even though PN_SetBadgeNumber takes an int.
	/// </summary>
	[DllImport("__Internal", EntryPoint="PN_GetNotificationAlert")]
	public static extern string PN_GetNotificationAlert( int iNotificationIndex );
	
	[DllImport("__Internal", EntryPoint="PN_GetNotificationBadge")]
	public static extern string PN_GetNotificationBadge( int iNotificationIndex );
	
	[DllImport("__Internal", EntryPoint="PN_GetNotificationSound")]
	public static extern string PN_GetNotificationSound( int iNotificationIndex );
	
	[DllImport("__Internal", EntryPoint="PN_GetNotificationCustomVal")]
	public static extern string PN_GetNotificationCustomVal( int iNotificationIndex );

	[DllImport("__Internal", EntryPoint="PN_GetNotificationViewText")]
	public static extern string PN_GetNotificationViewText( int iNotificationIndex );
	
	[DllImport("__Internal", EntryPoint="PN_GetNotificationBeenSeen")]
	public static extern int PN_GetNotificationBeenSeen( int iNotificationIndex );
	
	/// <summary>
	/// bBeenSeen is an int flag, matching the ints that the other yes-or-no queries return.
	/// </summary>
	[DllImport("__Internal", EntryPoint="PN_SetNotificationBeenSeen")]
	public static extern void PN_SetNotificationBeenSeen( int iNotificationIndex, int bBeenSeen );
	
	[DllImport("__Internal", EntryPoint="PN_ClearNotification")]
	public static extern void PN_ClearNotification( int iNotificationIndex );
	
	
	[DllImport("__Internal", EntryPoint="PN_AlertsEnabled")]
	public static extern int PN_AlertsEnabled();
	
	
	[DllImport("__Internal", EntryPoint="PN_SoundsEnabled")]
	public static extern int PN_SoundsEnabled();
	
	[DllImport("__Internal", EntryPoint="PN_BadgesEnabled")]
	public static extern int PN_BadgesEnabled();
	
	[DllImport("__Internal", EntryPoint="PN_SetBadgeNumber")]
	public static extern void PN_SetBadgeNumber( int iBadgeNumber );
	
	[DllImport("__Internal", EntryPoint="PN_GetBadgeNumber")]
	public static extern int PN_GetBadgeNumber();
	
	[DllImport("__Internal", EntryPoint="PN_AlertOpen")]
	public static extern int PN_AlertOpen();

	[DllImport("__Internal", EntryPoint="PN_GetAlertResult")]
	public static extern int PN_GetAlertResult();
	
	/// <summary>
	/// PN_GetAlertResult reads the outcome and this call acknowledges it. Nothing in this class
	/// enforces that order.
	/// </summary>
	[DllImport("__Internal", EntryPoint="PN_AcknowledgeAlertResult")]
	public static extern void PN_AcknowledgeAlertResult();
	
	[DllImport("__Internal", EntryPoint="PN_ShowAlert")]
	public static extern void PN_ShowAlert( int iNotificationIndex );
}
