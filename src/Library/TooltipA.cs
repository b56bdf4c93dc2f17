/*
 * Draws its own tooltips in a borderless, topmost form that does not take activation. Controls and
 * ToolStripItems are registered in dTips with fixed text or a content callback. MouseEnter marks a
 * pending target, and the tmTip timer shows it after iShowDelay if the mouse is still over it,
 * moves it with the mouse, and starts hiding after the mouse has left for iHideDelay or the
 * duration has run out. Show() displays a tip at once using oTtParamNi, while hover tips use
 * oTtParam. tmOpacity fades by stepping Opacity, and OnVisibleChanged resets state and raises
 * onHide on every hide.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.Serialization;
using System.Windows.Forms;

namespace Library {
	/// <summary>
	/// 独自のツールチップ・ウインドウ。コントロールやメニュー項目ごとに登録したチップを、
	/// マウスが乗ったら表示し、離れたら隠す。Show() で即時表示もする。
	/// </summary>
	internal class TooltipA : Form {
		/// <summary>シェルのストック・アイコン ID (SHSTOCKICONID)。</summary>
		internal enum SHSTOCKICONID {
			INFO = 79,
			ERROR = 80,
		}

		/// <summary>マウス位置に合わせるチップの点。Left/Center/Right は同じ値の別名。</summary>
		internal enum EMouseLoc {
			TopLeftMouse = 0,
			TopCenterMouse = 1,
			TopRightMouse = 2,
			Left = TopLeftMouse,
			Center = TopCenterMouse,
			Right = TopRightMouse,
		}

		/// <summary>チップが隠れた時。</summary>
		internal delegate void onTooltipHide();

		/// <summary>チップを表示する直前に内容を作る。</summary>
		internal delegate void onTooltipShowingSIID(object sender, out string sTitle, out string sText, out SHSTOCKICONID? eSIID);

		/// <summary>表示の時間と動作の設定 (設定ファイルに保存)。時間はミリ秒。</summary>
		[DataContract(Name = "TooltipParameter", Namespace = "http://schemas.datacontract.org/2004/07/Library")]
		internal class CParameter {
			/// <summary>表示時間が過ぎても、マウスが所有者上にあれば隠さない。</summary>
			[DataMember] internal bool bNotHideDuration;
			/// <summary>マウスがチップ上にあれば隠さない。</summary>
			[DataMember] internal bool bNotHideMouseIn;
			/// <summary>所有者のフォームが非アクティブでも表示する。</summary>
			[DataMember] internal bool bShowAlways;
			/// <summary>作業領域内に収める (偽ではスクリーン内)。</summary>
			[DataMember] internal bool bWorkingArea;
			/// <summary>スクリーンに対する最大サイズの比率。</summary>
			[DataMember] internal double dMaxSizeRatio;
			/// <summary>
			/// For hover tips, zero or less turns off hiding by duration. For Show() tips, a
			/// positive duration argument takes precedence.
			/// </summary>
			[DataMember] internal int iShowDuration;
			[DataMember] internal int iShowDelay;
			/// <summary>
			/// Zero or less makes the tip appear fully opaque at once.
			/// </summary>
			[DataMember] internal int iShowOpaTime;
			[DataMember] internal int iHideDelay;
			[DataMember] internal int iHideOpaTime;
			/// <summary>
			/// Tick interval for fading, raised to at least 1 because a Timer interval must be
			/// positive.
			/// </summary>
			[DataMember] internal int iOpacityInterval;
			/// <summary>マウス位置を調べる間隔。</summary>
			[DataMember] internal int iLocInterval;
		}

		/// <summary>登録されたチップ。</summary>
		private sealed class CTip {
			internal string sTitle;
			internal string sText;
			internal ToolTipIcon? eIcon;
			internal onTooltipShowingSIID fnShowing;
		}

		/// <summary>チップのマウスに掛かる高さ。</summary>
		private static readonly int cnCursorDy = SystemInformation.CursorSize.Height * 2 / 3;
		private const int cnPad = 4;
		private const int cnGap = 12;
		/// <summary>
		/// The same flags are used to measure and to draw, so the layout matches what is painted.
		/// NoPrefix keeps '&amp;' literal.
		/// </summary>
		private const TextFormatFlags cTff = TextFormatFlags.NoPrefix | TextFormatFlags.WordBreak;

		/// <summary>現在のチップの所有者 (コントロール、ToolStripItem、または Show() の owner)。</summary>
		internal object oOwner;
		/// <summary>登録チップ (マウスが乗って表示) の設定。</summary>
		internal CParameter oTtParam;
		/// <summary>Show() で表示するチップの設定。</summary>
		internal CParameter oTtParamNi;
		/// <summary>真では、マウスが乗っても新たに表示しない。</summary>
		internal bool bDisableShowNew;
		internal EMouseLoc MouseLoc;
		/// <summary>メニュー項目のチップの位置。null では MouseLoc。</summary>
		internal EMouseLoc? MenuMouse;
		/// <summary>真では、所有者上でマウスに付いて動く。</summary>
		internal bool InMouse;
		internal onTooltipHide onHide;
		internal ContextMenuStrip ctmTooltip = new ContextMenuStrip();

		private readonly Dictionary<object, CTip> dTips = new Dictionary<object, CTip>();
		/// <summary>
		/// The key is a positive stock-icon ID or a negated ToolTipIcon value, so the two kinds
		/// never collide.
		/// </summary>
		private readonly Dictionary<int, Bitmap> dIcons = new Dictionary<int, Bitmap>();
		private readonly Timer tmTip = new Timer();
		private readonly Timer tmOpacity = new Timer();
		/// <summary>
		/// Relayout fills this with each text block, its font and its rectangle; OnPaint draws it.
		/// </summary>
		private readonly List<Tuple<string, Font, Rectangle>> lsDraw = new List<Tuple<string, Font, Rectangle>>();
		private Font fontBold;
		private string sTitle, sText;
		private Bitmap bmpIcon;
		private object oPending;
		/// <summary>
		/// These are Environment.TickCount stamps compared by subtraction, which stays correct
		/// across wraparound. A tLeave of -1 means the mouse has not left the owner.
		/// </summary>
		private int tPending, tShown, tLeave = -1, iDuration;
		private bool bHover, bHiding;
		/// <summary>
		/// Positive while fading in and negative while fading out.
		/// </summary>
		private double dOpaStep;
		private Point ptMouse;

		internal TooltipA() {
			FormBorderStyle = FormBorderStyle.None;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.Manual;
			TopMost = true;
			DoubleBuffered = true;
			BackColor = SystemColors.Info;
			ForeColor = SystemColors.InfoText;
			// This is derived from Font and rebuilt in OnFontChanged.
			fontBold = new Font(Font, FontStyle.Bold);
			tmTip.Tick += TmTipTick;
			tmOpacity.Tick += TmOpacityTick;
		}

		/// <summary>
		/// Showing the tip does not activate it, so the owner's form keeps focus.
		/// </summary>
		protected override bool ShowWithoutActivation => true;

		protected override CreateParams CreateParams {
			get {
				var cp = base.CreateParams;
				cp.ExStyle |= 0x08000000 | 0x80;	//	WS_EX_NOACTIVATE | WS_EX_TOOLWINDOW
				return cp;
			}
		}

		#region 登録

		internal void SetTooltip(object target, string text) {
			// Register makes a fresh entry, so this clears any earlier title, icon or callback for
			// the target.
			Register(target).sText = text;
		}

		internal void SetTooltip(object target, string title, string text, ToolTipIcon? icon) {
			var t = Register(target);
			t.sTitle = title; t.sText = text; t.eIcon = icon;
		}

		internal void SetTooltip(object target, onTooltipShowingSIID fn) {
			Register(target).fnShowing = fn;
		}

		/// <summary>登録を消す。登録されていたなら真。</summary>
		internal bool bUnsetTooltip(object target) {
			if (!dTips.Remove(target)) return false;
			Hook(target, false);
			// Dropping the pending reference keeps a removed target from appearing when the delay
			// ends.
			if (oPending == target) oPending = null;
			return true;
		}

		private CTip Register(object target) {
			var t = new CTip();
			// Handlers are attached only on first registration, so registering again does not
			// double them.
			if (!dTips.ContainsKey(target)) Hook(target, true);
			dTips[target] = t;
			return t;
		}

		/// <summary>
		/// Objects that are neither Control nor ToolStripItem are stored but get no mouse handlers.
		/// </summary>
		private void Hook(object target, bool on) {
			if (target is Control c) {
				if (on) { c.MouseEnter += TargetMouseEnter; c.MouseLeave += TargetMouseLeave; c.Disposed += TargetDisposed; }
				else { c.MouseEnter -= TargetMouseEnter; c.MouseLeave -= TargetMouseLeave; c.Disposed -= TargetDisposed; }
			} else if (target is ToolStripItem i) {
				if (on) { i.MouseEnter += TargetMouseEnter; i.MouseLeave += TargetMouseLeave; i.Disposed += TargetDisposed; }
				else { i.MouseEnter -= TargetMouseEnter; i.MouseLeave -= TargetMouseLeave; i.Disposed -= TargetDisposed; }
			}
		}

		private void TargetDisposed(object sender, EventArgs e) {
			bUnsetTooltip(sender);
		}

		private void TargetMouseEnter(object sender, EventArgs e) {
			// This returns while the same sender's tip is already visible, and when showing is
			// disabled or the form is gone.
			if (bDisableShowNew || !Enabled || IsDisposed || Visible && oOwner == sender) return;
			oPending = sender;
			// 他の登録チップを表示中なら、すぐに切り替える。
			tPending = Environment.TickCount - (Visible && bHover ? oTtParam.iShowDelay : 0);
			StartTimer();
		}

		private void TargetMouseLeave(object sender, EventArgs e) {
			// Leaving before the delay cancels the pending tip. Leaving an owner that already
			// shows a tip is caught by polling in TmTipTick.
			if (oPending == sender) oPending = null;
		}

		#endregion

		#region 表示

		internal void Show(Control owner, string title, string text) {
			ShowTip(owner, title, text, null, null, null, 0, false);
		}

		internal void Show(Control owner, string title, string text, ToolTipIcon icon, Point? loc = null, int duration = 0) {
			ShowTip(owner, title, text, icon, null, loc, duration, false);
		}

		internal void Show(Control owner, string title, string text, SHSTOCKICONID? siid, Point? loc = null, int duration = 0) {
			ShowTip(owner, title, text, null, siid, loc, duration, false);
		}

		/// <summary>表示中のチップの内容を替える。</summary>
		internal void UpdateView(string title, string text, ToolTipIcon? icon) {
			SetContent(title, text, icon, null);
			Relayout();
		}

		/// <summary>表示中の登録チップの内容を取り直す。relayout が真ならマウス位置に置き直す。</summary>
		internal void UpdateView(bool relayout) {
			// Only registered owners have content to fetch again, and a hidden tip has no owner.
			if (oOwner == null || !dTips.TryGetValue(oOwner, out CTip t)) return;
			GetContent(oOwner, t, out string title, out string text, out ToolTipIcon? icon, out SHSTOCKICONID? siid);
			if (title == null && text == null) { Hide(); return; }
			SetContent(title, text, icon, siid);
			Relayout();
			// When relayout is false, the tip stays where it is but is adjusted to fit its new
			// size on screen.
			Location = relayout ? LocationAt(Cursor.Position, oOwner) : Adjust(Location);
		}

		/// <summary>すぐに隠し、表示待ちも取り消す。</summary>
		internal void HideAndCancel() {
			oPending = null;
			Hide();
		}

		/// <summary>チップの文字列をクリップボードへ。</summary>
		internal void CopyText() {
			// Leading \0 markers are dropped and separators become blank lines, so "\0A\0B" copies
			// as A, a blank line, then B.
			string s = sText == null ? null : sText.TrimStart('\0').Replace("\0", "\r\n\r\n");
			s = sTitle == null ? s : s == null ? sTitle : sTitle + "\r\n" + s;
			// The copy persists after the process exits; a busy clipboard is retried 5 times, 100
			// ms apart.
			if (!string.IsNullOrEmpty(s)) Clipboard.SetDataObject(s, true, 5, 100);
		}

		private void ShowTarget(object target) {
			if (!dTips.TryGetValue(target, out CTip t)) return;
			// Unless bShowAlways is set, a control's tip shows only while its form holds focus;
			// ToolStripItems skip this check.
			if (!oTtParam.bShowAlways && target is Control c) {
				Form f = c.FindForm();
				if (f != null && !f.ContainsFocus) return;
			}
			GetContent(target, t, out string title, out string text, out ToolTipIcon? icon, out SHSTOCKICONID? siid);
			if (title == null && text == null) return;
			ShowTip(target, title, text, icon, siid, null, 0, true);
		}

		private void GetContent(object target, CTip t, out string title, out string text, out ToolTipIcon? icon, out SHSTOCKICONID? siid) {
			siid = null;
			icon = t.eIcon;
			// A callback replaces the stored title and text and may give a stock icon, but eIcon
			// still comes from the registration.
			if (t.fnShowing != null) t.fnShowing(target, out title, out text, out siid);
			else { title = t.sTitle; text = t.sText; }
		}

		private void ShowTip(object owner, string title, string text, ToolTipIcon? icon, SHSTOCKICONID? siid, Point? loc, int duration, bool hover) {
			if (IsDisposed) return;
			// An explicit Show cancels any pending hover tip so it does not replace this one right
			// after.
			if (!hover) oPending = null;
			tmOpacity.Stop();
			bHiding = false;
			oOwner = owner;
			bHover = hover;
			// This must follow the assignment to bHover, because Prm chooses the parameter set by
			// bHover.
			var prm = Prm;
			SetContent(title, text, icon, siid);
			// Layout comes before placement because LocationAt and Adjust use the new Width,
			// Height and Size.
			Relayout();
			ptMouse = Cursor.Position;
			Location = loc == null ? LocationAt(ptMouse, owner) : Adjust(loc.Value);
			tShown = Environment.TickCount;
			tLeave = -1;
			// Hover tips always use iShowDuration. Show(..., duration: 3000) uses 3000, and a
			// duration of 0 falls back to oTtParamNi.iShowDuration.
			iDuration = hover || duration <= 0 ? prm.iShowDuration : duration;
			if (!Visible) {
				if (prm.iShowOpaTime > 0) {
					Opacity = 0d;
					// With an interval of 20 and a fade of 200, each tick adds 0.1, so the fade-in
					// takes 10 ticks.
					dOpaStep = (double)Math.Max(1, prm.iOpacityInterval) / prm.iShowOpaTime;
					tmOpacity.Interval = Math.Max(1, prm.iOpacityInterval);
					tmOpacity.Start();
				} else Opacity = 1d;
				// The active form is saved before showing so focus can be returned if showing
				// takes keyboard input.
				Form fmActive = ActiveForm;
				base.Show();
				// 表示でキー入力を奪われたときは元のフォームへ返す
				if (fmActive != null && fmActive != this && !fmActive.ContainsFocus) (fmActive.ActiveControl ?? fmActive).Focus();
			} else {
				// An already visible tip cancels any fade and repaints with the new content in
				// place.
				Opacity = 1d;
				Invalidate();
			}
			StartTimer();
		}

		private CParameter Prm => bHover ? oTtParam : oTtParamNi;

		private void StartTimer() {
			// The polling interval always comes from oTtParam, so it must be set before any tip is
			// shown.
			tmTip.Interval = Math.Max(1, oTtParam.iLocInterval);
			tmTip.Start();
		}

		/// <summary>表示待ち、マウス追従、隠す時期を調べる。</summary>
		private void TmTipTick(object sender, EventArgs e) {
			int now = Environment.TickCount;
			if (oPending != null) {
				// A missed MouseLeave is caught here, because the pending target is dropped once
				// the mouse is no longer over it.
				if (bDisableShowNew || !Enabled || !MouseInTarget(oPending)) oPending = null;
				else if (now - tPending >= oTtParam.iShowDelay) {
					object o = oPending;
					oPending = null;
					ShowTarget(o);
				}
			}
			// Nothing is checked while fading out, so the hide is not started again.
			if (Visible && !bHiding) {
				var prm = Prm;
				Point mp = Cursor.Position;
				bool inTip = Bounds.Contains(mp);
				// The tip is kept while its context menu is open, or while the mouse is on the tip
				// and bNotHideMouseIn is set.
				bool keep = ContextMenuStrip != null && ContextMenuStrip.Visible || inTip && prm.bNotHideMouseIn;
				bool inOwner = bHover && MouseInTarget(oOwner);
				// The tip follows only real movement inside the owner and not over the tip, so it
				// does not jump away when the user moves onto it.
				if (InMouse && inOwner && !inTip && mp != ptMouse) {
					ptMouse = mp;
					Location = LocationAt(mp, oOwner);
				}
				// With an iHideDelay of 300 and leaving at tick 5000, hiding starts on the first
				// tick at or after 5300; coming back resets tLeave to -1.
				if (bHover && !inOwner && !keep) {
					if (tLeave < 0) tLeave = now;
					if (now - tLeave >= prm.iHideDelay) StartHide();
				} else tLeave = -1;
				// Expiry is skipped while keep holds, or while the mouse is over the owner and
				// bNotHideDuration is set.
				if (!keep && iDuration > 0 && now - tShown >= iDuration && !(inOwner && prm.bNotHideDuration))
					StartHide();
			}
			// The timer runs while a tip is visible or pending and stops only when neither is
			// true.
			if (!Visible && oPending == null) tmTip.Stop();
		}

		private void StartHide() {
			var prm = Prm;
			if (prm.iHideOpaTime <= 0) { Hide(); return; }
			bHiding = true;
			// From full opacity, an interval of 20 and a fade of 400 give a step of -0.05, so the
			// fade-out takes 20 ticks.
			dOpaStep = -(double)Math.Max(1, prm.iOpacityInterval) / prm.iHideOpaTime;
			tmOpacity.Interval = Math.Max(1, prm.iOpacityInterval);
			tmOpacity.Start();
		}

		private void TmOpacityTick(object sender, EventArgs e) {
			// Reaching 0 hides the form, and OnVisibleChanged then resets Opacity to 1.
			double d = Opacity + dOpaStep;
			if (d >= 1d) { Opacity = 1d; tmOpacity.Stop(); }
			else if (d <= 0d) { tmOpacity.Stop(); Hide(); }
			else Opacity = d;
		}

		protected override void OnVisibleChanged(EventArgs e) {
			base.OnVisibleChanged(e);
			// Opacity is reset to 1 so a later show without fading is not invisible. oOwner is
			// cleared so UpdateView(bool) does nothing until the next show.
			if (Visible) return;
			tmOpacity.Stop();
			bHiding = false;
			bHover = false;
			oOwner = null;
			Opacity = 1d;
			onHide?.Invoke();
		}

		protected override void OnMouseDown(MouseEventArgs e) {
			base.OnMouseDown(e);
			if (e.Button == MouseButtons.Left) Hide();
		}

		private bool MouseInTarget(object target) {
			Point mp = Cursor.Position;
			// A disposed or hidden control, or one without a handle, counts as outside and is
			// never converted to screen coordinates.
			if (target is Control c)
				return !c.IsDisposed && c.Visible && c.IsHandleCreated && c.RectangleToScreen(c.ClientRectangle).Contains(mp);
			if (target is ToolStripItem i) {
				// Item bounds are relative to the owning ToolStrip, so they are converted through
				// the strip.
				ToolStrip ts = i.Owner;
				return ts != null && !ts.IsDisposed && ts.Visible && i.Visible && ts.RectangleToScreen(i.Bounds).Contains(mp);
			}
			return false;
		}

		#endregion

		#region 位置と描画

		private Rectangle AreaAt(Point pt) {
			Screen s = Screen.FromPoint(pt);
			// Prm is read here, so hover tips and Show() tips can be kept within different areas.
			return Prm.bWorkingArea ? s.WorkingArea : s.Bounds;
		}

		private Point Adjust(Point loc) {
			// Util.bAdjustLocation supplies adj when it returns true; otherwise loc is used as
			// given.
			return Util.bAdjustLocation(loc, Size, AreaAt(loc), out Point adj) ? adj : loc;
		}

		/// <summary>マウス位置 mp に MouseLoc (メニュー項目では MenuMouse) の点を合わせた位置。</summary>
		private Point LocationAt(Point mp, object owner) {
			EMouseLoc ml = owner is ToolStripItem && MenuMouse != null ? MenuMouse.Value : MouseLoc;
			// For a tip 200 wide with the mouse at x 1000, Left gives 1000, Center 900 and Right
			// 801.
			int x = ml == EMouseLoc.TopLeftMouse ? mp.X : ml == EMouseLoc.TopCenterMouse ? mp.X - Width / 2 : mp.X - Width + 1;
			int y = mp.Y + cnCursorDy;
			// 下に収まらなければマウスの上へ。
			if (y + Height > AreaAt(mp).Bottom) y = mp.Y - Height - 2;
			return Adjust(new Point(x, y));
		}

		private void SetContent(string title, string text, ToolTipIcon? icon, SHSTOCKICONID? siid) {
			sTitle = title;
			sText = text;
			// A stock icon takes precedence over ToolTipIcon. A key of 0, meaning no icon or
			// ToolTipIcon.None, clears the icon.
			int key = siid != null ? (int)siid.Value : icon != null && icon.Value != ToolTipIcon.None ? -(int)icon.Value : 0;
			if (key == 0) { bmpIcon = null; return; }
			// Each bitmap is made once per key and kept for Dispose to free.
			if (!dIcons.TryGetValue(key, out bmpIcon)) {
				bmpIcon = key > 0 ? Util.ShStockIconBitmap(key, true) : new Icon(
					icon.Value == ToolTipIcon.Error ? SystemIcons.Error : icon.Value == ToolTipIcon.Warning ? SystemIcons.Warning : SystemIcons.Information,
					SystemInformation.SmallIconSize).ToBitmap();
				dIcons[key] = bmpIcon;
			}
		}

		/// <summary>
		/// 描画する文字列の配置とサイズを決める。文字列が \0 で始まると \0 ごとの区画に分け横に並べ、
		/// \0\0 で始まると縦に並べる。区画の 1 行目は太字。
		/// </summary>
		private void Relayout() {
			lsDraw.Clear();
			Rectangle a = AreaAt(Visible ? Location : Cursor.Position);
			double r = Prm.dMaxSizeRatio;
			// An area of 1920x1040 with a ratio of 0.5 allows a tip of at most 960x520.
			int maxW = (int)(a.Width * r), maxH = (int)(a.Height * r);
			// Text starts to the right of the icon plus one padding, or at the padding alone when
			// there is no icon.
			int x0 = cnPad + (bmpIcon == null ? 0 : bmpIcon.Width + cnPad);
			int w = x0, y = cnPad;
			if (sTitle != null) {
				y += Block(sTitle, fontBold, x0, y, maxW - x0 - cnPad, ref w).Height;
			}
			if (sText != null && sText.Length > 0 && sText[0] == '\0') {
				bool vertical = sText.Length > 1 && sText[1] == '\0';
				int x = x0, y0 = y, h = 0;
				// "\0A\r\nB\0C" gives sections "A\r\nB" and "C". In each section, the first line
				// is drawn bold and the rest regular.
				foreach (string sec in sText.TrimStart('\0').Split('\0')) {
					int n = sec.IndexOf("\r\n");
					string head = n < 0 ? sec : sec.Substring(0, n);
					int ws = x;
					int ys = vertical ? y : y0;
					ys += Block(head, fontBold, x, ys, maxW - x - cnPad, ref ws).Height;
					if (n >= 0) ys += Block(sec.Substring(n + 2), Font, x, ys, maxW - x - cnPad, ref ws).Height;
					// Stacked sections are separated by cnPad. Side-by-side sections all start at
					// y0, each cnGap to the right of the widest line of the one before.
					if (vertical) { y = ys + cnPad; w = Math.Max(w, ws); }
					else { h = Math.Max(h, ys); w = Math.Max(w, ws); x = ws + cnGap; }
				}
				// Stacked layout drops the last section's trailing gap; side-by-side layout ends
				// at the tallest section.
				y = vertical ? y - cnPad : h;
			} else if (sText != null) {
				y += Block(sText, Font, x0, y, maxW - x0 - cnPad, ref w).Height;
			}
			int hi = Math.Max(y, bmpIcon == null ? 0 : cnPad + bmpIcon.Height) + cnPad;
			// Size is capped at the maximum, so content measured beyond maxH is cut off by the
			// form.
			Size = new Size(Math.Min(w + cnPad, maxW), Math.Min(hi, maxH));
			Invalidate();
		}

		private Size Block(string s, Font font, int x, int y, int maxW, ref int right) {
			// The measuring width is kept at least 1 when the icon and padding leave no room.
			Size sz = TextRenderer.MeasureText(s, font, new Size(Math.Max(1, maxW), int.MaxValue), cTff);
			lsDraw.Add(Tuple.Create(s, font, new Rectangle(x, y, sz.Width, sz.Height)));
			right = Math.Max(right, x + sz.Width);
			return sz;
		}

		protected override void OnPaint(PaintEventArgs e) {
			var g = e.Graphics;
			if (bmpIcon != null) g.DrawImage(bmpIcon, cnPad, cnPad, bmpIcon.Width, bmpIcon.Height);
			foreach (var d in lsDraw) TextRenderer.DrawText(g, d.Item1, d.Item2, d.Item3, ForeColor, cTff);
			// The border is drawn last, over the edges of the content.
			ControlPaint.DrawBorder(g, ClientRectangle, SystemColors.WindowFrame, ButtonBorderStyle.Solid);
		}

		protected override void OnFontChanged(EventArgs e) {
			base.OnFontChanged(e);
			fontBold.Dispose();
			fontBold = new Font(Font, FontStyle.Bold);
			// While hidden, lsDraw is cleared because its entries may refer to the bold font just
			// disposed.
			if (Visible) Relayout(); else lsDraw.Clear();
		}

		#endregion

		protected override void Dispose(bool disposing) {
			if (disposing) {
				tmTip.Dispose();
				tmOpacity.Dispose();
				ctmTooltip.Dispose();
				fontBold.Dispose();
				// The cache owns every icon bitmap, including the one bmpIcon may refer to.
				foreach (var b in dIcons.Values) if (b != null) b.Dispose();
				dIcons.Clear();
			}
			base.Dispose(disposing);
		}
	}
}
