/*
 * Stand-in for Windows (not Windows, not Wine): the Makefile links this program into shell/ under
 * each "shell:::{CLSID}" name the stand-in answers. Mono starts it for Process.Start of that name
 * (it looks the name up on PATH); it hands its name to the program that started it, whose copy of
 * the stand-in acts on it (other.c). Linked as "notepad.exe" and "explorer.exe" too, the programs
 * Windows keeps in its folders, which Mono also looks up on PATH: notepad.exe FILE leaves the file
 * as it is, as an editor closed without changes; explorer.exe ARGS (/select,"file") opens no
 * folder. Both say what they were given on standard error and end with 0.
 */
#include <libgen.h>
#include <stdio.h>
#include <string.h>
#include <sys/socket.h>
#include <sys/un.h>
#include <unistd.h>

int main(int argc, char **argv)
{
	const char *name = basename(argv[0]);
	if (!strcmp(name, "notepad.exe") || !strcmp(name, "explorer.exe")) {
		fprintf(stderr, "%s", name);
		for (int i = 1; i < argc; i++) fprintf(stderr, " %s", argv[i]);
		fprintf(stderr, "%s\n", name[0] == 'n' ? ": closed, the file left as it is" : ": no folder window opened");
		return 0;
	}
	struct sockaddr_un a = { .sun_family = AF_UNIX };
	int n = snprintf(a.sun_path + 1, sizeof a.sun_path - 1, "win32-shell.%d", (int)getppid());
	int s = socket(AF_UNIX, SOCK_DGRAM, 0);
	if (s < 0 || sendto(s, name, strlen(name), 0, (struct sockaddr *)&a, sizeof a.sun_family + 1 + n) < 0) {
		fprintf(stderr, "win32 stand-in: %s: the program that started it (pid %d) is not under the stand-in\n", name, (int)getppid());
		return 1;
	}
	return 0;
}
