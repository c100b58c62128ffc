/*
 * Stand-in for the Windows API functions (kernel32.dll, user32.dll) that the SUS desktop
 * program calls on its start path: the named auto-reset event of AppExecutionManager
 * (single instance) and the calls that bring the first instance's window forward.
 * Built by TorteMex.SUSPC's project into the program's folder as libwin32.so and mapped to
 * kernel32.dll/user32.dll by the <dllmap> entries of the .config files there.
 *
 * A named event is a lock file plus a POSIX named semaphore: the first process to lock
 * /tmp/<name>-<session>.lock creates the event (error 0); while that process holds the lock, another
 * CreateEvent with the same name opens the same semaphore and reports ERROR_ALREADY_EXISTS.
 * SetEvent posts the semaphore and WaitForSingleObject waits on it. As on Windows, where a name
 * without "Global\" belongs to the user's session, the session is the user and the X display.
 */
#include <dirent.h>
#include <errno.h>
#include <fcntl.h>
#include <limits.h>
#include <semaphore.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/file.h>
#include <time.h>
#include <unistd.h>

#define ERROR_ALREADY_EXISTS 183
#define WAIT_OBJECT_0 0
#define WAIT_TIMEOUT 258
#define WAIT_FAILED 0xFFFFFFFFu
#define INFINITE 0xFFFFFFFFu

typedef struct
{
    int lockFd;
    sem_t *semaphore;
} NamedEvent;

/* Windows names may hold characters a semaphore name may not: keep letters and digits. */
static void clean_name(const char *name, char *out, size_t size)
{
    size_t j = 0;
    for (size_t i = 0; name != NULL && name[i] != '\0' && j + 1 < size; i++)
    {
        char c = name[i];
        if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9'))
            out[j++] = c;
    }
    out[j] = '\0';
}

void *CreateEvent(void *attributes, int manualReset, int initialState, const char *name)
{
    char clean[200], path[320], semName[280];
    NamedEvent *ev = calloc(1, sizeof(NamedEvent));
    int alreadyExists = 0;

    char display[40];
    clean_name(name, clean, sizeof(clean));
    clean_name(getenv("DISPLAY"), display, sizeof(display));
    snprintf(path, sizeof(path), "/tmp/%s-%u-%s.lock", clean, (unsigned)getuid(), display);
    snprintf(semName, sizeof(semName), "/%s-%u-%s", clean, (unsigned)getuid(), display);

    ev->lockFd = open(path, O_RDWR | O_CREAT, 0666);
    if (ev->lockFd >= 0 && flock(ev->lockFd, LOCK_EX | LOCK_NB) != 0)
    {
        alreadyExists = 1;
        close(ev->lockFd);
        ev->lockFd = -1;
    }
    ev->semaphore = sem_open(semName, O_CREAT, 0666, 0);
    if (ev->semaphore == SEM_FAILED)
    {
        int error = errno;
        if (ev->lockFd >= 0)
            close(ev->lockFd);
        free(ev);
        errno = error;
        return NULL;
    }
    if (!alreadyExists)
    {
        /* a new event starts in the state asked for, whatever an earlier process left behind */
        while (sem_trywait(ev->semaphore) == 0)
            ;
        if (initialState)
            sem_post(ev->semaphore);
    }
    errno = alreadyExists ? ERROR_ALREADY_EXISTS : 0;
    return ev;
}

int SetEvent(void *handle)
{
    NamedEvent *ev = handle;
    if (ev == NULL)
        return 0;
    int value = 0;
    /* an auto-reset event is either set or not: never count above one */
    if (sem_getvalue(ev->semaphore, &value) == 0 && value > 0)
        return 1;
    return sem_post(ev->semaphore) == 0;
}

int WaitForSingleObject(void *handle, uint32_t milliseconds)
{
    NamedEvent *ev = handle;
    if (ev == NULL)
        return (int)WAIT_FAILED;
    if (milliseconds == INFINITE)
    {
        while (sem_wait(ev->semaphore) != 0)
            if (errno != EINTR)
                return (int)WAIT_FAILED;
        return WAIT_OBJECT_0;
    }
    struct timespec until;
    clock_gettime(CLOCK_REALTIME, &until);
    until.tv_sec += milliseconds / 1000;
    until.tv_nsec += (long)(milliseconds % 1000) * 1000000L;
    if (until.tv_nsec >= 1000000000L)
    {
        until.tv_sec++;
        until.tv_nsec -= 1000000000L;
    }
    while (sem_timedwait(ev->semaphore, &until) != 0)
    {
        if (errno == ETIMEDOUT)
            return WAIT_TIMEOUT;
        if (errno != EINTR)
            return (int)WAIT_FAILED;
    }
    return WAIT_OBJECT_0;
}

