/*
 * Stand-in for Windows (not Windows, not Wine): the model of a Windows desktop that the other
 * files act on. It is read once from a text file (STUB_WIN32_DESKTOP, default desktop.txt beside
 * this library), and the programs that own its windows are started then and ended with it.
 */
#define _GNU_SOURCE
#include "win32.h"
#include <dlfcn.h>
#include <libgen.h>
#include <pthread.h>
#include <signal.h>
#include <spawn.h>
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/stat.h>
#include <sys/wait.h>
#include <unistd.h>

extern char **environ;
__thread DWORD last_error;
Model M;
static pthread_mutex_t mtx = PTHREAD_RECURSIVE_MUTEX_INITIALIZER_NP;
static pthread_once_t once = PTHREAD_ONCE_INIT;

void lock(void) { pthread_mutex_lock(&mtx); }
void unlock(void) { pthread_mutex_unlock(&mtx); }

void say(const char *fmt, ...)
{
	int e = errno;
	char buf[1024];
	va_list a;
	va_start(a, fmt);
	vsnprintf(buf, sizeof buf, fmt, a);
	va_end(a);
	for (char *p = buf; *p; p++) if (*p == '\r' || *p == '\n') *p = ' ';
	fprintf(stderr, "%s\n", buf);
	errno = e;
}

const char *libdir(void)
{
	static char dir[512];
	if (!dir[0]) {
		Dl_info i;
		char tmp[512];
		dladdr((void *)libdir, &i);
		snprintf(tmp, sizeof tmp, "%s", i.dli_fname);
		snprintf(dir, sizeof dir, "%s", dirname(tmp));
	}
	return dir;
}

/* ---- strings: the model holds UTF-8, the W entry points speak UTF-16 ---- */
int u16len(const WCHAR *s) { int n = 0; if (s) while (s[n]) n++; return n; }

void u16to8(const WCHAR *s, char *out, size_t n)
{
	size_t o = 0;
	for (; s && *s; s++) {
		uint32_t c = *s;
		if (c >= 0xD800 && c < 0xDC00 && s[1] >= 0xDC00 && s[1] < 0xE000) { c = 0x10000 + ((c - 0xD800) << 10) + (s[1] - 0xDC00); s++; }
		char b[4]; int k;
		if (c < 0x80) { b[0] = c; k = 1; }
		else if (c < 0x800) { b[0] = 0xC0 | c >> 6; b[1] = 0x80 | (c & 63); k = 2; }
		else if (c < 0x10000) { b[0] = 0xE0 | c >> 12; b[1] = 0x80 | (c >> 6 & 63); b[2] = 0x80 | (c & 63); k = 3; }
		else { b[0] = 0xF0 | c >> 18; b[1] = 0x80 | (c >> 12 & 63); b[2] = 0x80 | (c >> 6 & 63); b[3] = 0x80 | (c & 63); k = 4; }
		if (o + k >= n) break;
		memcpy(out + o, b, k); o += k;
	}
	if (n) out[o] = 0;
}

int u8to16(const char *s, WCHAR *out, int n)
{
	int o = 0;
	const unsigned char *p = (const unsigned char *)s;
	while (*p && o < n - 1) {
		uint32_t c = *p++;
		if (c >= 0xF0) { c = (c & 7) << 18 | (p[0] & 63) << 12 | (p[1] & 63) << 6 | (p[2] & 63); p += 3; }
		else if (c >= 0xE0) { c = (c & 15) << 12 | (p[0] & 63) << 6 | (p[1] & 63); p += 2; }
		else if (c >= 0xC0) { c = (c & 31) << 6 | (p[0] & 63); p += 1; }
		if (c >= 0x10000) {
			if (o + 2 > n - 1) break;
			c -= 0x10000; out[o++] = 0xD800 + (c >> 10); out[o++] = 0xDC00 + (c & 0x3FF);
		} else out[o++] = c;
	}
	if (n > 0) out[o] = 0;
	return o;
}

