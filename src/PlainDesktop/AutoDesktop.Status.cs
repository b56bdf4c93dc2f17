namespace PlainDesktop;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows.Forms;

/// <summary>
/// 補助関連
/// </summary>
internal partial class AutoDesktop : Form {

	/// <summary>
	/// この Form のインスタンスまたは null。
	/// </summary>
	internal static AutoDesktop? This = null;

	/// <summary>
	/// true 時、この Form を閉じる必要がある。
	/// </summary>
	private static bool CloseReq = false;

	/// <summary>
	/// true 時、イベント処理を省略中。
	/// </summary>
	internal static bool IgnoreEvent = true;

	/// <summary>
	/// 列挙 Button, pat の表示中状態。
	/// </summary>
	internal static CEnumStatus enumStatus = new();

	/// <summary>
	/// true 時、定期監視中の処理の一つが理由問わず終了処理中。
	/// </summary>
	internal static bool AutoProcBusy = false;

	/// <summary>
	/// 直前に検出したウィンドウの破棄検出種類。
	/// </summary>
	private static ERemoveDetect RemoveDetect = ERemoveDetect.None;

	/// <summary>
	/// ヒントの文字列。
	/// </summary>
	private static readonly List<string> LsTip = new();

	/// <summary>
	/// ウィンドウの通常時の位置と大きさ。
	/// </summary>
	private static Library.NativeMethods.RECT RcWinNorm = default;

	/// <summary>
	/// ウィンドウのクライアント領域。
	/// </summary>
	private static Library.NativeMethods.RECT RcClient = default;

	/// <summary>
	/// ウィンドウの情報。
	/// </summary>
	private static Library.NativeMethods.WINDOWINFO WInfo = new() { cbSize = Library.NativeMethods.WINDOWINFO.SizeOf };

	/// <summary>
	/// true 時、ログに書かずにとっておく。
	/// </summary>
	private static bool StayMsg = false;

	/// <summary>
	/// 補助の数。
	/// </summary>
	internal static int AutoCount_ = 0;

	/// <summary>
	/// 大きさ 0。
	/// </summary>
	internal static readonly Size SizeZero = new(0, 0);

	/// <summary>
	/// 余白 0。
	/// </summary>
	private static readonly Padding Padding0 = new(0);

	/// <summary>
	/// ヘルプの余白。
	/// </summary>
	private static readonly Padding PaddingHelp = new(5);

	/// <summary>
	/// DPI に合わせて拡大する。
	/// </summary>
	private static readonly Func<int, int> DpiScl = Program.DpiScl;

	/// <summary>
	/// DPI に合わせた拡大を戻す。
	/// </summary>
	private static readonly Func<int, int> DpiUnS = Program.DpiUnS;

	/// <summary>
	/// 状況の集計。
	/// </summary>
	internal class CStatus {

		internal static EStatus Status {
			get => Status_;
			set {
				// Setting the same value does nothing, so the button text is rebuilt only on a
				// real change.
				if (value == Status_) return;
				Status_ = value;
				SetBtStatusText();
			}
		}
		internal static EStatus Status_ = EStatus.None;

		private static void SetBtStatusText() {
			if (This == null) return;
			string s = "状況";
			if (Status_ != EStatus.None || Every_) {
				bool lt = Status_.HasFlag(EStatus.Latest) || Every_;
				bool sm = Status_.HasFlag(EStatus.Sum);
				bool ttl = Status_.HasFlag(EStatus.Total);
				// n counts how many kinds are shown. One kind uses its full label. Several use
				// short labels joined by commas, and the trailing comma is removed.
				int n = (Every_ || lt ? 1 : 0) + (sm ? 1 : 0) + (ttl ? 1 : 0);
				if (n == 1) {
					s = (Every_ ? "＊" : "") + (Every_ || lt ? "最新値" : "") + (sm ? "開始から" : "") + (ttl ? "起動から" : "");
				} else {
					s = (Every_ ? "＊" : "") + (Every_ || lt ? "最," : "") + (sm ? "開," : "") + (ttl ? "起," : "");
					// The trailing comma is cut. n is at least 2 here, so s is never empty.
					s = s[..^1];
				}
			}
			This.BtStatus.Text = s;
		}

