/*
 * Stand-in for Windows (not Windows, not Wine): hot keys and messages for the program's own
 * windows, through the X display. Under Mono a window handle is the X window of the form, and
 * Mono's X11 driver turns a ClientMessage of type _SWF_PostMessageAtom (format 32: handle,
 * message, wParam, lParam) into a message for that window. A registered hot key is grabbed on
 * the root window; when pressed it is posted to the registering window as WM_HOTKEY.
 * While a low-level mouse hook is set, the pointer is followed (XQueryPointer every 15 ms, and
 * XInput2 raw events for buttons, wheel and device motion) and each move and button is queued
 * for the hooks (user32.c).
 * One thread owns this library's own connection to the display.
 */
#define _GNU_SOURCE
#include "win32.h"
#include <X11/Xlib.h>
#include <xcb/xcb.h>
#include <dlfcn.h>
#include <X11/extensions/XInput2.h>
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
static unsigned long refused;	/* serial of the last XGrabKey (request 33) refused: another client holds the key */
static int xi = -1;		/* XInput2's major opcode */
static int px = -1, py;		/* the pointer as last followed; -1: not followed */

/* Errors on this connection (a window that has gone) are dropped; others go to Mono's handler. */
static int on_error(Display *d, XErrorEvent *e)
{
	if (d == dpy && e->error_code == BadAccess && e->request_code == 33) refused = e->serial;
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

/* Sends what was posted (under the model lock). */
static void work(void)
{
	lock();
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
		if (k->state != 1 || xmods(k->mod) != st || XKeysymToKeycode(dpy, vk_keysym(k->vk)) != e->keycode) continue;
		if (repeat && (k->mod & 0x4000)) continue;	/* MOD_NOREPEAT */
		char t[64];
		key_text(k->mod, k->vk, t, sizeof t);
		say("WM_HOTKEY %d %s -> 0x%lx", k->id, t, (unsigned long)k->hwnd);
		post(k->hwnd, 0x0312, k->id, (intptr_t)((k->vk << 16) | (k->mod & 15)));	/* WM_HOTKEY */
	}
	unlock();
	XFlush(dpy);
}

/* Queues a move when the pointer has moved. After a device's motion (raw) the point X held at
   the screen's edge is rebuilt from the motion (dx, dy), as Windows hands it to the hooks. */
static void follow(int raw, double dx, double dy)
{
	Window r, c;
	int x, y, wx, wy, w = DisplayWidth(dpy, DefaultScreen(dpy)), h = DisplayHeight(dpy, DefaultScreen(dpy));
	unsigned m;
	if (!XQueryPointer(dpy, DefaultRootWindow(dpy), &r, &c, &x, &y, &wx, &wy, &m)) return;
	if (px < 0) { px = x; py = y; return; }
	int ux = px + (int)dx, uy = py + (int)dy;
	if (!raw || !((x == 0 && ux < 0) || (x == w - 1 && ux >= w))) ux = x;
	if (!raw || !((y == 0 && uy < 0) || (y == h - 1 && uy >= h))) uy = y;
	if (x != px || y != py || ux != x || uy != y) mouse_event(0x0200, ux, uy, 0);	/* WM_MOUSEMOVE */
	px = x; py = y;
}

/* An XInput2 raw event of the master pointer: motion, a button, the wheel (4-7), X buttons (8, 9). */
static void raw(XIRawEvent *e)
{
	static const uint32_t down[] = { 0, 0x0201, 0x0207, 0x0204 };	/* WM_LBUTTONDOWN, WM_MBUTTONDOWN, WM_RBUTTONDOWN */
	double d[2] = { 0, 0 }, *v = e->valuators.values;
	if (e->evtype == XI_RawMotion) {
		for (int i = 0; i < 2 && i < e->valuators.mask_len * 8; i++) if (XIMaskIsSet(e->valuators.mask, i)) d[i] = *v++;
		follow(1, d[0], d[1]);
		return;
	}
	int b = e->detail, press = e->evtype == XI_RawButtonPress;
	follow(0, 0, 0);
	if (b >= 1 && b <= 3) mouse_event(down[b] + !press, px, py, 0);	/* ...UP is DOWN + 1 */
	else if (b >= 4 && b <= 7 && press) mouse_event(b <= 5 ? 0x020A : 0x020E, px, py, b == 4 || b == 7 ? 120 : -120);
	else if (b == 8 || b == 9) mouse_event(press ? 0x020B : 0x020C, px, py, b - 7);	/* XBUTTON1, XBUTTON2 */
}

