/*
 * Holds the rule logic of the AutoDesktop form. Editor handlers write control changes into the
 * selected item of LsAutoTmp and refresh that item's list row; they do nothing while IgnoreEvent
 * is set or when no row is selected. EnumWinCB runs for each enumerated window: it skips excluded
 * and already-detected windows, tests the Stgs.LsAuto items in order with IsMatch, and calls
 * DoAuto for the first match only. DoAuto records the detection, pins, unpins or moves the window
 * between virtual desktops, and may then run an external command and switch the item off. Window
 * lookups go through CDWindow, and its first logged failure ends matching for that window.
 */
namespace PlainDesktop;

using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using VirtualDesktop;
using MsgBoxA = Library.MsgBoxA;
using NativeMethods = Library.NativeMethods;
using Util = Library.Util;

/// <summary>
/// 画面の操作と自動の実施
/// </summary>
internal partial class AutoDesktop : Form {

	/// <summary>
	/// true 時、画面で設定が変更された。
	/// </summary>
	private bool Modified;

	/// <summary>
	/// タブページの GroupBox の着色を切り替える。
	/// </summary>
	/// <param name="page">該当タブページ。</param>
	/// <param name="transparent">true 時、着色しない (透明)。</param>
	private void SetGroupBoxTransp(Control page, bool transparent) {
		// The ref local selects the cached field itself, so assigning grs below stores the
		// collected array into AutoGrs or OtherGrs.
		ref GroupBox[] grs = ref page == TpAuto ? ref AutoGrs : ref OtherGrs;
		// 透明にする前の背景色を記憶するため、最初に一度だけ集める
		if (grs == null) {
			GroupBoxScan a = new() { ls = new() };
			CollectGroupBoxes(page, ref a);
			grs = a.ls.ToArray();
		}
		// Restoring casts Tag to Color, so every collected GroupBox must carry its original
		// background color in Tag.
		foreach (GroupBox g in grs) g.BackColor = transparent ? Color.Transparent : (Color)g.Tag;
	}

	private void TcAutoDoubleClick(object sender, EventArgs e) {
		TabPage tp = TcAuto.SelectedTab;
		// Flips the stored setting and applies the new value in one expression. Tabs other than
		// TpAuto and TpOther do not react.
		if (tp == TpAuto) SetGroupBoxTransp(tp, Stgs.GrTranspAuto = !Stgs.GrTranspAuto);
		else if (tp == TpOther) SetGroupBoxTransp(tp, Stgs.GrTranspOther = !Stgs.GrTranspOther);
	}

	/// <summary>
	/// 画像の表示方法を設定する。
	/// </summary>
	/// <param name="bmp">表示中の画像。</param>
	/// <param name="mode">表示方法。</param>
	private void SetPbMatchImageSizes(Bitmap bmp, PictureBoxSizeMode mode) {
		PbMatchImage.SizeMode = mode;
	}

	/// <summary>
	/// タイトル、クラス、パスの ☑ 完全に一致 ▣ 正規表現に合致。
	/// </summary>
	private void CxMatchCheckStateChanged(object sender, EventArgs e) {
		if (IgnoreEvent) return;
		int iAuto = LvAutoSelectedIndex();
		if (iAuto < 0) return;

		//.. 設定変更
		CAutoItem auto = LsAutoTmp[iAuto];
		CheckState cs = ((CheckBox)sender).CheckState;
		// Maps the three-state box: Unchecked is None, Indeterminate is Regexp, and Checked is
		// Exact.
		EMatch m = cs == CheckState.Unchecked ? EMatch.None : cs == CheckState.Indeterminate ? EMatch.Regexp : EMatch.Exact;
		TextBox tb;
		ColumnHeader ch;
		if (sender == CxMatchTitle) {
			auto.MatchTitle = m;
			auto.MatchTitleStr = TbMatchTitle.Text;  // オフの間の入力は記憶していないので
			tb = TbMatchTitle;
			ch = ColMatchTitle;
		} else if (sender == CxMatchClass) {
			auto.MatchClass = m;
			auto.MatchClassStr = TbMatchClass.Text;
			tb = TbMatchClass;
			ch = ColMatchClass;
		} else {
			auto.MatchPath = m;
			tb = TbMatchPath;
			ch = ColMatchPath;
		}

		//.. 連動コントロール
		if (tb != TbMatchPath) tb.Enabled = m != EMatch.None;
		SetTipTbMatch(tb, m);

		//.. リストビューアイテムの修正
		UpdateLvAuto(iAuto, ch);
	}

