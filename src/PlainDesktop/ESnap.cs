/*
 * Two flag sets, one for snap modes and one for how snaps are shown; members combine bitwise, so
 * WinAndEdge|Grid gives 3.
 */
using System;

namespace PlainDesktop
{
	[Flags]
	enum ESnap : int
	{
		None = 0b_0000,
		WinAndEdge = 0b_0001,
		Grid = 0b_0010,
	}

	[Flags]
	enum ESnapShow : int
	{
		None = 0b_0000,
		Rect = 0b_0001,
		Line = 0b_0010,
	}

}
