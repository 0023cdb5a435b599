/* Stand-in for the sensor board's serial line (USB/RS-232 UART): an LD_PRELOAD library that
 * lets Mono's System.IO.Ports.SerialPort open the board stand-in's pseudo-terminal.
 * A pty has no modem lines and no UART settings, so the ioctls below fail with ENOTTY/EINVAL and
 * SerialPort.Open throws. For those requests the real ioctl is tried first; when it fails with
 * ENOTTY or EINVAL the call is answered as a real port would. Every other call is passed on.
 * It also reads Windows paths where MONO_IOMAP does not: Mono maps '\\' to '/' in the paths it
 * opens, but not in its existence tests (File.Exists, Directory.Exists) nor in its directory
 * listings. In a path to the cabinet's drive ("C:" at its start or after a '/', as Mono makes it
 * absolute) stat, lstat and opendir read the backslashes as '/'. (access is left alone: Mono's
 * own mapping of an open tests the path as given with it.)
 * Build: gcc -shared -fPIC -o ptyshim.so ptyshim.c -ldl */
#define _GNU_SOURCE
#include <dirent.h>
#include <dlfcn.h>
#include <errno.h>
#include <limits.h>
#include <stdarg.h>
#include <string.h>
#include <sys/ioctl.h>
#include <sys/stat.h>
#include <termios.h>
#include <linux/serial.h>

typedef int (*ioctl_fn)(int, unsigned long, ...);

/* The modem lines as the program last set them (one cabinet, one port: no per-fd state). */
static int lines = TIOCM_DTR | TIOCM_RTS;

int ioctl(int fd, unsigned long request, ...)
{
    static ioctl_fn real;
    va_list ap;
    void *arg;
    int rc, err;

    va_start(ap, request);
    arg = va_arg(ap, void *);
    va_end(ap);
    if (!real)
        real = (ioctl_fn)dlsym(RTLD_NEXT, "ioctl");

    rc = real(fd, request, arg);
    if (rc != -1 || (errno != ENOTTY && errno != EINVAL))
        return rc;
    err = errno;

    switch (request) {
    case TIOCMGET:  /* modem lines: the board is always there */
        *(int *)arg = lines | TIOCM_DSR | TIOCM_CTS | TIOCM_CD;
        return 0;
    case TIOCMSET:
        lines = *(int *)arg & (TIOCM_DTR | TIOCM_RTS);
        return 0;
    case TIOCMBIS:
        lines |= *(int *)arg & (TIOCM_DTR | TIOCM_RTS);
        return 0;
    case TIOCMBIC:
        lines &= ~(*(int *)arg & (TIOCM_DTR | TIOCM_RTS));
        return 0;
    case TIOCGSERIAL: /* custom baud rates: Mono reads and writes the UART's divisor */
        memset(arg, 0, sizeof(struct serial_struct));
        ((struct serial_struct *)arg)->type = PORT_16550A;
        ((struct serial_struct *)arg)->baud_base = 115200;
        ((struct serial_struct *)arg)->custom_divisor = 1;
        return 0;
    case TIOCSSERIAL:
        return 0;
    }
    errno = err;
    return rc;
}

/* ".../C:\\A\\b" -> ".../C:/A/b" in buf; any other path is given back as it is. */
static const char *drive_path(const char *path, char *buf)
{
    const char *c = path;
    char *p;

    if (!path)
        return path;
    if (strncmp(path, "C:", 2) != 0 && (c = strstr(path, "/C:")) != NULL)
        c++;
    if (!c || strncmp(c, "C:", 2) != 0 || !strchr(c, '\\') || strlen(path) >= PATH_MAX)
        return path;
    strcpy(buf, path);
    for (p = buf + (c - path); *p; p++)
        if (*p == '\\')
            *p = '/';
    return buf;
}

#define REAL(name) static __typeof__(name) *real; char buf[PATH_MAX]; \
    if (!real) real = (__typeof__(name) *)dlsym(RTLD_NEXT, #name)

int stat(const char *path, struct stat *st)
{
    REAL(stat);
    return real(drive_path(path, buf), st);
}

int lstat(const char *path, struct stat *st)
{
    REAL(lstat);
    return real(drive_path(path, buf), st);
}

DIR *opendir(const char *path)
{
    REAL(opendir);
    return real(drive_path(path, buf));
}