static void *loop(void *arg)
{
	(void)arg;
	struct pollfd p[2] = { { ConnectionNumber(dpy), POLLIN, 0 }, { wake[0], POLLIN, 0 } };
	for (;;) {
		lock();
		int hooked = mouse_hooks;
		unlock();
		while (XPending(dpy)) {
			XEvent e;
			XNextEvent(dpy, &e);
			if (e.type == KeyPress || e.type == KeyRelease) key(&e.xkey, e.type == KeyPress);
			if (e.type == GenericEvent && e.xcookie.extension == xi && XGetEventData(dpy, &e.xcookie)) {
				if (hooked) raw(e.xcookie.data);
				XFreeEventData(dpy, &e.xcookie);
			}
		}
		if (hooked) follow(0, 0, 0);
		else px = -1;
		poll(p, 2, hooked ? 15 : -1);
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
	int ev, er, major = 2, minor = 2;
	unsigned char bits[XIMaskLen(XI_LASTEVENT)] = { 0 };
	XIEventMask mask = { XIAllMasterDevices, sizeof bits, bits };
	XISetMask(bits, XI_RawMotion);
	XISetMask(bits, XI_RawButtonPress);
	XISetMask(bits, XI_RawButtonRelease);
	if (XQueryExtension(dpy, "XInputExtension", &xi, &ev, &er) && XIQueryVersion(dpy, &major, &minor) == Success)
		XISelectEvents(dpy, DefaultRootWindow(dpy), &mask, 1);
	else say("win32 stand-in: no XInput2 on the display: low-level mouse hooks get moves but no buttons");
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

void x_hooks_changed(void) { nudge(); }

/* Grabs (or lets go of) a hot key on the root window, with and without Caps Lock and Num Lock.
   Returns 0 when X refuses the grab because another client holds the key. */
int x_grab(unsigned mod, unsigned vk, int grab)
{
	pthread_once(&once, start);
	KeyCode kc = dpy ? XKeysymToKeycode(dpy, vk_keysym(vk)) : 0;
	if (!kc) return 1;	/* a key X has no keysym for is kept but cannot be pressed */
	Window root = DefaultRootWindow(dpy);
	unsigned long first = NextRequest(dpy);
	for (int j = 0; j < 4; j++)
		if (grab) XGrabKey(dpy, kc, xmods(mod) | locks[j], root, False, GrabModeAsync, GrabModeAsync);
		else XUngrabKey(dpy, kc, xmods(mod) | locks[j], root);
	XSync(dpy, False);
	int ok = !grab || refused < first;
	for (int j = 0; !ok && j < 4; j++) XUngrabKey(dpy, kc, xmods(mod) | locks[j], root);
	nudge();	/* events XSync read in this thread are handled by the library's thread */
	return ok;
}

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

/* Xvfb now and then closes a new connection at once while other clients connect and disconnect
   (seen here: about 1 in 1000 under such traffic). Mono's X11 driver then cannot open the display
   and the program ends at its start; on Windows the desktop is always there. So every connection
   of this process (Mono's, libgdiplus's, this library's) that fails so is made again. */
API xcb_connection_t *xcb_connect(const char *name, int *screen)
{
	static xcb_connection_t *(*next)(const char *, int *);
	if (!next) next = (xcb_connection_t *(*)(const char *, int *))dlsym(RTLD_NEXT, "xcb_connect");
	xcb_connection_t *c = next(name, screen);
	for (int i = 0; i < 10 && xcb_connection_has_error(c) == XCB_CONN_ERROR; i++) {
		xcb_disconnect(c);
		usleep(20000);
		c = next(name, screen);
	}
	return c;
}
