/*
 * Part of the PC adapter stand-in. A pseudo-terminal has no modem lines, so the TIOCMGET,
 * TIOCMSET, TIOCMBIS and TIOCMBIC ioctls that a serial port library sends to set DTR and RTS fail
 * on it. Loaded with LD_PRELOAD, this library answers those ioctls when the real call fails, and
 * keeps the lines' state per process.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

static int modem_lines;

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list args;
    va_start(args, request);
    void *arg = va_arg(args, void *);
    va_end(args);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    int result = real_ioctl(fd, request, arg);
    if (result == -1 && (errno == ENOTTY || errno == EINVAL)) {
        switch (request) {
        case TIOCMGET: *(int *)arg = modem_lines; return 0;
        case TIOCMSET: modem_lines = *(int *)arg; return 0;
        case TIOCMBIS: modem_lines |= *(int *)arg; return 0;
        case TIOCMBIC: modem_lines &= ~*(int *)arg; return 0;
        }
    }
    return result;
}
