/*
 * Shows a paged, scrollable list of the player's Facebook friends on a paper-style panel, fourteen
 * rows per page. Names come from SocialLibPlugin, and profile pictures are fetched as needed. The
 * constructor builds every widget once and calls GoToPage(0). A page change only updates state
 * (indices, timer, bSetupPage); the next Update lays the page out through SetupPage and, once
 * fLinkTimer runs out, calls LinkImages every frame to request and attach pictures. Update handles
 * the arrow buttons, the friend rows and an optional yes/no confirmation, and callers read
 * GetPressedFriendIndex after it, then call Draw followed by DrawDialog.
 */
using System;
using UnityEngine;

[Serializable]
public class FacebookFriendsBrowser : UIObject {
	public float fDispX;
	public float fDispW;
	public float fDispH;
	/// <summary>
	/// Picture side and gap between rows, in unscaled units. The constructor sets them to 230*0.425
	/// = 97.75 and 230*0.075 = 17.25, so two rows (2*115) exactly fill one 230-high middle paper
	/// section.
	/// </summary>
	public float fFriendSize;
	public float fFriendSpacing;
	public int iFriendCount;
	/// <summary>
	/// Whole pages rounded up. It is zero when there are no friends, and the page text then reads
	/// "Page 1 of 0".
	/// </summary>
	public int iNumberOfPages;
	public string sFacebookID;
	public int iCurrentPage;
	public int iSelectedFriendIndex;
	public int iNumberOfFriendsPerPage;
	/// <summary>
	/// One button per on-page slot, reused on every page. A friend's slot is its friend index minus
	/// iPageFriendStartIndex.
	/// </summary>
	public UIButtonObject[] pFriendButtons;
	/// <summary>
	/// Textures created by this object, one per slot. LinkImages loads PNG bytes into them and
	/// OnDestroy destroys them.
	/// </summary>
	public Texture2D[] pFriendPictures;
	/// <summary>
	/// True once a slot's picture is attached or its request has failed. LinkImages skips the slot
	/// after that, until SetupPage clears the flag.
	/// </summary>
	public bool[] bUsedFriendImage;
	public Texture2D pDefaultFriendPicture;
	/// <summary>
	/// Start is inclusive. End is exclusive and clamped to iFriendCount, so every loop bounded by
	/// it touches only filled slots.
	/// </summary>
	public int iPageFriendStartIndex;
	public int iPageFriendEndIndex;
	/// <summary>
	/// Defers page layout to the next Update instead of doing it inside GoToPage.
	/// </summary>
	public bool bSetupPage;
	public ScreenCollection pScreenCollection;
	/// <summary>
	/// Seconds left before LinkImages starts running. It is reset to fImageLinkTimeOut on every
	/// page change.
	/// </summary>
	public float fLinkTimer;
	public TaskManagerScript pTaskMgrScript;
	public UIPaperObject pPaperBackground;
	public UIButtonObject pPrevButton;
	public UIButtonObject pNextButton;
	public UITextObject pPageText;
	/// <summary>
	/// New picture requests are made only while iGettingImages is below this limit, so by default
	/// pictures are fetched one at a time.
	/// </summary>
	public int iMaxImagesToGetAtOnce = 1;
	/// <summary>
	/// Picture requests made by LinkImages that are not yet attached or failed. It goes down on
	/// either outcome.
	/// </summary>
	public int iGettingImages;
	public Texture2D pPrevImage;
	public Texture2D pNextImage;
	public float fImageLinkTimeOut = 1f;
	/// <summary>
	/// Absolute friend index of the chosen row, not a slot index; -1 when nothing is chosen.
	/// </summary>
	public int iPressedFriendIndex;
	/// <summary>
	/// Fixed at construction: whether a chosen row needs yes/no confirmation. bShowingConfirmDialog
	/// records whether that popup is open right now.
	/// </summary>
	public bool bShowConfirmDialog;
	public bool bShowingConfirmDialog;
	/// <summary>
	/// Template text; "%FB_NAME%" is replaced with the chosen friend's name when the popup opens.
	/// </summary>
	public string sConfirmDialogText;
	public string sTokenizedDialogText;
	public UIPaperObject pPopupBackground;
	public UITextObject pPopupText;
	public UIButtonObject pPopupYesButton;
	public UIButtonObject pPopupNoButton;
	public Texture2D pPaperSlipImage;
	/// <summary>
	/// A 2x1 black texture created in the constructor. It is drawn at 0.3 alpha to dim the screen
	/// and is also used for the row dividers.
	/// </summary>
	public Texture2D pGreyOutTexture;
	public float fPaperMiddleHeight;
	public UIHeaderStickerObject pHeaderSticker;
	
