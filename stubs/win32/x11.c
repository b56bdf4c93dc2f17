/*
 * Stand-in for Windows (not Windows, not Wine): hot keys and messages for the program's own
 * windows, through the X display. Under Mono a window handle is the X window of the form, and
 * Mono's X11 driver turns a ClientMessage of type _SWF_PostMessageAtom (format 32: handle,
 * message, wParam, lParam) into a message for that window. A registered hot key is grabbed on
 * the root window; when pressed it is posted to the registering window as WM_HOTKEY.
 * One thread owns this library's own connection to the display.
 */
#define _GNU_SOURCE
#include "win32.h"
#include <X11/Xlib.h>
#include <poll.h>
#include <pthread.h>
#include <stdio.h>
#include <stdlib.h>
#include <unistd.h>

static Display *dpy;
static int wake[2] = { -1, -1 };
static pthread_once_t once = PTHREAD_ONCE_INIT;
static struct { HANDLE hwnd; uint32_t msg; uintptr_t w; intptr_t l; } posts[64];
static int nposts;
static int (*mono_handler)(Display *, XErrorEvent *);

/* Errors on this connection (a window that has gone) are dropped; others go to Mono's handler. */
static int on_error(Display *d, XErrorEvent *e)
{
	if (d == dpy || !mono_handler) return 0;
	return mono_handler(d, e);
}

static void post(HANDLE hwnd, uint32_t msg, uintptr_t w, intptr_t l)
{
	XEvent e = { 0 };
	e.xclient.type = ClientMessage;
	e.xclient.window = hwnd;
	e.xclient.format = 32;
	e.xclient.message_type = XInternAtom(dpy, "_SWF_PostMessageAtom", False);
	e.xclient.data.l[0] = hwnd;
	e.xclient.data.l[1] = msg;
	e.xclient.data.l[2] = w;
	e.xclient.data.l[3] = l;
	XSendEvent(dpy, hwnd, False, 0, &e);
}

static const unsigned locks[] = { 0, LockMask, Mod2Mask, LockMask | Mod2Mask };	/* Caps Lock, Num Lock */

static unsigned xmods(unsigned mod)
{
	return (mod & 1 ? Mod1Mask : 0) | (mod & 2 ? ControlMask : 0) | (mod & 4 ? ShiftMask : 0) | (mod & 8 ? Mod4Mask : 0);
}

/* Brings the grabs in line with the table and sends what was posted (under the model lock). */
static void work(void)
{
	Window root = DefaultRootWindow(dpy);
	lock();
	for (int i = 0; i < 64; i++) {
		HotKey *k = &hotkeys[i];
		KeyCode kc = XKeysymToKeycode(dpy, vk_keysym(k->vk));
		if (k->state == 1 && kc) {
			for (int j = 0; j < 4; j++) XGrabKey(dpy, kc, xmods(k->mod) | locks[j], root, False, GrabModeAsync, GrabModeAsync);
			k->state = 2;
		} else if (k->state == 3) {
			for (int j = 0; j < 4; j++) XUngrabKey(dpy, kc, xmods(k->mod) | locks[j], root);
			k->state = 0;
		}
	}
	for (int i = 0; i < nposts; i++) post(posts[i].hwnd, posts[i].msg, posts[i].w, posts[i].l);
	nposts = 0;
	unlock();
	XFlush(dpy);
}

static void key(XKeyEvent *e, int press)
{
	static int held[256];
	unsigned st = e->state & (ShiftMask | ControlMask | Mod1Mask | Mod4Mask);
	int repeat = press && held[e->keycode & 255];
	held[e->keycode & 255] = press;
	if (!press) return;
	lock();
	for (int i = 0; i < 64; i++) {
		HotKey *k = &hotkeys[i];
		if (k->state != 2 || xmods(k->mod) != st || XKeysymToKeycode(dpy, vk_keysym(k->vk)) != e->keycode) continue;
		if (repeat && (k->mod & 0x4000)) continue;	/* MOD_NOREPEAT */
		char t[64];
		key_text(k->mod, k->vk, t, sizeof t);
		say("WM_HOTKEY %d %s -> 0x%lx", k->id, t, (unsigned long)k->hwnd);
		post(k->hwnd, 0x0312, k->id, (intptr_t)((k->vk << 16) | (k->mod & 15)));	/* WM_HOTKEY */
	}
	unlock();
	XFlush(dpy);
}

static void *loop(void *arg)
{
	(void)arg;
	struct pollfd p[2] = { { ConnectionNumber(dpy), POLLIN, 0 }, { wake[0], POLLIN, 0 } };
	for (;;) {
		while (XPending(dpy)) {
			XEvent e;
			XNextEvent(dpy, &e);
			if (e.type == KeyPress || e.type == KeyRelease) key(&e.xkey, e.type == KeyPress);
		}
		poll(p, 2, -1);
		if (p[1].revents) {
			char b[64];
			if (read(wake[0], b, sizeof b) < 0) continue;
			work();
		}
	}
	return NULL;
}

static void start(void)
{
	if (!getenv("DISPLAY") || !(dpy = XOpenDisplay(NULL))) {
		say("win32 stand-in: no X display: hot keys cannot be pressed, posted messages do not reach the program's windows");
		return;
	}
	mono_handler = XSetErrorHandler(on_error);
	if (pipe(wake)) return;
	pthread_t t;
	pthread_create(&t, NULL, loop, NULL);
	pthread_detach(t);
}

static void nudge(void)
{
	pthread_once(&once, start);
	if (wake[1] >= 0 && write(wake[1], "", 1) < 0) return;
}

void x_grabs_changed(void) { nudge(); }

/* The deepest window shown at a point of the screen, or 0 where only the root is. Xlib is
   thread-safe since libX11 1.8, so this asks from the caller's thread. */
HANDLE x_window_at(int x, int y)
{
	pthread_once(&once, start);
	if (!dpy) return 0;
	Window root = DefaultRootWindow(dpy), w = root, child;
	int dx, dy;
	while (XTranslateCoordinates(dpy, root, w, x, y, &dx, &dy, &child) && child) w = child;
	return w == root ? 0 : w;
}

void x_post(HANDLE hwnd, uint32_t msg, uintptr_t w, intptr_t l)
{
	pthread_once(&once, start);
	lock();
	if (dpy && nposts < 64) posts[nposts++] = (typeof(posts[0])){ hwnd, msg, w, l };
	unlock();
	nudge();
}
