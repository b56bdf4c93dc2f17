/*
 * Runs a hidden, zero-size tool window behind the tray icon that owns the global hot keys, the
 * low-level mouse hook, the context menu and the timers. Hot keys and mouse events are matched
 * against the lists in oSave and sent to Program.DoCommand as commands, and a command that reports
 * failure closes the form. oSave must be filled, normally by InitDataAndSettings, before StayLoad
 * runs, because StayLoad reads it directly. StayLoad registers the hooks and StayFormClosing
 * removes them. The static stay field points at the live instance so the static hook callbacks can
 * reach its timers, and it is cleared when the form closes.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Media;
using System.Runtime.Serialization;
using System.Windows.Forms;
using Library;
using static Library.DesktopIcon;
namespace PlainDesktop {
	internal partial class Stay : Form {
		internal const string xmlName = nameof(Stay);
		/// <summary>
		/// Format of the save timestamp; zzz adds the local UTC offset, such as +09:00.
		/// </summary>
		const string csDateFormat = "yyyy/MM/dd HH:mm:ss zzz";
		/// <summary>
		/// Hot-key and mouse settings for this form. They are separate from Program.oSave, which
		/// holds tooltip, icon and auto-desktop options.
		/// </summary>
		internal static CSave oSave;
		internal static bool mouseMove = false;
		internal static bool startDtPanel = false;
		internal static DesktopPanel DtPanel = null;
		internal static AutoDesktop AutoDt = null;
		/// <summary>
		/// Set in the constructor and nulled in StayFormClosing; MouseProc checks it for null, so
		/// hook calls that arrive during shutdown are ignored.
		/// </summary>
		internal static Stay stay;
		/// <summary>
		/// Non-null only while hot keys are registered. CmsOpening and GetHotKeyMouseList read a
		/// null here, with a non-empty list, as hot keys being disabled.
		/// </summary>
		internal static HotKey keyHook;
		static MouseHook mouseHook = null;
		/// <summary>
		/// Cursor position at which the pending move timer was armed; later moves that stay within
		/// MouseTolerance of it leave the timer running.
		/// </summary>
		static int mouseX, mouseY;
		internal int tmIconCount;
		/// <summary>
		/// Text cache filled by GetHotKeyMouseList. Null means not built yet, and "\0" marks an
		/// empty list so it is not rebuilt on the next call.
		/// </summary>
		internal static string hotKeyList; private static string mouseList;
		/// <summary>
		/// Once this time has passed, TmAutoDtTick stops repeating when patrol mode is off;
		/// TmAutoDtDelayTick sets it.
		/// </summary>
		internal DateTime EndPatrol;
		internal static bool ShowNotifyIcon = true;
		/// <summary>
		/// Indexed by (int)ECmd in CommandText, so the order must follow the enum.
		/// </summary>
		internal static readonly string[] CmdName = new string[] { "", "Error",
			"Stay", "説明書を開く", "単色にする",
			"色を入力", "色を選択", "画像を選択", "単色・画像切替",
			"アイコン表示", "アイコン移動", "アイコン整列",
			"キーコード", "プレーン", "作成", "削除",
			"切替", "モードによる切替", "切替メニュー", "アプリを全てに表示", "ウインドウを全てに表示",
			"タスクビュー", "パネル", "自動の設定", "引数表示", "ホットキー/マウス設定",
			"このアプリについて", "終了"
		};
		/// <summary>
		/// Kept index-for-index with CmdName.
		/// </summary>
		internal static readonly string[] CmdLine = new string[] { "None", "Error",
			"Stay", "-Help", "-Color",
			"-Input Color", "-Input Name", "-Input Image", "SwColorImage",
			"-/+Icon", "-/+MoveIcon", "-/+FitIcon",
			"-Keycode", "-/+Plain", "-/+CreateDesktop", "-RemoveDesktop",
			"-SwitchDesktop", "-DependMode", "-/+SwDtWinApp", "-PinApplication", "-PinWindow",
			"-Taskview", "-Panel", "自動の設定", "引数表示", "ホットキー/マウス設定",
			"-Version", "-/+Exit"
		};
		static TooltipA TipA { get { return Program.TipA; } }
		internal Stay() {
			InitializeComponent();
			stay = this; AutoDesktop.stay = stay;
			// Uses the numbered icon when the Notify flag is set in IconNum, and falls back to the
			// built-in resource if the chosen icon is null.
			Icon icon = (Program.oSave.IconNum & EIconNum.Notify) != 0 ? Program.IconNum : Program.Icon;
			if(icon == null) { icon = Properties.Resources.Icon; }
			Icon = icon;
			Font = Program.FontDefault;
			var asd = Program.oSave.AutoDtStgs;
			// WinDelay is in seconds; for example, 2 gives a 2000 ms delay.
			TmAutoDtDelay.Interval = (int)(asd.WinDelay * 1000);
			Program.loMenuAddAndSet(Cms);
			TsmiPanel.Enabled = Program.CanVDManager;
			// The administrator item appears only when not running as administrator, and the
			// back-to-user item appears only when elevated.
			TsmiAdmin.Visible = !CMy.Administrator;
			string toolTip = "再起動します。";
			if(!CMy.Administrator) {
				TipA.SetTooltip(TsmiAdmin, toolTip);
			}
			TsmiDtUser.Visible = CMy.Elevated;
			if(CMy.Elevated) {
				TipA.SetTooltip(TsmiDtUser, toolTip);
			}
			TipA.SetTooltip(TsmiOpenLatest, AboutC.LatestInfoUrl);
			TsmiTooltip.Checked = Program.oSave.Tooltip.Enabled;
			TsmiAuto.Text = "自動仮想デスクトップ (&A)";
			TsmiAuto.Visible = Program.oSave.AutoDtStgs.Enabled;
			// The item stays visible but is disabled when the virtual desktop manager is
			// unavailable.
			if(!Program.CanVDManager) { TsmiAuto.Enabled = false; }
			TsmiAutoOnOff.DropDownItemClicked += AutoDesktop.TsmiAutoOnOffDropDownItemClicked;
			TsmiAutoClear.DropDownItemClicked += AutoDesktop.TsmiAutoClearDropDownItemClicked;
			// Removed again in StayFormClosing, because the static SystemEvents would otherwise
			// keep a reference to this form.
			SystemEvents.SessionEnding += SystemEventsSessionEnding;
		}
		void StayLoad(object sender, EventArgs e) {
			int erIndex;
			// RegisterHotKey(true) has already called Close on failure, so the rest of loading is
			// skipped.
			if(!oSave.DisableHotKey && !RegisterHotKey(true, out erIndex)) { return; }
			if(!oSave.DisableMouse) { SetMouseHook(); }
			if(ShowNotifyIcon) {
				NiStay.Icon = Icon;
				string myName = (CMy.Administrator ? Program.myName + " 管理者" : Program.myName);
				myName += "\r\n左: パネル表示切替\r\n右: メニュー";
				TipA.SetTooltip(NiStay, myName);
			}
			NiStay.Visible = ShowNotifyIcon;
			AutoDesktop.StartStop(true);
			if(AutoDesktop.AutoCount_ > 0) { new AutoDesktop(true); }
			if(AutoDesktop.Stgs.RemoveLsDetectItem) {
				AutoDesktop.RemoveLsDetectItemIf(ERemoveDetect.NoWindowOld, false);
			}
			// A start-up request for the panel opens it normally (null parameter), while the saved
			// StartPanel option creates it in the Hide state.
			if(startDtPanel || Program.oSave.StartPanel) {
				CPanelParameter param;
				if(!startDtPanel) {
					param = new CPanelParameter();
					param.State = EPanelState.Hide;
				} else { param = null; }
				Program.DoCommand(ECmd.Panel, param);
			}
		}
		#region Hotkey 関連
		/// <summary>
		/// Treats e.Id as a position among the On entries only, in the same order RegisterHotKey
		/// registers them. For example, with [On, Off, On] and id 1, count stops at 2. If no entry
		/// matches, the press is ignored.
		/// </summary>
		internal void Hotkey_KeyPressed(object sender, KeyPressedEventArgs e) {
			var id = e.Id;
			int id2 = 0;
			var loHotKey = oSave.loHotKey;
			int count;
			for(count = 0; count < loHotKey.Count; count++) {
				if(loHotKey[count].On) {
					if(id == id2) { break; } else { id2++; }
				}
			}
			if(count >= loHotKey.Count) { return; }
			Program.DoCommand(loHotKey[count]);
		}
		#endregion
		protected override CreateParams CreateParams {
			[System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, Flags = System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode)]
			get {
				CreateParams cp = base.CreateParams;
				// WS_EX_TOOLWINDOW: Does not appear when Alt+tab
				cp.Style |= unchecked((int)NativeMethods.WS_POPUP);
				cp.ExStyle |= (int)NativeMethods.WS_EX_TOOLWINDOW;
				// A zero size and a far off-screen position keep the host window out of sight, and
				// ShowInTaskbar false keeps it off the taskbar.
				cp.Width = cp.Height = 0;
				cp.X = cp.Y = -3200;
				return cp;
			}
		}
		void StayFormClosing(object sender, FormClosingEventArgs e) {
			SystemEvents.SessionEnding -= SystemEventsSessionEnding;
			// Cleared first so that hook callbacks and AutoDesktop stop using this form while it
			// is torn down.
			stay = null; AutoDesktop.stay = null;
			TmAutoDt.Stop(); TmAutoDtDelay.Stop(); TmIcon.Stop();
			UnregisterHotKey(); DisposeMouseHook();
			NiStay.Visible = false; NiStay.Dispose();
			DesktopPanel.ClosePanelForm();
			// Dependent windows are closed only when neither InitStgsOrCancel is Cancel.
			if(InitStgsOrCancel != DialogResult.Cancel && DesktopPanel.InitStgsOrCancel != DialogResult.Cancel) {
				AutoDesktop.CloseIf();
				var hwmd = FmHotKeyMouse.This; if(hwmd != null && hwmd.Visible) { hwmd.Close(); }
				var fmc = FmMouse.This; if(fmc != null && fmc.Visible) { fmc.Close(); }
			}
		}
		#region ホットキー/マウス等の登録・解除
		/// <summary>
		/// Registers the On hot keys in list order and stops at the first failure, putting the
		/// message in Program.ErMsg and the list index in erIndex. With closeIf the form closes;
		/// otherwise the keys registered so far are released. An empty list returns true and leaves
		/// keyHook null.
		/// </summary>
		internal bool RegisterHotKey(bool closeIf, out int erIndex) {
			int count = oSave.loHotKey.Count;
			erIndex = -1;
			if(count > 0) {
				// A new HotKey is created on each call, and every caller releases the old one
				// first through UnregisterHotKey or a failed attempt.
				keyHook = new HotKey();
				// グローバルキー入力イベントハンドラの登録
				keyHook.KeyPressed += new EventHandler<KeyPressedEventArgs>(Hotkey_KeyPressed);
				// グローバルキーをOSに登録
				for(int i = 0; i < count; i++) {
					var hk = oSave.loHotKey[i];
					if(hk.On) {
						var er = keyHook.RegisterHotKey(hk.ModKey, hk.Key);
						if(er != 0) {
							// The already-registered error gets a fixed message, and other codes
							// get the system text from Win32Exception.
							Program.ErMsg = "ホットキーの登録に失敗しました。キー：" + Program.HotkeyString(hk) + "\r\n"
							+ (er == NativeMethods.ERROR_HOTKEY_ALREADY_REGISTERED ? "このホットキーは既に登録済みです。" :
							new System.ComponentModel.Win32Exception(er).Message);
							erIndex = i;
							if(closeIf) { Close(); } else { UnregisterHotKey(); }
							return false;
						}
					}
				}
			}
			return true;
		}
		internal void SetMouseHook() {
			// With no mouse entries the hook is not installed and mouseHook stays null.
			// MouseTimeout is passed so the hook can reinstall itself.
			if(oSave.loMouse.Count > 0) {
				mouseHook = new MouseHook(MouseProc, MouseTimeout);
			}
		}
		internal void UnregisterHotKey() {
			if(keyHook != null) { keyHook.Dispose(); keyHook = null; }
		}
		internal void DisposeMouseHook() {
			if(mouseHook != null) { mouseHook.Dispose(); mouseHook = null; }
		}
		#endregion
		/// <summary>
		/// A running TmMouse means a move command is pending. A move within MouseTolerance keeps
		/// it; any other event cancels it and hides the tooltip. Then each On entry with a matching
		/// message is tested against its Bounds.
		/// </summary>
		static void MouseProc(MouseHook.WM wm, ref MouseHook.MSLLHOOKSTRUCT msData) {
			var stay_ = stay; if(stay_ == null) { return; }
			int x = msData.pt.x, y = msData.pt.y;
			Timer tm = stay_.TmMouse;
			bool move = wm == MouseHook.WM.WM_MOUSEMOVE;
			if(tm.Enabled) {
				// ツールチップ表示中、許容範囲外にマウス移動したら停止表示
				if(move) {
					int x_ = x - mouseX, y_ = y - mouseY;
					// Euclidean distance from the arming point. A move of (3,4) is 5 pixels, which
					// is not below the default tolerance of 5, so it cancels.
					if(Math.Sqrt(x_ * x_ + y_ * y_) < oSave.MouseTolerance) { return; }
				}
				TmMouseStopAndHideTooltip();
			}
			foreach(var mc in oSave.loMouse) {
				if(mc.On && wm == mc.WM) {
					if(mc.Bounds.Contains(x, y)) {
						if(move) {  // Move command
							// A move entry fires only after the cursor has been outside its Bounds
							// since the last trigger, and only one move timer runs at a time.
							if(!mc.MovedNotPos || tm.Enabled) { continue; }
							mouseX = x; mouseY = y; tm.Tag = mc;
							// A Time of zero or less runs the command at once through the tick
							// handler instead of waiting.
							if(mc.Time <= 0) {
								stay_.TmMouseTick(tm, null);
							} else {
								tm.Interval = mc.Time; tm.Start();
							}
							ShowTooltip(mc);
						} else {  // If command is not Move, do it
							if(wm != mc.WM) { continue; }		// For EWM.Drag
							// A failed command closes the form and stops the scan of the remaining
							// entries.
							if(!Program.DoCommand(mc)) { stay_.Close(); return; }
						}
					} else {
						// Leaving the bounds re-arms the move entry for its next entry into the
						// area.
						mc.MovedNotPos = true;
					}
				}
			}
		}
		#region stay event
		void CmsOpening(object sender, CancelEventArgs e) {    // Set command buttons of menu
			// While the image picker is open, the menu is refused with a beep.
			var fmPick = FmPickImage.This; if(fmPick != null && fmPick.Visible) {
				SystemSounds.Beep.Play(); e.Cancel = true; return;
			}
			// Shift with an open panel shows the panel's own menu instead.
			if(DtPanel != null && (ModifierKeys & Keys.Shift) != 0) {
				DtPanel.cmsPanel.Show(Cursor.Position); e.Cancel = true; return;
			}
			var busies = Program.cmdBusy;
			// Reset shows Indeterminate when a non-empty list has no active hook, meaning hot keys
			// or the mouse are disabled.
			TsmiReset.CheckState = (oSave.loHotKey.Count > 0 && keyHook == null ||
				oSave.loMouse.Count > 0 && mouseHook == null) ?
				CheckState.Indeterminate : CheckState.Unchecked;
			TsmiReset.Enabled = (FmHotKeyMouse.This == null) || (!FmHotKeyMouse.This.Visible);
			TsmiShowError.Checked = Program.showError;
			// Simple color needs either an open panel, or an idle command together with a
			// non-empty wallpaper source path.
			TsmiSimple.Enabled = DtPanel != null || (!busies[(int)ECmd.SimpleColor] &&
				Util.sWallPaperSourcePath() != "");
			// Function to set cms.CheckState
			void SetCheckState(ToolStripMenuItem tsmi, ECmd cmd) {
				// A command already running is marked Indeterminate.
				tsmi.CheckState = busies[(int)cmd] ? CheckState.Indeterminate : CheckState.Unchecked;
			}
			SetCheckState(TsmiColor, ECmd.InputColor);
			SetCheckState(TsmiColorName, ECmd.SelectColor);
			SetCheckState(TsmiImage, ECmd.SelectImage);
			SetCheckState(TsmiPanel, ECmd.Panel);
			SetCheckState(TsmiHotKyeMouse, ECmd.KeyCode);
			SetCheckState(tsmiShowArgs, ECmd.ShowArgs);
			SetCheckState(TsmiHotKyeMouse, ECmd.HotkeyMouse);
			SetCheckState(TsmiAutoStgs, ECmd.AutoStgs);
			SetCheckState(TsmiHelp, ECmd.Help);
			AutoDesktop.SetMenuAutoDt(TsmiAutoOnOff, TsmiAutoClear);
		}
		/// <summary>
		/// Also receives the drop-down clicks of the Auto, Etc and Help submenus. Items that act
		/// directly do so here; the others set c and param and go through Program.DoCommand, whose
		/// false result closes the form.
		/// </summary>
		void CmsItemClicked(object sender, ToolStripItemClickedEventArgs e) {
			var tsi = e.ClickedItem;
			ECmd c = ECmd.None;
			object param = null;
			if(tsi == TsmiReset) {
				Cms.Close();
				ResetHotkeyAndMouse();
			} else if(tsi == TsmiRestart || tsi == TsmiAdmin || tsi == TsmiDtUser) {
				Cms.Close();
				Program.Restart = tsi == TsmiAdmin ? ERestartOpt.Administrator :
					tsi == TsmiDtUser ? ERestartOpt.User : ERestartOpt.Normal;
				Close();
			} else if(tsi == TsmiTooltip) {
				Program.oSave.Tooltip.Enabled = !Program.oSave.Tooltip.Enabled;
			} else if(tsi == TsmiShowError) {
				Program.showError = !Program.showError;
			} else if(tsi == TsmiPlain) { c = ECmd.PlainDt;
				param = Program.DefaultPlainDtPara();
			} else if(tsi == TsmiSimple) {
				if(DtPanel != null) { DtPanel.SwitchSimpleColorImage(); }
				else { c = ECmd.SimpleColor; }
			} else if(tsi == TsmiIcon) { c = ECmd.Icon;
				param = new CIconParameter { Icon = EIcon.Toggle, SimpleColor = false };
			} else if(tsi == TsmiColor) {
				c = ECmd.InputColor;
			} else if(tsi == TsmiColorName) {
				c = ECmd.SelectColor;
			} else if(tsi == TsmiImage) {
				c = ECmd.SelectImage;
			} else if(tsi == TsmiPanel) { c = ECmd.Panel;
			} else if(tsi == tsmiShowArgs) {
				c = ECmd.ShowArgs;
			} else if(tsi == TsmiHotKyeMouse) {
				c = ECmd.HotkeyMouse;
			} else if(tsi == TsmiAuto || tsi == TsmiAutoOnOff || tsi == TsmiAutoClear) {
				// Handled by the DropDownItemClicked handlers of AutoDesktop
			} else if(tsi == TsmiAutoStgs) {
				c = ECmd.AutoStgs;
			} else if(tsi == TsmiOpenHelp) {
				c = ECmd.Help;
			} else if(tsi == TsmiOpenLatest) {
				AboutC.OpenLatestUrl();
			} else if(tsi == TsmiAboutThis) {
				c = ECmd.AboutThis;
			} else if(tsi == TsmiExit) {
				c = ECmd.Exit;
			} else if(tsi != TsmiHelp && !(tsi is ToolStripSeparator) && Program.develop) {
				MsgBoxA.MBox("contextMenuStrip_ItemClicked(): Not implemented item: " + tsi.Text);
			}
			if(c != ECmd.None) {
				Cms.Close(); if(!Program.DoCommand(c, param)) { Close(); }
			}
		}
		void NotifyIconMouseUp(object sender, MouseEventArgs e) {
			if(e.Button != MouseButtons.Left) { return; }
			var fmPick = FmPickImage.This; if(fmPick != null && fmPick.Visible) {
				SystemSounds.Beep.Play(); return;
			}
			if(DtPanel != null && !DesktopPanel.bKeep) {
				// When the panel is not kept, a click within 500 ms of its NotUse time is dropped.
				// For example, a click 300 ms later is ignored and one 600 ms later toggles.
				if((DateTime.Now - DtPanel.NotUse).TotalMilliseconds < 500) { return; }
			}
			if(!DesktopPanel.DoCommandPanel(EPanelState.Toggle)) { Close(); }
		}
		/// <summary>
		/// Runs the mouse command stored in Tag. A move command without Once restarts the timer and
		/// sets MovedNotPos; any other command hides the tooltip. MouseProc also calls this
		/// directly, with null args, for entries with no delay.
		/// </summary>
		void TmMouseTick(object sender, EventArgs e) {
			TmMouse.Stop();
			CMouse m = (CMouse)TmMouse.Tag;
			if(!Program.DoCommand(m)) {
				Close();
			}
			if(m.WM == MouseHook.WM.WM_MOUSEMOVE && !m.Once) {
				m.MovedNotPos = true;
				TmMouse.Start();
				ShowTooltip(m);
			} else if(TipA != null) { TipA.Hide(); }
		}
		/// <summary>
		/// Polls the window count after a plain command. While the count still equals before, it
		/// retries until dtOut, shortening the final wait so it does not overshoot; for example,
		/// with interval 500 and 200 ms left, the next interval is 201. A higher count then shows
		/// the icons, an unchanged count at timeout toggles them, and a lower count hides them.
		/// </summary>
		void TmIconTick(object sender, EventArgs e) {
			TmIcon.Stop();
			tmIconCount++;
			var ctag = (CTmIconTag)TmIcon.Tag;
			int count = EnumWin.CountWindow(ctag.before + 1);
			if(count == ctag.before) {
				int msec = (int)(ctag.dtOut - DateTime.Now).TotalMilliseconds + 1;
				if(msec > 0) {
					if(msec < ctag.interval) { TmIcon.Interval = msec; }
					TmIcon.Start();
					return;
				}
			}
			if(Program.ShowHideIcon(count > ctag.before ? EIcon.Show : count == ctag.before ? EIcon.Toggle : EIcon.Hide) == EIcon.Error) {
				// A more specific message already set by ShowHideIcon is kept.
				if(Program.ErMsg == null) {
					Program.ErMsg = "+plain でアイコンの表示・非表示切り替えに失敗しました。";
				}
				Close();
			}
		}
		#endregion
		#region Mouse tooltip sub
		private static void TmMouseStopAndHideTooltip() {
			if(TipA != null) { TipA.Hide(); }
			stay.TmMouse.Stop();
		}
		/// <summary>
		/// Updates the text of a tooltip that is already shown, and pulls it back into the working
		/// area if the new text pushed it off screen.
		/// </summary>
		private static void ShowTooltip(CMouse mc) {
			if(!Program.oSave.Tooltip.Enabled) { return; }
			string text = CommandText(mc, true, Program.develop);
			if(TipA.Visible) {
				TipA.UpdateView(null, text, null);
				var sa = Screen.FromControl(TipA).WorkingArea;
				Point location;
				// ScreenOutSide
				if(Util.bAdjustLocation(TipA.Bounds, sa, out location)) { TipA.Location = location; }
			} else {
				TipA.Show(null, null, text, null, null);
			}
		}
		/// <summary>
		/// Builds readable text from the CmdName entry plus parameter details. With curDts true,
		/// switch targets are resolved against the current desktops; with false, the stored setting
		/// is shown, as in the hot-key list. In develop mode a mouse entry's Arg is put first.
		/// </summary>
		private static string CommandText(CCommand cmd, bool curDts, bool mcDevelop) {
			var mc = cmd as CMouse; bool develop = mc != null && mcDevelop;
			string text = (develop ? mc.Arg + "\r\n" : null) + CmdName[(int)cmd.Cmd];
			switch(cmd.Cmd) { case ECmd.Icon:
					var pi = (CIconParameter)cmd.Param;
					text += " " + pi.Icon.ToString();
					if(pi.SimpleColor) { text += ", Simple color"; }
					break;
				case ECmd.PlainDt:
					var pp = (CPlainDtParameter)cmd.Param;
					if(pp.Icon) { text += ", Icon"; }
					if(develop) { text += string.Format("\r\n{0} {1}, ", Program.minAlls[pp.MethodIndex].Method.Name, pp.Interval)
							+ string.Format("{0}", pp.Timeout); }
					break;
				case ECmd.CreateDt:
					var csd = (CCreateDtParameter)cmd.Param;
					if(csd.Switch) { text += ", Switch"; }
					if(csd.Shell) { text += ", Shell"; }
					break;
				case ECmd.RemoveDt:   // Remove == 0: by number
					var prd = (CRemoveDtParameter)cmd.Param;
					// A Remove of 0 means removal by number, shown one-based: Number 0 displays as
					// 1.
					text += " " + ((int)prd.Remove == 0 ? (prd.Number + 1).ToString() : prd.Remove.ToString());
					break;
				case ECmd.SwitchDt:
				case ECmd.SwitchDepend:
					if(true) { var p = (CSwitchDtParameter)cmd.Param;
						var sdt = p.SwitchDt;
						if(curDts) {
							bool dependOrSetting = Program.IsSwitchDtStgs(cmd.Cmd);
							DesktopPanel.CMyDesktopItem mdt = DesktopPanel.MyDtItem;
							// Depend and settings switches count the panel's own desktop list;
							// other switches use the system desktop count.
							int count = dependOrSetting ? mdt.Dts.Length : Program.DesktopCount;
							if(count == 1) {
								text += " 切替不可";
							} else {
								int curIx = dependOrSetting ? mdt.CurrentIndex : Program.CurrentDesktopIndex;
								int newIx; switch(sdt) {
									// Left and Right wrap only with Loop. For example, with 4
									// desktops at index 0, Left with Loop gives 3; without Loop it
									// gives -1, which prints as out of range.
									case VirtualDesktop.ESwitchDt.Left: newIx = p.Loop && curIx == 0 ? count - 1 : curIx - 1; break;
									case VirtualDesktop.ESwitchDt.Right: newIx = p.Loop && curIx == count - 1 ? 0 : curIx + 1; break;
									case VirtualDesktop.ESwitchDt.First: newIx = 0; break;
									case VirtualDesktop.ESwitchDt.Last: newIx = count - 1; break;
									// Number is one-based here.
									default: newIx = p.Number - 1; break;
								}
								text += " " + (newIx < 0 || newIx >= count ? "範囲外" : "to " + (DtPanel != null ?
									DesktopPanel.RegexUnescapeOne(DesktopPanel.DesktopName(newIx)) :
									(dependOrSetting ? "設定" : "デスクトップ") + " " + (newIx + 1)));
							}
						} else {
							text += (int)sdt == 0 ? string.Format(" {0}", p.Number - 1) : string.Format(" {0}", sdt) +
								(p.Loop ? " loop" : null);
						}
						break;
					} case ECmd.SwDtWinApp: text += " " + ((bool)cmd.Param ? "Mouse" : "Active"); break;
				case ECmd.Panel:
					var pp2 = (CPanelParameter)cmd.Param; if(pp2 != null) { text += " " + pp2.State.ToString(); }
					break;
			}
			return text;
		}
		/// <summary>
		/// Called back by MouseHook. It reinstalls the hook and counts how often that has happened.
		/// </summary>
		private void MouseTimeout() {
			mouseTimeoutCount++;
			DisposeMouseHook(); SetMouseHook();
		}
		internal static int mouseTimeoutCount = 0;
		#endregion
		#region 設定等
		/// <summary>
		/// Yes means the settings start fresh. Cancel makes StayFormClosing skip closing the other
		/// windows. None means no dialog was needed.
		/// </summary>
		internal static DialogResult InitStgsOrCancel = DialogResult.None;
		/// <summary>
		/// Loads from disk unless an earlier call already chose Yes, and a load error throws. On a
		/// version mismatch, Yes discards the loaded data, No keeps it, and any other answer
		/// records Cancel and returns. A null result gets empty lists.
		/// </summary>
		internal static void InitDataAndSettings() {
			string version = "8.11.0.0";
			if(InitStgsOrCancel != DialogResult.Yes) {
				oSave = (CSave)CDataAndSettings.Load(Program.MyDataDir, xmlName, typeof(CSave), out _, out string erMes);
				if(erMes != null) { throw new System.Exception(erMes); }
				if(oSave != null && oSave.Version != version) {
					var dr = Program.VersionDiffDialog(xmlName, oSave.Version, version);
					if((InitStgsOrCancel = dr) == DialogResult.Yes) { oSave = null; }
					else if(dr != DialogResult.No) { InitStgsOrCancel = DialogResult.Cancel; return; }
				}
			}
			if(oSave == null) {
				oSave = new CSave { loHotKey = new List<CHotKey>(), loMouse = new List<CMouse>(), };
			}
		}
		/// <summary>
		/// Stamps the version and time, drops entries whose Save is false, and writes the file;
		/// errors are shown only in develop mode.
		/// </summary>
		internal void SaveDataAndStgs() {
			oSave.Version = "8.11.0.0";
			oSave.Date = DateTime.Now.ToString(csDateFormat);
			var loHotKey = oSave.loHotKey;
			var loMouse = oSave.loMouse;
			// Delete saved disabled command
			for(int i = loHotKey.Count - 1; i >= 0; i--) {
				if(!loHotKey[i].Save) { loHotKey.RemoveAt(i); } }
			for(int i = loMouse.Count - 1; i >= 0; i--) {
				if(!loMouse[i].Save) { loMouse.RemoveAt(i); } }
			CDataAndSettings.Save(Program.MyDataDir, xmlName, oSave, Program.SerializeBinary,
				Program.oSave.SaveStgsPrev, out string erMes);
			if(erMes != null && Program.develop) { MsgBoxA.MBox(erMes); }
		}
		internal void ResetHotkeyAndMouse() {
			if(FmHotKeyMouse.This != null && FmHotKeyMouse.This.Visible) {
				MsgBoxA.MBox("現在、ホットキー/マウス操作を編集中です。\r\n編集を終了するまでホットキー、マウス操作共無効で、リセットできません。");
				return;
			}
			oSave.DisableHotKey = false; oSave.DisableMouse = false;
			UnregisterHotKey();
			// Each failure turns off the failing key and retries, so the loop ends once every
			// remaining On key registers, after at most one retry per key.
			while(!RegisterHotKey(false, out int erIndex)) {
				string erMes = Program.ErMsg; Program.ErMsg = null;
				oSave.loHotKey[erIndex].On = false;
				MsgBoxA.MBox(erMes + "\r\n\r\nこのホットキーをオフにしました。");
			}
			// The mouse hook is rebuilt too, as DisableMouse was cleared above.
			DisposeMouseHook(); SetMouseHook();
		}
		/// <summary>
		/// Returns false when no hot key is On or registration fails; DisableHotKey changes only on
		/// success.
		/// </summary>
		internal static bool SwitchHotkey(bool enable) {
			if(oSave == null || HotKeyCount() == 0) { return false; }
			stay.UnregisterHotKey();
			if(enable && !stay.RegisterHotKey(false, out int erIndex)) {
				string erMes = Program.ErMsg; Program.ErMsg = null;
				MsgBoxA.MBox(erMes);
				return false;
			} else {
				oSave.DisableHotKey = !enable;
				return true;
			}
		}
		internal static bool SwitchMouse(bool enable) {
			// MouseCount counts On entries, while SetMouseHook checks only that the list is
			// non-empty.
			if(oSave == null || MouseCount() == 0) { return false; }
			stay.DisposeMouseHook();
			if(enable) { stay.SetMouseHook(); }
			oSave.DisableMouse = !enable;
			return true;
		}
		/// <summary>
		/// Both lists are built on the first call, when hotKeyList is null. Later calls reuse the
		/// cache, whatever off is. disHot and disMouse report a non-empty list whose hook is
		/// inactive.
		/// </summary>
		internal void GetHotKeyMouseList(bool off, out string hotkey, out bool disHot,
		out string mouse, out bool disMouse) {
			if(hotKeyList == null) { var lhk = oSave.loHotKey;
				if(lhk == null || lhk.Count == 0) { hotKeyList = "\0"; } else { var lc = new List<string>();
					foreach(var hk in lhk) {
						if(off || hk.On) { string text = Program.HotkeyString(hk);
							lc.Add((hk.On ? null : "OFF ") + text + ": " + CommandText(hk, false, false));
						}
					}
					hotKeyList = string.Join("\r\n", lc);
				}
				var lm = oSave.loMouse;
				if(lm == null || lm.Count == 0) { mouseList = "\0"; } else { var lc = new List<string>();
					foreach(var mo in lm) {
						// The label of a mouse entry is the first word of its Arg, upper-cased.
						if(off || mo.On) { string text = mo.Arg.Split(' ')[0];
							lc.Add((mo.On ? null : "OFF ") + text.ToUpper() + ": " + CommandText(mo, false, false));
						}
					}
					mouseList = string.Join("\r\n", lc);
				}
			}
			hotkey = hotKeyList == "\0" ? null : hotKeyList;
			mouse = mouseList == "\0" ? null : mouseList;
			disHot = hotkey != null && keyHook == null;
			disMouse = mouse != null && mouseHook == null;
		}
		#endregion
		private void TmAutoDtTick(object sender, EventArgs e) {
			AutoDesktop.AutoProc();
			// Without patrol mode, the repeats stop once EndPatrol has passed, and the detecting
			// display is refreshed.
			if(!Program.oSave.AutoDtStgs.ModePatrol && System.DateTime.Now > EndPatrol) {
				TmAutoDt.Stop();
				if(AutoDt != null) { AutoDt.SetLaDetecting(); }
				if(DtPanel != null) { DtPanel.SetBtAutoDt(); }
			}
		}
		/// <summary>
		/// Fires after the WinDelay. With WinDurationOn it restarts the repeating timer for
		/// WinDuration seconds, so 10 puts EndPatrol ten seconds from now. A single pass runs in
		/// either case.
		/// </summary>
		private void TmAutoDtDelayTick(object sender, EventArgs e) {
			bool winOn = Program.oSave.AutoDtStgs.WinDurationOn;
			if(winOn) {
				TmAutoDt.Stop();
				EndPatrol = DateTime.Now + TimeSpan.FromSeconds((double)AutoDesktop.Stgs.WinDuration);
				TmAutoDt.Start();
			}
			TmAutoDtDelay.Stop(); if(!winOn && AutoDt != null) { AutoDt.SetLaDetecting(); }
			if(DtPanel != null) { DtPanel.SetBtAutoDt(); }
			AutoDesktop.AutoProc();
		}
		private void NotifyIconBalloonTipClicked(object sender, EventArgs e) {
			AutoDesktop.BalloonTipClicked(sender);
		}
		private void SystemEventsSessionEnding(object sender, SessionEndingEventArgs e) {
			// Ending goes on, and the app closes itself on the UI thread so it can save and unhook
			// first.
			e.Cancel = false; var close = new Action(Close);
			// Runs Close on the form's thread when the event is raised on another thread.
			if(InvokeRequired) { Invoke(close); } else { close(); }
		}
		// 遅延中(or タイマ発動中)に検出したら、遅延も繰返しも、構わずやり直す
		internal void RestartTmAutoDtDeley() {
			TmAutoDtDelay.Stop(); TmAutoDtDelay.Start();
			if(AutoDt != null) { AutoDt.SetLaDetecting(); }
			if(DtPanel != null) { DtPanel.SetBtAutoDt(); }
		}
		/// <summary>
		/// Hides Form.Close, so only calls made through a Stay reference turn off the
		/// virtual-desktop notification first.
		/// </summary>
		internal void Close() {
			Program.OffVDNotification();
			base.Close();
		}
		internal void AutoProcAsap() {
			// Skipped while either timer is active, because their tick handlers already run a
			// pass.
			if(TmAutoDt.Enabled || TmAutoDtDelay.Enabled) { return; }
			AutoDesktop.AutoProc();
		}
		internal static int HotKeyCount() {
			// Counts On entries only, and returns 0 when settings are not loaded.
			int count = 0;
			if(oSave != null && oSave.loHotKey != null) {
				foreach(var hk in oSave.loHotKey) { if(hk.On) { count++; } }
			}
			return count;
		}
		internal static int MouseCount() {
			int count = 0;
			if(oSave != null && oSave.loMouse != null) {
				foreach(var mr in oSave.loMouse) { if(mr.On) { count++; } }
			}
			return count;
		}
		/// <summary>
		/// The Name values in the DataContract attributes are what the saved file uses, so renaming
		/// the C# fields keeps old files readable, while changing a Name does not.
		/// </summary>
		[DataContract(Name = "Stay", Namespace = "http://schemas.datacontract.org/2004/07/PlainDesktop")]
		[KnownType(typeof(dlMinAll))]
		internal class CSave {
			[DataMember]
			internal string Version;
			[DataMember]
			internal string Date;
			[DataMember(Name = "HotKey")]
			internal List<CHotKey> loHotKey;
			[DataMember(Name = "Mouse")]
			internal List<CMouse> loMouse;
			[DataMember]
			internal bool DisableHotKey;
			[DataMember]
			internal bool DisableMouse;
			[DataMember]
			internal int MouseTime = 1500;
			/// <summary>
			/// Measured in pixels and compared with the cursor distance in MouseProc.
			/// </summary>
			[DataMember]
			internal int MouseTolerance = 5;
			[DataMember]
			internal int MouseCorner = 10;
			[DataMember]
			internal int MouseClickMove = 5;
			[DataMember]
			internal int MouseOver = 200;
		}
	}
}
