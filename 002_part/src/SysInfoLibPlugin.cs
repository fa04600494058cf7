/*
 * Collects device, app and network facts from native code and adds managed helpers built on them.
 * SI_GetSystemAB derives A or B groups from a hash of the hardware ID and caches each one.
 * UpdateRetentionData keeps a checksummed file with up to 30 days of launch counts, updates
 * today's count, and may post the history to a retention server. The result depends on whether the
 * device is online and on a cap of 10 uploads. The on-screen keyboard helpers share two static
 * fields. Callers open the keyboard, poll until it is done, read the text, then acknowledge it.
 */
using UnityEngine;
using System;
using System.Runtime.InteropServices;

public class SysInfoLibPlugin : MonoBehaviour
{
	#region Helpers

    [DllImport ("__Internal")]
    public static extern string SI_GetAppName();
    [DllImport ("__Internal")]
    public static extern string SI_GetAppVersion();
    [DllImport ("__Internal")]
    public static extern int SI_GetPlatform();
    [DllImport ("__Internal")]
    public static extern string SI_GetHardwareTypeString();
    [DllImport ("__Internal")]
    public static extern int SI_DeviceIsMultitasking();
	
    [DllImport ("__Internal")]
    public static extern string SI_GetHardwareID();
    [DllImport ("__Internal")]
    public static extern string SI_GetHardwareIDSHA1HashDigest();	

	/// <summary>
	/// A value of 1 selects the test host. Any other value, including 0 as used by
	/// UpdateRetentionData, selects the live host.
	/// </summary>
	public static string SI_GetRetentionHostRoot(int bSandBox)
	{
		return bSandBox == 1 ? "http://retention-test.example/" : "http://retention.example/";
	}
	
    [DllImport ("__Internal")]
	public static extern int SI_IsConnectedToWeb();

    [DllImport ("__Internal")]
    public static extern string SI_GetLeaderboardHostRoot(int bSandBox);
    [DllImport ("__Internal")]
    public static extern string SI_GetAsynchHostRoot(int bSandBox);
    [DllImport ("__Internal")]
    public static extern string SI_GetPNSHostRoot(int bSandBox);
    [DllImport ("__Internal")]
    public static extern string SI_GetBuildDate();
    [DllImport ("__Internal")]
    public static extern string SI_GetBuildTime();

    public static string SI_GetNetworkProtocolVersion()
	{
		return "2.2";
	}
	
	/// <summary>
	/// Maps the native platform number to a family name. The simulator is counted as iPhone, and a
	/// number outside the enum falls to "Unknown". For example, 10 (SI_PLAT_IPAD_2NDGEN) gives
	/// "iPad".
	/// </summary>
	public static string SI_GetDeviceFamilyName()
	{
		ESIPlat ePlat = (ESIPlat)SI_GetPlatform();
		
		switch(ePlat)
		{
			case ESIPlat.SI_PLAT_IPOD_TOUCH_1STGEN:
			case ESIPlat.SI_PLAT_IPOD_TOUCH_2NDGEN:
			case ESIPlat.SI_PLAT_IPOD_TOUCH_3RDGEN:
			case ESIPlat.SI_PLAT_IPOD_TOUCH_4THGEN:
				return "iPod";
			case ESIPlat.SI_PLAT_IPHONE_SIMULATOR:
			case ESIPlat.SI_PLAT_IPHONE_1STGEN:
			case ESIPlat.SI_PLAT_IPHONE_3G:
			case ESIPlat.SI_PLAT_IPHONE_3GS:
			case ESIPlat.SI_PLAT_IPHONE_4:
				return "iPhone";
			case ESIPlat.SI_PLAT_IPAD_1STGEN:
			case ESIPlat.SI_PLAT_IPAD_2NDGEN:
				return "iPad";
			case ESIPlat.SI_PLAT_ANDROID:
				return "Android";
			case ESIPlat.SI_PLAT_MAC_OSX:
				return "Mac";
			case ESIPlat.SI_PLAT_PC:
				return "PC";
			default:
				return "Unknown";
		}
	}

    [DllImport ("__Internal")]
    public static extern void SI_SetScreenshotPath(string pPath);
    [DllImport ("__Internal")]
    public static extern void SI_GetScreenshot();
    [DllImport ("__Internal")]
    public static extern int SI_HaveLastScreenshot();
    [DllImport ("__Internal")]
    public static extern string SI_GetLastScreenshotFilename();
    [DllImport ("__Internal")]
    public static extern void SI_PutLastScreenshotInAlbum();
    [DllImport ("__Internal")]
    public static extern void SI_RemoveLastScreenshot();
    [DllImport ("__Internal")]
    public static extern void SI_RequestScreenshot();
    [DllImport ("__Internal")]
    public static extern int SI_ScreenshotRequested();
    [DllImport ("__Internal")]
    public static extern void SI_ClearScreenshotRequest();

