namespace PlainDesktop
{
	/// <summary>
	/// アイコンの整列方向。
	/// </summary>
	enum EDtIconLineup
	{
		Tate = 0,
		Yoko,
		Naname,
		SameName = Naname,
	}
}
