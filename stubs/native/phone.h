/* Phone stand-in: shared helpers of the native functions the game calls through DllImport("__Internal") / ("MacPlugin"). */
#ifndef PHONE_H
#define PHONE_H
#define API __attribute__((visibility("default")))
const char* S(const char* key, const char* def);          /* setting pushed by NS_SetSetting, else env TOWER_<KEY>, else def */
char* ret(const char* s);                                  /* malloc'ed copy: .NET frees returned strings with free() */
char* data_path(const char* name);                         /* malloc'ed <dataDir>/<name>, folder created */
void phone_log(const char* fmt, ...);                      /* appends a line to <dataDir>/phone.log */
int blank_png(unsigned char* out45, int w, int h);          /* a PNG with header only (45 bytes): blank image of w x h */
int write_blank_png(const char* path, int w, int h);
int split_pairs(const char* list, char ids[][64], char names[][64], int max); /* "id:name;id:name" */
void send_message(const char* obj, const char* method, const char* arg); /* to a game object by name; the engine delivers it next frame */
void sha1_hex(const char* s, char out[41]);
void social_boot(int phone); void gc_boot(void); void pns_boot(void); void sysinfo_boot(int phone);  /* phone: the whole phone boots */
#endif
