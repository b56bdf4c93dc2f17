namespace PlainDesktop
{
	/// <summary>
	/// メニューのアクセスキー表示。
	/// </summary>
	enum EAccessKey
	{
		None = 0,
		ExceptMany,
		Full,
		Except = ExceptMany,
	}
}