		internal static bool Every {
			get => Every_;
			set {
				if (value == Every_) return;
				Every_ = value;
				SetBtStatusText();
			}
		}
		internal static bool Every_ = false;

		/// <summary>
		/// 定期監視間隔処理で
		/// 状態をログに書くのは一回。
		/// 書いた日時を <see cref="Date"/>。
		/// </summary>
		internal static DateTime Date = DateTime.Now;

		[Flags] internal enum EStatus {
			None = 0,
			Latest = 1,
			Sum = 2,
			Total = 4
		}

		internal static long PatSum;
		internal static long PatTtl;

		internal static long BusySum;
		internal static long BusyTtl;

		internal static long Win;
		internal static long WinSum;
		internal static long WinTtl;

		internal static long Exc;
		internal static long ExcSum;
		internal static long ExcTtl;

		internal static long Det;
		internal static long DetSum;
		internal static long DetTtl;

		internal static long Match;
		internal static long MatchSum;
		internal static long MatchTtl;

		internal static long Done;
		internal static long DoneSum;
		internal static long DoneTtl;

		internal static long Already;
		internal static long AlreadySum;
		internal static long AlreadyTtl;

		internal static long Error0;
		internal static long Error0Sum;
		internal static long Error0Ttl;

		internal static long Error1;
		internal static long Error1Sum;
		internal static long Error1Ttl;

		/// <summary>
		/// それぞれ 最新値 を 0 にする。
		/// </summary>
		internal static void Reset() {
			Win = 0;
			Exc = 0;
			Det = 0;
			Match = 0;
			Done = 0;
			Already = 0;
			Error0 = 0;
			Error1 = 0;
		}

		/// <summary>
		/// それぞれ File (開始から) を 0 にする。
		/// </summary>
		internal static void ResetSum() {
			PatSum = 0;
			BusySum = 0;
			WinSum = 0;
			ExcSum = 0;
			DetSum = 0;
			MatchSum = 0;
			DoneSum = 0;
			AlreadySum = 0;
			Error0Sum = 0;
			Error1Sum = 0;
		}

		/// <summary>
		/// 最新値を File (開始から) と App (起動から) に加算する。
		/// </summary>
		internal static void SumTotal() {
			// Last pat へ
			PatSum++;
			WinSum += Win;
			ExcSum += Exc;
			DetSum += Det;
			MatchSum += Match;
			DoneSum += Done;
			AlreadySum += Already;
			Error0Sum += Error0;
			Error1Sum += Error1;
			// All へ
			PatTtl++;
			WinTtl += Win;
			ExcTtl += Exc;
			DetTtl += Det;
			MatchTtl += Match;
			DoneTtl += Done;
			AlreadyTtl += Already;
			Error0Ttl += Error0;
			Error1Ttl += Error1;
			Date = DateTime.Now;
		}

		/// <summary>
		/// 必要ならログを出す。
		/// </summary>
		/// <param name="status">
		/// 出す状態。
		/// </param>
		/// <returns>
		/// true = ログに書き出し済み。
		/// </returns>
		internal static bool WriteLog(EStatus status) {
			// When no monitoring timer is running, the summary is written at once. Otherwise the
			// requested kinds are OR-ed into Status and emitted later by OutLog inside the timer,
			// which clears them.
			if (This == null || stay == null || !stay.TmAutoDt.Enabled && !stay.TmAutoDtDelay.Enabled) {
				OutLog(status, false);
				return true;
			} else {
				Status |= status;
				return false;
			}
		}

