/*
 * Flags for icons that show the desktop number, e.g. Notify | App = 5.
 */
using System;

namespace PlainDesktop
{
	/// <summary>
	/// デスクトップ番号を表示するアイコン。
	/// </summary>
	[Flags]
	enum EIconNum
	{
		None = 0,
		Notify = 1,
		Panel = 2,
		App = 4,
	}
}
