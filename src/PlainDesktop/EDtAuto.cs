/*
 * Target desktop for automatic items. The Japanese names alias English members, e.g. 無し = Last =
 * 2.
 */
namespace PlainDesktop
{
	/// <summary>
	/// 自動項目の移動先デスクトップ。
	/// </summary>
	enum EDtAuto
	{
		All = 0,
		Current,
		Last,
		Name,
		New,
		Number,
		越え分 = All,
		起点のみ = Current,
		無し = Last,
		名称で指定 = Name,
		新規のみ = New,
		番号で指定 = Number,
	}
}
