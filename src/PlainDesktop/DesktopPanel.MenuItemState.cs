/*
 * Keeps the panel's context-menu items in step with the saved settings. SetToolStripItem(null)
 * does the setup work: it builds item arrays, copies the sort entries into two more dropdowns,
 * wires closing and key handlers, turns icon-size captions into Tags and fills the hide-position
 * submenu. It then calls itself once per item in a long list to give each its first state. Called
 * with one item, it finds that item in a long if/else chain and sets its Checked, CheckState,
 * Enabled, Visible or Text from oSave, Program.oSave, BtConfig or the form itself. Items that
 * belong to one choice group are refreshed together, so all their marks agree after any one of
 * them changes.
 */
using System;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Json;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices.ComTypes;
using System.Security.AccessControl;
using System.Windows.Forms;
using System.Xml.Serialization;
using Microsoft.Win32;
using MsgBox = Library.MsgBoxA;
using Library;
using static Library.Util;
using static Library.TooltipA;
using VirtualDesktop;

#pragma warning disable CA1416 // プラットフォームの互換性を検証
#pragma warning disable CA1417 // プラットフォームの互換性を検証

namespace PlainDesktop;

partial class DesktopPanel : Form {

	/// <summary>
	/// A null argument runs setup and returns early; a non-null argument refreshes only the branch
	/// that matches that item. The setup path re-enters this method for each listed item, so every
	/// branch below must work before the menus are first shown.
	/// </summary>
	void SetToolStripItem(ToolStripItem? tsi) {
		if (tsi is null) {
			// Runs before any item is refreshed, since the recursive calls below set texts on
			// these items.
			InitTsmiFont();

			//[>] 設定
			tsmiColors = new ToolStripMenuItem[] {
				tsmiForeColor, tsmiBackColor, tsmiToolBarActiveColor, tsmiBtBackColor, tsmiBtColorCurrent, tsmiBtColorMouseEnter, tsmiBtColorFocus, tsmiMenuBackColor, tsmiTooltipBackColor, tsmiIconColor
			};
			// Must be assigned before the refresh loop below, because the tsmiBarShow branch walks
			// this array to enable or disable the taskbar-caption items.
			tsmiTaskbars = new ToolStripMenuItem[] {
				tsmiBarNumber, tsmiBarNumTotal, tsmiBarName, tsmiBarNameNumber, tsmiBarNameNumTotal, tsmiBarTotalName, tsmiBarMyName
			};
			SetTsiEnableShowButton();
			SetMenuKeyCommand();

			//[>] アイコン表示順
			var items = tsmiIconSort.DropDownItems;
			// Layout is suspended on both target dropdowns while items are added, then resumed
			// with false so that no layout pass runs yet.
			tsmiIconSlSort.DropDown.SuspendLayout();
			tsmiDtIconSort.DropDown.SuspendLayout();
			// Copies each tsmiIconSort caption into tsmiIconSlSort and tsmiDtIconSort in the same
			// order. The sort branches below index these collections and iconSorts with one shared
			// i, so the counts and order have to stay equal.
			for (int i = 0; i < items.Count; i++) {
				string txt = items[i].Text;
				tsmiIconSlSort.DropDownItems.Add(new ToolStripMenuItem(txt));
				tsmiDtIconSort.DropDownItems.Add(new ToolStripMenuItem(txt));
			}
			tsmiIconSlSort.DropDown.ResumeLayout(false);
			tsmiDtIconSort.DropDown.ResumeLayout(false);
			tsmiIconSlSort.DropDownItemClicked += IconSortDropDownItemClicked;

			//[>] 初期化
			foreach (var tsi2 in new ToolStripItem[] {
				tsmiBtRemove, tsmiBtMove, tsmiMyDtRevert, tsmiMyDtApplyDt, tsmiKeep, tsmiSwitchDefault, tsmiViewSetAuto, tsmiDtIconHideMenu, tsmiDtIconLayout, tsmiDtIconSize, tsmiDtIconStyle, tsmiRefreshLayout, tsmiRefreshSize, tsmiRefreshName,
				tsmiDtIconWarn, tsTbDtIconDistance, tsmiDtIconName1, tsTbDtIconOffset, tsmiColorMenu, tscbNamelessHeader, tstbWidthMax, tsmiBtNameShow, tsmiBtTextEdge, tsmiBtTextBack, tsmiBtTextFont, tsmiBtTextAlignment, tsmiBtNameResetAll,
				tsmiDtBtImage, tstbBtSizeMin, tsmiBtComSize, tsmiBtArrange, tsmiBarShow, tsmiBarNumber, tscbBtTextCurrentDt, tsmiDisableAnimation, tsmiColorToImage, tsmiAdjColorInput,
				tsmiDtIconShApply, tsmiDtIconShBackA, tsmiDtIconShLup, tsmiDtIconShMove, tsmiDtIconShBackLF, tsmiDtIconShSize, tsmiDtIconShName, tsmiDtIconShSwHide, tsmiDtIconShSwSelect,
				tsmiShowTipDetail, tsmiDtIconShHideMove,
				tsmiPanelDtStgsMode, tsmiStartPanel, tsmiApplyViewPanelStartIf, tsmiReadImagePanelStart,
				tsmiTtEnabled, tsmiTtNotHideMouseIn, tsmiTtNotHideDuration, tsmiTtShowAlways, tsmiTtPosition, tsmiTtPositionMenu,
				tsTbTtShowDuration, tsTbTtShowDelay, tsTbTtShowOpaTime, tsTbTtHideDelay, tsTbTtHideOpaTime, tsTbTtOpaInterval, tsmiSerializeBin, tsmiSaveStgsPrev,
				//[!] ハンドラ登録やタグ設定が必要ないものだけにする
				tsmiMenuIconSelect, tsmiMenuIconMove, tsmiMenuSortValue, tsmiMenuMyDtApply, tsmiMenuMyDtPrepare,
				tsTbOpacity, tsTbToolBtText, tsTbToolBtSizeFactor, tsCbBtBorder, tsCbBtBorderCurrent, tsTbBtMarginFactor, tsmiSlideShow, tsTbMyDtBankSize, tsTbBrightLevel, tsTbHideDealy,
				tsTbBtWBRatio, tsTbAvertAniMax, tsTbGetDtViewDelay, tsTbIconHideMvDelay, tsTbBtEdgeDistance, tsTbBtEdgeSoftness, tsTbImageCacheMax, tsTbImageCacheImgSz, tsTbTipPathLenMax,
				tsmiAlignTopLeft, tsmiBtTextAlignLeft, tsTbBtTextPadding,
				tsmiBtFocusClick, tsmiShowButton, tsmiShowToolbar, tsmiNormalToolbar, tsmiBtKeepTopMost, tsmiTransparentToolbar,
				tsmiIconSort, tsmiDtIconSort,
				tsmiMenuAck, tsmiIconNumNotify, tsmiIconNumPanel, tsmiIconNumApp,
				tsmiFeatureIcon, tsmiFeatureMyDt, tsmiFeatureAutoDt,
				tsmiDesktopIcon, tsmiIcon,
				tsmiDtIconShProc, tsmiAdjust, tsmiBackColor }) SetToolStripItem(tsi2);
			// The simple/image toggle item belongs to another object and is only retitled when
			// Stay.stay exists. The text from MenuText is appended only when menu access keys are
			// enabled.
			if (Stay.stay is not null) {
				var s_tsmi = Stay.stay.TsmiSimple;
				MenuText(s_tsmi, out string txt);
				string txt2 = "単色・画像切替 ";
				if (Program.oSave.MenuAccessKey != EAccessKey.None) txt2 += txt;
				s_tsmi.Text = txt2;
			}
			// Uses the same rule as the tsmiAdjust branch, which sets this item's visibility again
			// whenever that item is refreshed.
			tsmiIconShowLayout.Visible = Program.oSave.Adjust;

			//[!] 表示する前に生成が必要
			foreach (var tsmiDrop in new ToolStripMenuItem[] { tsmiIcon, tsmiIconSize, tsmiIconSizeShell, tsmiIconHide, tsmiIconSort, tsmiIconSelect, tsmiIconSlSort, tsmiDtIconSort, tsmiMyDtDelete, tsmiMyDtOrder, tsmiIconMove, tsmiIconFitGrid, tsmiDtIconShProc, tsmiKeyCmd, tsmiAdjust, tsmiColor }) {
				// Each of these dropdowns gets the shared DropDownClosing handler.
				tsmiDrop.DropDown.Closing += DropDownClosing;
			}

			// Enum.GetValues returns the values sorted by their numeric value, and item i is
			// matched to aPrcs[i]. The dropdown order must therefore follow that numeric order,
			// and the dropdown can hold no more items than the enum has values, or aPrcs[i]
			// throws.
			EIconShPrc[] aPrcs = (EIconShPrc[])Enum.GetValues(typeof(EIconShPrc));
			items = tsmiDtIconShProc.DropDownItems;
			for (int i = 0; i < items.Count; i++) {
				((ToolStripMenuItem)items[i]).Checked = IsBitDtIconShowChange(aPrcs[i]);
			}

			//[>] アイコンサイズ
			foreach (var sizeItem in tsmiIconSize.DropDownItems) {
				// Separators and other non-menu items are skipped.
				if (sizeItem is ToolStripMenuItem tsm) {
					string strText = tsm.Text;
					// Only captions containing '≒' or '＝' carry a size; any other caption keeps
					// its existing Tag.
					int i = strText.IndexOf('≒');
					if (i == -1) i = strText.IndexOf('＝');    //[o] 他バリエーション
					// The number is taken from position 2 up to the " (&" access-key suffix, or up
					// to the end of the text. For example, "≒ 48 (&4)" has the suffix at index 4,
					// so len = 2 and Substring(2, 2) gives "48", stored as int 48. int.Parse
					// throws if those characters are not an integer.
					if (i != -1) {
						i = strText.IndexOf(" (&");
						int len = (i > 0 ? i : strText.Length) - 2;
						// The parsed size becomes the item's Tag.
						tsm.Tag = int.Parse(strText.Substring(2, len), NumberStyles.Integer, null);
					}
				}
			}

			//[>] デスクトップ指定表示
			bool bCanVDManager = Program.CanVDManager;
			// These default-view items are only shown when the virtual desktop manager is usable.
			foreach (var tsi2 in new ToolStripItem[] { tsmiSwitchDefault, tsmiViewSetDefault, tsmiViewColorDefaultInput, tsmiViewColorDefaultSelect, tsmiViewImageDefault, tss02, tsmiViewResetAll })
				tsi2.Visible = bCanVDManager;

			//[>] アイコン位置
			tsmiDtIconHide.DropDownItemClicked += static (sndr, ea) => { return; };
			// Each entry's array index is used as its Tag and compared with (int)HidePos, so this
			// order has to match the numeric values of the hide-position enum.
			string[] apsPos = new string[] {
				"移動しない (&N)",
				"パネル位置 (&P)",
				"デスクトップ左上端 (&A)",
				"デスクトップ右上端 (&B)",
				"デスクトップ左下端 (&C)",
				"デスクトップ右下端 (&D)",
				"デスクトップ中心 (&E)",
				"固定位置 (&F)",
			};
			// Items are appended on every setup run; the hide-position dropdown receives one item
			// per array entry.
			for (int i = 0; i < apsPos.Length; i++) {
				string txt = apsPos[i];
				var tsm = (ToolStripMenuItem)tsmiDtIconHidePos.DropDownItems.Add(txt);
				tsm.Tag = i;
				tsm.Checked = i == (int)oSave.DtIcon.HidePos;
				// The last entry, index 7, is the fixed-position choice. It gets a tooltip and
				// hosts the tstbHidePosFixed text box as its own submenu, which starts out showing
				// the stored X and Y.
				if (i == 7) {
					TipA.SetTooltip(tsm, "位置X, 位置Y で指定します。\r\n値は［Enter］で読み取ります。");
					tstbHidePosFixed.Text = $"{oSave.DtIcon.HideFixedX}, {oSave.DtIcon.HideFixedY}";
					tsm.DropDownItems.Add(tstbHidePosFixed);
					// Only Enter acts, and it is marked handled. Every other key returns at once
					// and is typed into the box normally.
					tstbHidePosFixed.KeyPress += (sender, ea) => {
						if (ea.KeyChar != '\r') return;
						ea.Handled = true;
						// The normalized text must split into exactly two integers. For example,
						// "120, 300" gives x = 120 and y = 300; the space before 300 is allowed
						// because NumberStyles.Integer accepts leading and trailing white space.
						// "1,000, 20" splits into three parts and is rejected.
						string[] pt = Program.NormalizeString(tstbHidePosFixed.Text).Split(',');
						// On success, the coordinates are stored, the panel menu is closed and the
						// Fixed position is applied. On failure, nothing is stored.
						if (pt.Length == 2 && int.TryParse(pt[0], NumberStyles.Integer | NumberStyles.AllowThousands, null, out int x) && int.TryParse(pt[1], NumberStyles.Integer | NumberStyles.AllowThousands, null, out int y)) {
							oSave.DtIcon.HideFixedX = x;
							oSave.DtIcon.HideFixedY = y;
							cmsPanel.Close();
							SetDtIconHidePos(EHideIcon.Fixed);
						}
						// Runs in both cases, so the box always ends up showing the stored
						// coordinates, which undoes invalid input.
						tstbHidePosFixed.Text = $"{oSave.DtIcon.HideFixedX}, {oSave.DtIcon.HideFixedY}";
					};
				}
			}

			//[>] マウスで消すメニュー対策
			tsmiMenuSortValue.MouseEnter += (o, e) => tsmiMenu.DropDown.AutoClose = false;
			tsmiMenuSortValue.MouseLeave += (o, e) => tsmiMenu.DropDown.AutoClose = true;
			return;
		}

		// tsmi is null for items that are not ToolStripMenuItem, such as text boxes and combo
		// boxes. The branches that compare tsmi therefore never match those items.
		var tsmi = tsi as ToolStripMenuItem;

		// In desktop-settings mode, the caption gets the 設定 prefix and the tooltip drops the Ctrl
		// line.
		if (tsi == tsmiBtRemove) {
			bool b = oSave.DtStgsMode;
			tsi.Text = (b ? "設定" : null) + "削除 (&R)";
			TipA.SetTooltip(tsmiBtRemove, "[Shift] では確認ダイアログ非表示。" + (b ? null : "\r\n[Ctrl] ではフォールバック指定切替。"));
			// The dropdown is cleared on each refresh so that the grey fallback marker is added at
			// most once. It only appears when settings mode is off and Fallback is set.
			tsmiBtRemove.DropDownItems.Clear();
			if (!b && oSave.Fallback) {
				ToolStripMenuItem tsm = new("フォールバック");
				tsm.BackColor = Color.LightGray;
				tsmiBtRemove.DropDownItems.Add(tsm);
			}
		}
		else if (tsi == tsmiBtMove) {
			// Shown in settings mode, or when the virtual desktop manager offers a MoveDesktop.
			tsmiBtMove.Visible = oSave.DtStgsMode || VirtualDtManager.MoveDesktop is not null;

		} else if (tsi == tsmiMyDtRegist) {
			SetMenuMyDesktop();

		} else if (tsi == tsmiMyDtRevert) {
			// Enabled only when a revert entry is stored. The tooltip text comes from
			// GetMyDesktopText for that entry.
			tsi.Enabled = oSave.MyDesktop.Revert is not null;
			GetMyDesktopText(oSave.MyDesktop.Revert, out _, out string tpText);
			TipA.SetTooltip(tsmiMyDtRevert, tpText);

		} else if (tsi == tsmiMyDtApplyDt) {
			tsmiMyDtApplyDt.Visible = oSave.MyDesktop.ShowMenuApplyDt;
			// Runs after this item's visibility has been updated.
			SetTss21Visible();

		} else if (tsi == tsmiKeep || tsi == tsmiTopMost) {
			// Both items are refreshed together by SetKeep.
			SetKeep();
		} else if (tsi == tsmiLeaveMinimize || tsi == tsmiLeaveClose || tsi == tsmiLeaveExit) {
			// One leave choice is stored, so exactly one of these three items is checked,
			// whichever of them was passed in.
			tsmiLeaveMinimize.Checked = oSave.Leave == ELeave.Minimize;
			tsmiLeaveClose.Checked    = oSave.Leave == ELeave.Close;
			tsmiLeaveExit.Checked     = oSave.Leave == ELeave.Exit;

		} else if (tsi == tsmiDtIconLayout) {
			// This item and the next two per-desktop options are only enabled while EachDt is on;
			// their checks keep the stored value even while disabled.
			tsmiDtIconLayout.Checked = oSave.DtIcon.EachDtLayout;
			tsmiDtIconLayout.Enabled = oSave.DtIcon.EachDt;

		} else if (tsi == tsmiDtIconHideMenu) {
			tsmiDtIconHideMenu.Checked = oSave.DtIcon.Hide;

		} else if (tsi == tsmiDtIconSize) {
			tsmiDtIconSize.Checked = oSave.DtIcon.EachDtSize;
			tsmiDtIconSize.Enabled = oSave.DtIcon.EachDt;

		} else if (tsi == tsmiDtIconStyle) {
			tsmiDtIconStyle.Checked = oSave.DtIcon.EachDtStyle;
			tsmiDtIconStyle.Enabled = oSave.DtIcon.EachDt;

		} else if (tsi == tsmiRefreshLayout) {
			tsmiRefreshLayout.Checked = oSave.DtIcon.RefreshLayout;

		} else if (tsi == tsmiRefreshSize) {
			tsmiRefreshSize.Checked = oSave.DtIcon.RefreshSize;

		} else if (tsi == tsmiRefreshName) {
			tsmiRefreshName.Checked = oSave.DtIcon.RefreshName;

		} else if (tsi == tsmiDtIconWarn) {
			var sdi = oSave.DtIcon;
			// Shows all three warnings as one tri-state item: all on gives Checked, some on gives
			// Indeterminate, none on gives Unchecked. For example, only WarnOutArea set gives
			// Indeterminate.
			tsmiDtIconWarn.CheckState = sdi.WarnLineup && sdi.WarnMultiLine && sdi.WarnOutArea ? CheckState.Checked : ((sdi.WarnLineup || sdi.WarnMultiLine || sdi.WarnOutArea) ? CheckState.Indeterminate : CheckState.Unchecked);

		} else if (tsi == tsTbDtIconDistance) {
			// Shows the four distance values joined by ", " in D X, D Y, R X, R Y order; the
			// grid-offset box below uses the same layout.
			tsi.Text = oSave.DtIcon.DistanceDX + ", " + oSave.DtIcon.DistanceDY + ", " + oSave.DtIcon.DistanceRX + ", " + oSave.DtIcon.DistanceRY;

		} else if (tsi == tsmiDtIconName1 || tsi == tsmiDtIconName2 || tsi == tsmiDtIconName3 || tsi == tsmiDtIconName4) {
			// The NameLines value checks at most one of these four items; a value outside 1–4
			// leaves all of them unchecked.
			tsmiDtIconName1.Checked = oSave.DtIcon.NameLines == 1;
			tsmiDtIconName2.Checked = oSave.DtIcon.NameLines == 2;
			tsmiDtIconName3.Checked = oSave.DtIcon.NameLines == 3;
			tsmiDtIconName4.Checked = oSave.DtIcon.NameLines == 4;

		} else if (tsi == tsTbDtIconOffset) {
			tsi.Text = oSave.DtIcon.GridOffsetDX + ", " + oSave.DtIcon.GridOffsetDY + ", " + oSave.DtIcon.GridOffsetRX + ", " + oSave.DtIcon.GridOffsetRY;

		} else if (tsi == tsmiSwitchDefault) {
			tsmiSwitchDefault.Checked = oSave.SwitchDefaultView;

		} else if (tsi == tsmiViewSetAuto) {
			tsmiViewSetAuto.Checked = oSave.SetViewAuto;

		} else if (tsi == tscbNamelessHeader || tsi == tsmiNamelessSet || tsi == tsmiNamelessReset) {
			// An empty header selects the combo's first entry instead of showing blank text.
			if (DefaultDesktopHeader == "") {
				tscbNamelessHeader.SelectedIndex = 0;
			} else {
				tscbNamelessHeader.Text = DefaultDesktopHeader;
			}

		} else if (tsi == tstbWidthMax || tsi == tsmiWidthMaxSet) {
			// "#,0" adds group separators, so 12000 is shown as "12,000" with the current
			// culture's separator.
			tstbWidthMax.Text = $"{BtConfig.WidthMax:#,0}";

		} else if (tsi == tsmiDtBtImage || tsi == tsmiDtBtColor || tsi == tsmiDtBtNone) {
			tsmiDtBtImage.Checked = oSave.DtBtBack == EDtBtBack.Image;
			tsmiDtBtColor.Checked = oSave.DtBtBack == EDtBtBack.Color;
			tsmiDtBtNone.Checked  = oSave.DtBtBack == EDtBtBack.None;

		} else if (tsi == tsmiBtNameShow) {
			tsmiBtNameShow.Checked = BtConfig.ShowName;

		} else if (tsi == tsmiBtTextEdge) {
			// The text edge, text back, font, alignment and reset-all items are only enabled while
			// button names are shown.
			tsmiBtTextEdge.Checked = BtConfig.TextEdge;
			tsmiBtTextEdge.Enabled = BtConfig.ShowName;

		} else if (tsi == tsmiBtTextBack) {
			tsmiBtTextBack.Checked = BtConfig.TextBack;
			tsmiBtTextBack.Enabled = BtConfig.ShowName;

		} else if (tsi == tsmiBtTextFont) {
			tsmiBtTextFont.Enabled = BtConfig.ShowName;

		} else if (tsi == tsmiBtTextAlignment) {
			tsmiBtTextAlignment.Enabled = BtConfig.ShowName;

		} else if (tsi == tsmiBtNameResetAll) {
			tsmiBtNameResetAll.Enabled = BtConfig.ShowName;

		} else if (tsi == tstbBtSizeMin || tsi == tsmiBtSizeMinSet) {
			tstbBtSizeMin.Text = BtConfig.SizeMin;

		} else if (tsi == tsmiBtComSize) {
			tsmiBtComSize.Checked = oSave.BtCommonSize;

		} else if (tsi == tsmiColorMenu || tsi == tsmiColorMenuNone || tsi == tsmiColorMenuInput || tsi == tsmiColorMenuSelect || tsi == tsmiColorMenuBoth) {
			// The four radio checks use equality with the stored value, so only the exact value is
			// checked.
			var em_ = oSave.ColorMenu;
			tsmiColorMenuNone.Checked   = em_ == EColorMenu.None;
			tsmiColorMenuInput.Checked  = em_ == EColorMenu.Input;
			tsmiColorMenuSelect.Checked = em_ == EColorMenu.Select;
			tsmiColorMenuBoth.Checked   = em_ == EColorMenu.Both;

			// Visibility uses bit tests instead: any value with the Select bit shows both
			// select-color items, and any value with the Input bit shows both input-color items.
			bool b = (em_ & EColorMenu.Select) != 0;
			tsmiViewColorDefaultSelect.Visible = b;
			tsmiBtViewColorSelect.Visible = b;
			b = (em_ & EColorMenu.Input) != 0;
			tsmiViewColorDefaultInput.Visible = b;
			tsmiBtViewColorInput.Visible = b;

		} else if (tsi == tsmiShowToolbar) {
			var em_ = oSave.ShowToolbar;
			// Hide gives Unchecked and Show gives Checked. Mouse, Active and MouseOrActive all
			// show as Indeterminate, and the exact mode is marked in the submenu below.
			tsmiShowToolbar.CheckState = em_ == EShowTbar.Hide ? CheckState.Unchecked : (em_ == EShowTbar.Show ? CheckState.Checked : CheckState.Indeterminate);
			tsmiShowTbar.Checked = em_ == EShowTbar.Show;
			tsmiShowTbarHide.Checked = em_ == EShowTbar.Hide;
			tsmiShowTbarMouse.Checked = em_ == EShowTbar.Mouse;
			tsmiShowTbarActive.Checked = em_ == EShowTbar.Active;
			tsmiShowTbarMorA.Checked = em_ == EShowTbar.MouseOrActive;

		} else if (tsi == tsmiNormalToolbar) {
			tsmiNormalToolbar.Checked = oSave.NormalToolbar;

		} else if (tsi == tsmiBtKeepTopMost) {
			tsmiBtKeepTopMost.Checked = oSave.BtKeepTopMost;

		} else if (tsi == tsmiTransparentToolbar) {
			tsmiTransparentToolbar.Checked = oSave.TransparentToolbar;

		} else if (tsi == tsmiShowButton) {
			tsmiShowButton.Checked = oSave.ShowButton;

		} else if (tsi == tsmiBtArrange) {
			tsmiBtArrange.Checked = oSave.BtArrange;

		} else if (tsi == tsmiBackColor) {
			tsmiBackColor.Checked = oSave.Transparent;

		} else if (tsi == tsmiTtEnabled) {
			bool b = Program.oSave.Tooltip.Enabled;
			tsmiTtEnabled.Checked = b;
			// When tooltips are turned off, every other item in the tooltip submenu is disabled,
			// while this toggle stays usable.
			foreach (var tsi2 in tsmiTooltip.DropDownItems)
				if (tsi2 != tsi) ((ToolStripItem)tsi2).Enabled = b;
		} else if (tsi == tsmiTtNotHideMouseIn) {
			tsmiTtNotHideMouseIn.Checked = Program.oSave.Tooltip.Param.bNotHideMouseIn;
		} else if (tsi == tsmiTtNotHideDuration) {
			tsmiTtNotHideDuration.Checked = Program.oSave.Tooltip.Param.bNotHideDuration;
		} else if (tsi == tsmiTtShowAlways) {
			tsmiTtShowAlways.Checked = Program.oSave.Tooltip.Param.bShowAlways;
		} else if (tsi == tsmiTtPosition) {
			var cst = Program.oSave.Tooltip;
			tsmiTtLeft.Checked = cst.MouseLoc == EMouseLoc.TopLeftMouse;
			tsmiTtCenter.Checked = cst.MouseLoc == EMouseLoc.TopCenterMouse;
			tsmiTtRight.Checked = cst.MouseLoc == EMouseLoc.TopRightMouse;
		} else if (tsi == tsmiTtPositionMenu) {
			var cst = Program.oSave.Tooltip;
			// A null MenuMouse means that menu tooltips use the same position as other tooltips,
			// which is marked by the "same" item.
			tsmiTtMenuSame.Checked = cst.MenuMouse is null;
			tsmiTtMenuLeft.Checked = cst.MenuMouse == EMouseLoc.TopLeftMouse;
			tsmiTtMenuCenter.Checked = cst.MenuMouse == EMouseLoc.TopCenterMouse;
			tsmiTtMenuRight.Checked = cst.MenuMouse == EMouseLoc.TopRightMouse;

		} else if (tsi == tsTbTtShowDuration) {
			// Each tooltip timing box shows TsiNameS(tsi, 6) followed by the value with group
			// separators, for example 5000 as "5,000".
			tsi.Text = TsiNameS(tsi, 6) + Program.oSave.Tooltip.Param.iShowDuration.ToString("#,0");
		} else if (tsi == tsTbTtShowDelay) {
			tsi.Text = TsiNameS(tsi, 6) + Program.oSave.Tooltip.Param.iShowDelay.ToString("#,0");
		} else if (tsi == tsTbTtShowOpaTime) {
			tsi.Text = TsiNameS(tsi, 6) + Program.oSave.Tooltip.Param.iShowOpaTime.ToString("#,0");
		} else if (tsi == tsTbTtHideDelay) {
			tsi.Text = TsiNameS(tsi, 6) + Program.oSave.Tooltip.Param.iHideDelay.ToString("#,0");
		} else if (tsi == tsTbTtHideOpaTime) {
			tsi.Text = TsiNameS(tsi, 6) + Program.oSave.Tooltip.Param.iHideOpaTime.ToString("#,0");
		} else if (tsi == tsTbTtOpaInterval) {
			tsi.Text = TsiNameS(tsi, 6) + Program.oSave.Tooltip.Param.iOpacityInterval.ToString("#,0");

		} else if (tsi == tsmiMenuAck) {
			var em = Program.oSave.MenuAccessKey;
			tsmiMenuAckNone.Checked     = em == EAccessKey.None;
			tsmiMenuAckExcept.Checked   = em == EAccessKey.ExceptMany;
			tsmiMenuAckFull.Checked     = em == EAccessKey.Full;

		} else if (tsi == tsmiPanelDtStgsMode) {
			// This check is inverted: it is checked when desktop-settings mode is off. It is only
			// enabled when the virtual desktop manager is usable.
			tsmiPanelDtStgsMode.Checked = !oSave.DtStgsMode;
			tsmiPanelDtStgsMode.Enabled = Program.CanVDManager;

		} else if (tsi == tsmiStartPanel) {
			tsmiStartPanel.Checked = Program.oSave.StartPanel;

		} else if (tsi == tsmiApplyViewPanelStartIf) {
			tsmiApplyViewPanelStartIf.Checked = oSave.ApplyViewPanelStartIf;

		} else if (tsi == tsmiReadImagePanelStart) {
			tsmiReadImagePanelStart.Checked = oSave.ReadImagePanelStart;

		} else if (tsi == tsmiSerializeBin) {
			tsmiSerializeBin.Checked = Program.SerializeBinary;

		} else if (tsi == tsmiSaveStgsPrev) {
			tsmiSaveStgsPrev.Checked = Program.oSave.SaveStgsPrev;

		} else if (tsi == tsmiMenuIconSelect) {
			// The menu-layout options below are disabled while their feature (desktop icons or
			// my-desktop) is switched off; the checks still show the stored values.
			tsmiMenuIconSelect.Checked = oSave.DtIcon.ShowMenuSelect;
			tsi.Enabled = oSave.FeatureDtIcon;

		} else if (tsi == tsmiMenuIconMove) {
			tsmiMenuIconMove.Checked = oSave.DtIcon.ShowMenuMove;
			tsi.Enabled = oSave.FeatureDtIcon;

		} else if (tsi == tsmiMenuSortValue) {
			// The nullable setting maps false to Unchecked, null to Indeterminate and true to
			// Checked.
			tsmiMenuSortValue.CheckState = oSave.DtIcon.ShowMenuSortValue == false ? CheckState.Unchecked : (oSave.DtIcon.ShowMenuSortValue is null ? CheckState.Indeterminate : CheckState.Checked);
			tsi.Enabled = oSave.FeatureDtIcon;

		} else if (tsi == tsmiMenuMyDtApply) {
			tsmiMenuMyDtApply.Checked = oSave.MyDesktop.ShowMenuApplyDt;
			tsi.Enabled = oSave.FeatureMyDt;

		} else if (tsi == tsmiMenuMyDtPrepare) {
			tsmiMenuMyDtPrepare.Checked = oSave.MyDesktop.PrepareMenu;
			tsi.Enabled = oSave.FeatureMyDt;

		} else if (tsi == tsTbBtEdgeDistance) {
			tsTbBtEdgeDistance.Text = TsiNameS(tsi) + oSave.BtTextEdgeDistance;

		} else if (tsi == tsTbBtEdgeSoftness) {
			tsTbBtEdgeSoftness.Text = TsiNameS(tsi) + oSave.BtTextEdgeSoftness;

		} else if (tsi == tsmiBarShow) {
			// Reads the form's own ShowInTaskbar. The caption-style items in tsmiTaskbars are
			// enabled only when the panel is in the taskbar.
			tsmiBarShow.Checked = ShowInTaskbar;
			foreach (var tsm in tsmiTaskbars) tsm.Enabled = ShowInTaskbar;

		} else if (tsi == tsmiBarNumber || tsi == tsmiBarNumTotal || tsi == tsmiBarName || tsi == tsmiBarNameNumber || tsi == tsmiBarNameNumTotal || tsi == tsmiBarTotalName || tsi == tsmiBarMyName) {
			// Each of the seven caption items is compared with the one stored ETaskbar value;
			// whichever of them is passed in, all seven are refreshed.
			tsmiBarNumber.Checked = oSave.Taskbar == ETaskbar.Number;
			tsmiBarNumTotal.Checked = oSave.Taskbar == ETaskbar.NumTotal;
			tsmiBarName.Checked = oSave.Taskbar == ETaskbar.Name;
			tsmiBarNameNumber.Checked = oSave.Taskbar == ETaskbar.NameNumber;
			tsmiBarTotalName.Checked = oSave.Taskbar == ETaskbar.TotalName;
			tsmiBarNameNumTotal.Checked = oSave.Taskbar == ETaskbar.NameNumTotal;
			tsmiBarMyName.Checked = oSave.Taskbar == ETaskbar.MyName;

		} else if (tsi == tscbBtTextCurrentDt || tsi == tsmiBtTextCurrentDtSet) {
			tscbBtTextCurrentDt.Text = oSave.BtTextCurrent;

		} else if (tsi == tsmiDisableAnimation) {
			// Inverted: checked when Animation is off.
			tsmiDisableAnimation.Checked = !Animation;

		} else if (tsi == tsmiColorToImage) {
			tsmiColorToImage.Checked = oSave.ColorToImage;

		} else if (tsi == tsmiAdjColorInput) {
			tsmiAdjColorInput.Checked = oSave.AdjColorInput;

		} else if (tsi == tsmiDtIconShApply) {
			tsmiDtIconShApply.Checked = IsBitDtIconShowChange(EIconShPrc.Apply);

		} else if (tsi == tsmiDtIconShBackA) {
			tsmiDtIconShBackA.Checked = IsBitDtIconShowChange(EIconShPrc.BackApply);

		} else if (tsi == tsmiDtIconShLup) {
			tsmiDtIconShLup.Checked = IsBitDtIconShowChange(EIconShPrc.Lineup);

		} else if (tsi == tsmiDtIconShMove) {
			tsmiDtIconShMove.Checked = IsBitDtIconShowChange(EIconShPrc.Move);

		} else if (tsi == tsmiDtIconShBackLF) {
			tsmiDtIconShBackLF.Checked = IsBitDtIconShowChange(EIconShPrc.BackLineupFit);

		} else if (tsi == tsmiDtIconShSize) {
			tsmiDtIconShSize.Checked = IsBitDtIconShowChange(EIconShPrc.Resize);

		} else if (tsi == tsmiDtIconShName) {
			tsmiDtIconShName.Checked = IsBitDtIconShowChange(EIconShPrc.SwNameRight);

		} else if (tsi == tsmiDtIconShSwHide) {
			tsmiDtIconShSwHide.Checked = IsBitDtIconShowChange(EIconShPrc.SwHideAllAndSelected);

		} else if (tsi == tsmiDtIconShSwSelect) {
			tsmiDtIconShSwSelect.Checked = IsBitDtIconShowChange(EIconShPrc.SwSelectAll);

		} else if (tsi == tsmiDtIconShHideMove) {
			tsmiDtIconShHideMove.Checked = IsBitDtIconShowChange(EIconShPrc.HideMove);

		} else if (tsi == tsmiShowTipDetail) {
			tsmiShowTipDetail.Checked = Program.oSave.ShowTipDetail;

		} else if (tsi == tsCbBtBorder || tsi == tsCbBtBorderCurrent) {
			// One branch serves both combos. It finds the stored border in eBorders, whose order
			// must match the combo's entries. If the border is not found, FindIndex returns -1,
			// and that clears the combo's selection.
			EBorder eb = tsi == tsCbBtBorder ? oSave.BtBorder : oSave.BtBorderCurrent;
			int i = Array.FindIndex(eBorders, (EBorder b) => b == eb);
			((ToolStripComboBox)tsi).SelectedIndex = i;

		} else if (tsi == tsTbBtMarginFactor) {
			tsi.Text = TsiNameS(tsi) + oSave.BtMarginFactor;

		} else if (tsi == tsTbBtWBRatio) {
			tsi.Text = TsiNameS(tsi) + BtConfig.WhiteBlackRatio;

		} else if (tsi == tsmiAlignTopLeft || tsi == tsmiAlignTopCenter || tsi == tsmiAlignTopRight || tsi == tsmiAlignMiddleLeft || tsi == tsmiAlignMiddleCenter || tsi == tsmiAlignMiddleRight || tsi == tsmiAlignBottomLeft || tsi == tsmiAlignBottomCenter || tsi == tsmiAlignBottomRight) {
			// Every alignment item is refreshed against BtConfig.TextAlignment, so exactly one of
			// the nine is checked for any ContentAlignment value.
			tsmiAlignTopLeft.Checked = BtConfig.TextAlignment == ContentAlignment.TopLeft;
			tsmiAlignTopCenter.Checked = BtConfig.TextAlignment == ContentAlignment.TopCenter;
			tsmiAlignTopRight.Checked = BtConfig.TextAlignment == ContentAlignment.TopRight;
			tsmiAlignMiddleLeft.Checked = BtConfig.TextAlignment == ContentAlignment.MiddleLeft;
			tsmiAlignMiddleCenter.Checked = BtConfig.TextAlignment == ContentAlignment.MiddleCenter;
			tsmiAlignMiddleRight.Checked = BtConfig.TextAlignment == ContentAlignment.MiddleRight;
			tsmiAlignBottomLeft.Checked = BtConfig.TextAlignment == ContentAlignment.BottomLeft;
			tsmiAlignBottomCenter.Checked = BtConfig.TextAlignment == ContentAlignment.BottomCenter;
			tsmiAlignBottomRight.Checked = BtConfig.TextAlignment == ContentAlignment.BottomRight;

		} else if (tsi == tsmiBtTextAlignLeft) {
			tsmiBtTextAlignLeft.Checked = BtConfig.TextAlignLeft;

		} else if (tsi == tsTbBtTextPadding) {
			// The padding is shown as left,top,right,bottom with no spaces.
			tsTbBtTextPadding.Text = TsiNameS(tsi) + BtTextPadding.Left + "," + BtTextPadding.Top + "," + BtTextPadding.Right + "," + BtTextPadding.Bottom;

		} else if (tsi == tsmiSlideShow) {
			tsmiSlideShow.Checked = oSave.SlideShow;

		} else if (tsi == tsTbBrightLevel) {
			tsTbBrightLevel.Text = TsiNameS(tsi) + Program.oSave.BrightLevel;

		} else if (tsi == tsTbMyDtBankSize) {
			tsTbMyDtBankSize.Text = TsiNameS(tsi) + oSave.MyDesktop.BankSize;

		} else if (tsi == tsTbOpacity) {
			tsTbOpacity.Text = TsiNameS(tsi) + Opacity;

		} else if (tsi == tsmiBtFocusClick) {
			tsmiBtFocusClick.Checked = oSave.BtFocusClick;

		} else if (tsi == tsTbToolBtText) {
			tsTbToolBtText.Text = TsiNameS(tsi) + oSave.ToolBtText;

		} else if (tsi == tsTbToolBtSizeFactor) {
			tsTbToolBtSizeFactor.Text = TsiNameS(tsi) + oSave.ToolBtSizeFactor;

		} else if (tsi == tsTbAvertAniMax) {
			tsTbAvertAniMax.Text = TsiNameS(tsi) + oSave.ColorToImageMax;

		} else if (tsi == tsTbImageCacheMax) {
			tsTbImageCacheMax.Text = $"{TsiNameS(tsi)}{Program.oSave.ImageCacheMax:#,0}";

		} else if (tsi == tsTbImageCacheImgSz) {
			tsTbImageCacheImgSz.Text = $"{TsiNameS(tsi)}{Program.oSave.ImageCacheImgSz:#,0}";

		} else if (tsi == tsTbTipPathLenMax) {
			tsTbTipPathLenMax.Text = $"{TsiNameS(tsi)}{Program.oSave.TipPathLengthMax}";

		} else if (tsi == tsTbHideDealy) {
			tsTbHideDealy.Text = $"{TsiNameS(tsi)}{oSave.HideDelay:#,0}";

		} else if (tsi == tsTbGetDtViewDelay) {
			tsTbGetDtViewDelay.Text = $"{TsiNameS(tsi)}{oSave.GetDesktopViewDelay:#,0}";

		} else if (tsi == tsTbIconHideMvDelay) {
			tsTbIconHideMvDelay.Text = $"{TsiNameS(tsi)}{oSave.DtIcon.HideMoveDelay:#,0}";

		} else if (tsi == tsmiDevSet) {
			// Refreshes all the numeric text boxes of the developer-settings submenu at once
			// through their own branches.
			foreach (var tsi2 in new ToolStripItem[] { tsTbBrightLevel, tsTbOpacity, tsTbToolBtText, tsTbToolBtSizeFactor, tsTbAvertAniMax, tsTbImageCacheMax, tsTbImageCacheImgSz, tsTbTipPathLenMax, tsTbHideDealy, tsTbGetDtViewDelay, tsTbIconHideMvDelay })
				SetToolStripItem(tsi2);

		} else if (tsi == tsmiIconSort) {
			// The Descend flag is removed to get the sort key, and None is treated as Index. For
			// example, MenuSort = Index | Descend gives eis = Index and bDescend = true.
			EDtIconSort eis = oSave.DtIcon.MenuSort & ~EDtIconSort.Descend;
			if (eis == EDtIconSort.None) eis = EDtIconSort.Index;
			bool bDescend = (oSave.DtIcon.MenuSort & EDtIconSort.Descend) == EDtIconSort.Descend;
			var itcsm = tsmiIconSort.DropDownItems;
			var itlsm = tsmiIconSlSort.DropDownItems;
			int iItemIndex = 0;
			// The matching item is shown Checked for ascending order or Indeterminate for
			// descending order, in both the main and the selection copy of the list.
			for (int i = 0; i < itcsm.Count; i++) {
				bool b = eis == iconSorts[i];
				if (b) iItemIndex = i;
				var cs = b ? (bDescend ? CheckState.Indeterminate : CheckState.Checked) : CheckState.Unchecked;
				((ToolStripMenuItem)itcsm[i]).CheckState = cs;
				((ToolStripMenuItem)itlsm[i]).CheckState = cs;
			}
			// If no iconSorts entry matches, iItemIndex stays 0 and the first item's text is used
			// in the title.
			string txt = MenuText(itcsm[iItemIndex], out string itemText);
			string txt2 = "項目表示順  ";
			if (bDescend) txt2 += "↓";
			// The title is "項目表示順  ", then "↓" when descending, then the item text, then " (&S)"
			// when access keys are enabled. Both menus receive the same title.
			txt2 += Program.oSave.MenuAccessKey == EAccessKey.None ? txt : (txt + " (&S)");
			tsmiIconSort.Text = txt2;
			tsmiIconSlSort.Text = txt2;

		} else if (tsi == tsmiDtIconSort) {
			// Follows the same rules as the branch above, but reads LineupSort, updates only
			// tsmiDtIconSort and uses the " (&O)" access key.
			EDtIconSort eis = oSave.DtIcon.LineupSort & ~EDtIconSort.Descend;
			if (eis == EDtIconSort.None) eis = EDtIconSort.Index;
			bool bDescend = (oSave.DtIcon.LineupSort & EDtIconSort.Descend) == EDtIconSort.Descend;
			var its = tsmiDtIconSort.DropDownItems;
			int iItemIndex = 0;
			for (int i = 0; i < its.Count; i++) {
				bool b = eis == iconSorts[i];
				if (b) iItemIndex = i;
				((ToolStripMenuItem)its[i]).CheckState = b ? (bDescend ? CheckState.Indeterminate : CheckState.Checked) : CheckState.Unchecked;
			}
			string txt = MenuText(its[iItemIndex], out string itemText);
			string txt2 = "整列順  ";
			if (bDescend) txt2 += "↓";
			txt2 += Program.oSave.MenuAccessKey == EAccessKey.None ? txt : (txt + " (&O)");
			tsi.Text = txt2;

		} else if (tsmi == tsmiIconNumNotify) {
			// Each of the three icon-number items shows one bit of the IconNum flags, so any
			// combination can be checked.
			tsmi.Checked = (Program.oSave.IconNum & EIconNum.Notify) != 0;

		} else if (tsmi == tsmiIconNumPanel) {
			tsmi.Checked = (Program.oSave.IconNum & EIconNum.Panel) != 0;

		} else if (tsmi == tsmiIconNumApp) {
			tsmi.Checked = (Program.oSave.IconNum & EIconNum.App) != 0;

		} else if (tsmi == tsmiFeatureIcon) {
			tsmi.Checked = oSave.FeatureDtIcon;

		} else if (tsmi == tsmiFeatureMyDt) {
			tsmi.Checked = oSave.FeatureMyDt;

		} else if (tsmi == tsmiFeatureAutoDt) {
			// The auto desktop-settings feature can only be enabled when the virtual desktop
			// manager is usable.
			tsmi.Checked = Program.oSave.AutoDtStgs.Enabled;
			tsmi.Enabled = Program.CanVDManager;

		} else if (tsmi == tsmiDesktopIcon) {
			// With the desktop-icon feature off, this item and tsmiIcon are hidden and the
			// processing item is disabled.
			tsmi.Visible = oSave.FeatureDtIcon;

		} else if (tsmi == tsmiIcon) {
			tsmi.Visible = oSave.FeatureDtIcon;

		} else if (tsmi == tsmiDtIconShProc) {
			tsmi.Enabled = oSave.FeatureDtIcon;

		} else if (tsmi == tsmiAdjust) {
			// The end-adjust check mirrors Program.develop. The Adjust setting alone decides
			// whether the adjust, restart, initialize and icon-layout items are shown.
			tsmiAdjustEnd.Checked = Program.develop;
			bool b = Program.oSave.Adjust;
			tsmiAdjust.Visible = b;
			tsmiRestart.Visible = b;
			tsmiInitialize.Visible = b;
			tsmiIconShowLayout.Visible = b;

		} else if (tsmi == tsmiDtBtBack || tsmi == tsmiDtBtName || tsmi == tsmiTaskbar || tsmi == tsmiHelp || tsmi == tsmiExit || tsmi == tsmiDtIconHide || tsmi == tsmiDtIconDistance || tsmi == tsmiDtIconOffset || tsmi == tsmiToolBtSet || tsmi == tsmiDtBtSet || tsmi == tsmiTtSet || tsmi == tsmiDtIconDistSet || tsi is ToolStripTextBox ) {
			//なし  ＝開くだけ

		} else {
			// An item that no branch knows is only reported while Program.develop is set;
			// otherwise the call does nothing.
			if (Program.develop) MsgBox.MBox("SetToolStripItem(): " + tsi.Text +", " + tsi.Name);
		}
	}
}
