/*
 * Stand-in for the Windows API (user32.dll, kernel32.dll) under Mono on Linux.
 * It is not Windows: it exports only the functions Keyboard Overdrive imports, and
 * Mono's dllmap (src/App.config) sends the program's DllImports here.
 *
 * Input:  the file named by KO_INPUT, one event a line, read as it grows:
 *           down KEY | up KEY            KEY: a Keys name (A, Space, LControlKey...) or a number
 *           mousedown BUTTON | mouseup BUTTON    BUTTON: left, right or middle
 *           move X Y                     the cursor moves to X,Y
 *           window MODULE TITLE...       the foreground window is now TITLE of MODULE
 *         Lines are delivered to the low-level hook procedures on the thread that
 *         installed them, whenever that thread calls into this library.
 *         GetAsyncKeyState follows the keys delivered; GetKeyState, the calling thread's
 *         view, only while one of the program's own windows is in front.
 * Output: the file named by KO_OUTPUT gets a line for every input sent (SendInput,
 *         SetCursorPos), every delivered event a hook swallowed, and every session,
 *         wallpaper or eject request.
 */
#define _GNU_SOURCE
#include <stdarg.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <pthread.h>
#include <unistd.h>
#include <sys/statvfs.h>
#include <sys/syscall.h>

typedef uint16_t WCHAR;
typedef intptr_t (*HOOKPROC)(int code, uintptr_t wParam, intptr_t lParam);

typedef struct { int32_t left, top, right, bottom; } RECT;
typedef struct { int32_t x, y; } POINT;
typedef struct { uint32_t vkCode, scanCode, flags, time; uintptr_t extra; } KBDLLHOOKSTRUCT;
typedef struct { POINT pt; uint32_t mouseData, flags, time; uintptr_t extra; } MSLLHOOKSTRUCT;
typedef struct { int32_t dx, dy; uint32_t mouseData, flags, time; uintptr_t extra; } MOUSEINPUT;
typedef struct { uint16_t vk, scan; uint32_t flags, time; uintptr_t extra; } KEYBDINPUT;
typedef struct { uint32_t type; union { MOUSEINPUT mi; KEYBDINPUT ki; } u; } INPUT;

#define WM_KEYDOWN 0x100
#define WM_KEYUP 0x101
#define WM_MOUSEMOVE 0x200
#define KEYEVENTF_KEYUP 2
#define KEYEVENTF_UNICODE 4
#define MOUSEEVENTF_MOVE 1
#define FOREIGN_BASE 0x7f000000

/* ---------- keys ---------- */

static const struct { const char *name; int vk; } key_names[] = {
    {"Back", 8}, {"Tab", 9}, {"Return", 13}, {"Enter", 13}, {"ShiftKey", 16}, {"ControlKey", 17},
    {"Menu", 18}, {"Pause", 19}, {"Capital", 20}, {"CapsLock", 20}, {"Escape", 27}, {"Space", 32},
    {"PageUp", 33}, {"PageDown", 34}, {"End", 35}, {"Home", 36}, {"Left", 37}, {"Up", 38},
    {"Right", 39}, {"Down", 40}, {"Insert", 45}, {"Delete", 46}, {"LWin", 91}, {"RWin", 92},
    {"Apps", 93}, {"Multiply", 106}, {"Add", 107}, {"Subtract", 109}, {"Decimal", 110},
    {"Divide", 111}, {"NumLock", 144}, {"Scroll", 145}, {"LShiftKey", 160}, {"RShiftKey", 161},
    {"LControlKey", 162}, {"RControlKey", 163}, {"LMenu", 164}, {"RMenu", 165},
    {"OemSemicolon", 186}, {"Oemplus", 187}, {"Oemcomma", 188}, {"OemMinus", 189},
    {"OemPeriod", 190}, {"OemQuestion", 191}, {"Oemtilde", 192}, {"OemOpenBrackets", 219},
    {"OemPipe", 220}, {"OemCloseBrackets", 221}, {"OemQuotes", 222},
};

static int key_code(const char *name)
{
    size_t i;
    if (name[0] >= '0' && name[0] <= '9')
        return (int)strtol(name, NULL, 0);
    if (strlen(name) == 1 && name[0] >= 'A' && name[0] <= 'Z')
        return name[0];
    if (strlen(name) == 2 && name[0] == 'D' && name[1] >= '0' && name[1] <= '9')
        return name[1];
    if (name[0] == 'F' && atoi(name + 1) >= 1 && atoi(name + 1) <= 24)
        return 111 + atoi(name + 1);
    if (strncmp(name, "NumPad", 6) == 0)
        return 96 + atoi(name + 6);
    for (i = 0; i < sizeof key_names / sizeof key_names[0]; i++)
        if (strcasecmp(name, key_names[i].name) == 0)
            return key_names[i].vk;
    return 0;
}

