/*
 * Stand-in for Windows (not Windows, not Wine): the entry points the program declares from
 * dwmapi, shell32, shlwapi, shcore, imm32, powrprof, advapi32 and wintrust.
 */
#define _GNU_SOURCE
#include "win32.h"
#include <ctype.h>
#include <pthread.h>
#include <spawn.h>
#include <stdio.h>
#include <string.h>
#include <strings.h>
#include <stdlib.h>
#include <sys/inotify.h>
#include <sys/socket.h>
#include <sys/stat.h>
#include <sys/un.h>
#include <unistd.h>
#include <wctype.h>

#define S_OK 0
#define E_INVALIDARG ((int32_t)0x80070057)
#define E_HANDLE ((int32_t)0x80070006)
#define E_ACCESSDENIED ((int32_t)0x80070005)

/* ---- dwmapi ---- */
API int32_t DwmGetWindowAttribute(HANDLE h, DWORD attr, void *out, DWORD cb)
{
	model();
	lock();
	Win *w = win_of(h);
	if (!w) {
		unlock();
		if (!h || known(h)) RET(E_HANDLE);
		if ((attr != 14 || cb != 4) && (attr != 9 || cb != sizeof(RECT))) RET(E_INVALIDARG);
		memset(out, 0, cb);	/* a window of the program: not cloaked, no frame the model knows */
		RET(S_OK);
	}
	int32_t r = S_OK;
	if (attr == 14 && cb == 4) *(DWORD *)out = w->cloaked ? 2 : 0;	/* DWMWA_CLOAKED: DWM_CLOAKED_SHELL */
	else if (attr == 9 && cb == sizeof(RECT)) {			/* DWMWA_EXTENDED_FRAME_BOUNDS */
		RECT rc;
		cur_rect(w, &rc);
		if ((w->style & WS_THICKFRAME) && !(w->style & (WS_MINIMIZE | WS_MAXIMIZE))) {
			rc.left += 7; rc.right -= 7; rc.bottom -= 7;	/* the invisible sizing border */
		} else if (w->style & WS_MAXIMIZE) rc = M.work;
		*(RECT *)out = rc;
	} else r = E_INVALIDARG;
	unlock();
	RET(r);
}

API int32_t DwmSetWindowAttribute(HANDLE h, DWORD attr, const void *v, DWORD cb)
{
	(void)attr; (void)v; (void)cb;
	model();
	if (!h || known(h)) RET(win_of(h) ? E_ACCESSDENIED : E_HANDLE);	/* another program's window */
	RET(S_OK);
}

API int32_t DwmIsCompositionEnabled(BOOL *on) { *on = 1; RET(S_OK); }	/* always on since Windows 8 */

API int32_t DwmExtendFrameIntoClientArea(HANDLE h, const void *margins) { return DwmSetWindowAttribute(h, 0, margins, 0); }

/* ---- shell32 ---- */
API int32_t SHGetStockIconInfo(int siid, DWORD flags, void *info)
{
	(void)siid; (void)flags; (void)info;
	RET(E_INVALIDARG);	/* the model has no stock icons */
}

typedef struct { HANDLE hIcon; int32_t iIcon; DWORD dwAttributes; WCHAR szDisplayName[260], szTypeName[80]; } SHFILEINFOW;

/* The display name is the file name (extensions shown); the type name is Windows' for a type
   without a registered name: "File folder", "XYZ File", "File". */
API uintptr_t SHGetFileInfoW(const WCHAR *path, DWORD attrs, SHFILEINFOW *fi, DWORD cb, DWORD flags)
{
	char p[1024], t[96];
	struct stat st;
	(void)cb;
	if (!path) FAIL(ERROR_INVALID_PARAMETER, 0);
	u16to8(path, p, sizeof p);
	int dir;
	if (flags & 0x10) dir = (attrs & 0x10) != 0;	/* SHGFI_USEFILEATTRIBUTES */
	else if (stat(p, &st)) FAIL(ERROR_FILE_NOT_FOUND, 0);
	else dir = S_ISDIR(st.st_mode);
	if (!fi) RET(1);
	memset(fi, 0, sizeof *fi);
	char *base = strrchr(p, '/');
	base = base && base[1] ? base + 1 : p;
	if (flags & 0x200) u8to16(base, fi->szDisplayName, 260);	/* SHGFI_DISPLAYNAME */
	if (flags & 0x400) {					/* SHGFI_TYPENAME */
		char *dot = strrchr(base, '.');
		if (dir) snprintf(t, sizeof t, "File folder");
		else if (dot && dot != base && dot[1]) {
			snprintf(t, sizeof t, "%s File", dot + 1);
			for (char *c = t; *c != ' '; c++) if (*c >= 'a' && *c <= 'z') *c -= 32;
		} else snprintf(t, sizeof t, "File");
		u8to16(t, fi->szTypeName, 80);
	}
	RET(1);
}