	/// <summary>
	/// 色の位置と画像サイズ。
	/// </summary>
	private void NudMatchColorValueChanged(object sender, EventArgs e) {
		if (IgnoreEvent) return;
		int index = LvAutoSelectedIndex();
		if (index < 0) return;
		CAutoItem aui = LsAutoTmp[index];
		int v = (int)((NumericUpDown)sender).Value;
		if (sender == NudMatchImageSize) {
			// MatchImageSizeChanged handles the rest, so the X/Y code below does not run.
			aui.MatchImageSize = new Size(v, v);  // 数値は正方の時
			MatchImageSizeChanged(aui, index);
			return;
		}
		// 複数色では選択中の色の位置
		bool mcn = aui.MatchImage == EMatchImage.ColorMulti;
		// In multi-color mode, X and Y go to the entry at MatchColorNumI. Otherwise they go to the
		// item's own single-color fields.
		CAutoColorItem mci = mcn ? aui.MatchColorNumA[aui.MatchColorNumI] : null;
		if (sender == NudMatchColorX) {
			if (mcn) mci.MatchColorX = v;
			else aui.MatchColorX = v;
		} else {
			if (mcn) mci.MatchColorY = v;
			else aui.MatchColorY = v;
		}
	}

	/// <summary>
	/// 0 画面から採取、1～4 各表記で入力、5 リセット。
	/// </summary>
	private void CmMatchColorSelectedIndexChanged(object sender, EventArgs e) {
		if (IgnoreEvent) return;
		int sel = CmMatchColor.SelectedIndex;
		int index = LvAutoSelectedIndex();
		if (sel < 0 || index < 0) return;
		CAutoItem aui = LsAutoTmp[index];
		bool mcn = aui.MatchImage == EMatchImage.ColorMulti;
		CAutoColorItem mci = mcn ? aui.MatchColorNumA[aui.MatchColorNumI] : null;
		// These refs let the code below write the type and color to either the selected entry or
		// the item without branching again.
		ref EColorType typ = ref mcn ? ref mci.MatchColorType : ref aui.MatchColorType;
		ref int rgb = ref mcn ? ref mci.MatchColorColor : ref aui.MatchColorColor;
		if (sel == 0) {
			PickImage(index);
			return;
		}
		// The last entry always means reset, however many entries the list has.
		if (sel == CmMatchColor.Items.Count - 1) {  // リセット
			typ = EColorType.None;
			rgb = 0;
		} else {
			EColorType t = EColorType.Hexdecimal + (sel - 1);  // 項目 1～4 が Hexdecimal～Decimal
			string[] ns = { "16 進", "R, G, B", "R, G, B %", "10 進" };
			// Tag carries the chosen type into the dialog hook. The text box starts with the
			// current color in that notation, or empty when no color is set. For example, sel 2
			// gives Hexdecimal + 1 and the label "R, G, B".
			var d = new MsgBoxA.MBData {
				Owner = this,
				Msg = $"自動項目「{aui.Name}」ウインドウ条件の色を {ns[sel - 1]} で入力します。",
				Btns = MsgBoxA.MBBtns.OKCancel,
				Icon = MsgBoxA.MBIcon.Question,
				Dlg = HookMatchColorClosing,
				Tag = t,
				TBox = typ == EColorType.None ? "" : MatchColorStr(t, rgb),  // 初期値
			};
			// Only OK writes through the refs. On Cancel the values stay unchanged, but the
			// controls and the row are still refreshed.
			if (MsgBoxA.MBox(d) == DialogResult.OK) {
				typ = t;
				rgb = (int)d.Tag;  // InputAutoMatchColorClosing で RGB
			}
		}
		SetMatchColorControls(aui);
		UpdateLvAuto(index, ColMatchColor);
	}

