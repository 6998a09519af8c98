/* Stand-in for Windows' user32.dll: only the functions that the project's DllImports call.
 * There is no window system here. Each process has one window of its own, whose handle is
 * non-zero and names the process ((pid << 4) | 1), so that a handle handed to a child on its
 * command line still says whose window it is. Window styles are kept per handle in this process;
 * parenting, placement and focus calls succeed and change nothing on screen. */
#include <stdint.h>
#include <unistd.h>

typedef struct { int32_t left, top, right, bottom; } RECT;

#define MAX_WINDOWS 64
static struct { intptr_t hwnd; intptr_t longs[3]; } windows[MAX_WINDOWS];

static intptr_t own_window(void) { return ((intptr_t)getpid() << 4) | 1; }

static intptr_t *slot(intptr_t hwnd, int index)
{
    int i, k;
    k = index == -16 ? 0 : index == -20 ? 1 : 2; /* GWL_STYLE, GWL_EXSTYLE, anything else */
    for (i = 0; i < MAX_WINDOWS; i++) {
        if (windows[i].hwnd == hwnd) return &windows[i].longs[k];
        if (windows[i].hwnd == 0) {
            windows[i].hwnd = hwnd;
            windows[i].longs[0] = 0x10CF0000; /* WS_VISIBLE | WS_OVERLAPPEDWINDOW */
            return &windows[i].longs[k];
        }
    }
    return &windows[MAX_WINDOWS - 1].longs[k];
}

intptr_t GetActiveWindow(void) { return own_window(); }
intptr_t SetFocus(intptr_t hwnd) { return own_window(); }
intptr_t SetParent(intptr_t child, intptr_t parent) { return own_window(); }
int SetWindowPos(intptr_t hwnd, intptr_t after, int x, int y, int cx, int cy, unsigned flags) { return 1; }
int ShowWindow(intptr_t hwnd, int cmd) { return 1; }
intptr_t GetWindowLongPtr(intptr_t hwnd, int index) { return *slot(hwnd, index); }
int32_t GetWindowLong(intptr_t hwnd, int index) { return (int32_t)*slot(hwnd, index); }
intptr_t SetWindowLongPtr(intptr_t hwnd, int index, intptr_t value)
{
    intptr_t *p = slot(hwnd, index), old = *p;
    *p = value;
    return old;
}
int32_t SetWindowLong(intptr_t hwnd, int index, int32_t value) { return (int32_t)SetWindowLongPtr(hwnd, index, value); }
int GetClientRect(intptr_t hwnd, RECT *rect)
{
    rect->left = 0; rect->top = 0; rect->right = 1024; rect->bottom = 768;
    return 1;
}
unsigned GetWindowThreadProcessId(intptr_t hwnd, void *pid) { return (unsigned)(hwnd >> 4); }
int AttachThreadInput(unsigned from, unsigned to, int attach) { return 1; }