/* ---- shell32: the shell's names "shell:::{CLSID}". Windows' Process.Start (ShellExecute) has
   them opened by the shell; Mono's looks such a name up on PATH as a program. The folder shell/
   (made by the Makefile, put first on PATH when this library loads) holds a program under each
   name the stand-in answers: it sends its name to the program that started it, to the socket
   "win32-shell.<pid>" (abstract, gone with the process), which a thread of this library reads
   and acts on. ---- */
static int shell_socket = -1;

static void *shell_loop(void *arg)
{
	(void)arg;
	char name[256];
	ssize_t n;
	while ((n = recv(shell_socket, name, sizeof name - 1, 0)) >= 0) {
		name[n] = 0;
		if (!strcasecmp(name, "shell:::{3080F90D-D7AD-11D9-BD98-0000947B0257}")) show_desktop(name);	/* Show desktop */
		else if (!strcasecmp(name, "shell:::{3080F90E-D7AD-11D9-BD98-0000947B0257}")) say("%s: task view shown", name);
		else say("%s: not part of the stand-in", name);
	}
	return NULL;
}

void shell_start(void)
{
	pthread_t t;
	struct sockaddr_un a = { .sun_family = AF_UNIX };
	int n = snprintf(a.sun_path + 1, sizeof a.sun_path - 1, "win32-shell.%d", (int)getpid());
	shell_socket = socket(AF_UNIX, SOCK_DGRAM | SOCK_CLOEXEC, 0);
	if (shell_socket < 0 || bind(shell_socket, (struct sockaddr *)&a, sizeof a.sun_family + 1 + n)
	    || pthread_create(&t, NULL, shell_loop, NULL)) {
		say("win32 stand-in: cannot receive the shell's names: they do nothing");
		return;
	}
	pthread_detach(t);
}

__attribute__((constructor)) static void shell_path(void)
{
	const char *p = getenv("PATH");
	char *v;
	if (asprintf(&v, "%s/shell%s%s", libdir(), p && *p ? ":" : "", p ? p : "") < 0) return;
	setenv("PATH", v, 1);
	free(v);
}

/* ---- shlwapi ---- */
API int32_t AssocQueryStringW(DWORD flags, DWORD str, const WCHAR *assoc, const WCHAR *extra, WCHAR *out, DWORD *len)
{
	(void)flags; (void)extra;
	char ext[64], v[700];
	model();
	u16to8(assoc, ext, sizeof ext);
	const Prog *g = NULL;
	lock();
	for (int i = 0; i < M.nassoc; i++) if (!strcasecmp(M.assoc[i].ext, ext)) g = &M.prog[M.assoc[i].prog];
	if (g && str == 1) snprintf(v, sizeof v, "\"%s\" \"%%1\"", g->path);	/* ASSOCSTR_COMMAND */
	else if (g && str == 2) snprintf(v, sizeof v, "%s", g->path);		/* ASSOCSTR_EXECUTABLE */
	else if (g && str == 4) snprintf(v, sizeof v, "%s", g->name);		/* ASSOCSTR_FRIENDLYAPPNAME */
	unlock();
	if (!g || str < 1 || str > 4 || str == 3) RET((int32_t)0x80070483);	/* HRESULT_FROM_WIN32(ERROR_NO_ASSOCIATION) */
	WCHAR w[700];
	DWORD need = u8to16(v, w, 700) + 1;
	if (!out) { *len = need; RET(1); }				/* S_FALSE: the length only */
	if (*len < need) { *len = need; RET((int32_t)0x80004003); }	/* E_POINTER */
	memcpy(out, w, need * sizeof(WCHAR));
	*len = need;
	RET(S_OK);
}

