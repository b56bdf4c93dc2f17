/*
 * Reads the current process's token and starts programs under another token. IsAdministrator
 * checks role membership through WindowsIdentity. GetTokenElevationType reads the elevation class
 * with GetTokenInformation. RunAsDesktopUser copies the token of the process that owns the shell
 * window into a primary token and starts path with CreateProcessWithTokenW, so the program runs at
 * the desktop user's normal level. Every handle a method opens is closed in its finally block. The
 * constants and P/Invoke declarations below serve only these methods.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Text;

namespace Library {
	/// <summary>
	/// 実行権限（トークン）。
	/// </summary>
	internal static class Principal {
		/// <summary>
		/// 管理者として実行中か（UAC で制限されたトークンでは false）。
		/// </summary>
		internal static bool IsAdministrator() {
			// The identity holds a token handle, so it is disposed once the role check is done.
			using (WindowsIdentity id = WindowsIdentity.GetCurrent()) {
				return new WindowsPrincipal(id).IsInRole(WindowsBuiltInRole.Administrator);
			}
		}

		/// <summary>
		/// 自プロセスのトークンの昇格の種類。取得できなければ TokenElevationTypeDefault。
		/// </summary>
		internal static NativeMethods.TOKEN_ELEVATION_TYPE GetTokenElevationType() {
			// Query access is enough to read token information. A failure gives Default instead of
			// an exception, so callers see it the same as an unsplit token.
			if (!OpenProcessToken(NativeMethods.GetCurrentProcess(), TOKEN_QUERY, out IntPtr hToken))
				return NativeMethods.TOKEN_ELEVATION_TYPE.TokenElevationTypeDefault;
			try {
				// The elevation class is a single 32-bit value, so a 4-byte out int is the whole
				// buffer and the returned length is discarded.
				if (!GetTokenInformation(hToken, TokenElevationType, out int type, sizeof(int), out _))
					return NativeMethods.TOKEN_ELEVATION_TYPE.TokenElevationTypeDefault;
				return (NativeMethods.TOKEN_ELEVATION_TYPE)type;
			} finally { CloseHandle(hToken); }
		}

		/// <summary>
		/// デスクトップ（シェル）のユーザーの通常権限で path を起動する。昇格したプロセスから通常権限に戻す時に使う。
		/// </summary>
		/// <returns>失敗時は false で、Marshal.GetLastWin32Error() にエラー・コード。</returns>
		internal static bool RunAsDesktopUser(string path, string args) {
			IntPtr hProc = IntPtr.Zero, hShellToken = IntPtr.Zero, hToken = IntPtr.Zero;
			try {
				IntPtr hShell = GetShellWindow();
				if (hShell == IntPtr.Zero) return false;
				// The shell window's process ID leads to the token that carries the signed-in
				// user's normal rights.
				NativeMethods.GetWindowThreadProcessId(hShell, out uint pid);
				// Query-information access is what OpenProcessToken needs on another process.
				hProc = OpenProcess(PROCESS_QUERY_INFORMATION, false, pid);
				if (hProc == IntPtr.Zero || !OpenProcessToken(hProc, TOKEN_DUPLICATE, out hShellToken)) return false;
				// The duplicate is made as a primary token with the rights needed to create a
				// process with it: query, duplicate, assign primary, adjust default and adjust
				// session ID.
				if (!DuplicateTokenEx(hShellToken, TOKEN_QUERY | TOKEN_ASSIGN_PRIMARY | TOKEN_DUPLICATE | TOKEN_ADJUST_DEFAULT
					| TOKEN_ADJUST_SESSIONID, IntPtr.Zero, SecurityImpersonation, TokenPrimary, out hToken)) return false;
				// cb must hold the structure's size. All other fields stay zero, so the new
				// process starts with defaults.
				var si = new STARTUPINFO { cb = Marshal.SizeOf(typeof(STARTUPINFO)) };
				// The path is quoted so a space in it doesn't split the command line. For path
				// C:\A B\x.exe and args /s, the line becomes "C:\A B\x.exe" /s. A StringBuilder
				// gives the call a writable buffer.
				var cmd = new StringBuilder("\"" + path + "\"" + (string.IsNullOrEmpty(args) ? null : " " + args));
				if (!CreateProcessWithTokenW(hToken, 0, path, cmd, 0, IntPtr.Zero, null, ref si, out PROCESS_INFORMATION pi)) return false;
				// The thread and process handles are not needed, and closing them leaves the
				// started process running.
				CloseHandle(pi.hThread); CloseHandle(pi.hProcess);
				return true;
			} finally {
				// CloseHandle は SetLastError 無しの宣言なので、失敗した呼び出しのエラー・コードが残る。
				if (hToken != IntPtr.Zero) CloseHandle(hToken);
				// Handles are closed in the reverse order of opening, and only those actually
				// obtained.
				if (hShellToken != IntPtr.Zero) CloseHandle(hShellToken);
				if (hProc != IntPtr.Zero) CloseHandle(hProc);
			}
		}

		const int TokenElevationType = 18;
		const uint PROCESS_QUERY_INFORMATION = 0x0400;
		const uint TOKEN_ASSIGN_PRIMARY = 0x0001, TOKEN_DUPLICATE = 0x0002, TOKEN_QUERY = 0x0008,
			TOKEN_ADJUST_DEFAULT = 0x0080, TOKEN_ADJUST_SESSIONID = 0x0100;
		const int SecurityImpersonation = 2, TokenPrimary = 1;

		/// <summary>
		/// Unicode marshalling makes the string fields match the wide-character
		/// CreateProcessWithTokenW.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		struct STARTUPINFO {
			internal int cb;
			internal string lpReserved, lpDesktop, lpTitle;
			internal int dwX, dwY, dwXSize, dwYSize, dwXCountChars, dwYCountChars, dwFillAttribute, dwFlags;
			/// <summary>
			/// These two fields are 16-bit in the native layout, hence short.
			/// </summary>
			internal short wShowWindow, cbReserved2;
			internal IntPtr lpReserved2, hStdInput, hStdOutput, hStdError;
		}
		[StructLayout(LayoutKind.Sequential)]
		struct PROCESS_INFORMATION {
			internal IntPtr hProcess, hThread;
			internal int dwProcessId, dwThreadId;
		}

		[DllImport("advapi32.dll", SetLastError = true)]
		static extern bool GetTokenInformation(IntPtr hToken, int tokenInformationClass, out int tokenInformation, int tokenInformationLength, out int returnLength);
		[DllImport("user32.dll")]
		static extern IntPtr GetShellWindow();
		[DllImport("kernel32.dll", SetLastError = true)]
		static extern IntPtr OpenProcess(uint dwDesiredAccess, bool bInheritHandle, uint dwProcessId);
		[DllImport("advapi32.dll", SetLastError = true)]
		static extern bool OpenProcessToken(IntPtr processHandle, uint desiredAccess, out IntPtr tokenHandle);
		[DllImport("advapi32.dll", SetLastError = true)]
		static extern bool DuplicateTokenEx(IntPtr hExistingToken, uint dwDesiredAccess, IntPtr lpTokenAttributes,
			int impersonationLevel, int tokenType, out IntPtr phNewToken);
		[DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
		static extern bool CreateProcessWithTokenW(IntPtr hToken, uint dwLogonFlags, string lpApplicationName, StringBuilder lpCommandLine,
			uint dwCreationFlags, IntPtr lpEnvironment, string lpCurrentDirectory, ref STARTUPINFO lpStartupInfo,
			out PROCESS_INFORMATION lpProcessInformation);
		[DllImport("kernel32.dll")]
		static extern bool CloseHandle(IntPtr hObject);
	}
}
