/*
 * Modifier-key flags with one bit each, so Control|Shift gives 6 and None means no bits are set.
 */
using System;

namespace PlainDesktop
{
	[Flags]
	enum ModKeys : uint
	{
		None = 0,
		Alt = 1,
		Control = 2,
		Shift = 4,
		Win = 8,
	}
}
