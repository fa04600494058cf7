/* Phone stand-in: Facebook and maker services (SocialLib), Game Center (GCLib) and push notifications (PNS). */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include "phone.h"

#define MAXF 256
static char fb_ids[MAXF][64], fb_names[MAXF][64];
static int fb_count, fb_logged_in, fb_details, fb_friends, rate_count;
static unsigned char fb_pic[MAXF];

void social_boot(int phone)
{
	if (phone) {	/* the rate-me dialog's shown-count, kept in the data folder */
		char* p = data_path("rate-me-count"); FILE* f = fopen(p, "r"); free(p);
		rate_count = 0;
		if (f) { fscanf(f, "%d", &rate_count); fclose(f); }
	}
	fb_count = split_pairs(S("fbFriends", ""), fb_ids, fb_names, MAXF);
	fb_logged_in = fb_details = fb_friends = 0;
	memset(fb_pic, 0, sizeof fb_pic);
}

static int fb_ok(int i) { return fb_friends && i >= 0 && i < fb_count; }

API void SL_Init(void) {}
API void SL_Shutdown(void) {}
API int SL_GetNewCrossSellCount(void) { return 0; }
API void SL_LaunchCrossSell(void) { phone_log("cross-sell opened"); }
API void SL_AcknowledgeCrossSell(void) {}

API void SL_RequestFacebookDetails(void) { fb_details = fb_logged_in; }
API int SL_RequestingFacebookDetails(void) { return 0; }
API void SL_RequestFacebookFriends(void) { fb_friends = fb_logged_in; }
API int SL_RequestingFacebookFriends(void) { return 0; }
API int SL_HaveFacebookFriends(void) { return fb_friends; }
API int SL_GetFacebookFriendCount(void) { return fb_friends ? fb_count : 0; }
API char* SL_GetFacebookFriendName(int i) { return fb_ok(i) ? ret(fb_names[i]) : NULL; }
API char* SL_GetFacebookFriendID(int i) { return fb_ok(i) ? ret(fb_ids[i]) : NULL; }
API void SL_RequestFacebookFriendProfilePic(int i) { if (fb_ok(i)) fb_pic[i] = 1; }
API int SL_RequestingFacebookFriendProfilePic(int i) { return 0; }
API int SL_FacebookFriendProfilePicRequestFailed(int i) { return !fb_ok(i); }
API int SL_HaveFacebookFriendProfilePic(int i) { return fb_ok(i) && fb_pic[i]; }
API int SL_GetFacebookFriendProfilePicPNGByteSize(int i) { return 45; }
API int SL_GetFacebookFriendProfilePicPNGWidth(int i) { return 50; }
API int SL_GetFacebookFriendProfilePicPNGHeight(int i) { return 50; }
API int SL_GetFacebookFriendProfilePicPNG(int i, unsigned char* dest) { return blank_png(dest, 50, 50); }
API void SL_ClearFacebookFriendProfilePic(int i) { if (i >= 0 && i < MAXF) fb_pic[i] = 0; }
API int SL_HaveFacebookDetails(void) { return fb_details; }
API char* SL_GetFacebookName(void) { return fb_details ? ret(S("fbName", "Pat Doe")) : NULL; }
API char* SL_GetFacebookID(void) { return fb_details ? ret(S("fbId", "100000000000001")) : NULL; }
API char* SL_GetFacebookEmail(void) { return fb_details ? ret(S("fbEmail", "pat@mail.example")) : NULL; }
API void SL_LoginToFacebook(void) { fb_logged_in = 1; phone_log("facebook login"); }
API void SL_LogoutOfFacebook(void) { social_boot(0); phone_log("facebook logout"); }
API void SL_PublishImageToFacebook(const char* file)
{ if (fb_logged_in) phone_log("facebook image %s", file ? file : ""); }
API int SL_IsPublishingImageToFacebook(void) { return 0; }
API int SL_IsLoggingIntoFacebook(void) { return 0; }
API void SL_ClearLoggingIntoFacebook(void) {}
API int SL_IsLoggedIntoFacebook(void) { return fb_logged_in; }
API int SL_GetRankMeDialogShowCount(void) { return rate_count; }
/* The shown-count is kept in the data folder; the player answers from the rateMe setting ("rate"; else the dialog is closed). */
API void SL_ShowRankMeDialog(void)
{
	char* p = data_path("rate-me-count"); FILE* f = fopen(p, "w"); free(p);
	if (f) { fprintf(f, "%d\n", ++rate_count); fclose(f); }
	phone_log("rate-me dialog shown");
	if (!strcmp(S("rateMe", ""), "rate")) send_message("ApplicationController", "RespondToMessage", "GiveRatingCoins");
}