	/// <summary>
	/// 自動の対象ウインドウを調べて動作する (EnumWindows のコールバック)。
	/// </summary>
	/// <returns>
	/// false 時列挙を終える。
	/// </returns>
	private static bool EnumWinCB(IntPtr hWnd, int lParam) {
		// Counts every enumerated window, including the desktop and excluded windows.
		CStatus.Win++;
		// Returning false stops the enumeration entirely when there are no items.
		if (Stgs.LsAuto == null) return false;  // 項目無し
		if (hWnd == Library.CDt.Desktop) return true;
		CDWindow w = new() { hWnd = hWnd };
		uint tid = NativeMethods.GetWindowThreadProcessId(hWnd, out w.pid);

		//.. 除外ウインドウ
		EExcept exc = Stgs.Except;
		// Each test checks its flag first, so a property is fetched only when that exclusion is
		// on. A failed fetch makes that test false. For example, with ExceptShort 50, a window 40
		// wide is excluded.
		if (exc.HasFlag(EExcept.My) && w.pid == Program.myProcessId
			|| exc.HasFlag(EExcept.NoTitle) && w.GetWinText() && w.text == ""
			|| exc.HasFlag(EExcept.Hidden) && w.GetWinVisible() && !w.visible
			|| exc.HasFlag(EExcept.Minimized) && w.GetStyle() && Util.IsFlag(w.style, NativeMethods.WS_MINIMIZE)
			|| exc.HasFlag(EExcept.Short) && w.GetWinRect() && (RcWinNorm.Width <= Stgs.ExceptShort || RcWinNorm.Height <= Stgs.ExceptShort)) {
			CStatus.Exc++;
			return true;
		}
		// Set when a lookup in the tests above failed.
		if (w.error1) return true;  // 情報を得られない

		//.. 検出済みは再び動作しない
		if (Stgs.LsDetect != null && Stgs.LsDetect.Exists(w.HandleAcquired)) {
			CStatus.Det++;
			return true;
		}

		//.. 最初に一致した項目で動作
		foreach (CAutoItem a in Stgs.LsAuto) {
			if (!a.IsOn) continue;
			if (!IsMatch(w, a)) {
				// A lookup failure while matching ends testing for this window instead of moving
				// to the next item.
				if (w.error1) break;
				continue;
			}
			CStatus.Match++;
			DoAuto(w, a, tid);
			break;
		}
		// Always continues to the next window.
		return true;
	}

