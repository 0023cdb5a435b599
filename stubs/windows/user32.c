/* Stand-in for Windows' user32.dll: the calls the scripts make through [DllImport("user32.dll")]
 * (FocusWindow, MHAlwaysOnTop). Built as libuser32.so, which Mono finds on LD_LIBRARY_PATH.
 * Each function prints "[user32] Name(args)" on stdout and answers as a Windows desktop with one
 * window (the program's, handle 0x10001) would. Nothing is moved, clicked or typed.
 * Types: HWND/IntPtr = intptr_t, BOOL/bool = int, UINT/uint = unsigned, string = UTF-8 char*
 * (CharSet.Ansi, Mono's default) or UTF-16 (the ...W names, CharSet.Unicode).
 * Build: gcc -shared -fPIC -o libuser32.so user32.c */
#include <stdarg.h>
#include <stdint.h>
#include <stdio.h>

#define WINDOW ((intptr_t)0x10001)

static void say(const char *fmt, ...) __attribute__((format(printf, 1, 2)));

static void say(const char *fmt, ...)
{
    va_list ap;
    va_start(ap, fmt);
    fputs("[user32] ", stdout);
    vprintf(fmt, ap);
    fputc('\n', stdout);
    fflush(stdout);
    va_end(ap);
}

/* A handle as text: 0x10001, or -1 / -2 for HWND_TOPMOST / HWND_NOTOPMOST. */
static const char *hwnd(intptr_t h, char *buf)
{
    if (h < 0)
        sprintf(buf, "%ld", (long)h);
    else
        sprintf(buf, "0x%lx", (long)h);
    return buf;
}

/* A string argument as text: "..." or null. */
static const char *str(const char *s, char *buf, size_t n)
{
    if (!s)
        return "null";
    snprintf(buf, n, "\"%s\"", s);
    return buf;
}

static const char *wstr(const uint16_t *s, char *buf, size_t n)
{
    size_t i = 0;
    if (!s)
        return "null";
    buf[i++] = '"';
    for (; *s && i < n - 2; s++)
        buf[i++] = *s < 128 ? (char)*s : '?';
    buf[i++] = '"';
    buf[i] = 0;
    return buf;
}

intptr_t FindWindow(const char *lpClassName, const char *lpWindowName)
{
    char a[256], b[256];
    say("FindWindow(%s, %s)", str(lpClassName, a, sizeof a), str(lpWindowName, b, sizeof b));
    return WINDOW;
}

intptr_t FindWindowA(const char *lpClassName, const char *lpWindowName)
{
    return FindWindow(lpClassName, lpWindowName);
}

intptr_t FindWindowW(const uint16_t *lpClassName, const uint16_t *lpWindowName)
{
    char a[256], b[256];
    say("FindWindow(%s, %s)", wstr(lpClassName, a, sizeof a), wstr(lpWindowName, b, sizeof b));
    return WINDOW;
}

intptr_t GetActiveWindow(void)
{
    say("GetActiveWindow()");
    return WINDOW;
}

intptr_t GetForegroundWindow(void)
{
    say("GetForegroundWindow()");
    return WINDOW;
}

int SetForegroundWindow(intptr_t hWnd)
{
    char a[32];
    say("SetForegroundWindow(%s)", hwnd(hWnd, a));
    return 1;
}

int BringWindowToTop(intptr_t hWnd)
{
    char a[32];
    say("BringWindowToTop(%s)", hwnd(hWnd, a));
    return 1;
}

intptr_t SetFocus(intptr_t hWnd)
{
    char a[32];
    say("SetFocus(%s)", hwnd(hWnd, a));
    return WINDOW;
}

int ShowWindow(intptr_t hWnd, int nCmdShow)
{
    char a[32];
    say("ShowWindow(%s, %d)", hwnd(hWnd, a), nCmdShow);
    return 1; /* "was visible" */
}

int SetWindowPos(intptr_t hWnd, intptr_t hWndInsertAfter, int X, int Y, int cx, int cy,
                 unsigned uFlags)
{
    char a[32], b[32];
    say("SetWindowPos(%s, %s, %d, %d, %d, %d, 0x%x)", hwnd(hWnd, a), hwnd(hWndInsertAfter, b),
        X, Y, cx, cy, uFlags);
    return 1;
}

unsigned GetWindowThreadProcessId(intptr_t hWnd, unsigned *lpdwProcessId)
{
    char a[32];
    say("GetWindowThreadProcessId(%s)", hwnd(hWnd, a));
    if (lpdwProcessId)
        *lpdwProcessId = 1000;
    return 1001;
}

int AttachThreadInput(unsigned idAttach, unsigned idAttachTo, int fAttach)
{
    say("AttachThreadInput(%u, %u, %d)", idAttach, idAttachTo, fAttach);
    return 1;
}

int ShowCursor(int bShow)
{
    say("ShowCursor(%d)", bShow);
    return bShow ? 0 : -1; /* the display counter */
}

int SetCursorPos(int X, int Y)
{
    say("SetCursorPos(%d, %d)", X, Y);
    return 1;
}

void mouse_event(unsigned dwFlags, unsigned dx, unsigned dy, unsigned dwData, int dwExtraInfo)
{
    say("mouse_event(0x%x, %u, %u, %u, %d)", dwFlags, dx, dy, dwData, dwExtraInfo);
}

void keybd_event(unsigned char bVk, unsigned char bScan, unsigned dwFlags, int dwExtraInfo)
{
    say("keybd_event(0x%x, 0x%x, 0x%x, %d)", bVk, bScan, dwFlags, dwExtraInfo);
}
