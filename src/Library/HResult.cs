namespace Library {
	/// <summary>
	/// HRESULT の値。
	/// </summary>
	internal static class HResult {
		/// <summary>成功。</summary>
		internal const int S_OK = 0;
	}
}
