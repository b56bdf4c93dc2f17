/*
 * Stand-in for Windows (not Windows, not Wine): the user32.dll entry points the program
 * declares. They read and change the model of model.c; windows the model does not know (the
 * program's own forms under Mono) are treated as valid windows, quietly.
 */
#define _GNU_SOURCE
#include "win32.h"
#include <fcntl.h>
#include <poll.h>
#include <pthread.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/stat.h>
#include <time.h>
#include <unistd.h>

#define LVIS_SELECTED 2u

HotKey hotkeys[64];
static int nhooks, nhooks_peak;
int dc_count(int peak);
HANDLE dc_new(HANDLE hwnd);
int dc_release(HANDLE hdc);

/* A failed or quiet answer for a window that is not a live model window: 0 or a gone model
   window is an invalid handle, anything else is a window of the program. */
#define NOT_MODEL(h, failval, quietval) do { unlock(); if (!(h) || known(h)) FAIL(ERROR_INVALID_WINDOW_HANDLE, failval); RET(quietval); } while (0)

static int idx(Win *w) { return (int)(w - M.win); }

static int border(Win *w) { return (w->style & WS_THICKFRAME) ? 8 : (w->style & (WS_CAPTION | 0x00800000u)) ? 3 : 0; }

/* ---- windows ---- */
API DWORD GetWindowThreadProcessId(HANDLE h, DWORD *pid)
{
	model();
	lock();
	Win *w = win_of(h);
	if (!w) {
		if (pid) *pid = 0;
		unlock();
		if (!h || known(h)) FAIL(ERROR_INVALID_WINDOW_HANDLE, 0);
		if (pid) *pid = getpid();	/* a window of the program, made by its main thread */
		RET(getpid());
	}
	pid_t p = M.prog[w->prog].pid;
	if (pid) *pid = p;
	unlock();
	RET(p);				/* each owning program is single-threaded: thread id = pid */
}

static int match(Win *w, const WCHAR *cls, const WCHAR *title)
{
	char c[256];
	if (cls) { u16to8(cls, c, sizeof c); if (strcasecmp(c, w->cls)) return 0; }
	if (title) { u16to8(title, c, sizeof c); if (strcasecmp(c, w->title)) return 0; }
	return prog_alive(w->prog);
}

API HANDLE FindWindowExW(HANDLE parent, HANDLE after, const WCHAR *cls, const WCHAR *title)
{
	model();
	lock();
	HANDLE r = 0;
	int started = !after;
	if (!parent || parent == M.win[0].h) {
		for (int j = 0; j < M.nz && !r; j++) {
			Win *w = &M.win[M.z[j]];
			if (started && match(w, cls, title)) r = w->h;
			if (w->h == after) started = 1;
		}
	} else if (win_of(parent)) {
		for (int i = 0; i < M.nwin && !r; i++) {
			Win *w = &M.win[i];
			if (w->parent != parent) continue;
			if (started && match(w, cls, title)) r = w->h;
			if (w->h == after) started = 1;
		}
	}
	unlock();
	RET(r);
}

API HANDLE FindWindowW(const WCHAR *cls, const WCHAR *title) { return FindWindowExW(0, 0, cls, title); }

API BOOL EnumWindows(BOOL (*cb)(HANDLE, int32_t), int32_t lp)
{
	model();
	HANDLE list[64];
	int n = 0;
	lock();
	for (int j = 0; j < M.nz; j++) if (prog_alive(M.win[M.z[j]].prog)) list[n++] = M.win[M.z[j]].h;
	unlock();
	for (int i = 0; i < n; i++) if (!cb(list[i], lp)) RET(0);
	RET(1);
}

static int copy_text(const char *s, WCHAR *buf, int n)
{
	if (!buf || n <= 0) return 0;
	return u8to16(s, buf, n);
}

API int GetClassNameW(HANDLE h, WCHAR *buf, int n)
{
	model();
	lock();
	Win *w = win_of(h);
	if (!w) { if (buf && n > 0) buf[0] = 0; NOT_MODEL(h, 0, 0); }
	int r = copy_text(w->cls, buf, n);
	unlock();
	if (n <= 0) FAIL(ERROR_INSUFFICIENT_BUFFER, 0);
	RET(r);
}

API int GetWindowTextW(HANDLE h, WCHAR *buf, int n)
{
	model();
	lock();
	Win *w = win_of(h);
	if (!w) { if (buf && n > 0) buf[0] = 0; NOT_MODEL(h, 0, 0); }
	int r = copy_text(w->title, buf, n);
	unlock();
	RET(r);
}

static const char *sw_name(int c)
{
	static const char *n[] = { "SW_HIDE", "SW_SHOWNORMAL", "SW_SHOWMINIMIZED", "SW_MAXIMIZE", "SW_SHOWNOACTIVATE",
		"SW_SHOW", "SW_MINIMIZE", "SW_SHOWMINNOACTIVE", "SW_SHOWNA", "SW_RESTORE", "SW_SHOWDEFAULT", "SW_FORCEMINIMIZE" };
	return c >= 0 && c < 12 ? n[c] : "SW_?";
}

static void minimize(Win *w)
{
	if (w->style & WS_MINIMIZE) return;
	w->restoremax = (w->style & WS_MAXIMIZE) != 0;
	w->style = (w->style | WS_MINIMIZE) & ~WS_MAXIMIZE;
}

static void restore(Win *w)
{
	if (w->style & WS_MINIMIZE) {
		w->style &= ~WS_MINIMIZE;
		if (w->restoremax) w->style |= WS_MAXIMIZE;
		w->restoremax = 0;
	} else w->style &= ~WS_MAXIMIZE;
}

static void activate(Win *w)
{
	if (w->parent) return;
	to_top(idx(w));
	M.fg = w->h;
}

