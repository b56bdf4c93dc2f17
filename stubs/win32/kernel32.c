/*
 * Stand-in for Windows (not Windows, not Wine): the kernel32.dll entry points the program
 * declares. Mono maps kernel32.dll into its own process, so these are found only when this
 * library is in LD_PRELOAD. Memory "in another process" (VirtualAllocEx) is a block of this
 * process recorded for that process; the list-view messages of user32.c read and write it.
 */
#define _GNU_SOURCE
#include "win32.h"
#include <signal.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/mman.h>
#include <sys/syscall.h>
#include <time.h>
#include <unistd.h>

static struct { int type; pid_t pid; DWORD access; } H[128];
static struct { pid_t pid; char *p; size_t n; } B[64];

#define CURRENT_PROCESS ((HANDLE)-1)

int handle_new(int type, pid_t pid)
{
	lock();
	for (int i = 0; i < 128; i++) if (!H[i].type) {
		H[i].type = type; H[i].pid = pid; H[i].access = 0;
		unlock();
		return 0x100 + 4 * i;
	}
	unlock();
	return 0;
}

int handle_type(HANDLE h, pid_t *pid)
{
	if (h == CURRENT_PROCESS) { *pid = getpid(); return H_PROCESS; }
	if (h < 0x100 || (h - 0x100) % 4 || (h - 0x100) / 4 >= 128) return 0;
	*pid = H[(h - 0x100) / 4].pid;
	return H[(h - 0x100) / 4].type;
}

int handle_close(HANDLE h)
{
	pid_t pid;
	if (h == CURRENT_PROCESS) return 1;
	if (!handle_type(h, &pid)) return 0;
	H[(h - 0x100) / 4].type = 0;
	return 1;
}

static DWORD access_of(HANDLE h) { return h == CURRENT_PROCESS ? 0x1FFFFF : H[(h - 0x100) / 4].access; }

/* A pointer into memory of process pid: the caller's own memory, or a block allocated for pid. */
void *remote_ptr(pid_t pid, uintptr_t addr, size_t n)
{
	if (pid == getpid()) return (void *)addr;
	for (int i = 0; i < 64; i++)
		if (B[i].p && B[i].pid == pid && addr >= (uintptr_t)B[i].p && addr + n <= (uintptr_t)B[i].p + B[i].n)
			return (void *)addr;
	return NULL;
}

API HANDLE OpenProcess(DWORD access, BOOL inherit, DWORD pid)
{
	(void)inherit;
	if (!pid || (kill((pid_t)pid, 0) && errno != EPERM)) FAIL(ERROR_INVALID_PARAMETER, 0);
	HANDLE h = handle_new(H_PROCESS, (pid_t)pid);
	if (!h) FAIL(8, 0);
	H[(h - 0x100) / 4].access = access;
	RET(h);
}

API BOOL CloseHandle(HANDLE h)
{
	if (!handle_close(h)) FAIL(ERROR_INVALID_HANDLE, 0);
	RET(1);
}

API void *VirtualAllocEx(HANDLE proc, void *addr, size_t size, DWORD type, DWORD protect)
{
	(void)protect;
	size = (uint32_t)size;	/* the program declares this SIZE_T as uint: only the low half is its */
	pid_t pid;
	if (handle_type(proc, &pid) != H_PROCESS) FAIL(ERROR_INVALID_HANDLE, NULL);
	if (!(access_of(proc) & 0x8)) FAIL(ERROR_ACCESS_DENIED, NULL);	/* PROCESS_VM_OPERATION */
	if (addr) FAIL(ERROR_INVALID_ADDRESS, NULL);
	if (!size || !(type & 0x3000)) FAIL(ERROR_INVALID_PARAMETER, NULL);	/* MEM_COMMIT | MEM_RESERVE */
	size = (size + 4095) & ~(size_t)4095;		/* whole pages, as Windows gives */
	void *p = mmap(NULL, size, PROT_READ | PROT_WRITE, MAP_PRIVATE | MAP_ANONYMOUS, -1, 0);
	if (p == MAP_FAILED) FAIL(8, NULL);
	lock();
	for (int i = 0; i < 64; i++) if (!B[i].p) { B[i].pid = pid; B[i].p = p; B[i].n = size; unlock(); RET(p); }
	unlock();
	munmap(p, size);
	FAIL(8, NULL);
}