		/// <summary>
		/// 状態をログに書く。
		/// </summary>
		/// <param name="status">
		/// 出す状態。
		/// </param>
		/// <param name="every">
		/// 定期監視間隔処理の中から呼ぶ場合に true。
		/// 設定されていない状態のものは出さないようにするため。
		/// </param>
		internal static void OutLog(EStatus status, bool every) {
			static string V(long v) => v.ToString("#,0");
			// A periodic call adds the latest-value line only when Every is on. Kinds requested
			// through Status are always written.
			bool every_ = every && Every;
			EStatus wrt = status | Status;
			string s;
			if (every_ || wrt.HasFlag(EStatus.Latest)) {
				s = "状況 最新値" +
					" pat " + V(PatTtl) +
					" win " + V(Win) +
					" exc " + V(Exc) +
					" det " + V(Det) +
					" mat " + V(Match) +
					" don " + V(Done) +
					" alr " + V(Already) +
					" era " + V(Error0) +
					" erb " + V(Error1) +
					"";
				This!.Log(s, ELog.Info, Date);
			}
			if (wrt.HasFlag(EStatus.Sum)) {
				s = "状況 開始から" +
					" pat " + V(PatSum) +
					" bus " + V(BusySum) +
					" win " + V(WinSum) +
					" exc " + V(ExcSum) +
					" det " + V(DetSum) +
					" mat " + V(MatchSum) +
					" don " + V(DoneSum) +
					" alr " + V(AlreadySum) +
					" era " + V(Error0Sum) +
					" erb " + V(Error1Sum) +
					"";
				This!.Log(s, ELog.Info, Date);
			}
			if (wrt.HasFlag(EStatus.Total)) {
				s = "状況 起動から" +
					" pat " + V(PatTtl) +
					" bus " + V(BusyTtl) +
					" win " + V(WinTtl) +
					" exc " + V(ExcTtl) +
					" det " + V(DetTtl) +
					" mat " + V(MatchTtl) +
					" don " + V(DoneTtl) +
					" alr " + V(AlreadyTtl) +
					" era " + V(Error0Ttl) +
					" erb " + V(Error1Ttl) +
					"";
				This!.Log(s, ELog.Info, Date);
			}
			// Pending kinds are cleared after writing. The setter also refreshes the button
			// caption.
			Status = EStatus.None;
		}
	}

	/// <summary>
	/// 名前をカンマ区切りで追加する。
	/// </summary>
	/// <param name="s">元の文字列。</param>
	/// <param name="a">新しく追加する値。</param>
	internal static void AppendName(ref string? s, CAutoItem a) {
		string v = a.Name;
		// A null s starts the list. Later names are appended after ", ".
		s = s == null ? v : s + ", " + v;
	}

	/// <summary>
	/// 0～255 の値を百分率の文字列にする。
	/// </summary>
	/// <param name="v">該当値。</param>
	internal static string ToPercent(int v) => (v / (double)0xff * 100.0).ToString("0.#");

	/// <summary>
	/// マッチ色情報の設定で使う。
	/// </summary>
	/// <param name="mb">該当 Form。</param>
	private void HookMatchColorClosing(Library.MsgBoxA mb) =>
		mb.FormClosing += InputAutoMatchColorClosing;

	/// <summary>
	/// 補助情報の画像を解放する。
	/// </summary>
	/// <param name="a">補助情報の要素。</param>
	internal static void DisposeMatchImage(CAutoItem a) {
		if (a.MatchImageBmp == null) return;
		a.MatchImageBmp.Dispose();
		a.MatchImageBmp = null;
	}

	/// <summary>
	/// GroupBox を集め、背景色を Tag に記憶する。
	/// </summary>
	/// <param name="c">調べる親。</param>
	/// <param name="a">集めた GroupBox。</param>
	private static void CollectGroupBoxes(Control c, ref GroupBoxScan a) {
		foreach (Control v in c.Controls) {
			// A transparent GroupBox shows its parent's colour, so it has no own colour to
			// remember and is skipped.
			if (v is GroupBox g && g.BackColor != Color.Transparent) {  // 親へ透明を引き継ぐので新たな背景色は無し
				a.ls.Add(g);
				// The original BackColor is kept in Tag so it can be restored later.
				g.Tag = g.BackColor;
			}
			if (v.Controls.Count > 0) CollectGroupBoxes(v, ref a);
		}
	}

	/// <summary>
	/// 作業用変数をまとめたもの。
	/// </summary>
	private struct GroupBoxScan {
		public List<GroupBox> ls;
	}

	/// <summary>
	/// マッチ色情報設定から閉じられた時。
	/// </summary>
	private sealed class CPickImageDone {
		public AutoDesktop form;
		public bool mcn;
		public CAutoColorItem mci;
		public bool img;
		public Size imgSz;