	public FacebookFriendsBrowser(bool bShowDialog, string sDialogText) : base() {
		// This texture is created here rather than loaded, which is why OnDestroy destroys it
		// explicitly.
		Color[] pixels = new Color[] { Color.black, Color.black };
		this.pGreyOutTexture = new Texture2D(2, 1, TextureFormat.RGB24, false);
		this.pGreyOutTexture.SetPixels(pixels);
		this.pGreyOutTexture.Apply();
		this.iPressedFriendIndex = -1;
		// Needs a scene object named "ApplicationController" with a TaskManagerScript. Its paper
		// and sticker textures size the whole layout below.
		this.pTaskMgrScript = (TaskManagerScript) GameObject.Find("ApplicationController").GetComponent(typeof(TaskManagerScript));
		this.pDefaultFriendPicture = (Texture2D) Resources.Load("Textures/Button_UnknownPlayer", typeof(Texture2D));
		this.pPrevImage = (Texture2D) Resources.Load("Textures/Large_Left_Arrow", typeof(Texture2D));
		this.pNextImage = (Texture2D) Resources.Load("Textures/Large_Right_Arrow", typeof(Texture2D));
		this.pPaperSlipImage = (Texture2D) Resources.Load("Textures/Button_PaperSlip", typeof(Texture2D));
		this.fPaperMiddleHeight = 230f;
		this.iNumberOfFriendsPerPage = 14;
		this.fFriendSize = this.fPaperMiddleHeight * 0.425f;
		this.fFriendSpacing = this.fPaperMiddleHeight * 0.075f;
		this.iCurrentPage = 0;
		this.iSelectedFriendIndex = 0;
		this.iFriendCount = SocialLibPlugin.SL_GetFacebookFriendCount();
		// Rounds up to whole pages. 30 friends: 43/14 = 3, 3*14 = 42, 42/14 = 3 pages. 28 friends:
		// 41/14 = 2 pages. 0 friends: 0 pages.
		this.iNumberOfPages = ((iFriendCount + (iNumberOfFriendsPerPage - 1)) / iNumberOfFriendsPerPage * iNumberOfFriendsPerPage) / iNumberOfFriendsPerPage;
		this.sFacebookID = SocialLibPlugin.SL_GetFacebookID();
		// The initial panel is sized for a full page: (14+1)/2 = 7 middle sections. SetupPage
		// resizes it for each page.
		int iMidSections = GetMidSectionsForFriendNumber(iNumberOfFriendsPerPage);
		this.fDispW = pTaskMgrScript.paperTop.width;
		this.fDispX = (Screen.width - fDispW) / 2;
		this.fDispH = pTaskMgrScript.paperTop.height + iMidSections * fPaperMiddleHeight + pTaskMgrScript.paperBottom.height;
		this.bUsedFriendImage = new bool[iNumberOfFriendsPerPage];
		this.pFriendPictures = new Texture2D[iNumberOfFriendsPerPage];
		Rect rect = default(Rect);
		// The scrollable area's height is the scaled panel height padded by 10%.
		this.pScreenCollection = new ScreenCollection(new Rect(0, 0, Screen.width, fDispH * TaskManagerScript.uiScaleFactor.y * 1.1f), iNumberOfFriendsPerPage + 1 + 3 + 2);
		rect.x = (26 + pTaskMgrScript.GetUIPlatformOffsetX()) * TaskManagerScript.uiScaleFactor.x;
		rect.y = 10;
		rect.width = pTaskMgrScript.paperTop.width * TaskManagerScript.uiScaleFactor.x;
		rect.height = pTaskMgrScript.paperTop.height * TaskManagerScript.uiScaleFactor.y;
		this.pPaperBackground = new UIPaperObject(rect, iMidSections, 0f, pTaskMgrScript.paperTop, pTaskMgrScript.paperMiddle, pTaskMgrScript.paperBottom, true);
		this.pPaperBackground.SetMidSectionHeight(fPaperMiddleHeight * TaskManagerScript.uiScaleFactor.y);
		this.pScreenCollection.AddItem(pPaperBackground);
		rect.width = pTaskMgrScript.headerSticker.width * TaskManagerScript.uiScaleFactor.x;
		rect.height = 70f * TaskManagerScript.uiScaleFactor.y;
		rect.x = (26 + pTaskMgrScript.GetUIPlatformOffsetX() + pTaskMgrScript.paperTop.width / 2) * TaskManagerScript.uiScaleFactor.x - rect.width / 2;
		rect.y = 10 + (-15) * TaskManagerScript.uiScaleFactor.y;
		this.pHeaderSticker = new UIHeaderStickerObject(rect, -2.2f, pTaskMgrScript.headerSticker, "Friends");
		this.pScreenCollection.AddItem(pHeaderSticker);
		rect.width = 240f * TaskManagerScript.uiScaleFactor.x;
		rect.height = 70f * TaskManagerScript.uiScaleFactor.y;
		rect.x = (26 + pTaskMgrScript.GetUIPlatformOffsetX() + pTaskMgrScript.paperTop.width / 2) * TaskManagerScript.uiScaleFactor.x - rect.width / 2;
		rect.y = 10 + 70 * TaskManagerScript.uiScaleFactor.y;
		this.pPageText = new UITextObject(rect, string.Empty, TextStyle.DROP_SHADOW, false);
		this.pPageText.m_anchor = TextAnchor.MiddleCenter;
		this.pScreenCollection.AddItem(pPageText);
		// The previous arrow sits left of the 240-wide page text with a 10-unit gap: panel centre
		// minus (120 + 70 + 10).
		rect.x = (26 + pTaskMgrScript.GetUIPlatformOffsetX() + pTaskMgrScript.paperTop.width / 2 - (240f / 2 + 70f + 10f)) * TaskManagerScript.uiScaleFactor.x;
		rect.y = 10 + 70 * TaskManagerScript.uiScaleFactor.y;
		rect.width = 70f * TaskManagerScript.uiScaleFactor.x;
		rect.height = 70f * TaskManagerScript.uiScaleFactor.y;
		Rect touchRect = rect;
		this.pPrevButton = new UIButtonObject(rect, touchRect, 0, null, TextStyle.DROP_SHADOW, pPrevImage, 12, 0.423f, new Vector2(0.1f, 0.1f));
		this.pPrevButton.GoToFullSize();
		this.pScreenCollection.AddItem(pPrevButton);
		// The next arrow starts 10 units right of the page text: panel centre plus 120 + 10.
		rect.x = (26 + pTaskMgrScript.GetUIPlatformOffsetX() + pTaskMgrScript.paperTop.width / 2 + (240f / 2 + 10f)) * TaskManagerScript.uiScaleFactor.x;
		rect.y = 10 + 70 * TaskManagerScript.uiScaleFactor.y;
		rect.width = 70f * TaskManagerScript.uiScaleFactor.x;
		rect.height = 70f * TaskManagerScript.uiScaleFactor.y;
		touchRect = rect;
		this.pNextButton = new UIButtonObject(rect, touchRect, 0, null, TextStyle.DROP_SHADOW, pNextImage, 12, 0.423f, new Vector2(0.1f, 0.1f));
		this.pNextButton.GoToFullSize();
		this.pScreenCollection.AddItem(pNextButton);
		this.pFriendButtons = new UIButtonObject[iNumberOfFriendsPerPage];
		for (int j = 0; j < iNumberOfFriendsPerPage; j++) {
			rect.x = pTaskMgrScript.GetUIPositionOffsetX() + (70 + pTaskMgrScript.GetUIPlatformOffsetX()) * TaskManagerScript.uiScaleFactor.x;
			// Row r sits at paperTop.height + 17.25 + 115*r (unscaled). iPageFriendStartIndex is
			// still 0 here, so r equals j. SetupPage recomputes the same layout.
			rect.y = 10 + pScreenCollection.m_positionOffset.y + (pTaskMgrScript.paperTop.height + fFriendSpacing + (fFriendSize + fFriendSpacing) * (j - iPageFriendStartIndex)) * TaskManagerScript.uiScaleFactor.y;
			rect.width = fFriendSize * TaskManagerScript.uiScaleFactor.x;
			rect.height = fFriendSize * TaskManagerScript.uiScaleFactor.y;
			touchRect = rect;
			touchRect.y -= pTaskMgrScript.GetUIPositionOffsetY();
			// The touch area spans the paper width minus 70, so tapping a friend's name also
			// selects the row, not only tapping the picture.
			touchRect.width = (pTaskMgrScript.paperTop.width - 70) * TaskManagerScript.uiScaleFactor.x;
			this.pFriendButtons[j] = new UIButtonObject(rect, touchRect, 0, string.Empty, TextStyle.BLACK, pDefaultFriendPicture, 12, 0.423f, new Vector2(0.1f, 0.1f));
			this.pFriendButtons[j].GoToFullSize();
			// Moves the name to the right of the picture, with a 10-unit gap.
			this.pFriendButtons[j].m_textObject.m_position.x += (fFriendSize + 10f) * TaskManagerScript.uiScaleFactor.x;
			this.pFriendButtons[j].m_textObject.m_position.y -= pTaskMgrScript.GetUIPositionOffsetY();
			this.pFriendButtons[j].m_textObject.m_position.width = (pTaskMgrScript.paperTop.width - fFriendSize * 2) * TaskManagerScript.uiScaleFactor.x;
			this.pFriendButtons[j].m_textObject.m_anchor = TextAnchor.MiddleLeft;
			this.pScreenCollection.AddItem(pFriendButtons[j]);
			this.pFriendPictures[j] = new Texture2D(2, 2, TextureFormat.ARGB32, false);
		}
		
		// The popup widgets from here on are not added to pScreenCollection. DrawDialog draws them
		// directly.
		rect.x = (26 + pTaskMgrScript.GetUIPlatformOffsetX()) * TaskManagerScript.uiScaleFactor.x;
		rect.y = 200 * TaskManagerScript.uiScaleFactor.y;
		rect.width = pTaskMgrScript.paperTop.width * TaskManagerScript.uiScaleFactor.x;
		rect.height = pTaskMgrScript.paperTop.height * TaskManagerScript.uiScaleFactor.y;
		this.pPopupBackground = new UIPaperObject(rect, 1, 0f, pTaskMgrScript.paperTop, pTaskMgrScript.paperMiddle, pTaskMgrScript.paperBottom, true);
		rect.x = (26 + pTaskMgrScript.GetUIPlatformOffsetX()) * TaskManagerScript.uiScaleFactor.x;
		rect.y = 260 * TaskManagerScript.uiScaleFactor.y;
		rect.width = pTaskMgrScript.paperMiddle.width * TaskManagerScript.uiScaleFactor.x;
		rect.height = fPaperMiddleHeight * TaskManagerScript.uiScaleFactor.y;
		this.pPopupText = new UITextObject(rect, string.Empty, TextStyle.DROP_SHADOW, false);
		this.pPopupText.m_anchor = TextAnchor.MiddleCenter;
		rect.width = 160f * TaskManagerScript.uiScaleFactor.x;
		rect.height = 50f * TaskManagerScript.uiScaleFactor.y;
		// The Yes button is centred at two thirds of the paper width; the No button below is
		// centred at one third.
		rect.x = (26 + pTaskMgrScript.GetUIPlatformOffsetX() + pTaskMgrScript.paperMiddle.width / 3 * 2) * TaskManagerScript.uiScaleFactor.x - rect.width / 2;
		rect.y = 450 * TaskManagerScript.uiScaleFactor.y;
		touchRect = rect;
		this.pPopupYesButton = new UIButtonObject(rect, touchRect, 0, "Yes", TextStyle.DROP_SHADOW, pPaperSlipImage, 12, 1f, new Vector2(1f, 1f));
		this.pPopupYesButton.GoToFullSize();
		rect.width = 160f * TaskManagerScript.uiScaleFactor.x;
		rect.height = 50f * TaskManagerScript.uiScaleFactor.y;
		rect.x = (26 + pTaskMgrScript.GetUIPlatformOffsetX() + pTaskMgrScript.paperMiddle.width / 3) * TaskManagerScript.uiScaleFactor.x - rect.width / 2;
		rect.y = 450 * TaskManagerScript.uiScaleFactor.y;
		touchRect = rect;
		this.pPopupNoButton = new UIButtonObject(rect, touchRect, 0, "No", TextStyle.DROP_SHADOW, pPaperSlipImage, 12, 1f, new Vector2(1f, 1f));
		this.pPopupNoButton.GoToFullSize();
		this.bShowConfirmDialog = bShowDialog;
		this.bShowingConfirmDialog = false;
		this.sConfirmDialogText = sDialogText;
		// Only marks page 0 for setup; names and layout are applied on the first Update.
		// FreeIconsForPage clears nothing here because the start and end indices are both still 0.
		GoToPage(0);
	}
	
