namespace PlainDesktop
{
	/// <summary>
	/// 文字列の照合。
	/// </summary>
	enum EMatch
	{
		None = 0,
		Exact,
		Regexp,
	}
}
