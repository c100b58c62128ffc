/* Stands in for the SPR radio's USB serial modem lines. The radio stand-in's ports are ptys, and a
 * pty has no modem lines: TIOCMGET and the like fail there with ENOTTY, which Mono's SerialPort.Open
 * does not pass (it passes only EINVAL). Preloaded into the program (LD_PRELOAD), this answers those
 * requests on a terminal as a connected radio's interface does: DTR, RTS, CTS, DSR and CD up.
 * The program discards its output buffer before each write (SerialPort.DiscardOutBuffer, tcflush
 * TCOFLUSH). On a radio's line the bytes written before have gone out by then; on a pty the same
 * call throws away what the stand-in has not read yet (an ACK followed at once by a RESP lost the
 * ACK), so on a pty there is nothing to discard. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <string.h>
#include <termios.h>
#include <unistd.h>

int tcflush(int fd, int queue)
{
    static int (*next)(int, int);
    const char *name = ttyname(fd);

    if (!next)
    {
        next = (int (*)(int, int))dlsym(RTLD_NEXT, "tcflush");
    }
    if (queue == TCOFLUSH && name != NULL && strncmp(name, "/dev/pts/", 9) == 0)
    {
        return 0;
    }
    return next(fd, queue);
}

int ioctl(int fd, unsigned long request, ...)
{
    static int (*next)(int, unsigned long, ...);
    va_list args;
    void *argument;
    int result;

    va_start(args, request);
    argument = va_arg(args, void *);
    va_end(args);
    if (!next)
    {
        next = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    }
    result = next(fd, request, argument);
    if (result == -1 && errno == ENOTTY && isatty(fd) &&
        (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC))
    {
        if (request == TIOCMGET)
        {
            *(int *)argument = TIOCM_DTR | TIOCM_RTS | TIOCM_CTS | TIOCM_DSR | TIOCM_CD;
        }
        result = 0;
    }
    return result;
}
