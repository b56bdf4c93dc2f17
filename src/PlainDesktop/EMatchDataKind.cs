namespace PlainDesktop
{
	/// <summary>
	/// ユーザー・データの比較。CmMatchData の項目順。
	/// </summary>
	enum EMatchDataKind
	{
		Equal = 0,
		NotEqual,
		Less,
		More,
	}
}
