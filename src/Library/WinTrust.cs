/*
 * Checks the Authenticode signature embedded in a file by calling WinVerifyTrust with no UI and no
 * revocation check. The path is marshaled into an unmanaged WINTRUST_FILE_INFO block, and a
 * pointer to that block goes into WINTRUST_DATA. The raw return code is cast to
 * WinVerifyTrustResult, so codes other than the named ones come back as unnamed enum values.
 */
using System;
using System.Runtime.InteropServices;

namespace Library {
	/// <summary>
	/// Authenticode 署名の確認（WinVerifyTrust）。
	/// </summary>
	internal static class WinTrust {
		/// <summary>
		/// Action identifier for the call. It is copied to a local before the call because a static
		/// readonly field cannot be passed by ref.
		/// </summary>
		static readonly Guid WINTRUST_ACTION_GENERIC_VERIFY_V2 = new Guid("00AAC56B-CD44-11d0-8CC2-00C04FC295EE");
		/// <summary>
		/// Values for WINTRUST_DATA: no UI, no revocation check, the union holds a file, and no
		/// state data is kept after the call.
		/// </summary>
		const uint WTD_UI_NONE = 2, WTD_REVOKE_NONE = 0, WTD_CHOICE_FILE = 1, WTD_STATEACTION_IGNORE = 0;

		/// <summary>
		/// Field order and the Unicode CharSet must match the native layout, so the path marshals
		/// as a wide-string pointer.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		struct WINTRUST_FILE_INFO {
			internal uint cbStruct;
			internal string pcwszFilePath;
			internal IntPtr hFile;
			internal IntPtr pgKnownSubject;
		}
		[StructLayout(LayoutKind.Sequential)]
		struct WINTRUST_DATA {
			internal uint cbStruct;
			internal IntPtr pPolicyCallbackData;
			internal IntPtr pSIPClientData;
			internal uint dwUIChoice;
			internal uint fdwRevocationChecks;
			internal uint dwUnionChoice;
			internal IntPtr pFile;
			internal uint dwStateAction;
			internal IntPtr hWVTStateData;
			internal IntPtr pwszURLReference;
			internal uint dwProvFlags;
			internal uint dwUIContext;
			internal IntPtr pSignatureSettings;
		}

		/// <summary>
		/// path のファイルに埋め込まれた署名を確認する（UI 無し、失効確認無し）。
		/// </summary>
		internal static WinVerifyTrustResult VerifyEmbeddedSignature(string path) {
			// cbStruct is the marshaled size, not the managed size.
			var file = new WINTRUST_FILE_INFO { cbStruct = (uint)Marshal.SizeOf(typeof(WINTRUST_FILE_INFO)), pcwszFilePath = path };
			// WINTRUST_DATA holds only a pointer to the file info, so the file info needs its own
			// unmanaged block.
			IntPtr pFile = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(WINTRUST_FILE_INFO)));
			try {
				// false because the new block holds nothing to free yet.
				Marshal.StructureToPtr(file, pFile, false);
				var data = new WINTRUST_DATA { cbStruct = (uint)Marshal.SizeOf(typeof(WINTRUST_DATA)), dwUIChoice = WTD_UI_NONE,
					fdwRevocationChecks = WTD_REVOKE_NONE, dwUnionChoice = WTD_CHOICE_FILE, pFile = pFile,
					dwStateAction = WTD_STATEACTION_IGNORE };
				Guid action = WINTRUST_ACTION_GENERIC_VERIFY_V2;
				return (WinVerifyTrustResult)WinVerifyTrust(IntPtr.Zero, ref action, ref data);
			} finally {
				// Frees the native copy of the path string that StructureToPtr allocated, before
				// the block itself is freed.
				Marshal.DestroyStructure(pFile, typeof(WINTRUST_FILE_INFO));
				Marshal.FreeHGlobal(pFile);
			}
		}

		[DllImport("wintrust.dll", CharSet = CharSet.Unicode)]
		static extern uint WinVerifyTrust(IntPtr hwnd, ref Guid pgActionID, ref WINTRUST_DATA pWVTData);
	}
}
