/*
 * Maps keyboard input on the desktop panel to commands, and builds and loads the panel itself.
 * Key-down records the key and the time, and key-up runs DoKeyCommand only for a matching recent
 * press. The preview handler calls DoKeyCommand in test mode so that bound keys are delivered as
 * input keys. DoKeyCommand first handles the digit bindings that switch desktops or apply
 * my-desktop slots, then looks the full key up in the saved command table, whose index is the
 * EKeyCmd value, and filters the result through IsKeyCmdFeature. The constructor publishes this
 * instance through shared static references and loads settings before Load hooks up the process
 * and window setup.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;
using Library;
using Microsoft.Win32;

namespace PlainDesktop
{
	internal partial class DesktopPanel : Form
	{
		//ショートカット・キー入力：小文字で試験しても、大文字で返ってくる
		private readonly Keys[] NumberKeys = new Keys[] {Keys.D0, Keys.D1, Keys.D2, Keys.D3, Keys.D4,
															Keys.D5, Keys.D6, Keys.D7, Keys.D8, Keys.D9 };

		/// <summary>
		/// Returns whether key is a bound, available command; with test true it only checks,
		/// otherwise it also runs the command. Table items 0 and 1 are the digit bindings: only
		/// their modifier bits are compared, and the pressed key code is looked up in NumberKeys,
		/// whose index is the digit.
		/// </summary>
		private bool DoKeyCommand(Keys key, bool test)
		{
			CKeyCmdItem[] kis = oSave.KeyCommand.Items;
			bool all = oSave.KeyCmdAll;

			Keys modifiers = key & Keys.Modifiers;
			CKeyCmdItem keyDt = kis[0];
			CKeyCmdItem keyEnd = kis[1];
			// KeyCmdAll makes every entry count as enabled, whatever its own Enabled flag says.
			bool cmdDtKey = (all || keyDt.Enabled) && (keyDt.Key & (int)Keys.Modifiers) == (int)modifiers;
			bool cmdEndKey = (all || keyEnd.Enabled) && (keyEnd.Key & (int)Keys.Modifiers) == (int)modifiers;
			if (cmdDtKey | cmdEndKey)
			{
				Keys numKey = key & Keys.KeyCode;
				int numkey = Array.FindIndex(NumberKeys, k => k == numKey);
				// In test mode a digit with matching modifiers counts as a command even if the
				// target does not exist, because the range checks come only below.
				if (test && numkey != -1)
					return true;
				if (numkey != -1)
				{
					int result;
					// When both digit bindings use the same modifiers, desktop switching takes
					// precedence over applying a my-desktop slot.
					if (cmdDtKey)
					{
						// Digit 0 means the last desktop and other digits are one-based: with 5
						// desktops, 0 gives index 4 and 3 gives index 2. The current desktop's
						// digit, or one beyond the count, returns false, so key-up can show the
						// no-command notice.
						result = (numkey == 0 ? Program.DesktopCount : numkey) - 1;
						if (result == Program.CurrentDesktopIndex || result >= Program.DesktopCount)
							return false;
						return numkey == 0 ? Program.VDManagerInternal.SwitchDesktopTh(VirtualDesktop.ESwitchDt.Last)
										: Program.VDManagerInternal.SwitchDesktopTh(VirtualDesktop.ESwitchDt.Number, numkey - 1);
					}
					else
					{
						// Same mapping over the my-desktop slots, with 0 meaning the last slot;
						// the chosen slot is then applied in settings mode.
						result = numkey == 0 ? MyDtItem.Dts.Length - 1 : numkey - 1;
						if (result >= MyDtItem.Dts.Length)
							return false;
						return MyDtApplyDtStgsMode(result);
					}
				}
			}

			// Non-digit keys, and digits without a matching binding, fall through to an exact
			// match of key plus modifiers against the whole table. The found index is cast to
			// EKeyCmd, so the table order must follow the enum.
			int idx;
			int nkey = (int)key;
			idx = Array.FindIndex(kis, item => item.Key == nkey && ((item.Enabled) | all));
			if (idx == -1 || ! IsKeyCmdFeature((EKeyCmd)idx))
				return false;
			// Test mode stops here, so preview checks never cause side effects.
			if (test)
				return true;

			//文字列応答
			string rs = null;
			int i;
			object o = null;
			// Most cases act directly; the cases that set cmd are forwarded to Program.DoCommand
			// after the switch, with o as the argument.
			EKeyCmd eCmd = (EKeyCmd)idx;
			ECmd cmd = ECmd.None;
			switch (eCmd)
			{
			case EKeyCmd.TaskView:
				Program.TaskView();
				break;

			case EKeyCmd.ApplyMyDt:
				ApplyMyDesktopCurrent(MyDtItem, false);
				break;
			case EKeyCmd.RegistMyDt:
				// A failed registration returns false and leaves the saved bank untouched; on
				// success the current bank slot is replaced and the button and menu are refreshed.
				if (! RegistMyDesktop(ref MyDtItem, true, null))
					return false;
				oSave.MyDesktop.Items[oSave.MyDesktop.Bank] = MyDtItem;
				BtMyDesktop.Enabled = IsRegistedMyDtItem();
				SetMenuMyDesktop();
				rs = "現在構成をマイ・デスクトップに\r\n登録しました。";
				if (oSave.MyDesktop.BankSize > 1)
					rs += "（" + MyDtName() + "）";
				ShowInfoTipPanel(rs);
				break;
			case EKeyCmd.SwMyDtBank:
				if (oSave.MyDesktop.BankSize > 1)
				{
					// The bank advances cyclically: with a size of 3, bank 2 goes to 0. A
					// single-bank setup does nothing.
					oSave.MyDesktop.Bank = (oSave.MyDesktop.Bank + 1) % oSave.MyDesktop.BankSize;
					SetMenuMyDesktop();
					ShowInfoTipPanel("使用するマイ・デスクトップのバンクを\r\n" + MyDtName() + " にしました。");
				}
				break;
			case EKeyCmd.AutoDtStgs:
				cmd = ECmd.AutoStgs;
				break;

			case EKeyCmd.CreateDt:
				Program.VDManagerInternal.CreateDesktopTh(true);
				break;
			case EKeyCmd.RemoveDt:
				Program.VDManagerInternal.RemoveDesktopTh(-1);
				break;
			case EKeyCmd.RemoveDtAsk:
				// The GUID is captured before the dialog and checked again after it, so the
				// deletion targets the desktop that was current when the user was asked, and is
				// skipped if that desktop no longer exists.
				Guid current = Program.CurrentDesktopGuid;
				rs = "デスクトップ " + DesktopName(Program.CurrentDesktopIndex) + " を削除します。";
				if (MsgBoxA.MBox(this, rs, MsgBoxA.MBBtns.OKCancel) == DialogResult.OK
					 && Array.Exists(Program.DesktopGuids, g => g == current))
				{
					Program.VDManagerInternal.RemoveDesktopTh(current);
				}
				break;
			case EKeyCmd.RemoveAllDt:
				Program.VDManagerInternal.RemoveDesktopAllTh(-2);
				break;
			case EKeyCmd.RemoveAllDtAsk:
				rs = "全デスクトップを削除します。";
				if (MsgBoxA.MBox(this, rs, MsgBoxA.MBBtns.OKCancel) == DialogResult.OK)
					Program.VDManagerInternal.RemoveDesktopAllTh(-2);
				break;

			case EKeyCmd.SwitchKeep:
				bKeep = ! bKeep;
				SetKeep();
				ShowInfoTipPanel("「表示したままにする」を" + (bKeep ? "設定" : "解除") + "しました。");
				break;
			case EKeyCmd.Minimize:
				DoCommandPanel(EPanelState.Minimize);
				break;
			case EKeyCmd.Close:
				Close();
				break;

			case EKeyCmd.SwPinWindow:
			case EKeyCmd.SwPinApp:
				// On failure the returned text is shown in a message box, prefixed with the key's
				// name; on success it is shown as a tip.
				if (! (eCmd == EKeyCmd.SwPinApp ? Program.PinApplication(true, null, out rs) : Program.PinWindow(true, null, out rs)))
					MsgBoxA.MBox(this, "キー " + saKeyCmd[(int)eCmd] + "\r\n" + rs);
				else
					TipA.Show(null, null, rs, ToolTipIcon.Info, null);
				break;
			case EKeyCmd.SwDtWinApp:
				if (! CSwDtWinApp.SwDtWinApp(true, false, out rs))
					MsgBoxA.MBox(this, "キー " + saKeyCmd[(int)eCmd] + "\r\n" + rs);
				break;

			case EKeyCmd.SwitchIcon:
				DtIcon.ShowHide(DesktopIcon.EIcon.Toggle);
				break;
			case EKeyCmd.SwHideDtIcon:
				SwitchHideSelected(DtIcon.GetNameAndPositionAll());
				break;
			case EKeyCmd.TateDtIcon:
			case EKeyCmd.YokoDtIcon:
			case EKeyCmd.NanameDtIcon:
			case EKeyCmd.TateDtIconD:
			case EKeyCmd.YokoDtIconD:
			case EKeyCmd.NanameDtIconD:
			case EKeyCmd.TateDtIconG:
			case EKeyCmd.YokoDtIconG:
			case EKeyCmd.NanameDtIconG:
			case EKeyCmd.TateDtIconJ:
			case EKeyCmd.YokoDtIconJ:
				EDtIconLineup ecIcon;
				switch (eCmd)
				{
				case EKeyCmd.TateDtIcon:
				case EKeyCmd.TateDtIconD:
				case EKeyCmd.TateDtIconG:
				case EKeyCmd.TateDtIconJ:
					ecIcon = EDtIconLineup.Tate;
					break;
				case EKeyCmd.YokoDtIcon:
				case EKeyCmd.YokoDtIconD:
				case EKeyCmd.YokoDtIconG:
				case EKeyCmd.YokoDtIconJ:
					ecIcon = EDtIconLineup.Yoko;
					break;
				default:
					ecIcon = EDtIconLineup.SameName;
					break;
				}
				// The option is chosen by comparing against the last member of each group, so the
				// plain, D, G and J groups must be consecutive in EKeyCmd. For example,
				// YokoDtIconG is past NanameDtIconD but not past NanameDtIconG, which gives GtT.
				var opt = eCmd <= EKeyCmd.NanameDtIcon ? EDtIconLineupOpt.Default
					: eCmd <= EKeyCmd.NanameDtIconD ? EDtIconLineupOpt.DefGtTD
						: eCmd <= EKeyCmd.NanameDtIconG ? EDtIconLineupOpt.GtT
							: EDtIconLineupOpt.JpSort;
				LineupDesktopIcon(ecIcon, opt);
				break;
			case EKeyCmd.LeftDtIcon:
			case EKeyCmd.RightDtIcon:
			case EKeyCmd.UpDtIcon:
			case EKeyCmd.DownDtIcon:
			case EKeyCmd.LeftDtIcon1:
			case EKeyCmd.RightDtIcon1:
			case EKeyCmd.UpDtIcon1:
			case EKeyCmd.DownDtIcon1:
				if (DtIcon.Count == 0)
				{
					MsgBoxA.MBox(this, saKeyCmd[(int)eCmd] + "\r\nデスクトップ・アイコンが 1 つもありません。");
				}
				else
				{
					EDtIconMove ecIconM;
					switch (eCmd)
					{
					case EKeyCmd.LeftDtIcon:
					case EKeyCmd.LeftDtIcon1:
						ecIconM = EDtIconMove.Left;
						break;
					case EKeyCmd.RightDtIcon:
					case EKeyCmd.RightDtIcon1:
						ecIconM = EDtIconMove.Right;
						break;
					case EKeyCmd.UpDtIcon:
					case EKeyCmd.UpDtIcon1:
						ecIconM = EDtIconMove.Up;
						break;
					case EKeyCmd.DownDtIcon:
					case EKeyCmd.DownDtIcon1:
						ecIconM = EDtIconMove.Down;
						break;
					default:
						ecIconM = EDtIconMove.SameName;
						break;
					}
					var pitch = DtIcon.ImageSize(out bool large);
					// The variants ending in 1 form one contiguous range and move icons by one
					// unit instead of by the icon image size.
					pitch = (int)eCmd >= (int)EKeyCmd.LeftDtIcon1 && (int)eCmd <= (int)EKeyCmd.DownDtIcon1 ? 1 : pitch;
					MoveDtIcon(ecIconM, pitch, large);
				}
				break;
			case EKeyCmd.FitNearDtIcon:
			case EKeyCmd.FitLeftDtIcon:
			case EKeyCmd.FitRightDtIcon:
			case EKeyCmd.FitUpDtIcon:
			case EKeyCmd.FitDownDtIcon:
			case EKeyCmd.FitNearDtIconL:
			case EKeyCmd.FitLeftDtIconL:
			case EKeyCmd.FitRightDtIconL:
			case EKeyCmd.FitUpDtIconL:
			case EKeyCmd.FitDownDtIconL:
				if (DtIcon.Count == 0)
				{
					MsgBoxA.MBox(this, saKeyCmd[(int)eCmd] + "\r\nデスクトップ・アイコンが 1 つもありません。");
				}
				else
				{
					bool green = (int)eCmd >= (int)EKeyCmd.FitNearDtIconL;
					// i is the offset within a group of five and matches the order of ecFit. For
					// example, FitUpDtIconL gives green true and i 3, which is Up.
					i = (int)eCmd - (green ? (int)EKeyCmd.FitNearDtIconL : (int)EKeyCmd.FitNearDtIcon);
					EDtIconFitGrid[] ecFit = new EDtIconFitGrid[] { EDtIconFitGrid.Near, EDtIconFitGrid.Left,
							EDtIconFitGrid.Right, EDtIconFitGrid.Up, EDtIconFitGrid.Down };
					FitGridDesktopIcon(ecFit[i], green);
				}
				break;
			case EKeyCmd.BackDtIconLup:
				BackDtIconLineupAndTip();
				break;
			case EKeyCmd.BackIconSaved:
				CDesktop dt = GetDesktop(Program.CurrentDesktopIndex);
				if (dt != null)
				{
					ApplyDesktopIcon(dt, true, IsBitDtIconShowChange(EIconShPrc.BackApply));
					ShowInfoTipPanel("デスクトップ・アイコンを\r\n記憶に戻しました。");
				}
				break;
			case EKeyCmd.SaveDtIcon:
			case EKeyCmd.ShowIconSaved:
				// In settings mode the target is the selected my-desktop slot. Otherwise it is the
				// stored entry for the live desktop, which is created and added if absent; i is
				// passed on as the matching index.
				if (oSave.DtStgsMode)
				{
					i = MyDtItem.CurrentIndex;
					dt = MyDtItem.Dts[i];
				}
				else
				{
					i = Program.CurrentDesktopIndex;
					dt = GetDesktop(i);
					if (dt == null)
						dt = NewDesktopAndAddLo(Program.CurrentDesktopGuid);
				}
				if (eCmd == EKeyCmd.SaveDtIcon)
					SaveDesktopIconAndInfo(dt, i);
				else if (eCmd == EKeyCmd.ShowIconSaved)
					ShowSavedDesktopIcon(dt, i);
				break;
			case EKeyCmd.SwIconEachDt:
				SetIconEachDt(! oSave.DtIcon.EachDt, true);
				rs = "デスクトップ毎のアイコンを\r\n" + (oSave.DtIcon.EachDt ? "設定" : "解除") + "しました。";
				ShowInfoTipPanel(rs);
				break;

			case EKeyCmd.ImageFolder:
				if (oSave.LastImage != null)
					OpenFileDir(oSave.LastImage.File);
				break;
			case EKeyCmd.SwitchBtBack:
				// Cycles Image, Color, Transparent and back to Image, but only while buttons are
				// shown.
				if (oSave.ShowButton)
					SetDtBtBack(oSave.DtBtBack == EDtBtBack.Image ? EDtBtBack.Color :
									oSave.DtBtBack == EDtBtBack.Color ? EDtBtBack.Transparent : EDtBtBack.Image);
				break;
			case EKeyCmd.SwShowBtName:
				SwitchBtNameShow();
				break;
			case EKeyCmd.SwBtNameAlign:
				// Steps to the next ContentAlignment in enum value order and wraps to the first
				// after the last; an alignment not found is reported only in development builds.
				var ca = (ContentAlignment[])Enum.GetValues(typeof(ContentAlignment));
				i = Array.FindIndex(ca, v => v == BtConfig.TextAlignment);
				if (i == -1)
				{
					if (Program.develop)
						MsgBoxA.MBox(this, "DoKeyCommand(): BtConfig.TextAlignment = -1");
				}
				else
				{
					if (++i >= ca.Length)
						i = 0;
					SetTextAlignment(ca[i]);
					UpdateDesktopPanel();
					SetToolStripItem(tsmiAlignTopLeft);
				}
				break;
			case EKeyCmd.SwShowButton:
				SwitchShowButton();
				break;
			case EKeyCmd.SwShowToolbar:
				EShowTbar ch = oSave.ShowToolbar == EShowTbar.False ? EShowTbar.True : EShowTbar.False;
				SetShowToolbar(ch);
				break;
			case EKeyCmd.ResetToolbar:
				ResetToolbarAndButton();
				break;

			case EKeyCmd.SwShowInTaskbar:
				ShowInTaskbar = ! ShowInTaskbar;
				SetKeep();
				break;
			case EKeyCmd.SwTakbarText:
				// The taskbar text mode cycles 1 through 6: 6 becomes 7, which then becomes 1, and
				// 0 becomes 1.
				oSave.Taskbar = (ETaskbar)(int)oSave.Taskbar + 1;
				if ((int)oSave.Taskbar > 6)
					oSave.Taskbar -= 6;
				SetTaskbarText();
				SetToolStripItem(tsmiBarNameNumTotal);
				break;

			case EKeyCmd.SwitchAdjust:
				Program.oSave.Adjust = ! Program.oSave.Adjust;
				ShowInfoTipPanel("詳細調整を" + (Program.oSave.Adjust ? '有' : '無') + "効に\r\nしました。");
				break;
			case EKeyCmd.SwitchTipDetail:
				Program.SwitchShowTipDetail();
				ShowInfoTipPanel("詳細表示を" + (Program.oSave.ShowTipDetail ? '有' : '無') + "効に\r\nしました。");
				break;
			case EKeyCmd.ShowKeyCmdList:
				ShowKeyCmdList(LocPanelTip());
				break;
			case EKeyCmd.SwitchTransparent:
				SetBackColorTransparent(! oSave.Transparent, true);
				break;
			case EKeyCmd.SwitchKeyCmdAll:
				oSave.KeyCmdAll = ! oSave.KeyCmdAll;
				SetTipKeyCmd();
				ShowInfoTipPanel("全キー操作を" + (oSave.KeyCmdAll ? '有' : '無') + "効に\r\nしました。");
				break;
			case EKeyCmd.SwPanelMode:
				SwitchSwDtStgsMode();
				break;
			case EKeyCmd.SwitchHotkey:
				if (Stay.oSave != null)
				{
					if (FmHotKeyMouse.This != null && FmHotKeyMouse.This.Visible)
					{
						rs = "ホットキー・マウス操作編集中です。\r\n切り替えできません。";
					}
					else if (Stay.HotKeyCount() == 0)
					{
						rs = "ホットキーは登録されていません。";
					}
					else
					{
						// The flag is read before switching and holds the disabled state, so true
						// here means the switch enables hotkeys and the tip says so. If
						// SwitchHotkey fails, break skips the tip.
						bool ckChanged = Stay.oSave.DisableHotKey;
						if (! Stay.SwitchHotkey(ckChanged))
							break;
						rs = "ホットキーを" + (ckChanged ? '有' : '無') + "効にしました。";
						SetTipKeyCmd();
					}
					ShowInfoTipPanel(rs);
				}
				break;
			case EKeyCmd.SwitchMouse:
				if (Stay.oSave != null)
				{
					if (FmHotKeyMouse.This != null && FmHotKeyMouse.This.Visible)
					{
						rs = "ホットキー・マウス操作編集中です。\r\n切り替えできません。";
					}
					else if (Stay.MouseCount() == 0)
					{
						rs = "マウス操作は登録されていません。";
					}
					else
					{
						// Same scheme as the hotkey case, applied to mouse operations.
						bool ckChanged = Stay.oSave.DisableMouse;
						if (! Stay.SwitchMouse(ckChanged))
							break;
						rs = "マウス操作を" + (ckChanged ? '有' : '無') + "効にしました。";
						SetTipKeyCmd();
					}
					ShowInfoTipPanel(rs);
				}
				break;
			case EKeyCmd.ResetHotkeyMouse:
				Stay.stay?.ResetHotkeyAndMouse();
				break;
			case EKeyCmd.SwitchTooltip:
				rs = "ツールチップを" + (! Program.oSave.Tooltip.Enabled ? '有' : '無') + "効に\r\nしました。";
				ShowInfoTipPanel(rs);
				Program.oSave.Tooltip.Enabled = ! Program.oSave.Tooltip.Enabled;
				ShowInfoTipPanel(rs);
				break;

			case EKeyCmd.SwitchPlain:
				cmd = ECmd.PlainDt;
				o = Program.DefaultPlainDtPara();
				break;
			case EKeyCmd.SwColorImage:
				SwitchSimpleColorImage();
				break;
			case EKeyCmd.InputColor:
				cmd = ECmd.InputColor;
				break;
			case EKeyCmd.SelectColor:
				cmd = ECmd.SelectColor;
				break;
			case EKeyCmd.SelectImage:
				cmd = ECmd.SelectImage;
				break;
			case EKeyCmd.KeyCode:
				cmd = ECmd.KeyCode;
				break;
			case EKeyCmd.ShowArgs:
				if (Program.develop)
				{
					TipA.HideAndCancel();
					if (rs != null)
					{
						rs += "\r\n\r\n" + "引数を表示します。";
						if (MsgBoxA.MBox(this, rs, MsgBoxA.MBBtns.YesNo) != DialogResult.Yes)
							break;
					}
				}
				cmd = ECmd.ShowArgs;
				break;
			case EKeyCmd.Help:
				if (! Program.ShowHelpB(null, LocPanelTip(), out rs))
					MsgBoxA.MBox(this, "キー " + saKeyCmd[(int)eCmd] + "\r\n" + rs);
				break;
			case EKeyCmd.Version:
				cmd = ECmd.AboutThis;
				break;
			case EKeyCmd.Restart:
				DtPanel.Restart();
				break;
			case EKeyCmd.Exit:
				ExitAppli();
				break;
			default:
				if (Program.develop)
					MsgBoxA.MBox(this, $"DEV DoKeyCommand(): {eCmd} キー {saKeyCmd[(int)eCmd]} 未作成");
				return false;
			}
			// Only SwitchPlain sets o; the other forwarded commands pass null.
			if (cmd != ECmd.None)
				Program.DoCommand(cmd, o);

			// Reaching this point returns true even when a dialog was cancelled or nothing
			// changed, so no no-command notice is shown for these keys.
			return true;
		}

		/// <summary>
		/// Runs before KeyDown. Setting IsInputKey for bound keys makes WinForms deliver keys such
		/// as the arrows or Tab to the key events instead of using them for focus navigation, and
		/// the context-menu check leaves menu navigation keys alone. When key commands are off,
		/// only F1 is handled here: it opens help and shows any failure text.
		/// </summary>
		private void ControlPreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
		{
			Keys key = e.KeyData;
			if (oSave.KeyCommand.Enabled)
			{
				if (! Program.IsContextMenuOpen)
					e.IsInputKey = DoKeyCommand(key, true);
			}
			else if (key == Keys.F1 && ! Program.ShowHelpB(null, LocPanelTip(), out string text))
			{
				MsgBoxA.MBox(text);
			}
		}

		/// <summary>
		/// Records the pressed key combination and the time for the check at key-up.
		/// </summary>
		private void DesktopPanelKeyDown(object sender, KeyEventArgs e)
		{
			dtKeyDown = DateTime.Now;
			keyDwon = e.KeyData;
		}
		private void DesktopPanelKeyUp(object sender, KeyEventArgs e)
		{
			Keys key = e.KeyData;
			// A key-up runs a command only if it matches the last key-down seen by this form, no
			// context menu is open and the press began within 10 seconds. Otherwise the record is
			// cleared and nothing else happens.
			if (key != keyDwon || Program.IsContextMenuOpen || (DateTime.Now - dtKeyDown).TotalSeconds > 10)
			{
				keyDwon = Keys.None;
				return;
			}

			bool cmd = false;
			if (oSave.KeyCommand.Enabled)
				cmd = DoKeyCommand(key, false);
			// When no command ran, the ShowNoKeyCmd setting picks no notice, a tooltip at the
			// panel location, or a message box; the text names the key and says whether it is
			// unbound or key commands are off.
			if (! cmd)
			{
				if (oSave.KeyCommand.ShowNoKeyCmd == EShowNoKeyCmd.No)
					return;

				FmKeyCode.sKeyText(key & Keys.Modifiers, e.KeyCode, out string text);
				string rs = (oSave.KeyCommand.Enabled ? "入力したキーは無効または未設定です。" : "キー操作は無効に設定されています。") + "キー: " + text;
				switch (oSave.KeyCommand.ShowNoKeyCmd)
				{
				case EShowNoKeyCmd.ToolTip:
					TipA.Show(this, "キー操作", rs, ToolTipIcon.Warning, Location);
					break;
				case EShowNoKeyCmd.MessageBox:
					MsgBoxA.MBox(this, rs, Program.myName + " キー操作");
					break;
				}
			}
			// Keys that ran a command and keys that produced a notice are both marked handled and
			// suppressed.
			keyDwon = Keys.None;
			e.Handled = true;
			e.SuppressKeyPress = true;
		}

		private ToolStripTextBox tstbHidePosFixed = new ToolStripTextBox();
		private int nCurDtIndexPrev = -1;
		private int nWidthMaxPrev = -1;

		/// <summary>
		/// Handles clicks on the key-command tooltip menu. Every recognized item except tsmiKeyCmd
		/// ends by refreshing the tip through SetTipKeyCmd.
		/// </summary>
		internal void ctmTtItemClicked(ToolStripItemClickedEventArgs e)
		{
			var item = e.ClickedItem;
			if (item == tsmiKeyCmd)
			{
				return;
			}
			else if (item == TsmiWithOffHkMs)
			{
				// The ref local flips the saved setting in place. When the resident part exists,
				// its hotkey list is set to null and its panel tip is refreshed.
				ref bool bl = ref oSave.WithOffHkMsList;
				bl = ! bl;
				if (Stay.stay != null)
				{
					Stay.hotKeyList = null;
					Stay.DtPanel.SetTipKeyCmd();
				}
				TsmiWithOffHkMs.Checked = bl;
			}
			else if (item == TsmiHotKeyMouse)
			{
				Program.DoCommand(ECmd.HotkeyMouse);
			}
			else if (item == tsmiHotKey)
			{
				// Switching is refused while the hotkey and mouse editor is visible, as in
				// DoKeyCommand.
				if (FmHotKeyMouse.This != null && FmHotKeyMouse.This.Visible)
					return;
				// Menu check shows the enabled state, so its inverse is passed, as for the mouse item.
				Stay.SwitchHotkey(! tsmiHotKey.Checked);
			}
			else if (item == tsmiMouse)
			{
				if (FmHotKeyMouse.This != null && FmHotKeyMouse.This.Visible)
					return;
				Stay.SwitchMouse(! tsmiMouse.Checked);
			}
			else
			{
				if (Program.develop)
					MsgBoxA.MBox("ctmTtItemClicked(): 未作成");
				return;
			}
			SetTipKeyCmd();
		}

		/// <summary>
		/// A command is available unless it belongs to a restricted group whose condition fails.
		/// The KeyCmdGt10s group needs an OsVersion of at least 100, the icon and my-desktop groups
		/// need their feature flags, and the auto group needs auto settings to be enabled when they
		/// exist. For example, with FeatureDtIcon off, every member of KeyCmdFeatureIcon is
		/// rejected.
		/// </summary>
		private bool IsKeyCmdFeature(EKeyCmd eCmd)
		{
			return (Program.OsVersion >= 100 || ! Array.Exists(KeyCmdGt10s, k => k == eCmd)) &&
					(oSave.FeatureDtIcon || ! Array.Exists(KeyCmdFeatureIcon, k => k == eCmd)) &&
					(oSave.FeatureMyDt || ! Array.Exists(KeyCmdFutureMyDt, k => k == eCmd)) &&
					(Program.oSave.AutoDtStgs == null || Program.oSave.AutoDtStgs.Enabled ||
					! Array.Exists(KeyCmdFutureAutoDt, k => k == eCmd));
		}

		/// <summary>
		/// Publishes this instance through the DtPanel fields of Program, Stay and ImageDialog
		/// first. A DesktopIcon is created only if none exists; otherwise GetDesktopProcMemIf is
		/// called on the existing one.
		/// </summary>
		internal DesktopPanel()
		{
			InitializeComponent();
			DtPanel = this;
			Program.DtPanel = this;
			Stay.DtPanel = this;
			ImageDialog.DtPanel = this;
			DpiScale = Program.DpiScale;
			if (DtIcon == null)
				new DesktopIcon(false, new DesktopIcon.DlgShell(SetMenuDtIconSize));
			else
				DtIcon.GetDesktopProcMemIf();
			loDispose = Program.loDispose;
			tsmiKeyCmdIndex = tsmiAdjust.DropDownItems.IndexOf(tsmiKeyCmd);
			fontCollection = new InstalledFontCollection();
			loDispose.Add(fontCollection);

			// keyCmdSave starts as all true, and keyCmdDefault is true only for the commands in
			// CKeyCommand.Default; both are sized to the default name table.
			KeyCmdLength = saKeyCmdDefault.Length;
			keyCmdSave = new bool[KeyCmdLength];
			for (int n = 0; n < KeyCmdLength; n++)
				keyCmdSave[n] = true;
			keyCmdDefault = new bool[KeyCmdLength];
			foreach (EKeyCmd kc in CKeyCommand.Default)
				keyCmdDefault[(int)kc] = true;

			// The font list puts a default entry first, then the installed family names, skipping
			// empty names.
			List<string> names = new List<string>();
			names.Add("既定(" + Program.FontDefault.FontFamily.Name + ")");
			foreach (FontFamily family in fontCollection.Families)
			{
				if (family.Name != "")
					names.Add(family.Name);
			}
			fonts = names.ToArray();

			TipA = Program.TipA;
			// If settings initialization was cancelled, the resident part is closed and the
			// constructor returns, leaving the rest of the setup undone.
			InitDataAndSettings();
			if (InitStgsOrCancel == DialogResult.Cancel)
			{
				Stay.stay?.Close();
				return;
			}
			// Session-end handling is subscribed here only when no resident Stay instance exists.
			if (Stay.stay == null)
				SystemEvents.SessionEnding += SystemEventsSessionEnding;

			ButtonA.ClickFocus = oSave.BtFocusClick;
			InitToolbarAndButtons();
			tmView.Interval = oSave.GetDesktopViewDelay;
			tmHidePanel.Interval = oSave.HideDelay;
			SetBtSizeMinAndMargin();
			PrepareColorToImage();
			Program.loMenuAddAndSet(new ContextMenuStrip[] { cmsPanel, cmsButton, cmsBtMyDt, cmsBtAutoDt, cmsBtKeep });
			SetToolStripItem(null);
			SetTooltip();
			if (oSave.ReadImagePanelStart)
				Program.ReadImageFileAll();
			WatchWallpaperAndDtIcon(true);
			SystemEvents.DisplaySettingsChanged += SystemEventsDisplaySettingsChanged;

			currentDtPrev = Program.CurrentDesktopGuid;
			// Without the virtual-desktop manager the panel is forced into settings mode; with it,
			// a mode given at startup overrides the saved one.
			if (Program.CanVDManager)
			{
				if (Program.PanelSwStgsMode.HasValue)
					oSave.DtStgsMode = Program.PanelSwStgsMode.Value;
			}
			else
			{
				oSave.DtStgsMode = true;
			}
			showTbar = CurrentShowTbar();
			SetDtStgsMode();
			SetIconEachDt(oSave.DtIcon.EachDt, false);
			// At start, either the stored icons and view are applied, or, when automatic view is
			// on, the view is only re-evaluated.
			if (oSave.ApplyViewPanelStartIf)
				ApplyDesktopIconAndViewIf();
			else if (oSave.SetViewAuto)
				DesktopViewChanged();

			tsmiAutoOnOff.DropDownItemClicked += AutoDesktop.TsmiAutoOnOffDropDownItemClicked;
			tsmiAutoClear.DropDownItemClicked += AutoDesktop.TsmiAutoClearDropDownItemClicked;
		}

		private void DesktopPanel_Load(object sender, EventArgs e)
		{
			// SynchronizingObject makes Exited run on this form's thread, and the handler is
			// attached before EnableRaisingEvents is set.
			CDt.Proc.Exited += DtProcExited;
			CDt.Proc.SynchronizingObject = this;
			CDt.Proc.EnableRaisingEvents = true;
			SetSize();
			SetTaskbarText();
			// The pin timer runs only when the virtual-desktop manager is available and the panel
			// has a taskbar button.
			if (Program.CanVDManager && ShowInTaskbar)
				tmPin.Start();
			Program.SetForDpiScaling(cmsPanel.Items);
			Program.SetForDpiScaling(cmsButton.Items);
			if (oSave.TopMost)
				SetTopMost(true);
			Util.SetUSERDATA(Handle, 33333);
		}

		internal static string DefaultDesktopHeader
		{
			// Uses the user-set header for nameless desktops and falls back to the default when it
			// is null.
			get { return oSave.DtNameless ?? oSave.DtNamelessDefault; }
		}

		protected override CreateParams CreateParams
		{
			get
			{
				// Adds to the base Form parameters rather than replacing them, so the standard
				// Form styles stay in place.
				CreateParams cp = base.CreateParams;
				cp.Style |= 0x20000;	// WS_MINIMIZEBOX
				cp.ClassStyle |= 0x8;	// CS_DBLCLKS
				return cp;
			}
		}
	}
}
