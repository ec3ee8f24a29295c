/* Stand-in fix for Mono's serial ports on a pseudo-terminal (LD_PRELOAD=libptyioctl.so).
 * Mono 6.8's SerialPort reads and sets the modem lines (TIOCMGET/TIOCMSET/TIOCMBIS/TIOCMBIC);
 * a pty has none and answers ENOTTY, which Mono takes as a failure. This wrapper lets those
 * calls succeed on a pty (the lines read as DTR, RTS, CTS and DSR set); all else is passed on. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, void *);
    va_list ap;
    void *arg;
    int rc;

    va_start(ap, request);
    arg = va_arg(ap, void *);
    va_end(ap);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, void *))dlsym(RTLD_NEXT, "ioctl");
    rc = real_ioctl(fd, request, arg);
    if (rc < 0 && errno == ENOTTY &&
        (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC))
    {
        if (request == TIOCMGET && arg)
            *(int *)arg = TIOCM_DTR | TIOCM_RTS | TIOCM_CTS | TIOCM_DSR;
        errno = 0;
        return 0;
    }
    return rc;
}
