/* Phone stand-in: settings (NS_SetSetting, pushed by EngineHost.Init), messages to the game, data folder, log, blank PNGs, SHA-1. */
#include <ctype.h>
#include <stdarg.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <unistd.h>
#include "phone.h"

static char* keys[64]; static char* vals[64]; static int nset;

char* ret(const char* s) { return s ? strdup(s) : NULL; }

const char* S(const char* key, const char* def)
{
	for (int i = 0; i < nset; i++) if (!strcmp(keys[i], key)) return vals[i];
	char env[96] = "TOWER_"; int n = 6;
	for (const char* p = key; *p && n < 90; p++) { if (isupper((unsigned char)*p) && p != key) env[n++] = '_'; env[n++] = toupper((unsigned char)*p); }
	env[n] = 0;
	const char* e = getenv(env);
	return e && *e ? e : def;
}

/* Setting a key boots the part of the phone it configures afresh; a data folder is a whole new phone.
   An empty key forgets every setting pushed before. */
API void NS_SetSetting(const char* key, const char* value)
{
	if (!key || !*key) { while (nset) { nset--; free(keys[nset]); free(vals[nset]); } return; }
	int i = 0;
	while (i < nset && strcmp(keys[i], key)) i++;
	if (i == nset) { if (nset == 64) return; keys[nset++] = strdup(key); } else free(vals[i]);
	vals[i] = strdup(value ? value : "");
	int all = !strcmp(key, "dataDir");
	if (all || !strncmp(key, "fb", 2)) social_boot(all);
	if (all || !strncmp(key, "gc", 2)) gc_boot();
	if (all || !strcmp(key, "push")) pns_boot();
	if (all || !strcmp(key, "openUrl")) sysinfo_boot(all);
}

static void (*message_handler)(const char*, const char*, const char*);
API void NS_SetMessageHandler(void (*fn)(const char*, const char*, const char*)) { message_handler = fn; }
void send_message(const char* obj, const char* method, const char* arg) { if (message_handler) message_handler(obj, method, arg); }

static void mkdirs(char* p)
{
	for (char* s = p + 1; *s; s++) if (*s == '/') { *s = 0; mkdir(p, 0755); *s = '/'; }
	mkdir(p, 0755);
}

char* data_path(const char* name)
{
	char cwd[1024] = ".", dflt[1100];
	if (!getcwd(cwd, sizeof cwd)) strcpy(cwd, ".");
	snprintf(dflt, sizeof dflt, "%s/.data", cwd);
	const char* dir = S("dataDir", dflt);
	char* d = strdup(dir); mkdirs(d); free(d);
	char* out = malloc(strlen(dir) + strlen(name) + 2);
	sprintf(out, "%s/%s", dir, name);
	return out;
}

void phone_log(const char* fmt, ...)
{
	char* path = data_path("phone.log");
	FILE* f = fopen(path, "a"); free(path);
	if (!f) return;
	va_list ap; va_start(ap, fmt); vfprintf(f, fmt, ap); va_end(ap);
	fputc('\n', f); fclose(f);
}

static uint32_t crc32(const unsigned char* b, size_t n)
{
	uint32_t c = 0xFFFFFFFFu;
	while (n--) { c ^= *b++; for (int k = 0; k < 8; k++) c = (c >> 1) ^ (0xEDB88320u & -(c & 1)); }
	return ~c;
}

static void be32(unsigned char* p, uint32_t v) { p[0] = v >> 24; p[1] = v >> 16; p[2] = v >> 8; p[3] = v; }

int blank_png(unsigned char* b, int w, int h)
{
	static const unsigned char head[16] = { 0x89, 'P', 'N', 'G', '\r', '\n', 0x1A, '\n', 0, 0, 0, 13, 'I', 'H', 'D', 'R' };
	memset(b, 0, 45); memcpy(b, head, 16);
	be32(b + 16, w); be32(b + 20, h); b[24] = 8; b[25] = 6;           /* 8-bit RGBA */
	be32(b + 29, crc32(b + 12, 17));
	memcpy(b + 37, "IEND", 4); be32(b + 41, crc32(b + 37, 4));
	return 45;
}

int write_blank_png(const char* path, int w, int h)
{
	unsigned char b[45];
	FILE* f = fopen(path, "wb");
	if (!f) return 0;
	fwrite(b, 1, blank_png(b, w, h), f); fclose(f);
	return 45;
}

int split_pairs(const char* list, char ids[][64], char names[][64], int max)
{
	int n = 0;
	for (const char* p = list; p && *p && n < max; ) {
		const char* end = strchr(p, ';'); if (!end) end = p + strlen(p);
		const char* colon = NULL;   /* the last colon: game-network ids hold one themselves */
		for (const char* c = p; c < end; c++) if (*c == ':') colon = c;
		if (colon) {
			snprintf(ids[n], 64, "%.*s", (int)(colon - p), p);
			snprintf(names[n], 64, "%.*s", (int)(end - colon - 1), colon + 1);
			n++;
		}
		p = *end ? end + 1 : end;
	}
	return n;
}

#define ROL(x, n) (((x) << (n)) | ((x) >> (32 - (n))))
void sha1_hex(const char* s, char out[41])
{
	uint32_t h[5] = { 0x67452301, 0xEFCDAB89, 0x98BADCFE, 0x10325476, 0xC3D2E1F0 };
	size_t len = strlen(s), total = ((len + 8) / 64 + 1) * 64;
	unsigned char* m = calloc(total, 1);
	memcpy(m, s, len); m[len] = 0x80;
	for (int i = 0; i < 8; i++) m[total - 1 - i] = (unsigned char)((uint64_t)len * 8 >> (8 * i));
	for (size_t off = 0; off < total; off += 64) {
		uint32_t w[80], a = h[0], b = h[1], c = h[2], d = h[3], e = h[4];
		for (int i = 0; i < 16; i++) w[i] = (uint32_t)m[off + 4 * i] << 24 | m[off + 4 * i + 1] << 16 | m[off + 4 * i + 2] << 8 | m[off + 4 * i + 3];
		for (int i = 16; i < 80; i++) w[i] = ROL(w[i - 3] ^ w[i - 8] ^ w[i - 14] ^ w[i - 16], 1);
		for (int i = 0; i < 80; i++) {
			uint32_t f = i < 20 ? (b & c) | (~b & d) : i < 40 ? b ^ c ^ d : i < 60 ? (b & c) | (b & d) | (c & d) : b ^ c ^ d;
			uint32_t k = i < 20 ? 0x5A827999 : i < 40 ? 0x6ED9EBA1 : i < 60 ? 0x8F1BBCDC : 0xCA62C1D6;
			uint32_t t = ROL(a, 5) + f + e + k + w[i];
			e = d; d = c; c = ROL(b, 30); b = a; a = t;
		}
		h[0] += a; h[1] += b; h[2] += c; h[3] += d; h[4] += e;
	}
	free(m);
	for (int i = 0; i < 5; i++) sprintf(out + 8 * i, "%08x", h[i]);
}
