/*
 * Delegate type whose target receives an object by reference and may replace the caller's
 * variable.
 */
namespace PlainDesktop
{
	delegate void dlVoidRefObject(ref object view);
}
