namespace PlainDesktop
{
	/// <summary>
	/// デスクトップ切替ボタンの背景。
	/// </summary>
	enum EDtBtBack
	{
		None = 0,
		Color,
		Image,
		Transparent = None,
	}
}