API BOOL VirtualFreeEx(HANDLE proc, void *addr, size_t size, DWORD type)
{
	pid_t pid;
	size = (uint32_t)size;	/* declared as uint by the program */
	if (handle_type(proc, &pid) != H_PROCESS) FAIL(ERROR_INVALID_HANDLE, 0);
	if (type != 0x8000 || size) FAIL(ERROR_INVALID_PARAMETER, 0);	/* MEM_RELEASE of a whole block */
	lock();
	for (int i = 0; i < 64; i++) if (B[i].p == addr && B[i].pid == pid) {
		munmap(B[i].p, B[i].n);
		B[i].p = NULL;
		unlock();
		RET(1);
	}
	unlock();
	FAIL(ERROR_INVALID_ADDRESS, 0);
}

static BOOL copy(HANDLE proc, uintptr_t remote, void *local, size_t n, size_t *done, int write)
{
	pid_t pid;
	if (done) *done = 0;
	if (handle_type(proc, &pid) != H_PROCESS) FAIL(ERROR_INVALID_HANDLE, 0);
	if (!(access_of(proc) & (write ? 0x20 : 0x10))) FAIL(ERROR_ACCESS_DENIED, 0);	/* PROCESS_VM_WRITE / READ */
	lock();
	void *p = remote_ptr(pid, remote, n);
	if (p) { if (write) memcpy(p, local, n); else memcpy(local, p, n); }
	unlock();
	if (!p) FAIL(ERROR_NOACCESS, 0);
	if (done) *done = n;
	RET(1);
}

API BOOL WriteProcessMemory(HANDLE proc, void *addr, const void *buf, size_t n, size_t *done)
{
	return copy(proc, (uintptr_t)addr, (void *)buf, n, done, 1);
}

API BOOL ReadProcessMemory(HANDLE proc, const void *addr, void *buf, size_t n, size_t *done)
{
	return copy(proc, (uintptr_t)addr, buf, n, done, 0);
}

API void SetLastError(DWORD e) { last_error = e; RETV; }
API HANDLE GetCurrentProcess(void) { RET(CURRENT_PROCESS); }
API DWORD GetCurrentProcessId(void) { RET((DWORD)getpid()); }
API DWORD GetCurrentThreadId(void) { RET((DWORD)syscall(SYS_gettid)); }

API uint64_t GetTickCount64(void)
{
	struct timespec t;
	clock_gettime(CLOCK_BOOTTIME, &t);	/* since the machine started, as on Windows */
	RET((uint64_t)t.tv_sec * 1000 + t.tv_nsec / 1000000);
}

/* The texts of the codes this stand-in gives, as Windows (English) words them. */
static const struct { DWORD code; const char *text; } messages[] = {
	{ 0, "The operation completed successfully." },
	{ 2, "The system cannot find the file specified." },
	{ 5, "Access is denied." },
	{ 6, "The handle is invalid." },
	{ 8, "Not enough memory resources are available to process this command." },
	{ 50, "The request is not supported." },
	{ 87, "The parameter is incorrect." },
	{ 122, "The data area passed to a system call is too small." },
	{ 299, "Only part of a ReadProcessMemory or WriteProcessMemory request was completed." },
	{ 317, "The system cannot find message text for message number 0x%1 in the message file for %2." },
	{ 487, "Attempt to access invalid address." },
	{ 998, "Invalid access to memory location." },
	{ 1400, "Invalid window handle." },
	{ 1402, "Invalid cursor handle." },
	{ 1404, "Invalid hook handle." },
	{ 1409, "Hot key is already registered." },
	{ 1413, "Invalid index." },
	{ 1419, "Hot key is not registered." },
	{ 1428, "Cannot set nonlocal hook without a module handle." },
};

API DWORD FormatMessageW(DWORD flags, const void *src, DWORD id, DWORD lang, WCHAR *buf, DWORD size, void *args)
{
	(void)src; (void)lang; (void)args;
	if (!(flags & 0x1000) || (flags & 0x100)) FAIL(ERROR_INVALID_PARAMETER, 0);	/* FROM_SYSTEM only; no ALLOCATE_BUFFER */
	for (size_t i = 0; i < sizeof messages / sizeof *messages; i++) {
		if (messages[i].code != id) continue;
		char t[256];
		snprintf(t, sizeof t, "%s\r\n", messages[i].text);
		if (size <= strlen(t)) FAIL(ERROR_INSUFFICIENT_BUFFER, 0);
		RET((DWORD)u8to16(t, buf, size));
	}
	FAIL(ERROR_MR_MID_NOT_FOUND, 0);
}
