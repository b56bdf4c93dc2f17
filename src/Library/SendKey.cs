/*
 * Builds keyboard records for SendInput. KeyInput sets only the virtual key, which gives a
 * key-down. A caller adds KEYEVENTF_KEYUP for the release and passes the array with INPUT.SizeOf
 * as cbSize.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Library {
	/// <summary>
	/// SendInput によるキー入力。
	/// </summary>
	internal static class SendKey {
		const uint INPUT_KEYBOARD = 1;

		/// <summary>
		/// SendInput の入力（キーボード）。
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		internal struct INPUT {
			internal uint type;
			internal KEYBDINPUT ki;
			/// <summary>
			/// Computed once. SendInput inserts nothing when cbSize differs from the native INPUT
			/// size.
			/// </summary>
			internal static readonly int SizeOf = Marshal.SizeOf(typeof(INPUT));
		}

		/// <summary>
		/// キーボード入力。pad1, pad2 で共用体の大きさ（MOUSEINPUT）に合わせる。
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		internal struct KEYBDINPUT {
			internal ushort wVk;
			internal ushort wScan;
			internal uint dwFlags;
			internal uint time;
			internal IntPtr dwExtraInfo;
			/// <summary>
			/// With dwExtraInfo's alignment, the padding makes KEYBDINPUT 32 bytes in a 64-bit
			/// process and 24 in a 32-bit one.
			/// </summary>
			internal uint pad1;
			internal uint pad2;
		}

		/// <summary>
		/// key を押す入力。離す入力は ki.dwFlags に KEYEVENTF_KEYUP を加える。
		/// </summary>
		internal static INPUT KeyInput(Keys key) {
			// Casting to ushort drops modifier bits, so Keys.Control | Keys.C gives only the C
			// key. wScan, dwFlags and time stay 0.
			return new INPUT { type = INPUT_KEYBOARD, ki = new KEYBDINPUT { wVk = (ushort)key } };
		}

		internal static class NativeMethods {
			[DllImport("user32.dll", SetLastError = true)]
			internal static extern uint SendInput(uint nInputs, INPUT[] pInputs, int cbSize);
		}
	}
}
