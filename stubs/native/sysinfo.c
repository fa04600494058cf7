/* Phone stand-in: SysInfoLib (an iPhone 4 on the web; hosts from the `server` setting), CL mail, Metrics, MotLib, debug log. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include "phone.h"

static char* server_root(void)
{
	const char* s = S("server", "http://127.0.0.1:8642/");
	size_t n = strlen(s);
	char* r = malloc(n + 2);
	strcpy(r, s);
	if (!n || s[n - 1] != '/') strcat(r, "/");
	return r;
}

static const char* hardware_id(void) { return S("deviceId", "5f1c0e2a9b3d4c6e8a7f0b1d2c3e4f5a6b7c8d9e"); }

API char* SI_GetAppName(void) { return ret("TowerGame"); }
API char* SI_GetAppVersion(void) { return ret("1.0"); }
API int SI_GetPlatform(void) { return 8; }                      /* ESIPlat.SI_PLAT_IPHONE_4 */
API char* SI_GetHardwareTypeString(void) { return ret("iPhone3,1"); }
API int SI_DeviceIsMultitasking(void) { return 1; }
API char* SI_GetHardwareID(void) { return ret(hardware_id()); }
API char* SI_GetHardwareIDSHA1HashDigest(void) { char h[41]; sha1_hex(hardware_id(), h); return ret(h); }
API int SI_IsConnectedToWeb(void) { return 1; }
API char* SI_GetLeaderboardHostRoot(int sandbox) { return server_root(); }
API char* SI_GetAsynchHostRoot(int sandbox) { return server_root(); }
API int SI_AppIsHD(void) { return 0; }
API char* SI_GetAppPurchaseLink(void) { return ret("http://apps.example/tower"); }
API void SI_GoToAppPurchaseLink(void) { phone_log("store open http://apps.example/tower"); }

/* Screenshots: a request is taken when the game next polls it, as the device takes it at the end of the frame. */
static char* last_shot; static int shot_requested, shot_count;
static char* open_url;
static int mot_init;

/* The app's home is the data folder; like every app sandbox it holds a Documents folder. */
void sysinfo_boot(int phone)
{
	if (phone) {
		char* docs = data_path("Documents"); mkdir(docs, 0755); free(docs);
		free(last_shot); last_shot = NULL;
		shot_requested = mot_init = 0;
	}
	free(open_url); open_url = ret(S("openUrl", ""));
	if (!*open_url) { free(open_url); open_url = NULL; }
}

static void take_screenshot(void)
{
	char name[64]; snprintf(name, sizeof name, "Screenshot%d.png", ++shot_count);
	free(last_shot);
	last_shot = data_path(name);
	write_blank_png(last_shot, 640, 960);
}
API int SI_HaveLastScreenshot(void) { return last_shot != NULL; }
API char* SI_GetLastScreenshotFilename(void) { return ret(last_shot); }
API void SI_PutLastScreenshotInAlbum(void)
{
	if (!last_shot) return;
	char name[64]; snprintf(name, sizeof name, "Album/Photo%d.png", shot_count);
	char* album = data_path("Album"); mkdir(album, 0755); free(album);
	char* p = data_path(name); write_blank_png(p, 640, 960); phone_log("album %s", p); free(p);
}
API void SI_RequestScreenshot(void) { shot_requested = 1; }
API int SI_ScreenshotRequested(void) { if (!shot_requested) return 0; take_screenshot(); shot_requested = 0; return 1; }

API char* SI_GetOpenURLReq(void) { return ret(open_url); }
API int SI_HaveOpenURLReq(void) { return open_url != NULL; }
API void SI_AcknowledgeOpenURLReq(void) { free(open_url); open_url = NULL; }

/* Mail composer: the user saves the mail as a draft. */
API void CL_Init(void) {}
API void CL_Shutdown(void) {}
API int CL_IsComposeMailSupported(void) { return 1; }
API int CL_CanComposeMail(void) { return 1; }
API void CL_TriggerComposeMail(const char* to, const char* cc, const char* bcc, const char* subject, const char* body, int html, const char* file, const char* mime, const char* title)
{ phone_log("mail saved to=%s subject=%s attachment=%s", to ? to : "", subject ? subject : "", file ? file : ""); }

API void MP_LogEvent(const char* name, const char* params, int timed)
{ phone_log("metric %s [%s]%s", name ? name : "", params ? params : "", timed ? " timed" : ""); }
API void MP_EndTimedLogEvent(const char* name, const char* params)
{ phone_log("metric end %s [%s]", name ? name : "", params ? params : ""); }

API void Log(const char* s) { fprintf(stderr, "%s\n", s ? s : ""); }

/* Motion: the phone lies still, screen up; it reports the identity attitude once started. */
typedef struct { float m[16]; } Mat4;
API void MotLib_Init(void) { mot_init = 1; }
API int MotLib_IsFullMotionSupported(void) { return 1; }
API Mat4 MotLib_GetRotation(int i) { Mat4 r = { { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 } }; return r; }
API int MotLib_DataAvailable(void) { return mot_init; }

/* Trackpad ("MacPlugin"): nothing moves. */
API void Init(void) {}
API float GetSwipeInternal(void) { return 0; }
API float GetScrollVerticalInternal(void) { return 0; }