	/// <summary>
	/// ウインドウが項目のウインドウ条件に一致するか。
	/// </summary>
	private static bool IsMatch(CDWindow w, CAutoItem a) {
		// Text and class are fetched only when needed. A failed fetch counts as no match.
		if (a.MatchTitle != EMatch.None && !(w.GetWinText() && IsMatchStr(a.MatchTitle, w.text, a.MatchTitleStr, false))) return false;
		if (a.MatchClass != EMatch.None && !(w.GetWinClassName() && IsMatchStr(a.MatchClass, w.cname, a.MatchClassStr, false))) return false;
		if (a.MatchPath != EMatch.None) {
			// The result is not checked. A null name or path makes IsMatchStr return false.
			w.GetPath();
			// パスに限り大小文字の区別なし
			if (!IsMatchStr(a.MatchPath, a.MatchProcessName ? w.pname : w.path, a.MatchPathStr, true)) return false;
		}
		// When MatchSize is off, the size kind is ignored.
		EMatchSize sk = a.MatchSize ? a.MatchSizeKind : EMatchSize.None;
		switch (sk) {
		case EMatchSize.None: break;
		case EMatchSize.Normal:
		case EMatchSize.Minimized:
		case EMatchSize.Maximized:
			if (!w.GetStyle()) return false;
			bool mi = Util.IsFlag(w.style, NativeMethods.WS_MINIMIZE), ma = Util.IsFlag(w.style, NativeMethods.WS_MAXIMIZE);
			// Normal requires neither flag, Minimized requires WS_MINIMIZE, and Maximized requires
			// WS_MAXIMIZE.
			if (sk == EMatchSize.Normal ? mi || ma : sk == EMatchSize.Minimized ? !mi : !ma) return false;
			break;
		default:
			// Kinds from Equal onward follow the IsMatchXY numbering. For example, Equal + 6 gives
			// k 6: width only, greater than.
			if (!w.GetWinRect() || !IsMatchXY(sk - EMatchSize.Equal, RcWinNorm.Width, RcWinNorm.Height, a.MatchWidth, a.MatchHeight)) return false;
			break;
		}
		// 最小化、最大化では位置を見ない
		if (a.MatchLoc && sk != EMatchSize.Minimized && sk != EMatchSize.Maximized) {
			if (!w.GetWinRect() || !IsMatchXY((int)a.MatchLocKind, RcWinNorm.Left, RcWinNorm.Top, a.MatchX, a.MatchY)) return false;
		}
		if (a.MatchData != EMatchData.None) {
			if (!w.GetUsrDt()) return false;
			int v = w.usrdt, m = a.MatchDataValue;
			// Less and the default arm are inclusive (<=, >=), unlike the strict comparisons in
			// IsMatchXY.
			if (!(a.MatchDataKind switch {
				EMatchDataKind.Equal => v == m,
				EMatchDataKind.NotEqual => v != m,
				EMatchDataKind.Less => v <= m,
				_ => v >= m,
			})) return false;
		}
		// 色、画像は最後に (最小化では見ない)
		if (a.MatchColor != EColor.None && sk != EMatchSize.Minimized && !w.IsMatchColor(a)) return false;
		return true;
	}

	/// <summary>
	/// 文字列の比較。
	/// </summary>
	private static bool IsMatchStr(EMatch m, string s, string pattern, bool ignoreCase) {
		// A null text or pattern never matches, even in Exact mode.
		if (s == null || pattern == null) return false;
		// string.Compare with a bool uses a current-culture comparison.
		if (m == EMatch.Exact) return string.Compare(s, pattern, ignoreCase) == 0;
		try {
			// Regex.IsMatch finds a match anywhere in s, so a pattern needs anchors to match the
			// whole string.
			return Regex.IsMatch(s, pattern, ignoreCase ? RegexOptions.IgnoreCase : RegexOptions.None);
		} catch {  // 正規表現の誤りはオン時に調べてある
			return false;
		}
	}

	/// <summary>
	/// サイズ、位置の比較。
	/// </summary>
	/// <param name="k">
	/// 等しい、異なる、より大きい、より小さいを 両方、X (幅)、Y (高さ) の順に並べた番号。
	/// </param>
	private static bool IsMatchXY(int k, int x, int y, int mx, int my) {
		// k / 4 picks both (0), X (1) or Y (2); k % 4 picks equal, differs, greater or less. For
		// both, "differs" holds when either value differs. For example, k 1 with (10, 5) against
		// (10, 6) is true, and k 11 tests y < my only.
		bool C(int v, int m) => (k % 4) switch { 0 => v == m, 1 => v != m, 2 => v > m, _ => v < m };
		return k / 4 == 1 ? C(x, mx) : k / 4 == 2 ? C(y, my)
			: k % 4 == 1 ? !(x == mx && y == my) : C(x, mx) && C(y, my);
	}

