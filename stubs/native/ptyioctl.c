/* Stands in for the modem-control lines of a real serial port, so that Mono's SerialPort can open a
   socat pty. LD_PRELOAD only: the modem-control ioctls (TIOCMGET/TIOCMSET/TIOCMBIS/TIOCMBIC) that a pty
   refuses with ENOTTY or EINVAL succeed, and TIOCMGET reports DSR, CTS and CD up as a cabled device does.
   Every other ioctl, and these on a real tty, go to the C library unchanged. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list ap;
    va_start(ap, request);
    void *arg = va_arg(ap, void *);
    va_end(ap);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    int r = real_ioctl(fd, request, arg);
    if (r == -1 && (errno == ENOTTY || errno == EINVAL) &&
        (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC)) {
        if (request == TIOCMGET)
            *(int *)arg = TIOCM_DSR | TIOCM_CTS | TIOCM_CD;
        return 0;
    }
    return r;
}