	/// <summary>
	/// Returns (iNumber+1)/2 using integer division; the doubling and halving cancel out. That is
	/// the number of middle sections at two rows each: 14 gives 7, 5 gives 3, 1 gives 1, 0 gives 0.
	/// </summary>
	public virtual int GetMidSectionsForFriendNumber(int iNumber) {
		int iCount = iNumber + 1;
		int iDoubled = iCount * 2;
		int iHalved = iDoubled / 2;
		int iSections = iHalved / 2;
		return iSections;
	}
	
	/// <summary>
	/// Releases the plugin's pictures for friends on the current page, skipping empty slots at or
	/// beyond iPageFriendEndIndex. It has to run before the page indices change, which is why
	/// GoToPage calls it first.
	/// </summary>
	public virtual void FreeIconsForPage() {
		for (int i = iPageFriendStartIndex; i < iPageFriendStartIndex + iNumberOfFriendsPerPage; i++) {
			if (i < iPageFriendEndIndex) {
				SocialLibPlugin.SL_ClearFacebookFriendProfilePic(i);
			}
		}
	}
	
	/// <summary>
	/// Going back from the first page wraps to the last one, or stays on page 0 with no friends.
	/// </summary>
	public virtual void PrevPage() {
		if (iCurrentPage > 0) {
			GoToPage(iCurrentPage - 1);
		} else {
			GoToPage(Mathf.Max(iNumberOfPages - 1, 0));
		}
	}
	
