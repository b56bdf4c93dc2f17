namespace PlainDesktop
{
	/// <summary>
	/// 壁紙の表示方法。ImageDialog.rbaStyle の順。
	/// </summary>
	enum EImageStyle
	{
		Fill = 0,
		Fit,
		Stretch,
		Tile,
		Center,
		Span,
	}
}
