/*
 * Delegate type for methods that take no arguments and return nothing.
 */
using System.Windows.Forms;

namespace PlainDesktop
{
	delegate void dlVoid();
}
