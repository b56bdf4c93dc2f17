/*
 * Example: a requested NoWindow (2) is wider than a pending NoWindowOld (1).
 */
namespace PlainDesktop
{
	/// <summary>
	/// 検出済み項目の削除対象。値は削除範囲の狭い順で、要求の広さを比べるのに使う。
	/// </summary>
	enum ERemoveDetect
	{
		None = 0,
		NoWindowOld,
		NoWindow,
		All,
	}
}
