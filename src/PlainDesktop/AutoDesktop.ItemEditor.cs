/*
 * Edits the dialog's working copy LsAutoTmp of automatic-move items from its controls, then checks
 * and commits it with the other settings into Stgs. It also holds the static routine that moves
 * windows and prunes the detected list. Most control handlers follow one path: return while
 * IgnoreEvent is set, find the selected row with LvAutoSelectedIndex, write one field of LsAutoTmp
 * at that index, and redraw the matching list view column. On apply, CheckAndApply validates each
 * item that is on, ApplySettings copies everything into Stgs, and Prepare reloads the form unless
 * it is closing. AutoProc uses AutoProcBusy to refuse overlapping runs, prunes detected items,
 * enumerates windows through EnumWinCB, and then logs and shows tooltips.
 */
using Library;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace PlainDesktop {
	/// <summary>自動で ○ 番めに移動</summary>
	partial class AutoDesktop: Form {
		/// <summary>
		/// Shared by the desktop radio buttons. The sender alone picks the DtAuto value, and any
		/// other sender maps to 無し. The enable lines use rb.Checked, so the name box or number box
		/// turns on with its own radio and off when that radio clears.
		/// </summary>
		private void RbDtCheckedChanged(object sender, EventArgs e) {
			if(IgnoreEvent || !(sender is RadioButton rb)) return; //関係ない Checked のとき
			int iAuto = LvAutoSelectedIndex();
			// LvAutoSelectedIndex returns -1 when no single row is selected, which leaves auto
			// null and ends the handler.
			CAutoItem auto = iAuto == -1 ? null : LsAutoTmp[iAuto];
			if(auto == null) return; //関係ない Checked のとき

			//設定変更
			auto.DtAuto = rb == RbDtAll ? EDtAuto.越え分
				: rb == RbDtCurrent ? EDtAuto.起点のみ
				: rb == RbDtNew ? EDtAuto.新規のみ
				: rb == RbDtName ? EDtAuto.名称で指定
				: rb == RbDtNumber ? EDtAuto.番号で指定
				: EDtAuto.無し;
			// Only the desktop column depends on DtAuto, so only that column is rewritten.
			UpdateLvAuto(iAuto, ColDesktop);

			//連動コントロールの切り替え
			if(rb == RbDtName) TbDtName.Enabled = rb.Checked;
			else if(rb == RbDtNumber) NudDtNumber.Enabled = rb.Checked;
		}
		/// <summary>
		/// A null chdr rewrites every subitem from LvAutoSubItems, which must return at least as
		/// many strings as the row has subitems. Otherwise only the column at chdr.Index is
		/// rewritten. Either way SetAutoDesktopText(false) runs afterwards, so the summary text
		/// follows each edit.
		/// </summary>
		private void UpdateLvAuto(int index, ColumnHeader chdr) {
			//リストビューの項目を修正
			CAutoItem auto = LsAutoTmp[index];
			var sbis = LvAuto.Items[index].SubItems;
			if(chdr == null) {
				string[] slt = LvAutoSubItems(auto);
				for(int i = 0; i < sbis.Count; i++) sbis[i].Text = slt[i];
			} else sbis[chdr.Index].Text = LvAutoSubItem(auto, chdr);
			SetAutoDesktopText(false);
		}
		private void TbMatchPathTextChanged(object sender, EventArgs e) {
			if(IgnoreEvent) return;
			int iAuto = LvAutoSelectedIndex();
			if(iAuto < 0) return;

			//.. 設定変更
			CAutoItem auto = LsAutoTmp[iAuto];
			string path = TbMatchPath.Text;
			// A leading csProcName marks a process-name match and is stripped before storing. For
			// example, csProcName followed by "a.exe" stores true and "a.exe", while plain "a.exe"
			// stores false and "a.exe".
			auto.MatchProcessName = path.StartsWith(csProcName);
			auto.MatchPathStr = auto.MatchProcessName ? path.Substring(csProcName.Length) : path;

			//.. リストビューアイテムの修正
			LvAuto.Items[iAuto].SubItems[ColMatchPath.Index].Text = LvAutoSubItem(auto, ColMatchPath);
		}
		private void TbMatchTitleTextChanged(object sender, EventArgs e) {
			if(IgnoreEvent) return;
			int iAuto = LvAutoSelectedIndex();
			// While the title check box is unchecked, typing is not stored, so the box text has no
			// effect on the item.
			if(iAuto < 0 || CxMatchTitle.CheckState == CheckState.Unchecked) return;

			//.. 設定変更
			string s = TbMatchTitle.Text;
			var auto = LsAutoTmp[iAuto];
			auto.MatchTitleStr = s;

			//.. リストビューアイテムの修正
			LvAuto.Items[iAuto].SubItems[ColMatchTitle.Index].Text = LvAutoSubItem(auto, ColMatchTitle);
		}
		private void TbMatchClassTextChanged(object sender, EventArgs e) {
			if(IgnoreEvent) return;
			int iAuto = LvAutoSelectedIndex();
			// This follows the same rule as the title box: edits are ignored while the class check
			// box is unchecked.
			if(iAuto < 0 || CxMatchClass.CheckState == CheckState.Unchecked) return;

			//.. 設定変更
			string s = TbMatchClass.Text;
			var auto = LsAutoTmp[iAuto];
			auto.MatchClassStr = s;

			//.. リストビューアイテムの修正
			LvAuto.Items[iAuto].SubItems[ColMatchClass.Index].Text = LvAutoSubItem(auto, ColMatchClass);
		}
		/// <summary>
		/// Chooses the hint for a match text box from the match mode. Exact adds a note only for
		/// the path box. Regexp gives a metacharacter sheet, and the path version leaves out the
		/// (?i) entry. Any other mode passes null title and text.
		/// </summary>
		private void SetTipTbMatch(TextBox tb, EMatch match) {
			string sTitle = null;
			string sText = null;
			switch(match) {
			case EMatch.Exact: if(tb == TbMatchPath) sText = "パスに限り大小文字の区別なし"; break;
			case EMatch.Regexp:
				sTitle = "正規表現メモ（主なメタ文字）";
				sText = tb != TbMatchPath ?
					@". 任意の 1 文字、* 直前の要素 0 回以上、+ 直前の要素 1 回以上、" + "\r\n"
					+ @"? 直前の要素 0 か 1 回、^ 先頭、$ 末尾、\ 直後のメタ文字解除、" + "\r\n"
					+ @"| 直前の要素または直後の要素、\d 数字、\D 数字以外、" + "\r\n"
					+ @"[ABC],[A-C] ABC の 1 文字、[^ABC],[^A-C] ABC 以外の 1 文字、" + "\r\n"
					+ @"(ab|cd) ab または cd、^(?!ab) 先頭が ab 以外、{n} 直前の要素 n 回、" + "\r\n"
					+ @"*?,+?,?? それぞれの最小一致、(?i) 大文字小文字を区別しない"
				: @". 任意の 1 文字、* 直前の要素 0 回以上、+ 直前の要素 1 回以上、" + "\r\n"
					+ @"? 直前の要素 0 か 1 回、^ 先頭、$ 末尾、\ 直後のメタ文字解除、" + "\r\n"
					+ @"| 直前の要素または直後の要素、\d 数字、\D 数字以外、" + "\r\n"
					+ @"[ABC],[A-C] ABC の 1 文字、[^ABC],[^A-C] ABC 以外の 1 文字、" + "\r\n"
					+ @"(ab|cd) ab または cd、^(?!ab) 先頭が ab 以外、{n} 直前の要素 n 回、" + "\r\n"
					+ @"*?,+?,?? それぞれの最小一致";
				break;
			}
			TipA.SetTooltip(tb, sTitle, sText, null);
		}
		private void CxMatchSizeCheckedChanged(object sender, EventArgs e) {
			if(IgnoreEvent) return;
			int iAuto = LvAutoSelectedIndex();
			if(iAuto < 0) return;

			//.. 設定変更
			CAutoItem auto = LsAutoTmp[iAuto];
			// Both the size and the location columns are refreshed after this. SetAutoItemControls
			// then updates the dependent controls for the new state.
			auto.MatchSize = CxMatchSize.Checked;

			//.. リストビューアイテムの修正
			UpdateLvAuto(iAuto, ColMatchSize);
			UpdateLvAuto(iAuto, ColMatchLoc);

			//.. コントロール Enabled
			SetAutoItemControls(iAuto);

			//.. 特殊設定
			if(auto.IsOn) SetModeAuto(); //自動設定変更で更新
		}
		private void NudMatchSizeLocChanged(object sender, EventArgs e) {
			if(IgnoreEvent) return;
			int iAuto = LvAutoSelectedIndex();
			if(iAuto < 0) return;

			//.. 設定変更
			CAutoItem auto = LsAutoTmp[iAuto];
			// The decimal Value is cast to int, which drops any fraction. A sender other than the
			// four boxes leaves chdr null, so no column is refreshed.
			int value = (int)((NumericUpDown)sender).Value;
			ColumnHeader chdr = null;
			if(sender == NudMatchWidth) { auto.MatchWidth = value; chdr = ColMatchSize; }
			else if(sender == NudMatchHeight) { auto.MatchHeight = value; chdr = ColMatchSize; }
			else if(sender == NudMatchX) { auto.MatchX = value; chdr = ColMatchLoc; }
			else if(sender == NudMatchY) { auto.MatchY = value; chdr = ColMatchLoc; }

			//.. リストビューアイテムの修正
			if(chdr != null) UpdateLvAuto(iAuto, chdr);
		}
		private void CmMatchSizeSelectedIndexChanged(object sender, EventArgs e) {
			if(IgnoreEvent) return;
			int iSel = CmMatchSize.SelectedIndex;
			if(iSel < 0) return;
			int iAuto = LvAutoSelectedIndex();
			if(iAuto < 0) return;

			//.. 設定変更
			LsAutoTmp[iAuto].MatchSizeKind = (EMatchSize)iSel;

			//.. リストビューアイテムの修正
			UpdateLvAuto(iAuto, ColMatchSize);
			UpdateLvAuto(iAuto, ColMatchLoc);

			//.. コントロール Enabled
			SetAutoItemControls(iAuto);
		}
		private void CxMatchLocCheckedChanged(object sender, EventArgs e) {
			if(IgnoreEvent) return;
			int iAuto = LvAutoSelectedIndex();
			if(iAuto < 0) return;

			//.. 設定変更
			CAutoItem auto = LsAutoTmp[iAuto];
			auto.MatchLoc = CxMatchLoc.Checked;

			//.. リストビューアイテムの修正
			UpdateLvAuto(iAuto, ColMatchLoc);

			//.. コントロール Enabled
			SetAutoItemControls(iAuto);

			//.. 特殊設定
			if(auto.IsOn) SetModeAuto(); //自動設定変更で更新
		}
		private void CmMatchLocSelectedIndexChanged(object sender, EventArgs e) {
			if(IgnoreEvent) return;
			int iAuto = LvAutoSelectedIndex();
			if(iAuto < 0) return;
			int iSel = CmMatchLoc.SelectedIndex;
			if(iSel < 0) return;

			//.. 設定変更
			LsAutoTmp[iAuto].MatchLocKind = (EMatchLoc)iSel;

			//.. リストビューアイテムの修正
			UpdateLvAuto(iAuto, ColMatchLoc);

			//.. コントロール Enabled
			SetAutoItemControls(iAuto);
		}
		private void CxMatchDataCheckStateChanged(object sender, EventArgs e) {
			if(IgnoreEvent) return;
			int iAuto = LvAutoSelectedIndex();
			if(iAuto < 0) return;

			//.. 設定変更
			CAutoItem auto = LsAutoTmp[iAuto];
			// This is a three-state mapping: Checked gives 有り, Unchecked gives 無し, and
			// Indeterminate gives 無視.
			auto.MatchData = CxMatchData.CheckState == CheckState.Checked ? EMatchData.有り
				: CxMatchData.CheckState == CheckState.Unchecked ? EMatchData.無し : EMatchData.無視;

			//.. リストビューアイテムの修正
			UpdateLvAuto(iAuto, ColMatchData);

			//.. コントロール Enabled
			SetAutoItemControls(iAuto);

			//.. 特殊設定
			if(auto.IsOn) SetModeAuto(); //自動設定変更で更新
		}
		private void NudMatchDataValueChanged(object sender, EventArgs e) {
			if(IgnoreEvent) return;
			int iAuto = LvAutoSelectedIndex();
			if(iAuto < 0) return;

			//.. 設定変更
			LsAutoTmp[iAuto].MatchDataValue = (int)NudMatchData.Value;

			//.. リストビューアイテムの修正
			UpdateLvAuto(iAuto, ColMatchData);
		}
		private void CmMatchDataSelectedIndexChanged(object sender, EventArgs e) {
			if(IgnoreEvent) return;
			int iSel = CmMatchData.SelectedIndex;
			if(iSel < 0) return;
			int iAuto = LvAutoSelectedIndex();
			if(iAuto < 0) return;

			//.. 設定変更
			LsAutoTmp[iAuto].MatchDataKind = (EMatchDataKind)iSel;

			//.. リストビューアイテムの修正
			UpdateLvAuto(iAuto, ColMatchData);
		}
		private void NudDtNumberValueChanged(object sender, EventArgs e) {
			if(IgnoreEvent) return;
			int iAuto = LvAutoSelectedIndex();
			// The number is stored only while the number radio is on. Otherwise the box value is
			// left out of the item.
			if(iAuto < 0 || !RbDtNumber.Checked) return;

			//.. 設定変更
			LsAutoTmp[iAuto].DtNumber = (int)NudDtNumber.Value;

			//.. リストビューアイテムの修正
			UpdateLvAuto(iAuto, ColDesktop);
		}
		private void TbDtNameTextChanged(object sender, EventArgs e) {
			if(IgnoreEvent) return;
			int iAuto = LvAutoSelectedIndex();
			if(iAuto < 0 || !RbDtName.Checked) return;

			//.. 設定変更
			string s = TbDtName.Text;
			// An empty box is stored as null rather than as an empty string.
			LsAutoTmp[iAuto].DtName = s == "" ? null : s;

			//.. リストビューアイテムの修正
			UpdateLvAuto(iAuto, ColDesktop);
		}
		internal void SetBtAutoSound() {
			// The text differs by monitor state. The visible symbol itself is drawn in
			// BtSoundPaint.
			var s = Stgs.SoundMonitor ? " " : "";
			BtAutoSound.Text = BtErrorSound.Text = s;
		}
		private void CmSoundSelectedIndexChanged(object sender, EventArgs e) {
			if(IgnoreEvent || !CmAutoSound.Enabled) return;
			int iSound = ((ComboBox)sender).SelectedIndex;
			// Combo index 0 means no sound, and index n plays sound n-1. For example, index 3
			// plays sound 2. Nothing plays while monitoring is off.
			if(Stgs.SoundMonitor && 0 < iSound) Program.Sound.Play(iSound - 1, false);
		}
		private void BtSoundPaint(object sender, PaintEventArgs e) {
			var s = Stgs.SoundMonitor ? "\uE247" : "\uE246";
			// The same glyph is drawn on both buttons at offset (0, 2), whichever button is being
			// painted.
			e.Graphics.DrawString(s, BtAutoSound.Font, SystemBrushes.ControlText, 0f, 2f);
			e.Graphics.DrawString(s, BtErrorSound.Font, SystemBrushes.ControlText, 0f, 2f);
		}
		private void BtSoundClick(object sender, EventArgs e) {
			Stgs.SoundMonitor = !Stgs.SoundMonitor;
			SetBtAutoSound();
			if(Stgs.SoundMonitor) {
				// When monitoring turns on, the sound selected in the combo paired with the
				// clicked button is played. Index 0 gives -1 and plays nothing.
				int iSound = (sender == BtAutoSound ? CmAutoSound
						: sender == BtErrorSound ? CmErrorSound
						: null
					).SelectedIndex - 1;
				if(0 <= iSound) Program.Sound.Play(iSound, true);
			} else Program.Sound.Stop();
		}
		private void BtOkMouseUp(object sender, MouseEventArgs e) {
			// A middle click applies the values but keeps the dialog open.
			if(e.Button == MouseButtons.Middle) CheckAndApply(false);
		}
		/// <summary>チェックして設定を反映する</summary>
		private void CheckAndApply(bool close) {
			LvAuto.LabelEdit = false;
			LvAuto.LabelEdit = true;

			//NUD における非切捨てを解除
			if(ActiveControl is NumericUpDown nud) {
				SelectNextControl(nud, true, false, false, true);
				nud.Select();
			}

			//値チェック
			for(int i = 0; i < LsAutoTmp.Count; i++) {
				var auto = LsAutoTmp[i];
				auto.IsOn = LvAuto.Items[i].Checked;
				if(auto.IsOn && auto.IsOn && !IsOkOn(LsAutoTmp[i], out string sError)) {
					TcAuto.SelectedTab = TpAuto;
					LvAuto.Select();
					LvAuto.Items[i].Selected = true;
					MsgBoxA.MBox(sError);
					return;
				}
			}

			ApplySettings();
			if(close) {
				DialogResult = DialogResult.OK;
				Close();
				TipA.Hide();
				return;
			}

			//リロード
			var sis = LvAuto.SelectedIndices;
			// The selection is kept only when exactly one row is selected, because Prepare
			// rebuilds the list.
			int iSel = sis.Count == 1 ? sis[0] : -1;
			Prepare(IntPtr.Zero);
			if(iSel != -1) LvAuto.Items[iSel].Selected = true;

			//続けて設定するユーザーへの配慮として、"OK" ボタンに設定を適用した旨ツールチップ表示
			TipA.bUnsetTooltip(BtOk);
			TipA.Hide();
			TipA.onHide = delegate {
				TipA.SetTooltip(BtOk, csTipBtOk);
				TipA.onHide = null;
			};
			TipA.Show(this, csTitle, "値を適用しました。", ToolTipIcon.Info, null, 3000);
		}
		/// <summary>値を設定値変数に反映</summary>
		private void ApplySettings() {
			//ToolTip 用の文字列作成 ⇒ str, 削除に関して str, 追加に関して str
			string sChanged = null;
			// Items are matched to the stored list by Entry. A missing match counts as added, and
			// a match that CAutoItem.Same reports as different counts as changed. Both kinds get
			// the same Modify time, while unchanged items keep theirs.
			string sRemoved = null;
			string sAdded = null;
			int cl = 0;
			// This ref local aliases Stgs.LsAuto, so assigning all below writes the field itself.
			ref var all = ref Stgs.LsAuto;
			var dtApplied = DateTime.Now;
			foreach(var auto in LsAutoTmp) {
				if(auto.IsOn) cl++;
				var entry = auto.Entry;
				var pre = all == null ? null : all.Find(a => a.Entry == entry);
				if(pre == null) { //追加
					AppendName(ref sAdded, auto);
				} else if(!CAutoItem.Same(auto, pre, true)) { //更新
					AppendName(ref sChanged, auto);
				} else continue;
				auto.Modify = dtApplied; //更新日時
			}

			//削除に関して文字列作成
			if(all != null) for(int i = 0; i < all.Count; i++) { var auto = all[i];
				var entry = auto.Entry;
				if(LsAutoTmp.Find(a => a.Entry == entry) == null) AppendName(ref sRemoved, auto);
			}

			//.. 自動リストを更新
			all = LsAutoTmp.Count == 0 ? null : LsAutoTmp;

			//.. モード
			Stgs.ModeAuto = CxModeAuto.Checked;

			//.. 巡回
			var eopBefore = Stgs.ModePatrol; //起動／終了変更判定用
			// In auto mode, patrol is derived from the items through IsModePatrol. Otherwise the
			// patrol radio decides it.
			Stgs.ModePatrol = Stgs.ModeAuto ? IsModePatrol(LsAutoTmp) : RbModePatrol.Checked;
			bool changedStart = Stgs.ModePatrol != eopBefore;

			//.. 時間
			var mc = Stgs.PatrolInterval;
			// An interval change counts toward changedStart only when patrol is selected or
			// duration is checked. Delay and duration changes count only when patrol is not
			// selected.
			if(RbModePatrol.Checked || CxDuration.Checked) changedStart |= (Stgs.PatrolInterval != NudInterval.Value);
			Stgs.PatrolInterval = NudInterval.Value;
			if(!RbModePatrol.Checked) {
				changedStart |=
					Stgs.WinDelay != NudDelay.Value
					|| Stgs.WinDurationOn != CxDuration.Checked
					|| Stgs.WinDuration != NudDuration.Value;
			}
			Stgs.WinDelay = NudDelay.Value;
			Stgs.WinDurationOn = CxDuration.Checked;
			Stgs.WinDuration = NudDuration.Value;
			// The delay is in seconds, so 1.5 becomes an interval of 1500 ms.
			if(stay != null) stay.TmAutoDtDelay.Interval = (int)(Stgs.WinDelay * 1000); //WinDelayTimerInterval（ウィンドウオブジェクトが生成済みなら）

			//.. 対象外
			Stgs.Except = (EExcept)((CxExceptNoTitle.Checked ? 1 : 0) | (CxExceptMinimized.Checked ? 2 : 0) | (CxExceptShort.Checked ? 4 : 0)
				| (CxExceptHidden.Checked ? 8 : 0) | (CxExceptMy.Checked ? 16 : 0) );
			Stgs.ExceptShort = (int)NudExceptShort.Value;

			//.. 通知
			int iSound = CmAutoSound.SelectedIndex - 1;
			// The combo index minus one selects the sound. Index 0 gives -1, which clears bit 4
			// and stores null. Index 2 stores saSound[1] and sets bit 4.
			Stgs.AtAuto = (EAtAuto)((CxAutoTip.Checked ? 1 : 0) | (CxAutoNotify.Checked ? 2 : 0) | (0 <= iSound ? 4 : 0) );
			Stgs.AtAutoSound = 0 <= iSound ? Sound.saSound[iSound] : null;
			iSound = CmErrorSound.SelectedIndex - 1;
			Stgs.AtError = (EAtAuto)((CxErrorTip.Checked ? 1 : 0) | (CxErrorNotify.Checked ? 2 : 0) | (0 <= iSound ? 4 : 0) );
			Stgs.AtErrorSound = 0 <= iSound ? Sound.saSound[iSound] : null;

			//.. 検出済み
			Stgs.RemoveLsDetectItem = CxDetRemove.Checked;
			Stgs.DetectIntervalUnit = (ETimeUnit)CmDetIntervalUnit.SelectedIndex;
			// The box value is multiplied by the unit's factor. RemoveDetectItemProc later reads
			// the result as seconds.
			Stgs.DetectInterval = NudDetInterval.Value * (decimal)TimeMulti(Stgs.DetectIntervalUnit);
			Stgs.DetectKeepUnit = (ETimeUnit)CmDetKeepUnit.SelectedIndex;
			Stgs.DetectKeep = NudDetKeep.Value * (decimal)TimeMulti(Stgs.DetectKeepUnit);

			//.. その他
			Stgs.SaveTabPage = CxSavePage.CheckState == CheckState.Indeterminate ? EAutoSaveTabPage.フォーム設定で保存
				: CxSavePage.CheckState == CheckState.Unchecked ? EAutoSaveTabPage.保存しない
				: EAutoSaveTabPage.終了時;

			//.. ログ
			Stgs.LogLines = (int)NudLogLines.Value;
			var cs = CxLogDisp.CheckState;
			// Checked stores 1, Unchecked stores 0, and Indeterminate stores 3.
			Stgs.LogDisp = (ELogDisp)(cs == CheckState.Checked ? 1 : cs == CheckState.Unchecked ? 0 : 3);

			//更新記録用
			string sLog = string.Format("設定適用 自動オン {0}/{1} 項目。", cl, all == null ? 0 : all.Count);
			if(sRemoved != null) sLog += "削除 " + sRemoved + "。";
			if(sAdded != null) sLog += "追加 " + sAdded + "。";
			if(sChanged != null) sLog += "更新 " + sChanged + "。";
			Log(sLog);

			//開始／停止
			bool changedP = mc != Stgs.PatrolInterval; //巡回間隔が変更されたかどうか
			if(stay != null && stay.TmAutoDt.Enabled) {
				// A start log is written here only when the timer is running and a start-related
				// value changed but the patrol interval did not.
				if(changedStart && !changedP) WriteStartLog();
			}
			StartStop(changedP);
		}
		private void TcAutoSelectedIndexChanged(object sender, EventArgs e) {
			var tp = TcAuto.SelectedTab;
			// Selecting the log tab clears the unread marker and restores the tab's plain title.
			if(tp == TpAuto) UpdateCmAutoItems(false);
			else if(tp == TpLog && LogUnread) { //未読ログあるなら タブページ名を戻す
				TpLog.Text = "記録";
				LogUnread = false;
			}
			SetAutoDesktopText(false);

			//ToolTipText に色使用説明
			bool b = tp == TpAuto || tp == TpOther;
			// Only the selected tab gets the color hint, and only when it is the auto or the other
			// tab. All other tabs get null.
			foreach(TabPage tpTmp in TcAuto.TabPages) tpTmp.ToolTipText = b && tpTmp == tp ? csTipTpColor : null;
		}
		private void CxExceptShortCheckedChanged(object sender, EventArgs e) {
			bool b = CxExceptShort.Checked;
			NudExceptShort.Enabled = b;
			LaExceptUnit.Enabled = b;
		}
		private void BtResetMouseUp(object sender, MouseEventArgs e) {
			if(e.Button == MouseButtons.Middle) Reset(false);
		}
		/// <summary>既定値にリセット</summary>
		private void Reset(bool close) {
			// The same empty test drives the text, the buttons and the default button. With no
			// items anywhere, OK/Cancel is shown with button 2 as default. Otherwise Yes/No/Cancel
			// is shown with button 3 as default.
			string s = (LsAutoTmp.Count == 0 && (Stgs.LsAuto == null || Stgs.LsAuto.Count == 0)) ? 
				"自動の設定をリセットして既定値にします。\r\n\r\nそれまでの値は失われます。"
				: "自動の設定をリセットして既定値にします。\r\n自動の項目もリセットしますか？\r\n\r\n"
					+ "［はい］自動の項目もリセット（全項目削除）する\r\n"
					+ "［いいえ］自動の項目を除きリセットする（未適用は破棄）\r\n"
					+ "［キャンセル］キャンセルする";
			var et = (LsAutoTmp.Count == 0 && (Stgs.LsAuto == null || Stgs.LsAuto.Count == 0)) ? MsgBoxA.MBBtns.OKCancel : MsgBoxA.MBBtns.YesNoCancel;
			var db = (LsAutoTmp.Count == 0 && (Stgs.LsAuto == null || Stgs.LsAuto.Count == 0)) ? MsgBoxA.MBDBtn.Bt2 : MsgBoxA.MBDBtn.Bt3;
			var dr = MsgBoxA.MBox(this, s, et, db);
			// Yes clears the items, No keeps the stored items, and Cancel or closing the box
			// returns with nothing changed.
			if(dr != DialogResult.OK && dr != DialogResult.Yes && dr != DialogResult.No) return;

			//作業静止用
			CStatus.Every = false;
			CStatus.Status = CStatus.EStatus.None;

			var lsAutoOld = Stgs.LsAuto;
			// A fresh settings object replaces Stgs, and Program.oSave is pointed at it so that
			// saving writes the new object.
			Stgs = new CAutoDtStgs { Enabled = true };
			StartStop(false);
			Program.oSave.AutoDtStgs = Stgs; //セーブ用

			//試行状況そのものはリセット
			CStatus.ResetSum();

			//自動も削除を選んでいなかったら自動の項目のみ戻す
			if(dr == DialogResult.No) Stgs.LsAuto = lsAutoOld;

			Log("リセット rtbLog.Clear(), tcAuto.SelectTab(tpAuto)", ELog.Develop);
			// The log box is kept in develop mode, which is why the develop log line is written
			// first.
			if(!Program.develop) RtbLog.Clear();
			s = Stgs.LsAuto == null ? "リセットしました。" : "自動の項目を除いてリセットしました。";
			Log(s);
			if(close) {
				DialogResult = DialogResult.OK;
				Close();
			} else {
				TipA.bUnsetTooltip(BtReset);
				TipA.Hide();
				TipA.onHide = delegate {
					TipA.SetTooltip(BtReset, csTipBtReset);
					TipA.onHide = null;
				};
				TipA.Show(this, csTitle, s, ToolTipIcon.Info, null, 3000);
				Prepare(IntPtr.Zero);
			}

			//ウィンドウサイズ
			Size = new Size(cnWidthDefault, cnHeightDefault);

			//ウィンドウの表示位置を可視範囲内に
			ReviseLocation();

			//リストビューヘッダ位置
			ResetLvAutoColumnWidth();
			ResetLvAutoColumnOrder();

			//表示タブ
			TcAuto.SelectTab(TpAuto);

			//インフォメーション領域を元に
			PnUpper.Height = PnUpperHeightDefault;
			SetEnabled(); //コントロールの Enabled 状態
		}
		private void TabPageClientSizeChanged(object sender, EventArgs e) {
			var tp = (TabPage)sender;
		}
		private void ReviseLocation() { //Location を可視範囲内に調整
			Rectangle rcBounds = Bounds;
			// DWM's extended frame bounds leave out invisible borders. A nonzero HRESULT leaves
			// the position unchanged.
			int hr = Library.NativeMethods.DwmGetWindowAttribute(Handle, NativeMethods.DWMWA.EXTENDED_FRAME_BOUNDS, out NativeMethods.RECT rc, NativeMethods.RECT.SizeOf);
			if(hr != 0) return;
			Util.bAdjustLocation(new Rectangle(rc.Left, rc.Top, rc.Width, rc.Height), Screen.FromControl(this).WorkingArea, out var pt);
			// The adjusted frame position is shifted back by the border offset. With Bounds.Left
			// 100, frame Left 107 and adjusted X 0, Left becomes -7.
			Left = pt.X + rcBounds.Left - rc.Left; //フレーム分を補正
			Top = pt.Y + rcBounds.Top - rc.Top;
		}
		/// <summary>自動項目の有効check個数</summary>
		internal static int AutoCount() { return AutoCount(false); }
		internal static int AutoCount(bool lsAutoOnly) {
			int cuAuto = 0;
			// With lsAutoOnly false, the count is 0 unless the settings are enabled, stay exists
			// and Program.CanVDManager is true. With lsAutoOnly true, only Stgs and the list
			// matter.
			if(Stgs == null || !lsAutoOnly && !(Stgs.Enabled && stay != null && Program.CanVDManager)) return 0;
			var all = Stgs.LsAuto;
			if(all == null) return 0;
			foreach(var auto in all) if(auto.IsOn) cuAuto++;
			return cuAuto;
		}
		/// <summary>自動移動 proc</summary>
		internal static void AutoProc() {
			// A call made while a run is in progress only bumps the busy counters and returns.
			if(AutoProcBusy) {
				CStatus.BusySum++;
				CStatus.BusyTtl++;
				return; //忙閉
			}
			AutoProcBusy = true;
			CStatus.Reset();

			//不要な検出済みを削除
			RemoveDetectItemProc();

			//ツールヒント履歴メッセージを削除
			LsTip.Clear();

			//ウィンドウを列挙して処理
			AtOffCount = 0;
			// EnumWinCB is called once per top-level window and may raise AtOffCount. A nonzero
			// count afterwards triggers StartStop(false).
			NativeMethods.EnumWindows(EnumWinCB, 0);
			if(AtOffCount != 0) StartStop(false);

			//集計してログ出力
			CStatus.SumTotal();
			// The summary is logged when some status was recorded or when CStatus.Every asks for
			// every run.
			if(CStatus.Status != CStatus.EStatus.None || CStatus.Every) CStatus.OutLog(CStatus.EStatus.None, true);

			//履歴が残っていたらツールチップ表示
			if(LsTip.Count != 0) TipA.Show(null, csTitle, string.Join("\n", LsTip), ToolTipIcon.Info);

			AutoProcBusy = false;
		}
		/// <summary>不要な検出済みを削除（AutoProc に準拠。）</summary>
		static void RemoveDetectItemProc() {
			bool logIfZero = false;
			// A new prune is scheduled only when none is pending and DetectInterval seconds have
			// passed. It also needs either more than 256 detected entries or the removal setting
			// to be on. A mode already set elsewhere runs without waiting.
			if(RemoveDetect == ERemoveDetect.None) {
				logIfZero = false;
				if(DateTime.Now - RemoveLsDetectItemLast > TimeSpan.FromSeconds((double)Stgs.DetectInterval)) {
					if((Stgs.LsDetect != null && 256 < Stgs.LsDetect.Count) || Stgs.RemoveLsDetectItem) RemoveDetect = ERemoveDetect.NoWindowOld;
				}
			}
			if(RemoveDetect != ERemoveDetect.None) RemoveLsDetectItem(logIfZero);
		}
		/// <summary>検出済み状況によってリストアイテムを削除</summary>
		static int RemoveLsDetectItem(bool logIfZero) {
			// The time is stamped first, so the interval counts from this attempt even when
			// detects is null.
			RemoveLsDetectItemLast = DateTime.Now;
			var detects = Stgs.LsDetect;
			int cu = 0; //削除項目個数
			if(detects != null) {
				//Removed 削除（常時）
				int cuRm = 0;
				// Loops run backwards so RemoveAt does not shift entries that have not been
				// visited yet. Removed entries are always dropped and are not counted in the
				// returned total.
				for(int i = detects.Count - 1; 0 <= i; i--) if(detects[i].Removed) { detects.RemoveAt(i); cuRm++; }
				if(cuRm != 0 && This != null) This.Log($"LsDetect の Removed を {cuRm} 件削除", ELog.Develop);

				//Removed 以外
				string sLog = null;
				switch(RemoveDetect) {
					case ERemoveDetect.All: //全て
						cu = detects.Count;
						detects.Clear();
						if(logIfZero || cu != 0) {
							if(This != null) sLog = cu == 0 ? "既に全ての検出済みは解除されています。"
								: $"全ての検出済み({cu} 件)を解除しました。";
						}
						break;
					case ERemoveDetect.NoWindow: //対象削除済み
						cuRm = 0;
						// The names are collected only when a form instance exists to log them.
						var lsRemoved = This == null ? null : new List<string>(); //インスタンス未生成ならログもしないので記録しない
						for(int i = detects.Count - 1; 0 <= i; i--) {
							var d = detects[i];
							if(d.NoWindow || !NativeMethods.IsWindow(d.hWnd)) { cuRm++; if(This != null) lsRemoved.Add(DetStr(d, false) ?? ""); detects.RemoveAt(i); }
						}
						cu = cuRm;
						if(logIfZero || cu != 0) {
							if(This != null) sLog = cu == 0 ? "対象削除済みの検出済み項目はありません。"
								: $"対象削除済みの検出済み {cu} 件を削除しました。{string.Join("、", lsRemoved)}";
						}
						break;
					case ERemoveDetect.NoWindowOld: //対象削除済みで保持期間を過ぎたもの
						cuRm = 0;
						lsRemoved = This == null ? null : new List<string>();
						var dtNow = DateTime.Now;
						var ts = TimeSpan.FromSeconds((double)Stgs.DetectKeep);
						for(int i = detects.Count - 1; 0 <= i; i--) {
							var d = detects[i];
							// The first pass that finds the window gone stamps the current time.
							// The entry is then dropped once now reaches that time plus
							// DetectKeep. With a keep of 600 s and a stamp at time T, removal
							// happens on the first pass at or after T+600 s.
							if(!d.NoWindow) { //対象削除 日時未設定ならいま
								if(NativeMethods.IsWindow(d.hWnd)) continue;
								d.NoWindow = true;
								d.NoWindowDate = dtNow;
							}
							if(dtNow < (d.NoWindowDate + ts)) continue;
							cuRm++;
							if(This != null) lsRemoved.Add(DetStr(d, false) ?? "");
							detects.RemoveAt(i);
						}
						cu = cuRm;
						if(logIfZero || cu != 0) {
							if(This != null) sLog = cu == 0 ? "古い対象削除済みの検出済み項目はありません。"
								: $"古い対象削除済みの検出済み {cu} 項目を削除しました。{string.Join("、", lsRemoved)}";
						}
						break;
				}
				if(sLog != null && This != null) This.Log(sLog);
			}
			// The mode is reset to None after every call, so each requested prune runs once.
			RemoveDetect = ERemoveDetect.None;
			return cu;
		}
	}
}
