/*
 * Image sort keys whose values 0 to 10 follow the item order of cbSort.
 */
namespace PlainDesktop
{
	/// <summary>
	/// 画像選択の並べ順。cbSort の項目順。
	/// </summary>
	enum EImageSort
	{
		FilePath = 0,
		FileSize,
		DateUpdate,
		DateEntry,
		DateDisplay,
		CountDisplay,
		ImageSize,
		Hue,
		Saturation,
		Lightness,
		PBrightness,
	}
}