	/// <summary>
	/// Wraps from the last page back to page 0. With zero pages the check 0 &lt; -1 fails, so it
	/// stays on page 0.
	/// </summary>
	public virtual void NextPage() {
		if (iCurrentPage < iNumberOfPages - 1) {
			GoToPage(iCurrentPage + 1);
		} else {
			GoToPage(0);
		}
	}
	
	/// <summary>
	/// Updates page state only; SetupPage runs on the next Update. Example: with 30 friends, page 2
	/// gives start 28 and end 42, clamped to 30, so two rows are shown.
	/// </summary>
	public virtual void GoToPage(int iPage) {
		FreeIconsForPage();
		this.iCurrentPage = iPage;
		this.iPageFriendStartIndex = iCurrentPage * iNumberOfFriendsPerPage;
		this.iPageFriendEndIndex = iPageFriendStartIndex + iNumberOfFriendsPerPage;
		if (iPageFriendEndIndex > iFriendCount) {
			iPageFriendEndIndex = iFriendCount;
		}
		// Restarting the timer delays picture requests for the new page by fImageLinkTimeOut
		// seconds. The request counter resets because the previous page's pictures were just
		// freed.
		this.fLinkTimer = fImageLinkTimeOut;
		this.bSetupPage = true;
		this.iGettingImages = 0;
	}
	