API BOOL ShowWindow(HANDLE h, int cmd)
{
	model();
	lock();
	Win *w = win_of(h);
	if (!w) NOT_MODEL(h, 0, 1);
	BOOL was = (w->style & WS_VISIBLE) != 0;
	if (cmd != 0) w->style |= WS_VISIBLE;
	switch (cmd) {
	case 0: w->style &= ~WS_VISIBLE; if (M.fg == h) activate_next(idx(w)); break;
	case 1: case 9: case 10: restore(w); activate(w); break;
	case 2: minimize(w); activate(w); break;
	case 3: w->style = (w->style | WS_MAXIMIZE) & ~WS_MINIMIZE; activate(w); break;
	case 4: if (w->style & (WS_MINIMIZE | WS_MAXIMIZE)) restore(w); break;
	case 5: activate(w); break;
	case 6: case 7: case 11: minimize(w); if (M.fg == h) activate_next(idx(w)); break;
	}
	say("ShowWindow 0x%lx %s \"%s\"", (unsigned long)h, sw_name(cmd), w->title);
	unlock();
	RET(was);
}

/* ---- the desktop list view ---- */
typedef struct { uint32_t mask; int32_t iItem, iSubItem; uint32_t state, stateMask; uintptr_t pszText; int32_t cchTextMax; } LVITEMW;

static void set_size(int size, const char *why)
{
	if (size == M.iconsize) return;
	say("%s icon size %d -> %d", why, M.iconsize, size);
	M.iconsize = size;
	if (M.win[M.listview].style & LVS_AUTOARRANGE) arrange();
}

static intptr_t lv_message(uint32_t msg, uint32_t wp, intptr_t lp)
{
	pid_t ex = M.prog[M.win[M.listview].prog].pid;
	int i = (int32_t)wp, n = 0;
	switch (msg) {
	case 0x1004:	/* LVM_GETITEMCOUNT */
		return M.nicon;
	case 0x100E: {	/* LVM_GETITEMRECT: rc->left says which part */
		RECT *r = remote_ptr(ex, lp, sizeof *r);
		if (!r || i < 0 || i >= M.nicon) return 0;
		lv_rect(i, r->left, r);
		return 1;
	}
	case 0x100F: {	/* LVM_SETITEMPOSITION: lParam MAKELPARAM(x, y) */
		if (i < 0 || i >= M.nicon) return 0;
		int x = (int16_t)(lp & 0xFFFF), y = (int16_t)((lp >> 16) & 0xFFFF);
		if (M.win[M.listview].style & LVS_AUTOARRANGE) {
			say("LVM_SETITEMPOSITION \"%s\" %d,%d: auto-arrange keeps it at %d,%d", M.icon[i].name, x, y, M.icon[i].x, M.icon[i].y);
			return 1;
		}
		M.icon[i].x = x; M.icon[i].y = y;
		say("LVM_SETITEMPOSITION \"%s\" %d,%d", M.icon[i].name, x, y);
		return 1;
	}
	case 0x1010: {	/* LVM_GETITEMPOSITION */
		POINT *p = remote_ptr(ex, lp, sizeof *p);
		if (!p || i < 0 || i >= M.nicon) return 0;
		*p = (POINT){ M.icon[i].x, M.icon[i].y };
		return 1;
	}
	case 0x102B: {	/* LVM_SETITEMSTATE: wParam -1 = every item */
		LVITEMW *it = remote_ptr(ex, lp, sizeof *it);
		if (!it || i < -1 || i >= M.nicon) return 0;
		for (int k = (i < 0 ? 0 : i); k < (i < 0 ? M.nicon : i + 1); k++) {
			uint32_t old = M.icon[k].state;
			M.icon[k].state = (old & ~it->stateMask) | (it->state & it->stateMask);
			if ((old ^ M.icon[k].state) & LVIS_SELECTED)
				say("LVM_SETITEMSTATE \"%s\" %s", M.icon[k].name, (M.icon[k].state & LVIS_SELECTED) ? "selected" : "not selected");
		}
		return 1;
	}
	case 0x102C:	/* LVM_GETITEMSTATE: lParam is the mask */
		return (i < 0 || i >= M.nicon) ? 0 : (intptr_t)(M.icon[i].state & (uint32_t)lp);
	case 0x1032:	/* LVM_GETSELECTEDCOUNT */
		for (int k = 0; k < M.nicon; k++) n += (M.icon[k].state & LVIS_SELECTED) != 0;
		return n;
	case 0x1036: {	/* LVM_SETEXTENDEDLISTVIEWSTYLE: wParam mask, 0 = all bits */
		uint32_t old = M.lvexstyle, mask = wp ? wp : 0xFFFFFFFFu;
		M.lvexstyle = (old & ~mask) | ((uint32_t)lp & mask);
		if (M.lvexstyle != old) say("LVM_SETEXTENDEDLISTVIEWSTYLE 0x%x", M.lvexstyle);
		return old;
	}
	case 0x1037:	/* LVM_GETEXTENDEDLISTVIEWSTYLE */
		return M.lvexstyle;
	case 0x1073: {	/* LVM_GETITEMTEXTW */
		LVITEMW *it = remote_ptr(ex, lp, sizeof *it);
		if (!it || i < 0 || i >= M.nicon || it->cchTextMax <= 0) return 0;
		WCHAR *t = remote_ptr(ex, it->pszText, it->cchTextMax * sizeof(WCHAR));
		return t ? u8to16(M.icon[i].name, t, it->cchTextMax) : 0;
	}
	case 0x007D:	/* WM_STYLECHANGED: the control lays itself out again */
		if (M.win[M.listview].style & LVS_AUTOARRANGE) arrange();
		return 0;
	case 0x020A: {	/* WM_MOUSEWHEEL with MK_CONTROL steps the icon size */
		static const int steps[] = { 16, 20, 24, 28, 32, 40, 48, 56, 64, 72, 80, 96, 112, 128, 160, 192, 224, 256 };
		int delta = (int16_t)(wp >> 16), k = 0, ns = sizeof steps / sizeof *steps;
		if (!(wp & 8) || !delta) return 0;
		while (k < ns - 1 && steps[k] < M.iconsize) k++;
		if (delta > 0 && steps[k] == M.iconsize && k < ns - 1) k++;
		if (delta < 0 && k > 0) k--;
		set_size(steps[k], "WM_MOUSEWHEEL Ctrl");
		return 0;
	}
	case 0x0100:	/* WM_KEYDOWN F5: refresh; the icons are read from the model again as they are */
		if (wp == 0x74) say("WM_KEYDOWN F5 desktop refreshed, %d icons", M.nicon);
		return 0;
	}
	return 0;
}