static void key_name(int vk, char *out)
{
    size_t i;
    if ((vk >= 'A' && vk <= 'Z')) { sprintf(out, "%c", vk); return; }
    if (vk >= '0' && vk <= '9') { sprintf(out, "D%c", vk); return; }
    if (vk >= 112 && vk <= 135) { sprintf(out, "F%d", vk - 111); return; }
    if (vk >= 96 && vk <= 105) { sprintf(out, "NumPad%d", vk - 96); return; }
    for (i = 0; i < sizeof key_names / sizeof key_names[0]; i++)
        if (key_names[i].vk == vk) { strcpy(out, key_names[i].name); return; }
    sprintf(out, "%d", vk);
}

/* ---------- state ---------- */

static pthread_mutex_t lock = PTHREAD_RECURSIVE_MUTEX_INITIALIZER_NP;
static HOOKPROC keyboard_hook, mouse_hook;
static pthread_t hook_thread;
static int hooks_installed, pumping;
static long feed_offset;
static unsigned char key_down[256];
/* What the hook thread's GetKeyState sees: it follows key_down only while one of the program's own windows is in front. */
static unsigned char thread_key_down[256];
static POINT cursor;

/* Foreign windows are named by the feed; the program's own handles get a row as it touches them. */
#define MAX_WINDOWS 256
static struct window {
    intptr_t hwnd;
    char module[256];
    WCHAR title[256];
    int visible, iconic, zoomed;
} windows[MAX_WINDOWS];
static int window_count;
static intptr_t foreground;
static WCHAR wallpaper[260];

static void output(const char *format, ...)
{
    const char *path = getenv("KO_OUTPUT");
    FILE *file;
    va_list args;
    if (path == NULL || (file = fopen(path, "a")) == NULL)
        return;
    va_start(args, format);
    vfprintf(file, format, args);
    va_end(args);
    fputc('\n', file);
    fclose(file);
}

static struct window *find_window(intptr_t hwnd, int create)
{
    int i;
    for (i = 0; i < window_count; i++)
        if (windows[i].hwnd == hwnd)
            return &windows[i];
    if (!create || hwnd == 0 || window_count == MAX_WINDOWS)
        return NULL;
    memset(&windows[window_count], 0, sizeof windows[0]);
    windows[window_count].hwnd = hwnd;
    windows[window_count].visible = 1;
    return &windows[window_count++];
}

static void utf16_from(WCHAR *out, size_t size, const char *text)
{
    size_t i;
    for (i = 0; i + 1 < size && text[i]; i++)
        out[i] = (unsigned char)text[i];
    out[i] = 0;
}

static size_t utf16_length(const WCHAR *text)
{
    size_t n = 0;
    while (text[n]) n++;
    return n;
}

/* ---------- feed delivery ---------- */

/* Calls a hook procedure without holding the lock, so that other threads may call in meanwhile. */
static int call_hook(HOOKPROC hook, uintptr_t message, void *data)
{
    intptr_t result;
    if (hook == NULL)
        return 0;
    pthread_mutex_unlock(&lock);
    result = hook(0, message, (intptr_t)data);
    pthread_mutex_lock(&lock);
    return result != 0;
}

static int deliver_key(int vk, int up)
{
    KBDLLHOOKSTRUCT data = { (uint32_t)vk, 0, up ? 0x80u : 0u, 0, 0 };
    int swallowed = call_hook(keyboard_hook, up ? WM_KEYUP : WM_KEYDOWN, &data);
    int generic = (vk >= 160 && vk <= 165) ? 16 + (vk - 160) / 2 : 0;
    char name[32];
    key_down[vk & 255] = !up;
    if (generic)
        key_down[generic] = key_down[160 + (generic - 16) * 2] || key_down[161 + (generic - 16) * 2];
    if (foreground < FOREIGN_BASE)
        memcpy(thread_key_down, key_down, sizeof key_down);
    key_name(vk, name);
    if (swallowed)
        output("swallowed %s %s", up ? "up" : "down", name);
    return swallowed;
}

static void deliver_mouse(uintptr_t message, const char *what)
{
    MSLLHOOKSTRUCT data = { cursor, 0, 0, 0, 0 };
    if (call_hook(mouse_hook, message, &data))
        output("swallowed mouse %s", what);
}

