/*
 * Stand-in for the native updater DLL behind 005_EvveTix's DeviceInterface (DeviceUpdaterDll.dll).
 * It plays one USB speaker kept as a folder: $USB_DEVICES_DIR/evvetix-stub holds idVendor and
 * idProduct (present while both exist, the way DeviceListener reads /sys/bus/usb/devices),
 * fwversion (main firmware version text), cmversion (audio-chip version, hex) and serial.
 * Its versions follow what is flashed: a CM image's first two bytes (little-endian) become
 * cmversion; the main flash image's first bytes (NUL-terminated text) become fwversion when
 * the bootloader is left. Entering the bootloader clears the serial number of a speaker whose
 * firmware is 1.6.10 or lower (compared part by part) or whose CM version is below 0409 (those
 * USBUpdate backs up). After a CM update or leaving the bootloader the device restarts: it is
 * unplugged for 1.5 s. A speaker plugged in ROM mode (plug.sh ... rom) holds its normal ids in
 * normalVendor/normalProduct and comes back under them.
 */
#include <pthread.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

#define REGION_ID 1
#define REGION_BASE 0x10000u
#define REGION_SIZE 0x10000u
#define PACKET_SIZE 16
#define ST_SUCCESS 2
#define ST_FAIL 3
#define ST_NOTSUPPORT 5

typedef void (*cm_progress)(int remaining, int total);

static unsigned char flash[REGION_SIZE];
static int bootloader;
static int handle_token = 1;

/* Compares dot-separated version texts part by part, as numbers. */
static int version_cmp(const char *a, const char *b)
{
    while (*a || *b) {
        char *ea, *eb;
        unsigned long na = strtoul(a, &ea, 10), nb = strtoul(b, &eb, 10);
        if (na != nb) return na < nb ? -1 : 1;
        a = *ea ? ea + 1 : ea;
        b = *eb ? eb + 1 : eb;
    }
    return 0;
}

static void dev_path(char *buf, size_t len, const char *file)
{
    const char *root = getenv("USB_DEVICES_DIR");
    snprintf(buf, len, "%s/evvetix-stub/%s", root ? root : ".", file);
}

static int read_file(const char *file, char *buf, size_t len)
{
    char path[1024];
    dev_path(path, sizeof path, file);
    FILE *f = fopen(path, "r");
    if (!f) { buf[0] = 0; return 0; }
    size_t n = fread(buf, 1, len - 1, f);
    fclose(f);
    buf[n] = 0;
    while (n > 0 && (buf[n - 1] == '\n' || buf[n - 1] == '\r')) buf[--n] = 0;
    return 1;
}

static void write_file(const char *file, const char *text)
{
    char path[1024];
    dev_path(path, sizeof path, file);
    FILE *f = fopen(path, "w");
    if (f) { fputs(text, f); fputc('\n', f); fclose(f); }
}

/* Present and answering with this VID/PID. */
static int present(unsigned vid, unsigned pid)
{
    char v[32], p[32];
    if (!read_file("idVendor", v, sizeof v) || !read_file("idProduct", p, sizeof p)) return 0;
    return strtoul(v, NULL, 16) == vid && strtoul(p, NULL, 16) == pid;
}

static void *replug(void *arg)
{
    char *ids = arg, path[1024];
    dev_path(path, sizeof path, "idVendor"); unlink(path);
    dev_path(path, sizeof path, "idProduct"); unlink(path);
    usleep(1500000);
    write_file("idVendor", ids);
    write_file("idProduct", ids + 16);
    free(ids);
    return NULL;
}

static void restart(void)
{
    char *ids = calloc(32, 1), path[1024];
    if (!read_file("normalVendor", ids, 16) || !read_file("normalProduct", ids + 16, 16)) {
        read_file("idVendor", ids, 16);
        read_file("idProduct", ids + 16, 16);
    }
    dev_path(path, sizeof path, "normalVendor"); unlink(path);
    dev_path(path, sizeof path, "normalProduct"); unlink(path);
    pthread_t t;
    pthread_create(&t, NULL, replug, ids);
    pthread_detach(t);
}

void *OpenDevice(unsigned vid, unsigned pid, int index, float delay, int rpttype, int featurerptlen, int inputrptlen, int outputrptlen)
{
    return present(vid, pid) ? &handle_token : NULL;
}

