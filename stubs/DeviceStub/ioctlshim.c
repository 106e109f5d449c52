// Device stand-in: LD_PRELOAD shim. Mono sets DTR/RTS when it opens a serial port; on a pty those
// TIOCM* ioctls fail, so this answers them as done (TIOCMGET reports DSR, CTS and CD).
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <termios.h>
int ioctl(int fd, unsigned long req, ...) {
  static int (*real)(int, unsigned long, ...) = 0;
  if (!real) real = dlsym(RTLD_NEXT, "ioctl");
  va_list ap; va_start(ap, req); void *arg = va_arg(ap, void *); va_end(ap);
  int r = real(fd, req, arg);
  if (r < 0 && (errno == ENOTTY || errno == EINVAL) &&
      (req == TIOCMGET || req == TIOCMSET || req == TIOCMBIS || req == TIOCMBIC)) {
    if (req == TIOCMGET && arg) *(int *)arg = TIOCM_DSR | TIOCM_CTS | TIOCM_CD;
    errno = 0; return 0;
  }
  return r;
}
