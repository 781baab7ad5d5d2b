/*
 * Stand-in for the modem-control lines (DTR, RTS, CTS, DSR, DCD) of a serial device, for the
 * pseudo-terminals that stand in for serial ports on machines without one. A pty has no modem
 * lines, so the kernel refuses TIOCMGET/TIOCMSET/TIOCMBIS/TIOCMBIC on it (ENOTTY) and Mono's
 * SerialPort cannot open it. Preloaded (LD_PRELOAD) into a process, this library answers those
 * four requests for a terminal that refuses them: the lines the program drives (DTR, RTS) are
 * kept per descriptor, and the device side holds CTS, DSR and DCD up. Every other request, and
 * every descriptor whose driver has modem lines, goes to the C library's ioctl unchanged.
 * Build: gcc -shared -fPIC -o modemlines.so modemlines.c -ldl
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <termios.h>
#include <unistd.h>

#define MAX_FD 4096
static int driven[MAX_FD];

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list ap;
    va_start(ap, request);
    void *arg = va_arg(ap, void *);
    va_end(ap);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");

    int result = real_ioctl(fd, request, arg);
    int modem = request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC;
    if (result != -1 || errno != ENOTTY || !modem || fd < 0 || fd >= MAX_FD || !arg || !isatty(fd))
        return result;

    int *bits = (int *)arg;
    switch (request) {
    case TIOCMGET: *bits = driven[fd] | TIOCM_CTS | TIOCM_DSR | TIOCM_CD; break;
    case TIOCMSET: driven[fd] = *bits & (TIOCM_DTR | TIOCM_RTS); break;
    case TIOCMBIS: driven[fd] |= *bits & (TIOCM_DTR | TIOCM_RTS); break;
    case TIOCMBIC: driven[fd] &= ~*bits; break;
    }
    errno = 0;
    return 0;
}
