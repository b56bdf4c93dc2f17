/*
 * Shows a context menu for one target window, either the window under the mouse or the foreground
 * window. From the menu the user can move that window to another virtual desktop or a new one, or
 * toggle pinning of the window or its app on all desktops. SwDtWinApp resolves the target and
 * stores its handle, pin states, process and title in static fields. It builds the menu once,
 * refreshes the per-desktop items on every call and shows the menu. The click handlers read those
 * fields, so they depend on SwDtWinApp having run for the menu now open. A handler that sets
 * keepMenu makes the Closing handler cancel the close, so the menu stays open.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Library;
using static Library.NativeMethods;
using static Library.Util;

namespace PlainDesktop {
    class CSwDtWinApp {
        internal static ContextMenuStrip cms = null;

        static ToolStripMenuItem tsmiHeader, tsmiNewDesktop,
                                 tsmiPinWin, tsmiPinApp, tsmiSettings;
        static ToolStripSeparator tssSettings;
        static ToolStripMenuItem tsmiAutoStgs, tsmiSwDtShift,
                                 tsmiActiveWin, tsmiAccessKey, tsmiHdrProc, tsmiHelp;
        /// <summary>
        /// Index of the first desktop item; index 0 is the header.
        /// </summary>
        const int SwDtWinAppDtSt = 1;
        /// <summary>
        /// Count of fixed items, taken before any desktop item is inserted, so the number of
        /// desktop items is Items.Count minus this value.
        /// </summary>
        static int SwDtWinAppDtCn;
        /// <summary>
        /// Receives the window title, which GetWindowText caps at 42 characters including the
        /// terminator.
        /// </summary>
        static StringBuilder strBuilder = new StringBuilder(42);
        static IntPtr hWnd;
        static uint procId;
        static string procName;
        /// <summary>
        /// objText is the shortened window title, and hdrTitle is that title or the process label
        /// when the title is empty. hdrProc caches the process label built by HdrProc.
        /// </summary>
        static string objText, hdrTitle, hdrProc;
        /// <summary>
        /// hdrSwitched flips the header between title and process label. pinWin is the window's pin
        /// state read when the menu opened.
        /// </summary>
        static bool hdrSwitched, pinWin;
        /// <summary>
        /// Null when the app pin state is unavailable; the pin-app item is then disabled.
        /// </summary>
        static bool? pinApp;
        /// <summary>
        /// Set by a click handler to keep the menu open through the next Closing event.
        /// </summary>
        static bool keepMenu;
        static Point cmsPosition;
        const int ciTextMax = 40;
        /// <summary>
        /// Builds a checkable settings entry with an optional tooltip.
        /// </summary>
        internal static ToolStripMenuItem gk(String s, bool c = false, String tip = null)
            => new ToolStripMenuItem { Text = s, Checked = c, ToolTipText = tip };
        /// <summary>
        /// Message prefix for pin-window errors, worded as "set" or "remove" from the pin state
        /// recorded before the click.
        /// </summary>
        internal static string gl() => hdrTitle + "\r\n全デスクトップへの表示" + (pinWin ? "解除" : "設定");

        /// <summary>
        /// Returns false with msg set on failure and true once the menu is shown; setFg forces the
        /// menu to the foreground.
        /// </summary>
        internal static bool SwDtWinApp(bool mouse, bool setFg, out String msg) {
            msg = null;
            if (mouse) {
                hWnd = Program.GetWindowAtLoc(Cursor.Position);
                if (hWnd == IntPtr.Zero) { msg = "マウス位置にウインドウがありません。"; return false; }
            } else {
                hWnd = GetForegroundWindow();
                if (hWnd == IntPtr.Zero || hWnd == GetDesktopWindow() || hWnd == CDt.Desktop) {
                    msg = "アクティブなウインドウがありません。"; return false;
                }
            }
            if (Program.DtPanel != null && hWnd == Program.DtPanel.Handle) { msg = "パネルを操作してはいけません。"; return false; }
            // When AskIfOwner declines, the result is true if it left no message, otherwise false
            // with that message. A non-zero hWnd1 replaces the target.
            if (!Program.AskIfOwner(hWnd, out IntPtr hWnd1, out msg)) return msg == null;
            if (hWnd1 != IntPtr.Zero) hWnd = hWnd1;

            string er;
            pinWin = IsPinWin(out er);
            if (er != null) { msg = er; return false; }
            pinApp = Program.IsPinApp(hWnd, out procId, out procName, out er);
            if (er != null) { msg = er; return false; }

            _ = GetWindowText(hWnd, strBuilder, 42);
            // Titles longer than 40 width units are cut and end with an ellipsis.
            objText = strBuilder.ToString().LimitWidth(ciTextMax, "…");
            // Clears the cached label so HdrProc rebuilds it from this target's procName, procId
            // and handle.
            hdrProc = null;
            hdrTitle = String.IsNullOrEmpty(objText) ? HdrProc() : objText;
            // The label is kept only when the process-label setting is on; otherwise HdrProc
            // rebuilds it on demand.
            hdrProc = Program.oSave.SwDtWinAppProc ? HdrProc() : null;
            hdrSwitched = false;

            if (cms == null) {
                cms = new ContextMenuStrip();
                cms.SuspendLayout();
                tsmiHeader = new ToolStripMenuItem();
                tsmiNewDesktop = new ToolStripMenuItem {
                    Text = "新しいデスクトップ (&N)", Tag = -1,
                    ToolTipText = "デスクトップを作成して\r\nそこに表示します。"
                };
                tsmiPinWin = new ToolStripMenuItem("ウインドウを全デスクトップに表示 (&W)");
                tsmiPinApp = new ToolStripMenuItem("アプリを全デスクトップに表示 (&P)");
                tsmiAutoStgs = new ToolStripMenuItem("自動を設定する … (&U)");
                tssSettings = new ToolStripSeparator();
                tsmiSettings = new ToolStripMenuItem("設定とヘルプ (&S)");
                cms.Items.AddRange(new ToolStripItem[] {
                    tsmiHeader, tsmiNewDesktop, new ToolStripSeparator(), tsmiPinWin, tsmiPinApp,
                    tsmiAutoStgs, tssSettings, tsmiSettings });
                // Equals 8 here: header, new desktop, separator, pin window, pin app, auto
                // settings, separator and settings.
                SwDtWinAppDtCn = cms.Items.Count;
                cms.ItemClicked += CmsItemClicked;
                // When keepMenu is set, the close is cancelled and the flag cleared. The menu is
                // made foreground, and a background delegate polls every 500 ms until the menu
                // loses the foreground, then closes it through Invoke on the UI thread.
                cms.Closing += (s, e) => {
                    e.Cancel = keepMenu;
                    if (keepMenu) {
                        keepMenu = false;
                        IntPtr h = cms.Handle;
                        SetForegroundWindow(h);
                        new Action(() => {
                            while (GetForegroundWindow() == h) Thread.Sleep(500);
                            cms.Invoke(new Action(() => cms.Close()));
                        }).BeginInvoke(null, null);
                    }
                };

                tsmiSwDtShift = gk("Shift 時の動作を逆にする (&S)", Program.oSave.SwDtWinAppShift,
                                   "設定時は、現在デスクトップを示す\r\n☑ を ▣ で表示。");
                tsmiActiveWin = gk("デスクトップ切替後アクティブ (&A)", Program.oSave.SwDtWinAppActive,
                                   "対象ウインドウをアクティブにして\r\nキーを受け付けるようにします。");
                tsmiAccessKey = gk("アクセスキー切替 (&K)", Program.oSave.SwDtWinAppAlpha,
                                   "デスクトップ選択用のアクセスキーを\r\nアルファベットにして Shift キーと共に\r\n使用できるようにします。");
                tsmiHdrProc = gk("識別をプロセス名にする (&P)", Program.oSave.SwDtWinAppProc,
                                   "対象ウインドウ識別をプロセス名等に\r\nします。識別の選択でも切り替わりる。");
                tsmiHelp = gk("");
                tsmiSettings.DropDownItems.AddRange(new ToolStripItem[] {
                    tsmiSwDtShift, tsmiActiveWin, tsmiAccessKey, tsmiHdrProc,
                    new ToolStripSeparator(), tsmiHelp });
                tsmiSettings.DropDownItemClicked += TsmiSettingsDropDownItemClicked;
                cms.ResumeLayout(false);
                Program.loMenuAddAndSet(cms);
            }
            tsmiHeader.BackColor = Color.LightGray;
            SetTsmiHeaderText();
            // When the target is the desktop panel itself, moving and pinning are disabled and
            // pin-app is shown checked.
            bool pa = DesktopPanel.DtPanel != null && DesktopPanel.DtPanel.Handle == hWnd;
            tsmiNewDesktop.Enabled = !pa;
            tsmiPinApp.Enabled = pinApp.HasValue && !pa;
            // The && keeps pinApp.Value from being read when pinApp is null.
            tsmiPinApp.Checked = (tsmiPinApp.Enabled && pinApp.Value) | pa;
            tsmiPinWin.Checked = pinWin;
            tsmiPinWin.Enabled = !pa;
            // Desktop items must exist before cms.Width and cms.Height are used to center the menu
            // below.
            UpdateCmsDtItems();
            if (mouse) {
                cmsPosition = Cursor.Position;
            } else {
                // Centers the menu over the window's visible frame. For example, Left 100, Width
                // 800 and a menu width of 200 give x = 100 + (800 - 200) / 2 = 400.
                int hr = DwmGetWindowAttribute(hWnd, DWMWA.EXTENDED_FRAME_BOUNDS, out RECT rc, RECT.SizeOf);
                if (hr != 0) {
                    msg = "対象ウインドウの位置・サイズを取得できません。\r\n" + Marshal.GetExceptionForHR(hr).Message;
                    return false;
                }
                cmsPosition = new Point(rc.Left + (rc.Width - cms.Width) / 2, rc.Top + (rc.Height - cms.Height) / 2);
            }
            // The target handle travels in Tag to the auto-desktop settings click.
            tsmiAutoStgs.Tag = hWnd;
            tsmiAutoStgs.Enabled = Program.AutoDt == null || !Program.AutoDt.Visible;
            tsmiAutoStgs.ToolTipText = tsmiAutoStgs.Enabled ? "Shift+ では追加せずに表示。"
                                                            : "「" + Program.AutoDt.Text + "」は既に表示中。";
            cms.Show(cmsPosition);
            if (setFg) SetForegroundWindow(cms.Handle);
            return true;
        }
        /// <summary>
        /// Inserts a menu item for each desktop it lacks, updates the existing ones and hides
        /// surplus ones; items are never removed.
        /// </summary>
        static void UpdateCmsDtItems() {
            bool pa = DesktopPanel.DtPanel != null && DesktopPanel.DtPanel.Handle == hWnd;
            int dtC = Program.DesktopCount;
            int dtI = Program.CurrentDesktopIndex;
            for (int i = 0; i < dtC; i += 1) {
                bool cu = i == dtI;
                // Numeric keys run 1 to 9 and then 0. The tenth desktop (i = 9) gets "(&0)", and
                // an eleventh gets "(&1)" again.
                String ak = Program.oSave.SwDtWinAppAlpha ? Ack(i, "ABCDEFGHJKLMQRTUVXYZ")
                                                      : String.Format(" (&{0})", (i + 1) % 10);
                String name = Program.DtNameDisp(i) + ak;
                int j = SwDtWinAppDtSt + i;
                ToolStripMenuItem m;
                // The current desktop is shown as Indeterminate instead of Checked when the Shift
                // behavior is reversed, matching the settings tooltip.
                CheckState chk = cu ? (Program.oSave.SwDtWinAppShift ? CheckState.Indeterminate : CheckState.Checked)
                                    : CheckState.Unchecked;
                // Desktop items currently in the menu are those counted by Items.Count -
                // SwDtWinAppDtCn; missing ones are inserted in order after the header.
                if (i >= cms.Items.Count - SwDtWinAppDtCn) {
                    m = new ToolStripMenuItem { Text = name, CheckState = chk,
                                                Enabled = !cu && !pa, Tag = i };
                    cms.Items.Insert(SwDtWinAppDtSt + i, m);
                } else {
                    m = (ToolStripMenuItem)cms.Items[j];
                    m.Text = name;
                    m.CheckState = chk;
                    m.Enabled = !cu && !pa;
                    m.Visible = true;
                }
            }
            // Desktop items occupy indices 1 to Count - SwDtWinAppDtCn. With 13 items (5 desktop
            // items) and 3 desktops, indices 4 and 5 are hidden.
            for (int j = SwDtWinAppDtSt + dtC; j <= cms.Items.Count - SwDtWinAppDtCn; j += 1) {
                cms.Items[j].Visible = false;
            }
        }
        /// <summary>
        /// Reads the target's current pin state and prefixes any error with the header title.
        /// </summary>
        static bool IsPinWin(out string er) {
            bool r = VirtualDesktop.VirtualDtManager.IsPinnedWindow(hWnd, out er);
            if (er != null) er = hdrTitle + "\r\n現在全デスクトップへのウインドウ表示が設定されているかどうかを取得できません。\r\n" + er;
            return r;
        }
        /// <summary>
        /// Same as IsPinWin for the app, prefixing errors with the process name.
        /// </summary>
        static bool IsPinAp(out string er) {
            bool r = VirtualDesktop.VirtualDtManager.IsPinApp(hWnd, out er);
            if (er != null) er = procName + "\r\n現在全デスクトップへのアプリ表示が設定されているかどうかを取得できません。（設定できないアプリの可能性があります）\r\n" + er;
            return r;
        }

        /// <summary>
        /// Collects a failure in er with rt false and shows it once at the end.
        /// </summary>
        static void CmsItemClicked(object sender, ToolStripItemClickedEventArgs e) {
            Keys mod = Control.ModifierKeys;
            var it = e.ClickedItem;
            bool rt = true;
            String er = null;
            // A plain header click toggles between title and process label, but only when the
            // window has a title. Shift+click restores the hidden settings entry instead.
            if (it == tsmiHeader) {
                if (mod.HasFlag(Keys.Shift)) {
                    tssSettings.Visible = tsmiSettings.Visible = true;
                    tsmiHeader.ToolTipText = null;
                } else if (!String.IsNullOrEmpty(objText)) {
                    hdrSwitched = !hdrSwitched;
                    SetTsmiHeaderText();
                }
                keepMenu = true;
            } else if ((it.Tag is int k1)) {
                // 最後の 1 も （k1 == -1） がある
                bool newDt = k1 == -1;

                // Desktop items carry their index in Tag, and the new-desktop item carries -1.
                // With the setting off, a plain click follows the window to the chosen desktop and
                // Shift+click only moves the window; the setting swaps the two.
                if (Program.oSave.SwDtWinAppShift ^ mod.HasFlag(Keys.Shift)) {
                    try {
                        if (newDt) {
                            int dtCn = Program.DesktopCount;
                            Program.VDManagerInternal.CreateDesktopTh(false);

                            // Creation counts as successful only if the count grew by exactly one;
                            // the new desktop is taken to be the last index.
                            int tmp = VirtualDesktop.VirtualDtManager.GetCount();
                            if (tmp != dtCn + 1) { er = "新しいデスクトップの作成に失敗しました。"; rt = false; }
                            else k1 = tmp - 1;
                        }
                        if (rt) VirtualDesktop.VirtualDtManager.MoveViewToDesktop(hWnd, k1);
                    } catch (Exception ex) { er = hdrTitle + "ウィンドウのデスクトップ"
                            + (newDt ? null : "「" + Program.DtNameDisp(k1) + "」")
                            + "への表示移動に失敗しました。\r\n" + ex.Message; rt = false; }
                } else {
                    // do/while(false) lets each failing step break out past the remaining steps.
                    // The window is pinned so it stays visible across the switch, then unpinned on
                    // the target desktop. A window already pinned skips the pin step but is still
                    // unpinned at the end.
                    try {
                        do {
                            if (!pinWin) {
                                rt = VirtualDesktop.VirtualDtManager.PinWindow(true, hWnd, out er);
                                if (!rt) { er = hdrTitle + "\r\n全デスクトップへの表示設定に失敗しました。\r\n" + er; break; }
                                bool pinWin1 = IsPinWin(out er);
                                if (!(rt = er == null)) break;
                                if (!(rt = pinWin1)) { er = hdrTitle + "\r\n全デスクトップへの表示設定が拒否されました。"; break; }
                            }
                            if (newDt) {
                                int dtCn = Program.DesktopCount;
                                Program.VDManagerInternal.CreateDesktopTh(false);

                                int tmp = VirtualDesktop.VirtualDtManager.GetCount();
                                if (!(rt = tmp == dtCn + 1)) { er = "新しいデスクトップの作成に失敗しました。"; break; }
                                k1 = tmp - 1;
                            }
                            rt = Program.VDManagerInternal.SwitchDesktopTh(VirtualDesktop.ESwitchDt.Number, k1);
                            if (!rt) { er = String.Format("デスクトップの切替に失敗しました。{0}: {1}", k1, Program.DtNameDisp(k1)); break; }
                            rt = VirtualDesktop.VirtualDtManager.PinWindow(false, hWnd, out er);
                            if (!rt) { er = hdrTitle + "\r\n全デスクトップへの表示解除に失敗しました。\r\n" + er; break; }
                            bool pinWin2 = IsPinWin(out er);
                            if (!(rt = er == null)) break;
                            if (!(rt = !pinWin2)) { er = hdrTitle + "\r\n全デスクトップへの表示解除が拒否されました。"; break; }

                            // Optional activation after the switch, checked by reading the
                            // foreground window again.
                            if (Program.oSave.SwDtWinAppActive && GetForegroundWindow() != hWnd) {
                                hWnd.ForegroundWin();
                                try {
                                    if (!(rt = GetForegroundWindow() == hWnd)) {
                                        er = "デスクトップ移動後のアクティブ化に失敗しました。"; break;
                                    }
                                } catch (Exception ex) { rt = false; er = "デスクトップ移動後のアクティブ化に失敗しました。\r\n" + ex.Message; }
                            }
                        } while (false);
                    } catch (Exception ex) { rt = false;
                             er = hdrTitle + "\r\n" + (newDt ? "デスクトップ作成、" : null) + "デスクトップ"
                                + (newDt ? null : "「" + Program.DtNameDisp(k1) + "」") + "への表示移動に失敗しました。\r\n" + ex.Message; }
                }
            } else if (it == tsmiPinWin) {
                try {
                    // Toggles the window pin state, then rereads it. A read error is reported as
                    // is, and a state that didn't change is reported as refused.
                    rt = VirtualDesktop.VirtualDtManager.PinWindow(!pinWin, hWnd, out er);
                    if (rt) {
                        bool b2 = IsPinWin(out er);
                        if ((rt = er == null) && !(rt = b2 == !pinWin)) { er = gl() + "が拒否されました。"; }
                    } else er = gl() + "に失敗しました。\r\n" + er;
                } catch (Exception ex) { rt = false; er = gl() + "に失敗しました。\r\n" + ex.Message; }
            } else if (it == tsmiPinApp) {
                // Safe to read because the item is enabled only when pinApp has a value.
                bool pd = pinApp.Value;
                string gm() => procName + "\r\nアプリの全デスクトップへの表示" + (pd ? "解除" : "設定");
                try {
                    rt = VirtualDesktop.VirtualDtManager.PinApp(!pd, hWnd, out er);
                    if (rt) {
                        bool b2 = IsPinAp(out er);
                        if ((rt = er == null) && !(rt = b2 == !pd)) { er = gm() + "が拒否されました。"; }
                    } else er = gm() + "に失敗しました。\r\n" + er;
                } catch (Exception ex) { rt = false; er = gm() + "に失敗しました。\r\n" + ex.Message; }
            } else if (it == tsmiAutoStgs) {
                // Shift alone opens the auto settings without the target window.
                AutoDesktop.Show(mod == Keys.Shift ? IntPtr.Zero : (IntPtr)it.Tag);
            } else if (it == tsmiSettings && mod.HasFlag(Keys.Shift)) {
                tssSettings.Visible = tsmiSettings.Visible = false;
                tsmiHeader.ToolTipText = "Shift+ で「" + tsmiSettings.Text.Replace("&", "") + "」を\r\n再表示します。";
                keepMenu = true;
            }
            if (!rt) MsgBoxA.MBox(er);
        }
        /// <summary>
        /// Each settings toggle saves the option, updates its check mark and keeps the menu open;
        /// Help does not keep it open.
        /// </summary>
        static void TsmiSettingsDropDownItemClicked(object sender, ToolStripItemClickedEventArgs e) {
            var itm = e.ClickedItem as ToolStripMenuItem;
            if (itm == tsmiSwDtShift) {
                Program.oSave.SwDtWinAppShift = !Program.oSave.SwDtWinAppShift;
                // Starts after the header; the first item not unchecked is the current desktop
                // entry, and it is redrawn with the new check style.
                for (int i = 1; i < cms.Items.Count; i += 1) {
                    var m = (ToolStripMenuItem)cms.Items[i];
                    if (m.CheckState != CheckState.Unchecked) {
                        m.CheckState = Program.oSave.SwDtWinAppShift ? CheckState.Indeterminate : CheckState.Checked;
                        m.Invalidate();
                        break;
                    }
                }
                itm.Checked = Program.oSave.SwDtWinAppShift;
                keepMenu = true;
                return;
            }
            if (itm == tsmiActiveWin) {
                Program.oSave.SwDtWinAppActive = !Program.oSave.SwDtWinAppActive;
                itm.Checked = Program.oSave.SwDtWinAppActive;
                keepMenu = true;
                return;
            }
            if (itm == tsmiAccessKey) {
                Program.oSave.SwDtWinAppAlpha = !Program.oSave.SwDtWinAppAlpha;
                // Rebuilds the desktop labels so the new access key style appears at once.
                UpdateCmsDtItems();
                itm.Checked = Program.oSave.SwDtWinAppAlpha;
                keepMenu = true;
                return;
            }
            if (itm == tsmiHdrProc) {
                Program.oSave.SwDtWinAppProc = !Program.oSave.SwDtWinAppProc;
                tsmiHdrProc.Checked = Program.oSave.SwDtWinAppProc;
                SetTsmiHeaderText();
                keepMenu = true;
                return;
            }
            if (itm == tsmiHelp) {
                if (!Program.ShowHelpB("SwDtWinApp", null, out String msg)) MsgBoxA.MBox(msg);
            }
        }
        /// <summary>
        /// Builds and caches a label of process name, process id and hex window handle, such as
        /// "（app 1234 0x5F0A2）".
        /// </summary>
        static String HdrProc() {
            if (hdrProc == null) hdrProc = String.Format("（{0} {1} 0x{2:X}）", procName, procId, hWnd.ToInt64());
            return hdrProc;
        }
        static void SetTsmiHeaderText() {
            // The process-label setting picks the default header text, and hdrSwitched flips it.
            tsmiHeader.Text = (Program.oSave.SwDtWinAppProc ^ hdrSwitched) ? HdrProc() : hdrTitle;
        }
    }
}
