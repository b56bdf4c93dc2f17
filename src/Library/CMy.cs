namespace Library {
	/// <summary>
	/// 自プロセスと OS の情報。起動時に設定する。
	/// </summary>
	internal static class CMy {
		/// <summary>OS のビルド番号。不明は -1。</summary>
		internal static int OsBuild = -1;
		/// <summary>OS の UBR（更新ビルド・リビジョン）。不明は -1。</summary>
		internal static int OsUbr = -1;
		/// <summary>管理者として実行中。</summary>
		internal static bool Administrator;
		/// <summary>昇格した（完全な）管理者トークンで実行中。</summary>
		internal static bool Elevated;
	}
}