	public virtual int GetPage() {
		return iCurrentPage;
	}
	
	public virtual int GetPageCount() {
		return iNumberOfPages;
	}
	
	/// <summary>
	/// Resizes the paper to the rows on this page. For example, 2 friends need (2+1)/2 = 1 section,
	/// giving a height of paperTop + 230 + paperBottom.
	/// </summary>
	public virtual void SetupPage() {
		int iMidSections = GetMidSectionsForFriendNumber(iPageFriendEndIndex - iPageFriendStartIndex);
		this.pPaperBackground.ReSize(pTaskMgrScript.paperTop, pTaskMgrScript.paperMiddle, pTaskMgrScript.paperBottom, iMidSections);
		float fHeight = pTaskMgrScript.paperTop.height + iMidSections * fPaperMiddleHeight + pTaskMgrScript.paperBottom.height;
		this.pScreenCollection.SetSize(new Rect(0, 0, Screen.width, fHeight * TaskManagerScript.uiScaleFactor.y * 1.1f));
		// Walks all 14 slots, not only the filled ones. This disables slots left over from a
		// fuller page and returns every rect to the full square, undoing LinkImages' aspect
		// fitting.
		for (int k = iPageFriendStartIndex; k < iPageFriendStartIndex + iNumberOfFriendsPerPage; k++) {
			Rect rect = default(Rect);
			rect.x = pTaskMgrScript.GetUIPositionOffsetX() + (70 + pTaskMgrScript.GetUIPlatformOffsetX()) * TaskManagerScript.uiScaleFactor.x;
			rect.y = 10 + pScreenCollection.m_positionOffset.y + (pTaskMgrScript.paperTop.height + fFriendSpacing + (fFriendSize + fFriendSpacing) * (k - iPageFriendStartIndex)) * TaskManagerScript.uiScaleFactor.y;
			rect.width = fFriendSize * TaskManagerScript.uiScaleFactor.x;
			rect.height = fFriendSize * TaskManagerScript.uiScaleFactor.y;
			// Clearing the flag makes LinkImages attach pictures afresh for the slot's new
			// occupant.
			this.bUsedFriendImage[k - iPageFriendStartIndex] = false;
			if (k < iPageFriendEndIndex) {
				this.pFriendButtons[k - iPageFriendStartIndex].SetText(SocialLibPlugin.SL_GetFacebookFriendName(k));
				this.pFriendButtons[k - iPageFriendStartIndex].m_textureObject.SetTexture(pDefaultFriendPicture);
				this.pFriendButtons[k - iPageFriendStartIndex].m_enabled = true;
			} else {
				this.pFriendButtons[k - iPageFriendStartIndex].m_enabled = false;
			}
			this.pFriendButtons[k - iPageFriendStartIndex].m_textureObject.m_position = rect;
			this.pFriendButtons[k - iPageFriendStartIndex].m_position = rect;
		}
		this.pPageText.SetText("Page " + ((iCurrentPage + 1)) + " of " + iNumberOfPages);
	}
	