		/// <summary>
		/// 開発用のログを出す。
		/// </summary>
		/// <param name="s">出力する文字列。</param>
		internal void LogDevelop(string s) => form.Log(s, ELog.Develop, null);

		/// <summary>
		/// 採取した色/画像と位置を補助情報の要素に記憶する。
		/// </summary>
		internal void StorePicked() {
			if (form.fmPickImage.DialogResult != DialogResult.OK) return;
			bool o = Library.FmPickImage.Only;
			Point cp = Cursor.Position;
			Size sz = img ? Library.FmPickImage.ImgSize : SizeZero;
			// 画像ではカーソルが範囲の右下。位置はクライアント座標
			form.PickImageWin = form.FindWin(cp.X, cp.Y, sz.Width, sz.Height, out int mx, out int my, true);
			CWin? w = form.PickImageWin;
			if (!o && w == null) return;  // PickImageClosed でキャンセル扱い
			CAutoItem a = form.Aui;
			if (img) {
				// 間接採取 (位置なし) は画面から、以外は照合と同じ読み方で
				Library.NativeMethods.WINDOWINFO wi = o ? default : w!.WinInfo;
				Bitmap? bmp = ReadMatchImage(o ? IntPtr.Zero : w!.hWnd, ref wi, !o && a.MatchColor == EColor.Direct,
					o ? cp.X - sz.Width + 1 : mx, o ? cp.Y - sz.Height + 1 : my, sz, out string? error);
				if (bmp == null) {
					LogDevelop(error);
					form.fmPickImage.DialogResult = DialogResult.Abort;
					return;
				}
				DisposeMatchImage(a);
				a.MatchImageBmp = bmp;
				a.MatchImageData = null;
				a.MatchImageSize = sz;
				Stgs.PickImageSize = sz;
			} else {
				EColorType t = form.ColorTyp == EColorType.None ? EColorType.Hexdecimal : form.ColorTyp;
				if (mcn) {
					mci.MatchColorColor = Library.FmPickImage.Rgb;
					mci.MatchColorType = t;
				} else {
					a.MatchColorColor = Library.FmPickImage.Rgb;
					a.MatchColorType = t;
				}
			}
			if (o) return;
			if (mcn) {
				mci.MatchColorX = mx;
				mci.MatchColorY = my;
			} else {
				a.MatchColorX = mx;
				a.MatchColorY = my;
			}
		}

