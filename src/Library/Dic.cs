namespace Library {
	/// <summary>
	/// ウインドウ・スタイル等の定数。
	/// </summary>
	internal static class Dic {
		/// <summary>WS_CHILD 子ウインドウ。</summary>
		internal const uint WSChild = 0x40000000;
	}
}