static intptr_t message(Win *w, uint32_t msg, uint32_t wp, intptr_t lp)
{
	if (w == &M.win[M.listview]) return lv_message(msg, wp, lp);
	if (w == &M.win[M.defview] && msg == 0x0111) {	/* WM_COMMAND: the View menu of the desktop */
		switch (wp & 0xFFFF) {
		case 0x7050: set_size(32, "WM_COMMAND 0x7050 small icons:"); break;
		case 0x704E: set_size(48, "WM_COMMAND 0x704E medium icons:"); break;
		case 0x704F: set_size(96, "WM_COMMAND 0x704F large icons:"); break;
		}
	}
	return 0;
}

API intptr_t SendMessageW(HANDLE h, uint32_t msg, uintptr_t wp, intptr_t lp)
{
	model();
	lock();
	Win *w = win_of(h);
	if (!w) NOT_MODEL(h, 0, 0);
	intptr_t r = message(w, msg, (uint32_t)wp, lp);
	unlock();
	RET(r);
}

API BOOL PostMessageW(HANDLE h, uint32_t msg, uintptr_t wp, intptr_t lp)
{
	model();
	lock();
	Win *w = win_of(h);
	if (!w) {
		unlock();
		if (h && known(h)) FAIL(ERROR_INVALID_WINDOW_HANDLE, 0);
		if (h) x_post(h, msg, (uint32_t)wp, lp);	/* a window of the program: through X */
		RET(1);
	}
	message(w, msg, (uint32_t)wp, lp);
	unlock();
	RET(1);
}

/* Icons of the program come from Mono's System.Drawing; they are its own to free. */
API BOOL DestroyIcon(HANDLE h) { if (!h) FAIL(1402, 0); RET(1); }

static int long_index(Win *w, int index, intptr_t **slot, intptr_t *val)
{
	switch (index) {
	case -16: *val = (int32_t)w->style; return 1;		/* GWL_STYLE */
	case -20: *val = (int32_t)w->exstyle; return 1;		/* GWL_EXSTYLE */
	case -21: *val = w->user; *slot = &w->user; return 1;	/* GWLP_USERDATA */
	case -8: *val = w->parent; return 1;			/* GWLP_HWNDPARENT */
	case -12: *val = w == &M.win[M.listview] ? 1 : 0; return 1;	/* GWLP_ID */
	}
	return 0;
}

API intptr_t GetWindowLongPtrW(HANDLE h, int index)
{
	model();
	lock();
	Win *w = win_of(h);
	if (!w) NOT_MODEL(h, 0, 0);
	intptr_t v = 0, *slot = NULL;
	int ok = long_index(w, index, &slot, &v);
	unlock();
	if (!ok) FAIL(ERROR_INVALID_INDEX, 0);
	RET(v);
}

API int32_t GetWindowLongW(HANDLE h, int index) { return (int32_t)GetWindowLongPtrW(h, index); }

API intptr_t SetWindowLongPtrW(HANDLE h, int index, intptr_t v)
{
	model();
	lock();
	Win *w = win_of(h);
	if (!w) NOT_MODEL(h, 0, 0);
	intptr_t old = 0, *slot = NULL;
	if (!long_index(w, index, &slot, &old)) { unlock(); FAIL(ERROR_INVALID_INDEX, 0); }
	if (index == -16) {
		uint32_t was = w->style;
		w->style = (uint32_t)v;
		say("SetWindowLongPtr 0x%lx GWL_STYLE 0x%x \"%s\"", (unsigned long)h, w->style, w->title);
		if (w == &M.win[M.listview] && (w->style & ~was & LVS_AUTOARRANGE)) arrange();
	} else if (index == -20) {
		w->exstyle = (uint32_t)v;
		say("SetWindowLongPtr 0x%lx GWL_EXSTYLE 0x%x \"%s\"", (unsigned long)h, w->exstyle, w->title);
	} else if (slot) {
		*slot = v;
		say("SetWindowLongPtr 0x%lx GWLP_USERDATA %ld \"%s\"", (unsigned long)h, (long)v, w->title);
	} else { unlock(); FAIL(ERROR_ACCESS_DENIED, 0); }
	unlock();
	RET(old);
}

API uintptr_t GetClassLongPtrW(HANDLE h, int index)
{
	model();
	lock();
	Win *w = win_of(h);
	if (!w) NOT_MODEL(h, 0, 0);
	uintptr_t v = w->clsstyle;
	unlock();
	if (index != -26) FAIL(ERROR_INVALID_INDEX, 0);	/* GCL_STYLE */
	RET(v);
}

API HANDLE GetWindowDC(HANDLE h) { model(); if (h && known(h) && !win_of(h)) FAIL(ERROR_INVALID_WINDOW_HANDLE, 0); RET(dc_new(h ? h : M.win[0].h)); }
API HANDLE GetDC(HANDLE h) { return GetWindowDC(h); }
API int ReleaseDC(HANDLE h, HANDLE hdc) { (void)h; RET(dc_release(hdc)); }

API HANDLE MonitorFromPoint(POINT pt, DWORD flags)
{
	model();
	int in = pt.x >= 0 && pt.y >= 0 && pt.x < M.w && pt.y < M.h;
	RET(in || flags ? (HANDLE)0x10001 : 0);	/* one monitor, the screen */
}

API DWORD GetGuiResources(HANDLE proc, DWORD flags)
{
	pid_t pid;
	if (handle_type(proc, &pid) != H_PROCESS) FAIL(ERROR_INVALID_HANDLE, 0);
	if (pid != getpid()) RET(0);	/* the stand-in gives other programs no objects */
	switch (flags) {
	case 0: RET(dc_count(0));
	case 2: RET(dc_count(1));
	case 1: RET(nhooks);
	case 4: RET(nhooks_peak);
	}
	FAIL(ERROR_INVALID_PARAMETER, 0);
}

