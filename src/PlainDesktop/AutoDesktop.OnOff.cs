/*
 * Partial of the automatic-desktop form that writes the coloured, length-capped log and builds the
 * tray and context menus for switching automatic items on and off and for clearing detected
 * windows. Menu clicks end in OnOffAll or RemoveLsDetectItemIf; both report through Log and a
 * balloon tip. Turning an item on is gated by IsOkOn and, while the form is open, by CancelOnOff.
 * StartStop refreshes the cached AutoCount_ read by the label, menu and clear handlers, and starts
 * or stops the patrol timer. Removal requests made while stay's detection timers run are only
 * stored in RemoveDetect, not run.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Text.RegularExpressions;
using PlainDesktop;
using Library;
using static Library.NativeMethods;
using static Library.Util;
using StatusSW = PlainDesktop.AutoDesktop.CStatus.EStatus;

namespace PlainDesktop {
	partial class AutoDesktop: Form {
		/// <summary>
		/// Returns a Japanese status message. None is rejected with an exception, so callers must
		/// pass one of All, NoWindow or NoWindowOld.
		/// </summary>
		internal static string RemoveLsDetectItemIf(ERemoveDetect rmv, bool logIfZero) {
			if(rmv == ERemoveDetect.None) throw new Exception("RemoveLsDetectItemIf()");
			// While either detection timer is running, nothing is removed here; only the request
			// is stored. Requests rank by enum order: a lower one than the pending RemoveDetect is
			// reported and dropped, an equal one is reported, and a higher one replaces it through
			// the assignment inside the Remove call.
			if(stay != null && (stay.TmAutoDt.Enabled || stay.TmAutoDtDelay.Enabled))
				return
					rmv < RemoveDetect ? Remove(rmv) + "が要求されましたが既に" + Remove(RemoveDetect) + "が要求済みです。" :
					RemoveDetect == rmv ? Remove(rmv) + "は既に要求済みです。" :
					Remove(RemoveDetect = rmv) + "を要求しました。";
			// This first call passes false, and its count is ignored; only the second call's
			// result is reported.
			RemoveLsDetectItem(false);
			// An empty or null list clears any stored request, so nothing stays pending.
			if(Stgs.LsDetect == null || Stgs.LsDetect.Count == 0) {
				RemoveDetect = ERemoveDetect.None;
				return "検出済み項目はありません。";
			}
			RemoveDetect = rmv;
			// The returned count picks the message: zero gives the "none found" text for the mode,
			// otherwise the count is inserted, e.g. 4 with NoWindow reports four removed items.
			int LsC = RemoveLsDetectItem(logIfZero);
			return LsC == 0 ?
				(rmv == ERemoveDetect.All ? "検出済み項目はありません。" :
				rmv == ERemoveDetect.NoWindow ? "対象削除済みの検出済み項目はありません。" :
				rmv == ERemoveDetect.NoWindowOld ? "古い対象削除済みの検出済み項目はありません。" : "???") :
				(rmv == ERemoveDetect.All ? $"全検出済み {LsC} 項目を解除しました。" :
				rmv == ERemoveDetect.NoWindow ? $"対象削除済みの検出済み {LsC} 項目を整理しました。" :
				rmv == ERemoveDetect.NoWindowOld ? $"古い対象削除済みの検出済み {LsC} 項目を整理しました。" : "???");

			// Turns a removal mode into the phrase used in the deferral messages above.
			string Remove(ERemoveDetect rm) =>
				rm == ERemoveDetect.All ? "全検出済みの解除" :
				rm == ERemoveDetect.NoWindow ? "対象削除済み項目の削除" :
				rm == ERemoveDetect.NoWindowOld ? "古い対象削除済み項目の削除" : "???";
		}//RemoveLsDetectItemIf

		/// <summary>
		/// Short text for what an item does to the desktop. Number appends DtNumber, Name uses
		/// DtName itself, and any other value gives "???".
		/// </summary>
		internal static string AutoDtDoStr(CAutoItem aui) =>
			aui.DtAuto == EDtAuto.Last ? "最後" :
			aui.DtAuto == EDtAuto.Number ? "番号 " + aui.DtNumber :
			aui.DtAuto == EDtAuto.Name ? aui.DtName :
			aui.DtAuto == EDtAuto.New ? "新規作成" :
			aui.DtAuto == EDtAuto.Current ? "現在のみ" :
			aui.DtAuto == EDtAuto.All ? "全て" : "???";

		/// <summary>
		/// Returns the line as written, or null when nothing is written: null text, or a Develop
		/// entry outside a develop run.
		/// </summary>
		internal string Log(string? text, ELog typ = ELog.Normal, DateTime? date = null) {
			if(text == null) return null;
			if(typ == ELog.Develop && !Program.develop) return null;
			DateTime dt = date != null ? (DateTime)date : DateTime.Now;
			// Colour and the text tag apply only to non-Normal entries, and each only when its
			// ELogDisp flag is set.
			bool color = Stgs.LogDisp.HasFlag(ELogDisp.Color) && typ != ELog.Normal;
			string? tag =
				Stgs.LogDisp.HasFlag(ELogDisp.Text) && typ != ELog.Normal ?
				(typ == ELog.Develop ? "開発" :
				typ == ELog.Error ? "エラー" :
				typ == ELog.Info ? "情報" : "???") + "：" : null;
			// Trailing line breaks are trimmed first; the text is then passed to Util.sLimit with
			// 150 and " …".
			string s = tag + Util.sLimit(text.TrimEnd('\n', '\r'), 150, " …");
			// An empty setting falls back to "MM/dd HH:mm:ss".
			string dt_ = string.IsNullOrEmpty(Stgs.LogDateFormat) ? "MM/dd HH:mm:ss" : Stgs.LogDateFormat;
			// A leading 'E' marks an invariant-culture format: "EMMM dd" formats with "MMM dd" and
			// English month names; without it the current culture is used.
			bool custom = dt_[0] == 'E';
			s = dt.ToString(
				custom ? dt_.Substring(1) : dt_,
				custom ? CultureInfo.InvariantCulture : CultureInfo.CurrentCulture
			) + " " + s;

			int colStart = 0, colLength = 0;
			// The user's selection is saved, the caret moved to the end so only the appended text
			// takes the colour, and the selection put back afterwards.
			if(color) {
				colStart = RtbLog.SelectionStart;
				colLength = RtbLog.SelectionLength;
				RtbLog.SelectionStart = RtbLog.TextLength;
				RtbLog.SelectionLength = 0;
				RtbLog.SelectionColor =
					typ == ELog.Error ? Color.Red : typ == ELog.Info ? Color.Blue : Color.Green;
			}
			RtbLog.AppendText(s + "\n");
			if(color) {
				RtbLog.SelectionColor = RtbLog.ForeColor;
				RtbLog.SelectionStart = colStart;
				RtbLog.SelectionLength = colLength;
			}
			int len = RtbLog.TextLength;
			{
				int max = Stgs.LogCharsMax;
				if(len > Stgs.LogCharsLim) {
					int count = len - max +  (Program.develop ? 100 : 0);
					RtbLog.Select(0, count);
					RtbLog.SelectedText = "…　";
					// In develop runs the trim is logged by a recursive Develop call.
					if(Program.develop)
						Log(
							$"rtbLog.Text 削除 {count} 文字、len {len}, max {max}, " +
							$"lim {Stgs.LogCharsLim}, LogLines {Stgs.LogLines}",
						ELog.Develop);
				}
			}
			// Moves the caret to the end and sends SB_BOTTOM so the newest line is visible.
			RtbLog.SelectionStart = RtbLog.TextLength;
			SendMessage(RtbLog.Handle, WM_VSCROLL, SB_BOTTOM, IntPtr.Zero);
			// LogUnread makes the "＊" marker on the log tab be set only once until it is cleared.
			if(TcAuto.SelectedTab != TpLog && !LogUnread) {
				LogUnread = true;
				TpLog.Text = "＊記録";
			}
			return s;
		}

		internal static void BalloonTipClicked(object sender) {
			// Brings up the form through Show with "TpAuto" only when it is absent or hidden.
			if(This == null || !This.Visible) Show("TpAuto");
		}

		void BtClearLogClick(object sender, EventArgs e) {
			// Clear drops the paragraph formatting, so the hanging indent is saved and put back
			// for later lines.
			int SelectionHangingIndent = RtbLog.SelectionHangingIndent;
			RtbLog.Clear();
			RtbLog.SelectionHangingIndent = SelectionHangingIndent;
		}

		internal static void SetEnabled() {
			bool enabled = Stgs.Enabled;
			// Disabling closes a visible form before the panel and timers are refreshed.
			if(!enabled && This != null && This.Visible) This.Close();
			if(DesktopPanel.DtPanel != null) DesktopPanel.DtPanel.SetToolbarAndButtons();
			// true makes a running patrol timer restart with the stored interval.
			StartStop(true);
			if(stay != null) {
				// 駐留時に自動を駐留メニューに表示。
				stay.TsmiAuto.Visible = enabled;
				// The tray item shows with the setting but stays clickable only when
				// Program.CanVDManager is true.
				stay.TsmiAuto.Enabled = Program.CanVDManager;
			}
		}

		void CxAtOffCheckedChanged(object sender, EventArgs e) {
			// IgnoreEvent suppresses this while controls are filled programmatically.
			if(IgnoreEvent) return;
			int i = LvAutoSelectedIndex();
			// Edits the working copy LsAutoTmp, not the saved settings, then redraws the AtOff
			// column of that row.
			var aui = i == -1 ? null : LsAutoTmp[i];
			if(aui == null) return;
			aui.AtOff = CxAtOff.Checked;
			UpdateLvAuto(i, ColAtOff);
		}

		/// <summary>
		/// Sets every automatic item to isOn and returns how many changed; 0 when the list is
		/// empty, all were already set, or the user cancels.
		/// </summary>
		internal static int OnOffAll(bool isOn) {
			List<CAutoItem>? ls = Stgs.LsAuto;
			string log;
			List<string>? ms = null;
			if(ls == null || ls.Count == 0) {
				log = "自動の項目はありません。";
			} else {
				if(This != null && This.Visible) {
					// The loop leaves fOn true only if some item differs, so the confirmation is
					// asked only when something would change.
					bool fOn = true;
					foreach(var aui in ls) {
						fOn = aui.IsOn != isOn;
						if(fOn) break;
					}
					if(fOn && CancelOnOff()) return 0;
				}
				foreach(var aui in ls) {
					if(aui.IsOn == isOn) continue;
					if(ms == null) ms = new();
					ms.Add(aui.Name + " " + AutoDtDoStr(aui));
					aui.IsOn = isOn;
				}
				string onOff = isOn ? "オン" : "オフ";
				log =
					ms == null || ms.Count == 0 ?
						"既に全て" + onOff + "です。" :
					$"全項目({ms.Count}/{ls.Count})を{onOff}にしました。";
			}
			// Names of the changed items are appended to the log text, joined with "、"; the
			// balloon shows only the summary.
			if(This != null) This.Log(log + (ms == null ? null : string.Join("、", ms)), ELog.Info);
			TipA.Show(null, csTitle,log, ToolTipIcon.Info);
			// false keeps a running patrol timer as it is; the call also refreshes AutoCount_ and
			// the label.
			StartStop(false);
			return ms == null ? 0 : ms.Count;
		}

		internal static void SetMenuAutoDt(ToolStripMenuItem? onOff, ToolStripMenuItem? clear) {
			// Formats a time for tooltips: tm is divided by TimeMulti of the unit and printed with
			// "#,0.###", so 1234.5 shows as "1,234.5"; any other unit is labelled as weeks.
			static string Tm(decimal tm, ETimeUnit tuUnit) {
				decimal tm2 = tm / TimeMulti(tuUnit);
				string u =
					tuUnit == ETimeUnit.Day ? "日" :
					tuUnit == ETimeUnit.Hour ? "時間" :
					tuUnit == ETimeUnit.Minute ? "分" :
					tuUnit == ETimeUnit.Second ? "秒" : "週";
				return $"{tm2:#,0.###} " + u;
			}//Tm

			List<CAutoItem>? ls = Stgs.LsAuto;

			bool access_key = Program.oSave.MenuAccessKey != 0;

			int lsCnt = ls == null ? 0 : ls.Count;
			if(onOff != null) {
				ToolStripItemCollection tsis = onOff.DropDownItems;
				tsis.Clear();
				if(lsCnt > 0) {
					int autoCnt = AutoCount();
					// The parent check shows none, all or some items on, comparing AutoCount with
					// the list size.
					onOff.CheckState = autoCnt == 0 ? CheckState.Unchecked : autoCnt == lsCnt ? CheckState.Checked : CheckState.Indeterminate;
					bool can = Program.CanVDManager;
					// lin numbers the access keys in order across the fixed items and the item
					// rows.
					int lin = 0;
					ToolStripMenuItem tsmi;
					// The Tag strings "オン" and "オフ" are what TsmiAutoOnOffDropDownItemClicked
					// checks to tell the bulk items from single ones.
					tsmi = new() { Text = "全てオンにする" + (access_key ? " " + AckA(lin++) : null), Tag = "オン", Enabled = autoCnt != lsCnt };
					tsis.Add(tsmi);
					tsmi = new() { Text = "全てオフにする" + (access_key ? " " + AckA(lin++) : null), Tag = "オフ", Enabled = autoCnt != 0 };
					tsis.Add(tsmi);
					tsis.Add(new ToolStripSeparator());
					foreach(var aui in ls) {
						// An item that is on shows indeterminate when Program.CanVDManager is
						// false, since it cannot act then.
						tsmi = new() { Text = aui.Name + (access_key ? " " + AckA(lin++) : null), Tag = aui, CheckState = aui.IsOn ? can ? CheckState.Checked : CheckState.Indeterminate : CheckState.Unchecked };
						tsis.Add(tsmi);
					}
				}
				onOff.Enabled = lsCnt > 0;
			}//onOff

			if(clear == null) return;
			// With automatic clearing set but no item on, RemoveDetectItemProc runs here first so
			// the list below reflects it.
			if(Stgs.RemoveLsDetectItem && AutoCount_ == 0) RemoveDetectItemProc();
			List<CAutoDtDetect>? ls2 = Stgs.LsDetect;
			ToolStripItemCollection tsis2 = clear.DropDownItems;
			tsis2.Clear();
			int count = 0;
			if(ls2 != null && ls2.Count > 0) {
				int lin = 0;
				(TsiDetClearAll = tsis2.Add("全て解除する" + (access_key ? " " + AckA(lin++) : null))).ToolTipText = "対象削除済みを含めて全項目を削除します。";
				TsiDetNoWin = tsis2.Add("対象削除済みを削除する" + (access_key ? " " + AckA(lin++) : null));
				if(Stgs.RemoveLsDetectItem && Stgs.DetectKeep == 0 && stay != null) TsiDetNoWin.ToolTipText = "（参考）対象削除済みの項目を\n周期 " + Tm(Stgs.DetectInterval, Stgs.DetectIntervalUnit) + "で整理中。";
				TsiDetNoWinOld = tsis2.Add("古い対象削除済みを削除する" + (access_key ? " " + AckA(lin++) : null));
				// A keep time of 0 means closed-window entries are removed at once, so the "old"
				// choice is disabled.
				if(Stgs.DetectKeep == 0) {
					TsiDetNoWinOld.Enabled = false;
					TsiDetNoWinOld.ToolTipText = "対象削除済みは即削除（保持時間 0 秒）。";
				} else
					TsiDetNoWinOld.ToolTipText =
						Stgs.RemoveLsDetectItem && stay != null ? "（参考）対象削除から " + Tm(Stgs.DetectKeep, Stgs.DetectKeepUnit) + "以上の\n項目を周期 " + Tm(Stgs.DetectInterval, Stgs.DetectIntervalUnit) + "で整理中。" :
							"対象削除から " + Tm(Stgs.DetectKeep, Stgs.DetectKeepUnit) + "以上を削除";
				tsis2.Add(new ToolStripSeparator());
				DateTime now = DateTime.Now;
				foreach(var det in ls2) {
					// Entries already released are not listed and not counted.
					if(det.Removed) continue;
					// The refs write through to the entry, so a window found gone is flagged once
					// with its time, and later openings keep that first time.
					ref bool noWin = ref det.NoWindow;
					ref DateTime noWinDt = ref det.NoWindowDate;
					if(!noWin) {
						noWin = !IsWindow(det.hWnd);
						if(noWin) noWinDt = now;
					}
					string s = DetStr(det, true) + (access_key ? " " + AckA(lin++) : null);
					ToolStripMenuItem tsmi = (ToolStripMenuItem)tsis2.Add(s);
					tsmi.Tag = det;
					s = sDateTimeSimple(det.Date, now, false, false, false, true);
					if(noWin) s += ", " + sDateTimeSimple(noWinDt, now, false, false, false, true);
					tsmi.ToolTipText = s;
					// Entries whose window is gone show indeterminate; their tooltip adds the time
					// the loss was noticed after the detection time.
					if(noWin) tsmi.CheckState = CheckState.Indeterminate;
					count++;
				}
			}
			// The clear menu is enabled only when at least one unreleased entry was listed.
			clear.Enabled = count > 0;
		}//SetMenuAutoDt

		internal static void TsmiAutoOnOffDropDownItemClicked(object sender, ToolStripItemClickedEventArgs e) {
			object? o1 = e.ClickedItem.Tag;
			List<CAutoItem>? ls = Program.oSave.AutoDtStgs.LsAuto;
			ContextMenuStrip cms = ((ToolStripItem)sender).Owner as ContextMenuStrip;
			// When the clicked menu is not owned by a context menu, stay's menu is closed on error
			// instead.
			if(cms == null) cms = stay.Cms;
			string s;
			if((s = o1 as string) != null) {
				bool fOn = s == "オン";
				// Before switching all on, every item is checked with IsOkOn; the first failure
				// closes the menu, shows its message and changes nothing.
				if(fOn && ls != null && ls.Count > 0) foreach(var aui in ls) {
					if(!IsOkOn(aui, out string error)) {
						cms.Close();
						MsgBoxA.MBox(error);
						return;
					}
				}
				OnOffAll(fOn);
				return;
			}
			CAutoItem aui2;
			if((aui2 = o1 as CAutoItem) != null) {
				// A single toggle asks CancelOnOff here, since it does not go through OnOffAll.
				if(CancelOnOff()) return;
				var aui = aui2;
				if(aui == null) return;
				bool on = aui.IsOn;
				on = !on;
				// Only switching on is validated; switching off always goes ahead.
				if(on && !IsOkOn(aui, out string error)) {
					cms.Close();
					MsgBoxA.MBox(error);
					return;
				}
				aui.IsOn = on;
				string log =
					$"{aui.Name} {AutoDtDoStr(aui)} を{(on ? "オン" : "オフ")}にしました。";
				if(This != null) This.Log(log, ELog.Info);
				TipA.Show(null, csTitle, log, ToolTipIcon.Info);
				StartStop(false);
			}//CAutoItem
		}//TsmiAutoOnOffDropDownItemClicked

		/// <summary>
		/// Returns true to abort. It asks only while the form is visible, and any answer other than
		/// No counts as abort.
		/// </summary>
		static bool CancelOnOff() {
			if(This == null || !This.Visible) return false;
			string s = "「" + This.Text + "」";
			return MsgBoxA.MBox(
				"現在" + s + "表示中です。混乱を避けるため" + s + "で設定するか、または、閉じて操作することを勧めます。中止しますか。" +
				"\n\n［はい］中止する" +
				"\n［いいえ］理解した上で実行する"
				,MsgBoxA.MBBtns.YesNo
			) != DialogResult.No;
		}

		static bool IsOkOn(CAutoItem aui, out string? error) {
			string? msg = null;
			// Builds the pattern by matching it against Program.myPath; any exception, including
			// an invalid or null pattern, records the message and returns true.
			bool IsRegError(string pattern, string name) {
				try {
					Regex.IsMatch(Program.myPath, pattern);
					return false;
				} catch {}
				msg = $"自動項目「{aui.Name}」のウインドウ条件「{name}」に入力された正規表現に誤りがあります。オンにできません。\r\n\r\n入力：{pattern}";
				return true;
			}
			// The finally sets error on each exit from these checks, including the early returns.
			try {
				if(aui.MatchTitle == EMatch.Regexp && IsRegError(aui.MatchTitleStr, "タイトル")) return false;
				if(aui.MatchClass == EMatch.Regexp && IsRegError(aui.MatchClassStr, "クラス")) return false;
				if(aui.MatchPath == EMatch.Regexp && IsRegError(aui.MatchPathStr, "パス")) return false;
			} finally {
				error = msg;
			}
			// Colour and image conditions are checked only when colour matching is not Off.
			if(aui.MatchColor != EColor.Off) {
				switch(aui.MatchImage) {
				case EMatchImage.ColorSingle:
					if(aui.MatchColorType == EColorType.None) {
						error = $"自動項目「{aui.Name}」のウインドウ条件に「色」が指定されていますが、色の値が入力されていません。オンにできません。";
						return false;
					}
					break;
				case EMatchImage.ColorMulti:
					bool fColor = false;
					// ColorMulti needs at least one entry with a colour type; an empty array
					// fails.
					foreach(var item in aui.MatchColorNumA) {
						fColor = item.MatchColorType != EColorType.None;
						if(fColor) break;
					}
					if(!fColor) {
						error = $"自動項目「{aui.Name}」のウインドウ条件に「色（複数）」が指定されていますが、色が一つも入力されていません。オンにできません。";
						return false;
					}
					break;
				case EMatchImage.Image:
					// An image condition needs a captured bitmap whose size equals MatchImageSize.
					if(aui.MatchImageBmp == null || aui.MatchImageBmp.Size != aui.MatchImageSize) {
						error = $"自動項目「{aui.Name}」のウインドウ条件に「画像 {MatchImageSizeText(aui)}」が指定されていますが、画像が採取されていません。オンにできません。";
						return false;
					}
					break;
				}
			}
			// CheckAndPrepareRunCmd supplies its own error text when the command check fails.
			if(aui.RunCmd && !CheckAndPrepareRunCmd(aui, out error)) return false;
			return true;
		}//IsOkOn

		internal static void TsmiAutoClearDropDownItemClicked(object sender, ToolStripItemClickedEventArgs e) {
			ToolStripItem tsmi = e.ClickedItem;
			List<CAutoDtDetect>? ls = Program.oSave.AutoDtStgs.LsDetect;
			// msg goes to the balloon, msg2 to the log; a null one is not shown.
			string? msg = null, msg2 = null;
			if(tsmi == TsiDetClearAll) {
				if(ls == null || ls.Count == 0)
					msg = msg2 = "検出済みはありません。";
				else {
					string? str = null;
					// Names are collected before removal so the log can list what was cleared.
					bool capture = This != null;
					if(capture) {
						List<string> ls2 = new();
						for(int i = 0; i < ls.Count; i++) {
							CAutoDtDetect det = ls[i];
							if(!det.Removed) if(capture) ls2.Add(DetStr(det) ?? "");
						}
						if(capture) str = string.Join("、", ls2);
					}
					// false: an empty result is not logged by RemoveLsDetectItem.
					msg = RemoveLsDetectItemIf(ERemoveDetect.All, false);
					if(capture) msg2 = msg + str;
				}
			} else if(tsmi == TsiDetNoWin) {
				msg = RemoveLsDetectItemIf(ERemoveDetect.NoWindow, false);
			} else if(tsmi == TsiDetNoWinOld) {
				msg = RemoveLsDetectItemIf(ERemoveDetect.NoWindowOld, false);
			} else {
				CAutoDtDetect? det = tsmi.Tag as CAutoDtDetect;
				if(det != null) {
					// A single entry is only flagged Removed; the message says deleted for closed
					// windows and released otherwise.
					det.Removed = true;
					msg = msg2 = "検出済み " + DetStr(det) + " を" + (det.NoWindow ? "削除" : "解除") + "しました。";
				}
			}
			if(msg2 != null && This != null) This.Log(msg2, ELog.Info);
			if(msg != null) TipA.Show(null, csTitle, msg, ToolTipIcon.Info);
			// With items on in window mode, stay.AutoProcAsap is called after any change.
			if(AutoCount_ > 0 && !Stgs.ModePatrol) stay.AutoProcAsap();
		}//TsmiAutoClearDropDownItemClicked

		static string DetStr(CAutoDtDetect det, bool auto = false) {
			// Window handle in hex then name, e.g. "0x1A2B Notepad"; auto adds the item name.
			string s = "0x" + det.hWnd.ToString("X") + " " + det.Name;
			if(auto) s += " " + det.Auto;
			return s;
		}

		void CmsAutoDtOpening(object sender, CancelEventArgs e) {
			// Shift while opening swaps this menu for the main panel menu at the cursor.
			if(ModifierKeys == Keys.Shift) {
				e.Cancel = true;
				DesktopPanel p = DesktopPanel.DtPanel;
				if(p == null) TipA.Show(null, null, "主メニューは表示できません。");
				else p!.cmsPanel.Show(Cursor.Position);
				return;
			}
			// Log-only items are shown only when the menu was opened on the log box.
			bool isLog = CmsAutoDt.SourceControl == RtbLog;
			TsmiLogCopy.Visible = isLog;
			TsmiLogFold.Visible = isLog;
			TsmiDateFormat.Visible = isLog;
			TsmiLogWritable.Visible = isLog;
			Tss3.Visible = isLog;
			SetMenuAutoDt(TsmiOnOff, TsmiClearDetect);
		}//CmsAutoDtOpening

		void CmsAutoDtItemClicked(object sender, ToolStripItemClickedEventArgs e) {
			Keys keys = ModifierKeys;
			ToolStripItem tsmi = e.ClickedItem;
			if(tsmi == TsmiLogCopy) {
				// Shift and Control are passed on to the copy routine as its two flags.
				Util.CopyRitchTextBox(RtbLog, keys.HasFlag(Keys.Shift), keys.HasFlag(Keys.Control), Stgs.LogStrictLineCount, out string s, out Exception? error);
				if(error!= null) Log(s + " " + error.Message.Replace("\r", "").Replace("\n", ""));//読み取り専用例外など
				TipA.Show(this, null, s);
			} else if(tsmi == TsmiLogFold) {
				Stgs.LogFold = !Stgs.LogFold;
				RtbLog.WordWrap = Stgs.LogFold;
				TsmiLogFold.Checked = Stgs.LogFold;
			} else if(tsmi == TsmiDateFormat) {
				// The menu is closed before the date-format input dialog opens.
				CmsAutoDt.Close();
				if(InputLogDateFormat()) Log("日時書式設定 " + Stgs.LogDateFormat, ELog.Info);
			} else if(tsmi == TsmiLogWritable) {
				// The ref writes the toggled value straight into the setting before ReadOnly
				// follows it.
				ref bool writable = ref Stgs.LogWritable;
				writable = !writable;
				RtbLog.ReadOnly = !writable;
				TsmiLogWritable.Checked = writable;
			} else if(tsmi == TsmiLoad) {
				Prepare(IntPtr.Zero);
			} else if(tsmi == TsmiHelp) {
				((ContextMenuStrip)sender).Close();
				Help();
			} else if(tsmi == TsmiLogViewChanged) {
				// A plain click toggles the setting; Shift hides the item instead.
				if(keys == Keys.None) {
					ref bool Stgs_LogViewChanged = ref Stgs.LogViewChanged;
					Stgs_LogViewChanged = !Stgs_LogViewChanged;
					TsmiLogViewChanged.Checked = Stgs_LogViewChanged;
				} else if(keys == Keys.Shift) {
					TsmiLogViewChanged.Visible = false;
				}
			}
		}//CmsAutoDtItemClicked

		/// <summary>
		/// detNow is true only in window mode with stay present and either detection timer running.
		/// </summary>
		internal void SetLaDetecting() => SetLaDetecting(!Stgs.ModePatrol && stay != null && (stay.TmAutoDtDelay.Enabled || stay.TmAutoDt.Enabled));
		internal void SetLaDetecting(bool detNow) {
			string s = Stgs.ModePatrol ? "巡回" : "検出";
			bool fNone = stay == null;
			int count = AutoCount_;
			bool isStop = count == 0;
			// Example: 3 of 5 items on while detecting gives "検出中(3/5)＊" on a pale yellow label;
			// no stay gives pink, nothing on gives transparent.
			string msg =
				fNone ? s + "不可能" :
				isStop ? s + "停止中" :
				$"{s}中({count}/{(Stgs.LsAuto == null ? 0 : Stgs.LsAuto.Count)}){(detNow ? "＊" : null)}";
			this.LaDetecting.Text = msg;
			this.LaDetecting.BackColor =
				fNone ? Color.Pink :
				isStop ? Color.Transparent :
				Color.LemonChiffon;
		}//SetLaDetecting

		/// <summary>
		/// Refreshes AutoCount_, then adjusts the patrol timer to the mode.
		/// </summary>
		internal static void StartStop(bool forceInterval) {
			if(stay == null) {
				// Without stay, a warning about items that cannot be detected is shown at most
				// once per run, via StayMsg.
				if(StayMsg) return;
				int c = AutoCount(true);
				if(c > 0) {
					MsgBoxA.MBox($"（注意）{c} 項目がオンですが {Program.myName} は駐留していないためウインドウを" +
						$"検出できません。検出させるには、引数に +stay または -stay を指定して起動する必要があります。\n\n（このメッセージは、以降再起動するまで表示しません）");
					StayMsg = true;
				}
				return;
			}
			System.Windows.Forms.Timer tm = stay.TmAutoDt;
			AutoCount_ = AutoCount();
			string? log = null;
			bool enabled = tm.Enabled;
			bool fForceCancel = false;
			// Window mode or no items on: a running patrol timer is stopped, and it is logged only
			// in patrol mode.
			if(!Stgs.ModePatrol || AutoCount_ == 0) {
				if(enabled) {
					tm.Stop();
					if(Stgs.ModePatrol) log = "巡回を停止しました。";
				}
				// In window mode with items on, AutoProc is run at the end.
				fForceCancel = !Stgs.ModePatrol && AutoCount_ > 0;
				if(!Stgs.ModePatrol) {
					CStatus.ResetSum();
					stay.EndPatrol = DateTime.Now;
				}
			} else {
				decimal sec = Program.oSave.AutoDtStgs.PatrolInterval;
				// A running patrol is restarted only when forceInterval is set; intervals of 0.01
				// s or less never start it. 2.5 s becomes 2500 ms.
				if(forceInterval || !tm.Enabled) if(sec > 0.01M) {
					if(enabled) tm.Stop();
					CStatus.ResetSum();
					tm.Interval = (int)(sec * 1000);
					tm.Start();
					fForceCancel = true;
					log = $"巡回を{(enabled ? "再" : null)}開始しました。周期 {sec} 秒。";
				}
			}
			if(This != null) {
				if(log != null) This.Log(log, ELog.Info);
				This.SetLaDetecting();
			}
			if(DesktopPanel.DtPanel != null) DesktopPanel.DtPanel.SetBtAutoDt();
			if(fForceCancel) AutoProc();
		}//StartStop

		void AutoDesktopSizeChanged(object sender, EventArgs e) {
			if(!IgnoreEvent && !AutoDesktopResizeBeginD) DoLayout();
		}

		void BtResetClick(object sender, EventArgs e) {
			Reset(ModifierKeys != Keys.Shift);
		}

		void BtOkClick(object sender, EventArgs e) {
			CheckAndApply(ModifierKeys != Keys.Shift);
		}

		void BtCancelClick(object sender, EventArgs e) {
			Cancel(ModifierKeys != Keys.Shift);
		}

		void Help() {
			var tp = TcAuto.SelectedTab;
			string topic = tp == TpAuto ? "AutoDtItem" : tp == TpOther ? "AutoDtOther" : tp == TpLog ? "AutoDtLog" :
			"AutoDt";
			if(!Program.ShowHelpB(topic, null, out string error)) MsgBoxA.MBox(this, $"AutoDesktop.Help(): {topic}\n{error}");
		}

		void AutoDesktopKeyDown(object sender, KeyEventArgs e) {
			// KeyDown で届くので KeyUp でヘルプを開く。
			if(e.KeyCode == Keys.F1) e.Handled = true;
		}

		void AutoDesktopKeyUp(object sender, KeyEventArgs e) {
			if(e.KeyCode == Keys.F1) {
				Help();
				e.Handled = true;
			}
		}

		void BtStatusClick(object sender, EventArgs e) {
			Keys keys = ModifierKeys;
			StatusSW status = StatusSW.None;
			// No modifier writes Latest. Shift+Alt toggles Every and then writes with None.
			// Otherwise the modifier flags combine, so Ctrl+Shift writes Sum and Total.
			if(keys == Keys.None) status = StatusSW.Latest;
			else if(keys == (Keys.Shift | Keys.Alt)) CStatus.Every = !CStatus.Every_;
			else {
				if(keys.HasFlag(Keys.Shift)) status |= StatusSW.Sum;
				if(keys.HasFlag(Keys.Control)) status |= StatusSW.Total;
				if(keys.HasFlag(Keys.Alt)) status |= StatusSW.Latest;
			}
			CStatus.WriteLog(status);
		}

		void BtStatusMouseUp(object sender, MouseEventArgs e) {
			// Middle click: Alt toggles Every, anything else writes all three sections.
			if(e.Button != MouseButtons.Middle) return;
			if(ModifierKeys == Keys.Alt) CStatus.Every = !CStatus.Every;
			else CStatus.WriteLog(StatusSW.Latest | StatusSW.Sum | StatusSW.Total);
		}

		private void RbModeCheckedChanged(object sender, EventArgs e) {
			RadioButton rb = (RadioButton)(sender as RadioButton)!;
			// Both radio buttons raise this; only the newly checked one acts.
			if(!rb.Checked) return;
			// Patrol mode disables the delay and duration controls; the duration and interval
			// boxes are then re-evaluated.
			bool fEnable = rb != RbModePatrol;
			NudDelay.Enabled = fEnable;
			LaDelay.Enabled = fEnable;
			LaDelayUnit.Enabled = fEnable;
			CxDuration.Enabled = fEnable;
			SetNudDurationEnabled();
			SetNudIntervalEnabled();

			(fEnable ? RbModePatrol : RbModeWin).TabStop = true;
		}

		private void CxDurationCheckedChanged(object sender, EventArgs e) {
			SetNudDurationEnabled();
			SetNudIntervalEnabled();
		}
	}
}
