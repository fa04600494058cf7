using UnityEngine;

// One tab of the friends list: its friends, the request in flight and the row widgets.
[System.Serializable]
public class FriendsListPage
{
	public EFriendPageType eType;
	public EFriendPageState eState;
	public bool bUpdatePage;
	public bool updateButtons;
	public int numberFriends;
	public string[] friendNames;
	public string[] friendInfo;
	public string[] friendAlternateNames;
	public int[] friendIDs;
	public int[] friendTypeIDs;
	public int iProcessIndex;
	public int iProcessStartIndex;
	public int iProcessEndIndex;
	public WWW friendDataWWW;
	public FriendsListEntry[] friendsList;
	public ScreenCollection friendsPageScreenCollection;
	public float fInfoTickerTimer;
	public int selectedFriendIndex;

	public FriendsListPage(EFriendPageType type)
	{
		eType = type;
		eState = EFriendPageState.INACTIVE;
		friendDataWWW = null;
	}
}
