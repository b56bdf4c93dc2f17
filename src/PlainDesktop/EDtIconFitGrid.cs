namespace PlainDesktop
{
	/// <summary>
	/// アイコンを格子に合わせる方向。
	/// </summary>
	enum EDtIconFitGrid
	{
		Near = 0,
		Left,
		Right,
		Up,
		Down,
	}
}
