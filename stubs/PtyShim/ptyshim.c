/*
 * Stand-in for the modem-control lines of a real serial port, for Mono's SerialPort on a pseudo-terminal
 * (the socat pty pair that stands in for the serial line to the EV-200). Loaded with LD_PRELOAD, it wraps
 * ioctl(): when TIOCMGET, TIOCMSET, TIOCMBIS or TIOCMBIC fail with ENOTTY (a pty has no modem lines), it
 * returns 0 instead (TIOCMGET then reports no line set). Every other call goes to the C library unchanged.
 * Build: gcc -shared -fPIC -O2 -o libptyshim.so ptyshim.c -ldl
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

typedef int (*ioctl_function)(int, unsigned long, ...);

int ioctl(int fd, unsigned long request, ...)
{
    static ioctl_function real_ioctl;
    va_list args;
    void *argument;
    int result;

    va_start(args, request);
    argument = va_arg(args, void *);
    va_end(args);

    if (real_ioctl == 0)
        real_ioctl = (ioctl_function)dlsym(RTLD_NEXT, "ioctl");

    result = real_ioctl(fd, request, argument);
    if (result == -1 && errno == ENOTTY &&
        (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC))
    {
        if (request == TIOCMGET && argument != 0)
            *(int *)argument = 0;
        errno = 0;
        return 0;
    }
    return result;
}
