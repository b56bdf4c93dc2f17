/*
 * Builds the pbIcon tooltip text and context-menu items for key commands, hotkeys and mouse
 * operations, and handles clicks in the key-command drop-down. Settings in oSave.KeyCommand drive
 * both SetMenuKeyCommand, which sets menu check and enabled states, and SetTipKeyCmd, which
 * rebuilds the tooltip. The click handler changes those settings and then calls one or both
 * refreshers so the menu and tooltip match the new state. SetMenuTtKeyCmd moves tsmiKeyCmd between
 * tsmiAdjust's drop-down and the tooltip's own context menu, depending on which control owns the
 * tooltip. GetStateKeyCmd classifies the current on/off pattern and saves a user-made mixed
 * pattern so the all/none/default cycle can return to it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Library;

using static Library.Util;

namespace PlainDesktop
{
    internal partial class DesktopPanel : Form
    {
        /// <summary>
        /// Gathers up to three titled sections (key commands, hotkeys, mouse operations), picks a
        /// tooltip layout from how many there are, and refreshes the tooltip in place if it is
        /// already showing for pbIcon.
        /// </summary>
        internal void SetTipKeyCmd()
        {
            List<Tuple<string, string>> ls = new List<Tuple<string, string>>();
            // Only null is skipped, so an empty string still adds a section with an empty body.
            void lsAddItemIf(string ttle, string list) { if (list != null) ls.Add(new Tuple<string, string>(ttle, list)); }
            var kList = TipKeyCmdList();
            string Title = "キー操作";
            if (kList != null)
            {
                if (!oSave.KeyCommand.Enabled) Title += csDisabled;
                if (oSave.KeyCmdAll) Title += csAll;
                // The modifier legend goes on the first section only; the hotkey title gets it
                // instead when there is no key-command list.
                lsAddItemIf(Title + "（+ 前の S,C,A は Shift,Cntrl,Alt）", kList);
            }
            bool isEditing;
            var st = Stay.stay;
            if (st != null)
            {
                var HotKeyOpenKeys = "";
                var MouseOpenKeys = "";
                bool hkOff = false, mouseOff = false;

                // While the hotkey/mouse editor is visible, the lists are not fetched, so both
                // sections are still added with empty bodies and the csKeyMouse title marker.
                isEditing = FmHotKeyMouse.This?.Visible == true;
                if (!isEditing) st.GetHotKeyMouseList(oSave.WithOffHkMsList, out HotKeyOpenKeys, out hkOff, out MouseOpenKeys, out mouseOff);
                lsAddItemIf(
                    $"ホットキー{(isEditing ? csKeyMouse : hkOff ? csDisabled : null)}" + (kList == null ? "（+ 前の S,C,A は Shift,Cntrl,Alt）" : null),
                    HotKeyOpenKeys);
                lsAddItemIf(
                    $"マウス操作{(isEditing ? csKeyMouse : mouseOff ? csDisabled : null)}",
                    MouseOpenKeys);
            }
            string Text = null;
            Title = null;
            // With no sections, a fixed 'nothing set' message is shown. With one section, it uses
            // a normal title and body. With two or three, Title stays null and every section goes
            // into Text.
            switch (ls.Count)
            {
                case 0:
                    Title = "キー操作、ホットキー、マウス操作";
                    Text = "何れも設定なし。";
                    break;
                case 1:
                    Title = ls[0].Item1;
                    Text = ls[0].Item2;
                    break;
                default:
                    var sb = Screen.FromControl(DtPanel).Bounds;
                    bool IsLololseup = sb.Width > sb.Height;
                    // Sections are joined with NUL markers that TipA reads. A portrait screen
                    // (Height >= Width) gets one extra NUL after the leading one. A third section
                    // follows the second after a blank line.
                    Text = $"\0{(IsLololseup ? null : $"{'\0'}")}{string.Format("{0}\r\n{1}{2}", ls[0].Item1, ls[0].Item2, '\0')}{ls[1].Item1}\r\n{ls[1].Item2}{(ls.Count == 2 ? null : "\r\n\r\n" + ls[2].Item1 + "\r\n" + ls[2].Item2)}";
                    break;
            }
            ToolTipIcon Icon = Title != null || Text != null ? ToolTipIcon.Info : ToolTipIcon.None;
            TipA.SetTooltip(pbIcon, Title, Text, Icon);
            // SetTooltip alone does not redraw a tooltip that is already open, so a visible one is
            // updated and moved back inside its screen area.
            if (TipA.Visible && TipA.oOwner == pbIcon)
            {
                TipA.UpdateView(Title, Text, Icon);
                // A TopMost tooltip may cover the taskbar, so it is kept within the full screen
                // bounds rather than the working area.
                var wa = (TipA.TopMost ? Screen.FromControl(TipA).Bounds : Screen.FromControl(TipA).WorkingArea);
                if (bAdjustLocation(TipA.Bounds, wa, out Point newLo)) TipA.Location = newLo;
            }
        }
        /// <summary>
        /// Returns the saKeyCmd names of available commands, one per line, listing all of them when
        /// KeyCmdAll is set and only enabled ones otherwise; returns null if none match.
        /// </summary>
        string TipKeyCmdList()
        {
            string kList = null;
            for (int i = 0; i < KeyCmdLength; i++)
            {
                if (IsKeyCmdFeature((EKeyCmd)i))
                {
                    if (oSave.KeyCmdAll || oSave.KeyCommand.Items[i].Enabled)
                        kList += kList == null ? saKeyCmd[i] : "\r\n" + saKeyCmd[i];
                }
            }
            return kList;
        }
        /// <summary>
        /// The disabled/all suffixes are added only when there is a list; with none, only 'not set'
        /// is shown.
        /// </summary>
        void ShowKeyCmdList(Point? loc)
        {
            string Title = "キー操作";
            var msg = TipKeyCmdList();
            if (msg == null)
                msg = "設定なし";
            else
            {
                if (!oSave.KeyCommand.Enabled) Title += csDisabled;
                if (oSave.KeyCmdAll) Title += csAll;
            }
            TipA.Show(this, Title, msg, ToolTipIcon.Info, loc);
        }

        /// <summary>
        /// Called when the tooltip owner may have changed; keeps tsmiKeyCmd in exactly one menu at
        /// a time.
        /// </summary>
        internal void SetMenuTtKeyCmd()
        {
            bool IsShow = TipA.oOwner == pbIcon;
            var cms = TipA.ContextMenuStrip;
            bool IsShowKeyCmd = cms.Items.Count > 1 && cms.Items[1] == tsmiKeyCmd;
            if (IsShow)
            {
                TipA.bDisableShowNew = true;
                if (!IsShowKeyCmd)
                {
                    // tsmiKeyCmd must leave tsmiAdjust's drop-down before it is inserted at index
                    // 1, and the else branch reverses both steps.
                    tsmiAdjust.DropDownItems.RemoveAt(tsmiKeyCmdIndex);
                    cms.Items.Insert(1, tsmiKeyCmd);
                    if (!Program.develop && !Program.oSave.Adjust) { tsmiKeyCmdEnable.Visible = false; tss20.Visible = false; }
                }

                // These items are created only once. After the insert the count is at least 2, and
                // adding five items brings it to at least 7, so later calls skip this block.
                if (cms.Items.Count < 4)
                {
                    Tss0 = new ToolStripSeparator();
                    bool hasKey = Program.oSave.MenuAccessKey != 0;
                    TsmiHotKeyMouse = new ToolStripMenuItem($"ホットキー・マウス設定 …{(hasKey ? " (&J)" : null)}");
                    TsmiWithOffHkMs = new ToolStripMenuItem($"オフの項目もリスト表示{(hasKey ? " (&F)" : null)}");
                    tsmiHotKey = new ToolStripMenuItem($"ホットキーを有効にする{(hasKey ? " (&H)" : null)}");
                    tsmiMouse = new ToolStripMenuItem($"マウス操作を有効にする{(hasKey ? " (&M)" : null)}");
                    cms.Items.AddRange(new ToolStripItem[] { Tss0, TsmiHotKeyMouse, TsmiWithOffHkMs, tsmiHotKey, tsmiMouse });
                }
                TsmiHotKeyMouse.CheckState = Program.cmdBusy[(int)ECmd.HotkeyMouse] ? CheckState.Checked : CheckState.Unchecked;
                var oTray = Stay.oSave;
                tsmiHotKey.Checked = oTray != null && !oTray.DisableHotKey;
                tsmiMouse.Checked = oTray != null && !oTray.DisableMouse;
                TsmiWithOffHkMs.Checked = oSave.WithOffHkMsList;
                bool isEditing = FmHotKeyMouse.This?.Visible == true;
                TsmiHotKeyMouse.Enabled = oTray != null;
                // The show-off-items option is enabled only if there are registered hotkeys or
                // mouse entries.
                TsmiWithOffHkMs.Enabled = oTray != null && ((oTray.loHotKey != null && oTray.loHotKey.Count > 0) || (oTray.loMouse != null && oTray.loMouse.Count > 0));
                tsmiHotKey.Enabled = !isEditing && Stay.HotKeyCount() > 0;
                tsmiMouse.Enabled = !isEditing && Stay.MouseCount() > 0;
            }
            else if (IsShowKeyCmd)
            {
                cms.Items.RemoveAt(1);
                tsmiAdjust.DropDownItems.Insert(tsmiKeyCmdIndex, tsmiKeyCmd);
                tsmiKeyCmdEnable.Visible = true;
                tss20.Visible = true;
            }
            // The hotkey and mouse toggles are null until the tooltip menu is first built, and
            // they are hidden when the tooltip is not on pbIcon.
            if (tsmiHotKey != null)
            {
                tsmiHotKey.Visible = IsShow;
                tsmiMouse.Visible = IsShow;
            }
        }
        void SetMenuKeyCommand()
        {
            var dIC = tsmiKeyCmd.DropDownItems;
            // On the first call, the per-command items are created and then added to the drop-down
            // once at the end; later calls only update their text and state.
            bool IsInitialize = tsmiKeyCmds == null;
            if (IsInitialize) tsmiKeyCmds = new ToolStripMenuItem[KeyCmdLength];
            bool e = oSave.KeyCommand.Enabled;
            tsmiKeyCmd.Checked = e;
            tsmiKeyCmdEnable.Checked = e;
            tsmiKeyCmdAll.Enabled = e;
            // Tri-state: ToolTip is checked, None is unchecked, and any other mode is
            // indeterminate.
            tsmiKeyCmdNoKey.CheckState = oSave.KeyCommand.ShowNoKeyCmd == EShowNoKeyCmd.ToolTip ? CheckState.Checked : oSave.KeyCommand.ShowNoKeyCmd == EShowNoKeyCmd.None ? CheckState.Unchecked : CheckState.Indeterminate;
            tsmiKeyCmdEdit.Enabled = e;
            for (int i = 0; i < KeyCmdLength; i++)
            {
                var title = saKeyCmd[i];
                if (Program.oSave.MenuAccessKey == EAccessKey.Full)
                    title += Ack(i, "1234567890BCDFGHIJKLMOPQRSTUVWXYZ");
                ToolStripMenuItem tsmi;
                if (IsInitialize)
                {
                    tsmi = new ToolStripMenuItem() { Text = title, Tag = i };
                    tsmiKeyCmds[i] = tsmi;
                }
                else
                {
                    tsmi = tsmiKeyCmds[i];
                    tsmi.Text = title;
                }
                tsmi.Checked = oSave.KeyCommand.Items[i].Enabled;
                tsmi.Enabled = e;
                tsmi.Visible = IsKeyCmdFeature((EKeyCmd)i);
            }
            GetStateKeyCmd(out bool enabled, out bool both, out bool def);
            // The ● marks which step of the all/none/default/mixed cycle the current pattern
            // matches.
            tsmiKeyCmdAll.Text = "全設定/全非設定/" + (def ? "●" : null) + "既定/" + (!def & both ? "●" : null) + "混在 (&A)";
            if (IsInitialize)
                dIC.AddRange(tsmiKeyCmds);
        }
        void KeyCmdDropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            var m = e.ClickedItem as ToolStripMenuItem;
            if (m == null) return;
            Keys mKeys = ModifierKeys;
            // Keeps the drop-down open so several items can be toggled in a row; the edit branch
            // turns this off because it closes the menus.
            MenuKeepOpen = true;
            var kc = oSave.KeyCommand.Items;   // キー操作設定保持した構造体
            if (m == tsmiKeyCmdEnable)
            {
                oSave.KeyCommand.Enabled = !oSave.KeyCommand.Enabled;    /* キー操作を有効にする */
                SetMenuKeyCommand(); SetTipKeyCmd();
            }
            else if (m == tsmiKeyCmdAll)
            {
                GetStateKeyCmd(out bool enabled, out bool both, out bool def);
                for (int i = 0; i < KeyCmdLength; i++)
                    kc[i].Enabled = def ? keyCmdSave[i] : both || (!enabled && keyCmdDefault[i]);
                SetMenuKeyCommand();
                SetTipKeyCmd();
                return;
            }
            else if (m == tsmiKeyCmdNoKey)
            {
                // Shift+click selects ShowImmediately; otherwise the zero value moves to ToolTip
                // and any other value moves to None.
                oSave.KeyCommand.ShowNoKeyCmd = (mKeys == Keys.Shift) ? EShowNoKeyCmd.ShowImmediately : oSave.KeyCommand.ShowNoKeyCmd == 0 ? EShowNoKeyCmd.ToolTip : EShowNoKeyCmd.None;
                SetMenuKeyCommand();
                return;
            }
            else if (m == tsmiKeyCmdEdit)
            {
                MenuKeepOpen = false;
                cmsPanel.Close(); TipA.ContextMenuStrip.Close();
                // The edit item stays disabled while the editor is open and is re-enabled at once
                // if Edit returns false. Shift+click passes IsSetDefault.
                tsmiKeyCmdEdit.Enabled = false;
                bool IsSetDefault = (ModifierKeys == Keys.Shift);
                if (!DesktopPanel.CKeyCommand.Edit(false, IsSetDefault)) tsmiKeyCmdEdit.Enabled = true;
            }
            else
            {
                int Index = (int)m.Tag;
                var CKc = kc[Index];
                CKc.Enabled = !CKc.Enabled; /* キー操作からひとつ選んで ON/OFF */
                // Turning NotSkipTaskbar off also clears KeyCmdAll.
                if (Index == (int)EKeyCmd.NotSkipTaskbar)
                    if (!CKc.Enabled)
                        oSave.KeyCmdAll = false;
                SetMenuKeyCommand(); SetTipKeyCmd();
            }
        }
        /// <summary>
        /// enabled means at least one counted command is on; both means some are on and some are
        /// off; def means a mixed pattern equals keyCmdDefault exactly.
        /// </summary>
        void GetStateKeyCmd(out bool enabled, out bool both, out bool def)
        {
            var kc = oSave.KeyCommand.Items;   // キー操作設定保持した構造体
            bool off = false;
            enabled = false;
            bool IsSSd = Program.OsVersion < 100;
            for (int i = 0; i < KeyCmdLength; i++)
            {
                // When OsVersion is below 100, only commands whose menu item is enabled are
                // counted, so tsmiKeyCmds must already exist.
                if (!IsSSd || tsmiKeyCmds[i].Enabled)
                {
                    bool ena = kc[i].Enabled;
                    enabled |= ena;
                    off |= !ena;
                    // The scan can stop once both an on and an off command have been seen.
                    if (enabled && off) break;
                }
            }
            both = enabled && off;
            def = false;
            if (both)
            {
                int i;
                // The default comparison checks every command, including ones the scan above
                // skipped.
                for (i = 0; i < KeyCmdLength && kc[i].Enabled == keyCmdDefault[i]; i++)
                { }
                def = (i == KeyCmdLength);
                // A mixed pattern that is not the default is saved here, so the cycle can return
                // to it after passing through all, none and default.
                if (!def)
                {
                    for (i = 0; i < KeyCmdLength; i++)
                        keyCmdSave[i] = kc[i].Enabled;
                }
            }
        }
    }
}
