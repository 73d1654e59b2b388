/* Stand-in for the product's native message DLL (fbmsg.dll), which is not here. It serves the
 * messages of Resources/messages.xml beside this library (found with dladdr):
 *   <Messages><class_x00000000><x0000002A detailed="long text">brief text</x0000002A>...
 * a message is the element 'x' + 8 hex digits of its number under any 'class_x' + 8 hex digits
 * element; brief text = the element's text, detailed text = its 'detailed' attribute. The file is
 * read again on each call. Strings are returned as malloc'ed UTF-16 that the free functions
 * release. Returns 0 = found (CAPI_GET_REZ_SUCCESS / ORES_FOUND_REQUESTED_RESOURCE_MESSAGE_STR),
 * 1 = no such message, 2 = the message has no detailed text (detailed asked, no brief fallback).
 * Inserts are never expanded. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

#define MODE_DETAILED 0x2
#define MODE_BRIEF_IF_NO_DETAILED 0x4

typedef struct { uint16_t *brief_str; uint16_t *detailed_str; } MESSAGE_DLL_MSG;
typedef struct { uint16_t *class_name_str; uint16_t *msg_name_str; } MESSAGE_DLL_ENUM_NAMES;

/* A found message: pointers into the file text, lengths in bytes, still XML-escaped. */
typedef struct { const char *cls, *name, *brief, *detailed; int cls_len, brief_len, detailed_len; } FOUND;

static char *read_messages_file(void)
{
    Dl_info info;
    char path[4096];
    if (!dladdr((void *)read_messages_file, &info) || !info.dli_fname) return NULL;
    const char *slash = strrchr(info.dli_fname, '/');
    int dir_len = slash ? (int)(slash - info.dli_fname) : 1;
    snprintf(path, sizeof path, "%.*s/Resources/messages.xml", dir_len, slash ? info.dli_fname : ".");
    FILE *f = fopen(path, "rb");
    if (!f) return NULL;
    fseek(f, 0, SEEK_END);
    long n = ftell(f);
    fseek(f, 0, SEEK_SET);
    char *s = malloc(n + 1);
    if (s) { s[fread(s, 1, n, f)] = 0; }
    fclose(f);
    return s;
}

static int name_len(const char *p)
{
    int n = 0;
    while (p[n] && !strchr(" \t\r\n/>", p[n])) n++;
    return n;
}

static int is_msg_name(const char *p, int len, const char *prefix)
{
    int pl = strlen(prefix);
    return len == pl + 8 && strncmp(p, prefix, pl) == 0 && strspn(p + pl, "0123456789abcdefABCDEF") >= 8;
}

/* Walks the elements, tracking depth, and finds <xNNNNNNNN> at depth 3 under a class_x element. */
static int find_msg(const char *s, uint32_t number, FOUND *out)
{
    int depth = 0, in_class = 0;
    char want[16];
    snprintf(want, sizeof want, "x%08X", number);
    for (const char *p = strchr(s, '<'); p; p = strchr(p + 1, '<')) {
        if (!strncmp(p, "<!--", 4)) { p = strstr(p, "-->"); if (!p) break; continue; }
        if (p[1] == '?' || p[1] == '!') continue;
        if (p[1] == '/') { if (--depth == 1) in_class = 0; continue; }
        const char *name = p + 1;
        int len = name_len(name);
        const char *end = strchr(name, '>');
        if (!end) break;
        int empty = end[-1] == '/';
        if (!empty) depth++;
        if (depth == 2 && is_msg_name(name, len, "class_x")) { in_class = 1; out->cls = name; out->cls_len = len; }
        if (in_class && (depth == 3 || (empty && depth == 2)) && len == 9 && !strncasecmp(name, want, 9)) {
            out->name = name;
            out->detailed = NULL;
            const char *a = strstr(name, " detailed=");
            if (a && a < end) {
                char q = a[10];
                out->detailed = a + 11;
                const char *e = strchr(out->detailed, q);
                out->detailed_len = e ? (int)(e - out->detailed) : 0;
            }
            out->brief = empty ? end : end + 1;
            const char *e = empty ? end : strchr(end, '<');
            out->brief_len = e ? (int)(e - out->brief) : 0;
            return 1;
        }
        p = end;
    }
    return 0;
}

static void put_utf16(uint16_t **w, uint32_t c)
{
    if (c >= 0x10000) { c -= 0x10000; *(*w)++ = 0xD800 | (c >> 10); *(*w)++ = 0xDC00 | (c & 0x3FF); }
    else *(*w)++ = (uint16_t)c;
}

/* UTF-8 text with the XML entities (&lt; &gt; &amp; &quot; &apos; &#N; &#xN;) to UTF-16. */
static uint16_t *to_utf16(const char *s, int len)
{
    uint16_t *out = malloc((len + 1) * sizeof(uint16_t)), *w = out;
    const unsigned char *p = (const unsigned char *)s, *end = p + len;
    if (!out) return NULL;
    while (p < end) {
        uint32_t c = *p++;
        if (c == '&') {
            static const char *names[] = { "lt;", "gt;", "amp;", "quot;", "apos;" };
            static const char chars[] = "<>&\"'";
            int i;
            for (i = 0; i < 5; i++)
                if (!strncmp((const char *)p, names[i], strlen(names[i]))) { c = chars[i]; p += strlen(names[i]); break; }
            if (i == 5 && *p == '#') {
                char *e;
                c = (p[1] == 'x') ? strtoul((const char *)p + 2, &e, 16) : strtoul((const char *)p + 1, &e, 10);
                p = (const unsigned char *)e + (*e == ';');
            }
        } else if (c >= 0xC0) {
            int extra = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : 1;
            c &= 0x3F >> extra;
            while (extra-- && p < end) c = (c << 6) | (*p++ & 0x3F);
        }
        put_utf16(&w, c);
    }
    *w = 0;
    return out;
}

int get_msg(uint32_t msg_number, MESSAGE_DLL_MSG *msg, uint32_t mode)
{
    FOUND f;
    int ret = 1;
    char *s = read_messages_file();
    msg->brief_str = msg->detailed_str = NULL;
    if (s && find_msg(s, msg_number, &f)) {
        ret = 0;
        msg->brief_str = to_utf16(f.brief, f.brief_len);
        if (mode & MODE_DETAILED) {
            if (f.detailed) msg->detailed_str = to_utf16(f.detailed, f.detailed_len);
            else if (mode & MODE_BRIEF_IF_NO_DETAILED) msg->detailed_str = to_utf16(f.brief, f.brief_len);
            else ret = 2;
        }
    }
    free(s);
    return ret;
}

void free_msg(MESSAGE_DLL_MSG *msg)
{
    free(msg->brief_str);
    free(msg->detailed_str);
    msg->brief_str = msg->detailed_str = NULL;
}

int get_enum_names_for_msg_number(uint32_t msg_number, MESSAGE_DLL_ENUM_NAMES *enums)
{
    FOUND f;
    int ret = 1;
    char *s = read_messages_file();
    enums->class_name_str = enums->msg_name_str = NULL;
    if (s && find_msg(s, msg_number, &f)) {
        ret = 0;
        enums->class_name_str = to_utf16(f.cls, f.cls_len);
        enums->msg_name_str = to_utf16(f.name, 9);
    }
    free(s);
    return ret;
}

void free_enum_names_for_msg_number(MESSAGE_DLL_ENUM_NAMES *enums)
{
    free(enums->class_name_str);
    free(enums->msg_name_str);
    enums->class_name_str = enums->msg_name_str = NULL;
}
