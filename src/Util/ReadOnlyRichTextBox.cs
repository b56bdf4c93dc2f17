/*
 * Shows text in a RichTextBox that the user can scroll and click but not edit, and keeps the caret
 * hidden. Every event after which a caret could reappear calls the user32 HideCaret import on the
 * control's handle: focus, scrolling, mouse down, command keys, resizing and becoming visible.
 * Middle mouse button presses can be handed to a delegate instead of the control.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Library
{
	internal class ReadOnlyRichTextBox : RichTextBox
	{
		private class NativeMethods
		{
			[DllImport("user32.dll")]
			internal static extern bool HideCaret(IntPtr hWnd);
		}

		internal ReadOnlyRichTextBox()
			: base()
		{
			base.ReadOnly = true;
			base.TabStop = false;
		}

		internal bool HideCaret()
		{
			return NativeMethods.HideCaret(Handle);
		}
		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);
			HideCaret();
		}
		protected override void OnVScroll(EventArgs e)
		{
			base.OnVScroll(e);
			HideCaret();
		}
		protected override void OnHScroll(EventArgs e)
		{
			base.OnHScroll(e);
			HideCaret();
		}
		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);
			DoEventHideCaret();
		}
		/// <summary>
		/// Pumps pending messages first, so the hide comes after the work queued by a resize or a
		/// show; does nothing while the control is hidden.
		/// </summary>
		void DoEventHideCaret()
		{
			if ( !Visible ) return;
			Application.DoEvents();
			HideCaret();
		}
		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			DoEventHideCaret();
		}
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			HideCaret();
		}

		protected override bool ProcessCmdKey(ref Message m ,Keys keyData)
		{
			bool ret = base.ProcessCmdKey(ref m, keyData);
			HideCaret();
			return ret;
		}
		/// <summary>
		/// The getter is constant and the setter does nothing, but only for references typed as
		/// this class; a RichTextBox reference still reaches the base property.
		/// </summary>
		[DefaultValue(true)]
		internal new bool ReadOnly {
			get {
				return true;
			}
			set{
			}
		}

		[DefaultValue(false)]
		internal new bool TabStop {
			get {
				return false;
			}
			set{
			}
		}

		internal delegate void DlgMouseMiddle(bool bDown);
		internal DlgMouseMiddle MouseMiddle=null;

		/// <summary>
		/// While MouseMiddle is set, WM_MBUTTONDOWN calls it with true and WM_MBUTTONUP with false,
		/// and neither message reaches the base procedure. All other messages go to the base
		/// procedure, and so does every message when no handler is set.
		/// </summary>
		protected override void WndProc(ref Message m)
		{
			if ( MouseMiddle!=null )
			{
				bool bDown = false;
				bool bUp = false;
				switch (m.Msg)
				{
				case Win32.Msg.WM_MBUTTONDOWN:
					bDown = true;
					break;
				case Win32.Msg.WM_MBUTTONUP:
					bUp = true;
					break;
				}
				if ( bDown|bUp )
				{
					MouseMiddle((bDown));
					return;
				}
			}
			base.WndProc (ref m);
		}

	}
}
