/*
 * Stand-in for HeadsetDll.dll (002 BarracudaXCFU's DeviceInterface): the Avnera dongle and
 * headset, kept as folders of a plain USB "bus" so the program's DeviceListener sees them come
 * and go. The bus is the folder named by USB_DEVICES_DIR; plug.sh there puts a device on it.
 *
 * <bus>/<role>/ (role: dongle or headset) holds
 *   ids                  "VID PID BLVID BLPID" (hex): application and bootloader ids
 *   idVendor, idProduct  the ids it shows now (application or bootloader mode)
 *   flash                the serial memory; the firmware version is the text at offset 0
 *   cxver                (dongle) CX chip version, decimal; UpgradeFirmware sets it
 *   sysid, paired        its own system device id and the id of the device it is paired with
 *   state                link state (MacCtxtState: 1 active, 2 pair, 3 search, 4 standby)
 * Entering the bootloader and a reset re-enumerate: the folder leaves the bus for a moment and
 * comes back with the other ids (meanwhile it waits in <bus>.away-<role>).
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>
#include <pthread.h>
#include <sys/stat.h>

#define MAXH 64
static char handles[MAXH][512];   /* folder of each open handle, "" when free */
static volatile int cxprogress;

static const char *bus(void) { const char *d = getenv("USB_DEVICES_DIR"); return d ? d : "/tmp/usbbus"; }

static int readfile(const char *dir, const char *name, char *buf, int len)
{
    char p[600]; snprintf(p, sizeof p, "%s/%s", dir, name);
    FILE *f = fopen(p, "rb"); if (!f) return -1;
    int n = fread(buf, 1, len - 1, f); fclose(f); buf[n < 0 ? 0 : n] = 0; return n;
}
static void writefile(const char *dir, const char *name, const char *text)
{
    char p[600], t[610]; snprintf(p, sizeof p, "%s/%s", dir, name); snprintf(t, sizeof t, "%s.new", p);
    FILE *f = fopen(t, "wb"); if (!f) return; fputs(text, f); fclose(f); rename(t, p);
}
static unsigned readhex(const char *dir, const char *name)
{
    char b[32]; return readfile(dir, name, b, sizeof b) < 0 ? 0xFFFFFFFF : (unsigned)strtoul(b, 0, 16);
}
static long readnum(const char *dir, const char *name, long def)
{
    char b[32]; return readfile(dir, name, b, sizeof b) < 0 ? def : strtol(b, 0, 0);
}
static void writenum(const char *dir, const char *name, unsigned long long v)
{
    char b[32]; snprintf(b, sizeof b, "%llu", v); writefile(dir, name, b);
}
static int role_is(const char *dir, const char *role)
{
    const char *s = strrchr(dir, '/'); return s && strcmp(s + 1, role) == 0;
}
/* Finds the device folder that shows vid/pid now. */
static int finddev(unsigned vid, unsigned pid, char *out)
{
    static const char *roles[] = { "dongle", "headset", "cx", "awdongle", 0 };
    for (int i = 0; roles[i]; i++) {
        char d[512]; snprintf(d, sizeof d, "%s/%s", bus(), roles[i]);
        if (readhex(d, "idVendor") == vid && readhex(d, "idProduct") == pid) { if (out) strcpy(out, d); return 1; }
    }
    return 0;
}
static const char *dev(void *h)
{
    long i = (long)h - 1;
    if (i < 0 || i >= MAXH || !handles[i][0]) return 0;
    struct stat st; return stat(handles[i], &st) == 0 ? handles[i] : 0;
}
static int inbl(const char *d)
{
    unsigned v, p, bv, bp; char b[64];
    if (readfile(d, "ids", b, sizeof b) < 0 || sscanf(b, "%x %x %x %x", &v, &p, &bv, &bp) != 4) return 0;
    return readhex(d, "idVendor") == bv && readhex(d, "idProduct") == bp;
}