/* Digits compare as numbers, the rest without regard to case; NULL comes before any string. */
API int StrCmpLogicalW(const WCHAR *a, const WCHAR *b)
{
	if (!a || !b) RET(a ? 1 : b ? -1 : 0);
	while (*a && *b) {
		if (*a >= '0' && *a <= '9' && *b >= '0' && *b <= '9') {
			while (*a == '0') a++;
			while (*b == '0') b++;
			const WCHAR *ea = a, *eb = b;
			while (*ea >= '0' && *ea <= '9') ea++;
			while (*eb >= '0' && *eb <= '9') eb++;
			if (ea - a != eb - b) RET(ea - a < eb - b ? -1 : 1);
			for (; a < ea; a++, b++) if (*a != *b) RET(*a < *b ? -1 : 1);
			continue;
		}
		wint_t x = towlower(*a), y = towlower(*b);
		if (x != y) RET(x < y ? -1 : 1);
		a++; b++;
	}
	RET(*a ? 1 : *b ? -1 : 0);
}

/* ---- shcore ---- */
API int32_t GetDpiForMonitor(HANDLE mon, int type, uint32_t *x, uint32_t *y)
{
	if (mon != 0x10001 || type < 0 || type > 2) RET(E_INVALIDARG);
	*x = *y = 96;
	RET(S_OK);
}

/* ---- imm32: one input context for the windows of the program; IME as the model says ---- */
API HANDLE ImmGetContext(HANDLE h) { model(); RET(win_of(h) || !h ? 0 : (HANDLE)0x30001); }
API BOOL ImmGetOpenStatus(HANDLE himc) { RET(himc == 0x30001 && M.ime); }
API BOOL ImmReleaseContext(HANDLE h, HANDLE himc) { (void)h; RET(himc == 0x30001); }

/* ---- powrprof: the registration is kept; this machine is never suspended by the stand-in ---- */
API DWORD PowerRegisterSuspendResumeNotification(DWORD flags, HANDLE recipient, HANDLE *out)
{
	if (!recipient || !out || (flags != 1 && flags != 2)) RET(ERROR_INVALID_PARAMETER);
	*out = handle_new(H_POWER, 0);
	say("PowerRegisterSuspendResumeNotification 0x%lx", (unsigned long)*out);
	RET(0);
}

API DWORD PowerUnregisterSuspendResumeNotification(HANDLE h)
{
	pid_t pid;
	if (handle_type(h, &pid) != H_POWER) RET(ERROR_INVALID_HANDLE);
	handle_close(h);
	say("PowerUnregisterSuspendResumeNotification 0x%lx", (unsigned long)h);
	RET(0);
}

/* ---- advapi32 ---- */
API BOOL OpenProcessToken(HANDLE proc, DWORD access, HANDLE *token)
{
	(void)access;
	pid_t pid;
	if (handle_type(proc, &pid) != 1) FAIL(ERROR_INVALID_HANDLE, 0);
	*token = handle_new(H_TOKEN, pid);
	RET(*token != 0);
}

/* TokenElevationType and TokenElevation: a process of root counts as elevated. */
API BOOL GetTokenInformation(HANDLE token, int cls, void *info, DWORD len, DWORD *ret)
{
	pid_t pid;
	if (handle_type(token, &pid) != H_TOKEN) FAIL(ERROR_INVALID_HANDLE, 0);
	if (cls != 18 && cls != 20) FAIL(ERROR_INVALID_PARAMETER, 0);
	*ret = 4;
	if (len < 4 || !info) FAIL(ERROR_INSUFFICIENT_BUFFER, 0);
	int root = geteuid() == 0;
	*(DWORD *)info = cls == 18 ? (root ? 2 : 1) : root;	/* TokenElevationTypeFull / Default */
	RET(1);
}

/* HKCU keys, which Mono keeps as folders of $HOME/.mono/registry/CurrentUser (the key path in
   lower case), with the values in values.xml: Mono writes it when the program closes or flushes a
   key it changed, this library when SystemParametersInfo writes the wallpaper. A key handle names
   that folder; a watcher waiting synchronously wakes when a file in it is written, by whichever
   program (the key's subkeys are not watched). */
