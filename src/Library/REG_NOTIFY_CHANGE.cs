using System;

namespace Library {
	/// <summary>
	/// RegNotifyChangeKeyValue の通知条件。
	/// </summary>
	[Flags]
	internal enum REG_NOTIFY_CHANGE : uint {
		/// <summary>サブキーの追加・削除。</summary>
		NAME = 0x1,
		/// <summary>キーの属性の変更。</summary>
		ATTRIBUTES = 0x2,
		/// <summary>値の追加・削除・変更。</summary>
		LAST_SET = 0x4,
		/// <summary>セキュリティ記述子の変更。</summary>
		SECURITY = 0x8,
	}
}
