namespace PlainDesktop
{
	/// <summary>
	/// 照合色の表記。値 - 1 が CmMatchColor の項目の位置。
	/// </summary>
	enum EColorType
	{
		None = 0,
		Hexdecimal = 2,
		Rgb255,
		Rgb100,
		Decimal,
	}
}