/* ---- the programs that own the windows ---- */
static int prog_index(const char *name)
{
	for (int i = 0; i < M.nprog; i++) if (!strcmp(M.prog[i].name, name)) return i;
	Prog *p = &M.prog[M.nprog];
	snprintf(p->name, sizeof p->name, "%s", name);
	if (strchr(name, '/')) snprintf(p->path, sizeof p->path, "%s", name);
	else snprintf(p->path, sizeof p->path, "%s/%s", libdir(), name);
	return M.nprog++;
}

/* The programs must not load this library again. */
static char **prog_env(void)
{
	static char *env[256];
	int n = 0;
	if (env[0]) return env;
	for (char **e = environ; *e && n < 255; e++)
		if (strncmp(*e, "LD_PRELOAD=", 11)) env[n++] = *e;
	env[n] = NULL;
	return env;
}

static int ending;
static void restart_explorer(int old);

/* A window lives as long as the program that owns it: a program that has ended takes its
   windows with it, as on Windows. A thread waits for each program, so its end is seen at once. */
int prog_alive(int p) { return M.prog[p].pid > 0; }

static void *wait_prog(void *arg)
{
	int p = (int)(intptr_t)arg;
	lock();
	pid_t pid = M.prog[p].pid;
	unlock();
	while (waitpid(pid, NULL, 0) < 0 && errno == EINTR) ;
	lock();
	if (!ending && M.prog[p].pid == pid) {
		say("win32 stand-in: %s (pid %d) has ended, its windows are gone", M.prog[p].name, (int)pid);
		M.prog[p].pid = -1;
		if (p == M.win[M.progman].prog) restart_explorer(p);
	}
	unlock();
	return NULL;
}

static void start_program(int p)
{
	Prog *g = &M.prog[p];
	char *argv[] = { g->path, NULL };
	/* The program blocks no signal, whichever thread starts it, and holds none of this process's
	   files but its standard ones: a pipe another thread is making for its own child stays that
	   child's, as Windows' programs inherit no handle of the caller. */
	sigset_t all, old;
	posix_spawnattr_t a;
	posix_spawn_file_actions_t fa;
	posix_spawnattr_init(&a);
	posix_spawn_file_actions_init(&fa);
	posix_spawn_file_actions_addclosefrom_np(&fa, 3);
	sigemptyset(&all);
	posix_spawnattr_setsigmask(&a, &all);
	posix_spawnattr_setflags(&a, POSIX_SPAWN_SETSIGMASK);
	int e = posix_spawn(&g->pid, g->path, &fa, &a, argv, prog_env());
	posix_spawn_file_actions_destroy(&fa);
	posix_spawnattr_destroy(&a);
	if (e) {
		g->pid = -1;
		say("win32 stand-in: cannot start %s: its windows do not exist", g->path);
		return;
	}
	/* The waiting thread takes no signal of the program's runtime. */
	pthread_t t;
	sigfillset(&all);
	pthread_sigmask(SIG_SETMASK, &all, &old);
	if (!pthread_create(&t, NULL, wait_prog, (void *)(intptr_t)p)) pthread_detach(t);
	pthread_sigmask(SIG_SETMASK, &old, NULL);
}

static void start_programs(void)
{
	for (int i = 0; i < M.nprog; i++) start_program(i);
}

__attribute__((destructor)) static void end_programs(void)
{
	lock();
	ending = 1;
	unlock();
	for (int i = 0; i < M.nprog; i++)
		if (M.prog[i].pid > 0) { kill(M.prog[i].pid, SIGTERM); waitpid(M.prog[i].pid, NULL, 0); }
}

/* ---- the desktop file ---- */
static char *token(char **s)
{
	char *p = *s, *t;
	while (*p == ' ' || *p == '\t') p++;
	if (!*p || *p == '#' || *p == '\n') { *s = p; return NULL; }
	if (*p == '"') {
		t = ++p;
		while (*p && *p != '"') p++;
	} else {
		t = p;
		while (*p && *p != ' ' && *p != '\t' && *p != '\n') p++;
	}
	if (*p) *p++ = 0;
	*s = p;
	return t;
}