	/// <summary>
	/// 一致したウインドウに項目の動作をする。
	/// </summary>
	private static void DoAuto(CDWindow w, CAutoItem a, uint tid) {
		w.GetWinText();
		// The detection is recorded before acting, so later enumerations skip this window even if
		// the action fails.
		CAutoDtDetect d = new() { hWnd = w.hWnd, Name = w.text, Auto = a.Name, Date = DateTime.Now };
		(Stgs.LsDetect ??= new()).Add(d);
		string? err = null;
		bool done = true;
		// Starts as the current desktop. For All and Current it stays that way and feeds the
		// command variables.
		int dt = Program.CurrentDesktopIndex;
		try {
			switch (a.DtAuto) {
			case EDtAuto.All:
			case EDtAuto.Current:
				// 全てへの表示 / その解除
				bool pin = a.DtAuto == EDtAuto.All;
				bool pinned = VirtualDtManager.IsPinnedWindow(w.hWnd, out err);
				if (err != null) break;
				// The window is already in the wanted state, so it is logged as already shown.
				if (pinned == pin) done = false;
				else if (!VirtualDtManager.PinWindow(pin, w.hWnd, out err)) err ??= "全デスクトップへの表示" + (pin ? "設定" : "解除") + "に失敗しました。";
				break;
			case EDtAuto.New:
				int cn = VirtualDtManager.GetCount();
				Program.VDManagerInternal.CreateDesktopTh(false);
				// The new desktop is expected at the end. For example, cn 3 becomes count 4, so dt
				// is 3 and equals cn. Any other result means creation failed.
				dt = VirtualDtManager.GetCount() - 1;
				if (dt != cn) err = "新しいデスクトップの作成に失敗しました。";
				else VirtualDtManager.MoveViewToDesktop(w.hWnd, dt);
				break;
			default:
				int n = VirtualDtManager.GetCount();
				if (a.DtAuto == EDtAuto.Last) dt = n - 1;
				else if (a.DtAuto == EDtAuto.Number) dt = a.DtNumber - 1;
				else {
					CDtNameCheck nc = new() { aui = a };
					// Searches by name. When no name matches, dt ends at n, which the range check
					// catches; DtNumber 0 gives -1.
					for (dt = 0; dt < n && !nc.IsSameDtName(DtName(dt)); dt++) ;
				}
				if (dt < 0 || dt >= n) {
					err = $"デスクトップ「{AutoDtDoStr(a)}」がありません。";
					break;
				}
				// No move when the window already sits on the target GUID. A nonzero return falls
				// through to moving.
				if (Program.VDManager.GetWindowDesktopId(w.hWnd, out Guid g) == 0 && g == Program.VDManagerInternal.GetGuids()[dt]) done = false;
				else VirtualDtManager.MoveViewToDesktop(w.hWnd, dt);
				break;
			}
		} catch (Exception ex) {
			// An exception takes the same error path as a reported failure.
			err = ex.Message;
		}
		string s = $"{a.Name} {AutoDtDoStr(a)}：{DetStr(d)}";
		if (err != null) {
			AutoError(s + "\r\n" + err);
		} else if (done) {
			CStatus.Done++;
			This?.Log(s);
			AutoNotify(Stgs.AtAuto, Stgs.AtAutoSound, s, ToolTipIcon.Info);
		} else {
			CStatus.Already++;
			This?.Log(s + "（表示済み）", ELog.Info);
		}

		//.. コマンド
		if (a.RunCmd && !RunCmd(w, a, tid, dt, out err)) AutoError($"{a.Name} 外部コマンド：{DetStr(d)}\r\n" + err);

		//.. 動作後オフ
		if (a.AtOff) {
			// Switches the live item off whatever the outcome was.
			a.IsOn = false;
			AtOffCount++;
			This?.Log($"{a.Name} {AutoDtDoStr(a)} を動作後オフにしました。", ELog.Info);
		}
	}

	/// <summary>
	/// 動作のエラーを記録して通知する。
	/// </summary>
	private static void AutoError(string s) {
		CStatus.Error1++;
		This?.Log(s, ELog.Error);
		AutoNotify(Stgs.AtError, Stgs.AtErrorSound, s, ToolTipIcon.Error);
	}