struct reenum { char dir[512]; int bl; };
static void *reenum_run(void *arg)
{
    struct reenum *r = arg; char away[600], b[64]; unsigned v, p, bv, bp;
    snprintf(away, sizeof away, "%s.away-%s", bus(), strrchr(r->dir, '/') + 1);
    if (rename(r->dir, away) == 0) {
        usleep(700000);
        if (readfile(away, "ids", b, sizeof b) > 0 && sscanf(b, "%x %x %x %x", &v, &p, &bv, &bp) == 4) {
            char t[16]; snprintf(t, sizeof t, "%04X", r->bl ? bv : v); writefile(away, "idVendor", t);
            snprintf(t, sizeof t, "%04X", r->bl ? bp : p); writefile(away, "idProduct", t);
        }
        rename(away, r->dir);
    }
    free(r); return 0;
}
/* The device drops off the bus and comes back in application or bootloader mode. */
static void reenumerate(const char *d, int bl)
{
    struct reenum *r = malloc(sizeof *r); pthread_t t;
    strcpy(r->dir, d); r->bl = bl;
    pthread_create(&t, 0, reenum_run, r); pthread_detach(t);
}

void *OpenDevice(unsigned vid, unsigned pid, int rpttyp, int featurelen, int inlen, int outlen)
{
    char d[512];
    if (!finddev(vid, pid, d)) return 0;
    for (long i = 0; i < MAXH; i++) if (!handles[i][0]) { strcpy(handles[i], d); return (void *)(i + 1); }
    return 0;
}
int CloseDevHandle(void *h) { long i = (long)h - 1; if (i < 0 || i >= MAXH) return 0; handles[i][0] = 0; return 1; }
int DevExist(unsigned vid, unsigned pid) { return finddev(vid, pid, 0); }
int ShutDownDLL(int h) { memset(handles, 0, sizeof handles); return 1; }

/* Version text from flash offset 0, then ",<role>"; a blank flash answers nothing. */
int GetFWVER(void *h, int retry, unsigned char *fwver)
{
    const char *d = dev(h); char fl[20] = { 0 }; char p[600];
    if (!d || inbl(d)) return 0;
    snprintf(p, sizeof p, "%s/flash", d);
    FILE *f = fopen(p, "rb"); if (!f) return 0;
    fread(fl, 1, 15, f); fclose(f);
    if (!fl[0]) return 0;
    memset(fwver, 0, 20);
    snprintf((char *)fwver, 20, "%s,%s", fl, role_is(d, "dongle") ? "DG" : "HS");
    return 1;
}
unsigned short GetCXVer(unsigned short vid, unsigned short pid, int a, int b, int c, int e)
{
    char d[512]; if (!finddev(vid, pid, d) || inbl(d)) return 0;
    return (unsigned short)readnum(d, "cxver", 0);
}

static int memaddr_ok(const char *d, unsigned short ramaddr, unsigned short internalmem)
{
    if (role_is(d, "dongle")) return ramaddr == 0xC060 && internalmem == 0xC42E;
    return ramaddr == 0xB0A0 && internalmem == 0xB53B;
}
int WRSerialMEM(void *h, unsigned short ramaddr, unsigned short internalmem, unsigned eeaddr, unsigned short size, int delay, unsigned char *data)
{
    const char *d = dev(h); char p[600];
    if (!d || !memaddr_ok(d, ramaddr, internalmem)) return 0;
    snprintf(p, sizeof p, "%s/flash", d);
    FILE *f = fopen(p, "r+b"); if (!f) f = fopen(p, "w+b"); if (!f) return 0;
    fseek(f, 0, SEEK_END); long len = ftell(f);
    while (len < (long)eeaddr) { fputc(0, f); len++; }
    fseek(f, eeaddr, SEEK_SET); fwrite(data, 1, size, f); fclose(f);
    return 1;
}
int RDSerialMEM(void *h, unsigned short ramaddr, unsigned short internalmem, unsigned eeaddr, unsigned short size, int delay, unsigned char *data)
{
    const char *d = dev(h); char p[600];
    if (!d || !memaddr_ok(d, ramaddr, internalmem)) return 0;
    memset(data, 0, size);
    snprintf(p, sizeof p, "%s/flash", d);
    FILE *f = fopen(p, "rb"); if (!f) return 1;
    fseek(f, eeaddr, SEEK_SET); fread(data, 1, size, f); fclose(f);
    return 1;
}

