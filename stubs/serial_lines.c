/* Stand-in for the RS-485 adapter's modem lines: a pseudo-terminal has no DTR/RTS, so the
 * modem-line ioctls Mono's SerialPort.Open issues fail with ENOTTY. This LD_PRELOAD wrapper
 * answers TIOCMBIS/TIOCMBIC/TIOCMGET/TIOCMSET with success when the real call fails with ENOTTY
 * (TIOCMGET reports no lines set); every other call passes through unchanged.
 * Build: gcc -shared -fPIC -o serial_lines.so stubs/serial_lines.c -ldl
 * Use:   LD_PRELOAD=/path/to/serial_lines.so mono BriveTor.exe */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real)(int, unsigned long, ...);
    va_list ap;
    void *arg;
    int r, saved = errno;

    va_start(ap, request);
    arg = va_arg(ap, void *);
    va_end(ap);
    if (!real) real = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    r = real(fd, request, arg);
    if (r == -1 && errno == ENOTTY &&
        (request == TIOCMBIS || request == TIOCMBIC || request == TIOCMGET || request == TIOCMSET)) {
        if (request == TIOCMGET && arg) *(int *)arg = 0;
        errno = saved;
        return 0;
    }
    return r;
}
