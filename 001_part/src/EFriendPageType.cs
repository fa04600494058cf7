// Friends-list tabs, in page order.
public enum EFriendPageType
{
	FENNORO,
	FACEBOOK,
	GAMECENTER
}
