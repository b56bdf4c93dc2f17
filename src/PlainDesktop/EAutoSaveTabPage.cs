namespace PlainDesktop
{
	/// <summary>
	/// 自動の設定画面のタブの記憶。□ No、▣ UntilExit、☑ Full。
	/// </summary>
	enum EAutoSaveTabPage
	{
		No = 0,
		UntilExit,
		Full,
		保存しない = No,
		フォーム設定で保存 = UntilExit,
		終了時 = Full,
	}
}
