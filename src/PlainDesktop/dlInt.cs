namespace PlainDesktop
{
	/// <summary>
	/// 引数なしで int を返す。VirtualDtManager で別スレッド実行に使う。
	/// </summary>
	delegate int dlInt();
}
