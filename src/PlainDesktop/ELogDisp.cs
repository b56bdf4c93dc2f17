using System;

namespace PlainDesktop
{
	/// <summary>
	/// 自動のログの表示。
	/// </summary>
	[Flags]
	enum ELogDisp
	{
		None = 0,
		Color = 1,
		Text = 2,
	}
}
