/* Stand-in for the Windows HID calls the library makes (hid.dll, setupapi.dll and the file calls of
 * Kernel32.dll), built as libhid.so, libsetupapi.so and libKernel32.so. Devices and their reports
 * come from the device stand-in (stubs/DeviceStub) over the unix socket $DEVICE_STUB_DIR/hid.sock
 * (default /tmp/devicestub/hid.sock):
 *   request  [op][path NUL][u16 length][bytes]      reply [status][u16 length][bytes]
 *   op 'L' lists the device paths (one a line), 'A' gives a path's attributes and caps (HIDD_ATTRIBUTES
 *   then usage, usage page and the input, output and feature report lengths), 'T' one of its strings
 *   (0 serial, 1 manufacturer, 2 product), 'I' get input report, 'G' get feature, 'F' set feature,
 *   'S' set output report, 'W' an output report (WriteFile), 'O' opens the input report stream:
 *   after it, ReadFile takes [u16 length][report] frames off that connection. A handle is that
 *   connection's fd. */
#include <errno.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>
#include <sys/socket.h>
#include <sys/time.h>
#include <sys/un.h>

typedef int BOOL;
#define INVALID_HANDLE ((intptr_t)-1)

static const char *sock_path(void)
{
    static char p[512];
    const char *d = getenv("DEVICE_STUB_DIR");
    snprintf(p, sizeof p, "%s/hid.sock", d ? d : "/tmp/devicestub");
    return p;
}

static int connect_stub(void)
{
    int fd = socket(AF_UNIX, SOCK_STREAM, 0);
    struct sockaddr_un a;
    memset(&a, 0, sizeof a);
    a.sun_family = AF_UNIX;
    strncpy(a.sun_path, sock_path(), sizeof a.sun_path - 1);
    int r;
    /* The Mono runtime's signals (garbage collection) can interrupt these calls. */
    while (fd >= 0 && (r = connect(fd, (struct sockaddr *)&a, sizeof a)) != 0 && errno == EINTR) ;
    if (fd < 0 || r != 0) {
        if (fd >= 0) close(fd);
        return -1;
    }
    return fd;
}

static int full(int fd, void *b, size_t n, int rd)
{
    size_t done = 0;
    while (done < n) {
        ssize_t r = rd ? read(fd, (char *)b + done, n - done) : write(fd, (const char *)b + done, n - done);
        if (r < 0 && (errno == EINTR || (rd && (errno == EAGAIN || errno == EWOULDBLOCK)))) continue;
        if (r <= 0) return 0;
        done += r;
    }
    return 1;
}

static int send_req(int fd, char op, const char *path, const void *data, uint16_t len)
{
    if (!full(fd, &op, 1, 0) || !full(fd, (void *)path, strlen(path) + 1, 0)) return 0;
    if (!full(fd, &len, 2, 0)) return 0;
    return len == 0 || full(fd, (void *)data, len, 0);
}

/* One request on a connection of its own; the reply's bytes (up to cap) go to out. */
static int request(char op, const char *path, const void *data, uint16_t len, void *out, int cap, int *got)
{
    int fd = connect_stub();
    unsigned char status = 0;
    uint16_t n = 0;
    if (fd < 0) return 0;
    if (!send_req(fd, op, path, data, len) || !full(fd, &status, 1, 1) || !full(fd, &n, 2, 1)) { close(fd); return 0; }
    char *buf = malloc(n + 1);
    if (n && !full(fd, buf, n, 1)) { free(buf); close(fd); return 0; }
    buf[n] = 0;
    if (out) memcpy(out, buf, n < cap ? n : cap);
    if (got) *got = n;
    free(buf);
    close(fd);
    return status == 1;
}

/* handle -> device path */
static struct { int fd; char *path; } handles[256];

static const char *path_of(intptr_t h)
{
    for (int i = 0; i < 256; i++) if (handles[i].path && handles[i].fd == (int)h) return handles[i].path;
    return "";
}

