namespace Library {
	/// <summary>
	/// WinTrust.VerifyEmbeddedSignature の結果（WinVerifyTrust の戻り値）。
	/// </summary>
	internal enum WinVerifyTrustResult : uint {
		/// <summary>署名は有効。</summary>
		Success = 0,
		/// <summary>TRUST_E_NOSIGNATURE 署名が無い。</summary>
		FileNotSigned = 0x800B0100,
	}
}