		/// <summary>
		/// 画像/色の採取を終えた時の処理。
		/// </summary>
		internal void PickImageClosed() {
			if (This == null) return;
			// Tips were turned off when the picker closed, so they are turned back on here.
			TipA.Enabled = true;  // Close() 時切っているので
			bool o = Library.FmPickImage.Only;
			DialogResult d = form.fmPickImage.DialogResult;
			CWin? w = form.PickImageWin;
			// An OK without a sampled window counts as a cancel, except in Only mode, where no
			// window is needed.
			if (d == DialogResult.OK && !o && w == null) d = DialogResult.Cancel;
			if (Stgs.Except.HasFlag(EExcept.My)) {
				form.Visible = true;  // 上は最小化されたままらしい
				Library.Util.DwmDisableAnimation(form.Handle, false);  // 見えないウィンドウのものが残るため
			}
			string s;
			switch (d) {
			case DialogResult.OK: {
				s = (form.Aui.MatchImage == EMatchImage.Image ? "画像" : "色") + (!o ? "と位置を採取しました。" : "だけ間接採取しました。");
				bool error1 = false;
				bool error2 = false;
				string? path = null;
				string? pName = null;
				string? clsName = null;
				if (w != null && form.Aui.MatchPath != EMatch.None && form.Aui.MatchPathStr != null) {
					string? s2;
					try {
						using (Process p = Process.GetProcessById((int)w.ProcessId)) {  // 既に無いプロセスなら例外
							pName = p.ProcessName;  // プロセス名を得る。
							path = p.MainModule!.FileName;  // プロセスのパスを得る。
						}  // using (Process p = Process.GetProcessById((int)w.ProcessId))
					} catch {  // 既に無いプロセスに - Process.GetProcessById(), 既に無いプロセスに - p.MainModule!.FileName
					}
					s2 = form.Aui.MatchProcessName ? pName : path;
					if (s2 != null) {
						// Exact matching ignores case. A mismatch only adds a warning to the
						// message and does not reject the sample.
						if (form.Aui.MatchPath == EMatch.Exact) error1 = s2 != null && string.Compare(s2, form.Aui.MatchPathStr, true) != 0;  // 大文字小文字区別無しで比較
						else {  // 正規表現
							// An invalid user regex throws. It is ignored and no warning is given.
							try { error1 = !Regex.IsMatch(s2, form.Aui.MatchPathStr); } catch { }
						}
					}
				}  // if (w != null && form.Aui.MatchPath != EMatch.None && form.Aui.MatchPathStr != null)
				// The class check runs only when the class name was read successfully (return code
				// 0).
				if (w != null && form.Aui.MatchClass != EMatch.None && form.Aui.MatchClassStr != null && Library.Util.GetWinClassName(w.hWnd, out clsName) == 0) {
					if (form.Aui.MatchClass == EMatch.Exact) error2 = string.Compare(clsName, form.Aui.MatchClassStr, true) != 0;  // 大文字小文字区別無しで比較
					else {  // 正規表現
						try { error2 = !Regex.IsMatch(clsName, form.Aui.MatchClassStr); } catch { }
					}
				}  // if (w != null && form.Aui.MatchClass != EMatch.None && form.Aui.MatchClassStr != null && Library.Util.GetWinClassName(w.hWnd, out clsName) == 0)
				if (error1 || error2) s += "\r\n(注意) " + (error1 && error2 ? "パスとクラス" : error1 ? "パス" : "クラス") + "が異なります。";
				break;
			}
			case DialogResult.Abort:
			s = "エラーで中止しました。";
			break;
			default:
			s = !o ? "キャンセルしました。" : "キャンセルしました。\r\n採取済みの設定は保存されています。";
			break;
			}
			form.LaPickResult.Text = s;
			TipA.Show(null/*no owner*/, null, s, ToolTipIcon.Info, null);
		}

		/// <summary>
		/// マッチ色の表示を更新する。
		/// </summary>
		internal void UpdateMatchColor() {
			if (Library.FmPickImage.Only) {
				form.CxMatchColor.CheckState = CheckState.Indeterminate;
			}
			form.SetMatchColorControls(form.Aui);
			form.UpdateLvAuto(form.AuiIndex, form.ColMatchColor);
			// Selecting the checkbox is needed, otherwise it cannot take the first focus.
			form.CxMatchColor.Select();  // これがないとなぜか最初にフォーカスできない
		}
	}

	/// <summary>
	/// NmAuto: メニュー。
	/// </summary>
	private sealed class CNmAuto {
		public AutoDesktop form;
		public int nSck;
		public List<ToolStripItem> ls;

		/// <summary>
		/// 画像の表示方法の選択。
		/// </summary>
		/// <param name="s"></param>
		/// <param name="e"></param>
		internal void SizeModeClicked(object s, ToolStripItemClickedEventArgs e) {
			int n = form.LvAutoSelectedIndex();
			PictureBoxSizeMode sz;
			if (n >= 0 && e.ClickedItem.Tag is PictureBoxSizeMode p) sz = p;
			else return;
			form.LsAutoTmp[n].MatchImageSizeMode = sz;
			form.PbMatchImage.SizeMode = sz;
		}

		/// <summary>
		/// 色のメニュー項目を追加する。
		/// </summary>
		/// <param name="bg">該当色。</param>
		internal void AddColorItem(Color bg) {
			bool sys = bg.IsSystemColor;
			string bgs = (sys ? "Ⓢ " : "") + bg.Name;
			string h = "{0} (&{1})", t = bgs;
			char n;
			// While nSck is non-negative, each item takes the next shortcut character so none
			// repeat. Otherwise the first letter of the name is used, skipping the "Ⓢ "
			// system-colour prefix.
			if (nSck >= 0) n = Library.Util.cSck(nSck++, false);  // 重複させない
			else n = bgs[sys ? "Ⓢ ".Length : 0];
			string s = string.Format(h, t, n);
			// 背景色に合わせて見やすい文字色に
			Color dd = Library.ConvertColor.PerceivedBrightness(bg) < .5 ? Color.White : Color.Black;
			ToolStripMenuItem g = new() { Text = s, Tag = bg, BackColor = bg, ForeColor = dd };
			ls.Add(g);
		}

