/*
 * Notification flags for automatic runs that combine, e.g. Tip | Sound = 5.
 */
using System;

namespace PlainDesktop
{
	/// <summary>
	/// 自動実行時の通知。
	/// </summary>
	[Flags]
	enum EAtAuto
	{
		None = 0,
		Tip = 1,
		Notify = 2,
		Sound = 4,
	}
}