#define HKEY_CURRENT_USER 0x80000001u
static char keys[16][600];	/* the folder of each open key handle, "" when free */
static pthread_mutex_t keym = PTHREAD_MUTEX_INITIALIZER;

static char *key_dir(HANDLE h)
{
	size_t i = (h - 0x4000) / 4;
	return h >= 0x4000 && h % 4 == 0 && i < 16 && keys[i][0] ? keys[i] : NULL;
}

API int32_t RegOpenKeyExW(HANDLE root, const WCHAR *sub, DWORD options, DWORD access, HANDLE *out)
{
	(void)options; (void)access;
	const char *home = getenv("HOME");
	char k[512], path[600];
	struct stat st;
	if ((uint32_t)root != HKEY_CURRENT_USER || !home) RET(ERROR_FILE_NOT_FOUND);	/* the stand-in has HKCU only */
	u16to8(sub, k, sizeof k);
	for (char *c = k; *c; c++) *c = *c == '\\' ? '/' : tolower((unsigned char)*c);
	snprintf(path, sizeof path, "%s/.mono/registry/CurrentUser/%s", home, k);
	if (stat(path, &st) || !S_ISDIR(st.st_mode)) RET(ERROR_FILE_NOT_FOUND);
	pthread_mutex_lock(&keym);
	int i = 0;
	while (i < 16 && keys[i][0]) i++;
	if (i < 16) snprintf(keys[i], sizeof keys[i], "%s", path);
	pthread_mutex_unlock(&keym);
	if (i == 16) RET(8);	/* ERROR_NOT_ENOUGH_MEMORY */
	*out = 0x4000 + 4 * i;
	RET(0);
}

API int32_t RegCloseKey(HANDLE key)
{
	pthread_mutex_lock(&keym);
	char *d = key_dir(key);
	if (d) d[0] = 0;
	pthread_mutex_unlock(&keym);
	RET(d ? 0 : ERROR_INVALID_HANDLE);
}

API int32_t RegNotifyChangeKeyValue(HANDLE key, BOOL subtree, DWORD filter, HANDLE event, BOOL async)
{
	(void)subtree; (void)filter;
	char dir[600], ev[4096];
	if (async || event) RET(ERROR_INVALID_HANDLE);	/* no Win32 events exist here */
	pthread_mutex_lock(&keym);
	char *d = key_dir(key);
	if (d) snprintf(dir, sizeof dir, "%s", d);
	pthread_mutex_unlock(&keym);
	if (!d) RET(ERROR_INVALID_HANDLE);
	int fd = inotify_init1(IN_CLOEXEC);
	if (fd < 0 || inotify_add_watch(fd, dir, IN_CLOSE_WRITE | IN_MOVED_TO) < 0) {
		if (fd >= 0) close(fd);
		RET(ERROR_FILE_NOT_FOUND);
	}
	(void)read(fd, ev, sizeof ev);	/* a signal ends the wait too: Mono interrupts the call to end the thread */
	close(fd);
	RET(0);
}

/* ---- wintrust: whether a file carries an Authenticode signature at all; a signature the
   stand-in cannot check is reported as not trusted ---- */
typedef struct { DWORD cbStruct; const WCHAR *path; HANDLE file; void *subject; } WINTRUST_FILE_INFO;
typedef struct { DWORD cbStruct; void *policy, *sip; DWORD ui, revocation, choice; WINTRUST_FILE_INFO *file; DWORD action; } WINTRUST_DATA;

API int32_t WinVerifyTrust(HANDLE hwnd, const void *action, WINTRUST_DATA *d)
{
	(void)hwnd; (void)action;
	char p[1024];
	unsigned char hdr[4096];
	if (!d || d->choice != 1 || !d->file) RET(E_INVALIDARG);	/* WTD_CHOICE_FILE */
	if (d->action == 2) RET(S_OK);					/* WTD_STATEACTION_CLOSE */
	u16to8(d->file->path, p, sizeof p);
	FILE *f = fopen(p, "rb");
	if (!f) RET((int32_t)0x800B0100);				/* TRUST_E_NOSIGNATURE */
	size_t n = fread(hdr, 1, sizeof hdr, f);
	fclose(f);
	uint32_t pe = n >= 64 ? *(uint32_t *)(hdr + 60) : 0;
	if (n < 64 || hdr[0] != 'M' || hdr[1] != 'Z' || pe + 24 + 96 + 40 > n || memcmp(hdr + pe, "PE\0\0", 4))
		RET((int32_t)0x800B0003);				/* TRUST_E_SUBJECT_FORM_UNKNOWN */
	uint16_t magic = *(uint16_t *)(hdr + pe + 24);
	uint32_t dirs = pe + 24 + (magic == 0x20B ? 112 : 96);		/* data directories of PE32+ / PE32 */
	uint32_t certsize = *(uint32_t *)(hdr + dirs + 4 * 8 + 4);	/* IMAGE_DIRECTORY_ENTRY_SECURITY */
	RET(certsize ? (int32_t)0x800B0004 : (int32_t)0x800B0100);	/* TRUST_E_SUBJECT_NOT_TRUSTED / NOSIGNATURE */
}