static Win *add_win(const char *cls, const char *title, int prog, HANDLE parent)
{
	Win *w = &M.win[M.nwin];
	memset(w, 0, sizeof *w);
	w->h = DESKTOP_WINDOW + 0x10 * M.nwin;
	w->parent = parent;
	snprintf(w->cls, sizeof w->cls, "%s", cls);
	snprintf(w->title, sizeof w->title, "%s", title);
	w->prog = prog;
	if (!parent && M.nwin) M.z[M.nz++] = M.nwin;
	M.nwin++;
	return w;
}

static void desktop_path(char *path, size_t n)
{
	const char *env = getenv("STUB_WIN32_DESKTOP");
	if (env && *env) snprintf(path, n, "%s", env);
	else snprintf(path, n, "%s/desktop.txt", libdir());
}

static void load(void)
{
	char path[600];
	desktop_path(path, sizeof path);
	M.w = 1280; M.h = 800; M.iconsize = 48; M.fglock = 200000; M.animation = 1;
	M.colour = 0x00000000;
	int lvopt_auto = 0, lvopt_small = 0, lvopt_hidden = 0;
	int explorer = prog_index("explorer");
	int haswork = 0;
	/* win[0] is the desktop window (GetDesktopWindow), the parent of all top-level windows; it is
	   counted as explorer's here. */
	Win *dw = add_win("#32769", "", explorer, 0);
	dw->style = 0x96000000;

	FILE *f = fopen(path, "r");
	if (!f) say("win32 stand-in: cannot read %s: the desktop is empty", path);
	char line[1024];
	while (f && fgets(line, sizeof line, f)) {
		char *s = line, *k = token(&s), *t[16];
		int n = 0;
		if (!k) continue;
		while (n < 16 && (t[n] = token(&s))) n++;
		if (!strcmp(k, "screen") && n >= 2) { M.w = atoi(t[0]); M.h = atoi(t[1]); }
		else if (!strcmp(k, "workarea") && n >= 4) {
			M.work = (RECT){ atoi(t[0]), atoi(t[1]), atoi(t[2]), atoi(t[3]) }; haswork = 1;
		} else if (!strcmp(k, "colour") && n >= 3) M.colour = atoi(t[0]) | atoi(t[1]) << 8 | atoi(t[2]) << 16;
		else if (!strcmp(k, "wallpaper") && n >= 1) {
			snprintf(M.wallpaper, sizeof M.wallpaper, "%s", t[0]);
			if (n >= 2) M.wpstyle = atoi(t[1]);
			if (n >= 3) M.wptile = atoi(t[2]);
		} else if (!strcmp(k, "animation") && n >= 1) M.animation = atoi(t[0]);
		else if (!strcmp(k, "foregroundlocktimeout") && n >= 1) M.fglock = strtoul(t[0], NULL, 0);
		else if (!strcmp(k, "ime") && n >= 1) M.ime = !strcmp(t[0], "on");
		else if (!strcmp(k, "assoc") && n >= 2 && M.nassoc < 16) {
			snprintf(M.assoc[M.nassoc].ext, sizeof M.assoc[0].ext, "%s", t[0]);
			M.assoc[M.nassoc++].prog = prog_index(t[1]);
		} else if (!strcmp(k, "icons") && n >= 1) {
			M.iconsize = atoi(t[0]);
			for (int i = 1; i < n; i++) {
				if (!strcmp(t[i], "autoarrange")) lvopt_auto = 1;
				else if (!strcmp(t[i], "snaptogrid")) M.lvexstyle |= 0x80000;
				else if (!strcmp(t[i], "nameright")) lvopt_small = 1;
				else if (!strcmp(t[i], "hidden")) lvopt_hidden = 1;
			}
		} else if (!strcmp(k, "icon") && n >= 3 && M.nicon < 256) {
			Icon *c = &M.icon[M.nicon++];
			c->x = atoi(t[0]); c->y = atoi(t[1]);
			snprintf(c->name, sizeof c->name, "%s", t[2]);
			c->state = (n >= 4 && !strcmp(t[3], "selected")) ? 2 : 0;
		} else if (!strcmp(k, "window") && n >= 7 && M.nwin < 60) {
			Win *w = add_win(t[0], t[1], prog_index(t[2]), 0);
			w->rc = (RECT){ atoi(t[3]), atoi(t[4]), atoi(t[5]), atoi(t[6]) };
			w->style = 0x00CF0000 | 0x06000000;	/* WS_OVERLAPPEDWINDOW | WS_CLIPSIBLINGS | WS_CLIPCHILDREN */
			w->exstyle = 0x100;			/* WS_EX_WINDOWEDGE */
			w->clsstyle = 0xB;			/* CS_VREDRAW | CS_HREDRAW | CS_DBLCLKS */
			int hidden = 0;
			for (int i = 7; i < n; i++) {
				if (!strncmp(t[i], "style=", 6)) w->style = strtoul(t[i] + 6, NULL, 0) & ~(WS_VISIBLE | WS_MINIMIZE | WS_MAXIMIZE);
				else if (!strncmp(t[i], "exstyle=", 8)) w->exstyle = strtoul(t[i] + 8, NULL, 0);
				else if (!strcmp(t[i], "hidden")) hidden = 1;
				else if (!strcmp(t[i], "minimized")) w->style |= WS_MINIMIZE;
				else if (!strcmp(t[i], "maximized")) w->style |= WS_MAXIMIZE;
				else if (!strcmp(t[i], "cloaked")) w->cloaked = 1;
				else if (!strcmp(t[i], "topmost")) w->exstyle |= WS_EX_TOPMOST;
				else if (!strcmp(t[i], "tool")) w->exstyle |= WS_EX_TOOLWINDOW;
			}
			if (!hidden) w->style |= WS_VISIBLE;
			if ((w->style & (WS_MINIMIZE | WS_MAXIMIZE)) == (WS_MINIMIZE | WS_MAXIMIZE)) { w->style &= ~WS_MAXIMIZE; w->restoremax = 1; }
		}
	}
	if (f) fclose(f);
	if (!haswork) M.work = (RECT){ 0, 0, M.w, M.h };
	dw->rc = (RECT){ 0, 0, M.w, M.h };

	/* explorer's desktop: Progman > SHELLDLL_DefView > SysListView32 "FolderView", at the bottom. */
	Win *pm = add_win("Progman", "Program Manager", explorer, 0);
	pm->rc = (RECT){ 0, 0, M.w, M.h };
	pm->style = 0x96000000; pm->exstyle = 0x80; pm->clsstyle = 0x8;
	M.progman = M.nwin - 1;
	Win *dv = add_win("SHELLDLL_DefView", "", explorer, pm->h);
	dv->rc = pm->rc; dv->style = 0x56000000; dv->clsstyle = 0x8;
	M.defview = M.nwin - 1;
	Win *lv = add_win("SysListView32", "FolderView", explorer, dv->h);
	lv->rc = pm->rc; lv->clsstyle = 0x8;
	/* WS_CHILD | WS_VISIBLE | WS_CLIPSIBLINGS | WS_CLIPCHILDREN | LVS_NOSCROLL | LVS_ALIGNLEFT
	   | LVS_EDITLABELS | LVS_SHAREIMAGELISTS */
	lv->style = 0x56002A40 | (lvopt_auto ? LVS_AUTOARRANGE : 0) | (lvopt_small ? LVS_SMALLICON : 0);
	if (lvopt_hidden) lv->style &= ~WS_VISIBLE;
	M.listview = M.nwin - 1;
	if (lvopt_auto) arrange();

	M.syscolour[1] = M.colour;
	desktop_read();
	M.fg = pm->h;
	for (int i = 0; i < M.nz; i++) {
		Win *w = &M.win[M.z[i]];
		if ((w->style & WS_VISIBLE) && !(w->style & WS_MINIMIZE) && !(w->exstyle & WS_EX_TOOLWINDOW)) { M.fg = w->h; break; }
	}
	start_programs();
	shell_start();
}