API HANDLE GetWindow(HANDLE h, DWORD cmd)
{
	model();
	lock();
	Win *w = win_of(h);
	if (!w) NOT_MODEL(h, 0, 0);
	HANDLE r = 0;
	if (cmd == 5) {		/* GW_CHILD */
		for (int i = 0; i < M.nwin && !r; i++) if (M.win[i].parent == h) r = M.win[i].h;
	} else if (!w->parent && cmd <= 3) {
		int j = 0;
		while (j < M.nz && M.z[j] != idx(w)) j++;
		int k = cmd == 0 ? 0 : cmd == 1 ? M.nz - 1 : cmd == 2 ? j + 1 : j - 1;
		if (j < M.nz && k >= 0 && k < M.nz) r = M.win[M.z[k]].h;
	}
	unlock();
	RET(r);
}

API BOOL GetWindowRect(HANDLE h, RECT *r)
{
	model();
	lock();
	Win *w = win_of(h);
	if (!w) { *r = (RECT){ 0 }; NOT_MODEL(h, 0, 1); }
	cur_rect(w, r);
	unlock();
	RET(1);
}

API HANDLE GetForegroundWindow(void)
{
	model();
	lock();
	if (known(M.fg) && !win_of(M.fg)) activate_next(-1);
	HANDLE r = M.fg;
	unlock();
	RET(r);
}

static BOOL bring(HANDLE h, const char *name, int activate_it)
{
	model();
	lock();
	Win *w = win_of(h);
	if (!w) {
		unlock();
		if (!h || known(h)) FAIL(ERROR_INVALID_WINDOW_HANDLE, 0);
		lock();
		if (activate_it && M.fg != h) { M.fg = h; say("%s 0x%lx (a window of the program)", name, (unsigned long)h); }
		unlock();
		RET(1);
	}
	if (!w->parent) {
		to_top(idx(w));
		if (activate_it) M.fg = h;
	}
	say("%s 0x%lx \"%s\"", name, (unsigned long)h, w->title);
	unlock();
	RET(1);
}

API BOOL BringWindowToTop(HANDLE h) { return bring(h, "BringWindowToTop", 1); }
API BOOL SetForegroundWindow(HANDLE h) { return bring(h, "SetForegroundWindow", 1); }

API HANDLE SetActiveWindow(HANDLE h)
{
	model();
	HANDLE prev = M.fg;
	if (!bring(h, "SetActiveWindow", 1)) RET(0);
	RET(prev);
}

static int thread_exists(DWORD tid)
{
	char p[64];
	struct stat st;
	snprintf(p, sizeof p, "/proc/self/task/%u", tid);
	if (!stat(p, &st)) return 1;
	for (int i = 0; i < M.nprog; i++) if (M.prog[i].pid == (pid_t)tid && prog_alive(i)) return 1;
	return 0;
}

API BOOL AttachThreadInput(DWORD a, DWORD b, BOOL attach)
{
	(void)attach;
	model();
	lock();
	int ok = a != b && thread_exists(a) && thread_exists(b);
	unlock();
	if (!ok) FAIL(ERROR_INVALID_PARAMETER, 0);
	RET(1);
}

API BOOL IsWindow(HANDLE h)
{
	model();
	lock();
	int r = win_of(h) || (h && !known(h));
	unlock();
	RET(r);
}

API BOOL IsWindowVisible(HANDLE h)
{
	model();
	lock();
	Win *w = win_of(h);
	if (!w) NOT_MODEL(h, 0, 1);
	int v = 1;
	for (; w; w = w->parent ? win_of(w->parent) : NULL) v &= (w->style & WS_VISIBLE) != 0;
	unlock();
	RET(v);
}

typedef struct {
	DWORD cbSize; RECT rcWindow, rcClient; DWORD dwStyle, dwExStyle, dwWindowStatus, cxBorders, cyBorders;
	uint16_t atom, version;
} WINDOWINFO;

API BOOL GetWindowInfo(HANDLE h, WINDOWINFO *wi)
{
	model();
	lock();
	Win *w = win_of(h);
	if (!w) NOT_MODEL(h, 0, 1);
	int b = border(w), cap = (w->style & WS_CAPTION) == WS_CAPTION ? 23 : 0;
	cur_rect(w, &wi->rcWindow);
	RECT c = wi->rcWindow;
	c.left += b; c.top += b + cap; c.right -= b; c.bottom -= b;
	if (c.right < c.left) c.right = c.left;
	if (c.bottom < c.top) c.bottom = c.top;
	wi->rcClient = c;
	wi->dwStyle = w->style;
	wi->dwExStyle = w->exstyle;
	wi->dwWindowStatus = M.fg == h ? 1 : 0;	/* WS_ACTIVECAPTION */
	wi->cxBorders = wi->cyBorders = b;
	wi->atom = 0xC000 + idx(w);
	wi->version = 0x0400;
	unlock();
	RET(1);
}

typedef struct { uint32_t length, flags, showCmd; POINT ptMin, ptMax; RECT rcNormal; } WINDOWPLACEMENT;

API BOOL GetWindowPlacement(HANDLE h, WINDOWPLACEMENT *p)
{
	model();
	if (p->length != sizeof *p) FAIL(ERROR_INVALID_PARAMETER, 0);
	lock();
	Win *w = win_of(h);
	if (!w) NOT_MODEL(h, 0, 1);
	p->flags = (w->style & WS_MINIMIZE) && w->restoremax ? 2 : 0;	/* WPF_RESTORETOMAXIMIZED */
	p->showCmd = (w->style & WS_MINIMIZE) ? 2 : (w->style & WS_MAXIMIZE) ? 3 : 1;
	p->ptMin = p->ptMax = (POINT){ -1, -1 };
	p->rcNormal = w->rc;	/* in work-area coordinates */
	if (!w->parent) {
		p->rcNormal.left -= M.work.left; p->rcNormal.right -= M.work.left;
		p->rcNormal.top -= M.work.top; p->rcNormal.bottom -= M.work.top;
	}
	unlock();
	RET(1);
}

API HANDLE GetDesktopWindow(void) { model(); RET(M.win[0].h); }
API HANDLE GetShellWindow(void) { model(); lock(); HANDLE h = win_of(M.win[M.progman].h) ? M.win[M.progman].h : 0; unlock(); RET(h); }

/* The window at a point: a window of the program if X shows one there, else the front model
   window holding it (its deepest child: on the desktop, the icon list). */