int EnterBL(void *h) { const char *d = dev(h); if (!d || inbl(d)) return 0; reenumerate(d, 1); return 1; }
int ResetDev(void *h) { const char *d = dev(h); if (!d) return 0; reenumerate(d, 0); return 1; }
int ReconnROM(void *h, int headset) { const char *d = dev(h); return d && inbl(d) && role_is(d, headset ? "headset" : "dongle"); }

static char *peer(const char *d, char *out)
{
    snprintf(out, 512, "%s/%s", bus(), role_is(d, "dongle") ? "headset" : "dongle"); return out;
}
static unsigned long long sysid(const char *d) { return (unsigned long long)readnum(d, "sysid", role_is(d, "dongle") ? 0x1001 : 0x2002); }
static int linked(const char *d)
{
    char o[512]; peer(d, o); struct stat st;
    if (stat(o, &st) != 0) return 0;
    return (unsigned long long)readnum(d, "paired", 0) == sysid(o) && (unsigned long long)readnum(o, "paired", 0) == sysid(d);
}
/* Headset power: on searches for its dongle, off is standby. */
int POWERNCMD(void *h, int on)
{
    const char *d = dev(h); if (!d || inbl(d)) return 0;
    writenum(d, "state", on ? 3 : 4); return 1;
}
/* Both sides in pairing state link up: each keeps the other's id. */
int SendPairCmd(void *h)
{
    const char *d = dev(h); char o[512]; if (!d || inbl(d)) return 0;
    writenum(d, "state", 2);
    peer(d, o);
    if (readnum(o, "state", 0) == 2) {
        writenum(d, "paired", sysid(o)); writenum(o, "paired", sysid(d));
        writenum(d, "state", 1); writenum(o, "state", 1);
    }
    return 1;
}
int SendCancelPairCmd(void *h)
{
    const char *d = dev(h); if (!d) return 0;
    if (readnum(d, "state", 3) == 2) writenum(d, "state", 3);
    return 1;
}
int GetLinkStatus(void *h, int headset, unsigned char *linkstatus)
{
    const char *d = dev(h); if (!d || inbl(d)) return 0;
    long st = readnum(d, "state", role_is(d, "dongle") ? 3 : 4);
    *linkstatus = (unsigned char)((st == 1 && !linked(d)) ? 3 : st);
    return 1;
}
int GetSystemDeviceId(void *h, unsigned long long *id) { const char *d = dev(h); if (!d) return 0; *id = sysid(d); return 1; }
int GetsystemPairedArbDeviceID(void *h, unsigned long long *id) { const char *d = dev(h); if (!d) return 0; *id = (unsigned long long)readnum(d, "paired", 0); return 1; }

/* CX chip of the dongle: its version is the first two bytes (little endian) of the image. */
int UpgradeFirmware(const char *path)
{
    char d[512]; unsigned char v[2]; snprintf(d, sizeof d, "%s/dongle", bus());
    struct stat st; if (stat(d, &st) != 0 || inbl(d)) return 0;
    FILE *f = fopen(path, "rb"); if (!f) return 0;
    int n = fread(v, 1, 2, f); fclose(f); if (n != 2) return 0;
    for (cxprogress = 0; cxprogress < 100; cxprogress += 5) usleep(30000);
    writenum(d, "cxver", v[0] | (v[1] << 8));
    cxprogress = 100;
    return 1;
}
int GetCXFWProgress(void) { return cxprogress; }
unsigned char GETProgress(void) { return (unsigned char)cxprogress; }