	/// <summary>
	/// Runs in two passes over the filled slots. The first pass marks failed requests as done and
	/// frees their place in the counter; otherwise it requests a picture that is neither present
	/// nor in flight, while under the limit. The second pass loads every picture now available into
	/// its slot's texture, fits it inside the square and marks the slot done.
	/// </summary>
	public virtual void LinkImages() {
		for (int i = iPageFriendStartIndex; i < iPageFriendEndIndex; i++) {
			if (!bUsedFriendImage[i - iPageFriendStartIndex]) {
				if (SocialLibPlugin.SL_FacebookFriendProfilePicRequestFailed(i) == 1) {
					this.bUsedFriendImage[i - iPageFriendStartIndex] = true;
					this.iGettingImages--;
				} else {
					if (SocialLibPlugin.SL_HaveFacebookFriendProfilePic(i) == 0 && SocialLibPlugin.SL_RequestingFacebookFriendProfilePic(i) == 0 && iGettingImages < iMaxImagesToGetAtOnce) {
						SocialLibPlugin.SL_RequestFacebookFriendProfilePic(i);
						this.iGettingImages++;
					}
				}
			}
		}
		for (int j = iPageFriendStartIndex; j < iPageFriendEndIndex; j++) {
			if (!bUsedFriendImage[j - iPageFriendStartIndex]) {
				if (SocialLibPlugin.SL_HaveFacebookFriendProfilePic(j) == 1) {
					byte[] buffer = null;
					float fWidth = 0f;
					float fHeight = 0f;
					float fWidthRatio = 0f;
					float fHeightRatio = 0f;
					// Both sides of the fitting square use the vertical scale factor.
					float fSize = fFriendSize * TaskManagerScript.uiScaleFactor.y;
					Rect rect = default(Rect);
					rect.x = pTaskMgrScript.GetUIPositionOffsetX() + (70 + pTaskMgrScript.GetUIPlatformOffsetX()) * TaskManagerScript.uiScaleFactor.x;
					rect.y = 10 + pScreenCollection.m_positionOffset.y + (pTaskMgrScript.paperTop.height + fFriendSpacing + (fFriendSize + fFriendSpacing) * (j - iPageFriendStartIndex)) * TaskManagerScript.uiScaleFactor.y;
					rect.width = fFriendSize * TaskManagerScript.uiScaleFactor.x;
					rect.height = fFriendSize * TaskManagerScript.uiScaleFactor.y;
					buffer = new byte[SocialLibPlugin.SL_GetFacebookFriendProfilePicPNGByteSize(j)];
					// If the PNG copy fails, the code treats the image as square, so both ratios
					// become 1.
					if (SocialLibPlugin.SL_GetFacebookFriendProfilePicPNG(j, buffer) == 1) {
						fWidth = SocialLibPlugin.SL_GetFacebookFriendProfilePicPNGWidth(j);
						fHeight = SocialLibPlugin.SL_GetFacebookFriendProfilePicPNGHeight(j);
					} else {
						fWidth = fSize;
						fHeight = fSize;
					}
					fWidthRatio = fWidth / fHeight;
					fHeightRatio = fHeight / fWidth;
					// Aspect-fits the image. A 200x100 picture with fSize 97.75 gets height 48.875
					// and moves down 24.44 to stay centred; a 100x200 picture gets width 48.875
					// and moves right 24.44. Equal sides take the else branch with a ratio of 1.
					if (fWidth > fHeight) {
						rect.height = fSize * fHeightRatio;
						rect.y += (fSize - rect.height) / 2;
					} else {
						rect.width = fSize * fWidthRatio;
						rect.x += (fSize - rect.width) / 2;
					}
					// LoadImage replaces the placeholder's contents with the decoded PNG.
					// Compress(false) then compresses it without the high-quality option.
					this.pFriendPictures[j - iPageFriendStartIndex].LoadImage(buffer);
					this.pFriendPictures[j - iPageFriendStartIndex].Compress(false);
					this.pFriendButtons[j - iPageFriendStartIndex].m_textureObject.SetTexture(pFriendPictures[j - iPageFriendStartIndex]);
					this.pFriendButtons[j - iPageFriendStartIndex].m_textureObject.m_position = rect;
					this.pFriendButtons[j - iPageFriendStartIndex].m_position = rect;
					this.bUsedFriendImage[j - iPageFriendStartIndex] = true;
					this.iGettingImages--;
				}
			}
		}
	}
	
