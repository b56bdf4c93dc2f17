/*
 * Stand-in for Windows (not Windows, not Wine): a program that only owns windows of the model
 * desktop. The Makefile builds it as "explorer" (the desktop), "editor" and "browser"; the
 * stand-in starts each one the desktop file names and ends it at exit. It also ends by itself
 * when the process that started it is gone.
 */
#include <unistd.h>

int main(void)
{
	pid_t parent = getppid();
	while (getppid() == parent) sleep(1);
	return 0;
}
