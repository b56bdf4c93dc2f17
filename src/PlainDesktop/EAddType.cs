namespace PlainDesktop
{
	/// <summary>
	/// ホットキー/マウス設定で追加で選ぶ内容。
	/// </summary>
	enum EAddType
	{
		Name = 0,
		Cmd,
		CmdLine,
	}
}