		/// <summary>
		/// 背景色の選択。
		/// </summary>
		/// <param name="s"></param>
		/// <param name="e"></param>
		internal void BackColorClicked(object? s, ToolStripItemClickedEventArgs e) {
			Color bg;
			if (e.ClickedItem.Tag is not Color di) return;
			else bg = (Color)di;
			Stgs.ImageBackColor = bg;
			form.PbMatchImage.BackColor = bg;
		}

		/// <summary>
		/// 画像サイズ指定の表示を切り替える。
		/// </summary>
		/// <param name="s"></param>
		/// <param name="e"></param>
		internal void ToggleMatchImageSize(object? s, EventArgs e) {
			int n = (int)((ToolStripItem)s!).Tag;
			if (n < 0 || n >= form.LsAutoTmp.Count) return;
			CAutoItem a = form.LsAutoTmp[n];
			// A non-null Tag on the label means the numeric entry is hidden. Each call flips
			// between the two views.
			bool chk = form.LaMatchImageSize.Tag != null;
			form.LaMatchImageSize.Visible = !chk;
			form.LaMatchImageSize.Tag = chk ? null : true;  // セットする時間合わせなので、変数でないタグにする
			form.NudMatchImageSize.Visible = chk;
			ref Size sz = ref a.MatchImageSize;
			if (chk) {
				Rectangle wk = Screen.FromControl(form).WorkingArea;
				// When switching to the numeric entry, the size becomes a square. Its side is
				// capped at the shorter side of the screen's working area. For example 2000 on a
				// 1920x1040 area gives 1040x1040.
				sz.Width = Math.Min(sz.Width, Math.Min(wk.Width, wk.Height));
				sz.Height = sz.Width;
				form.NudMatchImageSize.SetValue(sz.Width);
			} else {
				Bitmap? bmp = a.MatchImageBmp;
				// When switching back, the height follows the bitmap only if the width still
				// equals the bitmap width.
				if (bmp != null && sz.Width == bmp.Width) sz.Height = bmp.Height;
			}
			form.MatchImageSizeChanged(a, n);
		}

		/// <summary>
		/// 画像解放 Menu。
		/// </summary>
		/// <param name="s"></param>
		/// <param name="e"></param>
		internal void ReleaseImageClicked(object? s, EventArgs e) {
			// Holding Shift releases the images of every item, not just the selected one.
			if (ModifierKeys == Keys.Shift) {
				foreach (CAutoItem v in form.LsAutoTmp) DisposeMatchImage(v);
			} else {
				int n = (int)((ToolStripItem)s!).Tag;
				if (n < 0 || n >= form.LsAutoTmp.Count) return;
				DisposeMatchImage(form.LsAutoTmp[n]);
			}
			form.SetPbMatchImageImage(null);
		}

		/// <summary>
		/// コピー(&amp;W) Menu。
		/// </summary>
		/// <param name="s"></param>
		/// <param name="e"></param>
		internal void CopyImageClicked(object? s, EventArgs e) {
			int n = (int)((ToolStripItem)s!).Tag;
			CAutoItem a = form.LsAutoTmp[n];
			try {
				// Clipboard failures are swallowed, and the copy is simply not made.
				Clipboard.SetImage(a.MatchImageBmp);
			} catch {
			}
		}
	}

	/// <summary>
	/// 補助対象を比べる時使う、中間情報。
	/// </summary>
	private sealed partial class CDWindow {

		/// <summary>
		/// 比較対象のウィンドウのハンドル。
		/// </summary>
		internal nint hWnd;

		/// <summary>
		/// Win32Err 用。
		/// </summary>
		internal int ercd;

		internal bool error1;

		internal bool cnameD;

