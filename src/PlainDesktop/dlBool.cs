namespace PlainDesktop
{
	/// <summary>
	/// 引数なしで bool を返す。VirtualDtManager で別スレッド実行に使う。
	/// </summary>
	delegate bool dlBool();
}
