// Kind of an in-app notice queued with OnlineMultiplayerManagerScript.PushPendingNoticeStack.
public enum PushNotificationType
{
	REMATCH_REMINDER
}
