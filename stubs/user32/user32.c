/* Stands in for: the two foreground-window calls of Windows' user32.dll that the program declares
 * (GetForegroundWindow, GetWindowThreadProcessId), because user32.dll is Windows-only. Over X11:
 *   GetForegroundWindow()            the window that has the input focus (0 when none, or no display);
 *   GetWindowThreadProcessId(w, &p)  p = _NET_WM_PID of w or of its nearest ancestor that has one; returns that
 *                                    pid as the "thread id" (a process's main thread has its pid as id on Linux),
 *                                    0 (and p = 0) when no pid is found.
 * Mono loads it through a dllmap of user32.dll in the program's config.
 * Build: gcc -shared -fPIC -o libuser32.so user32.c -lX11
 */
#include <pthread.h>
#include <stdint.h>
#include <X11/Xlib.h>
#include <X11/Xatom.h>

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static Display *display;

/* Windows may close meanwhile: an X error must not end the program (Xlib's default handler exits). */
static int ignore_error(Display *d, XErrorEvent *e)
{
    (void)d;
    (void)e;
    return 0;
}

static Display *open_display(void)
{
    if (!display)
        display = XOpenDisplay(NULL);
    return display;
}

void *GetForegroundWindow(void)
{
    Window focus = None;
    int revert;

    pthread_mutex_lock(&lock);
    if (open_display()) {
        int (*previous)(Display *, XErrorEvent *) = XSetErrorHandler(ignore_error);
        XGetInputFocus(display, &focus, &revert);
        XSync(display, False);
        XSetErrorHandler(previous);
        if (focus == PointerRoot)
            focus = None;
    }
    pthread_mutex_unlock(&lock);
    return (void *)(uintptr_t)focus;
}

static unsigned long window_pid(Window w, Atom net_wm_pid)
{
    Atom type;
    int format;
    unsigned long count, after, pid = 0;
    unsigned char *data = NULL;

    if (XGetWindowProperty(display, w, net_wm_pid, 0, 1, False, XA_CARDINAL, &type, &format,
                           &count, &after, &data) == Success && data) {
        if (type == XA_CARDINAL && format == 32 && count == 1)
            pid = *(unsigned long *)data;
        XFree(data);
    }
    return pid;
}

unsigned int GetWindowThreadProcessId(void *hwnd, unsigned int *process_id)
{
    Window w = (Window)(uintptr_t)hwnd;
    unsigned long pid = 0;

    pthread_mutex_lock(&lock);
    if (w != None && open_display()) {
        int (*previous)(Display *, XErrorEvent *) = XSetErrorHandler(ignore_error);
        Atom net_wm_pid = XInternAtom(display, "_NET_WM_PID", False);
        while (w != None && !(pid = window_pid(w, net_wm_pid))) {
            Window root, parent, *children = NULL;
            unsigned int n;
            if (!XQueryTree(display, w, &root, &parent, &children, &n))
                break;
            if (children)
                XFree(children);
            w = parent == root ? None : parent;
        }
        XSync(display, False);
        XSetErrorHandler(previous);
    }
    pthread_mutex_unlock(&lock);
    if (process_id)
        *process_id = (unsigned int)pid;
    return (unsigned int)pid;
}