/* Windows starts explorer again when it has ended: the desktop (Progman > SHELLDLL_DefView >
   FolderView, with the same icons) and the taskbar come back as new windows of the new process,
   which also counts the desktop window as its own; explorer's folder windows stay closed. Called
   under the lock. */
static void restart_explorer(int old)
{
	int keep[8], n = 0, pm = M.progman, dv = M.defview, lv = M.listview;
	for (int i = 1; i < M.nwin && n < 8; i++)
		if (M.win[i].prog == old && (i == pm || i == dv || i == lv || !strcmp(M.win[i].cls, "Shell_TrayWnd"))) keep[n++] = i;
	if (M.nprog >= 16 || M.nwin + n > 64) { say("win32 stand-in: %s is not started again: the model is full", M.prog[old].name); return; }
	int p = M.nprog++, k = 0;
	M.prog[p] = M.prog[old];
	for (int j = 0; j < M.nz; j++) if (M.win[M.z[j]].prog != old) M.z[k++] = M.z[j];
	M.nz = k;
	HANDLE from[8], to[8];
	for (int j = 0; j < n; j++) {
		Win *o = &M.win[keep[j]];
		HANDLE parent = 0;
		for (int m = 0; m < j; m++) if (o->parent == from[m]) parent = to[m];
		Win *w = add_win(o->cls, o->title, p, parent);
		HANDLE h = w->h;
		*w = *o;
		w->h = h; w->parent = parent; w->prog = p; w->user = 0;
		from[j] = o->h; to[j] = h;
		int i = M.nwin - 1;
		if (keep[j] == pm) M.progman = i;
		else if (keep[j] == dv) M.defview = i;
		else if (keep[j] == lv) M.listview = i;
		else if (!parent) to_top(i);
	}
	M.win[0].prog = p;
	start_program(p);
	if (M.prog[p].pid > 0)
		say("win32 stand-in: %s started again (pid %d), its desktop is 0x%lx", M.prog[p].name, (int)M.prog[p].pid, (unsigned long)M.win[M.progman].h);
}

