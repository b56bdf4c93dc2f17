/*
 * Builds a message box form in code, sized from the measured text and scaled by the screen DPI,
 * with an optional icon, input text box and a right-aligned row of buttons chosen by flags. All
 * MBox overloads lead to MBox(MBData). It constructs the form, lets Data.Dlg adjust it, shows it
 * modally and copies any text-box input back into the MBData. InputText builds on this by hooking
 * FormClosing so the box stays open until its validator accepts the text. The message font and the
 * icon bitmaps are cached statically and shared by every box until ClearResource disposes them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Library {
	/// <summary>
	/// メッセージ・ボックス。MBox で表示し、押されたボタンの DialogResult を返す。
	/// ボタンの表題の変更、入力テキスト・ボックス、表示前のフック（MBDlgNew）ができる。
	/// </summary>
	class MsgBoxA : Form {
		/// <summary>ボタンの組。表示順は OK, はい, いいえ, 再試行, キャンセル。</summary>
		[Flags]
		internal enum MBBtns {
			/// <summary>
			/// These are flags, so any combination can be given; buttons are still laid out in aBtn
			/// order, not in the order the flags are named.
			/// </summary>
			OK = 1, Ok = OK, Cancel = 2, OKCancel = OK | Cancel,
			Yes = 4, No = 8, YesNo = Yes | No, YesNoCancel = Yes | No | Cancel,
			Retry = 16, RetryCancel = Retry | Cancel,
		}
		/// <summary>既定のボタン（左から何番目か）。</summary>
		internal enum MBDBtn { Bt1, Bt2, Bt3 }
		/// <summary>メッセージの左に表示するアイコン。</summary>
		internal enum MBIcon { None, Information, Question, Warning, Error }
		/// <summary>作成したボックスを表示前に受け取る。</summary>
		internal delegate void MBDlgNew(MsgBoxA mb);
		/// <summary>MBox の指定一式。</summary>
		internal class MBData {
			internal IWin32Window Owner;
			internal string Msg;
			/// <summary>null: MBTitleDefault。</summary>
			internal string Title;
			internal MBBtns Btns = MBBtns.OK;
			/// <summary>ボタンの表題。表示順に。null の要素は既定の表題。</summary>
			internal string[] BtnsS;
			internal MBIcon Icon = MBIconDefault;
			internal MBDBtn DBtn = MBDBtn.Bt1;
			/// <summary>メッセージの最大幅（96 dpi のピクセル）。0: MBLaWiMaxDefault。</summary>
			internal int WiMax;
			internal object Tag;
			/// <summary>null 以外: 入力テキスト・ボックス tbMsg の初期値。閉じた時の入力内容が戻る。</summary>
			internal string TBox;
			internal MBDlgNew Dlg;
		}

		/// <summary>タイトル・バーのアイコン。</summary>
		internal static Icon MBIconTitle;
		internal static string MBTitleDefault;
		internal static MBIcon MBIconDefault = MBIcon.None;
		/// <summary>メッセージの最大幅の既定値（96 dpi のピクセル）。</summary>
		internal static int MBLaWiMaxDefault = 400;

		static Font font;
		static readonly Dictionary<MBIcon, Bitmap> dcIconBmp = new Dictionary<MBIcon, Bitmap>();
		/// <summary>
		/// This order fixes both the on-screen order and which BtnsS entry names each button:
		/// BtnsS[n] goes to the n-th button shown.
		/// </summary>
		static readonly (MBBtns Btn, DialogResult Result, string Text)[] aBtn = {
			(MBBtns.OK, DialogResult.OK, "OK"),
			(MBBtns.Yes, DialogResult.Yes, "はい(&Y)"),
			(MBBtns.No, DialogResult.No, "いいえ(&N)"),
			(MBBtns.Retry, DialogResult.Retry, "再試行(&R)"),
			(MBBtns.Cancel, DialogResult.Cancel, "キャンセル"),
		};

		/// <summary>表示に使った指定。</summary>
		internal MBData Data;
		/// <summary>入力テキスト・ボックス。MBData.TBox が null なら null。</summary>
		internal TextBox tbMsg;
		/// <summary>キャンセルに当たるボタンが無い時は閉じるボタンを無効にする。</summary>
		readonly bool noClose;

		MsgBoxA(MBData data) {
			Data = data;
			SuspendLayout();
			if (font == null) font = SystemFonts.MessageBoxFont;
			Font = font;
			Text = data.Title ?? MBTitleDefault;
			Icon = MBIconTitle;
			ShowIcon = MBIconTitle != null;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			// オーナーが無い時は、他のアプリの後ろに隠れないように。
			ShowInTaskbar = data.Owner == null;
			TopMost = data.Owner == null;
			StartPosition = data.Owner == null ? FormStartPosition.CenterScreen : FormStartPosition.CenterParent;

			float dpi;
			using (Graphics g = Graphics.FromHwnd(IntPtr.Zero)) dpi = g.DpiX;
			// Scales a 96-dpi pixel value to the screen DPI; at 144 dpi, for example, S(12) is 18.
			int S(int v) => (int)Math.Round(v * dpi / 96f);
			int mg = S(12), icSz = S(32);

			var pnMsg = new Panel() { BackColor = SystemColors.Window, AutoScroll = true, Dock = DockStyle.Top };
			Controls.Add(pnMsg);
			int x = mg, bottom = 0;
			Bitmap bmp = IconBitmap(data.Icon);
			if (bmp != null) {
				pnMsg.Controls.Add(new PictureBox() { Image = bmp, SizeMode = PictureBoxSizeMode.Zoom,
					Bounds = new Rectangle(mg, mg, icSz, icSz) });
				x += icSz + mg;
				bottom = mg + icSz;
			}
			int wiMax = S(data.WiMax > 0 ? data.WiMax : MBLaWiMaxDefault);
			// A height of 0 lets the text take as many lines as word wrapping needs within wiMax.
			Size sz = TextRenderer.MeasureText(data.Msg ?? "", Font, new Size(wiMax, 0),
				TextFormatFlags.WordBreak | TextFormatFlags.NoPrefix | TextFormatFlags.TextBoxControl);
			// 1 行だけの時はアイコンの中央に揃える。
			int y = bmp != null && sz.Height < icSz ? mg + (icSz - sz.Height) / 2 : mg;
			var laMsg = new Label() { AutoSize = false, UseMnemonic = false, Text = data.Msg,
				Bounds = new Rectangle(x, y, sz.Width + S(2), sz.Height) };
			pnMsg.Controls.Add(laMsg);
			bottom = Math.Max(bottom, laMsg.Bottom);
			int right = laMsg.Right;
			if (data.TBox != null) {
				tbMsg = new TextBox() { Text = data.TBox };
				pnMsg.Controls.Add(tbMsg);
				tbMsg.Bounds = new Rectangle(x, bottom + S(8), Math.Max(laMsg.Width, S(240)), tbMsg.Height);
				bottom = tbMsg.Bottom;
				right = Math.Max(right, tbMsg.Right);
			}

			// ボタン
			var lsBt = new List<Button>();
			// Button height is the larger of S(26) and the font height plus S(10). btsW sums the
			// widths with one gap between neighbours; two 88-pixel buttons at 96 dpi give 88 + 8 +
			// 88 = 184.
			int btH = Math.Max(S(26), Font.Height + S(10)), btsW = 0, n = 0, gap = S(8);
			Button btCancel = null;
			foreach (var b in aBtn) {
				if ((data.Btns & b.Btn) == 0) continue;
				// A null or missing BtnsS entry keeps the default caption; n counts only the
				// buttons actually shown.
				string s = data.BtnsS != null && n < data.BtnsS.Length && data.BtnsS[n] != null ? data.BtnsS[n] : b.Text;
				n++;
				var bt = new Button() { Text = s, DialogResult = b.Result, UseVisualStyleBackColor = true };
				bt.Size = new Size(Math.Max(S(88), TextRenderer.MeasureText(s, Font).Width + S(20)), btH);
				if (b.Btn == MBBtns.Cancel) btCancel = bt;
				lsBt.Add(bt);
				btsW += bt.Width + (btsW == 0 ? 0 : gap);
			}
			int stripH = btH + S(22);

			// The client width covers the message or input area, the button row with a margin on
			// each side, and at least S(180).
			int w = Math.Max(Math.Max(right + mg, btsW + mg * 2), S(180));
			int h = bottom + mg;
			Screen sc = data.Owner is Control c ? Screen.FromControl(c) : Screen.FromPoint(Cursor.Position);
			// The message area may use at most four fifths of the working area minus the button
			// strip. For example, a 1040-pixel working area and a 48-pixel strip allow 832 - 48 =
			// 784.
			int hMax = sc.WorkingArea.Height * 4 / 5 - stripH;
			if (h > hMax) {		// 長いメッセージはスクロールする。
				h = hMax;
				// Widened by one scroll-bar width so the panel's vertical scroll bar does not
				// cover the text.
				w += SystemInformation.VerticalScrollBarWidth;
			}
			pnMsg.Height = h;
			ClientSize = new Size(w, h + stripH);
			// Buttons are right-aligned: the row starts at w - mg - btsW and advances by width
			// plus gap.
			int bx = w - mg - btsW;
			foreach (Button bt in lsBt) {
				bt.Location = new Point(bx, h + (stripH - btH) / 2);
				Controls.Add(bt);
				bx += bt.Width + gap;
			}

			if (lsBt.Count != 0) {
				// A DBtn past the number of buttons picks the last one; for example, Bt3 with
				// OKCancel selects Cancel.
				Button btD = lsBt[Math.Min((int)data.DBtn, lsBt.Count - 1)];
				AcceptButton = btD;
				ActiveControl = tbMsg != null ? (Control)tbMsg : btD;
				// A lone button doubles as the cancel button, so Esc closes the box with that
				// button's result.
				if (btCancel == null && lsBt.Count == 1) btCancel = btD;
			}
			CancelButton = btCancel;
			// CreateParams reads this when the handle is created, after the constructor, so it has
			// to be settled here.
			noClose = btCancel == null;
			ResumeLayout(false);
		}

		protected override CreateParams CreateParams {
			get {
				CreateParams cp = base.CreateParams;
				// CS_NOCLOSE disables the close box and the Close system-menu item for this window
				// class.
				if (noClose) cp.ClassStyle |= 0x0200;	// CS_NOCLOSE
				return cp;
			}
		}

		static Bitmap IconBitmap(MBIcon icon) {
			if (icon == MBIcon.None) return null;
			if (!dcIconBmp.TryGetValue(icon, out Bitmap bmp)) {
				// Any icon other than Information, Question or Warning maps to Error.
				Icon ic = icon == MBIcon.Information ? SystemIcons.Information :
					icon == MBIcon.Question ? SystemIcons.Question :
					icon == MBIcon.Warning ? SystemIcons.Warning : SystemIcons.Error;
				bmp = ic.ToBitmap();
				dcIconBmp[icon] = bmp;
			}
			return bmp;
		}

		/// <summary>
		/// 保持しているフォントとアイコン画像を破棄する。終了時に呼ぶ。
		/// </summary>
		internal static void ClearResource() {
			if (font != null) { font.Dispose(); font = null; }
			foreach (Bitmap bmp in dcIconBmp.Values) bmp.Dispose();
			dcIconBmp.Clear();
		}

		/// <summary>
		/// data の指定でメッセージ・ボックスを表示し、押されたボタンの DialogResult を返す。
		/// </summary>
		internal static DialogResult MBox(MBData data) {
			using (var mb = new MsgBoxA(data)) {
				// Dlg runs after construction and before showing, so it can change controls or
				// attach events.
				data.Dlg?.Invoke(mb);
				DialogResult r = mb.ShowDialog(data.Owner);
				// The input is read before the using block disposes the form.
				if (mb.tbMsg != null) data.TBox = mb.tbMsg.Text;
				return r;
			}
		}

		internal static DialogResult MBox(string text, MBBtns btns = MBBtns.OK, MBDBtn dbtn = MBDBtn.Bt1) =>
			MBox(new MBData() { Msg = text, Btns = btns, DBtn = dbtn });

		internal static DialogResult MBox(string text, string title) =>
			MBox(new MBData() { Msg = text, Title = title });

		internal static DialogResult MBox(IWin32Window owner, string text, MBBtns btns = MBBtns.OK, MBDBtn dbtn = MBDBtn.Bt1, int wiMax = 0) =>
			MBox(new MBData() { Owner = owner, Msg = text, Btns = btns, DBtn = dbtn, WiMax = wiMax });

		internal static DialogResult MBox(IWin32Window owner, string text, MBBtns btns, MBIcon icon) =>
			MBox(new MBData() { Owner = owner, Msg = text, Btns = btns, Icon = icon });

		internal static DialogResult MBox(IWin32Window owner, string text, string title) =>
			MBox(new MBData() { Owner = owner, Msg = text, Title = title });

		/// <summary>
		/// テキストを入力する。OK で validator(入力, ボックス) が false なら閉じない。
		/// </summary>
		/// <param name="result">OK: 入力したテキスト、キャンセル: text。</param>
		/// <returns>OK で閉じたら true。</returns>
		internal static bool InputText(IWin32Window owner, string msg, string title, string text, MBIcon icon,
			Func<string, MsgBoxA, bool> validator, out string result) {
			var data = new MBData() { Owner = owner, Msg = msg, Title = title, Icon = icon,
				Btns = MBBtns.OKCancel, TBox = text ?? "",
				Dlg = mb => mb.FormClosing += (sender, e) => {
					// Cancelling FormClosing keeps the box open with the current text. A close
					// with any result other than OK skips the validator.
					if (mb.DialogResult == DialogResult.OK && validator != null && !validator(mb.tbMsg.Text, mb))
						e.Cancel = true;
				} };
			bool ok = MBox(data) == DialogResult.OK;
			// On a non-OK result the caller's original text is returned, even when it is null, not
			// the edited text.
			result = ok ? data.TBox : text;
			return ok;
		}
	}
}
