/*
 * Adds mouse-wheel scrolling to overflowing ToolStrip drop-down menus through an application
 * message filter that intercepts WM_MOUSEWHEEL. The filter finds the menu under the cursor and
 * turns the accumulated wheel delta into whole notches. It then calls the menu's non-public
 * ScrollInternal once per line while hidden items remain in that direction. Enabled adds or
 * removes the single shared filter.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Library {
	/// <summary>
	/// スクロール・ボタンの付く長いメニューを、マウス・ホイールでスクロールする。
	/// </summary>
	static class MenuWheelScroll {
		const int WM_MOUSEWHEEL = 0x020A;

		[DllImport("user32.dll")]
		static extern IntPtr WindowFromPoint(Point pt);

		/// <summary>ToolStripDropDownMenu のスクロール・ボタンが呼ぶ 1 項目分のスクロール。</summary>
		static readonly MethodInfo miScroll = typeof(ToolStripDropDownMenu).GetMethod("ScrollInternal",
			BindingFlags.Instance | BindingFlags.NonPublic, null, new Type[] { typeof(bool) }, null);
		static CFilter filter;

		/// <summary>true: ホイールでのスクロールを有効にする（このスレッドのメッセージ・フィルタ）。</summary>
		internal static bool Enabled {
			get { return filter != null; }
			set {
				// Setting the current state again does nothing, so the filter is never added
				// twice.
				if (value == (filter != null)) return;
				if (value) { filter = new CFilter(); Application.AddMessageFilter(filter); }
				else { Application.RemoveMessageFilter(filter); filter = null; }
			}
		}

		class CFilter : IMessageFilter {
			/// <summary>ホイールの端数（WHEEL_DELTA 未満）。</summary>
			int delta;

			public bool PreFilterMessage(ref Message m) {
				// miScroll is found by reflection on a non-public member; when it is null, every
				// message passes through unchanged.
				if (m.Msg != WM_MOUSEWHEEL || miScroll == null) return false;
				// マウス位置のメニューを対象にする。ホイールのメッセージはフォーカスのあるウィンドウに来る。
				if (!(Control.FromHandle(WindowFromPoint(Cursor.Position)) is ToolStripDropDownMenu dd) || !dd.Visible) return false;
				// The high word of WParam is the signed wheel delta. A positive value (wheel
				// turned away from the user) scrolls up.
				delta += (short)((long)m.WParam >> 16);
				// With a step of 120, deltas of 60 and then 90 add up to 150: that gives one
				// notch, and 30 is kept for the next message.
				int notch = delta / SystemInformation.MouseWheelScrollDelta;
				delta -= notch * SystemInformation.MouseWheelScrollDelta;
				// Each notch scrolls the system's lines-per-notch setting, at least one. For
				// example, 3 lines and 2 notches give up to 6 calls, stopping early once nothing
				// more is hidden.
				int lines = Math.Max(1, SystemInformation.MouseWheelScrollLines) * Math.Abs(notch);
				for (int i = 0; i < lines && CanScroll(dd, notch > 0); i++) miScroll.Invoke(dd, new object[] { notch > 0 });
				// The message is consumed even when nothing scrolled, so it does not reach the
				// focused window.
				return true;
			}

			/// <summary>
			/// up: 上に、false: 下に隠れた項目があるかどうか。
			/// </summary>
			static bool CanScroll(ToolStripDropDownMenu dd, bool up) {
				Rectangle r = dd.DisplayRectangle;
				foreach (ToolStripItem item in dd.Items) {
					if (!item.Available) continue;
					if (up ? item.Bounds.Top < r.Top : item.Bounds.Bottom > r.Bottom) return true;
				}
				return false;
			}
		}
	}
}
