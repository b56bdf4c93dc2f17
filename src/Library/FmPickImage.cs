/*
 * Runs a borderless, topmost form that covers the owner's screen working area with a screenshot of
 * it and lets the user pick a color or an image range with the mouse or keys. Show captures the
 * screen, clips the cursor to the area and calls UpdateInfo; every mouse move or arrow key calls
 * UpdateInfo again, which reads the pixel color into Rgb, resizes the range while R is active, and
 * redraws the info label and range frame. Every way of finishing goes through End, which sets
 * DialogResult, releases the clip and bitmap, hides the form and calls the end callback. The form
 * is reused between picks, and most pick state is static.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Library {
	/// <summary>
	/// 画面から色、または、画像の範囲と位置を採取する。開始時に作業領域を撮った画像を全面に表示し、
	/// カーソル位置の情報を LaInfo に表示する。画像ではカーソルが範囲の右下。
	/// 終了時に DialogResult (OK: 採取、Cancel: 取消、Abort: エラー) を設定して隠し、end を呼ぶ。
	/// </summary>
	internal class FmPickImage : Form {
		/// <summary>画像採取範囲の表示。メニューはこの順。</summary>
		internal enum EImgBorder {
			Line,
			Dot,
			Corner,
			None,
		}

		/// <summary>情報表示の色。None は採取色。</summary>
		internal enum EInfoColorFix {
			None,
			White,
			Black,
		}

		/// <summary>EImgBorder の各値の説明。</summary>
		internal static readonly string[] SImgBorder = {
			"範囲の外側を二色の線で囲みます。",
			"範囲の外側を点線で囲みます。",
			"範囲の四隅だけを表示します。",
			"範囲を表示しません。",
		};

		/// <summary>
		/// Set to the most recently constructed instance and cleared in Dispose only if it is still
		/// this one; SetImgBorder uses it to redraw.
		/// </summary>
		internal static FmPickImage This;
		/// <summary>画像のサイズ。幅 0 は色の採取。</summary>
		internal static Size ImgSize;
		internal static EImgBorder ImgBorder;
		/// <summary>採取中にキーで ImgBorder を替えた。</summary>
		internal static bool ImgBorderSet;
		internal static EInfoColorFix InfoColorFix;
		/// <summary>採取中にキーで InfoColorFix を替えた。</summary>
		internal static bool InfoColorFixSet;
		/// <summary>カーソル位置の色 (0xRRGGBB)。</summary>
		internal static int Rgb;
		/// <summary>採取する範囲 (スクリーン座標)。</summary>
		internal static Rectangle WorkingArea;
		/// <summary>右クリックでメニューを出す (偽ではキャンセル)。</summary>
		internal static bool ShowMenu;
		/// <summary>色または画像だけを間接採取した (位置なし)。</summary>
		internal static bool Only;
		/// <summary>
		/// Receives log lines prefixed with "FmPickImage: " while LogEventOn is set; the
		/// right-click menu can toggle LogEventOn.
		/// </summary>
		internal static Action<string> LogEvent;
		internal static bool LogEventOn;

		/// <summary>(スクリーン x, y) の情報テキスト。</summary>
		internal Func<int, int, string> FnInfoText;
		/// <summary>キー操作 (sender, キー, カーソル位置)。処理したら真。</summary>
		internal Func<object, KeyEventArgs, Point, bool> FnKeyDown;
		internal Label LaInfo;

		/// <summary>
		/// Gap in pixels between the cursor (or range) and the info label.
		/// </summary>
		private const int cnInfoOff = 16;
		private readonly Form owner;
		private Bitmap bmpScreen;
		/// <summary>
		/// Callback passed to Show; it runs after every pick ends, including when the screen
		/// capture fails.
		/// </summary>
		private Action end;
		/// <summary>
		/// Last screen position handled by UpdateInfo; an X of int.MinValue means none, which makes
		/// the next UpdateInfo run and stops OnPaint drawing a frame.
		/// </summary>
		private Point ptLast;
		/// <summary>R: サイズ設定中の画像の左上 (スクリーン座標)。</summary>
		private Point? ptSizeAnchor;
		/// <summary>
		/// Remembers the last fixed label color so F can return to it; it starts as White.
		/// </summary>
		private EInfoColorFix fixLast = EInfoColorFix.White;
		private ContextMenuStrip cmsPick;
		private ToolStripMenuItem tsmiLog;

		internal FmPickImage(Form owner) {
			this.owner = owner;
			This = this;
			FormBorderStyle = FormBorderStyle.None;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.Manual;
			TopMost = true;
			DoubleBuffered = true;
			Text = "採取";
			Icon = owner.Icon;
			Cursor = Cursors.Cross;
			LaInfo = new Label() { AutoSize = true, BorderStyle = BorderStyle.FixedSingle, Cursor = Cursors.Cross };
			// カーソルが情報表示に入っても採取を続ける。
			LaInfo.MouseMove += (s, e) => UpdateInfo(Cursor.Position);
			// A click on the label acts like a click on the form, so the label never blocks
			// picking.
			LaInfo.MouseDown += (s, e) => OnMouseDown(e);
			Controls.Add(LaInfo);
		}

		internal static void SetImgBorder(EImgBorder b) {
			ImgBorder = b;
			if (This != null && This.Visible) This.Invalidate();
		}

		/// <summary>採取を始める。prev は開発用の前回サイズ、size は画像サイズ (Empty は色)。</summary>
		internal void Show(Size? prev, Size size, EInfoColorFix fix, Action end) {
			this.end = end;
			ImgSize = size;
			InfoColorFix = fix;
			if (fix != EInfoColorFix.None) fixLast = fix;
			ImgBorderSet = InfoColorFixSet = Only = false;
			ptSizeAnchor = null;
			DialogResult = DialogResult.None;
			// The working area of the screen that holds the owner form, in screen coordinates.
			WorkingArea = Screen.FromControl(owner).WorkingArea;
			Log($"Show prev={prev} size={size} fix={fix} area={WorkingArea}");
			if (bmpScreen != null) bmpScreen.Dispose();
			bmpScreen = Util.CaptureArea(IntPtr.Zero, WorkingArea.X, WorkingArea.Y, WorkingArea.Width, WorkingArea.Height, out string error);
			// If the capture fails the form is never shown: the result is Abort and end is called
			// at once.
			if (bmpScreen == null) {
				Log(error);
				DialogResult = DialogResult.Abort;
				end?.Invoke();
				return;
			}
			// Matching Bounds to the working area means client coordinates are screen coordinates
			// minus WorkingArea's origin, so the bitmap drawn at 0,0 lines up with the real
			// screen.
			Bounds = WorkingArea;
			base.Show();
			Activate();
			// The cursor stays inside the area until End clears the clip.
			Cursor.Clip = WorkingArea;
			// The sentinel forces UpdateInfo to run even if the cursor has not moved.
			ptLast = new Point(int.MinValue, 0);
			UpdateInfo(Cursor.Position);
		}

		/// <summary>画像サイズを替える。</summary>
		internal void SetImageSize(Size size) {
			ImgSize = size;
			ptSizeAnchor = null;
			ptLast = new Point(int.MinValue, 0);
			Invalidate();
		}

		/// <summary>情報表示をスクリーン位置 (x, y) の近く (画像では範囲の外) に置く。</summary>
		internal void SetInfoLocation(int x, int y) {
			Point p = PointToClient(new Point(x, y));
			Size s = LaInfo.Size;
			int lx = p.X + cnInfoOff, ly = p.Y + cnInfoOff;
			// When the label would run off an edge it flips to the other side of the range: client
			// width 1920, cursor at 1900, label width 100 and range width 50 give 1916, which
			// overflows, so 1900-50-16-100 = 1734. Width 0 counts as 1 for color picking.
			if (lx + s.Width > ClientSize.Width) lx = p.X - Math.Max(ImgSize.Width, 1) - cnInfoOff - s.Width;
			if (ly + s.Height > ClientSize.Height) ly = p.Y - Math.Max(ImgSize.Height, 1) - cnInfoOff - s.Height;
			// Positions are clamped at 0 so the label never starts above or left of the form.
			LaInfo.Location = new Point(Math.Max(0, lx), Math.Max(0, ly));
		}

		private static void Log(string s) {
			if (LogEventOn && LogEvent != null) LogEvent("FmPickImage: " + s);
		}

		/// <summary>採取を終える。</summary>
		private void End(DialogResult d) {
			// A second End, such as from FormClosing after a key already ended the pick, returns
			// here, so end runs once per pick.
			if (!Visible) return;
			Log($"End {d}{(Only ? " Only" : null)} Rgb={Rgb:X6} ImgSize={ImgSize}");
			DialogResult = d;
			Cursor.Clip = Rectangle.Empty;
			Hide();
			bmpScreen.Dispose();
			bmpScreen = null;
			end?.Invoke();
		}

		/// <summary>カーソル位置 sp の色、サイズ設定、情報表示を更新する。</summary>
		private void UpdateInfo(Point sp) {
			// Repeated events at the same point are skipped.
			if (sp == ptLast || bmpScreen == null) return;
			// The old frame area is invalidated here and the new one at the end, so the frame
			// moves without leaving traces.
			InvalidateImage(ptLast);
			ptLast = sp;
			int x = sp.X - WorkingArea.X, y = sp.Y - WorkingArea.Y;
			// Masking drops the alpha byte to leave 0xRRGGBB; points outside the bitmap keep the
			// previous Rgb.
			if (x >= 0 && y >= 0 && x < bmpScreen.Width && y < bmpScreen.Height)
				Rgb = bmpScreen.GetPixel(x, y).ToArgb() & 0xFFFFFF;
			// While R is active the size runs from the anchor to the cursor: anchor (100,100) and
			// cursor (149,119) give 50x20, and at least 1x1 when the cursor goes above or left of
			// the anchor.
			if (ptSizeAnchor is Point a)
				ImgSize = new Size(Math.Max(1, sp.X - a.X + 1), Math.Max(1, sp.Y - a.Y + 1));
			string s = FnInfoText?.Invoke(sp.X, sp.Y);
			// A null text keeps the previous label text.
			if (s != null) LaInfo.Text = s;
			SetInfoColor();
			SetInfoLocation(sp.X, sp.Y);
			InvalidateImage(sp);
		}

		private void SetInfoColor() {
			Color c = InfoColorFix == EInfoColorFix.White ? Color.White : InfoColorFix == EInfoColorFix.Black ? Color.Black
				: Color.FromArgb(unchecked((int)0xFF000000) | Rgb);
			LaInfo.BackColor = c;
			// Text is black on backgrounds brighter than 0.5 and white otherwise, so it stays
			// readable on the picked color.
			LaInfo.ForeColor = ConvertColor.PerceivedBrightness(c) > 0.5f ? Color.Black : Color.White;
		}

		/// <summary>カーソル位置 sp での画像範囲 (クライアント座標)。</summary>
		private Rectangle ImageRect(Point sp) {
			Point p = new Point(sp.X - WorkingArea.X, sp.Y - WorkingArea.Y);
			// The cursor marks the range's bottom-right pixel: cursor at client (200,150) with
			// size 50x20 gives the rectangle from (151,131), 50 by 20.
			return new Rectangle(p.X - ImgSize.Width + 1, p.Y - ImgSize.Height + 1, ImgSize.Width, ImgSize.Height);
		}

		private void InvalidateImage(Point sp) {
			// Inflating by 2 covers the frame and the white corner lines, which are drawn up to 2
			// pixels outside the range.
			if (ImgSize.Width > 0 && sp.X != int.MinValue) Invalidate(Rectangle.Inflate(ImageRect(sp), 2, 2));
		}

		protected override void OnPaint(PaintEventArgs e) {
			var g = e.Graphics;
			if (bmpScreen != null) g.DrawImageUnscaled(bmpScreen, 0, 0);
			// Color picking, no position yet and the None style draw only the screenshot.
			if (ImgSize.Width <= 0 || ptLast.X == int.MinValue || ImgBorder == EImgBorder.None) return;
			Rectangle r = ImageRect(ptLast);
			Rectangle o = new Rectangle(r.X - 1, r.Y - 1, r.Width + 1, r.Height + 1);	//	範囲の外側の線
			using (var pw = new Pen(Color.White))
			using (var pb = new Pen(Color.Black) { DashStyle = DashStyle.Dash }) {
				switch (ImgBorder) {
				case EImgBorder.Line:
					// A solid white line under black dashes gives the two-color frame.
					g.DrawRectangle(pw, o);
					g.DrawRectangle(pb, o);
					break;
				case EImgBorder.Dot:
					pb.DashStyle = DashStyle.Dot;
					g.DrawRectangle(pb, o);
					break;
				case EImgBorder.Corner:
					// Corner arms are 6 pixels long, or shorter for small ranges, e.g. a 5x8 frame
					// gives 2.
					int n = Math.Min(6, Math.Min(o.Width, o.Height) / 2);
					pb.DashStyle = DashStyle.Solid;
					foreach (var pen in new[] { pw, pb }) {
						int d = pen == pw ? -1 : 0;	//	白は 1 画素外側
						int l = o.Left + d, t = o.Top + d, ri = o.Right - d, b = o.Bottom - d;
						g.DrawLines(pen, new[] { new Point(l, t + n), new Point(l, t), new Point(l + n, t) });
						g.DrawLines(pen, new[] { new Point(ri - n, t), new Point(ri, t), new Point(ri, t + n) });
						g.DrawLines(pen, new[] { new Point(l, b - n), new Point(l, b), new Point(l + n, b) });
						g.DrawLines(pen, new[] { new Point(ri - n, b), new Point(ri, b), new Point(ri, b - n) });
					}
					break;
				}
			}
		}

		protected override void OnMouseMove(MouseEventArgs e) {
			base.OnMouseMove(e);
			UpdateInfo(Cursor.Position);
		}

		protected override void OnMouseDown(MouseEventArgs e) {
			base.OnMouseDown(e);
			Log($"MouseDown {e.Button} {Cursor.Position}");
			if (e.Button == MouseButtons.Left) {
				// With R active, a left click only fixes the size; otherwise it picks.
				if (ptSizeAnchor != null) ptSizeAnchor = null;
				else End(DialogResult.OK);
			} else if (e.Button == MouseButtons.Right) {
				// The right button opens the menu when ShowMenu is set and cancels otherwise.
				if (ShowMenu) PickMenu().Show(Cursor.Position);
				else End(DialogResult.Cancel);
			}
		}

		protected override bool ProcessCmdKey(ref Message msg, Keys keyData) {
			// Keys are handled before the form's controls; returning true ends further key
			// processing.
			return PickKey(keyData) || base.ProcessCmdKey(ref msg, keyData);
		}

		/// <summary>採取中のキー操作。FnKeyDown が処理しなければここで処理する。</summary>
		private bool PickKey(Keys k) {
			Log($"KeyDown {k}");
			Point cp = Cursor.Position;
			// The caller's handler gets each key first and can override everything below.
			if (FnKeyDown != null && FnKeyDown(this, new KeyEventArgs(k), cp)) return true;
			bool img = ImgSize.Width > 0;
			bool shift = (k & Keys.Modifiers) == Keys.Shift;
			switch (k & Keys.KeyCode) {
			case Keys.Enter:
				// Enter with a modifier is passed on unhandled.
				if ((k & Keys.Modifiers) != 0) return false;
				if (ptSizeAnchor != null) ptSizeAnchor = null;
				else End(DialogResult.OK);
				return true;
			case Keys.Escape:
				End(DialogResult.Cancel);
				return true;
			case Keys.C:
			case Keys.I:
				if ((k & Keys.Modifiers) != 0 || (k == Keys.I) != img) return false;
				Only = true;
				End(DialogResult.OK);
				return true;
			case Keys.Left: case Keys.Right: case Keys.Up: case Keys.Down:
				if ((k & Keys.Modifiers) != 0 && !shift) return false;
				// Shift moves 10 pixels; the new point is clamped to the working area, with
				// Right-1 and Bottom-1 as the last pixels inside.
				int n = shift ? 10 : 1;
				int x = cp.X + ((k & Keys.KeyCode) == Keys.Left ? -n : (k & Keys.KeyCode) == Keys.Right ? n : 0);
				int y = cp.Y + ((k & Keys.KeyCode) == Keys.Up ? -n : (k & Keys.KeyCode) == Keys.Down ? n : 0);
				Point np = new Point(Math.Min(Math.Max(x, WorkingArea.Left), WorkingArea.Right - 1),
					Math.Min(Math.Max(y, WorkingArea.Top), WorkingArea.Bottom - 1));
				Cursor.Position = np;
				UpdateInfo(np);
				return true;
			case Keys.R:
				// Comparing with Keys.R alone rejects R with any modifier.
				if (k != Keys.R || !img) return false;
				// 範囲の左上を固定して、カーソルで右下を決める。もう一度 R で終える。
				ptSizeAnchor = ptSizeAnchor != null ? (Point?)null : new Point(cp.X - ImgSize.Width + 1, cp.Y - ImgSize.Height + 1);
				return true;
			case Keys.B:
				if (!img || (k & Keys.Modifiers) != 0 && !shift) return false;
				int nb = Enum.GetValues(typeof(EImgBorder)).Length;
				// Shift adds nb-1, which steps backward modulo nb: with 4 styles Corner (2) goes
				// to Dot (1), and plain B from None (3) wraps to Line (0).
				SetImgBorder((EImgBorder)(((int)ImgBorder + (shift ? nb - 1 : 1)) % nb));
				ImgBorderSet = true;
				Redraw();
				return true;
			case Keys.F:
				if ((k & Keys.Modifiers) != 0 && !shift) return false;
				// Shift+F switches the fixed color between white and black, or shows the last
				// fixed color if the label was following the picked color; plain F toggles between
				// the picked color and the last fixed color.
				if (shift) {
					// 固定色を切り替える。
					fixLast = InfoColorFix == EInfoColorFix.None ? fixLast
						: fixLast == EInfoColorFix.White ? EInfoColorFix.Black : EInfoColorFix.White;
					InfoColorFix = fixLast;
				} else InfoColorFix = InfoColorFix == EInfoColorFix.None ? fixLast : EInfoColorFix.None;
				InfoColorFixSet = true;
				Redraw();
				return true;
			}
			return false;
		}

		/// <summary>カーソル位置のままで情報表示を作り直す。</summary>
		private void Redraw() {
			// Clearing ptLast stops UpdateInfo from skipping the unchanged position, so the label
			// and frame are rebuilt.
			Point cp = ptLast;
			ptLast = new Point(int.MinValue, 0);
			UpdateInfo(cp);
		}

		/// <summary>右クリック・メニュー (ShowMenu)。</summary>
		private ContextMenuStrip PickMenu() {
			// The menu is built once and reused; only the log item's check and enabled state are
			// refreshed on each opening.
			if (cmsPick == null) {
				cmsPick = new ContextMenuStrip();
				cmsPick.Items.Add("採取 (Enter)").Click += (s, e) => End(DialogResult.OK);
				cmsPick.Items.Add("間接採取 (C, I)").Click += (s, e) => { Only = true; End(DialogResult.OK); };
				cmsPick.Items.Add("キャンセル (Esc)").Click += (s, e) => End(DialogResult.Cancel);
				cmsPick.Items.Add(new ToolStripSeparator());
				tsmiLog = new ToolStripMenuItem("イベントのログ");
				tsmiLog.Click += (s, e) => LogEventOn ^= true;
				cmsPick.Items.Add(tsmiLog);
			}
			tsmiLog.Checked = LogEventOn;
			tsmiLog.Enabled = LogEvent != null;
			return cmsPick;
		}

		protected override void OnFormClosing(FormClosingEventArgs e) {
			base.OnFormClosing(e);
			// 使い回すので閉じずに、採取中ならキャンセルで終える。
			if (e.CloseReason == CloseReason.UserClosing) {
				e.Cancel = true;
				End(DialogResult.Cancel);
			}
		}

		protected override void Dispose(bool disposing) {
			if (disposing) {
				if (bmpScreen != null) bmpScreen.Dispose();
				if (cmsPick != null) cmsPick.Dispose();
				// This is cleared only if no newer instance has replaced it.
				if (This == this) This = null;
			}
			base.Dispose(disposing);
		}
	}
}