	/// <summary>
	/// 通知の設定に従って通知する。ツールチップは <see cref="AutoProc"/> の最後にまとめて。
	/// </summary>
	private static void AutoNotify(EAtAuto at, string sound, string s, ToolTipIcon icon) {
		if (at.HasFlag(EAtAuto.Tip)) LsTip.Add(s);
		if (at.HasFlag(EAtAuto.Notify) && stay != null) stay.NiStay.ShowBalloonTip(5000, csTitle, s, icon);
		// An unknown sound name gives -1, so no sound plays even when the flag is set.
		int i = Array.IndexOf(Library.Sound.saSound, sound);
		if (at.HasFlag(EAtAuto.Sound) && i >= 0) Program.Sound.Play(i, false);
	}

	/// <summary>
	/// 項目の外部コマンドを実行する。%変数% を置き換える。
	/// </summary>
	/// <param name="dt">表示したデスクトップの番号 (0～)。</param>
	private static bool RunCmd(CDWindow w, CAutoItem a, uint tid, int dt, out string? err) {
		if (!CheckAndPrepareRunCmd(a, out err)) return false;
		// In develop mode, commands starting with "Test" are only logged.
		if (Program.develop && a.RunCmdStr.TrimStart().StartsWith("Test")) {
			This?.Log("外部コマンド非実行 " + a.RunCmdStr, ELog.Develop);
			return true;
		}
		w.GetPath();
		Guid[] gs = Program.VDManagerInternal.GetGuids();
		// Names pair with values by index. For example, %VDt% becomes dt + 1, so desktop 0 is "1";
		// HWndH is hex, and VDtGuid is null when dt is past the GUID list.
		string[] ks = { "HWnd", "HWndH", "PId", "TId", "PName", "File", "VDt", "VDtGuid", "VDtName", "Name", "Entry", "EntryS", "Modify", "ModifyS" };
		string[] vs = {
			w.hWnd.ToString(), w.hWnd.ToString("X"), w.pid.ToString(), tid.ToString(), w.pname, w.path,
			(dt + 1).ToString(), dt < gs.Length ? gs[dt].ToString() : null, DtName(dt),
			a.Name, a.Entry.ToString(), a.Entry.ToString("s"), a.Modify.ToString(), a.Modify.ToString("s"),
		};
		try {
			var psi = new ProcessStartInfo(Util.sInterpret(a.RunCmdPath, ks, vs), Util.sInterpret(a.RunCmdArgs ?? "", ks, vs)) {
				WindowStyle = a.RunCmdMin ? ProcessWindowStyle.Minimized : ProcessWindowStyle.Normal,
			};
			// Does not wait for the process; the handle is released at once.
			Process.Start(psi)?.Dispose();
		} catch (Exception ex) {
			err = ex.Message;
			return false;
		}
		return true;
	}

	/// <summary>
	/// デスクトップの表示名。一覧がまだ無い時 null。
	/// </summary>
	/// <param name="dt">デスクトップの番号 (0～)。</param>
	private static string? DtName(int dt) =>
		dt < (Program.DesktopNames?.Length ?? DesktopPanel.loDesktop?.Count ?? 0) ? Program.DtNameDisp(dt) : null;

