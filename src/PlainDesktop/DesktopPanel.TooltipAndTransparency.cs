/*
 * Handles a desktop panel's tooltip, icon-name, desktop-settings-mode, toolbar-visibility and
 * transparent-background behaviour, mostly from menu and text-box handlers that write into
 * Program.oSave and then refresh the matching menu item through SetToolStripItem. Switching
 * between virtual-desktop mode and desktop-settings mode moves the current view and icons between
 * loDesktop entries and MyDtItem entries before flipping oSave.DtStgsMode. Several settings are
 * applied after a delay: a handler stops and restarts a timer, and its Tick does the work once.
 * For transparency, the tmTransparent, tmIconMove and tmToolbar timers and the ignoreLocChange,
 * viewChangedReq and requestShow fields carry the request from the handler to the Tick. A display
 * DPI change is handled once, with its event unsubscribed while it runs, and may end in a restart.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography;
using System.Windows.Forms;
using Microsoft.Win32;
using Library;
using static Library.TooltipA;

namespace PlainDesktop
{
    partial class DesktopPanel : Form
    {
        /// <summary>
        /// Saving stores each icon's name as an index N into one shared name table,
        /// oSave.DtIcon.Names. Restoring reads each name back from that table by N, so the restore
        /// side depends on the table and the N values written together by the save side.
        /// </summary>
        void DesktopIconName(bool restore)
        {
            if (restore)
            {
                // With no saved table there is nothing to map N against, so icon names are left as
                // they are.
                var buf = oSave.DtIcon.Names;
                if (buf == null) return;
                var RestorIconName = new dlDtIconSaveRestore(dt =>
                {
                    if (dt != null && dt.Icons != null)
                        foreach (CDesktopIcon ic in dt.Icons)
                            ic.Name = buf[ic.N];
                });
                if (oSave.loDesktop != null)
                    foreach (var dt in oSave.loDesktop)
                        RestorIconName(dt);
                if (oSave.MyDesktop != null && oSave.MyDesktop.Items != null)
                    foreach (var item in oSave.MyDesktop.Items)
                        if (item != null && item.Dts != null)
                            foreach (var dt in item.Dts)
                                RestorIconName(dt);
            }
            else
            {
                // The table is seeded with the names of the icons now on the desktop, so those
                // names keep the indexes 0..Count-1. Any other names are appended after them.
                int num = DtIcon.Count;
                var buf_a = new string[num];
                for (int i = 0; i < num; i++)
                    buf_a[i] = DtIcon.GetName(i);
                var names = new List<string>(buf_a);
                var SaveIconName = new dlDtIconSaveRestore(dt =>
                {
                    if (dt != null && dt.Icons != null)
                        foreach (var ic in dt.Icons)
                        {
                            // A linear search means duplicate names share the first matching
                            // index. For example, with seeds ["A","B"], an icon named "C" gets N=2
                            // and a later "C" also gets 2.
                            int ix = names.FindIndex(nm => ic.Name == nm);
                            if (ix == -1)
                            {
                                ix = names.Count;
                                names.Add(ic.Name);
                            }
                            ic.N = ix;
                        }
                });
                if (loDesktop != null)
                    foreach (var dt in loDesktop)
                        SaveIconName(dt);
                if (oSave.MyDesktop != null && oSave.MyDesktop.Items != null)
                    foreach (var item in oSave.MyDesktop.Items)
                        if (item != null && item.Dts != null)
                            foreach (var dt in item.Dts)
                                SaveIconName(dt);
                // The table replaces the saved one only after every desktop and desktop-settings
                // entry has had its N assigned.
                oSave.DtIcon.Names = names;
            }
        }

        void TooltipDropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            ToolStripItem tsi = e.ClickedItem;
            var ttSave = Program.oSave.Tooltip;
            var ttPrm = ttSave.Param;

            if (tsi == tsmiTtEnabled)
            {
                // Each toggle item flips its saved flag in place. The menu item is then refreshed
                // by the shared SetToolStripItem call at the end.
                Program.oSave.Tooltip.Enabled ^= true;
            }
            else if (tsi == tsmiShowTipDetail)
            {
                Program.SwitchShowTipDetail();
                // Returns early, so SetToolStripItem is not called for this item.
                return;
            }
            else if (tsi == tsmiTtNotHideMouseIn)
            {
                ttPrm.bNotHideMouseIn ^= true;
            }
            else if (tsi == tsmiTtNotHideDuration)
            {
                ttPrm.bNotHideDuration ^= true;
            }
            else if (tsi == tsmiTtShowAlways)
            {
                ttPrm.bShowAlways ^= true;
            }
            else if (tsi == tsmiTtLeft || tsi == tsmiTtCenter || tsi == tsmiTtRight)
            {
                ttSave.MouseLoc = (tsi == tsmiTtLeft ? EMouseLoc.Left :
                                   tsi == tsmiTtCenter ? EMouseLoc.Center : EMouseLoc.Right);
                // The running tooltip object, when one exists, gets the new position at once, so
                // the change applies without rebuilding it.
                if (Program.TipA_ != null)
                    Program.TipA_.MouseLoc = ttSave.MouseLoc;
                // The parent position menu is refreshed instead of the clicked child, so every
                // choice's check mark is redrawn together.
                tsi = tsmiTtPosition;
            }
            else if (tsi == tsmiTtMenuSame || tsi == tsmiTtMenuLeft ||
                     tsi == tsmiTtMenuCenter || tsi == tsmiTtMenuRight)
            {
                // Null stands for the "same" choice, kept separate from the three explicit
                // positions.
                ttSave.MenuMouse = tsi == tsmiTtMenuSame ? (EMouseLoc?)null :
                                   tsi == tsmiTtMenuLeft ? EMouseLoc.Left :
                                   tsi == tsmiTtMenuCenter ? EMouseLoc.Center : EMouseLoc.Right;
                if (Program.TipA_ != null)
                    Program.TipA_.MenuMouse = ttSave.MenuMouse;
                tsi = tsmiTtPositionMenu;
            }
            else if (tsi == tsmiTtSet)
            {
                // All six tooltip timing boxes are parsed together, each kept to its own range.
                ReadTtShowDuration();
                ReadTtShowDelay();
                ReadTtShowOpaTime();
                ReadTtHideDelay();
                ReadTtHideOpaTime();
                ReadTtOpaInterval();
            }

            SetToolStripItem(tsi);
        }

        /// <summary>
        /// Each ReadTt* method parses one text box into a millisecond field of oSave.Tooltip.Param.
        /// The upper limit is 60*60*1000 = 3,600,000 ms, one hour, and the method returns
        /// ParseInt's result. The changed flag is local and is discarded.
        /// </summary>
        bool ReadTtShowDuration()
        {
            bool changed = false;
            // The lower bound is 1 for the show duration, so a tip cannot be given a zero display
            // time.
            return ParseInt(tsTbTtShowDuration, true, ref Program.oSave.Tooltip.Param.iShowDuration,
                            1, 60 * 60 * 1000, ref changed, TsiName(tsTbTtShowDuration, 6));
        }
        bool ReadTtShowDelay()
        {
            bool changed = false;
            return ParseInt(tsTbTtShowDelay, true, ref Program.oSave.Tooltip.Param.iShowDelay,
                            0, 60 * 60 * 1000, ref changed, TsiName(tsTbTtShowDelay, 6));
        }
        bool ReadTtShowOpaTime()
        {
            bool changed = false;
            return ParseInt(tsTbTtShowOpaTime, true, ref Program.oSave.Tooltip.Param.iShowOpaTime,
                            0, 60 * 60 * 1000, ref changed, TsiName(tsTbTtShowOpaTime, 6));
        }
        bool ReadTtHideDelay()
        {
            bool changed = false;
            return ParseInt(tsTbTtHideDelay, true, ref Program.oSave.Tooltip.Param.iHideDelay,
                            0, 60 * 60 * 1000, ref changed, TsiName(tsTbTtHideDelay, 6));
        }
        bool ReadTtHideOpaTime()
        {
            bool changed = false;
            return ParseInt(tsTbTtHideOpaTime, true, ref Program.oSave.Tooltip.Param.iHideOpaTime,
                            0, 60 * 60 * 1000, ref changed, TsiName(tsTbTtHideOpaTime, 6));
        }
        bool ReadTtOpaInterval()
        {
            bool changed = false;
            // The opacity interval also has a lower bound of 1 rather than 0, unlike the delay and
            // fade-time fields.
            return ParseInt(tsTbTtOpaInterval, true, ref Program.oSave.Tooltip.Param.iOpacityInterval,
                            1, 60 * 60 * 1000, ref changed, TsiName(tsTbTtOpaInterval, 6));
        }

        /// <summary>
        /// The current view and icons are saved into the entry that owns them before the mode flag
        /// is flipped. Otherwise the unsaved state of the old mode would be lost.
        /// </summary>
        void SwitchSwDtStgsMode()
        {
            Guid gui = Program.CurrentDesktopGuid;
            var dtm = GetDesktop(gui);
            CDesktop dt;
            // In settings mode the active entry is the selected MyDtItem entry. In virtual-desktop
            // mode it is the loDesktop entry for the current desktop GUID, which is created and
            // added when missing.
            if (oSave.DtStgsMode)
                dt = MyDtItem.Dts[MyDtItem.CurrentIndex];
            else
            {
                dt = dtm;
                if (dt == null)
                {
                    dt = new CDesktop { Guid = gui };
                    loDesktop.Add(dt);
                }
            }
            dt.View = CurrentDesktopView(true);
            SaveDesktopIcon(dt);
            oSave.DtStgsMode ^= true;
            // On entering settings mode, the just-saved virtual-desktop state is matched against
            // the existing settings entries, or appended as a new entry.
            if (oSave.DtStgsMode)
                MyDtAddCurrentDtIf(dt);
            else
            {
                // On leaving settings mode, the settings entry's name is copied to the virtual
                // desktop's own entry, but only if that entry existed before the switch.
                if (dtm != null)
                    dtm.Name = dt.Name;
            }
            SetDtStgsMode();
            if (Visible)
                UpdateDesktopPanel();
            // Shows an info tip that names the mode just entered.
            ShowInfoTipPanel((oSave.DtStgsMode ? "デスクトップ設定" : "仮想デスクトップ") + "\r\nモードにしました。");
            SetTaskbarText();
            SetToolStripItem(tsmiMyDtApplyDt);
            SetToolStripItem(tsmiBtMove);
            SetToolStripItem(tsmiBtRemove);
        }
        /// <summary>
        /// Makes a MyDtItem entry current for the given desktop state: an existing equal entry if
        /// there is one, otherwise a newly appended copy.
        /// </summary>
        void MyDtAddCurrentDtIf(CDesktop cur)
        {
            Predicate<CDesktop> IsEqualCurrent = dt =>
                {
                    // Equality needs the same name, view, icon flags, icon count, and for each
                    // icon at the same array index the same name, X, Y and Hide. The same icons in
                    // a different order count as different.
                    if (dt.Name == cur.Name &&
                        IsSameView(dt.View, cur.View) &&
                        dt.ShowIcon == cur.ShowIcon &&
                        dt.IconImageSize == cur.IconImageSize &&
                        dt.IconNameRight == cur.IconNameRight &&
                        dt.Icons != null && dt.Icons.Length == cur.Icons.Length)
                    {
                        int i;
                        for (i = 0; i < dt.Icons.Length; i++)
                        {
                            CDesktopIcon di = dt.Icons[i];
                            CDesktopIcon ci = cur.Icons[i];
                            if (di.Name != ci.Name ||
                                di.X != ci.X || di.Y != ci.Y ||
                                di.Hide != ci.Hide)
                                break;
                        }
                        // The loop reaches the full length only if no icon pair differed.
                        if (i == dt.Icons.Length) return true;
                    }
                    return false;
                };
            // With no entries yet, MyDtAddCurrentDesktop creates the first one and index 0 is
            // selected.
            if (MyDtItem == null || MyDtItem.Dts == null || MyDtItem.Dts.Length == 0)
            {
                MyDtAddCurrentDesktop(false);
                MyDtItem.CurrentIndex = 0;
                return;
            }
            int index = Array.FindIndex(MyDtItem.Dts, IsEqualCurrent);
            if (index >= 0)
            {
                MyDtItem.CurrentIndex = index;
                return;
            }
            var loDt = new List<CDesktop>(MyDtItem.Dts);
            // A NewDesktop copy is appended, so the list does not share the caller's object. The
            // new last index becomes current and Date is stamped with DateTime.Now.ToBinary().
            loDt.Add(NewDesktop(cur));
            MyDtItem.Dts = loDt.ToArray();
            MyDtItem.CurrentIndex = MyDtItem.Dts.Length - 1;
            MyDtItem.Date = DateTime.Now.ToBinary();
        }
        /// <summary>
        /// Brings the menus into line with oSave.DtStgsMode. Virtual-desktop-only items and
        /// settings-only items are shown or hidden as opposite sets.
        /// </summary>
        void SetDtStgsMode()
        {
            Program.UpdateIconColor();
            SetToolbarAndButtons();
            bool stg = oSave.DtStgsMode;
            bool dt = !stg;
            foreach (var tsi in new ToolStripItem[] { tsmiMyDtRegist, tsmiMyDtRegistWith, tss06,
                                                      tsmiMyDtApplyCurrent, tsmiMyDtAppend, tsmiMyDtApply, tsmiMyDtRevert })
                tsi.Visible = dt;
            foreach (var tsi in new ToolStripItem[] { tsmiMyDtAdd, tsmiMyDtDelete, tsmiMyDtOrder, tss12 })
                tsi.Visible = stg;
            var tsmis = new ToolStripMenuItem[] { tsmiMyDtDelete, tsmiMyDtOrder, tsmiMyDtApplyDt };
            // Check margins on these drop-downs are shown only in settings mode.
            foreach (var tsmi in tsmis)
                ((ToolStripDropDownMenu)tsmi.DropDown).ShowCheckMargin = stg;
            SetMenuMyDesktop();
            tsmis = new ToolStripMenuItem[] { tsmiIconEachDt, tsmiDtIconLayout, tsmiDtIconSize, tsmiDtIconStyle };
            string prefix = stg ? "デスクトップ設定ごとに" : "デスクトップごとに";
            // The four per-desktop icon menu items get a mode-specific prefix. DtIconText and
            // DtIconAcKey must have at least four entries, matched by index to this array.
            for (int i = 0; i < tsmis.Length; i++)
                tsmis[i].Text = prefix + DtIconText[i] + "する (&" + DtIconAcKey[i] + ")";
        }

        // デスクトップ(設定)を選択する
        void ApplyDesktop(CDesktop dtApply)
        {
            // The chosen entry's settings are copied into the current virtual desktop's loDesktop
            // entry, which is created from a NewDesktop copy when missing. The view and icons are
            // then applied from that entry.
            Guid gui = Program.CurrentDesktopGuid;
            CDesktop dt = GetDesktop(gui);
            if (dt == null)
            {
                dt = NewDesktop(dtApply);
                dt.Guid = gui;
                loDesktop.Add(dt);
            }
            else
            {
                dt.Name = dtApply.Name;
                // The view goes through NewView, and icons get a new array filled from each icon's
                // Clone(). Later edits to the current desktop therefore do not write through these
                // arrays into dtApply.
                dt.View = NewView(dtApply.View);
                dt.ShowIcon = dtApply.ShowIcon;
                // When dtApply has no icons, the icons, icon date, image size and name-side fields
                // of the existing entry are left unchanged.
                if (dtApply.Icons != null)
                {
                    dt.Icons = new CDesktopIcon[dtApply.Icons.Length];
                    for (int i = 0; i < dtApply.Icons.Length; i++)
                        dt.Icons[i] = dtApply.Icons[i].Clone();
                    dt.IconsDate = dtApply.IconsDate;
                    dt.IconImageSize = dtApply.IconImageSize;
                    dt.IconNameRight = dtApply.IconNameRight;
                }
            }
            ApplyDesktopView(dt.View); 
            ApplyDesktopIcon(dt, false, IsBitDtIconShowChange(EIconShPrc.Apply));
            // The lineup back-up is cleared after applying, so an earlier lineup state is not
            // offered again for the new layout.
            CLineupBack.Icons = null;
        }
        // デスクトップ、デスクトップ設定の現在を CDesktop にして返す
        // oSave.MyDesktop を更新しない
        CDesktop NewCurrentDesktop()
        {
            // The name comes from the selected settings entry in settings mode, or from the
            // current desktop's entry otherwise. It stays null when neither exists.
            string nm = null;
            if (oSave.DtStgsMode)
            {
                if (MyDtItem != null && MyDtItem.Dts != null)
                    nm = MyDtItem.Dts[MyDtItem.CurrentIndex].Name;
            }
            else
            {
                CDesktop dt = GetDesktop(Program.CurrentDesktopGuid);
                if (dt != null) nm = dt.Name;
            }
            var dtc = new CDesktop { Guid = Program.CurrentDesktopGuid, Name = nm, View = CurrentDesktopView(true) };
            SaveDesktopIcon(dtc);
            return dtc;
        }

        /// <summary>
        /// Acts only on Enter. It closes all context menus and marks the key handled, so the
        /// default handling of the Enter key is skipped.
        /// </summary>
        void tsiKeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar != '\r') return;
            Program.CloseAllContextMenuStrip();
            e.Handled = true;
            // Readers set these flags when their change needs the panel hidden or resized.
            // RestartUpdate receives rdHide and rdWidth after the item is refreshed.
            bool rdWidth = false, rdHide = false, viewUpdate = false;

            ToolStripItem tsi = (ToolStripItem)sender;
            TsiName(tsi);

            if (tsi == tsTbDtIconDistance)
            {
                ReadDtIconDistance();
            }
            else if (tsi == tsTbDtIconOffset)
            {
                ReadDtIconGridOffset();
            }
            else if (tsi == tstbWidthMax)
            {
                ReadWidthMax(ref rdWidth);
            }
            else if (tsi == tstbBtSizeMin)
            {
                ReadBtSizeMin(tsi.Text, ref rdWidth);
            }
            else if (tsi == tsTbMyDtBankSize)
            {
                ReadAndSetMyDtBankSize();
            }
            else if (tsi == tsTbMyDtName)
            {
                // Returns early, so neither SetToolStripItem nor RestartUpdate runs for the name
                // box.
                SetMyDtName(tsTbMyDtName.Text);
                return;
            }
            else if (tsi == tsTbBrightLevel)
            {
                ReadAndSetBrightLevel(ref rdHide);
            }
            else if (tsi == tsTbHideDealy)
            {
                ReadAndSetHideDelay(ref viewUpdate);
            }
            else if (tsi == tsTbBtMarginFactor)
            {
                ReadAndSetBtMargin(ref rdWidth);
            }
            else if (tsi == tsTbBtWBRatio)
            {
                ReadBtWBRatio(ref rdWidth);
            }
            else if (tsi == tsTbOpacity)
            {
                ReadAndSetOpacity(ref viewUpdate);
            }
            else if (tsi == tsTbToolBtSizeFactor)
            {
                ReadToolBtSizeFactor(ref rdWidth);
                // The toolbar size and text changes rebuild the toolbar and buttons at once,
                // before the common RestartUpdate.
                if (rdWidth)
                    SetToolbarAndButtons();
            }
            else if (tsi == tsTbToolBtText)
            {
                ReadToolText(ref rdWidth);
                if (rdWidth)
                    SetToolbarAndButtons();
            }
            else if (tsi == tstbBtName)
            {
                ReadAndSetBtName(false);
            }
            else if (tsi == tscbBtTextCurrentDt)
            {
                ReadBtTextCurrentDt(ref rdWidth);
            }
            else if (tsi == tsTbAvertAniMax)
            {
                ReadAvertAniMax(ref viewUpdate);
            }
            else if (tsi == tsTbGetDtViewDelay)
            {
                ReadAndSetGetDtViewDelay(ref viewUpdate);
            }
            else if (tsi == tsTbIconHideMvDelay)
            {
                ReadAndSetIconHideMoveDelay(ref viewUpdate);
            }
            else if (tsi == tscbNamelessHeader)
            {
                ReadAndSetNamelessHeader(tscbNamelessHeader);
            }
            else if (tsi == tsTbBtEdgeDistance)
            {
                ReadBtEdgeDistance(ref rdWidth);
            }
            else if (tsi == tsTbBtEdgeSoftness)
            {
                ReadBtEdgeSoftness (ref rdWidth);
            }
            else if (tsi == tsTbTtShowDuration)
            {
                ReadTtShowDuration();
            }
            else if (tsi == tsTbTtShowDelay)
            {
                ReadTtShowDelay();
            }
            else if (tsi == tsTbTtShowOpaTime)
            {
                ReadTtShowOpaTime();
            }
            else if (tsi == tsTbTtHideDelay)
            {
                ReadTtHideDelay();
            }
            else if (tsi == tsTbTtHideOpaTime)
            {
                ReadTtHideOpaTime();
            }
            else if (tsi == tsTbTtOpaInterval)
            {
                ReadTtOpaInterval();
            }
            else if (tsi == tsTbImageCacheMax)
            {
                ReadImageCacheMax(ref viewUpdate);
            }
            else if (tsi == tsTbImageCacheImgSz)
            {
                ReadImageCacheImgSz(ref rdHide);
            }
            else if (tsi == tsTbTipPathLenMax)
            {
                ReadTipPathLenMax(ref rdHide);
            }
            else if (tsi == tsTbBtTextPadding)
            {
                ReadAndSetBtPadding(ref rdWidth);
            }
            else if (Program.develop)
            {
                MsgBoxA.MBox(this, "TODO: tsKeyPress() !! " + tsi.Name);
            }
            SetToolStripItem(tsi);

            RestartUpdate(rdHide, rdWidth);
        }
        void DtProcExited(object sender, EventArgs e)
        {
            // Runs when the watched process exits and calls Restart(false, true).
            Restart(false, true);
        }

        void IconNumDropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            var ss = Program.oSave;
            ToolStripItem tsi = e.ClickedItem;

            // Each item toggles its own EIconNum bit with XOR, so the other bits are kept.
            // Unmatched items return before the icon is rebuilt.
            if (tsi == tsmiIconNumNotify)
                ss.IconNum ^= EIconNum.Notify;
            else if (tsi == tsmiIconNumPanel)
                ss.IconNum ^= EIconNum.Panel;
            else if (tsi == tsmiIconNumApp)
                ss.IconNum ^= EIconNum.App;
            else
                return;
            Program.SetAppIcon();
            SetToolStripItem(tsi);
        }

        DialogResult MBoxDtRemove(int dtIndex)
        {
            // The message adds the settings word in settings mode and names the entry through
            // DesktopName(dtIndex).
            string msg = "デスクトップ" + (oSave.DtStgsMode ? "設定" : "") + 
                         " " + DesktopName(dtIndex) + " を削除します。";
            return MsgBoxA.MBox(this, msg, MsgBoxA.MBBtns.OKCancel);
        }

        /// <summary>
        /// Fills the move-to drop-down with one item per desktop, or per settings entry in settings
        /// mode. Existing items are reused, added only when short, and the extras are hidden rather
        /// than removed.
        /// </summary>
        void SetMenuBtMove(int btIndex)
        {
            var items = tsmiBtMove.DropDownItems;
            // The parent's Tag keeps the source index, and each child's Tag keeps its target index
            // for the click handler.
            tsmiBtMove.Tag = btIndex;
            bool mydt = oSave.DtStgsMode;
            int num = mydt ? MyDtItem.Dts.Length : Program.DesktopCount;
            for (int cnt = 0; cnt < num; cnt++)
            {
                string name;
                if (mydt)
                    name = RegexUnescapeOne(MyDtItem.Dts[cnt].Name ?? (DefaultDesktopHeader + (cnt + 1)));
                else
                    name = RegexUnescapeOne(DesktopName(cnt));
                // An ampersand is doubled so it is shown literally rather than read as an
                // access-key marker.
                string item_text = name == null ? null : name.Replace("&", "&&");
                if (Program.oSave.MenuAccessKey != EAccessKey.None)
                    item_text += Util.Ack(cnt);
                if (cnt >= items.Count)
                    items.Add(new ToolStripMenuItem());
                var item = (ToolStripMenuItem)items[cnt];
                item.Text = item_text;
                // The source itself is disabled as a target. The current desktop or entry is
                // checked.
                item.Enabled = cnt != btIndex;
                item.Tag = cnt;
                item.CheckState = cnt == (mydt ? MyDtItem.CurrentIndex : Program.CurrentDesktopIndex) ?
                    CheckState.Checked : CheckState.Unchecked;
                item.Visible = true;
            }
            // For example, 3 desktops with 5 existing items leave items 3 and 4 hidden.
            for (int i = num; i < items.Count; i++)
                items[i].Visible = false;
        }

        void tsmiDtIconHidePosDropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            // The panel menu is closed first. The clicked item's Tag carries the EHideIcon value.
            cmsPanel.Close();
            SetDtIconHidePos((EHideIcon)e.ClickedItem.Tag);
        }

        /// <summary>
        /// Stores the hide position and moves the hidden icons at once unless it is None.
        /// </summary>
        void SetDtIconHidePos(EHideIcon eHide)
        {
            oSave.DtIcon.HidePos = eHide;
            if (eHide != EHideIcon.None) HideMoveDtIcon();
            var items = tsmiDtIconHidePos.DropDownItems;
            int num = (int)eHide;
            // The item whose index equals the enum's integer value is checked, so the menu order
            // must follow the EHideIcon values.
            for (int i = 0; i < items.Count; i++)
                ((ToolStripMenuItem)items[i]).Checked = i == num;
        }

        /// <summary>
        /// Moving the panel restarts tmIconMove on each move, so the hidden icons follow only after
        /// moving pauses. This applies only when the panel is visible, hides icons behind itself
        /// and has some hidden.
        /// </summary>
        void DesktopPanelMove(object sender, EventArgs e)
        {
            if (!Visible || oSave.DtIcon.HidePos != EHideIcon.BackPanel ||
                loHideIcon.Count == 0) return;
            tmIconMove.Stop();
            tmIconMove.Start();
        }
        void tmIconMoveTick(object sender, EventArgs e)
        {
            // Stopped first so one burst of moves gives one HideMoveDtIcon call.
            tmIconMove.Stop();
            HideMoveDtIcon();
        }
        /// <summary>
        /// Reacts to a display settings change only when the raw DPI really changed. It may restart
        /// the program after a delay.
        /// </summary>
        void SystemEventsDisplaySettingsChanged(object sender, EventArgs e)
        {
            DateTime dtStart = DateTime.Now;
            bool restart = false;
            Action DisplaySettingsChangedInvoke = () => {
                string mes;
                // A non-null message means the DPI could not be read. The change is then ignored,
                // with a notice only in develop builds.
                int DpiRaw = Util.ScreenDpiWithRetry(null, NativeMethods.MDT_DPI.RAW, out mes, 5, 500);
                if (mes != null)
                {
                    if (Program.develop)
                        MsgBoxA.MBox("SystemEventsDisplaySettingsChanged(): ScreenDpi(): " + mes);
                    return;
                }
                if (DpiRaw == Program.DpiRaw) return;
                int DpiRawPrev = Program.DpiRaw;
                Program.DpiRaw = DpiRaw;

                if (cmsPanel != null && !cmsPanel.IsDisposed)
                    cmsPanel.Close();
                // A restart is needed only when the new raw DPI differs from the one at startup.
                // Returning to the startup DPI updates the stored value without restarting.
                restart = DpiRaw != Program.DpiRawStart;
                // If the user presses OK with Shift held, NoConfirmDpiChanged is set and later
                // changes restart without asking. OK without Shift sets it back to false, and
                // Cancel drops the restart.
                if (restart && !oSave.NoConfirmDpiChanged)
                {
                    // The reference lines show the startup scale and an estimate for now,
                    // DpiScale*DpiRawStart/DpiRaw. For example, 125 % with RAW 96 at start and 120
                    // now gives 100 %. mes is always null here, so these lines are always shown.
                    float DpiScale = Program.DpiScale * 100;
                    if (MsgBoxA.MBox("ディスプレイの解像度が変わり、表示が整合しなくなりました。" +
                                     "再起動します。" +
                                     "（Shift を押しながら［OK］すると、" +
                                     "今後、このメッセージを省略し直ちに再起動します）" +
                                     "\r\n\r\n" +
                                     (oSave.FeatureDtIcon ?
                                          "「デスクトップ・アイコン操作」での、" +
                                          "アイコン位置の記憶と復元に制限があります。" +
                                          "（詳細は説明書参照）\r\n\r\n" : null) +
                                     (mes ?? "（参考）\r\n" +
                                     string.Format("起動時(EFFECTIVE) {0} dpi、RAW {1} dpi、",
                                              Program.DpiEffective, Program.DpiRawStart) +
                                     string.Format("スケール {0} %\r\n", (int)Math.Round(DpiScale)) +
                                     string.Format("変更前 RAW {0} dpi、現在 RAW {1} dpi、",
                                              DpiRawPrev, DpiRaw) +
                                     string.Format("スケール {0} %",
                                              (int)Math.Round(DpiScale * Program.DpiRawStart / DpiRaw))),
                                     MsgBoxA.MBBtns.OKCancel) == DialogResult.OK)
                        oSave.NoConfirmDpiChanged = ModifierKeys == Keys.Shift;
                    else
                        restart = false;
                }
                // Waits until at least 5000 ms have passed since the event, plus 0–4999 ms at
                // random. For example, 1200 ms elapsed gives a 3800 ms wait plus the random part.
                TimeSpan ts = DateTime.Now - dtStart;
                double ms = ts.TotalMilliseconds;
                if (ms < 5000)
                {
                    Random rndm = new Random();
                    Util.Delay(5000 - ms + rndm.Next(5000)).Wait();
                }
                if (restart) Restart();
                else
                {
                    // Without a restart, the stay icon is hidden and shown again so the notify
                    // area shows it anew after the display change.
                    NotifyIcon ni = Stay.stay?.NiStay;
                    if (ni != null && ni.Visible)
                    {
                        ni.Visible = false;
                        ni.Visible = true;
                    }
                }
            };
            // Unsubscribed while the change is handled, so repeated events during the dialog and
            // the delay are not handled again. It is resubscribed only when no restart follows.
            SystemEvents.DisplaySettingsChanged -= SystemEventsDisplaySettingsChanged;
            // The work runs on the form's UI thread because it closes menus and shows message
            // boxes.
            if (InvokeRequired)
                Invoke(DisplaySettingsChangedInvoke);
            else
                DisplaySettingsChangedInvoke();
            if (!restart)
                SystemEvents.DisplaySettingsChanged += SystemEventsDisplaySettingsChanged;
        }
        void SetTss21Visible()
        {
            // The separator shows in virtual-desktop mode, and in settings mode only when
            // ShowMenuApplyDt is set.
            tss21.Visible = !oSave.DtStgsMode || oSave.MyDesktop.ShowMenuApplyDt;
        }

        // バックカラーを透明にする
        void SetBackColorTransparent(bool transp, bool? restart = null)
        {
            // True only when the setting changes. This guards both the save of the opaque colour
            // and the event hookup.
            bool hadSetting = oSave.Transparent != transp;
            oSave.Transparent = transp;
            if (transp)
            {
                // The opaque colour is saved only on a real change. A repeated call would
                // otherwise store the transparency colour as the colour to restore later.
                if (hadSetting)
                    oSave.BackColor = BackColor.ToArgb();
                UpdateBackColorTransp();
                // Hooked only on the change, so repeated calls do not add the handler more than
                // once.
                if (hadSetting)
                    LocationChanged += DesktopPanelLocationChanged;
            }
            else
            {
                // Any pending recompute is cancelled, and the saved colour and an empty
                // TransparencyKey bring back an opaque background.
                tmTransparent.Stop();
                LocationChanged -= DesktopPanelLocationChanged;
                BackColor = Color.FromArgb(oSave.BackColor);
                TransparencyKey = Color.Empty;
            }
            SetColorToolbarAndButtons();
            // With restart left null the user is asked. A caller passing true or false skips the
            // dialog. Only turning transparency on can trigger a restart.
            if (transp && restart == null)
            {
                string mes = "パネル背景の透明切替で、" +
                             "影と境界の表示を最適化するために再起動します。\r\n\r\n" +
                             "（参考）キャンセルしても表示を除き動作に影響はありません。";
                restart = MsgBoxA.MBox(mes, MsgBoxA.MBBtns.OKCancel) == DialogResult.OK;
            }
            if (transp && (bool)restart)
                Restart();
        }

        // 透明にしたとき現在のデスクトップ画像と BackColor を一致させる
        void UpdateBackColorTransp()
        {
            void ShowWinError(string devInfo)
            {
                string mes = "デスクトップ画像の取得に失敗しました。" + "\r\n" +
                              Util.LastWin32Error() +
                              (Program.develop ? "\r\n\r\nDEV UpdateBackColorTransp(): " +
                                                 devInfo + " failed." : null);
                MsgBoxA.MBox(mes);
            }

            if (WindowState == FormWindowState.Minimized) return;

            // デスクトップ(設定)が切り替ったあとで呼ばれる場合がある
            //   そこでは、一つ前のデスクトップ(設定)が存在していることがある
            //   一つ前との差異がある場合、一つ前を表示して終了するイベントが発生し、そこで呼ばれる
            //   このとき、そのイベントを起こす原因になったデスクトップ(設定)も存在している
            //   このため、ここで一つ前を取得してはならない

            var ct = loDesktop != null && Program.CurrentDesktopIndex < loDesktop.Count ? loDesktop[Program.CurrentDesktopIndex].View : CurrentDesktopView();
            // A solid-colour view gives the colour directly, with no screen capture.
            if (ct is CColor colorv)
            {
                transpColor = Color.FromArgb(colorv.Argb);
            }
            else
            {
                IntPtr hwnd;
                // Otherwise the Progman desktop window is drawn into a bitmap the size of the
                // panel's screen. On any Win32 failure a message is shown and the old key is kept.
                if ((hwnd = NativeMethods.FindWindow("Progman", null)) == IntPtr.Zero)
                {
                    ShowWinError("FindWindow(Progman)");
                    return;
                }

                // Progman 領域のビットマップを取得
                var displayR = Screen.FromControl(this).Bounds;
                using (var bmpScreen = new Bitmap(displayR.Width, displayR.Height))
                {
                    using (var g = Graphics.FromImage(bmpScreen))
                    {
                        IntPtr hdc = g.GetHdc();
                        bool result = NativeMethods.PrintWindow(hwnd, hdc, 0);
                        g.ReleaseHdc(hdc);
                        if (!result)
                        {
                            ShowWinError("PrintWindow()");
                            return;
                        }
                    }

                    // デスクトップからディスプレイが存在している部分を取り出す
                    Rectangle r = WindowState == FormWindowState.Minimized ? RestoreBounds : Bounds; // 右下最小化あり
                    using (Bitmap bmp = new Bitmap(r.Width, r.Height))
                    {
                        using (Graphics g = Graphics.FromImage(bmp))
                        {
                            // The panel's bounds are converted to coordinates within that screen's
                            // bitmap. For example, a screen at (1920,0) and a panel at (2000,100)
                            // give a source origin of (80,100).
                            Rectangle srcR = new Rectangle(r.Left - displayR.Left, r.Top - displayR.Top,
                                                           r.Width, r.Height);
                            Rectangle dstR = new Rectangle(0, 0, r.Width, r.Height);
                            g.DrawImage(bmpScreen, dstR, srcR, GraphicsUnit.Pixel);
                            // Util.oGetBackColor picks the colour used as the key from the part of
                            // the desktop behind the panel.
                            transpColor = Util.oGetBackColor(bmp);
                        }
                    }
                }
            }

            // これを参照しているハンドラで参照前に transpColor は更新されている
            TransparencyKey = transpColor;
            BackColor = transpColor;
        }

        void DesktopPanelLocationChanged(object sender, EventArgs e)
        {
            // Moves caused by SetVisibleToolbar are skipped through ignoreLocChange. That shift
            // does not uncover a new part of the desktop that would need a new colour.
            if (oSave.Transparent && !ignoreLocChange)
                RequestUpdateBackColorTransp(false);
        }

        /// <summary>
        /// Debounces recomputing the colour. Each call restarts the timer and overwrites
        /// viewChangedReq, so the last request's flag is the one the Tick sees.
        /// </summary>
        void RequestUpdateBackColorTransp(bool viewChanged)
        {
            tmTransparent.Stop();
            viewChangedReq = viewChanged;
            tmTransparent.Start();
        }

        void SetVisibleToolbar(bool vis)
        {
            bool changed = vis != showTbar;
            // Does nothing when the state is unchanged or the form is minimized. The toolbar panel
            // itself is toggled only in the Mouse, Active and MouseOrActive modes.
            if (vis == showTbar || WindowState == FormWindowState.Minimized)
                return;
            showTbar = vis;
            EShowTbar et = oSave.ShowToolbar;
            if (et == EShowTbar.Mouse || et == EShowTbar.Active || et == EShowTbar.MouseOrActive)
            {
                pnToolbar.Visible = vis;
                if (changed)
                {
                    SuspendLayout();
                    int dt = vis ? pnToolbar.Height : -pnToolbar.Height;
                    // Visible buttons move down or up by the toolbar height. The loop stops at the
                    // first hidden button, so visible buttons are expected to come first in
                    // loDtButton.
                    for (int i = oSave.ShowButton && loDtButton != null ? loDtButton.Count : 0, cnt = 0; cnt < i; cnt++)
                    {
                        ButtonA bt = loDtButton[cnt].Button;
                        if (!bt.Visible)
                            break;
                        bt.Top += dt;
                    }
                    ignoreLocChange = true;
                    // The form grows or shrinks upward by the same height, so the buttons keep
                    // their place on screen. For example, showing a 30 px toolbar sets Top −30 and
                    // client height +30.
                    Top -= dt;
                    ignoreLocChange = false;
                    ClientSize = new Size(ClientSize.Width, ClientSize.Height + dt);
                    ResumeLayout();
                }
            }
        }
        void tmTransparentTick(object sender, EventArgs e)
        {
            tmTransparent.Stop();
            if (oSave.Transparent)
            {
                // With a view change the update is attempted even when minimized, though
                // UpdateBackColorTransp returns early in that state.
                if (viewChangedReq || WindowState != FormWindowState.Minimized)
                {
                    UpdateBackColorTransp();
                    // Toolbar and button colours are re-derived only while the form is not
                    // activated.
                    if (!activated)
                        SetColorToolbarAndButtons();
                }
            }
        }
        // アクティブ -> 非アクティブ: すぐに非表示
        // 右クリック(表示)による非アクティブのときに、すぐに閉じる操作をした場合の不具合を避ける
        void tmActiveTick(object sender, EventArgs e)
        {
            // Applies the show or hide state last requested through RequestShowToolbar once the
            // delay ends.
            tmToolbar.Stop();
            SetVisibleToolbar(requestShow);
        }
        /// <summary>
        /// Showing happens at once and cancels any pending hide. Hiding is delayed through
        /// tmToolbar, so a quick re-show in between cancels it.
        /// </summary>
        void RequestShowToolbar(bool show)
        {
            tmToolbar.Stop();
            requestShow = show;
            if (show)
            {
                SetVisibleToolbar(show);
                return;
            }
            tmToolbar.Start();
        }

        private void tsmiShowToolbarDropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            ToolStripItem tsi = e.ClickedItem;
            // An unmatched item maps to None, which is applied without the button check.
            EShowTbar sh = tsi == tsmiShowTbarHide ? EShowTbar.Hide : tsi == tsmiShowTbarMouse ? EShowTbar.Mouse : 
                           tsi == tsmiShowTbarActive ? EShowTbar.Active : tsi == tsmiShowTbarMorA ? EShowTbar.MouseOrActive : EShowTbar.None;
            // Every mode other than None needs the desktop switch buttons shown. Otherwise an
            // error explains why the choice is refused and the setting stays as it was.
            if (sh == EShowTbar.None || oSave.ShowButton)
                SetShowToolbar(sh);
            else
            {
                string mes = "現在、デスクトップ(設定)切替ボタンが非表示に設定されています。" +
                             "このため「" + tsi.Text + "」に設定できません。";
                ShowErToolbarDtBt(mes);
            }
        }
    }
}
