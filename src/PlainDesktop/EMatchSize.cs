/*
 * Size comparisons. None is -1, below the first item position 0, and the comparisons come in
 * both-axis, W and H groups of four.
 */
namespace PlainDesktop
{
	/// <summary>
	/// 大きさの比較。CmMatchSize の項目順、None は未選択。
	/// </summary>
	enum EMatchSize
	{
		None = -1,
		Normal = 0,
		Minimized,
		Maximized,
		Equal,
		NotEqual,
		GreaterThan,
		LessThan,
		EqualW,
		NotEqualW,
		GreaterThanW,
		LessThanW,
		EqualH,
		NotEqualH,
		GreaterThanH,
		LessThanH,
	}
}
