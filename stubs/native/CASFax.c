/* Stand-in for CASFax.dll, the fax driver's SDK, under Mono on Linux: the functions the setup
   tool imports (FaxConnectorForExchangeUMConfig/src/CASFAX.cs).
   - sdkOpen/sdkClose hand out and take back instance numbers (never 0).
   - sdkProcessXML takes and returns BSTRs (4-byte byte length, UTF-16LE, 2-byte 0). The request
     is <ROOT><COMMAND/>...</ROOT>:
       READ_CONFIG_SETTINGS  returns the driver settings document this stand-in keeps;
       WRITE_CONFIG_SETTINGS keeps the request without its command element as the new settings
                             and replies <TAGLIST><STATUS_NUM>0</STATUS_NUM><STATUS>..</STATUS></TAGLIST>;
       anything else gets a non-zero STATUS_NUM.
     The settings live in CASFax.settings.xml beside this library, so later starts see them;
     with no file the driver has no settings (<TAGLIST/>).
   - parse_product_key and convert_tiff are the product's licence and expiry checks: this
     stand-in refuses every key (returns false) and fills in nothing. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

#define MAX_INSTANCES 64
static int open_instances[MAX_INSTANCES + 1];

uint32_t sdkOpen(uint32_t mode, const char *dbg_file, uint32_t dbg_size)
{
    for (uint32_t i = 1; i <= MAX_INSTANCES; i++) {
        if (!open_instances[i]) {
            open_instances[i] = 1;
            return i;
        }
    }
    return 0;
}

void sdkClose(uint32_t inst)
{
    if (inst >= 1 && inst <= MAX_INSTANCES)
        open_instances[inst] = 0;
}

static int settings_path(char *buf, size_t size)
{
    Dl_info info;
    if (!dladdr((void *)sdkOpen, &info) || !info.dli_fname)
        return 0;
    const char *slash = strrchr(info.dli_fname, '/');
    size_t dir_len = slash ? (size_t)(slash - info.dli_fname) : 1;
    snprintf(buf, size, "%.*s/CASFax.settings.xml", (int)dir_len, slash ? info.dli_fname : ".");
    return 1;
}

static char *read_settings(void)
{
    char path[4096];
    char *text = NULL;
    if (settings_path(path, sizeof path)) {
        FILE *f = fopen(path, "rb");
        if (f) {
            fseek(f, 0, SEEK_END);
            long n = ftell(f);
            fseek(f, 0, SEEK_SET);
            text = malloc(n + 1);
            n = (long)fread(text, 1, n, f);
            text[n] = 0;
            fclose(f);
        }
    }
    return text ? text : strdup("<TAGLIST/>");
}

/* 0 on success, else an errno value */
static int write_settings(const char *text)
{
    char path[4096], tmp[4200];
    if (!settings_path(path, sizeof path))
        return ENOENT;
    snprintf(tmp, sizeof tmp, "%s.%d.tmp", path, (int)getpid());
    FILE *f = fopen(tmp, "wb");
    if (!f)
        return errno;
    size_t n = strlen(text);
    if (fwrite(text, 1, n, f) != n || fclose(f) != 0) {
        int e = errno;
        remove(tmp);
        return e ? e : EIO;
    }
    if (rename(tmp, path) != 0) {
        int e = errno;
        remove(tmp);
        return e;
    }
    return 0;
}