	public override void Update(UIInputData uiInput) {
		// A chosen row lasts a single Update: the index is cleared at the start of each call
		// unless the confirm popup is open. Callers must therefore read GetPressedFriendIndex
		// after the Update that set it. After Yes, the index survives until the next call.
		if (!bShowConfirmDialog || !bShowingConfirmDialog) {
			this.iPressedFriendIndex = -1;
		}
		// The reset above runs even while the browser is disabled.
		if (m_enabled == false) {
			return;
		}
		if (bSetupPage) {
			SetupPage();
			this.bSetupPage = false;
		}
		// Once the delay has passed, LinkImages is polled every frame.
		if (fLinkTimer <= 0) {
			LinkImages();
		} else {
			fLinkTimer -= Time.deltaTime;
		}
		for (int i = iPageFriendStartIndex; i < iPageFriendEndIndex; i++) {
			pFriendButtons[i - iPageFriendStartIndex].Update(uiInput, pScreenCollection.GetScrolling());
		}
		pPrevButton.Update(uiInput, pScreenCollection.GetScrolling());
		pNextButton.Update(uiInput, pScreenCollection.GetScrolling());
		if (bShowingConfirmDialog == false) {
			if (pScreenCollection.GetScrolling() == false) {
				// While the pointer is held, buttons are checked with false. On release they are
				// checked with true in this order: previous arrow, next arrow, then friend rows,
				// and the first hit wins.
				if (uiInput.m_pressed || uiInput.m_touching) {
					for (int j = iPageFriendStartIndex; j < iPageFriendEndIndex; j++) {
						pFriendButtons[j - iPageFriendStartIndex].Check(uiInput.m_position, false);
					}
					pPrevButton.Check(uiInput.m_position, false);
					pNextButton.Check(uiInput.m_position, false);
				} else {
					if (uiInput.m_released) {
						if (pPrevButton.Check(uiInput.m_position, true)) {
							PrevPage();
						} else {
							if (pNextButton.Check(uiInput.m_position, true)) {
								NextPage();
							} else {
								for (int k = iPageFriendStartIndex; k < iPageFriendEndIndex; k++) {
									if (pFriendButtons[k - iPageFriendStartIndex].Check(uiInput.m_position, true)) {
										this.iPressedFriendIndex = k;
										// With confirmation enabled, the popup opens with the
										// friend's name filled in, and GetPressedFriendIndex
										// returns -1 until Yes is pressed.
										if (bShowConfirmDialog) {
											this.sTokenizedDialogText = sConfirmDialogText.Replace("%FB_NAME%", SocialLibPlugin.SL_GetFacebookFriendName(k));
											pPopupText.SetText(sTokenizedDialogText);
											this.bShowingConfirmDialog = true;
										}
										break;
									}
								}
							}
						}
					} else {
						// With no press, touch or release, all hover flags are cleared.
						for (int l = iPageFriendStartIndex; l < iPageFriendEndIndex; l++) {
							pFriendButtons[l - iPageFriendStartIndex].m_hoveredOver = false;
						}
						pPrevButton.m_hoveredOver = false;
						pNextButton.m_hoveredOver = false;
					}
				}
			}
			// The list moves only while no popup is open.
			pScreenCollection.Move(uiInput);
		} else {
			// While the popup is open, only Yes and No receive input, and the list neither scrolls
			// nor reacts.
			pPopupYesButton.Update(uiInput, false);
			pPopupNoButton.Update(uiInput, false);
			if (uiInput.m_pressed || uiInput.m_touching) {
				pPopupYesButton.Check(uiInput.m_position, false);
				pPopupNoButton.Check(uiInput.m_position, false);
			} else {
				if (uiInput.m_released) {
					// Yes closes the popup and keeps the index so the caller can read it. No
					// clears the index as well.
					if (pPopupYesButton.Check(uiInput.m_position, true)) {
						this.bShowingConfirmDialog = false;
					} else if (pPopupNoButton.Check(uiInput.m_position, true)) {
						this.iPressedFriendIndex = -1;
						this.bShowingConfirmDialog = false;
					}
				}
			}
		}
		// Clears hover flags while scrolling, so dragging the list does not leave rows
		// highlighted.
		if (pScreenCollection.GetScrolling()) {
			for (int l = iPageFriendStartIndex; l < iPageFriendEndIndex; l++) {
				pFriendButtons[l - iPageFriendStartIndex].m_hoveredOver = false;
			}
			pPrevButton.m_hoveredOver = false;
			pNextButton.m_hoveredOver = false;
		}
	}
	
