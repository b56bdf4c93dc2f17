namespace PlainDesktop
{
	/// <summary>
	/// 検出済み項目の削除対象。
	/// </summary>
	enum ERemoveDetect
	{
		None = 0,
		All,
		NoWindow,
		NoWindowOld,
	}
}
