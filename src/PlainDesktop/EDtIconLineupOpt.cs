/*
 * Five distinct lineup options. The other names alias them, e.g. Compact and GtT both equal Group
 * (2).
 */
namespace PlainDesktop
{
	/// <summary>
	/// アイコン整列の選択肢。
	/// </summary>
	enum EDtIconLineupOpt
	{
		None = 0,
		Divide,
		Group,
		Justify,
		NotAllowed,
		Default = None,
		DefGtTD = Divide,
		GtT = Group,
		JpSort = Justify,
		Compact = Group,
		CompactJustify = Divide,
	}
}