int CloseDevice(void *handle) { return handle != NULL; }

int GetFWVersion(void *handle, int retry, char *buf, int len)
{
    if (!handle || bootloader) return 0;
    char v[64];
    read_file("fwversion", v, sizeof v);
    snprintf(buf, len, "%s", v);
    return v[0] != 0;
}

unsigned short GetCMVersion(unsigned short vid, unsigned short pid)
{
    char v[32];
    if (!present(vid, pid) || !read_file("cmversion", v, sizeof v)) return 0;
    return (unsigned short)strtoul(v, NULL, 16);
}

int UpgradeCMFirmware(const char *path, unsigned short vid, unsigned short pid, cm_progress progress)
{
    if (!present(vid, pid)) return 0;
    FILE *f = fopen(path, "rb");
    if (!f) return 0;
    unsigned char buf[256];
    fseek(f, 0, SEEK_END);
    long total = ftell(f);
    fseek(f, 0, SEEK_SET);
    long done = 0;
    unsigned short ver = 0;
    while (done < total) {
        size_t n = fread(buf, 1, sizeof buf, f);
        if (n == 0) break;
        if (done == 0 && n >= 2) ver = buf[0] | (buf[1] << 8);
        done += n;
        usleep(50000);
        if (progress) progress((int)(total - done), (int)total);
    }
    fclose(f);
    if (total < 2 || done != total) return 0;
    char v[16];
    snprintf(v, sizeof v, "%04X", ver);
    write_file("cmversion", v);
    restart();
    return 1;
}

int SendCmd(void *handle, unsigned short cmdclass, unsigned short cmdid, unsigned char subcmd, unsigned char arg1, unsigned char arg2,
            unsigned char datalen, unsigned short retry, unsigned short delay, const unsigned char *data, unsigned char *response)
{
    if (!handle) return ST_FAIL;
    if (cmdclass == 7 && cmdid == 10 && subcmd == 0) {          /* enter the bootloader: erases an older speaker's serial */
        char fw[64], cm[32];
        read_file("fwversion", fw, sizeof fw);
        read_file("cmversion", cm, sizeof cm);
        bootloader = 1;
        memset(flash, 0xFF, sizeof flash);
        if (version_cmp(fw, "1.6.10") <= 0 || strtoul(cm, NULL, 16) < 0x409)
            write_file("serial", "");
        return ST_SUCCESS;
    }
    if (cmdclass == 7 && cmdid == 10 && subcmd == 128) {        /* region information */
        response[0] = 1; response[1] = REGION_ID; response[2] = 0; response[3] = PACKET_SIZE;
        response[4] = (REGION_SIZE >> 24) & 0xFF; response[5] = (REGION_SIZE >> 16) & 0xFF; response[6] = (REGION_SIZE >> 8) & 0xFF; response[7] = REGION_SIZE & 0xFF;
        return bootloader ? ST_SUCCESS : ST_FAIL;
    }
    if (cmdclass == 7 && cmdid == 10 && (subcmd == 2 || subcmd == 129)) {   /* write / read back */
        unsigned addr = (data[1] << 24) | (data[2] << 16) | (data[3] << 8) | data[4];
        unsigned count = data[6];
        if (!bootloader || data[0] != REGION_ID || count > 73 || addr < REGION_BASE || addr + count > REGION_BASE + REGION_SIZE)
            return ST_FAIL;
        if (subcmd == 2) {
            memcpy(flash + addr - REGION_BASE, data + 7, count);
        } else {
            memcpy(response, data, 7);
            memcpy(response + 7, flash + addr - REGION_BASE, count);
        }
        return ST_SUCCESS;
    }
    if (cmdclass == 7 && cmdid == 0 && subcmd == 11) {          /* leave the bootloader and restart */
        if (bootloader) {
            char v[17];
            memcpy(v, flash, 16);
            v[16] = 0;
            write_file("fwversion", v);
        }
        bootloader = 0;
        restart();
        return ST_SUCCESS;
    }
    return ST_NOTSUPPORT;
}

int ReadSerial(void *handle, char *buf, int len)
{
    char v[64];
    if (!handle || !read_file("serial", v, sizeof v)) return 0;
    snprintf(buf, len, "%s", v);
    return 1;
}

int WriteSerial(void *handle, const char *sn)
{
    if (!handle) return 0;
    write_file("serial", sn);
    return 1;
}
