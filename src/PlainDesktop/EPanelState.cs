/*
 * Panel state requests, from Open (0) to Accommodate (6).
 */
namespace PlainDesktop
{
	/// <summary>
	/// パネルの状態指定。
	/// </summary>
	enum EPanelState
	{
		Open = 0,
		Close,
		Minimize,
		Toggle,
		Hide,
		SetNotUse,
		Accommodate,
	}
}