API HANDLE WindowFromPoint(POINT pt)
{
	model();
	HANDLE h = x_window_at(pt.x, pt.y);
	if (h) RET(h);
	lock();
	for (int j = 0; j < M.nz && !h; j++) {
		Win *w = &M.win[M.z[j]];
		RECT r;
		cur_rect(w, &r);
		if ((w->style & WS_VISIBLE) && !(w->style & WS_MINIMIZE) && !w->cloaked && prog_alive(w->prog)
		    && pt.x >= r.left && pt.x < r.right && pt.y >= r.top && pt.y < r.bottom) h = w->h;
	}
	for (int i = 0; h && i < M.nwin; i++)
		if (M.win[i].parent == h && (M.win[i].style & WS_VISIBLE)) { h = M.win[i].h; i = 0; }
	unlock();
	RET(h);
}

API BOOL SetWindowTextW(HANDLE h, const WCHAR *text)
{
	model();
	lock();
	Win *w = win_of(h);
	if (!w) NOT_MODEL(h, 0, 1);
	u16to8(text, w->title, sizeof w->title);
	say("SetWindowText 0x%lx \"%s\"", (unsigned long)h, w->title);
	unlock();
	RET(1);
}

/* SWP_NOSIZE 1, SWP_NOMOVE 2, SWP_NOZORDER 4, SWP_NOACTIVATE 0x10, SWP_SHOWWINDOW 0x40,
   SWP_HIDEWINDOW 0x80; after: HWND_TOP 0, HWND_BOTTOM 1, HWND_TOPMOST -1, HWND_NOTOPMOST -2. */
API BOOL SetWindowPos(HANDLE h, HANDLE after, int x, int y, int cx, int cy, uint32_t flags)
{
	model();
	lock();
	Win *w = win_of(h);
	if (!w) NOT_MODEL(h, 0, 1);
	if (!(flags & 2)) { int dx = x - w->rc.left, dy = y - w->rc.top; w->rc.left += dx; w->rc.right += dx; w->rc.top += dy; w->rc.bottom += dy; }
	if (!(flags & 1)) { w->rc.right = w->rc.left + cx; w->rc.bottom = w->rc.top + cy; }
	if (flags & 0x40) w->style |= WS_VISIBLE;
	if (flags & 0x80) { w->style &= ~WS_VISIBLE; if (M.fg == h) activate_next(idx(w)); }
	if (!(flags & 4) && !w->parent) {
		if (after == (HANDLE)-1) w->exstyle |= WS_EX_TOPMOST;
		if (after == (HANDLE)-2) w->exstyle &= ~WS_EX_TOPMOST;
		if (after == 1) {	/* to the bottom, above the desktop */
			int j = 0, i = idx(w);
			while (M.z[j] != i) j++;
			memmove(&M.z[j], &M.z[j + 1], (M.nz - j - 2) * sizeof(int));
			M.z[M.nz - 2] = i;
		} else to_top(idx(w));
	}
	if (!(flags & 0x10) && !(flags & 0x80) && !w->parent) M.fg = h;
	say("SetWindowPos 0x%lx %d,%d %dx%d \"%s\"", (unsigned long)h, w->rc.left, w->rc.top, w->rc.right - w->rc.left, w->rc.bottom - w->rc.top, w->title);
	unlock();
	RET(1);
}

/* ---- system settings ---- */
typedef struct { uint32_t cbSize; int32_t iMinAnimate; } ANIMATIONINFO;

API BOOL SystemParametersInfoW(uint32_t action, uint32_t ui, void *pv, uint32_t winini)
{
	model();
	lock();
	BOOL r = 1;
	switch (action) {
	case 0x0073:	/* SPI_GETDESKWALLPAPER: ui = buffer length in characters */
		if (!pv || !ui) { unlock(); FAIL(ERROR_INVALID_PARAMETER, 0); }
		desktop_read();
		u8to16(M.wallpaper, pv, ui);
		break;
	case 0x0014: {	/* SPI_SETDESKWALLPAPER: "" leaves the colour alone */
		char p[512] = "";
		struct stat st;
		if (pv) u16to8(pv, p, sizeof p);
		if (p[0] && stat(p, &st)) { unlock(); FAIL(ERROR_FILE_NOT_FOUND, 0); }
		snprintf(M.wallpaper, sizeof M.wallpaper, "%s", p);
		if (winini & 1) {	/* SPIF_UPDATEINIFILE; Windows 6.x also keeps the source file in Internet Explorer's key */
			reg_set("control panel/desktop", "WallPaper", p);
			reg_set("software/microsoft/internet explorer/desktop/general", "WallpaperSource", p);
		}
		say("SystemParametersInfo SPI_SETDESKWALLPAPER %s", p[0] ? p : "(none)");
		break;
	}
	case 0x0048: case 0x0049: {	/* SPI_GETANIMATION, SPI_SETANIMATION */
		ANIMATIONINFO *a = pv;
		if (!a || ui != sizeof *a || a->cbSize != sizeof *a) { unlock(); FAIL(ERROR_INVALID_PARAMETER, 0); }
		if (action == 0x0048) a->iMinAnimate = M.animation;
		else if (M.animation != a->iMinAnimate) {
			M.animation = a->iMinAnimate;
			say("SystemParametersInfo SPI_SETANIMATION %d", M.animation);
		}
		break;
	}
	case 0x2000:	/* SPI_GETFOREGROUNDLOCKTIMEOUT */
		if (!pv) { unlock(); FAIL(ERROR_INVALID_PARAMETER, 0); }
		*(DWORD *)pv = M.fglock;
		break;
	case 0x2001:	/* SPI_SETFOREGROUNDLOCKTIMEOUT: the value itself is in pvParam */
		if (M.fglock != (DWORD)(uintptr_t)pv) {
			M.fglock = (DWORD)(uintptr_t)pv;
			say("SystemParametersInfo SPI_SETFOREGROUNDLOCKTIMEOUT %u", M.fglock);
		}
		break;
	default:
		r = 0;
	}
	unlock();
	if (!r) FAIL(ERROR_INVALID_PARAMETER, 0);
	RET(1);
}