void model(void) { pthread_once(&once, load); }

/* ---- the user's registry: Windows always has HKCU\Control Panel\Colors (Background) and
   HKCU\Control Panel\Desktop (WallPaper, WallpaperStyle, TileWallpaper); Windows 6.x also has
   HKCU\Software\Microsoft\Internet Explorer\Desktop\General (WallpaperSource, WallpaperStyle,
   TileWallpaper), which the program uses for the OS versions from 6.1 below 10, as Mono reports
   the Linux kernel's. Mono keeps HKCU in files, $HOME/.mono/registry/CurrentUser/<key path in
   lower case>/values.xml; a key missing there is written when this library is loaded, before
   Mono starts, from the desktop file's colour and wallpaper. ---- */
static void xml_text(FILE *f, const char *s)
{
	for (; *s; s++)
		if (*s == '&') fputs("&amp;", f);
		else if (*s == '<') fputs("&lt;", f);
		else if (*s == '>') fputs("&gt;", f);
		else fputc(*s, f);
}

/* The path of a key's file; its folders are made. */
static int reg_path(const char *key, char *path, size_t n)
{
	const char *home = getenv("HOME");
	if (!home || !*home) return 0;
	int l = snprintf(path, n, "%s/.mono/registry/CurrentUser/%s/values.xml", home, key);
	if (l <= 0 || (size_t)l >= n) return 0;
	for (char *p = path + strlen(home) + 1; (p = strchr(p, '/')); *p++ = '/') {
		*p = 0;
		mkdir(path, 0700);
	}
	return 1;
}

static void reg_value(FILE *f, const char *name, const char *value)
{
	fprintf(f, "<value name=\"%s\"\ntype=\"string\">", name);
	xml_text(f, value);
	fputs("</value>\n", f);
}

static void reg_key(const char *key, const char *const *names, const char *const *values, int n)
{
	char path[1024];
	struct stat st;
	if (!reg_path(key, path, sizeof path) || !stat(path, &st)) return;
	FILE *f = fopen(path, "w");
	if (!f) { say("win32 stand-in: cannot write %s: the registry key is missing", path); return; }
	fputs("<values>\n", f);
	for (int i = 0; i < n; i++) reg_value(f, names[i], values[i]);
	fputs("</values>\n", f);
	fclose(f);
}

