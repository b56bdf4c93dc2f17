using System;

namespace PlainDesktop
{
	/// <summary>
	/// 引数なしで Guid を返す。VirtualDtManager で別スレッド実行に使う。
	/// </summary>
	delegate Guid dlGuid();
}
