/*
 * Keeps per-desktop snapshots of the shell's desktop icons (positions, hide flags, image size,
 * name placement and visibility) and puts them back on the live desktop through DtIcon.
 * ApplyDesktopIcon compares a saved CDesktop with the live state and changes name placement, image
 * size, layout and visibility in that order, then refreshes once at the end. LayoutIcon matches
 * saved icons to live ones by name and parks hidden ones at the HidePos spot, recording them in
 * loHideIcon; HideDesktopIcon later reads that list to restore their positions. EditIconLayout
 * writes the saved layout to a tab-separated text file and opens it in an editor;
 * EditIconLayoutProcessExited parses the file back and can store and apply it. Menu handlers
 * resize icons and toggle hide flags, and every live move first passes the auto-arrange /
 * snap-to-grid prompt.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;

using Library;

namespace PlainDesktop
{
    internal partial class DesktopPanel : Form
    {
        #region Desktop icon

        /// <summary>
        /// Returns null unless per-desktop icons are on and dt is given. For the current desktop
        /// (only when curDt is true and the Guid matches) it reads the live visibility and live
        /// icons; otherwise it uses the saved ShowIcon and Icons. With 3 of 10 icons hidden the
        /// result is header + "Hidden icon 3/10".
        /// </summary>
        static string TipDtIconText(CDesktop dt, string header, bool curDt)
        {
            string t = null;

            if (oSave.DtIcon.EachDt && dt != null)
            {
                t = header;

                bool cur = curDt ? dt.Guid == Program.CurrentDesktopGuid : false;

                if (dt.Icons == null)
                    t += "Icon not saved.";
                else if (cur ? DtIcon.Visible : dt.ShowIcon)
                {
                    CDesktopIcon[] ic = cur ?
                        GetNameAndPositionAll() : dt.Icons;
                    int h = 0;

                    foreach (CDesktopIcon i in ic)
                        if (i.Hide)
                            h++;

                    t +=
                        $"Hidden icon {h}/{ic.Length}";
                }
                else
                    t += "Icon hide";
            }

            return t;
        }

        /// <summary>
        /// The layout, size and style sub-menus are enabled only while per-desktop icons are on, so
        /// they follow the flag even when update is false.
        /// </summary>
        void SetIconEachDt(bool each, bool update)
        {
            oSave.DtIcon.EachDt = each;

            if (update)
                UpdateDesktopPanel();
            tsmiIconEachDt.Checked = each;
            tsmiDtIconLayout.Enabled = each;
            tsmiDtIconSize.Enabled = each;
            tsmiDtIconStyle.Enabled = each;
        }

        /// <summary>
        /// force applies every saved setting regardless of the EachDt sub-options. Otherwise each
        /// step runs only in per-desktop mode with its own option on. The return value is whatever
        /// ShowHide reports for the requested visibility.
        /// </summary>
        internal DesktopIcon.EIcon ApplyDesktopIcon(CDesktop dt, bool force, bool shChg)
        {
            bool each = oSave.DtIcon.EachDt;
            bool shown = DtIcon.Visible, hided = !shown;
            // Hides the icon set at most once, just before the first visible change, so several
            // changes happen behind one hide. It does nothing when the icons were already hidden
            // or when shChg is set.
            void hideDtIconIf() // シェルの設定変更が無いとき必要になったら
            {
                if (hided | shChg)
                    return;
                DtIcon.Hide();
                hided = true;
            }
            bool rfr = false;

            // The image-size step is skipped when the shell reports no icons.
            bool any = DtIcon.Count != 0;

            if (force || each && oSave.DtIcon.EachDtStyle)
                if (dt.IconNameRight != DtIcon.IsNameRight())
                {
                    hideDtIconIf();
                    DtIcon.SetNamePosition(dt.IconNameRight,
                        !force && (!each || !oSave.DtIcon.EachDtLayout));
                    rfr |= oSave.DtIcon.RefreshName;

                    if (!dt.IconNameRight)
                        DtIcon.SetSizeShell(DesktopIcon.EIconSize.Small);
                }

            if (any)
                if (force || each && oSave.DtIcon.EachDtSize)
                    if (dt.IconImageSize != DtIcon.ImageSize())
                    {
                        hideDtIconIf();
                        DtIcon.SetImageSize(dt.IconImageSize, 0, false, true);
                        rfr |= oSave.DtIcon.RefreshSize;
                    }

            if (force || each && oSave.DtIcon.EachDtLayout)
                rfr |= LayoutIcon(dt, !shChg & !hided) && oSave.DtIcon.RefreshLayout;

            // When forced or in per-desktop mode the saved ShowIcon decides. Otherwise the
            // visibility from before this call is requested again, which re-shows icons hidden by
            // the steps above.
            DesktopIcon.EIcon req = (force | each ? dt.ShowIcon : shown) ?
                DesktopIcon.EIcon.Show : DesktopIcon.EIcon.Hide;
            DesktopIcon.EIcon rtn = DtIcon.ShowHide(req);

            // A failed show or hide is reported only in development builds; callers get Error
            // either way.
            if (rtn == DesktopIcon.EIcon.Error && Program.develop)
                MsgBoxA.MBox("ApplyDesktopIcon(" + req.ToString() + ") failed.");

            // A single Refresh covers all steps whose Refresh* option asked for one.
            if (rfr)
                DtIcon.Refresh();

            return rtn;
        }

        /// <summary>
        /// Rebuilds loHideIcon from the saved icons and moves every live icon whose name matches a
        /// saved one; saved names with no live icon are skipped. Returns true if any
        /// SetPositionImage reported a change. A Cancel in the arrange/snap prompt stops the loop,
        /// leaving the icons moved so far where they are.
        /// </summary>
        bool LayoutIcon(CDesktop dt, bool hide)
        {
            bool _hide = hide;
            loHideIcon.Clear();

            if (dt == null || dt.Icons == null || dt.Icons.Length == 0)
                return false;
            CDesktopIcon[] cur = DtIcon.GetNameAndPositionAll();
            if (cur.Length == 0)
                return false;

            bool upd = false, hid = false;
            int offX = 0, offY = 0, hideX = 0, hideY = 0;
            // With names not on the right, saved coordinates are shifted by the gap between icon
            // 0's image position and its reported position. For example, an image at (20, 8) and a
            // reported position of (4, 2) give an offset of (16, 6).
            if (!dt.IconNameRight)
            {
                DtIcon.GetPositionImage(0, out int x, out int y);
                offX = x - cur[0].X;
                offY = y - cur[0].Y;
            }

            for (int i = 0; i < dt.Icons.Length; i++)
            {
                CDesktopIcon d = dt.Icons[i];
                string name = d.Name;
                int ii = Array.FindIndex(cur, (CDesktopIcon _i) => _i.Name == name);
                if (ii == -1)
                    continue;

                int x, y;
                if (d.Hide)
                {
                    // Hidden icons are recorded even when they are not moved, so HideDesktopIcon
                    // can find them later.
                    loHideIcon.Add(d);
                    EHideIcon e = oSave.DtIcon.HidePos;
                    // Nothing is moved when HidePos is None, or when it is BackPanel and the panel
                    // is not shown.
                    if (e == EHideIcon.None || (e == EHideIcon.BackPanel & !panelShown))
                        continue;
                    // The hide position is computed once per call and shared, so all hidden icons
                    // land on the same spot.
                    if (!hid)
                    {
                        GetDtIconHidePos(e, dt.IconNameRight, out hideX, out hideY);
                        hid = true;
                    }
                    x = hideX; y = hideY;
                }
                else
                {
                    x = d.X; y = d.Y;
                }

                // Only icons whose live position differs are touched. On the first such icon the
                // whole set is hidden if hide was requested, and it stays hidden for the caller to
                // show again.
                if (cur[ii].X != x || cur[ii].Y != y)
                {
                    if (_hide)
                    {
                        DtIcon.Hide(); _hide = false;
                    }
                    // The arrange/snap check repeats before each move until one move reports a
                    // change. Its wording depends on whether the icon being moved is a hidden one.
                    if (!upd)
                    {
                        string desc = d.Hide ? "アイコンを個別に非表示に" : "アイコンを指定位置に配置";
                        if (MsgDtIconArrangeSnapIf(desc) == DialogResult.Cancel)
                            break;
                    }

                    upd |= DtIcon.SetPositionImage(ii, x + offX, y + offY);
                }
            }

            return upd;
        }

        void SaveDesktopIconAndInfo(CDesktop dt, int index)
        {
            SaveDesktopIcon(dt);

            // An unnamed desktop falls back to DefaultDesktopHeader plus its 1-based number, so
            // index 2 gives the header followed by "3".
            string header = dt.Name ?? DefaultDesktopHeader + (index + 1).ToString();
            string name = RegexUnescapeOne(header);
            ShowInfoTipPanel(name + " にアイコンを\r\n記憶しました。");
        }
        /// <summary>
        /// Image size and name placement are read together through the out parameter. With no live
        /// icons, DefaultIconImageSize is stored and IconNameRight keeps its old value.
        /// </summary>
        void SaveDesktopIcon(CDesktop dt)
        {
            dt.ShowIcon = DtIcon.Visible;
            dt.IconImageSize = DtIcon.Count == 0 ?
                DefaultIconImageSize : DtIcon.ImageSize(out dt.IconNameRight);
            dt.Icons = GetNameAndPositionAll();
            dt.IconsDate = DateTime.Now;
        }

        void ShowSavedDesktopIcon(CDesktop dt, int index)
        {
            string header = dt.Name ?? DefaultDesktopHeader + (index + 1).ToString();
            string name = RegexUnescapeOne(header);

            if (dt.Icons == null || dt.Icons.Length == 0)
            {
                MsgBoxA.MBox(this, name + " にアイコンは記憶されていません。");
                return;
            }

            int cnt = dt.Icons.Length;
            string head = name + "、" + DesktopIconsText(dt, true) + "\r\n";
            string body = null;

            for (int i = 0; i < cnt; i++)
            {
                CDesktopIcon v = dt.Icons[i];
                int ii = i + 1;

                string hide = v.Hide ? "非表示" : "表示";
                body += $"\r\n{ii}  {v.X}, {v.Y}, {hide}  {DtIconNameText(v.Name)}";

                if ((ii) % 10 == 0)
                {
                    if (ii == cnt)
                        break;

                    DialogResult dr = MsgBoxA.MBox(this,
                        head + body + "\r\n\r\n次を表示します。",
                        MsgBoxA.MBBtns.OKCancel, MsgBoxA.MBIcon.None);
                    body = null;
                    if (dr != DialogResult.OK)
                        break;
                }
            }

            // body is non-null only when lines remain unshown. After Cancel it was cleared, so no
            // further box appears.
            if (cnt == 0 || body != null)
                MsgBoxA.MBox(this, head + body, MsgBoxA.MBBtns.OK, MsgBoxA.MBIcon.None);
        }

        /// <summary>
        /// Exports dt's saved icons to DesktopIconLayout.txt in MyDataDir and opens it for editing.
        /// editIL is created once and reused; it carries the desktop, the settings index and the
        /// process to the Exited handler. idxStgs &gt;= 0 selects settings mode, where it indexes
        /// MyDtItem.Dts; otherwise the desktop is found by Guid. reEdit reuses an existing file
        /// without asking. Returns true only when the editor started and its exit is being watched.
        /// </summary>
        internal bool EditIconLayout(CDesktop dt, int idxStgs, bool reEdit)
        {
            bool stgs = idxStgs >= 0;

            if (dt == null || dt.Icons == null)
                return false;

            if (editIL == null)
                editIL = new CEditIconLayout()
                {
                    File = Path.Combine(Program.MyDataDir, "DesktopIconLayout.txt"),
                    Encoding = Encoding.UTF8,
                };
            editIL.Desktop = dt;
            editIL.IndexStgs = idxStgs;

            int i;
            int cnt = dt.Icons.Length;
            string e = null;

            if (!Directory.Exists(Program.MyDataDir))
                e =
                    "アイコン配置編集ファイルを格納するフォルダが見つかりません。編集を中止します。" +
                    "\r\n" + Program.MyDataDir;

            else
            {
                bool make = true;

                // File.GetLastWriteTime returns the 1601 epoch for a missing file, which converts
                // to file time 0, so a non-zero value means the file exists.
                DateTime last = File.GetLastWriteTime(editIL.File);
                if (last.ToFileTime() != 0L)
                {
                    if (reEdit)
                        make = false;
                    else
                    {
                        string msg =
                            "既にアイコン配置編集ファイルが存在します。このファイルを使用しますか？" +
                            "\r\n" + editIL.File + "\r\n更新日時: " + sDateTime(last);
                        // Yes reuses the existing file, No overwrites it, and Cancel or closing
                        // the box aborts without a message.
                        switch (MsgBoxA.MBox(this, msg,
                            MsgBoxA.MBBtns.YesNoCancel))
                        {
                            case DialogResult.No:
                                break;

                            case DialogResult.Yes:
                                make = false;
                                break;

                            default:
                                return false;
                        }
                    }
                }

                // -1 means the desktop's Guid is no longer in Program.DesktopGuids.
                int idx = stgs ? idxStgs : Array.FindIndex(Program.DesktopGuids, _g => _g == dt.Guid);

                if (idx == -1)
                    e = "対象のデスクトップが削除されました。編集を中止します。";
                else
                {
                    if (make)
                    {
                        int cnt2 = stgs ? MyDtItem.Dts.Length : Program.DesktopGuids.Length;
                        // For the second of four desktops named "Work" this gives "Work (2/4)"; an
                        // unnamed one shows just "2/4".
                        string ns = $"{idx + 1}/{cnt2}";
                        string n = dt.Name == null ? ns : RegexUnescapeOne(dt.Name) + " (" + ns + ")";
                        string d = stgs ? "設定: " + n : $": {n}、Guid {dt.Guid}";

                        string str =
                            "; " + Program.myName + " デスクトップ・アイコン配置編集 " + sDateTime(DateTime.Now) + " 出力" +
                            "\r\n; 編集し終わったら上書き保存して閉じると読み取ります。" +
                            "\r\n; 先頭が ; の行はコメントとして扱います。" +
                            "\r\n; 各値は Tab 区切りで順番は“位置X 位置Y 表示/非表示 アイコン名”です。" +
                            "\r\n\r\n" +
                            "; デスクトップ" + d +
                            "\r\n; アイコン: " + DesktopIconsText(dt, false) +
                            "\r\n\r\n";

                        // The name is written last, which matches the parser's four-field split,
                        // so a tab inside a name survives the round trip.
                        for (i = 0; i < cnt; i++)
                        {
                            CDesktopIcon di = dt.Icons[i];
                            string h = di.Hide ? "非表示" : "表示";
                            str += $"{di.X}\t{di.Y}\t{h}\t{di.Name}\r\n";
                        }
                        try
                        {
                            File.WriteAllText(editIL.File, str, editIL.Encoding);
                        }
                        catch (Exception ex)
                        {
                            e = "ファイルへの書き込みに失敗しました。" +
                                "\r\n" + ex.Message;
                        }
                    }

                    if (e == null)
                    {
                        ProcessStartInfo pi = new ProcessStartInfo() { FileName = editIL.File, Verb = "edit" };
                        string pii = null;
                        try
                        {
                            // The file is opened through the shell "edit" verb only when its type
                            // offers one; otherwise notepad.exe from the system directory is
                            // started with the file path.
                            if (Array.FindIndex(pi.Verbs, _v => _v == "edit") != -1)
                            {
                                // shellexecute を開始できる事が前提（"Verb edit" があるものを対象とする）
                                pii = "Verb edit";
                                editIL.Process = Process.Start(pi);
                            }
                            else
                            {
                                string np = Path.Combine(Environment.SystemDirectory, "notepad.exe");
                                pii = np;
                                editIL.Process = Process.Start(np, editIL.File);
                            }
                        }
                        catch (Exception ex)
                        {
                            e = "アイコン配置編集用プロセスを起動できません。起動情報: " + pii +
                                "\r\n" + ex.Message;
                        }
                        // Process.Start can return null when no new process is started; without a
                        // process object the exit could not be watched, so this counts as an
                        // error.
                        if (e == null && editIL.Process == null)
                            e = "アイコン配置編集用プロセスの終了を監視できません。起動情報: " + pii;
                    }

                    if (e == null)
                    {
                        // The Exited event is marshalled to DtPanel's thread. Raising is enabled
                        // only after the handler is attached.
                        editIL.Process.SynchronizingObject = DtPanel;
                        editIL.Process.Exited += new EventHandler(EditIconLayoutProcessExited);
                        editIL.Process.EnableRaisingEvents = true;
                    }
                }
            }

            if (e != null)
                MsgBoxA.MBox(this, e);

            return e == null;
        }

        /// <summary>
        /// Runs when the editor closes. First it checks that the target still exists: in settings
        /// mode the edit must have started with a settings index, and otherwise the Guid must still
        /// be listed. The file is read if the exit code is 0 or the user agrees. A parse error
        /// offers Yes to fix the same file, No to delete it and start again from the saved icons,
        /// or Cancel to drop the edit.
        /// </summary>
        void EditIconLayoutProcessExited(object sender, EventArgs e)
        {
            int code = editIL.Process.ExitCode;
            editIL.Process.Dispose();
            editIL.Process = null;

            string perr = null;
            int i;
            string[] lines = null;
            bool remake = false;

            int iconsCnt = editIL.Desktop.Icons.Length;
            List<CDesktopIcon> editIcons = new List<CDesktopIcon>();

            if (oSave.DtStgsMode)
            {
                if (editIL.IndexStgs < 0)
                    perr = "パネルの動作モードが変更になりました。編集結果を破棄します。";
            }
            else
            {
                if (Array.FindIndex(Program.DesktopGuids,
                    g => g == editIL.Desktop.Guid) == -1)
                    perr = "対象のデスクトップが削除されました。編集を中止します。";
            }

            if (perr == null && (code == 0 ||
                MsgBoxA.MBox(this,
                    "アイコン配置編集プロセスはコード " + code.ToString() + " で終了しました。\r\nファイルを読み取りますか？",
                    MsgBoxA.MBBtns.YesNo) == DialogResult.Yes))
            {
                try
                {
                    lines = File.ReadAllLines(editIL.File, editIL.Encoding);
                }
                catch (Exception ex)
                {
                    perr = "アイコン配置編集ファイルの読み込みに失敗しました。\r\n" + ex.Message;
                }

                if (lines != null)
                {
                    for (i = 0; i < lines.Length; i++)
                    {
                        string s = lines[i];
                        // Empty lines and lines starting with an ASCII or full-width semicolon are
                        // comments.
                        if (string.IsNullOrEmpty(s) || s[0] == ';' || s[0] == '；') // FF1B
                            continue;

                        // The limit of 4 keeps any further tabs inside the name;
                        // "10\t20\t表示\tA\tB" gives the name "A\tB".
                        string[] sp = s.Split(new char[] { '\t' }, 4);
                        int x, y;
                        bool h;
                        string _h;
                        // Coordinates may have surrounding spaces, a sign and the current
                        // culture's group separators, so " -1,200 " parses as -1200. Values
                        // outside the Int16 range, fewer than four fields, or a third field other
                        // than 表示/非表示 end parsing at that line.
                        if (sp.Length < 4 ||
                            !int.TryParse(sp[0],
                                NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite |
                                NumberStyles.AllowLeadingSign | NumberStyles.AllowThousands,
                                null, out x) || x < short.MinValue || x > short.MaxValue ||
                            !int.TryParse(sp[1],
                                NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite |
                                NumberStyles.AllowLeadingSign | NumberStyles.AllowThousands,
                                null, out y) || y < short.MinValue || y > short.MaxValue)
                            break;

                        _h = sp[2];
                        if (_h == "表示")
                            h = false;
                        else if (_h == "非表示")
                            h = true;
                        else
                            break;

                        editIcons.Add(new CDesktopIcon()
                        {
                            Name = sp[3],
                            X = x,
                            Y = y,
                            Hide = h,
                        });
                    }
                    // i stops short of the line count only after a break, so it points at the bad
                    // line; it is reported 1-based, with tabs shown as full-width spaces.
                    if (i != lines.Length)
                    {
                        perr = "アイコン配置の記述が不正です。" +
                            "\r\n" + (i + 1).ToString() + "行目、" + lines[i].Replace('\t', '　');
                        remake = true;
                    }
                }
            }

            bool del = false;
            if (perr != null)
            {
                string msg = remake ? perr + "\r\n\r\n修正しますか？" +
                    "\r\n\r\n［はい(Y)］修正する" +
                    "\r\n［いいえ(N)］全てを編集開始時に戻して編集し直す" +
                    "\r\n［キャンセル］編集をキャンセルする" :
                    perr;
                MsgBoxA.MBBtns mbs = remake ? MsgBoxA.MBBtns.YesNoCancel : MsgBoxA.MBBtns.OK;

                // A plain error has only OK, which returns here. After a parse error, Yes re-edits
                // the same file, No deletes it so EditIconLayout writes a fresh one, and Cancel
                // returns and leaves the file in place.
                DialogResult dr = MsgBoxA.MBox(this, msg, mbs);
                if (dr == DialogResult.No)
                    del = true;
                else if (dr != DialogResult.Yes)
                    return;
            }

            if (remake)
            {
                if (del)
                    try { File.Delete(editIL.File); } catch { }
                EditIconLayout(editIL.Desktop, editIL.IndexStgs, !del);
                return;
            }
            else if (perr == null && lines != null)
            {
                // The file is deleted once it has been read successfully, whether or not anything
                // changed.
                try { File.Delete(editIL.File); } catch { }

                // A change in count, or any difference in position, flag or name at the same
                // index, counts as an update, so reordering lines alone also counts.
                bool upd = editIcons.Count != iconsCnt;
                CDesktopIcon[] di = editIL.Desktop.Icons;
                if (!upd)
                {
                    for (i = 0; i < iconsCnt; i++)
                        if (editIcons[i].X != di[i].X || editIcons[i].Y != di[i].Y ||
                            editIcons[i].Hide != di[i].Hide || editIcons[i].Name != di[i].Name)
                            break;
                    upd = i != iconsCnt;
                }
                if (upd)
                {
                    // Applying is offered only when the edited desktop is the active one: the
                    // current Guid in normal mode, or the current settings index in settings mode.
                    bool snap =
                        !oSave.DtStgsMode &&
                        editIL.Desktop.Guid == Program.CurrentDesktopGuid ||
                        oSave.DtStgsMode &&
                        MyDtItem.CurrentIndex == editIL.IndexStgs;

                    string str = snap ?
                        "記憶位置を編集結果に更新してデスクトップ・アイコンに適用しますか？" +
                        "\r\n\r\n［はい(Y)］更新して適用する" +
                        "\r\n［いいえ(N)］更新だけする" +
                        "\r\n［キャンセル］編集結果を破棄する" :
                        "記憶位置を編集結果に更新します。";
                    DialogResult r = MsgBoxA.MBox(this, str,
                        snap ? MsgBoxA.MBBtns.YesNoCancel : MsgBoxA.MBBtns.OKCancel);
                    // Yes and No in the three-way prompt, and OK in the two-way prompt, store the
                    // edit; only Yes also applies it with force.
                    if (r == DialogResult.Yes || r == DialogResult.No || r == DialogResult.OK)
                    {
                        editIL.Desktop.Icons = editIcons.ToArray();
                        editIL.Desktop.IconsDate = DateTime.Now;
                    }

                    if (r == DialogResult.Yes)
                    {
                        ApplyDesktopIcon(editIL.Desktop, true,
                            IsBitDtIconShowChange(EIconShPrc.Apply));
                        CLineupBack.Icons = null;
                    }
                }
            }
        }

        /// <summary>
        /// The sender's Tag selects the target: null means the live shell icons, while a CDesktop
        /// means only its saved IconImageSize changes. Bigger and Smaller take 1 step with only
        /// Shift held, 6 with only Ctrl and 3 otherwise. Any other modifier combination also gives
        /// 3.
        /// </summary>
        void DtIconSizeDropDownItemClicked(object sender, ToolStripItemClickedEventArgs e) // この tsmiIconSize に限らない
        {
            ToolStripItem tsmi = e.ClickedItem;
            MenuKeepOpen = true;

            Keys mk = ModifierKeys;
            bool shift = mk == Keys.Shift, ctrl = mk == Keys.Control;

            CDesktop dt = (CDesktop)((ToolStripItem)sender).Tag;
            bool shell = dt == null;

            int _is = shell ? DtIcon.ImageSize() : 0;
            int size = 0;

            if (!(tsmi is ToolStripSeparator))
            {
                if (tsmi == tsmiIconSizeBigger || tsmi == tsmiIconSizeSmaller)
                {
                    int dt1 = shift ? 1 : ctrl ? 6 : 3;
                    if (tsmi == tsmiIconSizeSmaller)
                        dt1 = -dt1;

                    if (shell)
                    {
                        // The shell shrink step is repeated while the reported size reads 260.
                        do
                        {
                            DtIcon.AdjustImageSize(dt1);
                            size = DtIcon.ImageSize();
                        } while (size == 260 && dt1 <= 0);
                    }
                    else
                    {
                        size = dt.IconImageSize;

                        // Each step multiplies by 1.1112 going up, or divides size + 1 by it going
                        // down, truncating each time. Three steps up from 48 give 53, 58 and then
                        // 64; one step down from 48 gives 49 / 1.1112, which is 44. The result is
                        // then clamped to DtIcon's Minimum and Maximum.
                        for (int i = Math.Abs(dt1), j = 0; j < i; j++)
                        {
                            if (dt1 > 0)
                                size = (int)(size * 1.1112f);
                            else
                                size = (int)((size + 1f) / 1.1112f);
                        }

                        if (size > DtIcon.Maximum)
                            size = DtIcon.Maximum;
                        else if (size < DtIcon.Minimum)
                            size = DtIcon.Minimum;

                        dt.IconImageSize = size;
                    }
                }
                else if (tsmi == tsmiIconSizeShellLarge || tsmi == tsmiIconSizeShellMedium || tsmi == tsmiIconSizeShellSmall)
                {
                    DesktopIcon.EIconSize sz = tsmi == tsmiIconSizeShellLarge ?
                        DesktopIcon.EIconSize.Large :
                        tsmi == tsmiIconSizeShellMedium ? DesktopIcon.EIconSize.Medium : DesktopIcon.EIconSize.Small;
                    // Shell presets update the menu caption immediately and skip the refresh check
                    // below.
                    DtIcon.SetSizeShell(sz);
                    tsmiIconSize.Text = DtIconImageSizeText(DtIcon.ImageSize());
                    return;
                }
                else
                {
                    // Max and Min pass int.MaxValue and 1 through; preset items carry their size
                    // as an int Tag. Any other item leaves size at 0.
                    if (tsmi == tsmiIconSizeMax)
                        size = int.MaxValue;
                    else if (tsmi == tsmiIconSizeMin)
                        size = 1;
                    else if (tsmi.Tag is int)
                        size = (int)tsmi.Tag;

                    if (shell)
                    {
                        // The icons are shown again only when SetImageSize succeeds and the Resize
                        // show-change bit is off.
                        bool set = !IsBitDtIconShowChange(EIconShPrc.Resize);
                        if (DtIcon.SetImageSize(size, 0, set, true) && set)
                            DtIcon.Show();

                        EHideIcon p = oSave.DtIcon.HidePos;
                        // These hide positions are measured from the right, bottom or centre using
                        // the icon size, so hidden icons are moved again after a resize; the
                        // left-top position does not use the size.
                        if (p == EHideIcon.DtRightTop || p == EHideIcon.DtRightBottom ||
                            p == EHideIcon.DtLeftBottom || p == EHideIcon.DtCenter)
                            HideMoveDtIcon();
                    }
                    else
                        dt.IconImageSize = size = Math.Min(Math.Max(size, DtIcon.Minimum), DtIcon.Maximum);
                }
            }

            if (shell)
            {
                // The menu shows the size the shell actually took, and a refresh happens only if
                // it differs from the size read at the start.
                size = DtIcon.ImageSize();
                if (size != _is && oSave.DtIcon.RefreshSize)
                    DtIcon.Refresh();
            }

            tsmiIconSize.Text = DtIconImageSizeText(size);
        }

        /// <summary>
        /// IconHideDesktop null means the live shell icons; otherwise the saved icons of that
        /// desktop are edited in place. The finally block runs on every return, keeping the menu
        /// open, rebuilding it after any change, and updating the desktop button's tip for a saved
        /// desktop.
        /// </summary>
        void DtIconHideDropDownItemClicked(object sender, ToolStripItemClickedEventArgs e) // この tsmiIconHide に限らない
        {
            bool shell = IconHideDesktop == null;
            ToolStripItem tsmi = e.ClickedItem;

            CDesktopIcon[] curIcons = shell ?
                GetNameAndPositionAll() : IconHideDesktop.Icons;
            bool upd = false;

            try
            {
                if (tsmi == tsmiIconSort || tsmi is ToolStripSeparator)
                    return;
                else if (tsmi == tsmiIconSwSelected)
                {
                    if (!SwitchHideSelected(curIcons))
                        return;
                    upd = true;
                }
                else if (tsmi == tsmiIconAll)
                {
                    if (curIcons.Length == 0)
                        return;

                    if (shell &&
                        MsgDtIconArrangeSnapIf("アイコンを個別に非表示に") == DialogResult.Cancel)
                        return;

                    // hideAny ends true only if every icon is hidden, and showAny only if every
                    // icon is shown. A mixed state is cloned into hideIconsSave.
                    bool hideAny = true, showAny = true;
                    foreach (CDesktopIcon i in curIcons)
                    {
                        hideAny &= i.Hide; showAny &= !i.Hide;
                        if (!hideAny && !showAny)
                            break;
                    }
                    if (!hideAny && !showAny)
                    {
                        hideIconsSave = new CDesktopIcon[curIcons.Length];
                        for (int i = 0; i < curIcons.Length; i++)
                            hideIconsSave[i] = curIcons[i].Clone();
                    }

                    // The click cycles through three states: a mixed set is hidden entirely, an
                    // all-hidden set is shown entirely, and an all-shown set gets the saved mixed
                    // flags back by name. Icons missing from the snapshot are hidden in that last
                    // case.
                    bool sh = !hideAny;
                    bool swBit = IsBitDtIconShowChange(EIconShPrc.SwHideAllAndSelected);
                    // Unless the SwHideAllAndSelected bit is set, the icons are hidden during the
                    // batch and shown afterwards.
                    if (!swBit)
                        DtIcon.Hide();
                    foreach (CDesktopIcon icon in curIcons)
                    {
                        if (showAny && hideIconsSave != null)
                        {
                            CDesktopIcon svIcon = Array.Find(hideIconsSave,
                                _i => _i.Name == icon.Name);
                            sh = svIcon != null ? svIcon.Hide : !hideAny;
                        }

                        HideDesktopIcon(icon, sh, shell ? curIcons : null);
                    }
                    if (!swBit)
                        DtIcon.Show();

                    upd = true;
                }
                else
                {
                    // Each icon item's Tag holds its icon. An Indeterminate check moves the icon
                    // into view; otherwise an unchecked item hides its icon and a checked one
                    // shows it.
                    ToolStripMenuItem tsmiHide = (ToolStripMenuItem)(tsmi);
                    CDesktopIcon target = (CDesktopIcon)tsmiHide.Tag;
                    CheckState cs = tsmiHide.CheckState;

                    if (shell &&
                        MsgDtIconArrangeSnapIf("アイコンを個別に非表示に") == DialogResult.Cancel)
                        return;

                    if (cs == CheckState.Indeterminate)
                        MoveToVisibleDesktopIcon(curIcons, target);
                    else
                        HideDesktopIcon(target, cs == CheckState.Unchecked, shell ? curIcons : null);
                    upd = true;
                }
            }
            finally
            {
                MenuKeepOpen = true;

                if (upd)
                    SetMenuIconHideAndSelect(curIcons);

                if (Program.oSave.ShowTipDetail & upd && !shell)
                    SetDtBtTip(loDtButton[(int)menuOpening.Tag], shell);
            }
        }
        /// <summary>
        /// With curIcons null, only the saved icon's Hide flag is set. With live icons, loHideIcon,
        /// not the Hide flag, decides whether an icon counts as hidden. Hiding adds the live entry,
        /// whose X and Y still hold its visible spot; showing restores that spot from the entry.
        /// The icon is then placed at its hide or own position through GetDtIconPosActual.
        /// </summary>
        bool HideDesktopIcon(CDesktopIcon icon, bool hide, CDesktopIcon[] curIcons)
        {
            if (curIcons == null)
            {
                bool _upd = hide == icon.Hide;
                icon.Hide = hide;

                return _upd;
            }
            else
            {
                string name = icon.Name;
                int i = Array.FindIndex(curIcons, _i => _i.Name == name);

                if (i == -1)
                    return false;
                int ii = loHideIcon.FindIndex(_i => _i.Name == name);
                // Returns early when loHideIcon already matches the requested state. This also
                // ensures ii is valid in the show branch.
                if (hide == !(ii == -1))
                    return false;

                CDesktopIcon system = curIcons[i];
                if (hide)
                {
                    if (ii == -1)
                        loHideIcon.Add(system);
                }
                else
                {
                    CDesktopIcon hd = loHideIcon[ii];
                    if (ii != -1)
                        loHideIcon.RemoveAt(ii);

                    system.X = hd.X;
                    system.Y = hd.Y;
                }

                system.Hide = hide;
                GetDtIconPosActual(system, DtIcon.IsNameRight(), out int x, out int y);
                return DtIcon.SetPosition(i, x, y);
            }
        }

        /// <summary>
        /// A hidden icon goes to the HidePos location unless HidePos is None, in which case it
        /// keeps its stored X and Y.
        /// </summary>
        void GetDtIconPosActual(CDesktopIcon icon, bool right, out int x, out int y)
        {
            if (icon.Hide)
            {
                EHideIcon e = oSave.DtIcon.HidePos;
                if (e != EHideIcon.None)
                {
                    GetDtIconHidePos(e, right, out x, out y);
                    return;
                }
            }

            x = icon.X; y = icon.Y;
        }
        /// <summary>
        /// BackPanel uses the panel's top-left, taking RestoreBounds while minimized. Fixed uses
        /// the saved coordinates, and None throws, so callers must filter it out. The other
        /// positions sit 1 px inside the working area of the panel's screen; unlisted values fall
        /// to right-bottom. For a 1920x1040 area and a 76x90 icon, right-bottom is (1843, 949) and
        /// centre is (922, 475).
        /// </summary>
        void GetDtIconHidePos(EHideIcon eHide, bool right, out int x, out int y)
        {
            switch (eHide)
            {
                case EHideIcon.BackPanel:
                    if (DtPanel.WindowState == FormWindowState.Minimized)
                    {
                        x = DtPanel.RestoreBounds.Left; y = DtPanel.RestoreBounds.Top;
                    }
                    else
                    {
                        x = DtPanel.Left; y = DtPanel.Top;
                    }
                    break;

                case EHideIcon.None:
                    throw new Exception("eHide.None");

                case EHideIcon.Fixed:
                    x = oSave.DtIcon.HideFixedX; y = oSave.DtIcon.HideFixedY;
                    break;

                default:
                    Rectangle rect = Screen.FromControl(DtPanel).WorkingArea;
                    int w, h;
                    GetDtIconSize(right, 3, out w, out h);
                    switch (eHide)
                    {
                        case EHideIcon.DtLeftTop:
                            x = rect.Left + 1; y = rect.Top + 1;
                            break;

                        case EHideIcon.DtRightTop:
                            x = rect.Right - w - 1; y = rect.Top + 1;
                            break;

                        case EHideIcon.DtLeftBottom:
                            x = rect.Left + 1; y = rect.Bottom - h - 1;
                            break;

                        case EHideIcon.DtCenter:
                            x = rect.Left + (rect.Width - w) / 2; y = rect.Top + (rect.Height - h) / 2;
                            break;

                        default:
                            x = rect.Right - w - 1; y = rect.Bottom - h - 1;
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// Returns None at once when neither auto-arrange nor snap-to-grid is on. Otherwise it
        /// shows a Retry/Cancel box naming the active settings and re-checks them after each Retry,
        /// so the user can switch them off while the box is open. A later Retry that finds both off
        /// returns None. The icon menu and tip are closed once, before the first box. Cancel is
        /// returned only when the user gives up.
        /// </summary>
        DialogResult MsgDtIconArrangeSnapIf(string desc)
        {
            bool once = false;
            bool ar, snap;
            string str, sa;

            do
            {
                ar = DtIcon.IsAutoArrange();
                snap = DtIcon.IsSnapToGrid();
                if (!ar && !snap)
                    return DialogResult.None;

                str = ar ? "「アイコンの自動整列(A)」" : null;
                if (snap)
                    str += (ar ? "と" : null) + "「アイコンを等間隔に整列(I)」";

                sa = "Explorer の" + str + "が設定されているため" + desc + "できません。" +
                    "\r\n\r\n" + str +
                    "の解除は、デスクトップを右クリックして「表示(V)」メニューから行います。（このダイアログを表示したままでも解除できます）";

                if (!once)
                {
                    CloseDtIconMenuAndTip(); once = true;
                }
            }
            while (MsgBoxA.MBox(this, sa, MsgBoxA.MBBtns.RetryCancel) == DialogResult.Retry);

            return DialogResult.Cancel;
        }
        #endregion
    }
}