static void deliver_line(char *line)
{
    char verb[32], arg[256];
    int x, y, consumed = 0;
    arg[0] = 0;
    if (sscanf(line, "%31s %255s%n", verb, arg, &consumed) < 1)
        return;
    if (strcmp(verb, "down") == 0 || strcmp(verb, "up") == 0) {
        deliver_key(key_code(arg), verb[0] == 'u');
    } else if (strcmp(verb, "mousedown") == 0 || strcmp(verb, "mouseup") == 0) {
        int up = verb[5] == 'u';
        uintptr_t message = strcmp(arg, "right") == 0 ? 0x204 : strcmp(arg, "middle") == 0 ? 0x207 : 0x201;
        char what[300];
        snprintf(what, sizeof what, "%s %s", arg, up ? "up" : "down");
        deliver_mouse(message + up, what);
    } else if (strcmp(verb, "move") == 0 && sscanf(line, "%*s %d %d", &x, &y) == 2) {
        cursor.x = x;
        cursor.y = y;
        deliver_mouse(WM_MOUSEMOVE, "move");
    } else if (strcmp(verb, "window") == 0) {
        const char *title = line + consumed;
        struct window *w;
        int i;
        while (*title == ' ') title++;
        for (i = 0, w = NULL; i < window_count && w == NULL; i++)
            if (windows[i].hwnd >= FOREIGN_BASE && strcmp(windows[i].module, arg) == 0)
                w = &windows[i];
        if (w == NULL)
            w = find_window(FOREIGN_BASE + window_count, 1);
        if (w == NULL)
            return;
        snprintf(w->module, sizeof w->module, "%s", arg);
        utf16_from(w->title, 256, title);
        foreground = w->hwnd;
    }
}

/* Delivers the feed's new lines when called on the thread that installed the hooks. */
static void pump(void)
{
    const char *path = getenv("KO_INPUT");
    FILE *file;
    char line[1024];
    if (!hooks_installed || pumping || !pthread_equal(pthread_self(), hook_thread) || path == NULL)
        return;
    if ((file = fopen(path, "r")) == NULL)
        return;
    pumping = 1;
    fseek(file, feed_offset, SEEK_SET);
    while (fgets(line, sizeof line, file) != NULL && strchr(line, '\n') != NULL) {
        feed_offset = ftell(file);
        line[strcspn(line, "\r\n")] = 0;
        deliver_line(line);
    }
    fclose(file);
    pumping = 0;
}

#define ENTER pthread_mutex_lock(&lock); pump()
#define RETURN(value) do { __typeof__(value) result_ = (value); pthread_mutex_unlock(&lock); return result_; } while (0)

/* ---------- user32: hooks and input ---------- */

intptr_t SetWindowsHookExW(int id, HOOKPROC proc, intptr_t module, uint32_t thread)
{
    ENTER;
    (void)module; (void)thread;
    if (id == 13) keyboard_hook = proc;
    else if (id == 14) mouse_hook = proc;
    else RETURN((intptr_t)0);
    hook_thread = pthread_self();
    if (!hooks_installed) {
        const char *path = getenv("KO_INPUT");
        FILE *file = path ? fopen(path, "r") : NULL;
        if (file) { fseek(file, 0, SEEK_END); feed_offset = ftell(file); fclose(file); }
        hooks_installed = 1;
    }
    RETURN((intptr_t)id);
}

int UnhookWindowsHookEx(intptr_t hook)
{
    ENTER;
    if (hook == 13) keyboard_hook = NULL;
    if (hook == 14) mouse_hook = NULL;
    RETURN(1);
}

intptr_t CallNextHookEx(intptr_t hook, int code, uintptr_t wParam, intptr_t lParam)
{
    (void)hook; (void)code; (void)wParam; (void)lParam;
    return 0;
}

int16_t GetKeyState(int vk)
{
    ENTER;
    RETURN((int16_t)(thread_key_down[vk & 255] ? 0x8000 : 0));
}

int16_t GetAsyncKeyState(int vk)
{
    ENTER;
    RETURN((int16_t)(key_down[vk & 255] ? 0x8000 : 0));
}