	/// <summary>
	/// 照合する画像を読む。direct 時ウインドウから、以外は画面から。
	/// </summary>
	/// <param name="wi">ウインドウの情報 (画面から読む時は位置の基準)。</param>
	/// <param name="x">クライアント座標。</param>
	/// <param name="y">クライアント座標。</param>
	/// <returns>24 bit の画像、または、エラー時 null。</returns>
	private static Bitmap? ReadMatchImage(IntPtr hWnd, ref NativeMethods.WINDOWINFO wi, bool direct, int x, int y, Size sz, out string? error) {
		// A window-DC capture uses window coordinates, so the client offset is added. For example,
		// client left 108 and window left 100 with x 5 gives 13. A screen capture adds the client
		// origin instead.
		ref NativeMethods.RECT rc = ref wi.rcClient;
		// GetWindowDC はウインドウ座標
		Bitmap? b = direct ? Util.CaptureArea(hWnd, x + rc.Left - wi.rcWindow.Left, y + rc.Top - wi.rcWindow.Top, sz.Width, sz.Height, out error)
			: Util.CaptureArea(IntPtr.Zero, rc.Left + x, rc.Top + y, sz.Width, sz.Height, out error);
		if (b == null) return null;
		// Copies to 24 bpp and disposes the raw capture.
		using (b) return b.Clone(new Rectangle(Point.Empty, sz), PixelFormat.Format24bppRgb);  // SameMatchImageData は 3 バイト/画素
	}

	private sealed partial class CDWindow {

		/// <summary>
		/// 失敗した API を記録する。<see cref="ercd"/> はそのエラー番号。
		/// </summary>
		/// <param name="api">API の名前。</param>
		internal void kw(string api) {
			// 一つのウインドウで記録は一度
			if (error1) return;
			// Only the first failure is logged and counted. error1 also ends matching in
			// EnumWinCB.
			error1 = true;
			CStatus.Error0++;
			This?.Log($"0x{hWnd.ToString("X")} {api} {Util.sWin32Error(ercd)}", ELog.Error);
		}

		/// <summary>
		/// 色、画像のウインドウ条件に一致するか。
		/// </summary>
		internal bool IsMatchColor(CAutoItem a) {
			// Fills WInfo, a static field shared by all CDWindow instances, which InClient and the
			// captures below read.
			if (!GetWindowInfo()) return false;
			bool direct = a.MatchColor == EColor.Direct;
			if (a.MatchImage == EMatchImage.Image) {
				Size sz = a.MatchImageSize;
				// A missing reference image or an area outside the client is a plain no-match, not
				// an error.
				if (a.MatchImageBmp == null || !InClient(a.MatchColorX, a.MatchColorY, sz)) return false;
				using Bitmap? b = ReadMatchImage(hWnd, ref WInfo, direct, a.MatchColorX, a.MatchColorY, sz, out string? error);
				if (b == null) {
					ercd = Marshal.GetLastWin32Error();
					kw(error);
					return false;
				}
				return a.SameMatchImageData(Util.BitmapBytes(b));
			}
			if (a.MatchImage == EMatchImage.ColorSingle) return IsMatchPixel(direct, a.MatchColorType, a.MatchColorColor, a.MatchColorX, a.MatchColorY);
			// Entries with type None are skipped, so a list of only None entries matches.
			foreach (CAutoColorItem c in a.MatchColorNumA)
				if (c.MatchColorType != EColorType.None && !IsMatchPixel(direct, c.MatchColorType, c.MatchColorColor, c.MatchColorX, c.MatchColorY)) return false;
			return true;
		}

		/// <summary>
		/// クライアント座標 (x, y) の色が rgb か。
		/// </summary>
		private bool IsMatchPixel(bool direct, EColorType t, int rgb, int x, int y) {
			if (t == EColorType.None || !InClient(x, y, new Size(1, 1))) return false;
			int v = direct ? Util.WinPixel(hWnd, x, y, out string error)
				: Util.WinPixel(IntPtr.Zero, WInfo.rcClient.Left + x, WInfo.rcClient.Top + y, out error);
			if (error != null) {
				ercd = Marshal.GetLastWin32Error();
				kw(error);
				return false;
			}
			return v == rgb;
		}

		/// <summary>
		/// クライアント領域内の範囲か。
		/// </summary>
		private static bool InClient(int x, int y, Size sz) =>
			x >= 0 && y >= 0 && x + sz.Width <= WInfo.rcClient.Width && y + sz.Height <= WInfo.rcClient.Height;
	}
}
