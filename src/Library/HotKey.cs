/*
 * Registers global hot keys on the handle of a hidden Control and raises each WM_HOTKEY again as
 * KeyPressed, carrying the registration id. Ids come from count in order, so the n-th successful
 * RegisterHotKey gets id n-1. Dispose unregisters ids 0 to count-1 and then destroys the window.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using PlainDesktop;

namespace Library {
	/// <summary>
	/// グローバル・ホットキー。登録したキーが押されると KeyPressed が起きる。Dispose で全て解除する。
	/// </summary>
	internal class HotKey : IDisposable {
		const int WM_HOTKEY = 0x0312;

		/// <summary>
		/// WM_HOTKEY を受けるウインドウ。
		/// </summary>
		class Window : Control {
			internal event EventHandler<KeyPressedEventArgs> KeyPressed;
			internal Window() {
				// Creating the handle up front gives RegisterHotKey a valid hWnd without the
				// control ever being shown.
				CreateHandle();
			}
			protected override void WndProc(ref Message m) {
				base.WndProc(ref m);
				// WParam carries the id that was passed to RegisterHotKey.
				if (m.Msg == WM_HOTKEY) KeyPressed?.Invoke(this, new KeyPressedEventArgs(m.WParam.ToInt32()));
			}
		}

		Window window = new Window();
		/// <summary>登録したホットキーの数。次の登録番号。</summary>
		int count = 0;

		/// <summary>ホットキーが押された。</summary>
		internal event EventHandler<KeyPressedEventArgs> KeyPressed;

		internal HotKey() {
			window.KeyPressed += (s, e) => KeyPressed?.Invoke(this, e);
		}

		/// <summary>
		/// ホットキーを登録する。登録番号は登録順に 0 から。
		/// </summary>
		/// <returns>0 は成功、以外は Win32 エラー・コード。</returns>
		internal int RegisterHotKey(ModKeys mod, Keys key) {
			// On failure count does not advance, so the next registration reuses the same id.
			// ERROR_HOTKEY_ALREADY_REGISTERED comes back when the combination is already taken.
			if (!NativeMethods.RegisterHotKey(window.Handle, count, (uint)mod, (uint)key)) return Marshal.GetLastWin32Error();
			count++;
			return 0;
		}

		public void Dispose() {
			for (int i = 0; i < count; i++) NativeMethods.UnregisterHotKey(window.Handle, i);
			count = 0;
			window.Dispose();
		}

		static class NativeMethods {
			[DllImport("user32.dll", SetLastError = true)]
			internal static extern bool RegisterHotKey(IntPtr hWnd, int id, uint fsModifiers, uint vk);
			[DllImport("user32.dll", SetLastError = true)]
			internal static extern bool UnregisterHotKey(IntPtr hWnd, int id);
		}
	}
}
