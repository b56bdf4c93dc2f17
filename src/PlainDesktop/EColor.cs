namespace PlainDesktop
{
	/// <summary>
	/// 自動項目の色の照合。
	/// </summary>
	enum EColor
	{
		Off = 0,
		Direct,
		Reverse,
		None = Off,
	}
}
