/*
 * Manages the per-desktop button context menu, desktop naming and removal, copying of desktop
 * records, wallpaper and color application, panel activation and closing, and loading and saving
 * of the settings object oSave. A menu click changes the clicked button's CDesktop record. If that
 * desktop is current, the change is applied live. Otherwise the wallpaper may be pushed to that
 * virtual desktop, and afterwards the panel, taskbar text, app icon and menu are refreshed as
 * needed. The methods share oSave, loDesktop, MyDtItem and bKeep. InitDataAndSettings must run
 * first to fill them, and SaveDataAndStgs writes them back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Media;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml.Serialization;
using Microsoft.Win32;
using VirtualDesktop;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;
namespace PlainDesktop
{
	#region class DesktopPanel パネル
	//============================================================================ class DesktopPanel
	partial class DesktopPanel : Form
	{
		/// <summary>
		/// The button index is read from menuOpening.Tag. Each clicked item selects one branch, and
		/// most branches fall through to the shared refresh at the end unless they return early.
		/// </summary>
		void CmsButtonItemClicked(object sender, ToolStripItemClickedEventArgs e)
		{
			// Modifier keys are read once, so every branch sees the state at the moment of the
			// click.
			Keys mod = ModifierKeys;
			int button = (int)menuOpening.Tag;  // ボタン番号：-1～
			CDtButton cdb = loDtButton[button];
			CDesktop dt = cdb.Desktop;
			Guid dtGuid = (Guid)dt.Guid;
			// In DtStgsMode the button is compared with MyDtItem.CurrentIndex; otherwise its
			// desktop GUID is compared with the system's current desktop. Only the current desktop
			// gets changes applied live.
			bool currentDesktop = oSave.DtStgsMode ? MyDtItem.CurrentIndex == button : dtGuid == Program.CurrentDesktopGuid;

			ToolStripItem tsi = e.ClickedItem;
			// update leads to UpdateDesktopPanel; setInWin leads to the taskbar text, app icon and
			// menu refresh, but only in DtStgsMode.
			bool update = false;
			bool setInWin = false;

			if (tsi == tsmiBtNameSet || tsi == tsmiBtNameReset)
			{
				// Setting or resetting the name returns at once and skips the shared refresh
				// below.
				ReadAndSetBtName(tsi == tsmiBtNameReset);
				return;
			}
			else if (tsi == tsmiBtSimple)
			{
				// The simple color/image switch acts only on the current desktop; on any other
				// desktop the click does nothing.
				if (currentDesktop)
				{
					cmsButton.Close();
					SwitchSimpleColorImage();
				}
			}
			else if (tsi == tsmiBtViewRegist)
			{
				// Stores whatever background is currently on screen as this desktop's view.
				dt.View = CurrentDesktopView(true);
				setInWin = true;
				// The panel is redrawn only when button backgrounds are not mode 0 or detailed
				// tips are on, since only then does the view show on the buttons.
				update = (int)oSave.DtBtBack != 0 || Program.oSave.ShowTipDetail;
			}
			else if (tsi == tsmiBtViewColorSelect || tsi == tsmiBtViewColorInput)
			{
				cmsButton.Close();
				CColor ccol = dt.View as CColor;
				// A nameless desktop gets a 1-based default name; for example button 2 gives
				// DefaultDesktopHeader + "3".
				string text = dt.Name ?? DefaultDesktopHeader + (button + 1);
				string title = RegexUnescapeOne(text) + " 背景色設定";
				CColor col = InputSelectColor(tsi == tsmiBtViewColorInput, ccol, title, currentDesktop);
				if (col == null)
				{
					// A cancelled dialog leaves dt.View untouched and skips every refresh.
					return;
				}
				dt.View = col;
				if (currentDesktop)
				{
					ApplyDesktopView(col);
				}
				else if (!oSave.DtStgsMode && oSave.ColorToImage && VirtualDtManager.SetDesktopWallpaper != null)
				{
					string file = GetColorToImageFile(col, out bool _);
					object vd = VirtualDtManager.GetVirtualDesktopAtAsy(button);
					VirtualDtManager.SetDesktopWallpaper(vd, file);
				}
				setInWin = true;
				update = (int)oSave.DtBtBack != 0 || Program.oSave.ShowTipDetail;
			}
			else if (tsi == tsmiBtViewImage)
			{
				cmsButton.Close();
				string text = dt.Name ?? DefaultDesktopHeader + (button + 1);
				string title = RegexUnescapeOne(text) + " 背景画像設定";
				CImage ci = SelectImage(this, dt.View as CImage, title, currentDesktop);

				// A null result means the dialog was cancelled; the refresh flags below are still
				// set.
				if (ci != null)
				{
					dt.View = ci;
					if (currentDesktop)
					{
						ApplyDesktopView(ci);
					}
					else if (!oSave.DtStgsMode && VirtualDtManager.SetDesktopWallpaper != null)
					{
						object vd = VirtualDtManager.GetVirtualDesktopAtAsy(button);
						VirtualDtManager.SetDesktopWallpaper(vd, ci.File);
					}
				}
				setInWin = true;
				update = (int)oSave.DtBtBack != 0 || Program.oSave.ShowTipDetail;
			}
			else if (tsi == tsmiBtOpenImageDir)
			{
				cmsButton.Close();
				// The item's Tag carries the path passed to OpenFileDir.
				OpenFileDir((string)tsi.Tag);
			}
			else if (tsi == tsmiBtViewReset)
			{
				// With the view cleared, the parameterless ApplyDesktopView looks the record up
				// again and may fall back to the default view when SwitchDefaultView is set.
				dt.View = null;
				if (currentDesktop)
				{
					ApplyDesktopView();
				}
				setInWin = true;
				update = (int)oSave.DtBtBack != 0 || Program.oSave.ShowTipDetail;
			}
			else if (tsi == tsmiIconShow)
			{
				// The current desktop toggles its icons live. For other desktops only the stored
				// flag is flipped, to the opposite of the item's check mark, and the tip is
				// rebuilt.
				if (currentDesktop)
				{
					DtIcon.ShowHide(Library.DesktopIcon.EIcon.Toggle);
				}
				else
				{
					dt.ShowIcon = !tsmiIconShow.Checked;
					SetDtBtTip(cdb);
				}
				setInWin = true;
			}
			else if (tsi == tsmiIconNameRight)
			{
				bool nameRight = !tsmiIconNameRight.Checked;
				if (currentDesktop)
				{
					// Holding Shift passes set = false and also leaves any saved icon-move data in
					// place.
					bool set = mod != Keys.Shift;
					// Icons are hidden around the change only when they are visible and the
					// SwNameRight bit is enabled in the show-change setting.
					bool hideShow = DtIcon.Visible && IsBitDtIconShowChange(EIconShPrc.SwNameRight);
					if (hideShow)
					{
						DtIcon.Hide();
					}
					DtIcon.SetNamePosition(nameRight, set);
					if (set && oSave.DtIcon.HidePos != EHideIcon.None)
					{  // アイコン位置移動データが残っているなら解除する
						HideMoveDtIcon();
					}
					if (hideShow)
					{
						DtIcon.Show();
					}
					if (oSave.DtIcon.RefreshName)
					{
						DtIcon.Refresh();
					}
				}
				else
				{
					dt.IconNameRight = nameRight;
				}
			}
			else if (tsi == tsmiIconTate || tsi == tsmiIconYoko || tsi == tsmiIconNaname)
			{
				// 整列 ← 「戻る」ボタン（項目）は整列しない
				// 縦並べ
				// 横並べ
				EDtIconLineup iconLineY = tsi == tsmiIconTate ? EDtIconLineup.Tate :
					tsi == tsmiIconYoko ? EDtIconLineup.Yoko : EDtIconLineup.Naname;
				// Modifiers map to layout options: none gives None, Shift gives Justify, Ctrl
				// gives Compact, Shift+Ctrl gives CompactJustify, and any other combination gives
				// NotAllowed.
				EDtIconLineupOpt iconLineO = mod == Keys.None ? EDtIconLineupOpt.None :
					mod == Keys.Shift ? EDtIconLineupOpt.Justify :
					mod == Keys.Control ? EDtIconLineupOpt.Compact :
					mod == (Keys.Shift | Keys.Control) ? EDtIconLineupOpt.CompactJustify : EDtIconLineupOpt.NotAllowed;
				// A rejected combination only beeps and leaves the menu open. Diagonal layout with
				// Justify alone is rejected, but Compact and CompactJustify are allowed.
				if (iconLineO == EDtIconLineupOpt.NotAllowed || iconLineY == EDtIconLineup.Naname && iconLineO == EDtIconLineupOpt.Justify)
				{
					SystemSounds.Beep.Play();
				}
				else
				{
					cmsButton.Close();
					LineupDesktopIcon(iconLineY, iconLineO);
				}
			}
			else if (tsi == tsmiIconLineupBack)
			{
				// The menu stays open so that undo can be clicked again.
				MenuKeepOpen = true;
				BackDtIconLineupAndTip();
			}
			else if (tsi == tsmiIconBack)
			{
				cmsButton.Close();
				// Restores the desktop's saved icon layout, then drops the saved undo data.
				ApplyDesktopIcon(dt, true, IsBitDtIconShowChange(EIconShPrc.BackApply));
				CLineupBack.Icons = null;  // ここなら複数に適用できる
			}
			else if (tsi == tsmiIconSave)
			{
				// The tip is rebuilt only for non-current desktops when detailed tips are on,
				// since only then does the tip show layout details.
				SaveDesktopIconAndInfo(dt, button);
				if (!currentDesktop && Program.oSave.ShowTipDetail)
				{
					SetDtBtTip(cdb);
				}
			}
			else if (tsi == tsmiIconShowLayout)
			{
				cmsButton.Close();
				ShowSavedDesktopIcon(dt, button);
			}
			else if (tsi == tsmiIconEditLayout)
			{
				cmsButton.Close();
				// The button index is passed only in DtStgsMode; in virtual-desktop mode -1 is
				// passed.
				EditIconLayout(dt, oSave.DtStgsMode ? button : -1, false);
				if (!currentDesktop && Program.oSave.ShowTipDetail)
				{
					SetDtBtTip(cdb);
				}
			}
			else if (tsi == tsmiBtRemove)
			{
				// In virtual-desktop mode, Ctrl+click toggles oSave.Fallback and keeps the menu
				// open, filling the removal submenu when it turns on. While Fallback is on, a
				// plain click removes nothing.
				if (!oSave.DtStgsMode)
				{
					if (mod == Keys.Control)
					{
						oSave.Fallback = !oSave.Fallback;
						MenuKeepOpen = true;
						SetToolStripItem(tsmiBtRemove);
						if (oSave.Fallback)
						{
							SetMenuBtRemove(button);
						}
						return;
					}
					if (oSave.Fallback)
					{
						return;  // 表示切り替えだけ
					}
				}
				// Shift skips the confirmation dialog.
				if (mod != Keys.Shift)
				{
					cmsButton.Close();
					if (MBoxDtRemove(button) != DialogResult.OK)
					{
						return;
					}
				}
				// In DtStgsMode the desktop is deleted from the saved list and both refresh flags
				// follow the result. Otherwise the real virtual desktop is removed.
				if (oSave.DtStgsMode)
				{
					update = MyDtDeleteDesktop(button);
					setInWin = update;
				}
				else
				{
					Program.VDManagerInternal.RemoveDesktopTh(button);
				}
			}
			else if (tsi == tsmiMainMenu)
			{
				// The main panel menu opens at the position of the button menu.
				cmsPanel.Show(cmsButton.Bounds.Location);
			}
			if (update)
			{
				UpdateDesktopPanel();
			}
			// The non-short-circuit & gives the same result as && here, since both operands are
			// plain bools.
			if (oSave.DtStgsMode & setInWin)
			{
				SetTaskbarText();
				if ((Program.oSave.IconNum & EIconNum.App) != 0)
				{
					Program.SetAppIcon();
				}
				SetMenuMyDesktop();
			}
		}

		/// <summary>
		/// Returns "?" for an out-of-range index, and otherwise the stored name, which is null when
		/// there is no record or no name. Callers treat null as "nameless". The count comes from
		/// MyDtItem.Dts in DtStgsMode and from the system GUID list otherwise.
		/// </summary>
		static string DesktopNameList(int index)
		{
			int count = oSave.DtStgsMode ? MyDtItem.Dts.Length : Program.DesktopGuids.Length;
			if (index < 0 || index >= count)
			{
				return "?";
			}
			CDesktop ccc = oSave.DtStgsMode ? MyDtItem.Dts[index] : GetDesktop(index);
			return ccc != null ? ccc.Name : null;
		}
		//===========================================================================================================
		internal static string DesktopName(int dtIndex)
		{
			// An index of -1 means the current desktop in whichever mode is active. A nameless
			// desktop at index 0 becomes DefaultDesktopHeader + "1".
			int index = dtIndex == -1 ? oSave.DtStgsMode ? MyDtItem.CurrentIndex : Program.CurrentDesktopIndex : dtIndex;
			string text = DesktopNameList(index) ?? DefaultDesktopHeader + (index + 1);
			return text;
		}

		/// <summary>
		/// Accepts a CDesktop or a boxed Guid; a Guid first gets a new record added to loDesktop.
		/// Returns false when the name is unchanged or when Windows rejects it. For a desktop found
		/// in Program.DesktopGuids, Windows is asked first, and the local name changes only on
		/// success.
		/// </summary>
		internal static bool SetDesktopName(object DtOrGuid, string name)
		{
			CDesktop dt = DtOrGuid as CDesktop;
			if (dt == null)
			{
				dt = NewDesktopAndAddLo((Guid)DtOrGuid);
			}
			if (name == dt.Name)
			{
				return false;
			}
			if (dt.Guid.HasValue)
			{
				int index = Program.DesktopGuids == null ? -1 : Array.FindIndex(Program.DesktopGuids, g => g == dt.Guid);
				if (index >= 0)
				{
					SetVirtualDtName(index, name, out string sErrorMsg);
					if (sErrorMsg != null)
					{
						Library.MsgBoxA.MBox("Windows はデスクトップ名の設定を拒否しました。\r\n名前：" + RegexEscape(name) + "\r\n拒否理由：" + sErrorMsg);
						return false;
					}
				}
			}
			dt.Name = name;
			return true;
		}
		//===========================================================================================================
		static CDesktop NewDesktop(CDesktop dt)
		{
			if (dt == null)
			{
				return null;
			}
			CDesktop nDt = new CDesktop
			{
				Guid = dt.Guid,
				Name = dt.Name,
				View = NewView(dt.View),
				ShowIcon = dt.ShowIcon,
				IconImageSize = dt.IconImageSize,
				IconNameRight = dt.IconNameRight,
				IconsDate = dt.IconsDate,
			};
			if (dt.Icons != null)
			{
				nDt.Icons = new CDesktopIcon[dt.Icons.Length];
				for (int i = 0; i < dt.Icons.Length; i++)
				{
					CDesktopIcon icon = dt.Icons[i];
					nDt.Icons[i] = icon.Clone();
				}
			}
			return nDt;
		}

		static object NewView(object view)
		{
			// Only CColor and CImage views are copied; a view of any other type becomes null.
			return view is CColor ? NewCColor((CColor)view) : view is CImage ? NewCImage((CImage)view) : null;
		}

		internal static void RemoveDesktopAll()
		{
			// Notifications are paused around the removal and resumed afterwards only when
			// VDNotificationDisable returned false.
			bool disabled = Program.VDNotificationDisable();

			// Change notifications are ignored until the last desktop's Destroyed event arrives.
			Program.VDNotifIgnoreUntil(EVDtChanged.Destroyed, Program.DesktopGuids[Program.DesktopCount - 1]);

			Program.VDManagerInternal.RemoveDesktopAllTh(-2);  // thread start

			if (!disabled)
			{
				Program.VDNotificationResume();
			}
		}

		internal static void RemoveDesktopNamelessAll()
		{
			bool disabled = Program.VDNotificationDisable();

			// find not null, null
			int en = -1;
			int un = -1;
			int count = Program.DesktopCount;

			for (int i = 0; i < count; i++)
			{
				if (DesktopNameList(i) == null)
				{
					if (un == -1) un = i;
				}
				else
				{
					if (en == -1) en = i;
				}
				if (un != -1 && en != -1) break;
			}

			// When no desktop has a name, all desktops are removed, as in RemoveDesktopAll.
			if (en == -1)
			{ // nothing
				Program.VDNotifIgnoreUntil(EVDtChanged.Destroyed, Program.DesktopGuids[Program.DesktopCount - 1]);
				Program.VDManagerInternal.RemoveDesktopAllTh(-2);  // thread start
			}
			else if (un != -1)
			{
				// The lowest nameless desktop is removed last by the backward loop, so
				// notifications are ignored until it is destroyed.
				Program.VDNotifIgnoreUntil(EVDtChanged.Destroyed, Program.DesktopGuids[un]);
			
				// Removal runs from the end so that the lower indexes stay valid. For example,
				// with names [A, null, B, null], en is 0 and un is 1; i = 3 is removed, i = 2 is
				// kept, and i = 1 is removed. When every desktop is named, un stays -1 and nothing
				// is removed.
				for (int i = count - 1; i >= un; i--)
				{
					if (DesktopNameList(i) == null)
					{
						Program.VDManagerInternal.RemoveDesktopTh(i);  // main thread
					}
				}
			}

			if (!disabled)
			{
				Program.VDNotificationResume();
			}
		}

		/// <summary>
		/// The dialog starts from the existing color, if any. Returns null on cancel or on no
		/// color. Otherwise the passed CColor is updated in place, or a new one is made when it was
		/// null.
		/// </summary>
		CColor InputSelectColor(bool input, CColor cc, string title, bool direct)
		{
			Color? color = cc != null ? (Color?)Color.FromArgb(cc.Argb) : null;
			bool bSave = bKeep;
			// bKeep is saved and restored around the dialog, so the panel's deactivate handler
			// does not hide it.
			bKeep = true;  // ダイアログへのフォーカス移行で閉じてしまうため
			bool ok = input ? Program.InputColor(this, ref color, title) : Program.SelectColor(this, ref color, title, direct);
			bKeep = bSave;
			if (!ok || color == null)
			{
				return null;
			}
			if (cc == null)
			{
				cc = new CColor();
			}
			SetColor(cc, color.Value);
			return cc;
		}

		void SetColor(CColor cc, Color color)
		{
			// The name and palette are derived from the same ARGB value, so all three fields
			// always stay consistent.
			int argb = color.ToArgb();
			cc.Argb = argb;
			cc.Name = Program.ColorName(argb);
			cc.Palette = Program.PaletteNameArgb(argb);
		}

		CColor NewColor(int nArgb)
		{
			return new CColor
			{
				Argb = nArgb,
				Name = Program.ColorName(nArgb),
				Palette = Program.PaletteNameArgb(nArgb)
			};
		}
		//===========================================================================================================
		void DesktopPanel_Activated(object sender, EventArgs e)
		{
			activated = true;

			SetColorToolbarAndButtons();
			if (oSave.ShowToolbar == EShowTbar.Active || oSave.ShowToolbar == EShowTbar.MouseOrActive)
			{
				RequestShowToolbar(true);
			}
		}
		//===========================================================================================================
		void DesktopPanel_Deactivate(object sender, EventArgs e)
		{
			activated = false;

			SetColorToolbarAndButtons();
			if (oSave.ShowToolbar == EShowTbar.Active || oSave.ShowToolbar == EShowTbar.MouseOrActive)
			{
				RequestShowToolbar(false);
			}
			// The panel hides on deactivation only when it is ready, not kept, visible, and no
			// context menu is open. The hide timer is stopped first so it cannot act a second
			// time.
			if (DeactivateReady && !bKeep && Visible && !Program.IsContextMenuOpen)
			{
				tmHidePanel.Stop();
				SetNotUse();
			}
		}

		void DesktopPanel_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Any open menus are closed and the panel's busy flag is cleared under the shared lock
			// before the close decision is made.
			Program.CloseAllContextMenuStrip();
			lock (Program.oBusyLock)
			{
				Program.cmdBusy[(int)ECmd.Panel] = false;
			}
			// A user close while Stay is running and Leave is not Exit only hides the panel,
			// unless CloseForm forces a real close.
			bool stayModeAndShow = !CloseForm && e.CloseReason == CloseReason.UserClosing &&
				Stay.stay != null && !(oSave.Leave == ELeave.Exit);
			WindowState = FormWindowState.Normal;  // 最小化されていると終了できません（終了ボタンが無効になる）
			if (stayModeAndShow)
			{
				Hide();
				e.Cancel = true;
				return;
			}
			// On a real close the session handler is removed, AutoDesktop is closed, settings are
			// saved, and then Stay is closed.
			SystemEvents.SessionEnding -= SystemEventsSessionEnding;  // いろいろ防止

			AutoDesktop.CloseIf();
			Program.SaveDataAndStgs();
			if (Stay.stay != null)
			{
				Stay.stay.Close();
			}
		}
		//===========================================================================================================
		internal static bool RemoveDesktopNamed(string sName, out string sError)
		{
			// Matches the first record that has a GUID and exactly this name. The error text is
			// prepared up front and cleared only on success. Returns false when the name is
			// unknown or its GUID is no longer among the current desktops.
			CDesktop cView = loDesktop.Find(v => v.Guid != null && v.Name == sName);
			sError = "デスクトップを削除できません。指定された名前が見つかりません。値: " + sName;
			if (cView == null)
			{
				return false;
			}
			int index = Array.FindIndex(Program.DesktopGuids, g => g == cView.Guid);
			if (index == -1)
			{
				return false;
			}
			Program.VDManagerInternal.RemoveDesktopTh(index);  // main thread
			sError = null;
			return true;
		}

		void cmsBtKeepOpening(object sender, CancelEventArgs e)
		{
			TipA.HideAndCancel();
			// Holding Shift while the menu opens shows the main panel menu at the cursor instead.
			if ((ModifierKeys & Keys.Shift) != 0)
			{
				cmsPanel.Show(Cursor.Position);
				e.Cancel = true;
				return;
			}
		}

		void cmsBtKeepItemClicked(object sender, ToolStripItemClickedEventArgs e)
		{
			cmsBtKeep.Close();

			ToolStripItem tsi = e.ClickedItem;

			// Keep and TopMost toggle a state, call SetKeep and return without SetToolStripItem.
			// The other items update oSave or the window and then refresh the clicked item.
			if (tsi == tsmiKeep || tsi == tsmiTopMost)
			{
				if (tsi == tsmiKeep)
				{
					bKeep = !bKeep;
				}
				else
				{
					SetTopMost(!oSave.TopMost);
				}
				SetKeep();
				return;
			}
			else if (tsi == tsmiLeaveMinimize)
			{
				oSave.Leave = ELeave.Minimize;
			}
			else if (tsi == tsmiLeaveClose)
			{
				oSave.Leave = ELeave.Close;
			}
			else if (tsi == tsmiLeaveExit)
			{
				oSave.Leave = ELeave.Exit;
			}
			else if (tsi == tsmiClosePanel)
			{
				Close();
			}
			else if (tsi == tsmiMinimize)
			{
				WindowState = FormWindowState.Minimized;
			}
			else if (Program.develop)
			{
				Library.MsgBoxA.MBox(this, "cmsBtKeep_ItemClicked(): TODO !! " + tsi.Name);
				return;
			}
			SetToolStripItem(tsi);
		}

		void InitDataAndSettings()
		{
			string appVersion = "8.11.0.0";

			// Loading is skipped when a settings reset has been requested. A load error is thrown
			// as an exception.
			if (InitStgsOrCancel != DialogResult.Yes)
			{
				oSave = (CSave)Library.CDataAndSettings.Load(Program.MyDataDir, xmlName, typeof(CSave), out bool _, out string error);
				if (error != null)
				{
					throw (new Exception(error));
				}
				if (oSave != null && oSave.Version != appVersion)
				{
					DialogResult ret = Program.VersionDiffDialog(xmlName, oSave.Version, appVersion);
					// On a version mismatch, No keeps the loaded data and Yes discards it for
					// defaults. Any other answer sets Cancel and returns, leaving the remaining
					// fields unset.
					switch (InitStgsOrCancel = ret)
					{
						case DialogResult.No:
							break;
						case DialogResult.Yes:
							oSave = null;
							break;
						default:
							InitStgsOrCancel = DialogResult.Cancel;
							return;
					}
				}
			}

			FirstTimeOrInitStgs = oSave == null;
			if (FirstTimeOrInitStgs)
			{
				oSave = new CSave();  // 初期値
				// DtStgsMode is on by default only when the virtual desktop manager is
				// unavailable.
				oSave.DtStgsMode = !Program.CanVDManager;
			}

			if (oSave.DtIcon == null)
			{
				oSave.DtIcon = new CSaveDesktopIcon();
			}
			else
			if (oSave.DtIcon.Names != null)
			{
				List<string> loName = oSave.DtIcon.Names;
				for (int i = 0; i < loName.Count; i++)
				{
					// Tabs in icon names are held as U+0010 in memory; SaveDataAndStgs turns them
					// back into tabs before writing.
					loName[i] = loName[i].Replace('\t', '\u0010');
				}
			}

			ForeColor = Color.FromArgb(oSave.ForeColor);
			bool trun = oSave.Transparent;
			// The saved transparency is captured and the stored flag cleared before
			// SetBackColorTransparent receives the captured value.
			oSave.Transparent = false;
			SetBackColorTransparent(trun, false);
			Opacity = oSave.Opacity;
			ShowInTaskbar = oSave.ShowInTaskbar;

			if (oSave.BtConfigImage == null)
			{
				oSave.BtConfigImage = new CBtConfig
				{
					WidthMax = 500,
					SizeMin = "D : 45",
					TextAlignment = ContentAlignment.BottomRight,
					TextEdge = true,
					WhiteBlackRatio = 0F
				};
			}
			BtConfig = oSave.BtConfigImage;
			if (oSave.BtConfigNotImage == null)
			{
				oSave.BtConfigNotImage = new CBtConfig
				{
					WidthMax = 500,
					SizeMin = "D, 45",
					TextAlignment = ContentAlignment.BottomRight,
					TextEdge = false,
					WhiteBlackRatio = 0F
				};
			}
			// Both button configs get a DPI-scaled maximum width, whichever one is active.
			foreach (CBtConfig bc in new[] { oSave.BtConfigImage, oSave.BtConfigNotImage })
			{
				bc.WidthMaxScl = DpiScl(bc.WidthMax);
			}

			bool ignoreSizeMinParse = false;
			// Each SizeMin string is parsed with BtConfig pointing at its own config, and both
			// share one ignore flag. BtConfig then settles on the image config only when the
			// button background is Image.
			BtConfig = oSave.BtConfigImage;
			ReadBtSizeMin(BtConfig.SizeMin, ref ignoreSizeMinParse);
			BtConfig = oSave.BtConfigNotImage;
			ReadBtSizeMin(BtConfig.SizeMin, ref ignoreSizeMinParse);

			BtConfig = oSave.DtBtBack == EDtBtBack.Image ? oSave.BtConfigImage : oSave.BtConfigNotImage;
			DesktopIconName(true);
			ToolBtTextSa = oSave.ToolBtText.Split(new char[] { ',' });
			BtColorBack = DtBtBackColor(oSave.BtColorBack);
			ToolBtFont = Program.GetFont(oSave.ToolBtFont, oSave.ToolBtFontSize, oSave.ToolBtFontStyle);
			BtFont = Program.GetFont(oSave.BtFont, oSave.BtFontSize, oSave.BtFontStyle);
			bKeep = oSave.Keep;
			oBtColorCurrent = Color.FromArgb(oSave.BtColorCurrent);

			BtTextEdge = new Library.ButtonA.CTextEdge
			{
				Edge = (Library.ButtonA.ETextEdge)(BtConfig.TextEdge ? 2 : 0),
				Distance = oSave.BtTextEdgeDistance,
				Softness = oSave.BtTextEdgeSoftness
			};
			BtTextPadding = new Padding(
				DpiScl(oSave.BtTextPaddingL),
				DpiScl(oSave.BtTextPaddingT),
				DpiScl(oSave.BtTextPaddingR),
				DpiScl(oSave.BtTextPaddingB)
			);

			// With no saved default view, the current desktop's background becomes the default.
			if (oSave._DefaultView == null)
			{
				oDefaultView = CurrentDesktopView(true);
			}
			// A missing or nonexistent color-image folder falls back to "color" under the data
			// folder.
			if (oSave.ColorToImageDir == null || !Directory.Exists(oSave.ColorToImageDir))
			{
				oSave.ColorToImageDir = Path.Combine(Program.MyDataDir, "color");
			}

			loDesktop = oSave.loDesktop ?? new List<CDesktop>();
			loHideIcon = oSave.DtIcon.loHide ?? new List<CDesktopIcon>();

			if (oSave.DtIcon.HideMoveDelay <= 0)
			{
				oSave.DtIcon.HideMoveDelay = 500;  // 正数でないと Interval = 0 にしたときに例外になる
			}
			tmIconMove.Interval = oSave.DtIcon.HideMoveDelay;

			// On first run, when Program.Late16299 is false, hidden icons are parked at a fixed X
			// of -20000.
			if (FirstTimeOrInitStgs && !Program.Late16299)
			{
				oSave.DtIcon.HidePos = EHideIcon.Fixed;
				oSave.DtIcon.HideFixedX = -20000;
				oSave.DtIcon.HideFixedY = 0;
			}

			if (oSave.MyDesktop == null)
			{
				oSave.MyDesktop = new CMyDesktop();
			}
			if (oSave.MyDesktop.Items == null)
			{
				oSave.MyDesktop.Items = new CMyDesktopItem[oSave.MyDesktop.BankSize];
			}
			// Bank selects the active item; in DtStgsMode an empty slot is filled from the current
			// desktop.
			MyDtItem = oSave.MyDesktop.Items[oSave.MyDesktop.Bank];
			if (oSave.DtStgsMode && MyDtItem == null)
			{
				MyDtAddCurrentDesktop(false);
			}

			CImage ci = CurrentDesktopView(false) as CImage;
			if (ci != null)
			{
				oSave.LastImage = ci;
			}

			saKeyCmd = new string[KeyCmdLength];
			// All key options fall back to defaults when the stored array is missing or its length
			// differs from KeyCmdLength; a single null option falls back to its own default.
			bool newKeyItems = oSave.KeyCommand == null || !(oSave.KeyCommand.Items.Length == KeyCmdLength);
			CKeyCmdItem[] oKey = newKeyItems ? null : oSave.KeyCommand.Items;
			for (int i = 0; i < KeyCmdLength; i++)
			{
				saKeyCmd[i] = newKeyItems || oKey[i].Option == null ? saKeyCmdDefault[i] : oKey[i].Option;
			}
			if (newKeyItems) new CKeyCommand();

			UpdateLoDesktop();

			// On first run in virtual-desktop mode with an image background, each desktop gets its
			// own view. An empty wallpaper path becomes the system desktop color; otherwise an
			// image view copies the current style and tile. This assumes loDesktop[i] matches
			// virtual desktop i.
			if (FirstTimeOrInitStgs && !oSave.DtStgsMode && VirtualDtManager.GetWallpaperPath != null)
			{
				CImage sci = CurrentDesktopView(false) as CImage;
				if (sci != null)
				{
					for (int i = 0; i < loDesktop.Count; i++)
					{
						CDesktop d = loDesktop[i];
						object vd = VirtualDtManager.GetVirtualDesktopAtAsy(i);
						string file = VirtualDtManager.GetWallpaperPath(vd);
						object view;
						if (string.IsNullOrEmpty(file))
						{
							int colori = Program.DesktopColor.ToArgb();
							string name = null;
							string palette = null;
							name = Program.ColorName(colori);
							palette = Program.PaletteNameArgb(colori);
							view = (new CColor { Argb = colori, Name = name, Palette = palette });
						}
						else
						{
							view = new CImage { File = file, Style = sci.Style, Tile = sci.Tile };
						}
						d.View = view;
					}
				}
			}
		}
		internal void SaveDataAndStgs()
		{
			oSave.Version = "8.11.0.0";
			oSave.Date = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss zzz");

			// When minimized or maximized, RestoreBounds supplies the normal position.
			Point loca = (int)WindowState == (int)FormWindowState.Normal ? Location : RestoreBounds.Location;
			oSave.LocationX = loca.X;
			// With the toolbar hidden, Y is moved up by the toolbar height; for example, a toolbar
			// 30 high with Y = 100 stores 70.
			oSave.LocationY = oSave.showToolbar ? loca.Y : loca.Y - pnToolbar.Height;  // Y はボタン部分が登録される
			oSave.Keep = bKeep;

			// The current desktop's icon layout is saved unless Library.CDt.Proc_ exists and has
			// exited. In virtual-desktop mode a missing record for the current GUID is created
			// first.
			if (Library.CDt.Proc_ == null || !Library.CDt.Proc_.HasExited)
			{
				CDesktop cd = null;
				if (oSave.DtStgsMode)
				{
					cd = MyDtItem.Dts[MyDtItem.CurrentIndex];
				}
				else
				{
					Guid guid = Program.CurrentDesktopGuid;
					cd = GetDesktop(guid);
					if (cd == null)
					{
						cd = new CDesktop { Guid = guid };
						loDesktop.Add(cd);
					}
				}
				SaveDesktopIcon(cd);
			}
			oSave.loDesktop = loDesktop;

			DesktopIconName(false);  // 位置情報セーブ
			LoHideIconRemoveNotExist(DtIcon.GetNameAndPositionAll());  // 再起動したときに正しいアイコンの場所を覚えておくように
			oSave.DtIcon.loHide = loHideIcon;

			oSave.ForeColor = ForeColor.ToArgb();
			// The back color is stored only when the panel is not transparent.
			if (!oSave.Transparent)
			{
				oSave.BackColor = this.BackColor.ToArgb();
			}
			oSave.Opacity = Opacity;
			oSave.ShowInTaskbar = ShowInTaskbar;
			// The padding is converted back to unscaled units, mirroring DpiScl at load time.
			oSave.BtTextPaddingL = DpiUnS(BtTextPadding.Left);
			oSave.BtTextPaddingR = DpiUnS(BtTextPadding.Right);
			oSave.BtTextPaddingT = DpiUnS(BtTextPadding.Top);
			oSave.BtTextPaddingB = DpiUnS(BtTextPadding.Bottom);

			if (oSave.DtIcon.Names != null)
			{
				List<string> loName = oSave.DtIcon.Names;
				for (int i = 0; i < loName.Count; i++)
				{
					loName[i] = loName[i].Replace('\u0010', '\t');
				}
			}
			Library.CDataAndSettings.Save(Program.MyDataDir, xmlName, oSave, Program.SerializeBinary, Program.oSave.SaveStgsPrev, out string error);
			// Save errors are shown only in develop mode.
			if (error != null && Program.develop)
			{
				Library.MsgBoxA.MBox(error);
			}
		}

		void ApplyDesktopView()
		{
			CDesktop cdt;
			if (oSave.DtStgsMode)
			{
				cdt = MyDtItem.Dts[MyDtItem.CurrentIndex];
			}
			else
			{
				int index = Program.CurrentDesktopIndex;
				// In virtual-desktop mode the button list is used while the panel is visible, and
				// the stored list otherwise.
				cdt = Visible ? loDtButton[index].Desktop : GetDesktop(index);
			}

			object view = cdt != null ? cdt.View : null;
			ApplyDesktopView(view);
		}

		internal void ApplyDesktopView(object view)
		{
			// The pending view timer is stopped, and nothing happens when the requested view
			// already matches the current background.
			tmView.Stop();  // ちらつき軽減のため終了
			if (view == null && oSave.SwitchDefaultView)
			{
				view = oDefaultView;
			}
			if (IsSameView(CurrentDesktopView(false), view))
			{
				return;
			}
			if (view is CColor)
			{
				CColor cc = (CColor)view;
				Color color = Color.FromArgb(cc.Argb);
				// A color is also written as a one-pixel bitmap and set as the wallpaper with
				// style "2". The first time, SetWallPaperImage is called with 0 before 3.
				// ColorToImageView remembers the last color applied this way.
				if (oSave.ColorToImage)
				{
					ColorToImageFile = GetColorToImageFile(cc, out bool _);
					bool firstXp = ColorToImageView == null;
					if (firstXp)
					{
						ColorToImageView = new CColor();
					}
					ColorToImageView.Argb = cc.Argb;
					ColorToImageView.Name = cc.Name;
					ColorToImageView.Palette = cc.Palette;

					CImage im = new CImage
					{
						File = ColorToImageFile,
						Style = "2",
						Tile = "0"  // なし
					};
					if (firstXp)
					{
						Program.SetWallPaperImage(im, 0);
					}
					Program.SetWallPaperImage(im, 3);
				}
				Program.SetSimpleColor(color, true, true, oSave.ColorToImage);
			}
			else if (view is CImage)
			{
				CImage ci = (CImage)view;
				string file = ci.File;
				bool exists = File.Exists(file);
				string error = !exists ? "画像ファイルが見つかりません。" : null;
				if (exists)
				{
					exists = Program.SetWallPaperImage(ci);
				}
				// A missing file or a failed set stores the background actually on screen into the
				// current desktop's record, refreshes as a menu change would, and then reports the
				// file.
				if (!exists)
				{
					Guid guid = Program.CurrentDesktopGuid;
					CDesktop cViewExist = GetDesktop(guid);
					if (cViewExist == null)
					{
						cViewExist = NewDesktopAndAddLo(guid);
					}
					cViewExist.View = CurrentDesktopView(true);
					if ((int)oSave.DtBtBack != 0 || Program.oSave.ShowTipDetail)
					{
						UpdateDesktopPanel();
					}
					if (oSave.DtStgsMode)
					{
						SetTaskbarText();
						if ((Program.oSave.IconNum & EIconNum.App) != 0)
						{
							Program.SetAppIcon();
						}
						SetMenuMyDesktop();
					}
					Library.MsgBoxA.MBox("デスクトップの背景を設定できません。" + error + "\r\n" + file);
				}
			}
		}

		string GetColorToImageFile(CColor vi, out bool exists)
		{
			// The file name is the RGB part in six hex digits, so Argb 0xFF336699 gives
			// "336699.bmp". A one-pixel bitmap is written only when the file is absent; exists
			// reports whether it was already there.
			string file = Path.Combine(oSave.ColorToImageDir, string.Format("{0:x6}.bmp", vi.Argb & 0xffffff));
			exists = File.Exists(file);
			if (!exists)
			{
				using (Bitmap bmp = new Bitmap(1, 1))
				{
					bmp.SetPixel(0, 0, Color.FromArgb(vi.Argb));
					bmp.Save(file);
				}
			}
			return file;
		}
	}
	#endregion
}
