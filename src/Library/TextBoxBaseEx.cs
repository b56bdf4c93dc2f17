/*
 * Gives a text box an inner margin by sending EM_SETRECT with the client rectangle shrunk by
 * tb.Padding. The first SetPadding call hooks HandleCreated and ClientSizeChanged, so the
 * rectangle is applied again whenever the control gets a new handle or a new size.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Library {
	/// <summary>
	/// TextBoxBase の拡張メソッド。
	/// </summary>
	static class TextBoxBaseEx {
		const uint EM_SETRECT = 0x00B3;

		/// <summary>
		/// 複数行のテキストの周りに余白を付ける（EM_SETRECT）。余白は tb.Padding に持ち、ハンドルの作成時とサイズの変更時に付け直す。
		/// </summary>
		/// <param name="prev">前回付けた余白。Padding.Empty なら初回。padding に更新する。</param>
		internal static void SetPadding(this TextBoxBase tb, Padding padding, ref Padding prev) {
			// A prev of Padding.Empty marks the first call. Later calls skip this step so the
			// handlers are not added twice.
			if (prev == Padding.Empty) {
				tb.HandleCreated += (sender, e) => SetRect(tb);
				tb.ClientSizeChanged += (sender, e) => SetRect(tb);
			}
			tb.Padding = padding;
			prev = padding;
			SetRect(tb);
		}

		static void SetRect(TextBoxBase tb) {
			// Without a handle there is nothing to send to; the HandleCreated handler applies the
			// margin later.
			if (!tb.IsHandleCreated) return;
			Rectangle r = tb.ClientRectangle;
			Padding p = tb.Padding;
			// With a 200x100 client area and a padding of 5 on every side, the rectangle becomes
			// 5,5 to 195,95.
			var rc = new NativeMethods.RECT() { Left = r.Left + p.Left, Top = r.Top + p.Top, Right = r.Right - p.Right, Bottom = r.Bottom - p.Bottom };
			// EM_SETRECT needs a pointer to a RECT in unmanaged memory. SendMessage returns only
			// after the message is handled, so freeing afterwards is in order.
			IntPtr lp = Marshal.AllocHGlobal(NativeMethods.RECT.SizeOf);
			try {
				Marshal.StructureToPtr(rc, lp, false);
				NativeMethods.SendMessage(tb.Handle, EM_SETRECT, 0, lp);
			} finally { Marshal.FreeHGlobal(lp); }
		}
	}
}