    [DllImport ("__Internal")]
    public static extern int SI_GetAppType();
    [DllImport ("__Internal")]
    public static extern string SI_GetOpenURLReq();
    [DllImport ("__Internal")]
    public static extern int SI_HaveOpenURLReq();
    [DllImport ("__Internal")]
    public static extern void SI_AcknowledgeOpenURLReq();
    [DllImport ("__Internal")]
    public static extern int SI_AppIsHD();
    [DllImport ("__Internal")]
    public static extern string SI_GetAppPurchaseLink();
    [DllImport ("__Internal")]
    public static extern void SI_GoToAppPurchaseLink();
    #endregion
    
    
	#region AB functions
	/// <summary>
	/// Cache with one slot for each of the A/B levels 0 to 3. The value -1 means not yet computed;
	/// afterwards a slot holds 0 or 1.
	/// </summary>
	static int[] iSISystemAB = { -1, -1, -1, -1 };
	
	/// <summary>
	/// iABLevel must be 0 to 3, the length of the cache. Each level uses the parity of a different
	/// byte of the hardware ID's hash. For example, with hash 0x12345678, level 0 takes 0x78 = 120,
	/// which is even, so the result is 0 ("A"). Level 1 takes 0x56 = 86, also 0.
	/// </summary>
	public static int SI_GetSystemAB(int iABLevel)
	{
		if(iSISystemAB[iABLevel] == -1)
		{
        	string pHardwareID = SI_GetHardwareID();
        	int iHardwareHash = pHardwareID.GetHashCode();
        	
			switch(iABLevel)
			{
				case 0: iSISystemAB[iABLevel] = (iHardwareHash & 0xff) % 2; break;			
				case 1: iSISystemAB[iABLevel] = ((iHardwareHash & 0xff00) >> 8) % 2; break;
				case 2: iSISystemAB[iABLevel] = ((iHardwareHash & 0xff0000) >> 16) % 2; break;
				// The mask is a long, so the top byte shifts down as 0 to 255 and does not
				// sign-extend when the hash is negative.
				case 3: iSISystemAB[iABLevel] = (int)(((iHardwareHash & 0xff000000L) >> 24) % 2L); break;
			}
		}
		
		return iSISystemAB[iABLevel];
	}	
	public static string SI_GetSystemABText(int iABLevel)
	{
		return SI_GetSystemAB(iABLevel) == 0 ? "A" : "B";
	}
	#endregion
	
	#region Retention
	
	/// <summary>
	/// One day of history: the date and that day's launch count. A count of -1 marks an unused
	/// slot.
	/// </summary>
	struct SIRetentionItem
	{
		public DateTime tRunDate;
		public int iRunCount;
	}
	
