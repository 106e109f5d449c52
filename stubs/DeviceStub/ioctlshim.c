// Device stand-in: LD_PRELOAD shim. Mono sets DTR/RTS when it opens a serial port; on a pty those
// TIOCM* ioctls fail, so this answers them as done. TIOCMGET reports DSR, CTS and CD, except that
// DSR reads low while the stand-in keeps the file $DEVICE_STUB_DIR/ptsN.dsr-low for that pty
// (the HC-05 module drops DSR while it holds a link).
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>
#include <sys/ioctl.h>
#include <termios.h>

static int dsr_low(int fd) {
  char link[64], path[256], flag[512];
  snprintf(link, sizeof link, "/proc/self/fd/%d", fd);
  ssize_t n = readlink(link, path, sizeof path - 1);
  if (n <= 0) return 0;
  path[n] = 0;
  if (strncmp(path, "/dev/pts/", 9) != 0) return 0;
  const char *dir = getenv("DEVICE_STUB_DIR");
  snprintf(flag, sizeof flag, "%s/pts%s.dsr-low", dir ? dir : "/tmp/devicestub", path + 9);
  return access(flag, F_OK) == 0;
}

int ioctl(int fd, unsigned long req, ...) {
  static int (*real)(int, unsigned long, ...) = 0;
  if (!real) real = dlsym(RTLD_NEXT, "ioctl");
  va_list ap; va_start(ap, req); void *arg = va_arg(ap, void *); va_end(ap);
  int r = real(fd, req, arg);
  if (r < 0 && (errno == ENOTTY || errno == EINVAL) &&
      (req == TIOCMGET || req == TIOCMSET || req == TIOCMBIS || req == TIOCMBIC)) {
    if (req == TIOCMGET && arg) *(int *)arg = TIOCM_CTS | TIOCM_CD | (dsr_low(fd) ? 0 : TIOCM_DSR);
    errno = 0; return 0;
  }
  return r;
}
