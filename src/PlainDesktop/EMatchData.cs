/*
 * User-data matching. The Japanese names alias the three values, e.g. 無視 equals Hex.
 */
namespace PlainDesktop
{
	/// <summary>
	/// 自動項目のウィンドウ・ユーザー・データの照合。
	/// </summary>
	enum EMatchData
	{
		None = 0,
		Dec,
		Hex,
		無し = None,
		有り = Dec,
		無視 = Hex,
	}
}