		/// <summary>
		/// ウィンドウのクラス名。
		/// </summary>
		internal string? cname;

		/// <summary>
		/// true 時 <see cref="WInfo"/> の情報を得ている。
		/// </summary>
		internal bool winfoD;

		internal bool styleD;

		/// <summary>
		/// ウィンドウのスタイル。
		/// </summary>
		internal uint style;

		internal bool visibleD;

		/// <summary>
		/// ウィンドウの表示の状態。
		/// </summary>
		internal bool visible;

		internal bool rectD;

		internal bool crcD;

		internal bool textD;

		/// <summary>
		/// ウィンドウの文字列情報。
		/// </summary>
		internal string? text;

		internal bool pathD;

		/// <summary>
		/// ウィンドウのプロセス番号。
		/// </summary>
		internal uint pid;

		/// <summary>
		/// プロセス名。
		/// </summary>
		internal string? pname;

		/// <summary>
		/// プロセスのパス。
		/// </summary>
		internal string? path;

		internal bool usrdtD;

		/// <summary>
		/// ウィンドウのユーザーデータ。
		/// </summary>
		internal int usrdt;

		/// <summary>
		/// hWnd が有効なうちは
		/// 常に hWnd を有効なそれで維持する。
		/// </summary>
		/// <param name="d">自動動作中の要素。</param>
		/// <returns>
		/// false 時自動動作中の要素は何もしない時。
		/// </returns>
		internal bool HandleAcquired(CAutoDtDetect d) =>
			!d.Removed && (nint)d.hWnd == this.hWnd;

		/// <summary>
		/// クラス名。
		/// </summary>
		internal bool GetWinClassName() {
			// Each Get* caches its result behind its ...D flag. A failure leaves the flag false
			// and sets ercd, so the next call retries.
			if (cnameD) return true;
			ercd = Library.Util.GetWinClassName(hWnd, out cname);
			if (ercd != 0) {
				kw("GetWinClassName()");
				return false;
			}
			cnameD = true;
			return true;
		}

		/// <summary>
		/// <see cref="WInfo"/> を取得。
		/// </summary>
		internal bool GetWindowInfo() {
			if (winfoD) return true;
			// WInfo is one static buffer shared by every CDWindow. winfoD only says that this
			// instance filled it, so a later call on another window overwrites what this one read.
			if (!Library.NativeMethods.GetWindowInfo(hWnd, ref WInfo)) {
				ercd = Marshal.GetLastWin32Error();
				kw("GetWindowInfo()");
				return false;
			}
			winfoD = true;
			return true;
		}

		/// <summary>
		/// <see cref="style"/> を得る。
		/// </summary>
		internal bool GetStyle() {
			if (styleD) return true;
			if (!GetWindowInfo()) return false;
			style = WInfo.dwStyle;
			styleD = true;
			return true;
		}

		/// <summary>
		/// <see cref="visible"/> を得る。
		/// </summary>
		internal bool GetWinVisible() {
			if (visibleD) return true;
			if (!GetStyle()) return false;
			visible = Library.Util.IsFlag(style, Library.NativeMethods.WS_VISIBLE);
		  if (visible) {
				// 見かけ上ウィンドウの表示状態が WS_VISIBLE な状態でも、
				// DWM を使った UWP アプリ等では、ウィンドウ表示が
				// されていない場合がある (特に Win11 で cloaked を使って)。
				// UWP ではなく、普通にタスクバーから起動したアプリで、
				// 起動直後にチェックすると、情報が得られた時点でもウィンドウ表示が
				// まだだが、一定時間 (ca.10ms～) 後に状況が逆に変化した。
				// そこで、その確認方法を組み込み、一時的な状態で判断しない
				// よう補助の実施を抑止し、状況が落ち着くまでしばし待つ。
				int d, v;
				d = Library.NativeMethods.DwmGetWindowAttribute(
					hWnd, Library.NativeMethods.DWMWA.CLOAKED, out v, Library.NativeMethods.SizeOfInt);
				if (d != Library.HResult.S_OK) {
					// Only the low 16 bits of the HRESULT are kept as the Win32-style code. For
					// example 0x80070005 becomes 5.
					ercd = d & 0xffff;
					kw("DwmGetWindowAttribute(CLOAKED)");
					return false;
				}
				// A window with WS_VISIBLE still counts as hidden while DWM reports it cloaked,
				// which is any nonzero CLOAKED value. This keeps a window in a passing startup
				// state from being acted on.
				visible = v == 0;
			}
			visibleD = true;
			return true;
		}

