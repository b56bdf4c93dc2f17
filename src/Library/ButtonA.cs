/*
 * Paints a WinForms button entirely by itself: OnPaint clears to the parent's colour, then draws a
 * solid back or a cached, resized copy of Image, the border, the focus frame, an optional blurred
 * text edge and the text. Property setters keep brushes, the measured text size and the string
 * format in step with their values, then call the local Refresh, which only marks a repaint while
 * SuspendLayout is in effect so ResumeLayout can replay it once. Hover colour, mix rate, focus pen
 * and brightness threshold are static, shared by all instances and set through Initialize.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;
using static PlainDesktop.Program;
namespace Library {
	class ButtonA : Button {
		/// <summary>
		/// Threshold compared with the perceived brightness of BackColor: above it the button gets
		/// dark text and a light edge, otherwise light text and a dark edge.
		/// </summary>
		internal static float BrightLevel = 0.5f;
		SolidBrush brBack = null;
		SolidBrush brEnter = null;
		Brush brFore = null;
		Brush brEdge = null;
		internal CTextEdge TextEdge;
		internal ButtonA() {
			ClientSizeChanged += new EventHandler(ButtonA_ClientSizeChanged);
			// Runs the hidden BackColor setter so brBack, brEnter, brEdge and the contrasting
			// ForeColor brush exist before the first paint.
			BackColor = base.BackColor;
			strFormat = new StringFormat(StringFormat.GenericTypographic);
			SetStrAlignment();
			// Used only by UpdateTextSize, so text can be measured outside a paint event; Dispose
			// releases it.
			graphics = CreateGraphics();
		}
		EBorder _BorderStyle;
		internal EBorder BorderStyle {
			get { return _BorderStyle; }
			set {
				if (value == _BorderStyle) return;
				_BorderStyle = value;
				Refresh();
			}
		}
		/**<summary>マウスがオンになっているかどうか。</summary>*/
		bool _Enter = false;
		bool btEnter {
			set {
				if (_Enter == value) return;
				_Enter = value;
				Refresh();
			}
		}
		Color _ForeColor;
		/**<summary>前景色。</summary>*/
		new internal Color ForeColor {
			get { return base.ForeColor; }
			set {
				if (_ForeColor.ToArgb()==value.ToArgb()) return;
				_ForeColor = value;
				if (brFore != null) brFore.Dispose();
				brFore = new SolidBrush(value);
				Refresh();
			}
		}
		Color _BackColor;
		/**<summary>背景色。</summary>*/
		new internal Color BackColor {
			get { return _BackColor; }
			set {
				if (_BackColor.ToArgb()==value.ToArgb()) return;
				_BackColor = value;
				if (brBack == null) brBack = new SolidBrush(value);
				else brBack.Color = value;
				/*ボタン上にマウスがある時のブラシを生成。*/
				Color cEnter = Util.MixColor(value, _MouseEnterColor, _MouseEnterColorMixRate);
				if (brEnter == null) brEnter = new SolidBrush(cEnter);
				else brEnter.Color = cEnter;
				/*テキストの境界(エッジ)描画用ブラシを生成。*/
				bool b = ConvertColor.PerceivedBrightness(value) > BrightLevel;
				brEdge = b ? SystemBrushes.Control : SystemBrushes.ControlText;
				/*背景色と前景色が同化する時は前景色を逆にする。*/
				Color cFore = b ? SystemColors.ControlText : SystemColors.Control;
				// Setting ForeColor refreshes by itself; the else branch gives exactly one repaint
				// when the text colour already matches.
				if (cFore.ToArgb() != _ForeColor.ToArgb()) ForeColor = cFore;
				else Refresh();
			}
		}
		static Color _MouseEnterColor;
		/**<summary>マウスがオンになっている時の背景色。</summary>*/
		internal static Color MouseEnterColor {
			get { return _MouseEnterColor; }
			set {
				if (_MouseEnterColor.ToArgb()==value.ToArgb()) return;
				_MouseEnterColor = value;
			}
		}
		static float _MouseEnterColorMixRate = 0.5f;
		/**<summary>マウスカーソルが上にある時の背景色のミックスレート。0=BackColor、1=mouseEnterColor。</summary>*/
		internal static float MouseEnterColorMixRate {
			get { return _MouseEnterColorMixRate; }
			set {
				if (value<0 || value>1) throw new ArgumentOutOfRangeException("MouseEnterColorMix", value, "指定できる値の範囲は 0 から 1 です。");
				_MouseEnterColorMixRate = value;
			}
		}
		static Pen pnFocused;
		static Color _FocusedColor;
		/**<summary>フォーカス枠下色。</summary>*/
		internal static Color FocusedColor {
			get { return _FocusedColor; }
			set {
				if (_FocusedColor.ToArgb()==value.ToArgb()) return;
				_FocusedColor = value;
				/*Formデザイナ起動前に呼び出された時、loDisposeがない。*/
				if (pnFocused != null) {
					// The old pen is removed from loDispose before disposal so that list does not
					// keep a disposed pen; the new one is registered in its place.
					loDispose.Remove(pnFocused);
					pnFocused.Dispose();
				}
				pnFocused = new Pen(value);
				loDispose.Add(pnFocused);
			}
		}
		bool _Enabled = true;
		internal new bool Enabled {
			get { return _Enabled; }
			set {
				/*Buttonクラスは操作不能になると背景色が描かれない。*/
				TabStop = value;
				_Enabled = value;
				Refresh();
			}
		}
		ContentAlignment _TextAlign = ContentAlignment.MiddleCenter;
		internal ContentAlignment TextAlign {
			get { return _TextAlign; }
			set {
				if (value != _TextAlign) {
					_TextAlign = value;
					// strFormat must follow the alignment because DrawString places the text
					// around the point OnPaint computes; without text no repaint is needed.
					SetStrAlignment();
					if (!string.IsNullOrEmpty(_Text)) Refresh();
				}
			}
		}
		bool _TextAlignLeft = false;
		/**<summary>左上に表示。</summary>*/
		internal bool TextAlignLeft {
			get { return _TextAlignLeft; }
			set {
				if (value != _TextAlignLeft) {
					_TextAlignLeft = value;
					SetStrAlignment();
					if (!string.IsNullOrEmpty(_Text)) Refresh();
				}
			}
		}
		bool _AutoSize = false;
		/**<summary>テキストの大きさに合わせてボタンの大きさを変える。</summary>*/
		internal bool AutoSize {
			get { return _AutoSize; }
			set {
				if (value != _AutoSize) {
					_AutoSize = value;
					Refresh();
				}
			}
		}
		StringFormat strFormat;
		SizeF _TextSize = new SizeF();
		Graphics graphics;
		/**<summary>テキストのサイズ(ポイント)。</summary>*/
		internal SizeF TextSize { get { return _TextSize; } }
		string _Text;
		/**<summary>表示テキスト。</summary>*/
		internal string Text {
			get { return _Text; }
			set {
				if (value != _Text) {
					_Text = value;
					// Measured before repainting because OnPaint uses _TextSize for the text
					// position, the pixel-averaging area and the text background.
					UpdateTextSize();
					Refresh();
				}
			}
		}
		Padding _Padding;
		internal Padding Padding {
			get { return _Padding; }
			set {
				if (value != _Padding) {
					_Padding = value;
					Refresh();
				}
			}
		}
		internal new Font Font {
			get { return base.Font; }
			set {
				base.Font = value;
				UpdateTextSize();
			}
		}
		Image _Image;
		/**<summary>背景画像。</summary>*/
		internal new Image Image {
			get { return _Image; }
			set {
				if (value != _Image) {
					_Image = value;
					// Drops the cached resized bitmaps so OnPaint rebuilds them from the new
					// image.
					DisposeBmp();
					Refresh();
				}
			}
		}
		bool _SuspendLayout;
		internal new void SuspendLayout() {
			if (!_SuspendLayout) {
				base.SuspendLayout();
				_SuspendLayout = true;
				// Clears any earlier request; only Refresh calls made while suspended are replayed
				// by ResumeLayout.
				_Refresh = false;
			}
		}
		internal new void ResumeLayout() {
			ResumeLayout(true);
		}
		internal new void ResumeLayout(bool performLayout) {
			if (_SuspendLayout) {
				_SuspendLayout = false;
				base.ResumeLayout(performLayout);
				// Any number of Refresh calls made while suspended collapse into this single
				// repaint.
				if (_Refresh) {
					base.Refresh();
					_Refresh = false;
				}
			}
		}
		bool _TextBack;
		/**<summary>テキスト背景を描く。</summary>*/
		internal bool TextBack {
			get { return _TextBack; }
			set {
				if (value != _TextBack) {
					_TextBack = value;
					if (Image != null && !string.IsNullOrEmpty(_Text)) Refresh();
				}
			}
		}
		bool _Refresh;
		internal new void Refresh() {
			if (_SuspendLayout) _Refresh = true;
			else base.Refresh();
		}
		/**<summary>クラス初期化。</summary>*/
		internal static void Initialize(float bright, int enter, int focused) {
			BrightLevel = bright;
			MouseEnterColor = Color.FromArgb(enter);
			FocusedColor = Color.FromArgb(focused);
		}
		Bitmap Bmp = null;
		Bitmap BmpEnter = null;
		protected override void OnPaint(PaintEventArgs e) {
			Graphics gr = e.Graphics;
			bool bText = !string.IsNullOrEmpty(_Text);
			Rectangle rcBmp = new Rectangle(1, 1, Width - 2, Height - 2);
			// Nothing is drawn without a parent because the control is cleared to the parent's
			// BackColor; with no border style the 1-pixel ring around rcBmp keeps that colour.
			if (Parent == null) return;
			gr.Clear(Parent.BackColor);
			/**<summary>テキスト描画開始位置。</summary>*/
			float x = 0, y = 0;
			if (Image != null) {
				// Bmp stays cached at rcBmp's size until Image or the client size changes and
				// DisposeBmp clears it.
				if (Bmp == null) Bmp = Util.ResizeAndTrimImage(Image, rcBmp.Size, true);
				if (bText) {
					/**描画位置決定。*/
					GetTextLocation(out x, out y);
					/**画像解像度低下、色計算。*/
					int n = 0, r = 0, g = 0, b = 0;
					// The loop averages the bitmap pixels under the text area. The average becomes
					// BackColor, which also picks the edge color and the contrasting text color
					// for this image. The bounds come from the text size and padding, clipped to
					// the bitmap. An empty area (n = 0) leaves BackColor as it was.
					int L = Math.Max((int)x, 0), R = Math.Min((int)x + (int)_TextSize.Width, Bmp.Width), U = Math.Max((int)y, 0), D = Math.Min((int)y + (int)_TextSize.Height, Bmp.Height);
					for (int i = L; i < R; i++) {
						for (int j = U; j < D; j++) {
							Color cl = Bmp.GetPixel(i, j);
							r += cl.R;
							g += cl.G;
							b += cl.B;
							n++;
						}
					}
					// Example: pixels (10, 20, 30) and (20, 40, 60) give n = 2 and BackColor (15,
					// 30, 45); integer division drops remainders.
					if (n > 0) BackColor = Color.FromArgb(r / n, g / n, b / n);
				}
				/*ボタン上にマウスがある時の画像生成。*/
				if (_Enter && BmpEnter == null) {
					BmpEnter = new Bitmap(Bmp);
					for (int px = 0; px < BmpEnter.Width; px++) {
						for (int py = 0; py < BmpEnter.Height; py++) {
							BmpEnter.SetPixel(px, py, Util.MixColor(BmpEnter.GetPixel(px, py), _MouseEnterColor, _MouseEnterColorMixRate));
						}
					}
				}
				gr.DrawImage(_Enter ? BmpEnter : Bmp, rcBmp.Location);
				if (_TextBack & bText) {
					/**テキスト背景はテキストの短辺(左右)の30%を余白とする。*/
					float m = Font.SizeInPoints * gr.DpiX / 72 * 0.3f;
					gr.FillRectangle(_Enter && _Enabled ? brEnter : brBack, x - m, y, _TextSize.Width + m + m, _TextSize.Height);
				}
			} else {
				if (base.Image != null) {
					base.Image = null;
					if (BmpEnter != null) BmpEnter.Dispose();
					BmpEnter = null;
				}
				gr.FillRectangle(_Enter && _Enabled ? brEnter : brBack, rcBmp);
			}
			/*外枠。*/
			Rectangle rcBorder = new Rectangle(0, 0, Width - 1, Height - 1);
			switch (_BorderStyle) {
				case EBorder.None:
					break;
				case EBorder.Single:
					gr.DrawRectangle(SystemPens.ControlDark, rcBorder);
					break;
				default:
					// Any other EBorder value is passed by its numeric value as a Border3DStyle.
					ControlPaint.DrawBorder3D(gr, rcBorder, (Border3DStyle)_BorderStyle);
					break;
			}
			/*フォーカス枠。*/
			if (Focused) gr.DrawRectangle(pnFocused, rcBorder);
			/*テキスト描画。*/
			if (bText) {
				/*描画開始位置。*/
				if (_TextAlignLeft) GetTextLocation(out x, out y);
				else {
					// Here x and y are an anchor point, not the text's corner: left edge, centre
					// or right edge inside the padding, with strFormat placing the text around it.
					// Width 100, Padding.Left 4, Padding.Right 6 and a centred alignment give x =
					// (100 + 4 - 6) / 2 = 49 in integer arithmetic.
					x = _TextAlign==ContentAlignment.TopLeft || _TextAlign==ContentAlignment.MiddleLeft || _TextAlign==ContentAlignment.BottomLeft ? _Padding.Left : _TextAlign==ContentAlignment.TopCenter || _TextAlign==ContentAlignment.MiddleCenter || _TextAlign==ContentAlignment.BottomCenter ? (Width + _Padding.Left - _Padding.Right)/2 : Width - _Padding.Right;
					y = _TextAlign==ContentAlignment.TopLeft || _TextAlign==ContentAlignment.TopCenter || _TextAlign==ContentAlignment.TopRight ? _Padding.Top : _TextAlign==ContentAlignment.MiddleLeft || _TextAlign==ContentAlignment.MiddleCenter || _TextAlign==ContentAlignment.MiddleRight ? (Height + _Padding.Top - _Padding.Bottom)/2 : Height - _Padding.Bottom;
				}
				if (TextEdge != null && TextEdge.Edge != ETextEdge.None) DrawTextEdge(gr, _Text, x, y, strFormat, TextEdge, Size, Font, brEdge);
				gr.DrawString(_Text, Font, _Enabled ? brFore : SystemBrushes.ControlDark, x, y, strFormat);
			}
		}
		protected override void Dispose(bool disposing) {
			base.Dispose(disposing);
			// brEdge is left out because it is always a system brush, and the static pnFocused is
			// left to loDispose.
			if (disposing) foreach (IDisposable c in new IDisposable[] { strFormat, brFore, brBack, brEnter, graphics, Bmp, BmpEnter }) {
				if (c != null) c.Dispose();
			}
		}
		/// <summary>
		/// Settings for DrawTextEdge: Distance is a percentage of the font size in points, Softness
		/// the factor by which the edge is rendered smaller and then stretched back.
		/// </summary>
		internal class CTextEdge {
			internal ETextEdge Edge;
			internal float Distance = 10f; //エッジ幅(%)。
			internal float Softness = 2.5f; //きめ細かさ。大きいほど白くぼやけるが文字サイズ大。
		}
		/// <summary>
		/// White and Edge are aliases of FourCorners; any other non-None value draws only the first
		/// offset.
		/// </summary>
		internal enum ETextEdge {
			None,
			LeftTop,
			FourCorners,
			White = FourCorners,
			Edge = FourCorners
		}
		internal static void DrawTextEdge(Graphics gr, string str, float fX, float fY, StringFormat format, CTextEdge edge, Size size, Font font, Brush brush) {
			// The bitmap is shrunk by Softness, at least 1 pixel each way: 120 x 40 with Softness
			// 2.5 gives 48 x 16, and stretching it back bicubically produces the blur.
			using (Bitmap bmpTextEdge = new Bitmap(Math.Max((int)(size.Width/edge.Softness + 0.5f), 1), Math.Max((int)(size.Height/edge.Softness + 0.5f), 1)))
			using (Graphics graEdge = Graphics.FromImage(bmpTextEdge))
			using (Matrix mtBase = new Matrix()) {
				graEdge.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
				mtBase.Scale(1/edge.Softness, 1/edge.Softness);
				// Offset length in unscaled units: a 12 pt font with Distance 10 gives 1.2.
				float fDistance = font.SizeInPoints * edge.Distance * 0.01f;
				for (int i=0; i<4; i++) {
					using (Matrix mtText = mtBase.Clone()) {
						// Angles 45, 135, 225 and 315 degrees put one copy on each diagonal; the
						// translation is prepended, so it acts before the 1/Softness scale and
						// stays in full-size units.
						double dRad = Math.PI/180*(45 + 90*i);
						mtText.Translate((float)(fDistance*Math.Cos(dRad)), (float)(fDistance*Math.Sin(dRad)));
						graEdge.Transform = mtText;
						graEdge.DrawString(str, font, brush, fX, fY, format);
					}
					if (edge.Edge != ETextEdge.FourCorners) break;
				}
				gr.InterpolationMode = InterpolationMode.HighQualityBicubic;
				gr.DrawImage(bmpTextEdge, 0, 0, size.Width, size.Height);
			}
		}
		/**<summary>表示テキストのサイズを更新する。</summary>*/
		void UpdateTextSize() {
			// A width limit of Int32.MaxValue keeps the text from wrapping to the button width.
			_TextSize = graphics.MeasureString(_Text, Font, Int32.MaxValue, strFormat);
		}
		void SetStrAlignment() {
			if (_TextAlignLeft) {
				strFormat.Alignment = StringAlignment.Near;
				strFormat.LineAlignment = StringAlignment.Near;
			} else {
				strFormat.Alignment = _TextAlign==ContentAlignment.TopLeft || _TextAlign==ContentAlignment.MiddleLeft || _TextAlign==ContentAlignment.BottomLeft ? StringAlignment.Near : _TextAlign==ContentAlignment.TopCenter || _TextAlign==ContentAlignment.MiddleCenter || _TextAlign==ContentAlignment.BottomCenter ? StringAlignment.Center : StringAlignment.Far;
				strFormat.LineAlignment = _TextAlign==ContentAlignment.TopLeft || _TextAlign==ContentAlignment.TopCenter || _TextAlign==ContentAlignment.TopRight ? StringAlignment.Near : _TextAlign==ContentAlignment.MiddleLeft || _TextAlign==ContentAlignment.MiddleCenter || _TextAlign==ContentAlignment.MiddleRight ? StringAlignment.Center : StringAlignment.Far;
			}
		}
		private void ButtonA_ClientSizeChanged(object sender, EventArgs e) {
			DisposeBmp();
		}
		void DisposeBmp() {
			if (Bmp != null) Bmp.Dispose();
			if (BmpEnter != null) BmpEnter.Dispose();
			Bmp = null;
			BmpEnter = null;
		}
		void GetTextLocation(out float left, out float top) {
			// Unlike OnPaint's anchor point, this returns the top-left corner of the measured
			// text; Width 100, text width 40, no padding and a centred alignment give left = 30.
			left = _TextAlign==ContentAlignment.TopLeft || _TextAlign==ContentAlignment.MiddleLeft || _TextAlign==ContentAlignment.BottomLeft ? _Padding.Left : _TextAlign==ContentAlignment.TopCenter || _TextAlign==ContentAlignment.MiddleCenter || _TextAlign==ContentAlignment.BottomCenter ? (Width - _TextSize.Width + _Padding.Left - _Padding.Right)/2 : Width - _TextSize.Width - _Padding.Right;
			top = _TextAlign==ContentAlignment.TopLeft || _TextAlign==ContentAlignment.TopCenter || _TextAlign==ContentAlignment.TopRight ? _Padding.Top : _TextAlign==ContentAlignment.MiddleLeft || _TextAlign==ContentAlignment.MiddleCenter || _TextAlign==ContentAlignment.MiddleRight ? (Height - _TextSize.Height + _Padding.Top - _Padding.Bottom)/2 : Height - _TextSize.Height - _Padding.Bottom;
		}
		/*クリック時のフォーカスをどうするか。trueは実際のクリック位置にフォーカスを移す。falseはボタンクリック時は直前のフォーカスをそのまま残す。*/
		internal static bool ClickFocus = false;
		/// <summary>
		/// Per form, the ButtonA that last lost focus and the moment one second after that loss,
		/// written by OnLostFocus and read by OnMouseDown.
		/// </summary>
		static Dictionary<Form, CLast> dcForm = new Dictionary<Form, CLast>();
		class CLast {
			internal ButtonA Button;
			internal DateTime Date;
		}
		protected override void OnMouseDown(MouseEventArgs mevent) {
			if (ClickFocus) {
				Focus();
			} else {
				Form form = FindForm();
				CLast last;
				// Focus goes back only when this button already holds it and another ButtonA on
				// the same form lost it under a second ago.
				if (Focused && dcForm.TryGetValue(form, out last) && last.Date > DateTime.Now && last.Button != this) {//last.Button は Disposed イベント実行前に Disposed する場合があるので DateTime でキーにする。
					last.Button.Focus();
				}
			}
			base.OnMouseDown(mevent);
		}
		protected override void OnLostFocus(EventArgs e) {
			Form form = FindForm();
			DateTime dtAdd1Sec = DateTime.Now.AddMilliseconds(1000);
			if (dcForm.ContainsKey(form)) {
				CLast last = dcForm[form];
				last.Button = this;
				last.Date = dtAdd1Sec;
			} else dcForm.Add(form, new CLast { Button=this, Date=dtAdd1Sec, });
			base.OnLostFocus(e);
		}
		protected override void OnMouseEnter(EventArgs e) {
			btEnter = true;
			base.OnMouseEnter(e);
		}
		protected override void OnMouseLeave(EventArgs e) {
			btEnter = false;
			base.OnMouseLeave(e);
		}
		protected override void OnKeyPress(KeyPressEventArgs e) {
			// Only space acts as a click; other keys return before base.OnKeyPress is called.
			if (e.KeyChar != ' ') return;
			MouseButtons bt = MouseButtons.None;
			switch (ModifierKeys) {
				case Keys.None:
					bt = MouseButtons.Left;
					break;
				case Keys.Shift:
					bt = MouseButtons.Middle;
					break;
				default:
					return;
			}
			// Synthesises a one-click mouse-up at (0, 0): left button with no modifier, middle
			// button with Shift alone, nothing for any other modifier combination.
			OnMouseUp(new MouseEventArgs(bt, 1, 0, 0, 0));
			base.OnKeyPress(e);
		}
		internal new bool DoubleBuffered { get { return base.DoubleBuffered; } set { base.DoubleBuffered = value; } }
	}
}