API BOOL SetSysColors(int n, const int32_t *el, const int32_t *rgb)
{
	model();
	lock();
	for (int i = 0; i < n; i++) {
		if (el[i] < 0 || el[i] > 30) continue;
		uint32_t c = rgb[i] & 0xFFFFFF;
		M.syscolour[el[i]] = c;
		if (el[i] == 1) M.colour = c;	/* COLOR_DESKTOP */
		char name[16];
		snprintf(name, sizeof name, "%d", el[i]);
		say("SetSysColors %s%s %u,%u,%u", el[i] == 1 ? "COLOR_DESKTOP" : "COLOR_", el[i] == 1 ? "" : name, c & 255, c >> 8 & 255, c >> 16);
	}
	unlock();
	RET(1);
}

API DWORD GetSysColor(int i)
{
	model();
	lock();
	if (i == 1) desktop_read();	/* COLOR_DESKTOP */
	DWORD c = i >= 0 && i <= 30 ? M.syscolour[i] : 0;
	unlock();
	RET(c);
}

API BOOL PrintWindow(HANDLE h, void *hdc, DWORD flags)
{
	(void)flags;
	model();
	lock();
	Win *w = win_of(h);
	if (!w) NOT_MODEL(h, 0, 1);
	RECT r;
	cur_rect(w, &r);
	int desk = is_desktop_part(h);
	unlock();
	if (!desk) FAIL(ERROR_NOT_SUPPORTED, 0);	/* the model holds no picture of other programs' windows */
	RET(render_desktop(hdc, -r.left, -r.top));
}

API BOOL HideCaret(HANDLE h)
{
	model();
	if (win_of(h)) FAIL(ERROR_ACCESS_DENIED, 0);	/* the caret of another program's window */
	RET(1);
}

/* ---- keys ---- */
static const struct { unsigned vk; const char *name; unsigned long sym; } keys[] = {
	{ 0x08, "Back", 0xff08 }, { 0x09, "Tab", 0xff09 }, { 0x0D, "Enter", 0xff0d }, { 0x10, "Shift", 0xffe1 },
	{ 0x11, "Ctrl", 0xffe3 }, { 0x12, "Alt", 0xffe9 }, { 0x13, "Pause", 0xff13 }, { 0x1B, "Esc", 0xff1b },
	{ 0x20, "Space", 0x20 }, { 0x21, "PageUp", 0xff55 }, { 0x22, "PageDown", 0xff56 }, { 0x23, "End", 0xff57 },
	{ 0x24, "Home", 0xff50 }, { 0x25, "Left", 0xff51 }, { 0x26, "Up", 0xff52 }, { 0x27, "Right", 0xff53 },
	{ 0x28, "Down", 0xff54 }, { 0x2C, "PrintScreen", 0xff61 }, { 0x2D, "Insert", 0xff63 }, { 0x2E, "Delete", 0xffff },
	{ 0x5B, "LWin", 0xffeb }, { 0x5C, "RWin", 0xffec }, { 0x5D, "Apps", 0xff67 }, { 0x6A, "Multiply", 0xffaa },
	{ 0x6B, "Add", 0xffab }, { 0x6D, "Subtract", 0xffad }, { 0x6E, "Decimal", 0xffae }, { 0x6F, "Divide", 0xffaf },
	{ 0xA0, "LShift", 0xffe1 }, { 0xA1, "RShift", 0xffe2 }, { 0xA2, "LCtrl", 0xffe3 }, { 0xA3, "RCtrl", 0xffe4 },
	{ 0xA4, "LAlt", 0xffe9 }, { 0xA5, "RAlt", 0xffea }, { 0xBA, "Oem1", 0x3b }, { 0xBB, "OemPlus", 0x3d },
	{ 0xBC, "OemComma", 0x2c }, { 0xBD, "OemMinus", 0x2d }, { 0xBE, "OemPeriod", 0x2e }, { 0xBF, "Oem2", 0x2f },
	{ 0xC0, "Oem3", 0x60 }, { 0xDB, "Oem4", 0x5b }, { 0xDC, "Oem5", 0x5c }, { 0xDD, "Oem6", 0x5d }, { 0xDE, "Oem7", 0x27 },
};

const char *vk_name(unsigned vk)
{
	static __thread char b[16];
	if ((vk >= '0' && vk <= '9') || (vk >= 'A' && vk <= 'Z')) { b[0] = vk; b[1] = 0; return b; }
	if (vk >= 0x60 && vk <= 0x69) { snprintf(b, sizeof b, "NumPad%u", vk - 0x60); return b; }
	if (vk >= 0x70 && vk <= 0x87) { snprintf(b, sizeof b, "F%u", vk - 0x6F); return b; }
	for (size_t i = 0; i < sizeof keys / sizeof *keys; i++) if (keys[i].vk == vk) return keys[i].name;
	snprintf(b, sizeof b, "VK_0x%02X", vk);
	return b;
}

unsigned long vk_keysym(unsigned vk)
{
	if (vk >= '0' && vk <= '9') return vk;
	if (vk >= 'A' && vk <= 'Z') return vk + 0x20;	/* XK_a.. */
	if (vk >= 0x60 && vk <= 0x69) return 0xffb0 + vk - 0x60;
	if (vk >= 0x70 && vk <= 0x87) return 0xffbe + vk - 0x70;
	for (size_t i = 0; i < sizeof keys / sizeof *keys; i++) if (keys[i].vk == vk) return keys[i].sym;
	return 0;
}

void key_text(unsigned mod, unsigned vk, char *out, size_t n)
{
	snprintf(out, n, "%s%s%s%s%s", mod & 2 ? "Ctrl+" : "", mod & 1 ? "Alt+" : "", mod & 4 ? "Shift+" : "",
		 mod & 8 ? "Win+" : "", vk_name(vk));
}

API BOOL RegisterHotKey(HANDLE hwnd, int id, uint32_t mod, uint32_t vk)
{
	model();
	lock();
	int free = -1;
	for (int i = 0; i < 64; i++) {
		HotKey *k = &hotkeys[i];
		if (k->state && (k->mod & 15) == (mod & 15) && k->vk == vk) { unlock(); FAIL(ERROR_HOTKEY_ALREADY_REGISTERED, 0); }
		if (!k->state && free < 0) free = i;
	}
	if (free < 0) { unlock(); FAIL(8, 0); }
	char t[64];
	key_text(mod, vk, t, sizeof t);
	if (!x_grab(mod, vk, 1)) {
		say("RegisterHotKey %d %s: another X client holds the key", id, t);
		unlock();
		FAIL(ERROR_HOTKEY_ALREADY_REGISTERED, 0);
	}
	hotkeys[free] = (HotKey){ hwnd, id, mod, vk, 1 };
	say("RegisterHotKey %d %s", id, t);
	unlock();
	RET(1);
}

