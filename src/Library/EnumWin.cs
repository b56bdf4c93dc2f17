/*
 * Counts visible, non-minimized top-level windows that would get a taskbar button: windows with
 * WS_EX_APPWINDOW, or windows that are neither tool windows nor owned. A nonzero result from any
 * style or owner lookup skips that window.
 */
using System;

namespace Library {
	/// <summary>
	/// トップレベル・ウインドウの列挙。
	/// </summary>
	internal static class EnumWin {
		/// <summary>
		/// 表示中（最小化されていない）のアプリケーション・ウインドウ（タスクバーに出るもの）を数える。
		/// </summary>
		/// <param name="max">この数に達したら数えるのを止める。</param>
		internal static int CountWindow(int max) {
			int count = 0;
			NativeMethods.EnumWindows((hWnd, lParam) => {
				if (Util.GetWinStyle(hWnd, out uint style) != 0 || !Util.IsFlag(style, NativeMethods.WS_VISIBLE)
					|| Util.IsFlag(style, NativeMethods.WS_MINIMIZE)) return true;
				if (Util.GetWinExStyle(hWnd, out uint exStyle) != 0) return true;
				// WS_EX_APPWINDOW か、所有者無しのツール・ウインドウ以外。
				if (!Util.IsFlag(exStyle, NativeMethods.WS_EX_APPWINDOW) && (Util.IsFlag(exStyle, NativeMethods.WS_EX_TOOLWINDOW)
					|| Util.GetWinOwner(hWnd, out IntPtr owner) != 0 || owner != IntPtr.Zero)) return true;
				// Returning false stops EnumWindows, so with max 3 the third counted window ends
				// the walk and 3 is returned.
				return ++count < max;
			}, 0);
			return count;
		}
	}
}