	/// <summary>
	/// File layout: a CRC at offset 0, then the version float, the app version string, the upload
	/// count, the first-run year, month and day, the number of days, and then year, month, day and
	/// count for each day. A file that fails the CRC, file-version or app-version check is deleted,
	/// and the defaults are used.
	/// </summary>
	public static void UpdateRetentionData()
	{
		string pDocsDir = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "/" + "Documents" + "/";
		string pRetentionPath = pDocsDir + "Retention.bin";

		// The CRC stored in the file is the CRC of every byte after the first 4, plus this salt.
		// Reading and writing must use the same salt.
		uint iMemSalt = 0x3B17C4E5;
		uint iFileSaltCRC;
		
		//defaults
		float fFileVersion = 1.0f;
		int iNumRuns = 0;
		bool bRequestDataUpload = false;
		int iNumDataUploads = 0;

		DateTime tDateNow = DateTime.UtcNow;
		DateTime tToday = new DateTime(tDateNow.Year, tDateNow.Month, tDateNow.Day);
		DateTime tFirstRun = tToday;

		// Every slot starts dated today with count -1. On a fresh start, the search for today
		// therefore finds slot 0 at once.
		SIRetentionItem[] aRunHistory = new SIRetentionItem[30];
		int iLoopCtr;
		for(iLoopCtr = 0; iLoopCtr < 30; ++iLoopCtr)
			{ aRunHistory[iLoopCtr].tRunDate = tToday; aRunHistory[iLoopCtr].iRunCount = -1; }

		string pAppVersion = SysInfoLibPlugin.SI_GetAppVersion();
		
		bool bCreatedNewFile = false;

		//make sure documentsp folder exists first
		System.IO.Directory.CreateDirectory(pDocsDir);

		if(IOUtil.IOU_FileExists(pRetentionPath))
		{
			bool bIsOldFileVersion = false;

			//read in file...
			int iFileSize = IOUtil.IOU_FileSize(pRetentionPath);
			IOUtil.IOU_OpenFile(pRetentionPath, EIOUMode.IO_READ);
			// The CRC covers the bytes from offset 4 to the end of the file. The stored value is
			// read only afterwards, from offset 0.
			iFileSaltCRC = IOUtil.IOU_GetCRCForFileSection(4, iFileSize) + iMemSalt;
			uint iCheckCRC = (uint)IOUtil.IOU_ReadInt();
			if(iCheckCRC == iFileSaltCRC)
			{
				float fCheckVersion = IOUtil.IOU_ReadFloat();
				if(fCheckVersion == fFileVersion)
				{
					string pCheckVersion = IOUtil.IOU_ReadString();
					if(pCheckVersion == pAppVersion)
					{
						iNumDataUploads = IOUtil.IOU_ReadInt();
						
						int iCheckYear = IOUtil.IOU_ReadInt();
						int iCheckMonth = IOUtil.IOU_ReadInt();
						int iCheckDay = IOUtil.IOU_ReadInt();
						tFirstRun = new DateTime(iCheckYear, iCheckMonth, iCheckDay);
						
						int iNumRunDays = IOUtil.IOU_ReadInt();
						// Reads at most 30 days, even if the file gives a larger count.
						for(iLoopCtr = 0; iLoopCtr < Mathf.Min(iNumRunDays, 30); ++iLoopCtr)
						{
							iCheckYear = IOUtil.IOU_ReadInt();
							iCheckMonth = IOUtil.IOU_ReadInt();
							iCheckDay = IOUtil.IOU_ReadInt();
							aRunHistory[iLoopCtr].tRunDate = new DateTime(iCheckYear, iCheckMonth, iCheckDay);
							aRunHistory[iLoopCtr].iRunCount = IOUtil.IOU_ReadInt();
						}
					}
					else
						bIsOldFileVersion = true;
				}
				else
					bIsOldFileVersion = true;
			}
			else
				bIsOldFileVersion = true;
				
			IOUtil.IOU_CloseFile();

			//if saved data version is out of date, start from scratch		
			if(bIsOldFileVersion)			
				IOUtil.IOU_RemoveFile(pRetentionPath);
		}
		
		// First looks for the slot already dated today. Only if none matches does it take the
		// first unused slot.
		int iWriteToIndex = -1;
		for(iLoopCtr = 0; iLoopCtr < 30; ++iLoopCtr)
		{
			if(aRunHistory[iLoopCtr].tRunDate.Day == tToday.Day && 
				aRunHistory[iLoopCtr].tRunDate.Month == tToday.Month && 
				aRunHistory[iLoopCtr].tRunDate.Year == tToday.Year)
				{ iWriteToIndex = iLoopCtr; break; }
		}
		
		//new day was not found
		if(iWriteToIndex == -1)
		{
			for(iLoopCtr = 0; iLoopCtr < 30; ++iLoopCtr)
			{
				if(aRunHistory[iLoopCtr].iRunCount == -1)
					{ iWriteToIndex = iLoopCtr; break; }
			}
		}

		//is there a day left to write to?
		if(iWriteToIndex != -1)
		{
			// A new day starts at 1, asks for an upload and resets the upload counter, so each new
			// day allows up to 10 more uploads.
			if(aRunHistory[iWriteToIndex].iRunCount == -1)
			{
				aRunHistory[iWriteToIndex].iRunCount = 1;
				bRequestDataUpload = true;
				iNumDataUploads = 0;
			}
			else
			{
				int iSendDataOnEveryXRuns = 5;

				// On later launches the same day, an upload is asked for when the increment makes
				// the count a multiple of 5. For example, a count of 4 passes (5 % 5 == 0) and
				// becomes 5; a count of 5 fails and becomes 6.
				if(aRunHistory[iWriteToIndex].iRunCount % iSendDataOnEveryXRuns != 0 &&
					(aRunHistory[iWriteToIndex].iRunCount + 1) % iSendDataOnEveryXRuns == 0)
					bRequestDataUpload = true;

				//increment after comparison - number of runs of today
				aRunHistory[iWriteToIndex].iRunCount++;
			}
				
			aRunHistory[iWriteToIndex].tRunDate = tToday;

			//set it again if data was changed today
			bCreatedNewFile = true;
		}
		else
		{
			//don't repetitive spam the servers
			if(iNumDataUploads < 10)
			{
				// All 30 slots hold other days, so nothing is incremented. The unchanged history
				// is uploaded and saved again until the counter reaches 10.
				bRequestDataUpload = true;
				bCreatedNewFile = true;
			}
		}

		// When offline, nothing is sent and iNumDataUploads stays the same, so a later launch can
		// try again.
		if(SysInfoLibPlugin.SI_IsConnectedToWeb() == 1)
		{
			if(bRequestDataUpload && iNumDataUploads < 10)
			{
				string pWebRoot = SI_GetRetentionHostRoot(0) + "submitRetentionDataFennoro.php";
				string pAppName = SysInfoLibPlugin.SI_GetAppName();
				string pDeviceID = SysInfoLibPlugin.SI_GetHardwareIDSHA1HashDigest();
				string pHardware = SysInfoLibPlugin.SI_GetHardwareTypeString();

				WWWForm form = new WWWForm();
				form.AddField("hardware", pHardware);
				form.AddField("appName", pAppName);
				form.AddField("appVersion", pAppVersion);
				form.AddField("deviceID", pDeviceID);
				form.AddField("firstRun", tFirstRun.Year + "-" + tFirstRun.Month + "-" + tFirstRun.Day);

				for(iLoopCtr = 0; iLoopCtr < 30; ++iLoopCtr)
				{
					//unused entries
					if(aRunHistory[iLoopCtr].iRunCount == -1) continue;
					
					// Fields are numbered by slot from 1 (startDay1, startCount1, and so on), and
					// unused slots are skipped.
					form.AddField("startDay" + (iLoopCtr + 1), aRunHistory[iLoopCtr].tRunDate.Year + "-" + 
						aRunHistory[iLoopCtr].tRunDate.Month + "-" + aRunHistory[iLoopCtr].tRunDate.Day);
					form.AddField("startCount" + (iLoopCtr + 1), aRunHistory[iLoopCtr].iRunCount);
				}
				
				WWW www = new WWW(pWebRoot, form);
				//(dummy) dont care about return (if it fails, too bad, no retention data for today?)
				//so it's a fire and forget, but we shouldn't rerequest it if request issued and failed
			
				++iNumDataUploads;
			}
		}
				
		// bCreatedNewFile is set on each branch that sets bRequestDataUpload, so any rise in
		// iNumDataUploads is saved with the file.
		if(bCreatedNewFile)			
		{
			iFileSaltCRC = 0;
			
			IOUtil.IOU_OpenFile(pRetentionPath, EIOUMode.IO_READANDWRITE);
			// Writes a zero placeholder first. The real CRC can only be computed once the rest of
			// the file is written.
			IOUtil.IOU_WriteInt((int)iFileSaltCRC);	//overwrite this later
			IOUtil.IOU_WriteFloat(fFileVersion);
			IOUtil.IOU_WriteString(pAppVersion);
			IOUtil.IOU_WriteInt(iNumDataUploads);
			IOUtil.IOU_WriteInt(tFirstRun.Year);
			IOUtil.IOU_WriteInt(tFirstRun.Month);
			IOUtil.IOU_WriteInt(tFirstRun.Day);
			IOUtil.IOU_WriteInt(30);	//run days
			
			for(iLoopCtr = 0; iLoopCtr < 30; ++iLoopCtr)
			{
				IOUtil.IOU_WriteInt(aRunHistory[iLoopCtr].tRunDate.Year);
				IOUtil.IOU_WriteInt(aRunHistory[iLoopCtr].tRunDate.Month);
				IOUtil.IOU_WriteInt(aRunHistory[iLoopCtr].tRunDate.Day);
				IOUtil.IOU_WriteInt(aRunHistory[iLoopCtr].iRunCount);
			}

			// IOU_FileTell is the end of what was just written. The CRC of bytes 4 to that point,
			// plus the salt, is then written back over the placeholder at offset 0.
			iFileSaltCRC = IOUtil.IOU_GetCRCForFileSection(4, IOUtil.IOU_FileTell()) + iMemSalt;
			IOUtil.IOU_FileSeekFromStart(0);
			IOUtil.IOU_WriteInt((int)iFileSaltCRC);
			
			IOUtil.IOU_CloseFile();
		}
	}
	#endregion
	
