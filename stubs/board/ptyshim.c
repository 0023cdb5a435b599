/* Stand-in for the sensor board's serial line (USB/RS-232 UART): an LD_PRELOAD library that
 * lets Mono's System.IO.Ports.SerialPort open the board stand-in's pseudo-terminal.
 * A pty has no modem lines and no UART settings, so the ioctls below fail with ENOTTY/EINVAL and
 * SerialPort.Open throws. For those requests the real ioctl is tried first; when it fails with
 * ENOTTY or EINVAL the call is answered as a real port would. Every other call is passed on.
 * It also reads Windows paths where MONO_IOMAP does not: Mono maps '\\' to '/' in the paths it
 * opens, but not in its existence tests (File.Exists, Directory.Exists) nor in its directory
 * listings. In a path to the cabinet's drive ("C:" at its start or after a '/', as Mono makes it
 * absolute) stat, lstat, opendir, open (the runtime's own, e.g. FileVersionInfo's) and the calls
 * that delete, move and make files and folders (unlink, rmdir, mkdir, rename, link) read the
 * backslashes as '/'. (access is left alone: Mono's own mapping of an open tests the path as given
 * with it.) Mono joins a listed folder and its entries with '/' (Windows: '\\'), so a listing of a
 * folder named the Windows way ("C:\\A\\B", no '/') gives each subfolder as "\\NAME\\": then
 * "C:\\A\\B/\\NAME\\" splits on '\\' into the parts of "C:\\A\\B\\NAME", and Path.Combine on it
 * adds no '/' (MONO_IOMAP makes '\\' a separator to it).
 * Build: gcc -shared -fPIC -o ptyshim.so ptyshim.c -ldl */
#define _GNU_SOURCE
#include <dirent.h>
#include <fcntl.h>
#include <dlfcn.h>
#include <errno.h>
#include <limits.h>
#include <stdarg.h>
#include <string.h>
#include <sys/ioctl.h>
#include <sys/stat.h>
#include <termios.h>
#include <linux/serial.h>

#define NEXT(name) static __typeof__(name) *real; if (!real) real = (__typeof__(name) *)dlsym(RTLD_NEXT, #name)
#define REAL(name) char buf[PATH_MAX]; NEXT(name)

/* The modem lines as the program last set them (one cabinet, one port: no per-fd state). */
static int lines = TIOCM_DTR | TIOCM_RTS;

int ioctl(int fd, unsigned long request, ...)
{
    va_list ap;
    void *arg;
    int rc, err;
    NEXT(ioctl);

    va_start(ap, request);
    arg = va_arg(ap, void *);
    va_end(ap);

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

int unlink(const char *path)
{
    REAL(unlink);
    return real(drive_path(path, buf));
}

int rmdir(const char *path)
{
    REAL(rmdir);
    return real(drive_path(path, buf));
}

int mkdir(const char *path, mode_t mode)
{
    REAL(mkdir);
    return real(drive_path(path, buf), mode);
}

int rename(const char *from, const char *to)
{
    char buf2[PATH_MAX];
    REAL(rename);
    return real(drive_path(from, buf), drive_path(to, buf2));
}

int link(const char *from, const char *to)     /* File.Move links, then unlinks */
{
    char buf2[PATH_MAX];
    REAL(link);
    return real(drive_path(from, buf), drive_path(to, buf2));
}

int open(const char *path, int flags, ...)
{
    va_list ap;
    mode_t mode = 0;
    REAL(open);
    if (flags & (O_CREAT | O_TMPFILE)) {
        va_start(ap, flags);
        mode = va_arg(ap, mode_t);
        va_end(ap);
    }
    return real(drive_path(path, buf), flags, mode);
}

/* The open listings of folders named the Windows way. */
static DIR *windows_dirs[16];

DIR *opendir(const char *path)
{
    const char *c = strstr(path, "C:\\");
    DIR *dir;
    int i;
    REAL(opendir);
    dir = real(drive_path(path, buf));
    for (i = 0; dir && c && !strchr(c, '/') && i < 16; i++)
        if (!windows_dirs[i]) {
            windows_dirs[i] = dir;
            break;
        }
    return dir;
}

int closedir(DIR *dir)
{
    int i;
    NEXT(closedir);
    for (i = 0; i < 16; i++)
        if (windows_dirs[i] == dir)
            windows_dirs[i] = NULL;
    return real(dir);
}

#pragma GCC diagnostic ignored "-Wdeprecated-declarations"
int readdir_r(DIR *dir, struct dirent *entry, struct dirent **result)   /* what Mono lists with */
{
    char *name = entry->d_name;
    size_t n;
    int i, rc;
    NEXT(readdir_r);
    rc = real(dir, entry, result);
    if (rc || !*result || entry->d_type != DT_DIR || !strcmp(name, ".") || !strcmp(name, ".."))
        return rc;
    n = strlen(name);
    for (i = 0; i < 16 && n + 3 <= sizeof entry->d_name; i++)
        if (windows_dirs[i] == dir) {
            memmove(name + 1, name, n);
            name[0] = name[n + 1] = '\\';
            name[n + 2] = '\0';
            break;
        }
    return rc;
}
