/* Phone stand-in: Facebook and maker services (SocialLib), Game Center (GCLib) and push notifications (PNS). */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include "phone.h"

#define MAXF 256
static char fb_ids[MAXF][64], fb_names[MAXF][64];
static int fb_count, fb_logged_in, fb_details, fb_friends, fb_published, rate_count;
static unsigned char fb_pic[MAXF];

void social_boot(int phone)
{
	if (phone) rate_count = 0;
	fb_count = split_pairs(S("fbFriends", ""), fb_ids, fb_names, MAXF);
	fb_logged_in = fb_details = fb_friends = fb_published = 0;
	memset(fb_pic, 0, sizeof fb_pic);
}

static int fb_ok(int i) { return fb_friends && i >= 0 && i < fb_count; }

API void SL_Init(void) {}
API void SL_Shutdown(void) {}
API int SL_GetNewCrossSellCount(void) { return 0; }
API void SL_LaunchCrossSell(void) { phone_log("cross-sell opened"); }
API int SL_CanLaunchCrossSell(void) { return 1; }
API int SL_GrabbingCrossSellData(void) { return 0; }
API void SL_AcknowledgeCrossSell(void) {}
API int SL_HaveMajorNews(void) { return 0; }
API int SL_HaveMinorNews(void) { return 0; }
API void SL_LaunchNews(void) { phone_log("news opened"); }
API int SL_CanLaunchNews(void) { return 0; }
API int SL_GrabbingNews(void) { return 0; }
API void SL_AcknowledgeNews(void) {}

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
API char* SL_GetFacebookID(void) { return fb_details ? ret("100000000000001") : NULL; }
API char* SL_GetFacebookEmail(void) { return fb_details ? ret(S("fbEmail", "pat@mail.example")) : NULL; }
API void SL_LoginToFacebook(void) { fb_logged_in = 1; phone_log("facebook login"); }
API void SL_LogoutOfFacebook(void) { social_boot(0); phone_log("facebook logout"); }
API void SL_PostToFacebook(const char* title, const char* url, const char* caption, const char* desc, const char* img, const char* imgLink)
{ if (fb_logged_in) { fb_published = 1; phone_log("facebook post %s", title ? title : ""); } }
API void SL_PublishImageToFacebook(const char* file)
{ if (fb_logged_in) { fb_published = 1; phone_log("facebook image %s", file ? file : ""); } }
API char* SL_GetLastPublishedImageFacebookLink(void) { return ret(""); }
API int SL_IsPublishingImageToFacebook(void) { return 0; }
API int SL_DidPublishToFacebook(void) { return fb_published; }
API void SL_PostToUsersFacebook(const char* user, const char* msg, const char* name, const char* link, const char* pic, const char* cap, const char* actLink)
{ if (fb_logged_in) { fb_published = 1; phone_log("facebook wall %s %s", user ? user : "", msg ? msg : ""); } }
API int SL_IsLoggingIntoFacebook(void) { return 0; }
API void SL_ClearLoggingIntoFacebook(void) {}
API int SL_IsLoggedIntoFacebook(void) { return fb_logged_in; }
API int SL_GetRankMeDialogShowCount(void) { return rate_count; }
API void SL_ResetRankMeDialogShowCount(void) { rate_count = 0; }
API void SL_ShowRankMeDialog(void) { rate_count++; phone_log("rate-me dialog shown"); }

/* Game Center: supported and signed in; friends from the optional gcFriends setting. */
static char gc_ids[MAXF][64], gc_names[MAXF][64], gc_ach[64][128];
static float gc_prog[64];
static int gc_count, gc_auth, gc_boards, gc_achs, gc_best[8], gc_submit, gc_ach_result, gc_reset_result, gc_lb_result, gc_items, gc_item_board;

/* The phone's game-network account is signed in. */
void gc_boot(void) { gc_count = split_pairs(S("gcFriends", ""), gc_ids, gc_names, MAXF); gc_auth = 1; }