/* kernel32 */
intptr_t CreateFile(const char *name, uint32_t access, uint32_t share, uint32_t sec, uint32_t disp, uint32_t flags, uint32_t templ)
{
    int fd = connect_stub();
    unsigned char status = 0;
    uint16_t n = 0;
    if (fd < 0) return INVALID_HANDLE;
    if (!send_req(fd, 'O', name, NULL, 0) || !full(fd, &status, 1, 1) || !full(fd, &n, 2, 1) || status != 1) { close(fd); return INVALID_HANDLE; }
    for (int i = 0; i < 256; i++) if (!handles[i].path) { handles[i].fd = fd; handles[i].path = strdup(name); break; }
    /* ReadFile waits at most this long, so a reading thread comes back to managed code now and then. */
    struct timeval tv = { 0, 250000 };
    setsockopt(fd, SOL_SOCKET, SO_RCVTIMEO, &tv, sizeof tv);
    return fd;
}

/* An input report, or none (TRUE, 0 bytes) when nothing came within the wait. */
BOOL ReadFile(intptr_t h, void *buf, int n, int *read_n, void *ovl)
{
    uint16_t len;
    ssize_t got;
    if (read_n) *read_n = 0;
    while ((got = read((int)h, &len, 1)) < 0 && errno == EINTR) ;
    if (got < 0 && (errno == EAGAIN || errno == EWOULDBLOCK)) return 1;
    if (got != 1 || !full((int)h, (char *)&len + 1, 1, 1)) return 0;
    char *r = malloc(len ? len : 1);
    if (len && !full((int)h, r, len, 1)) { free(r); return 0; }
    memset(buf, 0, n);
    memcpy(buf, r, len < n ? len : n);
    free(r);
    if (read_n) *read_n = len < n ? len : n;
    return 1;
}

BOOL WriteFile(intptr_t h, const void *buf, int n, int *written, void *ovl)
{
    if (!request('W', path_of(h), buf, (uint16_t)n, NULL, 0, NULL)) return 0;
    if (written) *written = n;
    return 1;
}

BOOL CancelIoEx(intptr_t h, void *ovl)
{
    return shutdown((int)h, SHUT_RDWR) == 0;
}

BOOL CloseHandle(intptr_t h)
{
    int found = 0;
    for (int i = 0; i < 256; i++)
        if (handles[i].path && handles[i].fd == (int)h) { free(handles[i].path); handles[i].path = NULL; found = 1; }
    /* Only handles CreateFile gave out: a NULL or stale handle must not close another file. */
    if (!found) return 0;
    shutdown((int)h, SHUT_RDWR);
    return close((int)h) == 0;
}

/* hid.dll */
typedef struct { uint16_t usage, usage_page, in_len, out_len, feature_len; } caps_t;
typedef struct { int32_t size; uint16_t vid, pid, version; } attributes_t;
typedef struct { attributes_t a; caps_t c; } info_t;

static int info(intptr_t h, info_t *i)
{
    memset(i, 0, sizeof *i);
    return request('A', path_of(h), NULL, 0, i, sizeof *i, NULL);
}

void HidD_GetHidGuid(unsigned char *guid)
{
    static const unsigned char g[16] = { 0xB2, 0x55, 0x1E, 0x4D, 0x6F, 0xF1, 0xCF, 0x11, 0x88, 0xCB, 0x00, 0x11, 0x11, 0x00, 0x00, 0x30 };
    memcpy(guid, g, 16);
}

BOOL HidD_GetAttributes(intptr_t h, attributes_t *a)
{
    info_t i;
    if (!info(h, &i)) return 0;
    *a = i.a;
    a->size = sizeof *a;
    return 1;
}

BOOL HidD_GetPreparsedData(intptr_t h, void **pp)
{
    info_t *i = malloc(sizeof *i);
    if (!info(h, i)) { free(i); *pp = NULL; return 0; }
    *pp = i;
    return 1;
}