/* Sets one string value of a key, keeping its other values: SystemParametersInfo with
   SPIF_UPDATEINIFILE writes the wallpaper to the user's profile, as Windows does. Mono reads the
   file again when the program next opens the key. The new file, written outside the key's folder
   (which RegNotifyChangeKeyValue watches), replaces the old one whole: a program reading it
   meanwhile reads one or the other. Called under the lock. */
void reg_set(const char *key, const char *name, const char *value)
{
	char path[1024], tmp[1040], old[16384] = "";
	if (!reg_path(key, path, sizeof path)) return;
	FILE *f = fopen(path, "r");
	if (f) { old[fread(old, 1, sizeof old - 1, f)] = 0; fclose(f); }
	snprintf(tmp, sizeof tmp, "%s/.mono/registry/.values.%d", getenv("HOME"), (int)getpid());
	if (!(f = fopen(tmp, "w"))) { say("win32 stand-in: cannot write %s: %s is not kept", path, name); return; }
	fputs("<values>\n", f);
	for (char *e = strstr(old, "<value "), *end; e; e = strstr(end, "<value ")) {
		char *gt = strchr(e, '>');
		if (!gt) break;
		end = gt[-1] == '/' ? gt + 1 : strstr(gt, "</value>");
		if (!end) break;
		if (end[0] == '<') end += 8;
		char *nm = strstr(e, "name=\"");
		size_t k = strlen(name);
		if (!(nm && nm < gt && !strncasecmp(nm + 6, name, k) && nm[6 + k] == '"')) fprintf(f, "%.*s\n", (int)(end - e), e);
	}
	reg_value(f, name, value);
	fputs("</values>\n", f);
	fclose(f);
	rename(tmp, path);
}

/* Reads one string value of a key (Mono escapes its text as XML); 0 when it is missing. */
static int reg_get(const char *key, const char *name, char *out, size_t n)
{
	char path[1024], xml[16384], pat[300];
	FILE *f;
	if (!reg_path(key, path, sizeof path) || !(f = fopen(path, "r"))) return 0;
	xml[fread(xml, 1, sizeof xml - 1, f)] = 0;
	fclose(f);
	snprintf(pat, sizeof pat, "name=\"%s\"", name);
	char *v = strcasestr(xml, pat), *p = v ? strchr(v, '>') : NULL;
	if (!p) return 0;
	static const char *ent[][2] = { { "&lt;", "<" }, { "&gt;", ">" }, { "&quot;", "\"" }, { "&apos;", "'" }, { "&amp;", "&" } };
	size_t o = 0;
	if (p[-1] != '/')	/* <value .../> holds "" */
		for (p++; *p && *p != '<' && o + 1 < n; o++) {
			int e = 0;
			while (e < 5 && strncmp(p, ent[e][0], strlen(ent[e][0]))) e++;
			out[o] = e < 5 ? ent[e][1][0] : *p;
			p += e < 5 ? strlen(ent[e][0]) : 1;
		}
	out[o] = 0;
	return 1;
}

/* The desktop colour and wallpaper are one for every program, as on Windows: the user's registry
   (Control Panel\Colors Background, Control Panel\Desktop WallPaper) is what programs share, so a
   value changed there since this program last read it, by whichever program, becomes the model's.
   SetSysColors and SystemParametersInfo without SPIF_UPDATEINIFILE change this program's model
   only. Called under the lock, and once when the model is loaded. */
void desktop_read(void)
{
	static char bg[512], wp[512];
	char v[512];
	int r, g, b;
	if (reg_get("control panel/colors", "Background", v, sizeof v) && strcmp(v, bg)) {
		snprintf(bg, sizeof bg, "%s", v);
		if (sscanf(v, "%d %d %d", &r, &g, &b) == 3) M.colour = M.syscolour[1] = (r & 255) | (g & 255) << 8 | (b & 255) << 16;
	}
	if (reg_get("control panel/desktop", "WallPaper", v, sizeof v) && strcmp(v, wp)) {
		snprintf(wp, sizeof wp, "%s", v);
		snprintf(M.wallpaper, sizeof M.wallpaper, "%s", v);
	}
}

