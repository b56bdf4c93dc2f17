/*
 * Location comparisons in groups of four: both axes, then X only, then Y only.
 */
namespace PlainDesktop
{
	/// <summary>
	/// 位置の比較。CmMatchLoc の項目順。
	/// </summary>
	enum EMatchLoc
	{
		Equal = 0,
		NotEqual,
		GreaterThan,
		LessThan,
		EqualX,
		NotEqualX,
		GreaterThanX,
		LessThanX,
		EqualY,
		NotEqualY,
		GreaterThanY,
		LessThanY,
	}
}
