/// <summary>
/// Friend page editing: none, editing, waiting to cancel, cancelled.
/// </summary>
public enum EFriendPageEditState
{
	NONE,
	EDIT,
	EDIT_WAITING_CANCEL,
	CANCEL
}