API BOOL UnregisterHotKey(HANDLE hwnd, int id)
{
	model();
	lock();
	for (int i = 0; i < 64; i++) {
		HotKey *k = &hotkeys[i];
		if (k->state && k->hwnd == hwnd && k->id == id) {
			char t[64];
			key_text(k->mod, k->vk, t, sizeof t);
			say("UnregisterHotKey %d %s", id, t);
			k->state = 0;
			x_grab(k->mod, k->vk, 0);
			unlock();
			RET(1);
		}
	}
	unlock();
	FAIL(ERROR_HOTKEY_NOT_REGISTERED, 0);
}

/* Low-level hooks. A WH_MOUSE_LL hook gets the pointer's moves and buttons of the X display,
   queued by x11.c, on the thread that set it while that thread waits for messages: Mono's X11
   message loop waits in libc's poll (a DllImport of "libc"), which the stand-in's mono.config
   sends to hook_poll. Hooks are called newest first; CallNextHookEx calls the next one of the
   thread. Other hooks (WH_KEYBOARD_LL) are kept but get nothing. */
typedef intptr_t (*HOOKPROC)(int code, uintptr_t w, intptr_t l);
typedef struct { HANDLE h; int type; HOOKPROC proc; pthread_t thread; int fd; } Hook;
static Hook hooks[16];		/* newest first */
int mouse_hooks;
static struct { uint32_t msg; int x, y, data; DWORD time; } ring[256];	/* the last mouse events */
static unsigned long nring;		/* events queued so far */
static __thread unsigned long seen;	/* events the thread's hooks have had */
static __thread int wake[2] = { -1, -1 };	/* written when an event is queued */
static const char *mouse_msgs[] = { "WM_MOUSEMOVE", "WM_LBUTTONDOWN", "WM_LBUTTONUP", "", "WM_RBUTTONDOWN", "WM_RBUTTONUP", "",
	"WM_MBUTTONDOWN", "WM_MBUTTONUP", "", "WM_MOUSEWHEEL", "WM_XBUTTONDOWN", "WM_XBUTTONUP", "", "WM_MOUSEHWHEEL" };

/* The mouse hook of this thread after hooks[i] (i = -1: its first), or NULL (under lock). */
static Hook *next_hook(int i)
{
	while (++i < nhooks) if (hooks[i].type == 14 && pthread_equal(hooks[i].thread, pthread_self())) return &hooks[i];
	return NULL;
}

void mouse_event(uint32_t msg, int x, int y, int data)
{
	struct timespec t;
	clock_gettime(CLOCK_BOOTTIME, &t);	/* as GetTickCount */
	lock();
	ring[nring++ % 256] = (typeof(ring[0])){ msg, x, y, data, (DWORD)(t.tv_sec * 1000 + t.tv_nsec / 1000000) };
	for (int i = 0; i < nhooks; i++) if (hooks[i].type == 14 && write(hooks[i].fd, "", 1) < 0) continue;
	unlock();
}

/* Hands the queued mouse events to the thread's first mouse hook, one at a time (a hook
   procedure may wait for messages itself). */
static void deliver(void)
{
	for (;;) {
		lock();
		Hook *k = next_hook(-1);
		if (!k || seen == nring) { unlock(); return; }
		if (nring - seen > 256) seen = nring - 256;
		typeof(ring[0]) e = ring[seen++ % 256];
		HOOKPROC proc = k->proc;
		if (e.msg != 0x0200) say("%s %d,%d -> WH_MOUSE_LL 0x%lx", mouse_msgs[e.msg - 0x0200], e.x, e.y, (unsigned long)k->h);
		unlock();
		struct { POINT pt; DWORD mouseData, flags, time; uintptr_t extra; } ms = { { e.x, e.y }, (DWORD)e.data << 16, 0, e.time, 0 };
		proc(0, e.msg, (intptr_t)&ms);	/* HC_ACTION */
	}
}

/* libc's poll for Mono's message loop: also wakes when a mouse event is queued for a hook of
   the thread, and calls the hooks. */
API int hook_poll(struct pollfd *fds, unsigned long n, int timeout)
{
	if (wake[0] < 0) return poll(fds, n, timeout);
	struct pollfd p[n + 1];
	memcpy(p, fds, n * sizeof *p);
	p[n] = (struct pollfd){ wake[0], POLLIN, 0 };
	int r = poll(p, n + 1, timeout), e = errno;
	memcpy(fds, p, n * sizeof *p);
	char b[64];
	if (r > 0 && p[n].revents) { r--; while (read(wake[0], b, sizeof b) > 0) continue; }
	deliver();
	errno = e;
	return r;
}

API HANDLE SetWindowsHookExW(int type, void *proc, HANDLE hmod, DWORD thread)
{
	static HANDLE made;
	if (!proc) FAIL(ERROR_INVALID_PARAMETER, 0);
	if (!hmod && !thread) FAIL(1428, 0);	/* ERROR_HOOK_NEEDS_HMOD */
	model();
	if (wake[0] < 0 && pipe2(wake, O_NONBLOCK | O_CLOEXEC)) FAIL(8, 0);
	lock();
	if (nhooks == 16) { unlock(); FAIL(8, 0); }
	if (type == 14 && !next_hook(-1)) seen = nring;	/* only events from now on */
	memmove(&hooks[1], &hooks[0], nhooks++ * sizeof *hooks);
	HANDLE h = 0x50000 + 4 * made++;
	hooks[0] = (Hook){ h, type, (HOOKPROC)proc, pthread_self(), wake[1] };
	if (nhooks > nhooks_peak) nhooks_peak = nhooks;
	mouse_hooks += type == 14;
	say("SetWindowsHookEx %s 0x%lx", type == 14 ? "WH_MOUSE_LL" : type == 13 ? "WH_KEYBOARD_LL" : "hook", (unsigned long)h);
	unlock();
	x_hooks_changed();
	RET(h);
}

