/*
 * Window exclusion flags that combine bitwise, e.g. NoTitle | Hidden = 9.
 */
using System;

namespace PlainDesktop
{
	/// <summary>
	/// 自動の対象外とするウィンドウ。
	/// </summary>
	[Flags]
	enum EExcept
	{
		None = 0,
		NoTitle = 1,
		Minimized = 2,
		Short = 4,
		Hidden = 8,
		My = 16,
	}
}
