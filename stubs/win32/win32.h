/*
 * Stand-in for Windows (not Windows, not Wine): the declarations shared by the files of
 * stubs/win32. The library answers the program's DllImports from a small model of a Windows
 * desktop read from a text file (see desktop.txt) and prints every change on standard error.
 */
#ifndef WIN32_STANDIN_H
#define WIN32_STANDIN_H
#include <errno.h>
#include <stdint.h>
#include <stddef.h>
#include <sys/types.h>

#define API __attribute__((visibility("default")))

typedef int32_t BOOL;
typedef uint32_t DWORD;
typedef uint16_t WCHAR;
typedef uintptr_t HANDLE;	/* HWND, HDC, HMONITOR, ... */
typedef struct { int32_t left, top, right, bottom; } RECT;
typedef struct { int32_t x, y; } POINT;

/* Windows' last error lives in last_error; errno carries it back to Mono, which reads errno for
   Marshal.GetLastWin32Error. Every entry point returns through RET/RETV. */
extern __thread DWORD last_error;
#define RET(v) do { errno = (int)last_error; return (v); } while (0)
#define RETV do { errno = (int)last_error; return; } while (0)
#define FAIL(code, v) do { last_error = (code); RET(v); } while (0)

#define ERROR_FILE_NOT_FOUND 2
#define ERROR_ACCESS_DENIED 5
#define ERROR_INVALID_HANDLE 6
#define ERROR_NOT_SUPPORTED 50
#define ERROR_INVALID_PARAMETER 87
#define ERROR_INSUFFICIENT_BUFFER 122
#define ERROR_PARTIAL_COPY 299
#define ERROR_MR_MID_NOT_FOUND 317
#define ERROR_INVALID_ADDRESS 487
#define ERROR_NOACCESS 998
#define ERROR_INVALID_WINDOW_HANDLE 1400
#define ERROR_INVALID_HOOK_HANDLE 1404
#define ERROR_HOTKEY_ALREADY_REGISTERED 1409
#define ERROR_INVALID_INDEX 1413
#define ERROR_HOTKEY_NOT_REGISTERED 1419

#define WS_POPUP 0x80000000u
#define WS_CHILD 0x40000000u
#define WS_MINIMIZE 0x20000000u
#define WS_VISIBLE 0x10000000u
#define WS_MAXIMIZE 0x01000000u
#define WS_CAPTION 0x00C00000u
#define WS_THICKFRAME 0x00040000u
#define WS_EX_TOPMOST 0x8u
#define WS_EX_TOOLWINDOW 0x80u
#define LVS_SMALLICON 0x2u
#define LVS_AUTOARRANGE 0x100u

/* ---- the model (model.c) ---- */
typedef struct {
	HANDLE h, parent;
	char cls[64], title[256];	/* UTF-8 */
	int prog;			/* index into progs */
	RECT rc;			/* restored rectangle, screen coordinates */
	uint32_t style, exstyle, clsstyle;
	int cloaked, restoremax;
	intptr_t user;
} Win;

typedef struct { char name[64], path[600]; pid_t pid; } Prog;
typedef struct { char name[260]; int x, y; uint32_t state; } Icon;
typedef struct { char ext[16]; int prog; } Assoc;

typedef struct {
	int w, h;			/* screen */
	RECT work;
	uint32_t colour;		/* COLORREF 0x00BBGGRR */
	char wallpaper[512];
	int wpstyle, wptile;
	int animation;
	DWORD fglock;
	int ime;
	Win win[64]; int nwin;
	int z[64]; int nz;		/* top-level windows front to back; Progman is last */
	Prog prog[16]; int nprog;
	Icon icon[256]; int nicon;
	int iconsize;
	uint32_t lvexstyle;
	Assoc assoc[16]; int nassoc;
	HANDLE fg;			/* foreground window, may be a window the model does not know */
	int progman, defview, listview;	/* indexes into win */
	uint32_t syscolour[31];
} Model;

extern Model M;
#define DESKTOP_WINDOW ((HANDLE)0x10010)

void model(void);			/* loads the model once; takes no lock */
void lock(void);
void unlock(void);
void say(const char *fmt, ...) __attribute__((format(printf, 1, 2)));
Win *win_of(HANDLE h);			/* a live model window, or NULL */
int known(HANDLE h);			/* a model window, live or gone */
int prog_alive(int p);
const char *wtitle(HANDLE h);
void to_top(int i);
void cur_rect(Win *w, RECT *r);
void activate_next(int except);
int is_desktop_part(HANDLE h);
void arrange(void);
int lv_cellw(void);
void lv_rect(int i, int code, RECT *r);
void desktop_read(void);		/* the desktop colour and wallpaper others wrote to the registry (model.c) */
void reg_set(const char *key, const char *name, const char *value);	/* HKCU, as Mono keeps it (model.c) */
void show_desktop(const char *t);	/* the shell's "show desktop", as Win+D (user32.c) */
void shell_start(void);			/* starts answering the shell's names (other.c) */
const char *libdir(void);

/* strings */
int u16len(const WCHAR *s);
void u16to8(const WCHAR *s, char *out, size_t n);
int u8to16(const char *s, WCHAR *out, int n);	/* returns the length written, without NUL */

/* handles of kernel objects (kernel32.c) */
enum { H_PROCESS = 1, H_TOKEN, H_POWER };
int handle_new(int type, pid_t pid);
int handle_type(HANDLE h, pid_t *pid);
int handle_close(HANDLE h);
void *remote_ptr(pid_t pid, uintptr_t addr, size_t n);

/* X11 (x11.c) */
int x_grab(unsigned mod, unsigned vk, int grab);	/* 0: another X client holds the key */
void x_hooks_changed(void);
void x_post(HANDLE hwnd, uint32_t msg, uintptr_t w, intptr_t l);
HANDLE x_window_at(int x, int y);

/* hot keys (user32.c, read by x11.c under lock) */
typedef struct { HANDLE hwnd; int id; unsigned mod, vk; int state; } HotKey;	/* state: 0 free, 1 grabbed */
extern HotKey hotkeys[64];
const char *vk_name(unsigned vk);
unsigned long vk_keysym(unsigned vk);
void key_text(unsigned mod, unsigned vk, char *out, size_t n);

/* low-level mouse hooks (user32.c): x11.c follows the pointer while mouse_hooks > 0 (under lock) */
extern int mouse_hooks;
void mouse_event(uint32_t msg, int x, int y, int data);	/* data: the high word of mouseData */

/* gdi (gdi32.c) */
int render_desktop(void *graphics, int dx, int dy);
#endif
