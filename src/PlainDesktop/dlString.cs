namespace PlainDesktop
{
	/// <summary>
	/// 引数なしで string を返す。VirtualDtManager で別スレッド実行に使う。
	/// </summary>
	delegate string dlString();
}