API BOOL DuplicateTokenEx(HANDLE token, DWORD access, void *attrs, int level, int type, HANDLE *out)
{
	(void)access; (void)attrs; (void)level; (void)type;
	pid_t pid;
	if (handle_type(token, &pid) != H_TOKEN) FAIL(ERROR_INVALID_HANDLE, 0);
	*out = handle_new(H_TOKEN, pid);
	RET(*out != 0);
}

/* Starts the program as the token's user, who is the one user here. A .NET program (an "MZ"
   file) is run by the Mono of this process, as Mono's Process.Start does. */
typedef struct { HANDLE process, thread; DWORD pid, tid; } PROCESS_INFORMATION;

API BOOL CreateProcessWithTokenW(HANDLE token, DWORD logon, const WCHAR *app, WCHAR *cmdline, DWORD flags,
				 void *env, const WCHAR *dir, void *si, PROCESS_INFORMATION *pi)
{
	(void)logon; (void)flags; (void)si;
	pid_t tpid;
	if (handle_type(token, &tpid) != H_TOKEN) FAIL(ERROR_INVALID_HANDLE, 0);
	if (env) FAIL(ERROR_INVALID_PARAMETER, 0);
	static char line[4096], path[1024], self[1024], cwd[1024];
	char *argv[64];
	int n = 0;
	u16to8(cmdline ? cmdline : app, line, sizeof line);
	for (char *p = line; *p && n < 62;) {	/* split as CommandLineToArgvW does for plain quoting */
		while (*p == ' ') p++;
		if (!*p) break;
		char *o = p;
		argv[n++] = o;
		int q = 0;
		for (; *p && (q || *p != ' '); p++) if (*p == '"') q = !q; else *o++ = *p;
		if (*p) p++;
		*o = 0;
	}
	if (app) u16to8(app, path, sizeof path); else snprintf(path, sizeof path, "%s", n ? argv[0] : "");
	char mz[2] = { 0 };
	FILE *f = fopen(path, "rb");
	if (!f) FAIL(ERROR_FILE_NOT_FOUND, 0);
	size_t got = fread(mz, 1, 2, f);
	fclose(f);
	char *args[66];
	int k = 0;
	ssize_t l = readlink("/proc/self/exe", self, sizeof self - 1);
	if (got == 2 && mz[0] == 'M' && mz[1] == 'Z' && l > 0) { self[l] = 0; args[k++] = self; }
	args[k++] = path;
	for (int i = 1; i < n; i++) args[k++] = argv[i];
	args[k] = NULL;
	posix_spawn_file_actions_t fa;
	posix_spawn_file_actions_init(&fa);
	posix_spawn_file_actions_addclosefrom_np(&fa, 3);	/* no handle is inherited */
	if (dir) { u16to8(dir, cwd, sizeof cwd); posix_spawn_file_actions_addchdir_np(&fa, cwd); }
	pid_t pid;
	extern char **environ;
	int e = posix_spawn(&pid, args[0], &fa, NULL, args, environ);
	posix_spawn_file_actions_destroy(&fa);
	if (e) FAIL(ERROR_FILE_NOT_FOUND, 0);
	pi->process = handle_new(H_PROCESS, pid);
	pi->thread = handle_new(H_PROCESS, pid);
	pi->pid = pi->tid = pid;
	u16to8(cmdline ? cmdline : app, line, sizeof line);
	say("CreateProcessWithTokenW %s (pid %d)", line, (int)pid);
	RET(1);
}
