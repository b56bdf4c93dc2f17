namespace PlainDesktop
{
	/// <summary>
	/// パネル不使用時の動作。
	/// </summary>
	enum ELeave
	{
		Close = 0,
		Minimize,
		Exit,
		Min = Minimize,
	}
}