API void GCLib_Init(void) { gc_boot(); gc_boards = gc_achs = 0; memset(gc_best, 0, sizeof gc_best); memset(gc_prog, 0, sizeof gc_prog); }
API void GCLib_Shutdown(void) {}
API int GCLib_CheckSupported(void) { return 1; }
API int GCLib_GetAuthenticationResult(void) { return gc_auth ? 1 : 4; }   /* SUCCESS / NOTAUTHENTICATED */
API void GCLib_AuthenticateUser(void) { gc_auth = 1; }
API int GCLib_IsAuthenticated(void) { return gc_auth; }
API char* GCLib_GetLocalPlayerPlayerID(void) { return gc_auth ? ret("G:1000000001") : NULL; }
API int GCLib_IsLocalPlayerLoaded(void) { return gc_auth; }
API char* GCLib_GetLocalPlayerAlias(void) { return gc_auth ? ret(S("gcAlias", "Player")) : NULL; }
API int GCLib_GetLocalPlayerUnderAge(void) { return 0; }
API void GCLib_SubmitScore(int score, int board)
{
	gc_submit = 1;
	if (board >= 0 && board < 8 && score > gc_best[board]) gc_best[board] = score;
}
API int GCLib_GetSubmitScoreResult(void) { return gc_submit; }
API void GCLib_AcknowledgeSubmitScoreResult(void) { gc_submit = 0; }
/* The local player is the only one on the boards. */
API void GCLib_RequestLeaderboardItems(int board, int from, int count, int time, int players)
{
	gc_item_board = board >= 0 && board < 8 ? board : 0;
	gc_items = from <= 1 && count > 0 && gc_best[gc_item_board] > 0;
	gc_lb_result = 1;
}
API void GCLib_FreeRequestedLeaderboardItems(void) { gc_items = 0; }
API int GCLib_GetNumRequestedLeaderboardItems(void) { return gc_items; }
API int GCLib_GetLeaderboardItemScore(int i) { return gc_best[gc_item_board]; }
API int GCLib_GetLeaderboardItemRank(int i) { return 1; }
API char* GCLib_GetLeaderboardItemFormattedScore(int i) { char b[16]; sprintf(b, "%d", gc_best[gc_item_board]); return ret(b); }
API char* GCLib_GetLeaderboardItemPlayerID(int i) { return GCLib_GetLocalPlayerPlayerID(); }
API char* GCLib_GetLeaderboardItemPlayerAlias(int i) { return GCLib_GetLocalPlayerAlias(); }
API int GCLib_GetLeaderboardItemLocalPlayerScore(void) { return gc_best[gc_item_board]; }
API int GCLib_GetLeaderboardItemLocalPlayerRank(void) { return gc_best[gc_item_board] > 0; }
API char* GCLib_GetLeaderboardItemLocalPlayerFormattedScore(void) { return GCLib_GetLeaderboardItemFormattedScore(0); }
API int GCLib_GetRequestLeaderboardItemsResult(void) { return gc_lb_result; }
API void GCLib_AcknowledgeRequestLeaderboardResult(void) { gc_lb_result = 0; }
API int GCLib_AddLeaderboardDefinition(const char* id) { if (gc_boards == 8) return 0; gc_boards++; return 1; }
API int GCLib_GetLeaderboardDefinitionCount(void) { return gc_boards; }
API int GCLib_AddAchievementDefinition(const char* id)
{
	if (gc_achs == 64) return 0;
	snprintf(gc_ach[gc_achs++], 128, "%s", id ? id : "");
	return 1;
}
API int GCLib_GetAchievementDefinitionCount(void) { return gc_achs; }
API void GCLib_SubmitAchievement(int i, float progress)
{
	gc_ach_result = i >= 0 && i < gc_achs ? 1 : 0;
	if (gc_ach_result && progress > gc_prog[i]) gc_prog[i] = progress;
}
API char* GCLib_GetAchievementIdentifier(int i) { return i >= 0 && i < gc_achs ? ret(gc_ach[i]) : NULL; }
API int GCLib_GetAchievementHidden(int i) { return 0; }
API float GCLib_GetAchievementProgress(int i) { return i >= 0 && i < gc_achs ? gc_prog[i] : 0; }
API void GCLib_ResetAllAchievements(void) { memset(gc_prog, 0, sizeof gc_prog); gc_reset_result = 1; }
API int GCLib_GetSubmitAchievementResult(void) { return gc_ach_result; }
API void GCLib_AcknowledgeSubmitAchievementResult(void) { gc_ach_result = 0; }
API int GCLib_GetResetAllAchievementsResult(void) { return gc_reset_result; }
API void GCLib_AcknowledgeResetAllAchievementsResult(void) { gc_reset_result = 0; }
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
API char* PN_GetNotificationAlert(int i) { return pn_ok(i) ? ret(pn_vals[i]) : NULL; }
API char* PN_GetNotificationBadge(int i) { char b[16]; sprintf(b, "%d", pn_badge); return pn_ok(i) ? ret(b) : NULL; }
API char* PN_GetNotificationSound(int i) { return pn_ok(i) ? ret("default") : NULL; }
API char* PN_GetNotificationCustomVal(int i) { return pn_ok(i) ? ret(pn_vals[i]) : NULL; }
API char* PN_GetNotificationViewText(int i) { return pn_ok(i) ? ret("View") : NULL; }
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
API int PN_AlertsEnabled(void) { return 1; }
API int PN_SoundsEnabled(void) { return 1; }
API int PN_BadgesEnabled(void) { return 1; }
API void PN_SetBadgeNumber(int n) { pn_badge = n; }
API int PN_GetBadgeNumber(void) { return pn_badge; }
API int PN_AlertOpen(void) { return 0; }
API int PN_GetAlertResult(void) { return pn_alert; }
API void PN_AcknowledgeAlertResult(void) { pn_alert = -1; }
API void PN_ShowAlert(int i) { if (pn_ok(i)) { phone_log("push alert %s", pn_vals[i]); pn_alert = 1; } }