uint32_t SendInput(uint32_t count, INPUT *inputs, int size)
{
    uint32_t i;
    ENTER;
    (void)size;
    for (i = 0; i < count; i++) {
        const char *direction;
        if (inputs[i].type == 1) {
            KEYBDINPUT *ki = &inputs[i].u.ki;
            char name[32];
            direction = (ki->flags & KEYEVENTF_KEYUP) ? "up" : "down";
            if (ki->flags & KEYEVENTF_UNICODE) {
                char text[8];
                WCHAR c[2] = { ki->scan, 0 };
                snprintf(text, sizeof text, "%c", c[0] < 128 ? (char)c[0] : '?');
                output("send %s '%s'", direction, text);
            } else {
                key_name(ki->vk, name);
                output("send %s %s", direction, name);
            }
        } else if (inputs[i].type == 0) {
            MOUSEINPUT *mi = &inputs[i].u.mi;
            static const char *buttons[] = { "move", "left down", "left up", "right down", "right up", "middle down", "middle up" };
            int bit;
            for (bit = 0; bit < 7; bit++)
                if (mi->flags & (1u << bit)) {
                    if (bit == 0) {
                        cursor.x += mi->dx;
                        cursor.y += mi->dy;
                        output("send mouse move %d %d", mi->dx, mi->dy);
                    } else {
                        output("send mouse %s", buttons[bit]);
                    }
                }
        }
    }
    RETURN(count);
}

int GetCursorPos(POINT *point)
{
    ENTER;
    *point = cursor;
    RETURN(1);
}

int SetCursorPos(int x, int y)
{
    ENTER;
    cursor.x = x;
    cursor.y = y;
    output("cursor %d %d", x, y);
    RETURN(1);
}

/* ---------- user32: windows ---------- */

intptr_t GetForegroundWindow(void)
{
    ENTER;
    RETURN(foreground);
}

int SetForegroundWindow(intptr_t hwnd)
{
    ENTER;
    if (find_window(hwnd, 1) != NULL)
        foreground = hwnd;
    RETURN(1);
}

intptr_t GetActiveWindow(void) { return GetForegroundWindow(); }
intptr_t GetFocus(void) { return GetForegroundWindow(); }
intptr_t SetActiveWindow(intptr_t hwnd) { intptr_t old = GetForegroundWindow(); SetForegroundWindow(hwnd); return old; }
intptr_t SetFocus(intptr_t hwnd) { return SetActiveWindow(hwnd); }
int BringWindowToTop(intptr_t hwnd) { return SetForegroundWindow(hwnd); }
intptr_t GetDesktopWindow(void) { return 0x10010; }

intptr_t GetWindow(intptr_t hwnd, uint32_t command)
{
    (void)hwnd; (void)command;
    ENTER;
    RETURN((intptr_t)0);
}

int IsWindow(intptr_t hwnd)
{
    ENTER;
    RETURN(hwnd == 0x10010 || find_window(hwnd, 0) != NULL);
}

int GetWindowTextLengthW(intptr_t hwnd)
{
    struct window *w;
    ENTER;
    w = find_window(hwnd, 0);
    RETURN(w ? (int)utf16_length(w->title) : 0);
}

int GetWindowTextW(intptr_t hwnd, WCHAR *text, int size)
{
    struct window *w;
    int n = 0;
    ENTER;
    w = find_window(hwnd, 0);
    if (size > 0) {
        while (w && n + 1 < size && w->title[n]) { text[n] = w->title[n]; n++; }
        text[n] = 0;
    }
    RETURN(n);
}

int SetWindowTextW(intptr_t hwnd, const WCHAR *text)
{
    struct window *w;
    size_t n = 0;
    ENTER;
    if ((w = find_window(hwnd, 1)) != NULL) {
        while (n + 1 < 256 && text[n]) { w->title[n] = text[n]; n++; }
        w->title[n] = 0;
    }
    RETURN(w != NULL);
}

int ShowWindow(intptr_t hwnd, int command)
{
    struct window *w;
    int was_visible;
    ENTER;
    if ((w = find_window(hwnd, 1)) == NULL)
        RETURN(0);
    was_visible = w->visible;
    w->visible = command != 0;
    w->iconic = command == 2 || command == 6 || command == 7 || command == 11;
    w->zoomed = command == 3;
    RETURN(was_visible);
}

int IsWindowVisible(intptr_t hwnd) { struct window *w; ENTER; w = find_window(hwnd, 0); RETURN(w ? w->visible : 0); }
int IsIconic(intptr_t hwnd) { struct window *w; ENTER; w = find_window(hwnd, 0); RETURN(w ? w->iconic : 0); }
int IsZoomed(intptr_t hwnd) { struct window *w; ENTER; w = find_window(hwnd, 0); RETURN(w ? w->zoomed : 0); }

int GetWindowRect(intptr_t hwnd, RECT *rect)
{
    RECT screen = { 0, 0, 1024, 768 };
    ENTER;
    (void)hwnd;
    *rect = screen;
    RETURN(1);
}