/* UTF-16LE (n units) -> malloc'ed UTF-8 */
static char *utf16_to_utf8(const uint16_t *s, size_t n)
{
    char *out = malloc(n * 3 + 1), *p = out;
    for (size_t i = 0; i < n; i++) {
        uint32_t c = s[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < n && s[i + 1] >= 0xDC00 && s[i + 1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (s[++i] - 0xDC00);
        if (c < 0x80) *p++ = (char)c;
        else if (c < 0x800) { *p++ = 0xC0 | (c >> 6); *p++ = 0x80 | (c & 0x3F); }
        else if (c < 0x10000) { *p++ = 0xE0 | (c >> 12); *p++ = 0x80 | ((c >> 6) & 0x3F); *p++ = 0x80 | (c & 0x3F); }
        else { *p++ = 0xF0 | (c >> 18); *p++ = 0x80 | ((c >> 12) & 0x3F); *p++ = 0x80 | ((c >> 6) & 0x3F); *p++ = 0x80 | (c & 0x3F); }
    }
    *p = 0;
    return out;
}

/* UTF-8 -> BSTR as Mono's Marshal.PtrToStringBSTR / FreeBSTR expect */
static uint16_t *utf8_to_bstr(const char *s)
{
    size_t n = strlen(s);
    uint32_t *block = malloc(4 + n * 2 + 2);
    uint16_t *out = (uint16_t *)(block + 1), *p = out;
    const unsigned char *u = (const unsigned char *)s;
    while (*u) {
        uint32_t c = *u++;
        if (c >= 0xF0) { c = ((c & 0x07) << 18) | ((u[0] & 0x3F) << 12) | ((u[1] & 0x3F) << 6) | (u[2] & 0x3F); u += 3; }
        else if (c >= 0xE0) { c = ((c & 0x0F) << 12) | ((u[0] & 0x3F) << 6) | (u[1] & 0x3F); u += 2; }
        else if (c >= 0xC0) { c = ((c & 0x1F) << 6) | (u[0] & 0x3F); u += 1; }
        if (c >= 0x10000) { c -= 0x10000; *p++ = 0xD800 + (c >> 10); *p++ = 0xDC00 + (c & 0x3FF); }
        else *p++ = (uint16_t)c;
    }
    *p = 0;
    block[0] = (uint32_t)((p - out) * 2);
    return out;
}

static uint16_t *status_reply(int num, const char *text, const char *arg)
{
    char buf[1024];
    snprintf(buf, sizeof buf, "<TAGLIST><STATUS_NUM>%d</STATUS_NUM><STATUS>%s%s</STATUS></TAGLIST>", num, text, arg ? arg : "");
    return utf8_to_bstr(buf);
}

/* skips white space, <?...?> and <!--...--> */
static const char *skip_misc(const char *p)
{
    for (;;) {
        while (*p == ' ' || *p == '\t' || *p == '\r' || *p == '\n') p++;
        if (!strncmp(p, "<?", 2)) { const char *e = strstr(p, "?>"); if (!e) return p + strlen(p); p = e + 2; }
        else if (!strncmp(p, "<!--", 4)) { const char *e = strstr(p, "-->"); if (!e) return p + strlen(p); p = e + 3; }
        else return p;
    }
}

/* p at '<' of a start tag: returns just past its '>' (quotes honoured), sets *empty for "/>" */
static const char *end_of_start_tag(const char *p, int *empty)
{
    char q = 0;
    for (p++; *p; p++) {
        if (q) { if (*p == q) q = 0; }
        else if (*p == '"' || *p == '\'') q = *p;
        else if (*p == '>') { *empty = (p[-1] == '/'); return p + 1; }
    }
    return NULL;
}

static size_t name_len(const char *p)
{
    size_t n = 0;
    while (p[n] && !strchr(" \t\r\n/>", p[n])) n++;
    return n;
}

uint16_t *sdkProcessXML(uint32_t inst, const uint16_t *xml_cmd)
{
    if (inst < 1 || inst > MAX_INSTANCES || !open_instances[inst])
        return status_reply(6, "Invalid driver instance", NULL);
    if (!xml_cmd)
        return status_reply(1, "Empty request", NULL);
    char *req = utf16_to_utf8(xml_cmd, ((const uint32_t *)xml_cmd)[-1] / 2);
    uint16_t *reply;
    int empty = 0;
    const char *root = skip_misc(req), *body, *cmd, *cmd_end;
    if (*root != '<' || !(body = end_of_start_tag(root, &empty)) || empty
        || *(cmd = skip_misc(body)) != '<' || cmd[1] == '/' || !(cmd_end = end_of_start_tag(cmd, &empty))) {
        reply = status_reply(1, "No command in the request", NULL);
        free(req);
        return reply;
    }
    char name[256];
    size_t nl = name_len(cmd + 1);
    snprintf(name, sizeof name, "%.*s", (int)(nl < 255 ? nl : 255), cmd + 1);
    if (!empty) {
        char close_tag[300];
        snprintf(close_tag, sizeof close_tag, "</%s>", name);
        const char *c = strstr(cmd_end, close_tag);
        cmd_end = c ? c + strlen(close_tag) : NULL;
    }
    if (!strcmp(name, "READ_CONFIG_SETTINGS")) {
        char *settings = read_settings();
        reply = utf8_to_bstr(settings);
        free(settings);
    } else if (!strcmp(name, "WRITE_CONFIG_SETTINGS") && cmd_end) {
        size_t head = (size_t)(cmd - req);
        char *doc = malloc(strlen(req) + 1);
        memcpy(doc, req, head);
        strcpy(doc + head, cmd_end);
        int e = write_settings(doc);
        free(doc);
        reply = e ? status_reply(e, "Unable to save the configuration settings: ", strerror(e))
                  : status_reply(0, "The configuration settings were saved.", NULL);
    } else {
        reply = status_reply(1, "Unknown command: ", name);
    }
    free(req);
    return reply;
}

/* Licence check: every key is refused. */
int parse_product_key(const char *product_key, char *info_txt)
{
    return 0;
}

/* Expiry check: every key is refused. */
int convert_tiff(char *s0, uint32_t *u0, uint32_t u1)
{
    return 0;
}
