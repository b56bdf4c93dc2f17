namespace PlainDesktop
{
	/// <summary>
	/// 削除するデスクトップ。Number (0) は番号指定。
	/// </summary>
	enum ERemoveDt
	{
		Number = 0,
		Current,
		CurrentShell,
		Last,
		All,
		Desktop = Number,
	}
}
