/*
 * Four display choices. ShowImmediately is another name for MessageBox (2).
 */
namespace PlainDesktop
{
	/// <summary>
	/// 無効なキーが押された時の表示。
	/// </summary>
	enum EShowNoKeyCmd
	{
		None = 0,
		ToolTip,
		MessageBox,
		No,
		ShowImmediately = MessageBox,
	}
}
