/*
 * Toolbar visibility modes. True and False alias Show (1) and Hide (2).
 */
namespace PlainDesktop
{
	/// <summary>
	/// ツールバーの表示。
	/// </summary>
	enum EShowTbar
	{
		None = 0,
		Show,
		Hide,
		Mouse,
		Active,
		MouseOrActive,
		True = Show,
		False = Hide,
	}
}
