/* Stand-in for Windows' user32.dll: the calls the scripts make through [DllImport("user32.dll")]
 * (FocusWindow, MHAlwaysOnTop). Built as libuser32.so, which Mono finds on LD_LIBRARY_PATH.
 * Each function prints "[user32] Name(args)" on stdout and answers as a Windows desktop with one
 * window (the program's, handle 0x10001) would. Nothing is moved, clicked or typed.
 * Types: HWND/IntPtr = intptr_t, BOOL/bool = int, UINT/uint = unsigned.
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

intptr_t GetActiveWindow(void)
{
    say("GetActiveWindow()");
    return WINDOW;
}

int SetWindowPos(intptr_t hWnd, intptr_t hWndInsertAfter, int X, int Y, int cx, int cy,
                 unsigned uFlags)
{
    char a[32], b[32];
    say("SetWindowPos(%s, %s, %d, %d, %d, %d, 0x%x)", hwnd(hWnd, a), hwnd(hWndInsertAfter, b),
        X, Y, cx, cy, uFlags);
    return 1;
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