		/// <summary>
		/// <see cref="RcWinNorm"/> を得る。
		/// </summary>
		internal bool GetWinRect() {
			if (rectD) return true;
			if (!GetStyle()) return false;
			// For a maximized window the normal (restored) rectangle comes from
			// GetWindowPlacement, not the current maximized frame. That way both states compare
			// against the same size.
			if (Library.Util.IsFlag(style, Library.NativeMethods.WS_MAXIMIZE)) {
				Library.NativeMethods.WINDOWPLACEMENT r = new() { Length = Library.NativeMethods.WINDOWPLACEMENT.SizeOf };
				if (!Library.NativeMethods.GetWindowPlacement(hWnd, ref r)) {
					ercd = Marshal.GetLastWin32Error();
					kw("GetWindowPlacement()");
					return false;
				}
				RcWinNorm = r.rcNormal;
			} else {
				if (!GetWindowInfo()) return false;
				RcWinNorm = WInfo.rcWindow;
			}
			rectD = true;
			return true;
		}

		/// <summary>
		/// クライアント領域比較用。
		/// </summary>
		internal bool GetCRcDump() {
			if (crcD) return true;
			if (!GetWindowInfo()) return false;
			RcClient = WInfo.rcClient;
			crcD = true;
			return true;
		}

		/// <summary>
		/// ウィンドウのキャプション文字列の取得。
		/// </summary>
		internal bool GetWinText() {
			if (textD) return true;
			ercd = Library.Util.GetWinText(hWnd, out text);
			if (ercd != 0) {
				kw("GetWinText()");
				return false;
			}
			textD = true;
			// A successful read can yield null. It is normalized to an empty string so text
			// comparisons need no null check.
			text ??= "";
			return true;
		}

		/// <summary>
		/// ウィンドウでないものも含め、あればプロセスのファイルパスをファイルパス格納変数。
		/// </summary>
		internal void GetPath() {
			if (pathD) return;
			try {
				using (Process p = Process.GetProcessById((int)pid)) {
					pname = p.ProcessName;
					path = p.MainModule!.FileName;
				}
			} catch (Exception) {  // 既に無いプロセスに - Process.GetProcessById(), 既に無いプロセスに - p.MainModule
			}
			// pathD is set even when the process lookup throws. A vanished process is then not
			// queried again and leaves pname and path null.
			pathD = true;
		}

		/// <summary>
		/// ユーザーデータを得る。
		/// </summary>
		internal bool GetUsrDt() {
			if (usrdtD) return true;
			// Index -21 is GWL_USERDATA. A zero result is ambiguous: it is an error only when
			// GetLastWin32Error is nonzero. Otherwise zero is the stored value and is cached like
			// any other.
			IntPtr g = Library.NativeMethods.GetWindowLongPtr(hWnd, -21);  // GWL_USERDATA
			if (g == IntPtr.Zero) {
				ercd = Marshal.GetLastWin32Error();
				if (ercd != 0) {
					kw("GetWindowLongPtr(GWL_USERDATA)");
					return false;
				}
			}
			// Only the low 32 bits are kept, so on 64-bit a stored pointer is truncated. For
			// example 0x1_0000_0005 becomes 5.
			usrdt = (int)(g.ToInt64() & 0xffffffffL);  // 32bit 化
			usrdtD = true;
			return true;
		}
	}

	/// <summary>
	/// 補助の登録名の比較。
	/// </summary>
	private sealed class CDtNameCheck {
		public CAutoItem aui;
		/// <summary>
		/// 補助の登録済み名前が指定した文字列と一致するか。
		/// </summary>
		/// <param name="na">補助の登録名。</param>
		/// <returns>
		/// true 時、一致する。
		/// </returns>
		internal bool IsSameDtName(string na) => na == aui.DtName;
	}
}