BOOL HidD_FreePreparsedData(void *pp)
{
    free(pp);
    return 1;
}

uint32_t HidP_GetCaps(void *pp, uint16_t *caps)
{
    memset(caps, 0, 64);
    if (!pp) return 0xC0110001;
    info_t *i = pp;
    caps[0] = i->c.usage;
    caps[1] = i->c.usage_page;
    caps[2] = i->c.in_len;
    caps[3] = i->c.out_len;
    caps[4] = i->c.feature_len;
    return 0x00110000;
}

static BOOL string_of(intptr_t h, int field, uint16_t *buf, int len)
{
    char s[256];
    int got = 0;
    unsigned char f = (unsigned char)field;
    if (!request('T', path_of(h), &f, 1, s, sizeof s - 1, &got)) return 0;
    s[got < 255 ? got : 255] = 0;
    int n = 0;
    for (; s[n] && (n + 1) * 2 < len; n++) buf[n] = (unsigned char)s[n];
    buf[n] = 0;
    return 1;
}

BOOL HidD_GetSerialNumberString(intptr_t h, uint16_t *buf, int len) { return string_of(h, 0, buf, len); }
BOOL HidD_GetManufacturerString(intptr_t h, uint16_t *buf, int len) { return string_of(h, 1, buf, len); }
BOOL HidD_GetProductString(intptr_t h, uint16_t *buf, int len) { return string_of(h, 2, buf, len); }

BOOL HidD_GetInputReport(intptr_t h, void *buf, int len) { return request('I', path_of(h), buf, len, buf, len, NULL); }
BOOL HidD_GetFeature(intptr_t h, void *buf, int len) { return request('G', path_of(h), buf, len, buf, len, NULL); }
BOOL HidD_SetFeature(intptr_t h, void *buf, int len) { return request('F', path_of(h), buf, len, NULL, 0, NULL); }
BOOL HidD_SetOutputReport(intptr_t h, void *buf, int len) { return request('S', path_of(h), buf, len, NULL, 0, NULL); }

/* setupapi.dll */
typedef struct { int count; char **paths; } devlist_t;
typedef struct { int32_t cb_size; unsigned char guid[16]; int32_t flags; int32_t reserved; } if_data_t;

void *SetupDiGetClassDevs(void *guid, uint32_t enumerator, void *hwnd, uint32_t flags)
{
    char *text = malloc(65536);
    int got = 0;
    devlist_t *l = calloc(1, sizeof *l);
    if (request('L', "", NULL, 0, text, 65535, &got)) {
        text[got] = 0;
        for (char *line = strtok(text, "\n"); line; line = strtok(NULL, "\n")) {
            char *tab = strchr(line, '\t');
            if (tab) *tab = 0;
            l->paths = realloc(l->paths, sizeof(char *) * (l->count + 1));
            l->paths[l->count++] = strdup(line);
        }
    }
    free(text);
    return l;
}

BOOL SetupDiEnumDeviceInterfaces(devlist_t *l, void *devinfo, void *guid, uint32_t index, if_data_t *d)
{
    if (!l || (int)index >= l->count) return 0;
    d->reserved = (int32_t)index;
    d->flags = 1;
    return 1;
}

BOOL SetupDiGetDeviceInterfaceDetail(devlist_t *l, if_data_t *d, void *detail, int size, int *required, void *devinfo)
{
    if (!l || d->reserved >= l->count) return 0;
    const char *p = l->paths[d->reserved];
    int need = 4 + (int)strlen(p) + 1;
    if (required) *required = need;
    if (!detail || size < need) return 0;
    memcpy((char *)detail + 4, p, strlen(p) + 1);
    return 1;
}

BOOL SetupDiDestroyDeviceInfoList(devlist_t *l)
{
    if (!l) return 1;
    for (int i = 0; i < l->count; i++) free(l->paths[i]);
    free(l->paths);
    free(l);
    return 1;
}