__attribute__((constructor)) static void seed_registry(void)
{
	char path[600], line[1024], bg[40] = "0 0 0", wp[512] = "", style[16] = "0", tile[16] = "0";
	desktop_path(path, sizeof path);
	FILE *f = fopen(path, "r");
	while (f && fgets(line, sizeof line, f)) {
		char *s = line, *k = token(&s), *t[3];
		int n = 0;
		if (!k) continue;
		while (n < 3 && (t[n] = token(&s))) n++;
		if (!strcmp(k, "colour") && n >= 3) snprintf(bg, sizeof bg, "%d %d %d", atoi(t[0]), atoi(t[1]), atoi(t[2]));
		else if (!strcmp(k, "wallpaper") && n >= 1) {
			snprintf(wp, sizeof wp, "%s", t[0]);
			if (n >= 2) snprintf(style, sizeof style, "%d", atoi(t[1]));
			if (n >= 3) snprintf(tile, sizeof tile, "%d", atoi(t[2]));
		}
	}
	if (f) fclose(f);
	const char *cn[] = { "Background" }, *cv[] = { bg };
	const char *dn[] = { "WallPaper", "WallpaperStyle", "TileWallpaper" }, *dv[] = { wp, style, tile };
	reg_key("control panel/colors", cn, cv, 1);
	reg_key("control panel/desktop", dn, dv, 3);
	const char *gn[] = { "WallpaperSource", "WallpaperStyle", "TileWallpaper" };
	reg_key("software/microsoft/internet explorer/desktop/general", gn, dv, 3);
}

/* Windows always has the user's Desktop folder; Mono's SpecialFolder.Desktop is the XDG desktop
   folder (XDG_DESKTOP_DIR, else user-dirs.dirs, else $HOME/Desktop). It is made when missing. */
__attribute__((constructor)) static void desktop_folder(void)
{
	const char *home = getenv("HOME"), *env = getenv("XDG_DESKTOP_DIR"), *cfg = getenv("XDG_CONFIG_HOME");
	char path[1024], line[1024];
	if (!home || !*home) return;
	snprintf(path, sizeof path, "%s/Desktop", home);
	if (env && *env) snprintf(path, sizeof path, "%s", env);
	else {
		if (cfg && *cfg) snprintf(line, sizeof line, "%s/user-dirs.dirs", cfg);
		else snprintf(line, sizeof line, "%s/.config/user-dirs.dirs", home);
		FILE *f = fopen(line, "r");
		while (f && fgets(line, sizeof line, f)) {
			char *v = line + 16, *e = strrchr(line, '"');
			if (strncmp(line, "XDG_DESKTOP_DIR=\"", 17) || e <= v) continue;
			*e = 0;
			if (!strncmp(v + 1, "$HOME", 5)) snprintf(path, sizeof path, "%s%s", home, v + 6);
			else snprintf(path, sizeof path, "%s", v + 1);
		}
		if (f) fclose(f);
	}
	struct stat st;
	if (stat(path, &st) && mkdir(path, 0755)) say("win32 stand-in: cannot make the Desktop folder %s", path);
}

/* ---- lookups ---- */
static Win *find(HANDLE h)
{
	if (h < DESKTOP_WINDOW || (h - DESKTOP_WINDOW) % 0x10) return NULL;
	size_t i = (h - DESKTOP_WINDOW) / 0x10;
	return i < (size_t)M.nwin ? &M.win[i] : NULL;
}

int known(HANDLE h) { model(); return find(h) != NULL; }

Win *win_of(HANDLE h)
{
	model();
	Win *w = find(h);
	return w && prog_alive(w->prog) ? w : NULL;
}

const char *wtitle(HANDLE h) { Win *w = find(h); return w ? w->title : ""; }

int is_desktop_part(HANDLE h)
{
	return h == M.win[M.progman].h || h == M.win[M.defview].h || h == M.win[M.listview].h || h == M.win[0].h;
}