	#region Misc
	/// <summary>
	/// Always returns false.
	/// </summary>
	public static bool SI_AppIsDemo()
	{
		return false;
	}

    #endregion
    
	#region iOS Onscreen Keyboard Functions
	
	/// <summary>
	/// Shared state for the keyboard helpers below. The flag is set only when Open returns a
	/// keyboard, and only SI_AcknowledgeOnScreenKeyboard clears it.
	/// </summary>
	static bool bSIOSKeyboardOpen = false;
	static iPhoneKeyboard pSIOSkeyboard = null;
	
	/// <summary>
	/// Does nothing while a keyboard is already open. Each ESIOSKeyboardType value maps to the
	/// matching Unity keyboard type, and Default is used if no case matches.
	/// </summary>
	public static void SI_TriggerOnScreenKeyboard(	string sDefaultText, 
						ESIOSKeyboardType eType,
						string sPlaceholderText,
						bool bAutoCorrect,
						bool bMultiLine,
						bool bSecure,
						bool bAlert)
	{
		if(bSIOSKeyboardOpen == false)
		{
			iPhoneKeyboardType eSIOSkeyboardtype = iPhoneKeyboardType.Default;
			switch(eType)
			{
				case ESIOSKeyboardType.ASCIICapable: eSIOSkeyboardtype = iPhoneKeyboardType.ASCIICapable; break;
				case ESIOSKeyboardType.Default: eSIOSkeyboardtype = iPhoneKeyboardType.Default; break;
				case ESIOSKeyboardType.EmailAddress: eSIOSkeyboardtype = iPhoneKeyboardType.EmailAddress; break;
				case ESIOSKeyboardType.NamePhonePad: eSIOSkeyboardtype = iPhoneKeyboardType.NamePhonePad; break;
				case ESIOSKeyboardType.NumberPad: eSIOSkeyboardtype = iPhoneKeyboardType.NumberPad; break;
				case ESIOSKeyboardType.NumbersAndPunctuation: eSIOSkeyboardtype = iPhoneKeyboardType.NumbersAndPunctuation; break;
				case ESIOSKeyboardType.PhonePad: eSIOSkeyboardtype = iPhoneKeyboardType.PhonePad; break;
				case ESIOSKeyboardType.URL: eSIOSkeyboardtype = iPhoneKeyboardType.URL; break;
			}
		
			pSIOSkeyboard = iPhoneKeyboard.Open(sDefaultText, eSIOSkeyboardtype, bAutoCorrect, bMultiLine, bSecure, bAlert, sPlaceholderText);
			if(pSIOSkeyboard != null)
			{
				// Allows only upright portrait rotation while the keyboard is shown.
				iPhoneKeyboard.autorotateToPortrait = true;
				iPhoneKeyboard.autorotateToPortraitUpsideDown = false;
				iPhoneKeyboard.autorotateToLandscapeLeft = false;
				iPhoneKeyboard.autorotateToLandscapeRight = false;

				bSIOSKeyboardOpen = true;
			}
		}
	}
	public static bool SI_IsOnScreenKeyboardOpen()
	{
		return bSIOSKeyboardOpen ? true : false;
	}
	/// <summary>
	/// Returns true only after a successful open and once Unity reports the keyboard as done.
	/// </summary>
	public static bool SI_IsOnScreenKeyboardDone()
	{
		return bSIOSKeyboardOpen && pSIOSkeyboard != null && pSIOSkeyboard.done ? true : false;
	}
	/// <summary>
	/// Returns null when no keyboard is open. SI_IsOnScreenKeyboardDone shows whether the text is
	/// final.
	/// </summary>
	public static string SI_GetOnScreenKeyboardResult()
	{
		if(bSIOSKeyboardOpen && pSIOSkeyboard != null)
			return pSIOSkeyboard.text;
			
		return null;		
	}
	/// <summary>
	/// Drops the keyboard reference and clears the flag. SI_TriggerOnScreenKeyboard does nothing
	/// until this has been called.
	/// </summary>
	public static void SI_AcknowledgeOnScreenKeyboard()
	{
		if(bSIOSKeyboardOpen)
		{
			pSIOSkeyboard = null;
			bSIOSKeyboardOpen = false;
		}
	}
	#endregion	
}
