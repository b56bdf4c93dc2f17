namespace Library {
	/// <summary>
	/// Win32 の定数。
	/// </summary>
	internal static class Win32 {
		/// <summary>ウインドウ・メッセージ。</summary>
		internal static class Msg {
			internal const int WM_MBUTTONDOWN = 0x0207;
			internal const int WM_MBUTTONUP = 0x0208;
		}
	}
}