int GetClientRect(intptr_t hwnd, RECT *rect) { return GetWindowRect(hwnd, rect); }
int ClientToScreen(intptr_t hwnd, POINT *point) { (void)hwnd; (void)point; return 1; }

uint32_t GetWindowThreadProcessId(intptr_t hwnd, uint32_t *process)
{
    ENTER;
    if (process)
        *process = (uint32_t)hwnd;
    RETURN((uint32_t)hwnd);
}

int AttachThreadInput(uint32_t attach, uint32_t to, int doAttach) { (void)attach; (void)to; (void)doAttach; return 1; }

intptr_t SendMessageW(intptr_t hwnd, uint32_t message, uintptr_t wParam, intptr_t lParam)
{
    (void)hwnd; (void)message; (void)wParam; (void)lParam;
    ENTER;
    RETURN((intptr_t)0);
}

/* ---------- user32: session ---------- */

int SystemParametersInfoW(uint32_t action, uint32_t param, WCHAR *value, uint32_t winIni)
{
    size_t n = 0;
    ENTER;
    (void)winIni;
    if (action == 0x73) {
        while (n + 1 < param && wallpaper[n]) { value[n] = wallpaper[n]; n++; }
        if (param > 0) value[n] = 0;
        RETURN(1);
    }
    if (action == 0x14) {
        char text[260];
        while (n + 1 < 260 && value[n]) { wallpaper[n] = value[n]; text[n] = (char)value[n]; n++; }
        wallpaper[n] = 0;
        text[n] = 0;
        output("wallpaper %s", text);
        RETURN(1);
    }
    RETURN(0);
}

int LockWorkStation(void) { ENTER; output("lock"); RETURN(1); }
int ExitWindowsEx(uint32_t flags, uint32_t reason) { ENTER; (void)reason; output("exitwindows %u", flags); RETURN(1); }

/* ---------- kernel32 ---------- */

uint32_t GetCurrentThreadId(void) { return (uint32_t)syscall(SYS_gettid); }
intptr_t GetModuleHandleW(const WCHAR *name) { (void)name; return 0x400000; }

intptr_t OpenProcess(uint32_t access, int inherit, uint32_t process)
{
    (void)access; (void)inherit;
    return (intptr_t)process;
}

int QueryFullProcessImageNameW(intptr_t process, uint32_t flags, WCHAR *name, uint32_t *size)
{
    struct window *w;
    ENTER;
    (void)flags;
    w = find_window(process, 0);
    if (w == NULL || *size == 0)
        RETURN(0);
    utf16_from(name, *size, w->module);
    *size = (uint32_t)utf16_length(name);
    RETURN(1);
}

int CloseHandle(intptr_t handle) { (void)handle; return 1; }

int GetVolumeInformationW(const WCHAR *root, WCHAR *name, uint32_t nameSize, uint32_t *serial,
                          uint32_t *maxLength, uint32_t *flags, WCHAR *fsName, uint32_t fsNameSize)
{
    char path[260];
    struct statvfs info;
    size_t n = 0;
    (void)name; (void)nameSize; (void)maxLength; (void)flags; (void)fsName; (void)fsNameSize;
    while (n + 1 < sizeof path && root[n] && root[n] != '\\') { path[n] = (char)root[n]; n++; }
    path[n] = 0;
    if (statvfs(n ? path : "/", &info) != 0)
        return 0;
    if (serial)
        *serial = (uint32_t)(info.f_fsid ^ (info.f_fsid >> 32));
    return 1;
}

/* A volume opened as \\.\X: can be ejected; nothing else opens. */
static char opened_drive[8];

intptr_t CreateFileW(const WCHAR *name, uint32_t access, uint32_t share, void *security,
                     uint32_t disposition, uint32_t attributes, intptr_t templateFile)
{
    (void)access; (void)share; (void)security; (void)disposition; (void)attributes; (void)templateFile;
    if (name[0] != '\\' || name[1] != '\\' || name[2] != '.' || name[3] != '\\' || name[4] == 0)
        return -1;
    snprintf(opened_drive, sizeof opened_drive, "%c:", (char)name[4]);
    return 0x5000;
}

int DeviceIoControl(intptr_t device, uint32_t code, void *in, uint32_t inSize, void *out,
                    uint32_t outSize, uint32_t *returned, void *overlapped)
{
    (void)in; (void)inSize; (void)out; (void)outSize; (void)overlapped;
    if (device != 0x5000)
        return 0;
    if (returned) *returned = 0;
    if (code == 0x2D4808) {
        ENTER;
        output("eject %s", opened_drive);
        RETURN(1);
    }
    return 1;
}
