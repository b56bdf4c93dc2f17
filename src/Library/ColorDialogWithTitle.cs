/*
 * Extends ColorDialog by hooking its native dialog procedure. On WM_INITDIALOG it stores the
 * window handle, sets the title and icons, adds the taskbar style, and moves the window and/or
 * makes it topmost. On WM_DESTROY it saves the window's screen position, so the next showing of
 * the same instance can reopen it there when bLocation is set.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Library {
	/// <summary>
	/// タイトルを指定できる ColorDialog。アイコン、タスクバー表示、最前面表示、前回の位置での表示もできる。
	/// </summary>
	class ColorDialogWithTitle : ColorDialog {
		const int WM_DESTROY = 0x0002;
		const int WM_INITDIALOG = 0x0110;
		const uint WM_SETICON = 0x0080;
		const uint SWP_NOSIZE = 0x0001, SWP_NOMOVE = 0x0002, SWP_NOZORDER = 0x0004;
		static readonly IntPtr HWND_TOPMOST = new IntPtr(-1);

		[DllImport("user32.dll", EntryPoint = "SetWindowTextW", CharSet = CharSet.Unicode)]
		static extern bool SetWindowText(IntPtr hWnd, string text);

		[DllImport("user32.dll")]
		static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, uint flags);

		/// <summary>タイトル。null: 既定のタイトル。</summary>
		internal string Title;
		/// <summary>タイトル・バーのアイコン。</summary>
		internal Icon Icon;
		internal bool ShowInTaskBar;
		/// <summary>最前面に表示する。</summary>
		internal bool TopMostShow;
		/// <summary>true: 前回閉じた位置に表示する。</summary>
		internal bool bLocation;
		/// <summary>表示中のダイアログのウィンドウ。表示していなければ IntPtr.Zero。</summary>
		internal IntPtr Handle { get; private set; }
		Point location;
		bool located;

		protected override IntPtr HookProc(IntPtr hWnd, int msg, IntPtr wparam, IntPtr lparam) {
			// The base hook runs first so the dialog finishes its own setup before the changes
			// below.
			IntPtr ret = base.HookProc(hWnd, msg, wparam, lparam);
			switch (msg) {
			case WM_INITDIALOG:
				Handle = hWnd;
				if (Title != null) SetWindowText(hWnd, Title);
				if (Icon != null) {
					NativeMethods.SendMessage(hWnd, WM_SETICON, 0, Icon.Handle);	// ICON_SMALL
					NativeMethods.SendMessage(hWnd, WM_SETICON, 1, Icon.Handle);	// ICON_BIG
				}
				if (ShowInTaskBar) {
					// Adds WS_EX_APPWINDOW to the existing extended style so the dialog gets a
					// taskbar button.
					long ex = NativeMethods.GetWindowLongPtr(hWnd, NativeMethods.GWL_EXSTYLE).ToInt64();
					NativeMethods.SetWindowLongPtr(hWnd, NativeMethods.GWL_EXSTYLE, new IntPtr(ex | NativeMethods.WS_EX_APPWINDOW));
				}
				// The window is moved only when bLocation is set and an earlier close recorded a
				// position.
				bool move = bLocation && located;
				// The flags turn off what is not wanted: a move without topmost gives
				// NOSIZE|NOZORDER, so HWND_TOPMOST is ignored; topmost with no move gives
				// NOSIZE|NOMOVE.
				if (move || TopMostShow)
					SetWindowPos(hWnd, HWND_TOPMOST, location.X, location.Y, 0, 0,
						SWP_NOSIZE | (move ? 0 : SWP_NOMOVE) | (TopMostShow ? 0 : SWP_NOZORDER));
				break;
			case WM_DESTROY:
				var rc = new NativeMethods.RECT();
				// The position is saved only if GetWindowRect succeeds; it is kept for the life of
				// this instance.
				if (NativeMethods.GetWindowRect(hWnd, ref rc)) { location = new Point(rc.Left, rc.Top); located = true; }
				Handle = IntPtr.Zero;
				break;
			}
			return ret;
		}
	}
}