/* Moves top-level window i to the front, behind the topmost windows unless it is one; the
   desktop stays at the bottom. */
void to_top(int i)
{
	if (i == M.progman) return;
	int k = 0, j, top = M.win[i].exstyle & WS_EX_TOPMOST;
	for (j = 0; j < M.nz && M.z[j] != i; j++) ;
	if (j == M.nz) return;
	memmove(&M.z[j], &M.z[j + 1], (M.nz - j - 1) * sizeof(int));
	M.nz--;
	if (!top) while (k < M.nz && (M.win[M.z[k]].exstyle & WS_EX_TOPMOST)) k++;
	memmove(&M.z[k + 1], &M.z[k], (M.nz - k) * sizeof(int));
	M.z[k] = i;
	M.nz++;
}

/* The foreground goes to the next shown window in Z order, or to the desktop. */
void activate_next(int except)
{
	M.fg = M.win[M.progman].h;
	for (int j = 0; j < M.nz; j++) {
		Win *w = &M.win[M.z[j]];
		if (M.z[j] != except && M.z[j] != M.progman && (w->style & WS_VISIBLE) && !(w->style & WS_MINIMIZE)
		    && !(w->exstyle & WS_EX_TOOLWINDOW) && prog_alive(w->prog)) { M.fg = w->h; return; }
	}
}

/* The rectangle as GetWindowRect gives it: minimized windows sit at -32000, maximized ones
   cover the work area with their sizing border outside it. */
void cur_rect(Win *w, RECT *r)
{
	if (w->style & WS_MINIMIZE) *r = (RECT){ -32000, -32000, -31840, -31972 };
	else if (w->style & WS_MAXIMIZE) {
		int b = (w->style & WS_THICKFRAME) ? 8 : 0;
		*r = (RECT){ M.work.left - b, M.work.top - b, M.work.right + b, M.work.bottom + b };
	} else *r = w->rc;
}

/* ---- geometry of the desktop icons ---- */
int lv_cellw(void) { return M.iconsize + 30; }
static int lv_cellh(void) { return M.iconsize + 4 + 30 + 10; }

static int text_width(const char *s)
{
	int w = 0;
	for (const unsigned char *p = (const unsigned char *)s; *p; p++) {
		if ((*p & 0xC0) == 0x80) continue;
		w += *p >= 0xE1 ? 14 : 7;	/* East Asian characters are drawn twice as wide */
	}
	return w;
}

/* LVM_GETITEMRECT: code 0 LVIR_BOUNDS, 1 LVIR_ICON, 2 LVIR_LABEL, 3 LVIR_SELECTBOUNDS. The
   icon is iconsize plus a 2-pixel margin on each side. */
void lv_rect(int i, int code, RECT *r)
{
	Icon *c = &M.icon[i];
	int s = M.iconsize + 4, w = lv_cellw();
	RECT ic, lb;
	if (M.win[M.listview].style & LVS_SMALLICON) {
		ic = (RECT){ c->x, c->y, c->x + s, c->y + s };
		lb = (RECT){ c->x + s, c->y, c->x + s + text_width(c->name), c->y + s };
	} else {
		ic = (RECT){ c->x + (w - s) / 2, c->y, c->x + (w - s) / 2 + s, c->y + s };
		lb = (RECT){ c->x, c->y + s, c->x + w, c->y + s + 30 };
	}
	if (code == 1) *r = ic;
	else if (code == 2) *r = lb;
	else *r = (RECT){ ic.left < lb.left ? ic.left : lb.left, ic.top, ic.right > lb.right ? ic.right : lb.right, lb.bottom > ic.bottom ? lb.bottom : ic.bottom };
}

/* Auto-arrange: columns from the top left of the work area, as the desktop does. */
void arrange(void)
{
	int rows = (M.work.bottom - M.work.top) / lv_cellh();
	if (rows < 1) rows = 1;
	for (int i = 0; i < M.nicon; i++) {
		M.icon[i].x = M.work.left + (i / rows) * lv_cellw();
		M.icon[i].y = M.work.top + (i % rows) * lv_cellh();
	}
}