/*
 * kernel32: the serial port calls of the fill loader's transports (the Win32 classes of TorteMex.Utility and of the
 * RF-7800S radio library, mapped here by the .config files beside them). CreateFile tells whether the port can be
 * opened now with the sharing asked for: without sharing, a port this process already holds open is refused, as on
 * Windows. It keeps nothing open, so the handle it gives is a token that ClearCommError (no errors pending) and
 * CloseHandle accept.
 */
static char portToken;

void *CreateFile(const char *name, uint32_t access, uint32_t shareMode, void *security, uint32_t creation,
                 uint32_t flags, void *templateFile)
{
    char path[PATH_MAX], held[PATH_MAX], fdPath[300];
    const char *device = strncmp(name, "\\\\.\\", 4) == 0 ? name + 4 : name;
    if (realpath(device, path) == NULL)
    {
        errno = 2; /* ERROR_FILE_NOT_FOUND */
        return (void *)-1;
    }
    DIR *fds = shareMode == 0 ? opendir("/proc/self/fd") : NULL;
    struct dirent *fd;
    while (fds != NULL && (fd = readdir(fds)) != NULL)
    {
        snprintf(fdPath, sizeof(fdPath), "/proc/self/fd/%s", fd->d_name);
        ssize_t length = readlink(fdPath, held, sizeof(held) - 1);
        if (length > 0 && (held[length] = '\0', strcmp(held, path) == 0))
        {
            closedir(fds);
            errno = 5; /* ERROR_ACCESS_DENIED */
            return (void *)-1;
        }
    }
    if (fds != NULL)
        closedir(fds);
    return &portToken;
}

int ClearCommError(void *handle, uint32_t *errors, void *status)
{
    if (errors != NULL)
        *errors = 0;
    return handle == &portToken;
}

int CloseHandle(void *handle)
{
    NamedEvent *ev = handle;
    if (handle == &portToken)
        return 1;
    if (ev == NULL)
        return 0;
    /* the semaphore stays open until the process ends: a thread may still be waking in WaitForSingleObject
       (AppExecutionManager sets its event and closes it at once), and Windows keeps an object while a wait holds it */
    if (ev->lockFd >= 0)
        close(ev->lockFd);
    ev->lockFd = -1;
    return 1;
}

/*
 * The drives FileExplorer lists at its root: this file system has one, "/". Like the Windows call it
 * writes each drive followed by '\0', then one more '\0', and returns the length without that last one
 * (0 when the buffer is too small).
 */
uint32_t GetLogicalDriveStrings(uint32_t bufferLength, char *buffer)
{
    if (bufferLength < 3)
        return 0;
    memcpy(buffer, "/\0\0", 3);
    return 2;
}

/*
 * user32: the window calls AppExecutionManager makes to bring the first instance forward, and
 * GetCapture, by which the PDA program's main form looks for its own window. Mono's window handles
 * are not windows of this desktop, so there is no window to act on: the calls leave the window as
 * it is (SetFocus reports no previously focused window, GetCapture no window holding the mouse).
 */
void *GetCapture(void)
{
    return NULL;
}

void *SetFocus(void *window)
{
    return NULL;
}

int ShowWindow(void *window, int command)
{
    return 1;
}

int SetForegroundWindow(void *window)
{
    return 1;
}

/*
 * setupapi: the device calls FirmwareUpdater makes (through 004's DeviceHelper) to switch the
 * RNDIS network adapters off during a firmware download. This machine has no Windows network
 * adapters, so the device set is empty: enumeration ends at once with ERROR_NO_MORE_ITEMS.
 */
#define ERROR_NO_MORE_ITEMS 259
static int deviceSetToken;

void *SetupDiGetClassDevs(const void *classGuid, const void *enumerator, void *parent, uint32_t flags)
{
    return &deviceSetToken;
}

int SetupDiEnumDeviceInfo(void *deviceInfoSet, uint32_t memberIndex, void *deviceInfoData)
{
    errno = ERROR_NO_MORE_ITEMS;
    return 0;
}

int SetupDiDestroyDeviceInfoList(void *deviceInfoSet)
{
    return deviceInfoSet == &deviceSetToken;
}
