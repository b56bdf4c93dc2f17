/*
 * Stand-in for Windows (not Windows, not Wine): a program that only owns windows of the model
 * desktop. The Makefile builds it as "explorer" (the desktop), "editor" and "browser"; the
 * stand-in starts each one the desktop file names and ends it at exit. It also ends by itself
 * when the process that started it is gone. Started with arguments, as the program of a file type
 * (desktop.txt's assoc), it says what it was given on standard error.
 */
#include <libgen.h>
#include <stdio.h>
#include <unistd.h>

int main(int argc, char **argv)
{
	pid_t parent = getppid();
	if (argc > 1) {
		fprintf(stderr, "%s", basename(argv[0]));
		for (int i = 1; i < argc; i++) fprintf(stderr, " %s", argv[i]);
		fprintf(stderr, "\n");
	}
	while (getppid() == parent) sleep(1);
	return 0;
}