/* Game Center: supported and signed in; friends from the optional gcFriends setting. */
static char gc_ids[MAXF][64], gc_names[MAXF][64];
static int gc_count, gc_auth, gc_boards, gc_achs;

/* The phone's game-network account is signed in. */
void gc_boot(void) { gc_count = split_pairs(S("gcFriends", ""), gc_ids, gc_names, MAXF); gc_auth = 1; }

API void GCLib_Init(void) { gc_boot(); gc_boards = gc_achs = 0; }
API void GCLib_Shutdown(void) {}
API int GCLib_CheckSupported(void) { return 1; }
API int GCLib_GetAuthenticationResult(void) { return gc_auth ? 1 : 4; }   /* SUCCESS / NOTAUTHENTICATED */
API void GCLib_AuthenticateUser(void) { gc_auth = 1; }
API int GCLib_IsAuthenticated(void) { return gc_auth; }
API char* GCLib_GetLocalPlayerPlayerID(void) { return gc_auth ? ret(S("gcId", "G:1000000001")) : NULL; }
API int GCLib_IsLocalPlayerLoaded(void) { return gc_auth; }
API char* GCLib_GetLocalPlayerAlias(void) { return gc_auth ? ret(S("gcAlias", "Player")) : NULL; }
API void GCLib_SubmitScore(int score, int board) { phone_log("game center score %d submitted to board %d", score, board); }
API int GCLib_GetNumRequestedLeaderboardItems(void) { return 0; }
API int GCLib_AddLeaderboardDefinition(const char* id) { if (gc_boards == 8) return 0; gc_boards++; return 1; }
API int GCLib_AddAchievementDefinition(const char* id) { if (gc_achs == 64) return 0; gc_achs++; return 1; }
API void GCLib_SubmitAchievement(int i, float progress) { phone_log("game center achievement %d submitted at %.0f%%", i, progress); }
API int GCLib_GetFriendCount(void) { return gc_auth ? gc_count : 0; }
API char* GCLib_GetFriendAlias(int i) { return i >= 0 && i < gc_count ? ret(gc_names[i]) : NULL; }
API char* GCLib_GetFriendPlayerID(int i) { return i >= 0 && i < gc_count ? ret(gc_ids[i]) : NULL; }
API int GCLib_IsAllPlayerDataLoaded(void) { return gc_auth; }
API void GCLib_ShowLeaderboard(int board) { phone_log("game center board %d shown", board); }

/* Push notifications: the `push` setting lists the custom values "v1;v2"; an alert shown is answered "View" (1). */
static char pn_vals[64][128];
static int pn_count, pn_seen[64], pn_badge, pn_alert = -1;

void pns_boot(void)
{
	const char* p = S("push", "");
	pn_count = 0;
	while (*p && pn_count < 64) {
		const char* end = strchr(p, ';'); if (!end) end = p + strlen(p);
		if (end > p) { snprintf(pn_vals[pn_count], 128, "%.*s", (int)(end - p), p); pn_seen[pn_count++] = 0; }
		p = *end ? end + 1 : end;
	}
	pn_badge = pn_count; pn_alert = -1;
}

static int pn_ok(int i) { return i >= 0 && i < pn_count; }
API int PN_GetPushNotificationCount(void) { return pn_count; }
API char* PN_GetNotificationCustomVal(int i) { return pn_ok(i) ? ret(pn_vals[i]) : NULL; }
API int PN_GetNotificationBeenSeen(int i) { return pn_ok(i) ? pn_seen[i] : 0; }
API void PN_SetNotificationBeenSeen(int i, int seen) { if (pn_ok(i)) pn_seen[i] = seen != 0; }
API void PN_ClearNotification(int i)
{
	if (!pn_ok(i)) return;
	memmove(pn_vals[i], pn_vals[i + 1], sizeof pn_vals[0] * (pn_count - i - 1));
	memmove(pn_seen + i, pn_seen + i + 1, sizeof pn_seen[0] * (pn_count - i - 1));
	pn_count--;
	if (pn_badge > 0) pn_badge--;
}
API int PN_GetBadgeNumber(void) { return pn_badge; }
API int PN_AlertOpen(void) { return 0; }
API int PN_GetAlertResult(void) { return pn_alert; }
API void PN_AcknowledgeAlertResult(void) { pn_alert = -1; }
API void PN_ShowAlert(int i) { if (pn_ok(i)) { phone_log("push alert %s", pn_vals[i]); pn_alert = 1; } }