API BOOL UnhookWindowsHookEx(HANDLE h)
{
	model();
	lock();
	for (int i = 0; i < nhooks; i++) if (h && hooks[i].h == h) {
		mouse_hooks -= hooks[i].type == 14;
		memmove(&hooks[i], &hooks[i + 1], (--nhooks - i) * sizeof *hooks);
		say("UnhookWindowsHookEx 0x%lx", (unsigned long)h);
		unlock();
		RET(1);
	}
	unlock();
	FAIL(ERROR_INVALID_HOOK_HANDLE, 0);
}

API intptr_t CallNextHookEx(HANDLE h, int code, uintptr_t w, intptr_t l)
{
	lock();
	int i = 0;
	while (i < nhooks && hooks[i].h != h) i++;
	Hook *k = i < nhooks ? next_hook(i) : NULL;
	HOOKPROC proc = k ? k->proc : NULL;
	unlock();
	RET(proc ? proc(code, w, l) : 0);
}

/* SendInput: keys pressed as the shell sees them. Win+D shows the desktop (and again brings
   the windows back), Win+M minimizes all, Win+Shift+M undoes it; other keys reach no window of
   the model. */
static int down[256];
static int shown[64], nshown;

/* Win+D, Win+M, Win+Shift+M (t names what was pressed); the shell's "show desktop" is Win+D. */
static void minimize_all(const char *t, unsigned vk, int shift)
{
	int restore_them = vk == 'M' ? shift : nshown > 0;
	for (int i = 0; restore_them && i < nshown; i++) {
		Win *w = win_of(M.win[shown[i]].h);
		if (vk == 'D' && w && !(w->style & WS_MINIMIZE)) restore_them = 0;	/* changed since: show the desktop again */
	}
	if (restore_them) {
		for (int i = nshown - 1; i >= 0; i--) {
			Win *w = win_of(M.win[shown[i]].h);
			if (w && (w->style & WS_MINIMIZE)) { restore(w); activate(w); }
		}
		say("%s: %d windows restored", t, nshown);
		nshown = 0;
		return;
	}
	if (shift) { say("%s: nothing to restore", t); return; }
	nshown = 0;
	for (int j = 0; j < M.nz; j++) {
		Win *w = &M.win[M.z[j]];
		if (M.z[j] == M.progman || !(w->style & WS_VISIBLE) || (w->style & WS_MINIMIZE)
		    || (w->exstyle & WS_EX_TOOLWINDOW) || !prog_alive(w->prog)) continue;
		minimize(w);
		shown[nshown++] = M.z[j];
	}
	M.fg = M.win[M.progman].h;
	say("%s: %d windows minimized", t, nshown);
}

void show_desktop(const char *t) { lock(); minimize_all(t, 'D', 0); unlock(); }

static void shortcut(unsigned vk)
{
	int win = down[0x5B] || down[0x5C], ctrl = down[0x11] || down[0xA2] || down[0xA3];
	int shift = down[0x10] || down[0xA0] || down[0xA1], alt = down[0x12] || down[0xA4] || down[0xA5];
	char t[64];
	key_text((ctrl ? 2 : 0) | (alt ? 1 : 0) | (shift ? 4 : 0) | (win ? 8 : 0), vk, t, sizeof t);
	if (win && !ctrl && !alt && (vk == 'D' || vk == 'M')) minimize_all(t, vk, shift);
	else if (win && ctrl) say("%s: virtual desktops are not part of the stand-in", t);
}

API uint32_t SendInput(uint32_t n, const uint8_t *in, int size)
{
	if (size != 40) FAIL(ERROR_INVALID_PARAMETER, 0);	/* sizeof(INPUT) on 64-bit Windows */
	model();
	lock();
	char line[512] = "SendInput";
	for (uint32_t i = 0; i < n; i++) {
		const uint8_t *e = in + 40 * i;
		uint32_t type, flags;
		uint16_t vk;
		memcpy(&type, e, 4);
		memcpy(&vk, e + 8, 2);
		memcpy(&flags, e + 12, 4);
		size_t l = strlen(line);
		if (type != 1) { snprintf(line + l, sizeof line - l, " %s", type ? "hardware" : "mouse"); continue; }
		if (flags & 4) { snprintf(line + l, sizeof line - l, " U+%04X", e[10] | e[11] << 8); continue; }	/* KEYEVENTF_UNICODE */
		int up = flags & 2;
		snprintf(line + l, sizeof line - l, " %s%s", vk_name(vk & 255), up ? "-up" : "-down");
		if (!up && !down[vk & 255]) {
			down[vk & 255] = 1;
			if (vk != 0x10 && vk != 0x11 && vk != 0x12 && vk != 0x5B && vk != 0x5C && (vk < 0xA0 || vk > 0xA5)) {
				say("%s", line);
				snprintf(line, sizeof line, "SendInput");
				shortcut(vk & 255);
			}
		} else if (up) down[vk & 255] = 0;
	}
	if (strcmp(line, "SendInput")) say("%s", line);
	unlock();
	RET(n);
}

/* MessageBox: printed, and answered with the box's default button, as Enter would. */
API int MessageBoxW(HANDLE h, const WCHAR *text, const WCHAR *caption, uint32_t type)
{
	(void)h;
	static const int ids[7][3] = { { 1 }, { 1, 2 }, { 3, 4, 5 }, { 6, 7, 2 }, { 6, 7 }, { 4, 2 }, { 2, 10, 11 } };
	static const char *names[] = { "", "IDOK", "IDCANCEL", "IDABORT", "IDRETRY", "IDIGNORE", "IDYES", "IDNO", "", "", "IDTRYAGAIN", "IDCONTINUE" };
	char t[2048], c[256];
	u16to8(text, t, sizeof t);
	u16to8(caption ? caption : (const WCHAR *)u"Error", c, sizeof c);
	int btn = type & 15, def = type >> 8 & 15;
	if (btn > 6) btn = 0;
	int id = ids[btn][def < 3 && ids[btn][def] ? def : 0];
	say("MessageBox \"%s\" %s -> %s", c, t, names[id]);
	RET(id);
}
