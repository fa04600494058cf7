/*
 * Runs a three-tab friends-list menu screen. Tab 0 lists friend IDs stored by ProfileManager, tab
 * 1 lists Facebook friends and tab 2 lists Game Center friends, each tracked by its own
 * FriendsListPage state machine. Every frame, Update calls UpdateFriendsListData on each page.
 * That moves the page from GETTING_FRIEND_IDS through GETTING_FRIEND_NAMES to AVAILABLE, keeping
 * at most one WWW request per page and polling it on later frames, then sorts the names and builds
 * row widgets into the page's own ScreenCollection. Update then refreshes the row info text,
 * resizes the paper when a page flags bUpdatePage, and routes input to the tab, back, edit, play
 * and remove buttons. Awake must run first to load textures and lay out the screen, and EndScene
 * releases everything and destroys the component.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

/// <summary>
/// Awake, SetupScreen and LoadUIAssetFriendsList assign the texture and widget fields at run time,
/// so values serialized into them are replaced when the screen starts.
/// </summary>
[Serializable]
public class GUIFriendsListScript : MonoBehaviour
{
	public MenuControllerScript parentScript;

	public TaskManagerScript taskMgrScript;

	public OnlineMultiplayerManagerScript onlineMgrScript;

	/// <summary>
	/// Edit mode cycles NONE, then EDIT while the remove buttons open, then EDIT_WAITING_CANCEL,
	/// then CANCEL while they close, then back to NONE. Update skips its other work while the state
	/// is EDIT or CANCEL.
	/// </summary>
	public EFriendPageEditState editState;

	public UIPaperObject paperBackground;

	public UISideBlocks sideBlocks;

	/// <summary>
	/// Field initializers read the static UI scale when the component is constructed, so
	/// TaskManagerScript.uiScaleFactor must already hold its final value by then.
	/// </summary>
	public float friendItemHeight = 130f * TaskManagerScript.uiScaleFactor.y;

	public float friendItemWidth = 500f * TaskManagerScript.uiScaleFactor.x;

	/// <summary>
	/// Left inset of every row from the paper's left edge. It is applied on both sides when the
	/// divider line width is computed.
	/// </summary>
	public float rowXOffset = TaskManagerScript.uiPositionOffset.x + 50f * TaskManagerScript.uiScaleFactor.x;

	public UIButtonObject editActionButton;

	public UIHeaderStickerObject friendsTitle;

	public UIButtonObject fennoroFriendsButton;

	public UIButtonObject facebookFriendsButton;

	public UIButtonObject gameCenterFriendsButton;

	public UIButtonObject backButton;

	/// <summary>
	/// Resting spot of the back button. While the list scrolls on small layouts, the button slides
	/// left by one width from here.
	/// </summary>
	public Rect backButtonPosition;

	public float scale;

	public ScreenCollection friendsListScreenCollection;

	/// <summary>
	/// Scratch target rebuilt every frame before each slide animation call.
	/// </summary>
	public Vector2 slideDestination;

	/// <summary>
	/// Set by a back-button release. While it is true, Update only runs shrink animations until the
	/// back and edit buttons finish, then leaves the screen.
	/// </summary>
	public bool transitioningOut;

	public int selectedIndex;

	public Texture2D buttonRemovePlayer;

	public Texture2D buttonPlay;

	public Texture2D editActionTexture;

	public Texture2D cancelActionTexture;

	public Texture2D boostsWhiteBGBox;

	public Texture2D fennoroFriendsTexture;

	public Texture2D facebookFriendsTexture;

	public Texture2D gameCenterFriendsTexture;

	/// <summary>
	/// Starting scale for the back button and for every row play or remove button.
	/// </summary>
	public Vector2 buttonStartScale = new Vector2(0.1f, 0.1f);

	public float buttonSpeed = 12f;

	public UITextObject statusMessageText;

	/// <summary>
	/// Stays -1 until Awake selects page 0. The -1 makes sure that first SetCurrentPage call passes
	/// its changed-page check.
	/// </summary>
	public int iCurrentPage = -1;

	/// <summary>
	/// Index order 0, 1, 2 must match the tab buttons, the SetCurrentPage arguments in Update and
	/// the draw branches in OnGUI.
	/// </summary>
	public FriendsListPage[] pPages;

	public UIInputData uiInput;
	
	public float slideXOffset;

	public virtual void Awake()
	{
		// SetupScreen reads taskMgrScript right after this, so an object with this exact name
		// carrying the managers must exist when Awake runs.
		GameObject applicationController = GameObject.Find("ApplicationController");
		if (applicationController)
		{
			taskMgrScript = (TaskManagerScript)applicationController.GetComponent(typeof(TaskManagerScript));
			onlineMgrScript = (OnlineMultiplayerManagerScript)applicationController.GetComponent(typeof(OnlineMultiplayerManagerScript));
		}

		parentScript = (MenuControllerScript)GetComponent(typeof(MenuControllerScript));
		// Textures must be loaded before SetupScreen, which passes them into the button
		// constructors.
		LoadUIAssetFriendsList();
		pPages = new FriendsListPage[3];
		pPages[0] = new FriendsListPage(EFriendPageType.FENNORO);
		pPages[1] = new FriendsListPage(EFriendPageType.FACEBOOK);
		pPages[2] = new FriendsListPage(EFriendPageType.GAMECENTER);
		// Builds the static widgets that SetCurrentPage and Update rely on, so it must come before
		// the first page is selected.
		SetupScreen();
		// Forced back to -1 so the call below is not skipped as a repeat selection and page 0
		// starts loading.
		iCurrentPage = -1;
		SetCurrentPage(0);
	}

	/// <summary>
	/// Selecting the page already shown does nothing. Otherwise it marks the page for a redraw and,
	/// only the first time the page leaves INACTIVE, starts its data load. Later visits reuse the
	/// data already fetched.
	/// </summary>
	public virtual void SetCurrentPage(int iPage)
	{
		if (iCurrentPage != iPage)
		{	
			iCurrentPage = iPage;
			pPages[iCurrentPage].bUpdatePage = true;
			if (pPages[iCurrentPage].eState == EFriendPageState.INACTIVE)
			{
				EFriendPageType type = pPages[iCurrentPage].eType;
				if (type == EFriendPageType.FENNORO)
				{
					pPages[iCurrentPage].eState = EFriendPageState.GETTING_FRIEND_IDS;
				}
				else if (type == EFriendPageType.FACEBOOK)
				{
					// A login is started only when none is running and none has completed, so
					// pressing the tab again never begins a second login. The page still moves on,
					// and UpdateFriendsListData waits until the login and friend list are ready.
					if (SocialLibPlugin.SL_IsLoggingIntoFacebook() == 0 && SocialLibPlugin.SL_IsLoggedIntoFacebook() == 0)
					{
						SocialLibPlugin.SL_LoginToFacebook();
					}
					pPages[iCurrentPage].eState = EFriendPageState.GETTING_FRIEND_IDS;
				}
				else if (type == EFriendPageType.GAMECENTER)
				{
					pPages[iCurrentPage].eState = EFriendPageState.GETTING_FRIEND_IDS;
				}
			}
		}
	}

	/// <summary>
	/// Called once per frame for each page by Update, and moves a page by at most one step per
	/// call. Network steps store the request in friendDataWWW and poll it on later calls, so a null
	/// friendDataWWW means the next request may be sent.
	/// </summary>
	public virtual void UpdateFriendsListData(int iPageIndex)
	{
		bool isTrue = true;
		int index;
		string url = null;
		string swapName = null;
		WWWForm form = null;
		string encryptedID = null;
		string encryptedEmail = null;
		string secretKey = null;
		string hashSource = null;
		string hardwareID = null;
		string networkUserName = null;
		string networkUserEmail = null;
		string hash = null;
		// Number of social IDs sent per lookup request. For example, 45 Facebook friends take
		// three requests covering indices 0 to 20, 20 to 40 and 40 to 45.
		int batchSize = 20;
		int swapID = -1;
		string[] fields = null;
		int resultCode;
		// The credential block is rebuilt on every call, even on frames that send no request. The
		// hash is the encryption of the unique user ID, user name, encrypted hardware ID and
		// secret key joined in that order.
		hardwareID = SysInfoLibPlugin.SI_GetHardwareID();
		networkUserName = ProfileManager.GetOnlineUserName();
		networkUserEmail = ProfileManager.GetOnlineEmail();
		// With no online email, the userEmail field is left out of both request forms below.
		if (string.IsNullOrEmpty(networkUserEmail))
		{
			encryptedEmail = null;
		}
		else
		{
			encryptedEmail = OnlineMultiplayerManagerScript.EncryptString(networkUserEmail);
		}
		encryptedID = OnlineMultiplayerManagerScript.EncryptString(hardwareID);
		secretKey = ProfileManager.GetSecretKey();
		hashSource = RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(onlineMgrScript.GetUserUniqueID(), networkUserName), encryptedID), secretKey);
		hash = OnlineMultiplayerManagerScript.EncryptString(hashSource);
		if (pPages[iPageIndex].eState == EFriendPageState.GETTING_FRIEND_IDS)
		{
			// Profile friend IDs are all local, so this page finishes its ID step in a single
			// call. Each friendTypeIDs entry just holds the friend's position.
			if (pPages[iPageIndex].eType == EFriendPageType.FENNORO)
			{
				pPages[iPageIndex].iProcessIndex = 0;
				pPages[iPageIndex].numberFriends = ProfileManager.GetFriendCount();
				// With no friends, the page goes straight to AVAILABLE and its arrays stay
				// unallocated. Every later loop is bounded by numberFriends, so none of them
				// touches those arrays.
				if (pPages[iPageIndex].numberFriends > 0)
				{
					pPages[iPageIndex].friendNames = new string[pPages[iPageIndex].numberFriends];
					pPages[iPageIndex].friendInfo = new string[pPages[iPageIndex].numberFriends];
					pPages[iPageIndex].friendIDs = new int[pPages[iPageIndex].numberFriends];
					pPages[iPageIndex].friendTypeIDs = new int[pPages[iPageIndex].numberFriends];
					index = 0;
					while (index < pPages[iPageIndex].numberFriends)
					{
						pPages[iPageIndex].friendIDs[index] = ProfileManager.GetFriendIDForIndex(index);
						pPages[iPageIndex].friendTypeIDs[index] = index;
						index++;
					}
					pPages[iPageIndex].eState = EFriendPageState.GETTING_FRIEND_NAMES;
				}
				else
				{
					pPages[iPageIndex].eState = EFriendPageState.AVAILABLE;
				}
				pPages[iPageIndex].bUpdatePage = true;
			}
			else if (pPages[iPageIndex].eType == EFriendPageType.FACEBOOK || pPages[iPageIndex].eType == EFriendPageType.GAMECENTER)
			{
				// While the service is not logged in, not authenticated or has no friend data
				// loaded, the call returns with no state change and the same check repeats next
				// frame.
				if (pPages[iPageIndex].eType == EFriendPageType.FACEBOOK && (SocialLibPlugin.SL_IsLoggedIntoFacebook() != 1 || SocialLibPlugin.SL_HaveFacebookFriends() != 1) || pPages[iPageIndex].eType == EFriendPageType.GAMECENTER && (GCLibPlugin.GCLib_CheckSupported() != 1 || GCLibPlugin.GCLib_IsAuthenticated() != 1 || GCLibPlugin.GCLib_IsAllPlayerDataLoaded() != 1))
				{
					return;
				}
				// No request in flight: the branch builds and sends the next batch of social IDs.
				if (RuntimeServices.EqualityOperator(pPages[iPageIndex].friendDataWWW, null))
				{
					string socialIDList = null;
					url = RuntimeServices.op_Addition(SysInfoLibPlugin.SI_GetAsynchHostRoot(0), "getUserIDsFromSocialIDs.php");
					form = new WWWForm();
					form.AddField("uniqueUserID", onlineMgrScript.GetUserUniqueID());
					form.AddField("protocolVersion", SysInfoLibPlugin.SI_GetNetworkProtocolVersion());
					form.AddField("userName", networkUserName);
					if (encryptedEmail != null)
					{
						form.AddField("userEmail", encryptedEmail);
					}
					form.AddField("encyptID", encryptedID);
					form.AddField("hash", hash);
					// The batch window slides forward from the previous end, and the end is then
					// clamped to the friend count. For example, with 45 friends the third window
					// runs from 40 to 45.
					pPages[iPageIndex].iProcessStartIndex = pPages[iPageIndex].iProcessEndIndex;
					pPages[iPageIndex].iProcessEndIndex = pPages[iPageIndex].iProcessStartIndex + batchSize;
					if (pPages[iPageIndex].eType == EFriendPageType.FACEBOOK)
					{
						if (pPages[iPageIndex].iProcessEndIndex > SocialLibPlugin.SL_GetFacebookFriendCount())
						{
							pPages[iPageIndex].iProcessEndIndex = SocialLibPlugin.SL_GetFacebookFriendCount();
						}
						index = pPages[iPageIndex].iProcessStartIndex;
						while (index < pPages[iPageIndex].iProcessEndIndex)
						{
							// IDs are joined with "/" and no trailing separator, so a window
							// holding a, b and c sends "a/b/c". The list stays null when the
							// window is empty.
							socialIDList = RuntimeServices.op_Addition(RuntimeServices.op_Addition(socialIDList, SocialLibPlugin.SL_GetFacebookFriendID(index)), index == pPages[iPageIndex].iProcessEndIndex - 1 ? string.Empty : "/");
							index++;
						}
						form.AddField("network", "fb");
					}
					else if (pPages[iPageIndex].eType == EFriendPageType.GAMECENTER)
					{
						if (pPages[iPageIndex].iProcessEndIndex > GCLibPlugin.GCLib_GetFriendCount())
						{
							pPages[iPageIndex].iProcessEndIndex = GCLibPlugin.GCLib_GetFriendCount();
						}
						index = pPages[iPageIndex].iProcessStartIndex;
						while (index < pPages[iPageIndex].iProcessEndIndex)
						{
							socialIDList = RuntimeServices.op_Addition(RuntimeServices.op_Addition(socialIDList, GCLibPlugin.GCLib_GetFriendPlayerID(index)), index == pPages[iPageIndex].iProcessEndIndex - 1 ? string.Empty : "/");
							index++;
						}
						form.AddField("network", "gc");
					}
					// A null list means the window held no IDs, so the page ends AVAILABLE with
					// zero friends and sends no request.
					if (socialIDList != null)
					{
						form.AddField("searchSocialIDs", socialIDList);
						pPages[iPageIndex].friendDataWWW = new WWW(url, form);
					}
					else
					{
						pPages[iPageIndex].numberFriends = 0;
						pPages[iPageIndex].eState = EFriendPageState.AVAILABLE;
						pPages[iPageIndex].friendDataWWW = null;
					}
				}
				else if (pPages[iPageIndex].friendDataWWW.error != null || pPages[iPageIndex].friendDataWWW.isDone == isTrue)
				{
					// Any transport error ends the whole page as AVAILABLE with no friends, even
					// if earlier batches had matches.
					if (pPages[iPageIndex].friendDataWWW.error != null)
					{
						pPages[iPageIndex].numberFriends = 0;
						pPages[iPageIndex].eState = EFriendPageState.AVAILABLE;
						pPages[iPageIndex].friendDataWWW = null;
					}
					else if (string.IsNullOrEmpty(pPages[iPageIndex].friendDataWWW.text) || !onlineMgrScript.CheckValidReturnedProtocolHeader(pPages[iPageIndex].friendDataWWW.text))
					{
						pPages[iPageIndex].numberFriends = 0;
						pPages[iPageIndex].eState = EFriendPageState.AVAILABLE;
						pPages[iPageIndex].friendDataWWW = null;
					}
					else
					{
						// The reply is comma-separated. Field 0 is the result code, where 1 means
						// success. When field 1 is 1, field 2 holds slash-separated user IDs, and
						// the code reads them as one entry per social ID sent, in the same order.
						fields = pPages[iPageIndex].friendDataWWW.text.Split(new char[]
						{
							","[0]
						});
						resultCode = UnityBuiltins.parseInt(fields[0]);
						if (resultCode != 1)
						{
							pPages[iPageIndex].numberFriends = 0;
							pPages[iPageIndex].eState = EFriendPageState.AVAILABLE;
							pPages[iPageIndex].friendDataWWW = null;
						}
						else
						{
							if (UnityBuiltins.parseInt(fields[1]) == 1)
							{
								string[] userIDs = fields[2].Split(new char[]
								{
									"/"[0]
								});
								// The loop count comes from the window size, not from the number
								// of IDs in the reply.
								int batchCount = pPages[iPageIndex].iProcessEndIndex - pPages[iPageIndex].iProcessStartIndex;
								index = 0;
								while (index < batchCount)
								{
									int userID = UnityBuiltins.parseInt(userIDs[index]);
									// An ID of -1 is skipped. Each match grows friendIDs and
									// friendTypeIDs by one, copying the old entries across.
									if (userID != -1)
									{
										int[] newFriendIDs = new int[pPages[iPageIndex].numberFriends + 1];
										int[] newFriendTypeIDs = new int[pPages[iPageIndex].numberFriends + 1];
										if (pPages[iPageIndex].numberFriends > 0)
										{
											int copyIndex = 0;
											while (copyIndex < pPages[iPageIndex].numberFriends)
											{
												newFriendIDs[copyIndex] = pPages[iPageIndex].friendIDs[copyIndex];
												newFriendTypeIDs[copyIndex] = pPages[iPageIndex].friendTypeIDs[copyIndex];
												copyIndex++;
											}
										}
										pPages[iPageIndex].friendIDs = null;
										pPages[iPageIndex].friendTypeIDs = null;
										pPages[iPageIndex].friendIDs = newFriendIDs;
										pPages[iPageIndex].friendTypeIDs = newFriendTypeIDs;
										pPages[iPageIndex].friendIDs[pPages[iPageIndex].numberFriends] = userID;
										// The type ID stores the friend's position in the
										// service's own list, so the name or alias can be fetched
										// later. For example, a match at userIDs[3] in window 20
										// to 40 stores 23.
										pPages[iPageIndex].friendTypeIDs[pPages[iPageIndex].numberFriends] = pPages[iPageIndex].iProcessStartIndex + index;
										pPages[iPageIndex].numberFriends++;
									}
									index++;
								}
							}
							// Clearing the request lets the next call send the following batch,
							// unless the check below finds the window has reached the end.
							pPages[iPageIndex].friendDataWWW = null;
							// After the last batch, the indices are reset for the names step,
							// which counts from iProcessIndex 0. Name and info arrays are sized to
							// the final match count, and each friend's service name is read by
							// type ID into friendAlternateNames.
							if (pPages[iPageIndex].eType == EFriendPageType.FACEBOOK && pPages[iPageIndex].iProcessEndIndex >= SocialLibPlugin.SL_GetFacebookFriendCount() || pPages[iPageIndex].eType == EFriendPageType.GAMECENTER && pPages[iPageIndex].iProcessEndIndex >= GCLibPlugin.GCLib_GetFriendCount())
							{
								pPages[iPageIndex].iProcessStartIndex = 0;
								pPages[iPageIndex].iProcessIndex = 0;
								pPages[iPageIndex].iProcessEndIndex = 0;
								pPages[iPageIndex].friendDataWWW = null;
								pPages[iPageIndex].friendNames = new string[pPages[iPageIndex].numberFriends];
								pPages[iPageIndex].friendInfo = new string[pPages[iPageIndex].numberFriends];
								pPages[iPageIndex].bUpdatePage = true;
								if (pPages[iPageIndex].eType == EFriendPageType.FACEBOOK || pPages[iPageIndex].eType == EFriendPageType.GAMECENTER)
								{
									pPages[iPageIndex].friendAlternateNames = new string[pPages[iPageIndex].numberFriends];
									index = 0;
									while (index < pPages[iPageIndex].numberFriends)
									{
										if (pPages[iPageIndex].eType == EFriendPageType.FACEBOOK)
										{
											pPages[iPageIndex].friendAlternateNames[index] = SocialLibPlugin.SL_GetFacebookFriendName(pPages[iPageIndex].friendTypeIDs[index]);
										}
										else if (pPages[iPageIndex].eType == EFriendPageType.GAMECENTER)
										{
											pPages[iPageIndex].friendAlternateNames[index] = GCLibPlugin.GCLib_GetFriendAlias(pPages[iPageIndex].friendTypeIDs[index]);
										}
										index++;
									}
								}
								else
								{
									pPages[iPageIndex].friendAlternateNames = null;
								}
								// With no matched accounts the page is done. Otherwise one details
								// request per friend follows.
								if (pPages[iPageIndex].numberFriends == 0)
								{
									pPages[iPageIndex].eState = EFriendPageState.AVAILABLE;
								}
								else
								{
									pPages[iPageIndex].eState = EFriendPageState.GETTING_FRIEND_NAMES;
								}
							}
						}
					}
				}
			}
		}
		else
		{
			// The names step fetches one friend per request, with iProcessIndex walking from 0 to
			// numberFriends - 1 across calls.
			if (pPages[iPageIndex].eState == EFriendPageState.GETTING_FRIEND_NAMES)
			{
				if (RuntimeServices.EqualityOperator(pPages[iPageIndex].friendDataWWW, null))
				{
					// The request asks the server for the details of this friend's user ID.
					int searchUserID = pPages[iPageIndex].friendIDs[pPages[iPageIndex].iProcessIndex];
					url = RuntimeServices.op_Addition(SysInfoLibPlugin.SI_GetAsynchHostRoot(0), "getUserDetails.php");
					form = new WWWForm();
					form.AddField("searchUserID", searchUserID);
					form.AddField("uniqueUserID", onlineMgrScript.GetUserUniqueID());
					form.AddField("protocolVersion", SysInfoLibPlugin.SI_GetNetworkProtocolVersion());
					form.AddField("userName", networkUserName);
					if (encryptedEmail != null)
					{
						form.AddField("userEmail", encryptedEmail);
					}
					form.AddField("encyptID", encryptedID);
					form.AddField("hash", hash);
					pPages[iPageIndex].friendDataWWW = new WWW(url, form);
				}
				else if (pPages[iPageIndex].friendDataWWW.error != null || pPages[iPageIndex].friendDataWWW.isDone == isTrue)
				{
					// A transport error fills in a placeholder name and moves on to the next
					// friend instead of ending the page.
					if (pPages[iPageIndex].friendDataWWW.error != null)
					{
						pPages[iPageIndex].friendNames[pPages[iPageIndex].iProcessIndex] = "Unknown Name";
					}
					else
					{
						// A bad or empty reply ends the page as AVAILABLE right away, with no
						// friends, as the ID step does. This return skips clearing friendDataWWW,
						// skips the sort and skips building the friendsList rows.
						if (string.IsNullOrEmpty(pPages[iPageIndex].friendDataWWW.text) || !onlineMgrScript.CheckValidReturnedProtocolHeader(pPages[iPageIndex].friendDataWWW.text))
						{
							pPages[iPageIndex].numberFriends = 0;
							pPages[iPageIndex].eState = EFriendPageState.AVAILABLE;
							pPages[iPageIndex].updateButtons = false;
							return;
						}
						fields = pPages[iPageIndex].friendDataWWW.text.Split(new char[]
						{
							","[0]
						});
						// Result 1 puts the name in field 1. Result 0 puts an error code in field
						// 1.
						int detailsResult = UnityBuiltins.parseInt(fields[0]);
						if (detailsResult == 1)
						{
							// Names the online manager marks as Game Center names are cleaned
							// through it before they are stored.
							if (onlineMgrScript.GetUserNameHasGameCentre(fields[1]))
							{
								pPages[iPageIndex].friendNames[pPages[iPageIndex].iProcessIndex] = onlineMgrScript.GetCleanedGCUserName(fields[1]);
							}
							else
							{
								pPages[iPageIndex].friendNames[pPages[iPageIndex].iProcessIndex] = fields[1];
							}
						}
						else if (detailsResult == 0)
						{
							// The outdated, maintenance and server errors show a popup and set
							// numberFriends to 0, so the check after the increment below ends the
							// names step at once. The sort loop then runs no passes and no rows
							// are built.
							OnlineMgrErrorCodes errorCode = (OnlineMgrErrorCodes)UnityBuiltins.parseInt(fields[1]);
							if (errorCode == OnlineMgrErrorCodes.AppVersionOutdated)
							{
								parentScript.DefinePopup(PopupMessageType.APPLICATION_OUTDATED, null, PopupType.YES_NO, PopupSize.SMALL);
								pPages[iPageIndex].numberFriends = 0;
							}
							else if (errorCode == OnlineMgrErrorCodes.ServerDownForMaintenance)
							{
								parentScript.DefinePopup(PopupMessageType.SERVER_DOWN_MAINTENANCE, null, PopupType.OKAY, PopupSize.SMALL);
								pPages[iPageIndex].numberFriends = 0;
							}
							else if (errorCode == OnlineMgrErrorCodes.ServerError)
							{
								parentScript.DefinePopup(PopupMessageType.CONNECTION_FAILED, null, PopupType.OKAY, PopupSize.SMALL);
								pPages[iPageIndex].numberFriends = 0;
							}
							else if (errorCode == OnlineMgrErrorCodes.AccountDoesNotExist)
							{
								// A missing account keeps the friend in the list under a
								// placeholder name. Any other code leaves that name entry as it
								// was allocated.
								pPages[iPageIndex].friendNames[pPages[iPageIndex].iProcessIndex] = "Unknown Player";
							}
						}
					}
					pPages[iPageIndex].friendDataWWW = null;
					// The request is cleared and the index advanced together, so the next call
					// either asks for the next friend or finishes.
					pPages[iPageIndex].iProcessIndex++;
					if (pPages[iPageIndex].iProcessIndex >= pPages[iPageIndex].numberFriends)
					{
						// Bubble sort by name, repeated until a pass makes no swap. Names,
						// alternate names, IDs and type IDs are swapped together so they stay
						// aligned by index. For example, Zed, Amy, Bo becomes Amy, Bo, Zed after
						// one pass, and a second pass confirms it. friendInfo holds no entries
						// yet, so it needs no swap.
						for (;;)
						{
							bool sorted = true;
							int sortIndex = 0;
							while (sortIndex < pPages[iPageIndex].numberFriends - 1)
							{
								if (string.Compare(pPages[iPageIndex].friendNames[sortIndex], pPages[iPageIndex].friendNames[sortIndex + 1]) > 0)
								{
									swapName = pPages[iPageIndex].friendNames[sortIndex];
									pPages[iPageIndex].friendNames[sortIndex] = pPages[iPageIndex].friendNames[sortIndex + 1];
									pPages[iPageIndex].friendNames[sortIndex + 1] = swapName;
									if (!RuntimeServices.EqualityOperator(pPages[iPageIndex].friendAlternateNames, null))
									{
										swapName = pPages[iPageIndex].friendAlternateNames[sortIndex];
										pPages[iPageIndex].friendAlternateNames[sortIndex] = pPages[iPageIndex].friendAlternateNames[sortIndex + 1];
										pPages[iPageIndex].friendAlternateNames[sortIndex + 1] = swapName;
									}
									swapID = pPages[iPageIndex].friendIDs[sortIndex];
									pPages[iPageIndex].friendIDs[sortIndex] = pPages[iPageIndex].friendIDs[sortIndex + 1];
									pPages[iPageIndex].friendIDs[sortIndex + 1] = swapID;
									swapID = pPages[iPageIndex].friendTypeIDs[sortIndex];
									pPages[iPageIndex].friendTypeIDs[sortIndex] = pPages[iPageIndex].friendTypeIDs[sortIndex + 1];
									pPages[iPageIndex].friendTypeIDs[sortIndex + 1] = swapID;
									sorted = false;
								}
								sortIndex++;
							}
							if (sorted == isTrue)
							{
								break;
							}
						}
						// updateButtons makes the next call take the branch that fills the row
						// text and enables the rows.
						pPages[iPageIndex].eState = EFriendPageState.AVAILABLE;
						pPages[iPageIndex].updateButtons = true;
						pPages[iPageIndex].friendsList = new FriendsListEntry[pPages[iPageIndex].numberFriends];
						Rect size = default(Rect);
						size.x = friendsListScreenCollection.m_positionOffset.x;
						size.y = friendsListScreenCollection.m_positionOffset.y;
						size.width = Screen.width;
						size.height = 1f;
						// Five widgets per row: name text, info text, play button, remove button
						// and divider line.
						pPages[iPageIndex].friendsPageScreenCollection = new ScreenCollection(size, pPages[iPageIndex].numberFriends * 5);
						float rowY = 0f;
						index = 0;
						while (index < pPages[iPageIndex].numberFriends)
						{
							pPages[iPageIndex].friendsList[index] = new FriendsListEntry();
							// Rows stack below the edit button with a 10-pixel scaled gap. For
							// example, at scale 1, if the edit button ends at y 357 and rows are
							// 130 high, row 0 starts at 367 and row 1 at 497.
							rowY = (float)index * friendItemHeight + (editActionButton.m_position.y + editActionButton.m_position.height + 10f * TaskManagerScript.uiScaleFactor.y);
							size.x = paperBackground.m_position.x + rowXOffset;
							size.y = rowY;
							// The name fills the top three quarters of the row and is narrowed so
							// it stops before the play button at the right.
							size.width = friendItemWidth - buttonPlay.width * TaskManagerScript.uiScaleFactor.x;
							size.height = friendItemHeight * 0.75f;
							pPages[iPageIndex].friendsList[index].m_friendText = new UITextObject(size, string.Empty, TextStyle.DROP_SHADOW, false);
							// Every row widget is created disabled. The updateButtons pass or the
							// edit-mode animations enable them later.
							pPages[iPageIndex].friendsList[index].m_friendText.SetEnabled(false);
							pPages[iPageIndex].friendsList[index].m_friendText.m_anchor = TextAnchor.MiddleLeft;
							pPages[iPageIndex].friendsList[index].m_friendText.MoveTo(new Vector2(size.x, size.y));
							pPages[iPageIndex].friendsPageScreenCollection.AddItem(pPages[iPageIndex].friendsList[index].m_friendText);
							size.x = paperBackground.m_position.x + rowXOffset;
							size.y = rowY + friendItemHeight * 0.75f;
							size.width = friendItemWidth;
							size.height = friendItemHeight * 0.25f;
							pPages[iPageIndex].friendsList[index].m_infoText = new UITextObject(size, string.Empty, TextStyle.BLACK_SMALL, false);
							pPages[iPageIndex].friendsList[index].m_infoText.SetEnabled(false);
							pPages[iPageIndex].friendsList[index].m_infoText.m_anchor = TextAnchor.LowerLeft;
							pPages[iPageIndex].friendsList[index].m_infoText.MoveTo(new Vector2(size.x, size.y));
							pPages[iPageIndex].friendsPageScreenCollection.AddItem(pPages[iPageIndex].friendsList[index].m_infoText);
							size.width = buttonPlay.width * TaskManagerScript.uiScaleFactor.x;
							size.height = buttonPlay.height * TaskManagerScript.uiScaleFactor.y;
							// The play button is aligned to the row's right edge and centred
							// vertically in the row.
							size.x = paperBackground.m_position.x + rowXOffset + friendItemWidth - size.width;
							size.y = rowY + 0.5f * friendItemHeight - 0.5f * size.height;
							pPages[iPageIndex].friendsList[index].m_playButton = new UIButtonObject(size, size, 0, string.Empty, TextStyle.WHITE, buttonPlay, buttonSpeed, 0.01f, buttonStartScale);
							pPages[iPageIndex].friendsList[index].m_playButton.SetEnabled(false);
							pPages[iPageIndex].friendsList[index].m_playButton.MoveTo(new Vector2(size.x, size.y));
							pPages[iPageIndex].friendsPageScreenCollection.AddItem(pPages[iPageIndex].friendsList[index].m_playButton);
							// The remove button sits at the row's left edge, 30 scaled pixels
							// down, where the name starts. InitialiseEditActionAnimation moves the
							// texts right before showing it.
							size.x = paperBackground.m_position.x + rowXOffset;
							size.width = buttonRemovePlayer.width * TaskManagerScript.uiScaleFactor.x;
							size.y = rowY + 30f * TaskManagerScript.uiScaleFactor.y;
							size.height = buttonRemovePlayer.width * TaskManagerScript.uiScaleFactor.y;
							pPages[iPageIndex].friendsList[index].m_removeButton = new UIButtonObject(size, size, 0, string.Empty, TextStyle.WHITE, buttonRemovePlayer, buttonSpeed, 0.01f, buttonStartScale);
							pPages[iPageIndex].friendsList[index].m_removeButton.SetEnabled(false);
							pPages[iPageIndex].friendsList[index].m_removeButton.MoveTo(new Vector2(size.x, size.y));
							pPages[iPageIndex].friendsPageScreenCollection.AddItem(pPages[iPageIndex].friendsList[index].m_removeButton);
							size.x = paperBackground.m_position.x + rowXOffset;
							size.y = rowY + friendItemHeight;
							size.width = paperBackground.m_position.width - rowXOffset * 2f;
							size.height = 4f * TaskManagerScript.uiScaleFactor.y;
							// Divider at the bottom of the row, spanning the paper width less the
							// inset on both sides.
							pPages[iPageIndex].friendsList[index].m_divisionLine = new UILineObject(size, boostsWhiteBGBox);
							pPages[iPageIndex].friendsList[index].m_divisionLine.SetColor(Color.black);
							pPages[iPageIndex].friendsList[index].m_divisionLine.MoveTo(new Vector2(size.x, size.y));
							pPages[iPageIndex].friendsList[index].m_divisionLine.SetEnabled(false);
							pPages[iPageIndex].friendsPageScreenCollection.AddItem(pPages[iPageIndex].friendsList[index].m_divisionLine);
							index++;
						}
						pPages[iPageIndex].bUpdatePage = true;
					}
				}
			}
			else if (pPages[iPageIndex].updateButtons)
			{
				index = 0;
				while (index < pPages[iPageIndex].numberFriends)
				{
					pPages[iPageIndex].friendsList[index].SetText(pPages[iPageIndex].friendNames[index], pPages[iPageIndex].friendInfo[index]);
					pPages[iPageIndex].friendsList[index].SetEnable(true, true);
					pPages[iPageIndex].friendsList[index].m_removeButton.SetEnabled(false);
					pPages[iPageIndex].friendsList[index].m_playButton.SetEnabled(true);
					index++;
				}
				pPages[iPageIndex].updateButtons = false;
			}
		}
	}

	/// <summary>
	/// Runs each frame for AVAILABLE pages with friends. On the profile page it picks one of five
	/// stat lines per friend and rotates the choice over time. On the social pages it shows the
	/// service alias when it differs from the fetched name.
	/// </summary>
	public virtual void UpdateFriendInfo(int iPageIndex)
	{
		int tickerIndex;
		int friendIndex;
		int gameIndex;
		int streak;
		int wins;
		int losses;
		int infoType;
		int selectedInfo;
		int friendID;
		int gamesPlayed;
		string lastPlayed = null;
		if (pPages[iPageIndex].numberFriends > 0)
		{
			// The timer grows by 0.3 per second and wraps at 5. tickerIndex therefore steps
			// through 0 to 4, changing about every 3.3 seconds.
			pPages[iPageIndex].fInfoTickerTimer += Time.deltaTime * 0.3f;
			tickerIndex = (int)Mathf.Floor(pPages[iPageIndex].fInfoTickerTimer);
			if (pPages[iPageIndex].eType == EFriendPageType.FENNORO)
			{
				friendIndex = 0;
				while (friendIndex < pPages[iPageIndex].numberFriends)
				{
					friendID = pPages[iPageIndex].friendIDs[friendIndex];
					wins = ProfileManager.GetRecordedWinsAgainstFriendID(friendID);
					losses = ProfileManager.GetRecordedLossesAgainstFriendID(friendID);
					streak = ProfileManager.GetRecordedStreakAgainstFriendID(friendID);
					lastPlayed = string.Empty;
					gameIndex = 0;
					// The last-played text comes from the first game against this friend, looking
					// through my-turn games first, then their-turn games, then previous games.
					while (gameIndex < onlineMgrScript.GetNumberGamesWaitingMyTurn())
					{
						if (onlineMgrScript.GetOpponentID(OnlineGameType.MY_TURN, gameIndex) == friendID)
						{
							lastPlayed = onlineMgrScript.GetGameDurationString(OnlineGameType.MY_TURN, gameIndex);
							break;
						}
						gameIndex++;
					}
					if (lastPlayed == string.Empty)
					{
						gameIndex = 0;
						while (gameIndex < onlineMgrScript.GetNumberGamesWaitingTheirTurn())
						{
							if (onlineMgrScript.GetOpponentID(OnlineGameType.THEIR_TURN, gameIndex) == friendID)
							{
								lastPlayed = onlineMgrScript.GetGameDurationString(OnlineGameType.THEIR_TURN, gameIndex);
								break;
							}
							gameIndex++;
						}
					}
					if (lastPlayed == string.Empty)
					{
						gameIndex = 0;
						while (gameIndex < onlineMgrScript.GetNumberPreviousGames())
						{
							if (onlineMgrScript.GetOpponentID(OnlineGameType.PREVIOUS, gameIndex) == friendID)
							{
								lastPlayed = onlineMgrScript.GetGameDurationString(OnlineGameType.PREVIOUS, gameIndex);
								break;
							}
							gameIndex++;
						}
					}
					gamesPlayed = wins + losses;
					// Slots are 0 games played, 1 streak, 2 last played, 3 wins, 4 losses, each
					// usable only when its value is present. Scanning down from 4 picks the
					// smallest usable slot at or above tickerIndex, or failing that the largest
					// one below it. For example, ticker 2 with only games, wins and losses usable
					// gives slot 3.
					selectedInfo = -1;
					gameIndex = 4;
					while (gameIndex >= 0)
					{
						if (selectedInfo != -1 && gameIndex < tickerIndex)
						{
							break;
						}
						if (gameIndex == 0)
						{
							if (gamesPlayed > 0)
							{
								selectedInfo = gameIndex;
								if (gameIndex == tickerIndex)
								{
									break;
								}
							}
						}
						else if (gameIndex == 1)
						{
							if (streak > 0)
							{
								selectedInfo = gameIndex;
								if (gameIndex == tickerIndex)
								{
									break;
								}
							}
						}
						else if (gameIndex == 2)
						{
							if (lastPlayed != string.Empty)
							{
								selectedInfo = gameIndex;
								if (gameIndex == tickerIndex)
								{
									break;
								}
							}
						}
						else if (gameIndex == 3)
						{
							if (wins > 0)
							{
								selectedInfo = gameIndex;
								if (gameIndex == tickerIndex)
								{
									break;
								}
							}
						}
						else if (gameIndex == 4 && losses > 0)
						{
							selectedInfo = gameIndex;
							if (gameIndex == tickerIndex)
							{
								break;
							}
						}
						gameIndex--;
					}
					infoType = selectedInfo;
					if (infoType == -1)
					{
						pPages[iPageIndex].friendInfo[friendIndex] = string.Empty;
					}
					else if (infoType == 0)
					{
						// Counts are capped at 100 with a "+" prefix, and only counts above 1 get
						// the plural: 150 gives "+100 Games Played" and 1 gives "1 Game Played".
						pPages[iPageIndex].friendInfo[friendIndex] = RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition((gamesPlayed <= 100) ? string.Empty : "+", Mathf.Min(gamesPlayed, 100)), " Game"), (gamesPlayed <= 1) ? string.Empty : "s"), " Played");
					}
					else if (infoType == 1)
					{
						// Streaks are capped at 5: 7 gives "+5 Game Streak".
						pPages[iPageIndex].friendInfo[friendIndex] = RuntimeServices.op_Addition(RuntimeServices.op_Addition((streak <= 5) ? string.Empty : "+", Mathf.Min(streak, 5)), " Game Streak");
					}
					else if (infoType == 2)
					{
						pPages[iPageIndex].friendInfo[friendIndex] = RuntimeServices.op_Addition("Last Played ", lastPlayed);
					}
					else if (infoType == 3)
					{
						pPages[iPageIndex].friendInfo[friendIndex] = RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition((wins <= 100) ? string.Empty : "+", Mathf.Min(wins, 100)), " Game"), (wins <= 1) ? string.Empty : "s"), " Won");
					}
					else if (infoType == 4)
					{
						pPages[iPageIndex].friendInfo[friendIndex] = RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition((losses <= 100) ? string.Empty : "+", Mathf.Min(losses, 100)), " Game"), (losses <= 1) ? string.Empty : "s"), " Lost");
					}
					// The info text is rewritten every frame, so the rotation shows without
					// needing a page redraw.
					pPages[iPageIndex].friendsList[friendIndex].m_infoText.SetText(pPages[iPageIndex].friendInfo[friendIndex]);
					friendIndex++;
				}
			}
			else if (!RuntimeServices.EqualityOperator(pPages[iPageIndex].friendAlternateNames, null))
			{
				friendIndex = 0;
				while (friendIndex < pPages[iPageIndex].numberFriends)
				{
					// When the alias equals the fetched name, the info text is left as it is.
					if (pPages[iPageIndex].friendAlternateNames[friendIndex] != pPages[iPageIndex].friendNames[friendIndex])
					{
						pPages[iPageIndex].friendsList[friendIndex].m_infoText.SetText(RuntimeServices.op_Addition("Alias: ", pPages[iPageIndex].friendAlternateNames[friendIndex]));
					}
					friendIndex++;
				}
			}
			// Subtracting 5 rather than zeroing keeps the fraction, so the rotation stays evenly
			// timed.
			if (pPages[iPageIndex].fInfoTickerTimer >= 5f)
			{
				pPages[iPageIndex].fInfoTickerTimer -= 5f;
			}
		}
	}

	/// <summary>
	/// Acts only on friends ProfileManager still has. It removes the friend from the profile and
	/// shifts every parallel array and row widget up by one, so the array lengths stay the same and
	/// only numberFriends shrinks. For example, removing index 1 of 4 copies rows 2 and 3 into 1
	/// and 2, then hides row 3.
	/// </summary>
	public virtual void RemoveFriendAtIndex(int iPageIndex, int iIndex)
	{
		if (!RuntimeServices.EqualityOperator(ProfileManager.HaveFriendID(pPages[iPageIndex].friendIDs[iIndex]), -1))
		{
			int i;

			ProfileManager.RemoveFriend(pPages[iPageIndex].friendIDs[iIndex]);
			StatLog.LogStat(EStatItem.FRIEND_DELETED, 0);
			for (i = iIndex; i < pPages[iPageIndex].numberFriends - 1; i++)
			{
				pPages[iPageIndex].friendsList[i].Copy(pPages[iPageIndex].friendsList[i + 1]);
				pPages[iPageIndex].friendNames[i] = pPages[iPageIndex].friendNames[i + 1];
				if (!RuntimeServices.EqualityOperator(pPages[iPageIndex].friendAlternateNames, null))
				{
					pPages[iPageIndex].friendAlternateNames[i] = pPages[iPageIndex].friendAlternateNames[i + 1];
				}
				pPages[iPageIndex].friendInfo[i] = pPages[iPageIndex].friendInfo[i + 1];
				pPages[iPageIndex].friendIDs[i] = pPages[iPageIndex].friendIDs[i + 1];
				pPages[iPageIndex].friendTypeIDs[i] = pPages[iPageIndex].friendTypeIDs[i + 1];
			}
			pPages[iPageIndex].numberFriends--;
			// The last row now duplicates the one above it, so it is hidden rather than freed.
			pPages[iPageIndex].friendsList[pPages[iPageIndex].numberFriends].SetEnable(false, false);
			// Once no friends remain, edit mode is reset, so Update no longer waits on edit
			// animations. The redraw below then disables the edit button.
			if (pPages[iPageIndex].numberFriends <= 0)
			{
				editState = EFriendPageEditState.NONE;
			}
			pPages[iPageIndex].bUpdatePage = true;
		}
	}

	public virtual void Update()
	{
		int i;
		bool updatePage = false;

		// Every page is advanced each frame, not only the visible one, so a page keeps loading
		// after the user switches tabs.
		for (i = 0; i < pPages.Length; i++)
		{
			UpdateFriendsListData(i);
			if (pPages[i].eState == EFriendPageState.AVAILABLE)
			{
				UpdateFriendInfo(i);
			}
			if (pPages[i].bUpdatePage)
			{
				updatePage = true;
			}
			// Each page's flag is cleared once it has been folded into updatePage, so one redraw
			// covers all requests from this frame.
			pPages[i].bUpdatePage = false;
		}
		if (updatePage)
		{
			// paperSections is the number of middle paper pieces needed for a 72-pixel header plus
			// one row more than the friend count. For example, at scale 1 with 130-pixel rows, 4
			// friends and a 200-pixel middle piece, 722 / 200 truncates to 3.
			int paperSections = 1;
			Rect rect;
			if (pPages[iCurrentPage].eState == EFriendPageState.INACTIVE)
			{
				statusMessageText.m_text = "There are no Friends in your list.";
			}
			else if (pPages[iCurrentPage].eState == EFriendPageState.GETTING_FRIEND_IDS || pPages[iCurrentPage].eState == EFriendPageState.GETTING_FRIEND_NAMES)
			{
				statusMessageText.m_text = "Retrieving Friends Information";
			}
			else if (pPages[iCurrentPage].eState == EFriendPageState.AVAILABLE)
			{
				if (pPages[iCurrentPage].numberFriends > 0)
				{
					statusMessageText.m_text = string.Empty;
					paperSections = (int)((72f * TaskManagerScript.uiScaleFactor.y + friendItemHeight * (1f + (float)pPages[iCurrentPage].numberFriends)) / ((float)taskMgrScript.paperMiddle.height * TaskManagerScript.uiScaleFactor.y));
					paperSections = Mathf.Max(paperSections, 1);
				}
				else
				{
					statusMessageText.m_text = "There are no Friends in your list.";
				}
			}
			paperBackground.ReSize(taskMgrScript.paperTop, taskMgrScript.paperMiddle, taskMgrScript.paperBottom, paperSections);
			// The page collection and the screen collection are sized to the paper height plus 260
			// scaled pixels, or to the screen height if that is larger, and placed at the same top
			// offset so they scroll as one. For example, a 900-pixel paper on a 768-pixel screen
			// at scale 1 gives 1160.
			if (pPages[iCurrentPage].friendsPageScreenCollection != null)
			{
				rect = pPages[iCurrentPage].friendsPageScreenCollection.m_position;
				rect.x = 0f;
				rect.y = -TaskManagerScript.uiPositionOffset.y;
				rect.height = Mathf.Max(paperBackground.GetTotalHeight() + 260f * TaskManagerScript.uiScaleFactor.y, Screen.height);
				pPages[iCurrentPage].friendsPageScreenCollection.SetSize(rect);
				pPages[iCurrentPage].friendsPageScreenCollection.MoveTo(new Vector2(0f, -TaskManagerScript.uiPositionOffset.y));
				rect = pPages[iCurrentPage].friendsPageScreenCollection.m_position;
				rect.x = 0f;
				rect.y = -TaskManagerScript.uiPositionOffset.y;
				rect.height = Mathf.Max(paperBackground.GetTotalHeight() + 260f * TaskManagerScript.uiScaleFactor.y, Screen.height);
				friendsListScreenCollection.SetSize(rect);
				friendsListScreenCollection.MoveTo(new Vector2(0f, -TaskManagerScript.uiPositionOffset.y));
			}
			else
			{
				// Without a page collection the redraw is flagged again, so it repeats every frame
				// until the page has built its rows.
				pPages[iCurrentPage].bUpdatePage = true;
			}
			// The edit button is shown only on the profile page with at least one friend loaded.
			// The social pages never show it.
			if (pPages[iCurrentPage].eType == EFriendPageType.FENNORO)
			{
				if (pPages[iCurrentPage].numberFriends > 0 && pPages[iCurrentPage].eState == EFriendPageState.AVAILABLE)
				{
					editActionButton.SetEnabled(true);
				}
				else
				{
					editActionButton.SetEnabled(false);
				}
			}
			else if (pPages[iCurrentPage].eType == EFriendPageType.FACEBOOK)
			{
				editActionButton.SetEnabled(false);
			}
			else if (pPages[iCurrentPage].eType == EFriendPageType.GAMECENTER)
			{
				editActionButton.SetEnabled(false);
			}
		}
		// Input is read after the data updates, so buttons act on rows built this frame.
		uiInput = parentScript.GetUIInputData();
		sideBlocks.Update(uiInput);
		// While an edit animation runs, the rest of Update is skipped, including scrolling, button
		// checks and popup handling.
		if (editActionButton.m_enabled)
		{
			if (editState == EFriendPageEditState.CANCEL)
			{
				UpdateCloseEditActionAnimation();
				return;
			}
			if (editState == EFriendPageEditState.EDIT)
			{
				UpdateOpenEditActionAnimation();
				return;
			}
		}
		// Only the back and edit buttons gate the exit. Row buttons shrink alongside but are not
		// waited on.
		if (transitioningOut)
		{
			bool animationComplete = true;
			sideBlocks.SetTransistionOut();
			if (pPages[iCurrentPage].eState == EFriendPageState.AVAILABLE)
			{
				int k = 0;
				while (k < pPages[iCurrentPage].numberFriends)
				{
					pPages[iCurrentPage].friendsList[k].m_removeButton.PerformShrinkAnimation();
					pPages[iCurrentPage].friendsList[k].m_removeButton.Update(uiInput, friendsListScreenCollection.GetScrolling());
					pPages[iCurrentPage].friendsList[k].m_playButton.PerformShrinkAnimation();
					pPages[iCurrentPage].friendsList[k].m_playButton.Update(uiInput, friendsListScreenCollection.GetScrolling());
					k++;
				}
			}
			backButton.PerformShrinkAnimation();
			backButton.Update(uiInput, friendsListScreenCollection.GetScrolling());
			editActionButton.PerformShrinkAnimation();
			editActionButton.Update(uiInput, friendsListScreenCollection.GetScrolling());
			if (!backButton.GetAnimationComplete() || !editActionButton.GetAnimationComplete())
			{
				animationComplete = false;
			}
			if (animationComplete)
			{
				transitioningOut = false;
				parentScript.DefinePopup(PopupMessageType.CONNECTING_FENNORO_ONLINE, null, PopupType.NOTICE, PopupSize.SMALL);
				EndScene();
				parentScript.NavigateBackUI();
			}
			return;
		}
		// Scrolling is allowed only when the list is loaded and no popup is open.
		if (pPages[iCurrentPage].eState == EFriendPageState.AVAILABLE && !parentScript.GetDisplayPopup())
		{
			friendsListScreenCollection.Move(uiInput);
			if (pPages[iCurrentPage].friendsPageScreenCollection != null)
			{
				pPages[iCurrentPage].friendsPageScreenCollection.Move(uiInput);
			}
		}
		// On small layouts the back button slides one width left while scrolling and every hover
		// highlight is cleared. On the large Mac layout the back button stays at its resting spot.
		if (friendsListScreenCollection.GetScrolling())
		{
			if (taskMgrScript.UIScreenSize != ScreenSize.GAME_SCREEN_MAC || Screen.width == TaskManagerScript.uiSmallWindowWidth)
			{
				slideDestination.x = backButtonPosition.x - backButtonPosition.width;
				slideDestination.y = backButtonPosition.y;
				backButton.PerformSlideAnimation(slideDestination);
				if (pPages[iCurrentPage].eState == EFriendPageState.AVAILABLE)
				{
					int friendIndex = 0;
					while (friendIndex < pPages[iCurrentPage].numberFriends)
					{
						pPages[iCurrentPage].friendsList[friendIndex].m_removeButton.m_hoveredOver = false;
						pPages[iCurrentPage].friendsList[friendIndex].m_playButton.m_hoveredOver = false;
						friendIndex++;
					}
				}
				editActionButton.m_hoveredOver = false;
				fennoroFriendsButton.m_hoveredOver = false;
				facebookFriendsButton.m_hoveredOver = false;
				gameCenterFriendsButton.m_hoveredOver = false;
			}
			else
			{
				slideDestination.x = backButtonPosition.x;
				slideDestination.y = backButtonPosition.y;
				backButton.PerformSlideAnimation(slideDestination);
			}
		}
		else
		{
			slideDestination.x = backButtonPosition.x;
			slideDestination.y = backButtonPosition.y;
			backButton.PerformSlideAnimation(slideDestination);
		}
		// Tab, back and edit buttons update and shake every frame, whatever page state is shown.
		fennoroFriendsButton.Update(uiInput, friendsListScreenCollection.GetScrolling());
		fennoroFriendsButton.PerformShakeAnimation();
		facebookFriendsButton.Update(uiInput, friendsListScreenCollection.GetScrolling());
		facebookFriendsButton.PerformShakeAnimation();
		gameCenterFriendsButton.Update(uiInput, friendsListScreenCollection.GetScrolling());
		gameCenterFriendsButton.PerformShakeAnimation();
		backButton.Update(uiInput, friendsListScreenCollection.GetScrolling());
		backButton.PerformShakeAnimation();
		editActionButton.Update(uiInput, friendsListScreenCollection.GetScrolling());
		editActionButton.PerformShakeAnimation();
		if (pPages[iCurrentPage].eState == EFriendPageState.AVAILABLE)
		{
			int j = 0;
			while (j < pPages[iCurrentPage].numberFriends)
			{
				pPages[iCurrentPage].friendsList[j].m_removeButton.Update(uiInput, friendsListScreenCollection.GetScrolling());
				pPages[iCurrentPage].friendsList[j].m_removeButton.PerformShakeAnimation();
				pPages[iCurrentPage].friendsList[j].m_playButton.Update(uiInput, friendsListScreenCollection.GetScrolling());
				pPages[iCurrentPage].friendsList[j].m_playButton.PerformShakeAnimation();
				j++;
			}
		}
		// Holding or pressing checks without activating, so buttons show their pressed look.
		// Nothing is checked while scrolling or while a popup is open.
		if ((uiInput.m_touching || uiInput.m_pressed) && !friendsListScreenCollection.GetScrolling() && !parentScript.GetDisplayPopup())
		{
			backButton.Check(uiInput.m_position, false);
			editActionButton.Check(uiInput.m_position, false);
			fennoroFriendsButton.Check(uiInput.m_position, false);
			facebookFriendsButton.Check(uiInput.m_position, false);
			gameCenterFriendsButton.Check(uiInput.m_position, false);
			if (pPages[iCurrentPage].eState == EFriendPageState.AVAILABLE)
			{
				int friendIndex = 0;
				while (friendIndex < pPages[iCurrentPage].numberFriends)
				{
					pPages[iCurrentPage].friendsList[friendIndex].m_removeButton.Check(uiInput.m_position, false);
					pPages[iCurrentPage].friendsList[friendIndex].m_playButton.Check(uiInput.m_position, false);
					friendIndex++;
				}
			}
		}
		// Buttons activate only on release, again not while scrolling or while a popup is open.
		if (uiInput.m_released && !friendsListScreenCollection.GetScrolling() && !parentScript.GetDisplayPopup())
		{
			if (pPages[iCurrentPage].eState == EFriendPageState.AVAILABLE)
			{
				int friendIndex = 0;
				while (friendIndex < pPages[iCurrentPage].numberFriends)
				{
					// The row index is remembered so OnlineConfirmUserExistCallback can name the
					// friend if the account is gone. Returning ends this frame's input handling.
					if (pPages[iCurrentPage].friendsList[friendIndex].m_playButton.Check(uiInput.m_position, true))
					{
						pPages[iCurrentPage].selectedFriendIndex = friendIndex;
						onlineMgrScript.StartGameAgainstUser(pPages[iCurrentPage].friendIDs[friendIndex]);
						parentScript.DefinePopup(PopupMessageType.LOADING_GAME, null, PopupType.NOTICE, PopupSize.SMALL);
						return;
					}
					if (pPages[iCurrentPage].friendsList[friendIndex].m_removeButton.Check(uiInput.m_position, true))
					{
						// Returning stops the loop, since the arrays it walks have just been
						// shifted.
						RemoveFriendAtIndex(iCurrentPage, friendIndex);
						return;
					}
					friendIndex++;
				}
			}
			// The back button does not return, so the buttons below are still checked in the same
			// frame.
			if (backButton.Check(uiInput.m_position, true))
			{
				transitioningOut = true;
				if (pPages[iCurrentPage].eState == EFriendPageState.AVAILABLE)
				{
					int n = 0;
					while (n < pPages[iCurrentPage].numberFriends)
					{
						pPages[iCurrentPage].friendsList[n].m_playButton.SetTransitioningOut(true);
						pPages[iCurrentPage].friendsList[n].m_removeButton.SetTransitioningOut(true);
						n++;
					}
				}
				backButton.SetTransitioningOut(true);
				editActionButton.SetTransitioningOut(true);
			}
			if (editActionButton.Check(uiInput.m_position, true))
			{
				ToggleEditActionButton();
			}
			// Tab buttons map directly to page indices 0, 1 and 2.
			if (fennoroFriendsButton.Check(uiInput.m_position, true))
			{
				SetCurrentPage(0);
			}
			if (facebookFriendsButton.Check(uiInput.m_position, true))
			{
				SetCurrentPage(1);
			}
			if (gameCenterFriendsButton.Check(uiInput.m_position, true))
			{
				SetCurrentPage(2);
			}
		}
		// Popup handling runs last, after the screen's own buttons.
		UpdatePopupMessagesInteractions();
	}

	/// <summary>
	/// Does nothing unless a popup is shown. The first Check calls run every frame with their
	/// results discarded. On release, OK on a connection-failed or maintenance popup leaves for the
	/// main menu, and any other OK just closes. YES on the outdated-app popup opens the store link
	/// and leaves, and NO on any yes/no popup leaves.
	/// </summary>
	public virtual void UpdatePopupMessagesInteractions()
	{
		if (!parentScript.GetDisplayPopup())
		{
			return;
		}
		if (parentScript.GetPopupType() == PopupType.OKAY)
		{
			parentScript.CheckPopupOKClicked(uiInput);
		}
		else if (parentScript.GetPopupType() == PopupType.YES_NO)
		{
			parentScript.CheckPopupYesClicked(uiInput);
			parentScript.CheckPopupNoClicked(uiInput);
		}
		if (uiInput.m_released)
		{
			if (parentScript.GetPopupType() == PopupType.OKAY)
			{
				if (parentScript.CheckPopupOKClicked(uiInput))
				{
					PopupMessageType popupMessageType = parentScript.GetPopupMessageType();
					if (popupMessageType == PopupMessageType.CONNECTION_FAILED || popupMessageType == PopupMessageType.SERVER_DOWN_MAINTENANCE)
					{
						parentScript.ClosePopup();
						EndScene();
						parentScript.NavigateBackToMainMenuUI();
					}
					else
					{
						parentScript.ClosePopup();
					}
				}
			}
			else if (parentScript.GetPopupType() == PopupType.YES_NO)
			{
				if (parentScript.CheckPopupYesClicked(uiInput))
				{
					if (parentScript.GetPopupMessageType() == PopupMessageType.APPLICATION_OUTDATED)
					{
						SysInfoLibPlugin.SI_GoToAppPurchaseLink();
						parentScript.ClosePopup();
						EndScene();
						parentScript.NavigateBackToMainMenuUI();
					}
				}
				else if (parentScript.CheckPopupNoClicked(uiInput))
				{
					parentScript.ClosePopup();
					EndScene();
					parentScript.NavigateBackToMainMenuUI();
				}
			}
		}
	}


	/// <summary>
	/// Builds the fixed widgets in scaled coordinates, with x positions shifted by the platform
	/// offset. The scrolling collection is sized for exactly seven items: the paper, three tabs,
	/// the title, the edit button and the status text. The back button stays outside it, so it does
	/// not scroll with the list.
	/// </summary>
	public virtual void SetupScreen()
	{
		Rect size = default(Rect);

		friendsListScreenCollection = null;
		sideBlocks = new UISideBlocks();
		// The paper starts at x 26 and y 220 before scaling, sized to the top paper texture.
		// Update's redraw later adds middle pieces.
		size.x = (26 + taskMgrScript.GetUIPlatformOffsetX()) * TaskManagerScript.uiScaleFactor.x;
		size.y = 220f * TaskManagerScript.uiScaleFactor.y;
		size.width = (float)taskMgrScript.paperTop.width * TaskManagerScript.uiScaleFactor.x;
		size.height = (float)taskMgrScript.paperTop.height * TaskManagerScript.uiScaleFactor.y;
		paperBackground = new UIPaperObject(size, 1, 0f, taskMgrScript.paperTop, taskMgrScript.paperMiddle, taskMgrScript.paperBottom, true);
		size.x = (0 + taskMgrScript.GetUIPlatformOffsetX()) * TaskManagerScript.uiScaleFactor.x;
		size.y = 0f * TaskManagerScript.uiScaleFactor.y;
		size.width = Screen.width;
		size.height = paperBackground.GetTotalHeight();
		friendsListScreenCollection = new ScreenCollection(size, 7);
		friendsListScreenCollection.AddItem(paperBackground);
		// The tabs are 130 wide and placed 150 apart, at x 130, 280 and 430.
		size.x = (130 + taskMgrScript.GetUIPlatformOffsetX()) * TaskManagerScript.uiScaleFactor.x;
		size.y = 120f * TaskManagerScript.uiScaleFactor.y;
		size.width = 130f * TaskManagerScript.uiScaleFactor.x;
		size.height = 164f * TaskManagerScript.uiScaleFactor.y;
		fennoroFriendsButton = new UIButtonObject(size, size, 0, string.Empty, TextStyle.DROP_SHADOW, fennoroFriendsTexture, buttonSpeed, 0f, new Vector2(1f, 1f));
		friendsListScreenCollection.AddItem(fennoroFriendsButton);
		size.x = (280 + taskMgrScript.GetUIPlatformOffsetX()) * TaskManagerScript.uiScaleFactor.x;
		size.y = 120f * TaskManagerScript.uiScaleFactor.y;
		size.width = 130f * TaskManagerScript.uiScaleFactor.x;
		size.height = 164f * TaskManagerScript.uiScaleFactor.y;
		facebookFriendsButton = new UIButtonObject(size, size, 0, string.Empty, TextStyle.DROP_SHADOW, facebookFriendsTexture, buttonSpeed, 0f, new Vector2(1f, 1f));
		friendsListScreenCollection.AddItem(facebookFriendsButton);
		size.x = (430 + taskMgrScript.GetUIPlatformOffsetX()) * TaskManagerScript.uiScaleFactor.x;
		size.y = 120f * TaskManagerScript.uiScaleFactor.y;
		size.width = 130f * TaskManagerScript.uiScaleFactor.x;
		size.height = 164f * TaskManagerScript.uiScaleFactor.y;
		gameCenterFriendsButton = new UIButtonObject(size, size, 0, string.Empty, TextStyle.DROP_SHADOW, gameCenterFriendsTexture, buttonSpeed, 0f, new Vector2(1f, 1f));
		friendsListScreenCollection.AddItem(gameCenterFriendsButton);
		size.x = (160 + taskMgrScript.GetUIPlatformOffsetX()) * TaskManagerScript.uiScaleFactor.x;
		size.y = 4f * TaskManagerScript.uiScaleFactor.y;
		size.width = (float)taskMgrScript.headerSticker.width * TaskManagerScript.uiScaleFactor.x;
		size.height = (float)taskMgrScript.headerSticker.height * TaskManagerScript.uiScaleFactor.y;

		friendsTitle = new UIHeaderStickerObject(size, -1f, taskMgrScript.headerSticker, "Friends");
		friendsListScreenCollection.AddItem(friendsTitle);
		size.x = (485 + taskMgrScript.GetUIPlatformOffsetX()) * TaskManagerScript.uiScaleFactor.x;
		// The edit button sits 65 scaled pixels below the paper top. Row layout is measured from
		// its bottom edge.
		size.y = paperBackground.m_position.y + 65f * TaskManagerScript.uiScaleFactor.y;
		size.width = 130f * TaskManagerScript.uiScaleFactor.x;
		size.height = 72f * TaskManagerScript.uiScaleFactor.y;
		editActionButton = new UIButtonObject(size, size, 0, string.Empty, TextStyle.DROP_SHADOW, editActionTexture, buttonSpeed, 0f, new Vector2(1f, 1f));
		// The edit button stays disabled until Update finds friends loaded on the profile page.
		editActionButton.SetEnabled(false);
		friendsListScreenCollection.AddItem(editActionButton);
		editState = EFriendPageEditState.NONE;
		backButtonPosition = Controls.CreateRect(4, 789, taskMgrScript.buttonBack);
		// On the large Mac layout the resting spot is moved left by one width. This matches the
		// slide target used while scrolling on small layouts.
		if (taskMgrScript.UIScreenSize == ScreenSize.GAME_SCREEN_MAC && Screen.width != TaskManagerScript.uiSmallWindowWidth)
		{
			backButtonPosition.x = backButtonPosition.x - backButtonPosition.width;
		}
		backButtonPosition.y = backButtonPosition.y + taskMgrScript.GetUIPositionOffsetY();
		backButton = new UIButtonObject(backButtonPosition, backButtonPosition, 0, string.Empty, TextStyle.WHITE, taskMgrScript.buttonBack, buttonSpeed, 0.423f, buttonStartScale);
		backButton.MoveTo(new Vector2(backButtonPosition.x, backButtonPosition.y));
		size.x = paperBackground.m_position.x;
		// The status message is centred across the paper width at y 340. Update fills it in while
		// loading or when the list is empty.
		size.y = 340f * TaskManagerScript.uiScaleFactor.y;
		size.width = paperBackground.m_position.width;
		size.height = friendItemHeight;
		statusMessageText = new UITextObject(size, string.Empty, TextStyle.DROP_SHADOW, false);
		statusMessageText.m_anchor = TextAnchor.MiddleCenter;
		friendsListScreenCollection.AddItem(statusMessageText);
		transitioningOut = false;
		// When this setting is on, both the profile tab and the Facebook tab are disabled.
		if (taskMgrScript.disableFacebook)
		{
			fennoroFriendsButton.SetEnabled(false);
			facebookFriendsButton.SetEnabled(false);
		}
		// The Game Center tab is enabled only when Game Center is supported, the player is
		// authenticated and more than one friend is reported.
		if (GCLibPlugin.GCLib_CheckSupported() != 1 || GCLibPlugin.GCLib_IsAuthenticated() != 1 || GCLibPlugin.GCLib_GetFriendCount() <= 1)
		{
			gameCenterFriendsButton.SetEnabled(false);
		}
	}

	/// <summary>
	/// Drops references to the loaded textures, page arrays and main widgets so
	/// Resources.UnloadUnusedAssets can free them, then destroys this component. Each caller in
	/// this class follows it only with navigation away from the screen.
	/// </summary>
	public virtual void EndScene()
	{
		int i;
		buttonRemovePlayer = null;
		buttonPlay = null;
		i = 0;
		while (i < pPages.Length)
		{
			pPages[i].friendNames = null;
			pPages[i].friendInfo = null;
			pPages[i].friendIDs = null;
			i++;
		}
		buttonRemovePlayer = null;
		buttonPlay = null;
		editActionTexture = null;
		cancelActionTexture = null;
		boostsWhiteBGBox = null;
		fennoroFriendsTexture = null;
		facebookFriendsTexture = null;
		gameCenterFriendsTexture = null;
		statusMessageText = null;
		backButton = null;
		friendsListScreenCollection = null;
		UnityEngine.Object.Destroy(this);
		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// Must run before SetupScreen and before any rows are built, since both read these textures
	/// and their sizes.
	/// </summary>
	public virtual void LoadUIAssetFriendsList()
	{
		buttonRemovePlayer = (Texture2D)Resources.Load("Textures/Button_Flag", typeof(Texture2D));
		buttonPlay = (Texture2D)Resources.Load("Textures/Button_LobbyPlay", typeof(Texture2D));
		editActionTexture = (Texture2D)Resources.Load("Textures/Button_Edit", typeof(Texture2D));
		cancelActionTexture = (Texture2D)Resources.Load("Textures/Button_Cancel", typeof(Texture2D));
		boostsWhiteBGBox = (Texture2D)Resources.Load("Textures/boost_Box", typeof(Texture2D));
		fennoroFriendsTexture = (Texture2D)Resources.Load("Textures/fennoro_friends_tab", typeof(Texture2D));
		facebookFriendsTexture = (Texture2D)Resources.Load("Textures/fb_friends_tab", typeof(Texture2D));
		gameCenterFriendsTexture = (Texture2D)Resources.Load("Textures/gc_friends_tab", typeof(Texture2D));
	}

	/// <summary>
	/// Drawing happens only on Repaint and Layout events. The two unselected tabs are drawn before
	/// the paper and the selected tab after it, so the selected tab overlaps the paper. The popup
	/// is drawn last so it covers everything else.
	/// </summary>
	public virtual void OnGUI()
	{
		if (Event.current.type == EventType.Repaint || Event.current.type == EventType.Layout)
		{
			sideBlocks.Draw(TaskManagerScript.uiSmallWindowWidth, taskMgrScript.currentUIStage);
			if (iCurrentPage == 0)
			{
				facebookFriendsButton.Draw();
				gameCenterFriendsButton.Draw();
				paperBackground.Draw();
				fennoroFriendsButton.Draw();
			}
			else if (iCurrentPage == 1)
			{
				fennoroFriendsButton.Draw();
				gameCenterFriendsButton.Draw();
				paperBackground.Draw();
				facebookFriendsButton.Draw();
			}
			else if (iCurrentPage == 2)
			{
				fennoroFriendsButton.Draw();
				facebookFriendsButton.Draw();
				paperBackground.Draw();
				gameCenterFriendsButton.Draw();
			}
			friendsTitle.Draw();
			editActionButton.Draw();
			statusMessageText.Draw();
			// Rows are drawn only once the page is AVAILABLE and has built its collection.
			if (pPages[iCurrentPage].eState == EFriendPageState.AVAILABLE && pPages[iCurrentPage].friendsPageScreenCollection != null)
			{
				pPages[iCurrentPage].friendsPageScreenCollection.Draw();
			}
			backButton.Draw();
			if (parentScript.GetDisplayPopup())
			{
				parentScript.DisplayPopup();
			}
		}
	}

	

	/// <summary>
	/// Only NONE and EDIT_WAITING_CANCEL respond. The button texture swaps to the cancel icon while
	/// editing and back when editing ends.
	/// </summary>
	public virtual void ToggleEditActionButton()
	{
		slideXOffset = 80f * TaskManagerScript.uiScaleFactor.x;
		if (editState == EFriendPageEditState.NONE)
		{
			editState = EFriendPageEditState.EDIT;
			editActionButton.m_textureObject.m_texture = cancelActionTexture;
			InitialiseEditActionAnimation();
		}
		else if (editState == EFriendPageEditState.EDIT_WAITING_CANCEL)
		{
			editState = EFriendPageEditState.CANCEL;
			editActionButton.m_textureObject.m_texture = editActionTexture;
			InitialiseCancelEditActionAnimation();
		}
	}

	/// <summary>
	/// Shows each remove button from a reset transition and starts each play button shrinking out.
	/// The name and info texts shift right by the remove-button width plus 10 so the two do not
	/// overlap. For example, a 60-pixel texture at scale 1 moves the texts 70 pixels.
	/// </summary>
	public virtual void InitialiseEditActionAnimation()
	{
		Vector2 pos = default(Vector2);
		float xOffset = (float)(buttonRemovePlayer.width + 10) * TaskManagerScript.uiScaleFactor.x;
		pos.x = paperBackground.m_position.x + rowXOffset + xOffset;
		for (int i = 0; i < pPages[iCurrentPage].numberFriends; i++)
		{

			if (pPages[iCurrentPage].friendsList[i].m_removeButton != null)
			{
				pPages[iCurrentPage].friendsList[i].m_removeButton.SetEnabled(true);
				pPages[iCurrentPage].friendsList[i].m_removeButton.m_transitionState = 0;
				pPages[iCurrentPage].friendsList[i].m_removeButton.m_transitionTime = 0;
				pPages[iCurrentPage].friendsList[i].m_removeButton.SetTransitioningOut(false);
			}
			if (pPages[iCurrentPage].friendsList[i].m_playButton != null)
			{
				pPages[iCurrentPage].friendsList[i].m_playButton.SetTransitioningOut(true);
			}
			if (pPages[iCurrentPage].friendsList[i].m_friendText != null)
			{
				pos.y = pPages[iCurrentPage].friendsList[i].m_friendText.m_position.y;
				pPages[iCurrentPage].friendsList[i].m_friendText.MoveTo(pos);
				pos.y = pPages[iCurrentPage].friendsList[i].m_infoText.m_position.y;
				pPages[iCurrentPage].friendsList[i].m_infoText.MoveTo(pos);
				// Text is reapplied after the move so each row shows its current name and info.
				pPages[iCurrentPage].friendsList[i].SetText(pPages[iCurrentPage].friendNames[i], pPages[iCurrentPage].friendInfo[i]);
			}
		}
	}

	/// <summary>
	/// Reverses the opening: remove buttons shrink out and play buttons reappear from a reset
	/// transition. The texts return to place only when UpdateCloseEditActionAnimation sees every
	/// row finish.
	/// </summary>
	public virtual void InitialiseCancelEditActionAnimation()
	{
		int i = 0;
		while (i < pPages[iCurrentPage].numberFriends)
		{
			if (pPages[iCurrentPage].friendsList[i].m_removeButton != null)
			{
				pPages[iCurrentPage].friendsList[i].m_removeButton.SetTransitioningOut(true);
			}
			if (pPages[iCurrentPage].friendsList[i].m_playButton != null)
			{
				pPages[iCurrentPage].friendsList[i].m_playButton.SetEnabled(true);
				pPages[iCurrentPage].friendsList[i].m_playButton.m_transitionState = 0;
				pPages[iCurrentPage].friendsList[i].m_playButton.m_transitionTime = 0;
				pPages[iCurrentPage].friendsList[i].m_playButton.SetTransitioningOut(false);
			}
			i++;
		}
	}

	/// <summary>
	/// Runs each frame while editState is CANCEL. When every row reports both buttons finished, it
	/// returns to NONE and moves the texts back to the row inset. With zero friends this happens on
	/// the first call.
	/// </summary>
	public virtual void UpdateCloseEditActionAnimation()
	{
		int completed = 0;
		int i;
		for (i = 0; i < pPages[iCurrentPage].numberFriends; i++)
		{
			if (pPages[iCurrentPage].friendsList[i].m_removeButton != null)
			{
				pPages[iCurrentPage].friendsList[i].m_removeButton.Update(uiInput, friendsListScreenCollection.GetScrolling());
				pPages[iCurrentPage].friendsList[i].m_removeButton.PerformShrinkAnimation();
			}
			if (pPages[iCurrentPage].friendsList[i].m_playButton != null)
			{
				pPages[iCurrentPage].friendsList[i].m_playButton.Update(uiInput, friendsListScreenCollection.GetScrolling());
				pPages[iCurrentPage].friendsList[i].m_playButton.PerformShakeAnimation();
			}
			if (pPages[iCurrentPage].friendsList[i].m_removeButton.GetAnimationComplete() && pPages[iCurrentPage].friendsList[i].m_playButton.GetAnimationComplete())
			{
				completed++;
			}
		}
		if (completed >= pPages[iCurrentPage].numberFriends)
		{
			editState = EFriendPageEditState.NONE;
			Vector2 pos = default(Vector2);
			pos.x = paperBackground.m_position.x + rowXOffset;
			for (i = 0; i < pPages[iCurrentPage].numberFriends; i++)
			{
				if (pPages[iCurrentPage].friendsList[i].m_friendText != null)
				{
					pos.y = pPages[iCurrentPage].friendsList[i].m_friendText.m_position.y;
					pPages[iCurrentPage].friendsList[i].m_friendText.MoveTo(pos);
					pos.y = pPages[iCurrentPage].friendsList[i].m_infoText.m_position.y;
					pPages[iCurrentPage].friendsList[i].m_infoText.MoveTo(pos);
					pPages[iCurrentPage].friendsList[i].SetText(pPages[iCurrentPage].friendNames[i], pPages[iCurrentPage].friendInfo[i]);
				}
			}
		}
	}

	/// <summary>
	/// Runs each frame while editState is EDIT. When every row reports both buttons finished, it
	/// switches to EDIT_WAITING_CANCEL so the edit button can close edit mode again.
	/// </summary>
	public virtual void UpdateOpenEditActionAnimation()
	{
		int completed = 0;
		for (int i = 0; i < pPages[iCurrentPage].numberFriends; i++)
		{
			if (pPages[iCurrentPage].friendsList[i].m_removeButton != null)
			{
				pPages[iCurrentPage].friendsList[i].m_removeButton.Update(uiInput, friendsListScreenCollection.GetScrolling());
				pPages[iCurrentPage].friendsList[i].m_removeButton.PerformShakeAnimation();
			}
			if (pPages[iCurrentPage].friendsList[i].m_playButton != null)
			{
				pPages[iCurrentPage].friendsList[i].m_playButton.Update(uiInput, friendsListScreenCollection.GetScrolling());
				pPages[iCurrentPage].friendsList[i].m_playButton.PerformShrinkAnimation();
			}
			if (pPages[iCurrentPage].friendsList[i].m_removeButton.GetAnimationComplete() && pPages[iCurrentPage].friendsList[i].m_playButton.GetAnimationComplete())
			{
				completed++;
			}
		}
		if (completed >= pPages[iCurrentPage].numberFriends)
		{
			editState = EFriendPageEditState.EDIT_WAITING_CANCEL;
		}
	}

	/// <summary>
	/// Handles the result of starting a game against a friend. On success it logs a stat, resets
	/// the recently unlocked item and starts the tutorial scene through the task manager. Known
	/// errors each show a matching popup and clear the error.
	/// </summary>
	public virtual void OnlineConfirmUserExistCallback(bool userFound)
	{
		string message = null;
		DebugUtil.Log("Calling OnlineConfirmUserExistCallback");
		if (userFound && onlineMgrScript.GetError() == OnlineMgrErrorCodes.None)
		{
			StatLog.LogStat(EStatItem.CREATE_FRIEND_GAME, 0);
			taskMgrScript.ResetRecentlyUnlockedItem();
			taskMgrScript.StartCoroutine_Auto(taskMgrScript.StartTutorialScene());
		}
		else if (onlineMgrScript.GetError() == OnlineMgrErrorCodes.ServerError)
		{
			parentScript.DefinePopup(PopupMessageType.CONNECTION_FAILED, null, PopupType.OKAY, PopupSize.SMALL);
			onlineMgrScript.ClearError();
		}
		else if (onlineMgrScript.GetError() == OnlineMgrErrorCodes.UserMaxNumberGamesReached)
		{
			// The message names the opponent by the online manager's display name for the current
			// game.
			message = RuntimeServices.op_Addition(onlineMgrScript.GetCurrentGameOpponentDisplayName(), " has no more free game slots.");
			parentScript.DefinePopup(PopupMessageType.MAX_NUMBER_GAMES_REACHED, message, PopupType.OKAY, PopupSize.SMALL);
			onlineMgrScript.ClearError();
		}
		else if (onlineMgrScript.GetError() == OnlineMgrErrorCodes.AccountDoesNotExist)
		{
			// The name comes from the row saved in selectedFriendIndex when the play button was
			// released.
			message = RuntimeServices.op_Addition(pPages[iCurrentPage].friendsList[pPages[iCurrentPage].selectedFriendIndex].m_friendText.m_text, " is not a user anymore.");
			parentScript.DefinePopup(PopupMessageType.USER_DOES_NOT_EXIST, message, PopupType.OKAY, PopupSize.SMALL);
			onlineMgrScript.ClearError();
		}
		else if (onlineMgrScript.GetError() == OnlineMgrErrorCodes.AppVersionOutdated)
		{
			onlineMgrScript.ClearError();
			parentScript.DefinePopup(PopupMessageType.APPLICATION_OUTDATED, null, PopupType.YES_NO, PopupSize.SMALL);
		}
		else if (onlineMgrScript.GetError() == OnlineMgrErrorCodes.ServerDownForMaintenance)
		{
			onlineMgrScript.ClearError();
			parentScript.DefinePopup(PopupMessageType.SERVER_DOWN_MAINTENANCE, null, PopupType.OKAY, PopupSize.SMALL);
		}
	}
}
