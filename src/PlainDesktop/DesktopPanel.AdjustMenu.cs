/*
 * Keeps the desktop panel's settings, toolbar and wallpaper tracking in step with the system.
 * Saved per-desktop entries in loDesktop are reconciled with Program.DesktopGuids, and GetDesktop
 * looks them up by index or Guid. The toolbar is built once by InitToolbarAndButtons and then laid
 * out again by SetToolbarAndButtons whenever font, size or feature settings change, mostly from
 * AdjustDropDownItemClicked. Wallpaper changes arrive as registry or system-preference events,
 * each restarting tmView, whose tick calls DesktopViewChanged. That method reads the view through
 * CurrentDesktopView and may store it into the current desktop's entry.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using VirtualDesktop;
using Library;
using Util = Library.Util;

namespace PlainDesktop {
////////////////////////////////////////////////////////////////////////////////////////////////////

internal partial class DesktopPanel : Form {

    // 保存データのパース終了後にそれらのリストデータを最新に更新する 

    static void UpdateLoDesktop() {
        // A null guid list leaves loDesktop untouched, so saved entries survive until the desktop
        // list can be read.
        Guid[]? guids = Program.DesktopGuids;
        if(guids == null) {
            return;
        }
        // 保存データのデスクトップがもう無いときは削除 
        for(int i = loDesktop.Count - 1; i >= 0; i--) {
            if(Array.FindIndex(guids, g => g == loDesktop[i].Guid) == -1) {
                loDesktop.RemoveAt(i);
            }
        }
        // Second pass adds an entry for each live desktop without one, so afterwards every Guid in
        // the list has an entry.
        foreach(Guid g in guids) {
            if(GetDesktop(g) == null) {
                NewDesktopAndAddLo(g);
            }
        }
    }

    /// <summary>
    /// Builds tooltip text for a desktop's view; dtOrView may be a CDesktop, whose View is used, or
    /// a view object passed directly. oneLine asks for a short form, and curDt is passed through to
    /// TipDtIconText. With no view, text appears only when desktop icons are hidden.
    /// </summary>
    static string? DtViewAndIconText(object? dtOrView, bool oneLine, bool curDt) {
        string? txt = null;
        CDesktop? dt = dtOrView as CDesktop;
        object? view =  dt != null ? dt.View : dtOrView;
        if(view == null) {
            if(oSave.DtIcon.Hide) {
                txt = TipDtIconText(dt, null, curDt);
            }
            return txt;
        }
        // The icon-hide note is built once and appended to whichever view text follows.
        string? hide = oSave.DtIcon.Hide ? TipDtIconText(dt, "、", curDt) : null;
        if(view is CColor clr) {                    // 単色 
            Color c = Color.FromArgb(clr.Argb);
            if(clr.Name != null) {
                txt = clr.Name;
            }
            if(clr.Palette != null) {
                if(txt != null) {
                    txt += "、";
                }
                txt = txt + "パレット " + clr.Palette;
            }
            // In one-line mode RGB and PB are skipped once a name or palette exists; with neither,
            // they are still added so the text is never empty. PB is scaled by 100 with one
            // decimal, so a brightness of 0.523 shows as 52.3.
            if(!oneLine || txt == null) {
                if(txt != null) {
                    txt += "、";
                }
                txt += "RGB " + c.R + "," + c.G + "," + c.B + "、PB " + (ConvertColor.PerceivedBrightness(c) * 100).ToString("#,0.0");
            }
            txt += hide;
        } else if(view is CImage img) {             // 画像 
            // view2 is null when the image has no in-memory entry, which leaves out the colour
            // line in multi-line text, and the hide note with it.
            CViewImage view2 = Program.GetDtViewImage(img.File);    // メモリ内にあるもの 
            string? tag = view2?.Tag;
            if(oneLine) {
                // A non-empty tag replaces the file name in the short form.
                txt = (tag != null && tag != "" ? tag : Path.GetFileName(img.File)) + hide;
            } else {
                string style = saImageStyle[(int)Program.DtImageViewStyle(img)];
                txt = style;
                if(view2 != null) {
                    Color c = Color.FromArgb(view2.Argb);
                    txt += "、RGB " + c.R + "," + c.G + "," + c.B + "、PB " + (ConvertColor.PerceivedBrightness(c) * 100).ToString("#,0.0") + hide;
                }
                txt += "\r\n" + Program.PathLimitLen(img.File);
                if(tag != null && tag != "") {
                    txt += "\r\n" + tag;
                } else if(view2 !=  null && view2.SlideShow) {
                    txt += "\r\n(スライドショー)";
                }
            }
        } else {
            if(Program.develop) {
                MsgBoxA.MBox("DtViewAndIconText(): Unknown view");
            }
        }
        return txt;
    }

    /// <summary>
    /// Retries pinning the panel on each tick until PinApp succeeds or pinTry runs out; pinTry is
    /// decremented before the test, so a value of 3 allows three failed ticks.
    /// </summary>
    void tmPin_Tick(object? sender, EventArgs e) {
        // A disposed form has no valid Handle to pin, so the timer is stopped first.
        if(IsDisposed) {
            tmPin.Stop();
            return;
        }
        string? er;
        if(VirtualDtManager.PinApp(true, Handle, out er)) {
            tmPin.Stop();
            return;
        }
        if(--pinTry <= 0) {
            tmPin.Stop();
        }
    }

    /// <summary>
    /// Maps a desktop position to its Guid through Program.DesktopGuids, then finds the saved
    /// entry; returns null for a bad index or for a desktop with no entry.
    /// </summary>
    internal static CDesktop? GetDesktop(int index) {
        Guid[]? guids = Program.DesktopGuids;
        if(guids == null || index < 0 || index >= guids.Length) {
            if(Program.develop) {
                MsgBoxA.MBox("GetDesktop(): index out of range: " + index);
            }
            return null;
        }
        Guid g = guids[index];
        // FindLast returns the most recently added entry if a Guid appears more than once.
        return loDesktop.FindLast(d => d.Guid == g);
    }

    internal static CDesktop? GetDesktop(Guid guid) {
        return loDesktop.FindLast(d => d.Guid == guid);
    }

    ////////////////////////////////////////////////////////////////////////////////////////////////
    void tscbBtName_TextChanged(object? sender, EventArgs e) {
        // Any edit to the name text clears the tooltip of the set item.
        tsmiBtNameSet.ToolTipText = null;
    }

    internal static string? RegexEscape(string? str) {
        // Only line feeds are escaped; a carriage return stays as it is.
        return str == null ? null : str.Replace("\n", "\\n");
    }

    internal static string? RegexUnescape(string? str) {
        // The two-character pair is replaced first; otherwise the inner "\\n" would be converted
        // alone and leave a stray "\\r".
        return str == null ? null : str.Replace("\\r\\n", "\n").Replace("\\n", "\n");
    }

    internal static string? RegexUnescapeOne(string? str) {
        // Same order as RegexUnescape, but each line break becomes a space for one-line display.
        return str == null ? null : str.Replace("\\r\\n", " ").Replace("\\n", " ");
    }

    ////////////////////////////////////////////////////////////////////////////////////////////////
    // 起動時初期化 start initialization 
    void InitToolbarAndButtons() {
        // Creates seven buttons; i is both the tab index and the position in oaToolBts, so
        // ToolBtTextSa[i] in SetToolbarAndButtons matches the button.
        for(int i = 0; i <= 6; i++) {
            ButtonA b = new ButtonA();
            pnToolbar.Controls.Add(b);
            // Added to loDispose so the buttons are disposed along with the form.
            loDispose.Add(b);
            b.AutoSize = false;
            b.TextAlign = ContentAlignment.MiddleCenter;
            b.MouseDown += ControlMouseDown;
            b.MouseMove += ControlMouseMove;
            b.PreviewKeyDown += ControlPreviewKeyDown;
            switch(i) { // タブ順 
            case 0: BtTaskView = b;  b.MouseUp += BtTaskViewMouseUp;  break;
            case 1: BtMyDesktop = b; b.MouseUp += BtMyDesktopMouseUp; break;
            case 2: BtAutoDt = b;  b.MouseUp += BtAutoDtMouseUp;  break;
            case 3: BtCreate = b;  b.MouseUp += BtCreateMouseUp;  break;
            case 4: BtRemove = b;  b.MouseUp += BtRemoveMouseUp;  break;
            case 5: BtMinimize = b;  b.MouseUp += BtMinimizeMouseUp;  break;
            case 6: BtKeep = b;  b.MouseUp += BtKeepMouseUp;  break;
            }
            b.TabIndex = i;
            TipA.SetTooltip(b, OnToolBtShowTip);
        }
        // Array order must match the switch above, because layout and text lookup both walk this
        // array by index.
        oaToolBts = new ButtonA[] { BtTaskView, BtMyDesktop, BtAutoDt, BtCreate, BtRemove, BtMinimize, BtKeep };
        BtAutoDt.Visible = Program.oSave.AutoDtStgs.Enabled;
        if(!Program.CanVDManager) {
            BtAutoDt.Enabled = false;
        }
        // Anchored right so Keep and Minimize stay at the right edge when the panel is resized.
        BtKeep.Anchor = AnchorStyles.Top | AnchorStyles.Right;
        BtMinimize.Anchor = AnchorStyles.Top | AnchorStyles.Right;
        // メニュー
        BtMyDesktop.ContextMenuStrip = cmsBtMyDt;
        BtAutoDt.ContextMenuStrip = cmsBtAutoDt;
        BtKeep.ContextMenuStrip = cmsBtKeep;
        // Minimize shares Keep's context menu.
        BtMinimize.ContextMenuStrip = cmsBtKeep;
        SetColorToolbarAndButtons();
    }

    void BtMinimizeMouseUp(object? sender, MouseEventArgs e) {
        // mouseMoving suppresses the click when the press was used to drag the panel.
        if(!mouseMoving && e.Button == MouseButtons.Left) {
            WindowState = FormWindowState.Minimized;
        }
    }

    // ツールバーとボタン表示決定 init, setting, resize
    internal void SetToolbarAndButtons() {
        // A font size of 0 means the program default. Example at DpiScale 1 with a 9-point font
        // and factor 1: nSize = 9*20/9 = 20, nMargin = 4, nDec = 16.
        float fSize = oSave.ToolBtFontSize == 0 ? Program.FontDefault.SizeInPoints : oSave.ToolBtFontSize;
        fSize *= DpiScale;
        int nSize = (int)(oSave.ToolBtSizeFactor * fSize * 20 / 9);
        Size szBt = new Size(nSize, nSize);
        int nMargin = nSize / 5;
        int nTop = DpiScl(2);
        int nLeft;
        int nDec = (int)Math.Round(nSize * 0.8);
        pbIcon.Size = new Size(nDec, nDec);
        // Centres the icon vertically inside a button-height row: with nTop 2 and nSize 20, Top =
        // 2 + 2 = 4.
        pbIcon.Top = nTop + (nSize - nDec) / 2;
        nLeft = pbIcon.Right + nMargin;
        // Icon bottom plus its top offset gives equal space above and below, 24 in the example.
        pnToolbar.Height = pbIcon.Bottom + pbIcon.Top;
        for(int i = 0; i < oaToolBts.Length; i++) {                         // 順次位置とサイズ鋳直す 
            ButtonA bt = oaToolBts[i];
            // 表示と非表示
            string? sText;
            if(bt == BtMinimize) {      sText = "―";
            } else if(bt == BtKeep) {   sText = oSave.NormalToolbar ? "✕" : ToolBtTextSa[bKeep ? i - 1 : i];
            } else {                    sText = ToolBtTextSa[i];
            }
            // MyDt and AutoDt follow their feature switches, Minimize shows only with the normal
            // toolbar, and any other button is hidden when its text is empty.
            bool bVisible = bt == BtMyDesktop ? oSave.FeatureMyDt : bt == BtAutoDt ? Program.oSave.AutoDtStgs.Enabled : (bt != BtMinimize || oSave.NormalToolbar) && sText != "";
            bt.Visible = bVisible;
            // MyDt stays visible but disabled until a My Desktop item is registered.
            bt.Enabled = bt == BtMyDesktop ? IsRegistedMyDtItem() : bVisible;
            if(bVisible) {
                bt.Font = bt == BtMinimize || (bt == BtKeep && oSave.NormalToolbar) ? SystemFonts.MenuFont : ToolBtFont;
                bt.Size = szBt;
                bt.Top = nTop;
                bt.Text = sText;
                if(bt == BtKeep) {
                    bt.Left = pnToolbar.Right - nTop - nSize; // 右端に決めてしまう
                } else if(bt == BtMinimize) {
                    // Minimize sits one button width left of Keep while Keep is enabled, otherwise
                    // at the right edge.
                    bt.Left = pnToolbar.Right - nTop - nSize - (BtKeep.Enabled ? nSize : 0);
                } else {
                    bt.Left = nLeft;
                }
                // nLeft also advances for the right-placed buttons, so their widths count toward
                // nWidthMin.
                nLeft += nSize;
                if(bt == BtAutoDt) {
                    SetBtAutoDt();
                }
            }
        }// for
        pnToolbar.Visible = oSave.showToolbar;
        bool bToolbar = oSave.ShowToolbar != EShowTbar.Hide;
        // With the toolbar set to Hide the minimum size is zero in both directions.
        nWidthMin = bToolbar ? nLeft + nTop : 0;
        nHeightMin = bToolbar ? pnToolbar.Bottom : 0;
    }
    
    /// <summary>
    /// Handles clicks in the adjust menu; most branches toggle one saved setting, set the flags
    /// that RestartUpdate needs, and fall through to refresh the clicked item.
    /// </summary>
    void AdjustDropDownItemClicked(object? sender, ToolStripItemClickedEventArgs e) {
        ToolStripItem item = e.ClickedItem;
        Keys modifiers = ModifierKeys;
        // Submenu parents and separators only open or divide the menu and change nothing.
        if(item == tsmiDtButton || item == tsmiToolbar 
            || item == tsmiFont || item == tsmiColor || item == tsmiKeyCmd || item == tsmiMenu 
            || item == tsmiMenuAck || item == tsmiColorMenu 
            || item == tsmiDtIconShProc || item == tsmiTooltip || item == tsmiOther 
            || item == tsmiShowToolbar || item == tsmiStartup || item == tsmiIconNum || item is ToolStripSeparator) {
            return;
        }
        // toolBtn, setMyDt and restartInit collect what must be rebuilt; they are set by branches
        // or by the Read helpers through ref.
        bool toolBtn = false, setMyDt = false, restartInit = false;
        if(item == tsmiAdjustEnd) {                 // 「調整終了」
            // With Shift held this toggles Program.develop instead of leaving adjust mode.
            if(modifiers == Keys.Shift) {
                Program.develop = !Program.develop;
            } else {
                Program.oSave.Adjust = false;
            }
            // Branches that return early skip the shared SetToolStripItem and RestartUpdate at the
            // end.
            SetToolStripItem(tsmiAdjust);
            return;
        }if(item == tsmiPanelDtStgsMode) {
            cmsPanel.Close();
            SwitchSwDtStgsMode();
        } else if(item == tsmiFeatureIcon) {
            cmsPanel.Close();
            bool b = !oSave.FeatureDtIcon;
            oSave.FeatureDtIcon = b;
            foreach(ToolStripMenuItem tsmi in new ToolStripMenuItem[] {   // トグル・メニュー
                tsmiDesktopIcon, tsmiIcon, tsmiMenuIconSelect, tsmiMenuIconMove, tsmiMenuSortValue, tsmiDtIconShProc }) {
                SetToolStripItem(tsmi);
            }
            SetMenuKeyCommand();
            SetTipKeyCmd();
        } else if(item == tsmiFeatureMyDt) {
            cmsPanel.Close();
            bool b = !oSave.FeatureMyDt;
            oSave.FeatureMyDt = b;
            foreach(ToolStripMenuItem tsmi in new ToolStripMenuItem[] {   // トグル・メニュー
                tsmiMenuMyDtApply, tsmiMenuMyDtPrepare}) {
                SetToolStripItem(tsmi);
            }
            SetMenuKeyCommand();
            SetTipKeyCmd();
            SetToolbarAndButtons();
            toolBtn = true;
        } else if(item == tsmiFeatureAutoDt) {
            // A ref local, so flipping b writes straight into the saved setting before SetEnabled
            // reads it.
            ref bool b = ref Program.oSave.AutoDtStgs.Enabled;
            b = !b;
            if(AutoDt != null) {
                string s = "自動仮想デスクトップ機能を" + (b ? "有効" : "無効") + "にします。";
                AutoDt.Log(s, ELog.Info);
            }
            AutoDesktop.SetEnabled();
            SetMenuKeyCommand();
            SetTipKeyCmd();
            toolBtn = true;
        } else if(item == tsmiNormalToolbar) {
            oSave.NormalToolbar = !oSave.NormalToolbar;
            SetToolbarAndButtons();
        } else if(item == tsmiBtKeepTopMost) {
            oSave.BtKeepTopMost = !oSave.BtKeepTopMost;
        } else if(item == tsmiTransparentToolbar) {
            oSave.TransparentToolbar = !oSave.TransparentToolbar;
            SetColorToolbarAndButtons();
        } else if(item == tsmiSlideShow) {
            oSave.SlideShow = !oSave.SlideShow;
        } else if(item == tsmiBtArrange) {
            oSave.BtArrange = !oSave.BtArrange;
            toolBtn = true;
        } else if(item == tsmiShowButton) {
            SwitchShowButton();
            return;
        } else if(item == tsmiStartPanel) {
            Program.oSave.StartPanel = !Program.oSave.StartPanel;
        } else if(item == tsmiApplyViewPanelStartIf) {
            oSave.ApplyViewPanelStartIf = !oSave.ApplyViewPanelStartIf;
        } else if(item == tsmiReadImagePanelStart) {
            oSave.ReadImagePanelStart = !oSave.ReadImagePanelStart;
        } else if(item == tsmiColorMenuNone) {
            oSave.ColorMenu = EColorMenu.None;
        } else if(item == tsmiColorMenuInput) {
            oSave.ColorMenu = EColorMenu.Input;
        } else if(item == tsmiColorMenuSelect) {
            oSave.ColorMenu = EColorMenu.Select;
        } else if(item == tsmiColorMenuBoth) {
            oSave.ColorMenu = EColorMenu.Both;
        } else if(item == tsmiMenuAckNone || item == tsmiMenuAckExcept || item == tsmiMenuAckFull) {
            cmsPanel.Close();
            EAccessKey save = Program.oSave.MenuAccessKey;
            EAccessKey key = item == tsmiMenuAckNone ? EAccessKey.None 
                : item == tsmiMenuAckExcept ? EAccessKey.Except : EAccessKey.Full;
            // Choosing the mode already active does nothing.
            if(key == save) {
                return;
            }
            Program.oSave.MenuAccessKey = key;
            if(key == EAccessKey.None) {
                Program.SetMenu(0);
            } else {
                // Leaving None sets setMyDt so RestartUpdate rebuilds the menus; switching between
                // the two key modes only refreshes the key commands.
                setMyDt = save == EAccessKey.None;
                if(!setMyDt) {
                    SetMenuKeyCommand();
                }
            }
            // Redirects the final refresh to the parent item so all three options update together.
            item = tsmiMenuAck;
        } else if(item == tsmiMenuIconSelect) {   // メニュー表示.アイコン選択
            oSave.DtIcon.ShowMenuSelect = !oSave.DtIcon.ShowMenuSelect;
        } else if(item == tsmiMenuIconMove) {   // メニュー表示.アイコン移動
            oSave.DtIcon.ShowMenuMove = !oSave.DtIcon.ShowMenuMove;
        } else if(item == tsmiMenuSortValue) {      // メニュー表示.アイコン整列
            // Cycles a three-state value: false to true, true to null, null back to false.
            oSave.DtIcon.ShowMenuSortValue = oSave.DtIcon.ShowMenuSortValue == false ? true : oSave.DtIcon.ShowMenuSortValue == true ? null : false;
        } else if(item == tsmiMenuMyDtApply) {
            oSave.MyDesktop.ShowMenuApplyDt = !oSave.MyDesktop.ShowMenuApplyDt;
            SetToolStripItem(tsmiMyDtApplyDt);
        } else if(item == tsmiMenuMyDtPrepare) {
            oSave.MyDesktop.PrepareMenu = !oSave.MyDesktop.PrepareMenu;
            // Turning preparation on builds any pending My Desktop menu at once; turning it off
            // keeps a pending request but resets it to 1.
            if(oSave.MyDesktop.PrepareMenu) {
                if(SetMenuMyDesktopReq > 0) {
                    SetMenuMyDesktopReq = 0;
                    SetMenuMyDesktop();
                }
            } else if(SetMenuMyDesktopReq != 0) {
                SetMenuMyDesktopReq = 1;
            }
        } else if(item == tsmiSerializeBin) {
            Program.SerializeBinary = !Program.SerializeBinary;
            if(AboutC.Visible) {
                Program.AboutSetSettings();
            }
        } else if(item == tsmiSaveStgsPrev) {
            bool b = !tsmiSaveStgsPrev.Checked;
            Program.oSave.SaveStgsPrev = b;
            tsmiSaveStgsPrev.Checked = b;
        } else if(item == tsmiBtFocusClick) {
            oSave.BtFocusClick = !oSave.BtFocusClick;
            ButtonA.ClickFocus = oSave.BtFocusClick;
        } else if(item == tsmiDevSet) {
            // Each Read helper reads its value and raises a flag through ref only when a rebuild
            // is needed.
            ReadAndSetMyDtBankSize();
            ReadAndSetBrightLevel(ref setMyDt);
            ReadAndSetHideDelay(ref restartInit);
            ReadAndSetOpacity(ref restartInit);
            ReadAvertAniMax(ref restartInit);
            ReadAndSetGetDtViewDelay(ref restartInit);
            ReadAndSetIconHideMoveDelay(ref restartInit);
            ReadImageCacheMax(ref restartInit);
            ReadImageCacheImgSz(ref setMyDt);
            ReadTipPathLenMax(ref setMyDt);
        } else if(item == tsmiToolBtSet) {
            ReadToolText(ref toolBtn);
            ReadToolBtSizeFactor(ref toolBtn);
            if(toolBtn) {
                SetToolbarAndButtons();
            }
        } else if(item == tsmiToolBtReset) {
            ResetToolbarAndButton();
            return;
        } else if(item == tsmiDtBtSet) {
            ReadAndSetBtMargin(ref toolBtn);
            ReadBtWBRatio(ref toolBtn);
            ReadAndSetBtPadding(ref toolBtn);
            ReadBtEdgeDistance(ref toolBtn);
            ReadBtEdgeSoftness(ref toolBtn);
        } else {
            if(Program.develop) {
                MsgBoxA.MBox(this, "AdjustDropDownItemClicked(): TODO!! " + item.Name);
            } 
            return;
        }
        // Refreshes the clicked item, or the parent set above, then applies the collected flags.
        SetToolStripItem(item);
        RestartUpdate(setMyDt, toolBtn);
    }

    // 最後の語を取得する（全角空白も区切りにする）
    static string? sLast(ToolStripItem item) {
        // Splits on ASCII and full-width spaces after trimming; "Size 1.2" gives "1.2".
        // Consecutive spaces produce empty parts.
        string[] sa = item.Text.Trim().Split(new char[] { ' ', '　' });
        int len = sa.Length;
        return len == 0 ? null : sa[len - 1];
    }

    // 全角空白も区切りにする 
    static string? sSecond(ToolStripItem item) {
        // Splits at the first space only, so "a b c" gives "b c"; text with no space gives null.
        // The text is not trimmed first.
        string[] sa = item.Text.Split(new char[] { ' ', '　' }, 2);
        return sa.Length != 2 ? null : sa[1];
    }

    //////////////////////////////////////////////////////////////////////////////////////////////
    // ツールチップ・ストリング（アイテム情報で上書き）：コントロールごとに呼ばれる
    void OnToolBtShowTip(object? sender, out string? sTitle, out string? sText, out TooltipA.SHSTOCKICONID? eSIID) {
        sTitle = null;
        eSIID = null;
        bool dtStgsMode = oSave.DtStgsMode;
        if(sender == BtTaskView) {
            sText = "タスク ビュー";
        } else if(sender == BtMyDesktop) {
            string name = "マイ・デスクトップ";
            if(oSave.MyDesktop.BankSize > 1) {
                name += " " + MyDtName();
            }
            if(!dtStgsMode) {
                name += MyDtItem == null ? "（未登録）\r\n右クリックして登録" : "\r\n左: 現在構成に適用\r\n中: 削除して新規に適用\r\n右: 専用メニュー";
            }
            sText = name;
        } else if(sender == BtAutoDt) {
            sText = "左: 自動仮想デスクトップ設定";
            int n = AutoDesktop.AutoCount(true);
            var l = AutoDesktop.Stgs;
            // m is the number of auto entries, 0 when settings or list are missing, and the
            // middle-click line is shown only when there are any.
            int m = l == null || l.LsAuto == null ? 0 : l.LsAuto.Count;
            if(m > 0) {
                bool check = n == 0;
                // When AutoCount returns 0 the line shows m of m and オン; otherwise it shows n of m
                // and オフ. For m = 5 and n = 2 it reads (2/5)オフ.
                sText += string.Format("\r\n中: 全項目({0}/{1})", (check ? m - n : n), m) + (check ? "オン" : "オフ");
            }
            sText += "\r\n右: 専用メニュー";
        } else if(sender == BtCreate) {
            sText = dtStgsMode ? "左: 作成して切り替え\r\n中: デスクトップ設定作成" : "左: 作成して切替\r\n中: デスクトップ作成";
        } else if(sender == BtRemove) {
            if(dtStgsMode) {
                sText = "左: 現在のデスクトップ設定削除\r\n中: 現在設定以外を全て削除";
            } else {
                bool isNull = false, isNamed = false;
                // Stops scanning as soon as both an unnamed and a named desktop have been seen.
                for(int i = 0; i < Program.DesktopCount && !(isNull & isNamed); i++) {
                    var d = GetDesktop(i);
                    bool b = d == null || d.Name == null;
                    isNull |= b;
                    isNamed |= !b;
                }
                // If all desktops are named, or all unnamed, the middle-click label is for
                // deleting all; a mix gives the label for deleting unnamed ones.
                sText = "左: 現在デスクトップ削除\r\n中: " + (isNamed ^ isNull ? "全デスクトップ削除" : "名前なし削除");
            }
        } else if(sender == BtMinimize) {
            sText = "最小化";
        } else if(sender == BtKeep) {
            if(oSave.NormalToolbar) {
                sText = (oSave.Leave == ELeave.Exit) ? "終了" : "閉じる";
            } else {
                sText = "左: " + 
                    (bKeep ? "不使用時" + (oSave.Leave == ELeave.Close ? "閉じる" : oSave.Leave == ELeave.Min ? "最小化" : "終了する") 
                    : "表示したままにする") + 
                    "\r\n中: " + (oSave.BtKeepTopMost ? "常に最前面" + (oSave.TopMost ? "を解除" : null) : "直ちに閉じる") + 
                    "\r\n右: 専用メニュー表示";
            }
        } else {
            sText = null;
            if(Program.develop) {   // コントロールが多いので、デバッグ時のみ MSGBOX
                MsgBoxA.MBox(this, "OnToolBtShowTip(): TODO " + ((Control)sender).Name);
            }
        }
    }
    
    /// <summary>
    /// A positive WhiteBlackRatio mixes the colour toward white, and zero or a negative ratio
    /// toward black, using the ratio's absolute value as the amount.
    /// </summary>
    Color DtBtBackColor(int argb) => 
        Util.MixColor(Color.FromArgb(argb), BtConfig.WhiteBlackRatio > 0 ? Color.White : Color.Black, Math.Abs(BtConfig.WhiteBlackRatio));

    // デスクトップ・ボタンの大きさ計算
    void SetBtSizeMinAndMargin() {
        // Each stage truncates to int: a 9-point font gives 12*2.5 = 30, then 24, then 24/4 = 6 by
        // integer division, which is then multiplied by BtMarginFactor.
        nBtMargin = (int)((int)((int)((oSave.BtFontSize == 0 ? Program.FontDefault.SizeInPoints : oSave.BtFontSize) * 1.3333334f * 2.5f) * 0.8f) / 4 * oSave.BtMarginFactor);
    }

    // 配色、デスクトップ背景の変更
    void UserPreferenceChanged(object? sender, Microsoft.Win32.UserPreferenceChangedEventArgs e) {
        Microsoft.Win32.UserPreferenceCategory c = e.Category;
        if((c is Microsoft.Win32.UserPreferenceCategory.Color or Microsoft.Win32.UserPreferenceCategory.Desktop)) { // 配色またはデスクトップ背景
            if(InvokeRequired) {
                // Colour and background changes only restart tmView, so bursts of events collapse
                // into one view check.
                Invoke(new dlVoid(RestartTmView));
            } else {
                RestartTmView();
            }
        } else if(c == Microsoft.Win32.UserPreferenceCategory.General) {  // 一般
            // The animation setting is read again, then the menu check mark is updated on the UI
            // thread.
            Animation = AnimationSetting();
            Action act = new Action(() => {
                SetToolStripItem(tsmiDisableAnimation);
            });
            if(InvokeRequired) {
                Invoke(act);
            } else {
                act.Invoke();
            }
        }
    }

    /// <summary>
    /// Stop then Start resets the interval, delaying the tick until events stop arriving.
    /// </summary>
    void RestartTmView() {
        tmView.Stop();
        tmView.Start();
    }


    #region 変更通知
    
    /// <summary>
    /// Reads the current wallpaper, updates the image cache usage, reloads a changed slide-show
    /// file, and may store the view into the current desktop's entry. In settings mode the current
    /// desktop comes from MyDtItem instead of the live list.
    /// </summary>
    void DesktopViewChanged() {
        Guid guidCur = Program.CurrentDesktopGuid;
        CDesktop? dtCur = oSave.DtStgsMode ? MyDtItem!.Dts[MyDtItem.CurrentIndex] : GetDesktop(guidCur);
        object? viewCur = CurrentDesktopView(false);
        CColor? clrCur = viewCur as CColor;
        CImage? imgCur = viewCur as CImage;
        CViewImage? vImageCur = null;
        bool noMemImg = false;
        string? file = null;
        if(imgCur != null) {
            oSave.LastImage = imgCur;  // アドレスコピーなので以降の変更に追従する(filename,style)
            file = imgCur.File;
            vImageCur = Program.GetDtViewImage(file);
            // An image not yet in memory gets a new cache entry, whose first use is recorded as
            // its entry time.
            noMemImg = vImageCur == null;
            if(noMemImg) {
                vImageCur = Program.NewViewImageAndAdd(file);
            }
            vImageCur!.DateUse = noMemImg ? vImageCur.DateEntry : DateTime.Now.ToBinary();
            vImageCur.Count++;
        }
        bool slideShow = false;
        // Slide-show detection applies only to images already cached, since a new entry has
        // nothing to compare against.
        if( imgCur != null && oSave.SlideShow && !noMemImg) {
            // Size and date are saved first because GetImageFileInfo overwrites the cached fields
            // through ref.
            long pre = vImageCur!.FileSize;
            long preD = vImageCur.FileDate;
            bool isFile = false;
            // The non-short-circuit & lets GetImageFileInfo set isFile before it is tested; a
            // change of size or date counts as a new slide-show frame.
            slideShow = GetImageFileInfo(file!, ref isFile, ref vImageCur.FileSize, ref vImageCur.FileDate) & isFile // サイズ・更新日時を得る
                && (vImageCur.FileSize != pre || vImageCur.FileDate != preD);
            if(slideShow) {
                vImageCur.SlideShow = true;
                Program.ReadImageFile(vImageCur);
            }
        }
        if(oSave.Transparent) {
            RequestUpdateBackColorTransp(true);
        }
        if(!slideShow) {
            // 表示は現在の背景か更新を予約しているデフォルトのどちらか 
            object? dtView = dtCur != null ? dtCur.View : null;
            // With no stored view, the pending default is compared instead when SwitchDefaultView
            // is on.
            if(dtView == null && oSave.SwitchDefaultView) {
                dtView = oDefaultView;
            }
            // Stops when nothing changed or when the current desktop changed while this ran, so
            // one desktop's wallpaper is not stored under another.
            if(IsSameView(viewCur, dtView) 
                || dtCur != null && !oSave.DtStgsMode && guidCur != Program.CurrentDesktopGuid 
                || Program.CanVDManager && guidCur != VirtualDtManager.GetID(VirtualDtManager.GetCurrentDesktop())) {
                return;
            }
            if(oSave.SetViewAuto) {
                // A slide-show image is not written into the entry, so the desktop keeps its
                // stored view.
                if(clrCur != null || !oSave.SlideShow || !vImageCur!.SlideShow) {
                    if(clrCur != null) {
                        clrCur.Name = Program.ColorName(clrCur.Argb, false);
                        clrCur.Palette = Program.PaletteNameArgb(clrCur.Argb);
                    }
                    if(dtCur == null) {
                        // A desktop without an entry gets one created before the view is saved.
                        dtCur = NewDesktopAndAddLo(guidCur);
                    }
                    dtCur.View = viewCur;
                }
            }
        }
        if((int)oSave.DtBtBack != 0 || Program.oSave.ShowTipDetail) {
            UpdateDesktopPanel();
        }
        ImageDialog? imgDlg = Program.imageDialog;
        // Refreshes the open image dialog, and redraws its preview only when it shows this same
        // file, compared case-insensitively.
        if(vImageCur != null && imgDlg != null && imgDlg.Visible && imgDlg.pbView.Tag != null) {
            imgDlg.UpdateItems(false);
            CViewImage vCache = (CViewImage)imgDlg.pbView.Tag;
            if(string.Compare(vImageCur.File, vCache.File, true) == 0) {  // 大文字小文字区別なし
                imgDlg.DrawAndSetTipPbView(vImageCur, null, false);
            }
        }
    }

    // デスクトップ壁紙変更の検出 (レジストリ監視)
    void WatchWallpaperAndDtIcon(bool start) {
        bool w10 = Program.OsVersion >= 100 || Program.OsVersion <= 60;
        string[] saName = new string[] { (w10 ? "WallPaper" : "WallpaperSource"), "WallpaperStyle", "TileWallpaper" };    // ファイル名、引き伸ばし、並べて表示
        int nName = saName.Length;
        int i;
        // Watchers are created lazily on the first start; a stop before any start has nothing to
        // do.
        if(regWatcher == null) {
            if(!start) {
                return;
            }
            regWatcher = new Util.RegWatcher[nName];
            for(i = 0; i < nName; i++) {
                Util.RegWatcher rw = new Util.RegWatcher();
                loDispose.Add(rw);
                regWatcher[i] = rw;
                rw.SynchronizingObject = this;    // ObjectDisposedExceptionエラー対策
            }
        }
        // Repeated calls with the same state return here, which keeps the event subscription from
        // being added twice.
        if(start == regWatcher[0].IsWatching) {
            return;
        }
        string subWatchKey = w10 ? @"Control Panel\Desktop" : @"Software\Microsoft\Internet Explorer\Desktop\General";
        for(i = 0; i < nName; i++) {
            Util.RegWatcher rw = regWatcher[i];
            if(start) {
                rw.StartWatchReg(@"HKEY_CURRENT_USER\" + subWatchKey, saName[i], OnRegChanged);
            } else {
                rw.StopWatchReg();
            }
        }
        if(start) {
            Microsoft.Win32.SystemEvents.UserPreferenceChanged += UserPreferenceChanged;
        } else {
            Microsoft.Win32.SystemEvents.UserPreferenceChanged -= UserPreferenceChanged;
        }
    }

    /// <summary>
    /// Any watched value change goes through the same debounce as preference events.
    /// </summary>
    void OnRegChanged(Microsoft.Win32.RegistryKey regKey) {
        RestartTmView();
    }

    void tmView_Tick(object? sender, EventArgs e) {     // 壁紙画像変更を検出
        // Stopping first makes the timer one-shot, so each restart yields one check.
        tmView.Stop();
        DesktopViewChanged();
    }
    #endregion 変更通知

    /// <summary>
    /// Returns the wallpaper as a CColor when no file is set, otherwise as a CImage holding file,
    /// style and tile. bFull adds colour names, and bDirect skips the colour-to-image mapping.
    /// </summary>
    internal static object? CurrentDesktopView(bool bFull = false, bool bDirect = false) {
        string? file, style, tile;
        int j = Program.OsVersion;
        bool w10 = j >= 100 || j <= 60;
        string subKey = w10 ? @"Control Panel\Desktop" : @"Software\Microsoft\Internet Explorer\Desktop\General"; 
        // On OsVersion at or above 100 or at or below 60, the wallpaper is read from the Control
        // Panel key's WallPaper value; otherwise from the Internet Explorer General key's
        // WallpaperSource. WatchWallpaperAndDtIcon uses the same test, so the watched key and the
        // read key always match.
        string valueFile = w10 ? "WallPaper" : "WallpaperSource";
        var re = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(subKey);
        try {
            if(re == null) {
                return null;
            }
            // A missing value makes ToString throw; the catch then returns null, so all three
            // values are needed.
            file = re.GetValue(valueFile).ToString();
            style = re.GetValue("WallpaperStyle").ToString();
            tile = re.GetValue("TileWallpaper").ToString();
        } catch(Exception ex) {
            if(Program.develop) {
                MsgBoxA.MBox("CurrentDesktopView(): " + ex.Message);
            }
            return null;
        } finally {
            re?.Close();
        }
        int argb = 0;
        // An empty file name means a solid colour, taken from Program.DesktopColor.
        if(file == "") {       // パターン無し（画像ファイルが指定されていない）
            argb = Program.DesktopColor.ToArgb();
            string? name = null, palette = null;
            if(bFull) {     // 重いので bFull のときだけ取得する
                name = Program.ColorName(argb, true);
                palette = Program.PaletteNameArgb(argb);
            }
            return new CColor() { Argb = argb, Name = name, Palette = palette };
        } else {
            // A wallpaper file matching ColorToImageFile is reported as the colour it stands for
            // unless bDirect asks for the raw registry view.
            if(!bDirect && ColorToImageView != null && string.Compare(file, ColorToImageFile, true) == 0) {     // 大文字小文字同一視
                CColor c = ColorToImageView;
                if(bFull) {
                    // Names are computed once and kept on the shared ColorToImageView.
                    if(c.Name == null) {    // 名前が未取得なら計算
                        c.Name = Program.ColorName(c.Argb, false);
                        c.Palette = Program.PaletteNameArgb(c.Argb);
                    }
                }
                // Returns a new CColor, so callers can change Name or Palette without touching
                // ColorToImageView.
                return new CColor() { Argb = c.Argb, Name = c.Name, Palette = c.Palette };
            } else {
                return new CImage() { File = file, Style = style, Tile = tile };
            }
        }
    }
}   // DesktopPanel
////////////////////////////////////////////////////////////////////////////////////////////////////

} // namespace PlainDesktop
