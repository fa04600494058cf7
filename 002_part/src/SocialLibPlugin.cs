/*
 * Wraps a native social library and polls it from a Unity component. About every 0.3 seconds,
 * Update checks whether the player is logged into Facebook, is online and has no details or
 * friends request already running. If so, it asks for the player's own details first and for the
 * friends list only once those details are present, so at most one request starts per tick. When
 * the app resumes, OnApplicationPause clears a login flag that was left set. Every native query
 * returns an int, with 1 meaning yes and 0 meaning no.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class SocialLibPlugin : MonoBehaviour
{
	/// <summary>
	/// Static, so every instance of this component adds its frame time to the same counter.
	/// </summary>
	private static float fSLUpdateTimer = 0.0f;
	
	/// <summary>
	/// On resume (pause false), if the native side still reports a Facebook login in progress and
	/// the device multitasks, the flag is cleared so the app no longer waits on that login.
	/// </summary>
	public void OnApplicationPause(bool pause)
	{
		if(!pause && SL_IsLoggingIntoFacebook() == 1 && SysInfoLibPlugin.SI_DeviceIsMultitasking() == 1)
			SL_ClearLoggingIntoFacebook();
	}

	public void Update()
	{
		fSLUpdateTimer += Time.deltaTime;

		// The timer is reset to zero rather than reduced by 0.3, so any time past 0.3 s is
		// dropped. For example, a frame that brings it to 0.35 starts the next interval from 0.
		if(fSLUpdateTimer >= 0.3f)
		{
			fSLUpdateTimer = 0;
			
			// Both Requesting checks must be 0. Otherwise a new request could start while an
			// earlier one is still pending.
			if(SL_IsLoggedIntoFacebook() == 1 && 
				SysInfoLibPlugin.SI_IsConnectedToWeb() == 1 &&
				SL_RequestingFacebookDetails() == 0 && SL_RequestingFacebookFriends() == 0)
			{
				// Own details come before friends. A tick that starts the details request returns
				// without asking for friends, so the friends request starts on a later tick, after
				// HaveFacebookDetails reports 1.
				if(SL_HaveFacebookDetails() == 0)
				{
					SL_RequestFacebookDetails();
				}
				else if(SL_HaveFacebookFriends() == 0)
				{
					SL_RequestFacebookFriends();
				}
			}
		}
	}
	
	//general social
    [DllImport ("__Internal")]
    public static extern void SL_Init();
	/// <summary>
	/// "__Internal" binds these declarations to functions linked into the app binary itself rather
	/// than loaded from a separate library.
	/// </summary>
	[DllImport ("__Internal")]
	public static extern void SL_Shutdown();
	
	//cross-sell
	[DllImport ("__Internal")]
	public static extern int SL_GetNewCrossSellCount();
	[DllImport ("__Internal")]
	public static extern void SL_LaunchCrossSell();
	[DllImport ("__Internal")]
	public static extern int SL_CanLaunchCrossSell();
	[DllImport ("__Internal")]	
	public static extern int SL_GrabbingCrossSellData();
	[DllImport ("__Internal")]
	public static extern void SL_AcknowledgeCrossSell();
	
	//fennoro news
	[DllImport ("__Internal")]
	public static extern int SL_HaveMajorNews();
	[DllImport ("__Internal")]
	public static extern int SL_HaveMinorNews();
	[DllImport ("__Internal")]
	public static extern void SL_LaunchNews();
	[DllImport ("__Internal")]
	public static extern int SL_CanLaunchNews();
	[DllImport ("__Internal")]	
	public static extern int SL_GrabbingNews();
	[DllImport ("__Internal")]
	public static extern void SL_AcknowledgeNews();
		
	//facebook info
	[DllImport ("__Internal")]
	public static extern void SL_RequestFacebookDetails();
	[DllImport ("__Internal")]
	public static extern int SL_RequestingFacebookDetails();	
	[DllImport ("__Internal")]
	public static extern void SL_RequestFacebookFriends();
	[DllImport ("__Internal")]
	public static extern int SL_RequestingFacebookFriends();
	[DllImport ("__Internal")]
	public static extern int SL_HaveFacebookFriends();
	[DllImport ("__Internal")]
	public static extern int SL_GetFacebookFriendCount();
	[DllImport ("__Internal")]
	public static extern string SL_GetFacebookFriendName(int iFriendIndex);
	[DllImport ("__Internal")]
	public static extern string SL_GetFacebookFriendID(int iFriendIndex);
	[DllImport ("__Internal")]
	public static extern void SL_RequestFacebookFriendProfilePic(int iFriendIndex);
	[DllImport ("__Internal")]
	public static extern int SL_RequestingFacebookFriendProfilePic(int iFriendIndex);
	[DllImport ("__Internal")]
	public static extern int SL_FacebookFriendProfilePicRequestFailed(int iFriendIndex);	
	[DllImport ("__Internal")]
	public static extern int SL_HaveFacebookFriendProfilePic(int iFriendIndex);	
	/// <summary>
	/// Profile pictures are fetched by friend index. Request, poll Requesting or RequestFailed,
	/// then once HaveFacebookFriendProfilePic is 1 copy the PNG into the caller's array; ByteSize,
	/// Width and Height describe that picture.
	/// </summary>
	[DllImport ("__Internal")]
	public static extern int SL_GetFacebookFriendProfilePicPNG(int iFriendIndex, byte[] pBytesDest);
	[DllImport ("__Internal")]
	public static extern int SL_GetFacebookFriendProfilePicPNGByteSize(int iFriendIndex);
	[DllImport ("__Internal")]
	public static extern int SL_GetFacebookFriendProfilePicPNGWidth(int iFriendIndex);
	[DllImport ("__Internal")]
	public static extern int SL_GetFacebookFriendProfilePicPNGHeight(int iFriendIndex);
	[DllImport ("__Internal")]
	public static extern void SL_ClearFacebookFriendProfilePic(int iFriendIndex);
	
	[DllImport ("__Internal")]
	public static extern int SL_HaveFacebookDetails();	
	[DllImport ("__Internal")]
	public static extern string SL_GetFacebookName();
	[DllImport ("__Internal")]
	public static extern string SL_GetFacebookID();
	[DllImport ("__Internal")]
	public static extern string SL_GetFacebookEmail();

	[DllImport ("__Internal")]
	public static extern void SL_LoginToFacebook();
	[DllImport ("__Internal")]
	public static extern void SL_LogoutOfFacebook();
	[DllImport ("__Internal")]
	public static extern void SL_PostToFacebook(string pPostTitle, string pPostURLLink, string pPostCaption, string pPostDescription, string pPostImageSrcURL, string pPostImageURLLink);
	[DllImport ("__Internal")]
	public static extern void SL_PublishImageToFacebook(string pImageFilename);
	[DllImport ("__Internal")]
	public static extern string SL_GetLastPublishedImageFacebookLink();
	[DllImport ("__Internal")]
	public static extern int SL_IsPublishingImageToFacebook();
	[DllImport ("__Internal")]
	public static extern int SL_DidPublishToFacebook();
	[DllImport ("__Internal")]
	public static extern void SL_PostToUsersFacebook(string pUserID, string pMessage, string pName, string pLink, string pPicture, string pActionCaption, string pActionLink);
	
	/// <summary>
	/// This is the flag OnApplicationPause clears on resume.
	/// </summary>
	[DllImport ("__Internal")]
	public static extern int SL_IsLoggingIntoFacebook();
	[DllImport ("__Internal")]
	public static extern void SL_ClearLoggingIntoFacebook();
	[DllImport ("__Internal")]
	public static extern int SL_IsLoggedIntoFacebook();

	//rank me dialog
	[DllImport ("__Internal")]
	public static extern int SL_GetRankMeDialogShowCount();
	[DllImport ("__Internal")]
	public static extern void SL_ResetRankMeDialogShowCount();
	[DllImport ("__Internal")]
	public static extern void SL_ShowRankMeDialog();
}