	/// <summary>
	/// Frees the plugin's pictures for the current page and destroys the textures this object
	/// created, then drops its widget references. Textures loaded through Resources.Load are not
	/// destroyed here.
	/// </summary>
	public virtual void OnDestroy() {
		FreeIconsForPage();
		for (int i = 0; i < iNumberOfFriendsPerPage; i++) {
			this.pFriendButtons[i] = null;
			UnityEngine.Object.Destroy(pFriendPictures[i]);
			this.pFriendPictures[i] = null;
		}
		UnityEngine.Object.Destroy(pGreyOutTexture);
		this.pGreyOutTexture = null;
		this.bUsedFriendImage = null;
		this.pFriendPictures = null;
		this.pScreenCollection = null;
		this.pPaperBackground = null;
		this.pHeaderSticker = null;
		this.pPageText = null;
		this.pPrevButton = null;
		this.pNextButton = null;
		this.pFriendButtons = null;
		this.pPopupBackground = null;
		this.pPopupText = null;
		this.pPopupYesButton = null;
		this.pPopupNoButton = null;
	}
	
	/// <summary>
	/// Dims the whole screen with the black texture at 0.3 alpha, then draws the panel, arrows,
	/// page text and the filled rows with dividers.
	/// </summary>
	public override void Draw() {
		if (m_enabled == false) {
			return;
		}
		Rect screenRect = default(Rect);
		screenRect.x = 0;
		screenRect.y = 0;
		screenRect.width = Screen.width;
		screenRect.height = Screen.height;
		Color tint = default(Color);
		tint.r = 1;
		tint.g = 1;
		tint.b = 1;
		tint.a = 0.3f;
		Graphics.DrawTexture(screenRect, pGreyOutTexture, screenRect, 0, 0, 0, 0, tint);
		pPaperBackground.Draw();
		pHeaderSticker.Draw();
		pPrevButton.Draw();
		pNextButton.Draw();
		pPageText.Draw();
		Rect dividerRect = default(Rect);
		for (int i = iPageFriendStartIndex; i < iPageFriendEndIndex; i++) {
			pFriendButtons[i - iPageFriendStartIndex].Draw();
			dividerRect.width = fDispW * 0.4f;
			dividerRect.height = 4 * TaskManagerScript.uiScaleFactor.y;
			dividerRect.x = fDispX + fDispW * 0.3f;
			// Centres each divider in the gap below its row. Row 0's gap runs from paperTop +
			// 17.25 + 97.75 to 17.25 further down, so its midpoint is paperTop + 0.5*17.25 +
			// 115*1. A divider is drawn below the last row too, 40% of fDispW wide and starting
			// 30% in.
			dividerRect.y = 10 + pScreenCollection.m_positionOffset.y + (pTaskMgrScript.paperTop.height + fFriendSpacing * 0.5f - dividerRect.height * 0.5f + (fFriendSize + fFriendSpacing) * (i + 1 - iPageFriendStartIndex)) * TaskManagerScript.uiScaleFactor.y;
			Graphics.DrawTexture(dividerRect, pGreyOutTexture, dividerRect, 0, 0, 0, 0, tint);
		}
	}
	
	/// <summary>
	/// Must be called after Draw so the popup appears on top. It dims the screen a second time.
	/// </summary>
	public virtual void DrawDialog() {
		if (m_enabled == false || bShowingConfirmDialog == false) {
			return;
		}
		Rect screenRect = default(Rect);
		screenRect.x = 0;
		screenRect.y = 0;
		screenRect.width = Screen.width;
		screenRect.height = Screen.height;
		Color tint = default(Color);
		tint.r = 1;
		tint.g = 1;
		tint.b = 1;
		tint.a = 0.3f;
		Graphics.DrawTexture(screenRect, pGreyOutTexture, screenRect, 0, 0, 0, 0, tint);
		pPopupBackground.Draw();
		pPopupText.Draw();
		pPopupYesButton.Draw();
		pPopupNoButton.Draw();
	}
	
	/// <summary>
	/// Returns -1 while the popup is waiting for an answer, so an unconfirmed row is never
	/// reported.
	/// </summary>
	public virtual int GetPressedFriendIndex() {
		if (bShowConfirmDialog && bShowingConfirmDialog) {
			return -1;
		} else {
			return iPressedFriendIndex;
		}
	}
	
	public virtual bool IsDialogOpen() {
		return (m_enabled && bShowingConfirmDialog);
	}
	
	public virtual void Main() {
	}
}
