/*
 * Drives the automatic virtual-desktop settings form's timing controls, its start-of-run log line
 * and its editor for a selected item's colour or image match condition, plus the on-screen pick
 * session that fills that condition in. Edits go to the CAutoItem at the selected index of
 * LsAutoTmp, then SetMatchColorControls repaints every related control from that item. While it
 * repaints, IgnoreEvent is set so the change handlers it triggers return early. PickImage
 * validates the item, readies the shared fmPickImage with the FnInfoText and FnKeyDown callbacks,
 * snapshots the window list into LsWin and chains the actions to run when the pick ends. During a
 * pick, FindWin maps cursor positions onto windows in LsWin and leaves the hit in PickImageWin,
 * which the key handler then reuses.
 */
using Library;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace PlainDesktop;

internal partial class AutoDesktop
{
    /// <summary>
    /// The duration spin box and its unit label are usable only in window mode with the duration
    /// checkbox on.
    /// </summary>
    private void SetNudDurationEnabled()
    {
        bool a = RbModeWin.Checked && CxDuration.Checked;
        NudDuration.Enabled = a;
        LaDurationUnit.Enabled = a;
    }

    /// <summary>
    /// The interval is usable in patrol mode or whenever duration is on, because the duration
    /// message in WriteStartLog also uses PatrolInterval as its cycle.
    /// </summary>
    private void SetNudIntervalEnabled()
    {
        bool a = RbModePatrol.Checked || CxDuration.Checked;
        NudInterval.Enabled = a;
        LaInterval.Enabled = a;
        LaIntervalUnit.Enabled = a;
    }

    /// <summary>
    /// Returns without work when AutoCount_ is zero, the feature is disabled, patrol mode is set,
    /// or stay is missing or disposed. Invoke runs the body on the thread that owns stay.
    /// </summary>
    internal static void ViewVirtualDesktopChanged(IntPtr pView)
    {
        if (AutoCount_ == 0 || !Stgs.Enabled || Stgs.ModePatrol || stay == null || stay.IsDisposed) return;

        stay.Invoke(new Action(() =>
        {
            // Each view change calls RestartTmAutoDtDeley on stay.
            stay.RestartTmAutoDtDeley();
            if (Stgs.LogViewChanged)
            {
                // The index is shown 1-based, so index 0 of 3 desktops logs "Desktop 1 of 3". The
                // pointer is printed in hex.
                This?.Log(
                    $"ViewChanged: Desktop {Program.CurrentDesktopIndex + 1} of {Program.DesktopCount}, " +
                    $"pView 0x{pView.ToInt64():X}", ELog.Develop);
            }
        }));
    }

    private void LaDetectingClick(object sender, EventArgs e)
    {
        // Flips the saved StatusButton flag. The new value sets the button's visibility and, when
        // true, brings the log tab forward.
        bool b = Stgs.StatusButton = !Stgs.StatusButton;
        BtStatus.Visible = b;
        if (b) TcAuto.SelectedTab = TpLog;
    }

    /// <summary>
    /// Writes one Info log line for the current state. The first case that matches wins: no stay
    /// form, nothing active, patrol, window mode with duration, then plain window mode. The line
    /// ends with "(active/total)".
    /// </summary>
    private void WriteStartLog()
    {
        string m;
        DateTime? at = null;

        bool pm = Stgs.ModePatrol;
        string ns = pm ? "巡回" : "検出";

        // ntotal is 0 when LsAuto is null.
        int na = AutoCount(stay == null), ntotal = Stgs.LsAuto?.Count ?? 0;
        if (stay == null) // (2.4.5.8)
        {
            m = $"+/-stay ではないため{ns}できません（設定は可能）。";
            // Only this case passes a timestamp (CStatus.Date) to Log. All other cases leave it
            // null.
            at = CStatus.Date;
        }
        else if (na == 0)
        {
            m = $"{ns}は停止しています。";
        }
        else if (pm)
        {
            m = $"周期 {Stgs.PatrolInterval} 秒で{ns}します。";
        }
        else if (Stgs.WinDurationOn)
        {
            // Example: delay 5, duration 60 and interval 10 give a message that detection starts 5
            // s after the window event, runs for 60 s and repeats every 10 s.
            m = $"{RbModeWin.Text}に {Stgs.WinDelay} 秒後から {Stgs.WinDuration} 秒間 " +
                $"{Stgs.PatrolInterval} 秒周期で{ns}します。";
        }
        else
        {
            m = $"{RbModeWin.Text}の {Stgs.WinDelay} 秒後に{ns}します。";
        }

        Log($"{m}({na}/{ntotal})", ELog.Info, at);
    }

    private void CxDetRemoveCheckedChanged(object sender, EventArgs e)
    {
        SetDetIntervalEnabled();
    }

    private void SetDetIntervalEnabled()
    {
        // The interval label, spin box and unit combo are enabled only while CxDetRemove is
        // checked.
        bool a = CxDetRemove.Checked;
        LaDetInterval.Enabled = a;
        NudDetInterval.Enabled = a;
        CmDetIntervalUnit.Enabled = a;
    }

    private void NudTimeValueChanged(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Shows a length given in seconds on nud in the units of unit, and selects that unit in
    /// cmUnit. The limits are first widened to 0..3000000 so that assigning Value is not refused by
    /// the previous unit's bounds. They are then narrowed to 0.1 s..3,000,000 s in the new unit.
    /// Example: 7200 s in Hour gives multi 3600, Value 2 and Maximum 3000000/3600 ≈ 833.33.
    /// </summary>
    private void SetNudCmTime(NumericUpDownB nud, ComboBox cmUnit, decimal sec, ETimeUnit unit)
    {
        nud.Maximum = 3000000;
        nud.Minimum = 0;
        int multi = TimeMulti(unit);
        nud.Value = sec / multi;
        nud.Minimum = 0.1m / multi;
        nud.Maximum = 3000000m / multi;

        // Setting SelectedIndex would fire CmTimeUnitSelectedIndexChanged, so IgnoreEvent is
        // forced on and then put back to its earlier value. Tag keeps the unit so the next unit
        // change can convert from it.
        bool ign = IgnoreEvent;
        IgnoreEvent = true;
        cmUnit.SelectedIndex = (int)unit;
        cmUnit.Tag = unit;
        IgnoreEvent = ign;
    }

    /// <summary>
    /// Returns the number of seconds in one unit. Any unit not listed gets 604800, which is seven
    /// days of seconds.
    /// </summary>
    private static int TimeMulti(ETimeUnit unit)
    {
        return unit switch
        {
            ETimeUnit.Day => 86400,
            ETimeUnit.Hour => 3600,
            ETimeUnit.Minute => 60,
            ETimeUnit.Second => 1,
            _ => 604800,
        };
    }

    /// <summary>
    /// Turns the shown number back into seconds using the previous unit stored in Tag, then
    /// redisplays it in the newly selected unit, so the length itself does not change. Example: 2
    /// in Hour becomes 7200 s, which shows as 120 in Minute. Any combo other than CmDetIntervalUnit
    /// is treated as belonging to NudDetKeep.
    /// </summary>
    private void CmTimeUnitSelectedIndexChanged(object sender, EventArgs e)
    {
        if (IgnoreEvent) return;
        ComboBox cm = (ComboBox)sender;
        NumericUpDownB it = sender == CmDetIntervalUnit ? NudDetInterval : NudDetKeep;
        ETimeUnit unit = (ETimeUnit)((ComboBox)sender).Tag;
        decimal sec = it.Value * TimeMulti(unit);
        SetNudCmTime(it, cm, sec, (ETimeUnit)cm.SelectedIndex);
    }

    private void AutoDesktopResizeBegin(object sender, EventArgs e)
    {
        // The flag stays set for the whole drag. Layout runs once, in AutoDesktopResizeEnd.
        AutoDesktopResizeBeginD = true;
    }

    private void AutoDesktopResizeEnd(object sender, EventArgs e)
    {
        AutoDesktopResizeBeginD = false;
        if (!IgnoreEvent) DoLayout(); // (2.5.0.1) ←パネルをちらつかせないため。
    }

    private void DoLayout()
    {
        // TcAuto fills the client area minus DeltaHeightClTcAuto. LaOK is hidden unless its left
        // edge is more than 5 px right of BtReset.
        Size si = ClientSize;
        TcAuto.Width = si.Width;
        TcAuto.Height = si.Height - DeltaHeightClTcAuto;
        LaOK.Visible = LaOK.Left > BtReset.Right + 5;
        // (2.6.0.5) BtReset が見えなくならないように LaOK の表示をみなおし。
    }

    /// <summary>
    /// Handles the match checkbox for the selected item. With Shift or Control held, the checkbox
    /// change is undone and the click switches the match kind instead. Shift toggles between
    /// ColorMulti and ColorSingle, and Control toggles between Image and ColorSingle. With no
    /// modifier, the three check states set MatchColor.
    /// </summary>
    private void CxMatchColorCheckStateChanged(object sender, EventArgs e)
    {
        if (IgnoreEvent) return;
        int index = LvAutoSelectedIndex();
        if (index < 0) return;
        CAutoItem aui = LsAutoTmp[index];


        // コントロールを元に戻す。
        void Back()
        {
            IgnoreEvent = true;
            // Off maps to Unchecked and Direct to Checked. Any other value maps to Indeterminate.
            // IgnoreEvent keeps this handler from running again on the change.
            CxMatchColor.CheckState = (CheckState)(aui.MatchColor == EColor.Off ? 0 : aui.MatchColor == EColor.Direct ? 1 : 2);
            IgnoreEvent = false;
        }

        CheckState chk = CxMatchColor.CheckState;
        // A ref to the item's field, so the assignments below write straight into aui.
        ref var img = ref aui.MatchImage;

        switch (ModifierKeys)
        {
            case Keys.Shift:
                Back();
                // ColorMulti becomes ColorSingle. ColorSingle and Image both become ColorMulti.
                img = img == EMatchImage.ColorMulti ? EMatchImage.ColorSingle : EMatchImage.ColorMulti;
                // The eight colour slots are created only the first time the item goes multi.
                // Later toggles keep the slots that already exist.
                if (img == EMatchImage.ColorMulti && aui.MatchColorNumA == null)
                {
                    ref CAutoColorItem[] mca = ref aui.MatchColorNumA;
                    mca = new CAutoColorItem[8];
                    for(int i = 0; i < 8; i++)
                    {
                        mca[i] = new CAutoColorItem();
                    }
                }
                break;
            case Keys.Control:
                Back();
                // Image becomes ColorSingle. Either colour kind becomes Image.
                img = img == EMatchImage.Image ? EMatchImage.ColorSingle : EMatchImage.Image;
                break;
            default:
                aui.MatchColor = chk switch {
                                    CheckState.Unchecked => EColor.Off,
                                    CheckState.Checked => EColor.Direct,
                                    _ => EColor.Reverse,
                                };
                break;
        }

        // After repainting and refreshing the list column, an active item re-runs SetModeAuto,
        // because IsModePatrol reads MatchColor.
        SetMatchColorControls(aui);

        UpdateLvAuto(index, ColMatchColor);
        if (aui.IsOn)
        {
            SetModeAuto();
        }
    }

    private void SetMatchColorControls(CAutoItem aui)
    {
        // A null item shows the image layout with everything disabled and the position zeroed.
        EMatchImage mi = aui == null ? EMatchImage.Image : aui.MatchImage;
        bool img = mi == EMatchImage.Image;
        CxMatchColor.Text = img ? "画像" : "色";

        CmMatchColorNum.Visible = mi == EMatchImage.ColorMulti;
        CmMatchColor.Visible = !img;
        PbMatchImage.Visible = img;
        if (!img)
        {
            NudMatchImageSize.Visible = false;
            LaMatchImageSize.Visible = false;
        }

        bool mcn = mi == EMatchImage.ColorMulti;
        // In multi mode, the slot at MatchColorNumI supplies the colour type, colour and position
        // in place of the item's own fields.
        CAutoColorItem mci = mcn ? aui.MatchColorNumA[aui.MatchColorNumI] : null;

        bool non = aui == null;
        EColorType ety = non ? EColorType.None : mcn ? mci.MatchColorType : aui.MatchColorType; ;

        // Editing is enabled only for an item whose MatchColor is not Off, and not while size
        // matching is set to Minimized.
        bool ed = (!non && aui.MatchColor != EColor.Off && !(aui.MatchSize && aui.MatchSizeKind == EMatchSize.Minimized));  // (2.6.0.3) && を追加。
        CmMatchColor.Enabled = ed;
        SetPbMatchImageEnabled(ed);
        NudMatchImageSize.Enabled = ed;
        LaMatchImageSize.Enabled = ed;
        NudMatchColorX.Enabled = ed;
        NudMatchColorY.Enabled = ed;
        LaMatchColor.Enabled = ed;

        bool ign = IgnoreEvent;
        IgnoreEvent = true;
        switch (mi)
        {
            case EMatchImage.Image:
                if (aui != null)
                {
                    PbMatchImage.SizeMode = aui.MatchImageSizeMode;
                }
                MatchImageSizeChanged(aui, -3);
                break;
            case EMatchImage.ColorMulti:
            case EMatchImage.ColorSingle:
                bool un = ety != EColorType.None;
                // With no colour type chosen, a fixed fallback colour is used as the background.
                int ci = un ? mcn ? mci.MatchColorColor : aui.MatchColorColor : 0xF9F9F9;

                // The alpha bits are forced on so the colour is opaque. Text is white on dark
                // colours (brightness under 0.5) and black otherwise. With no colour set, the text
                // keeps CmMatchData's fore colour.
                Color backcol = Color.FromArgb(unchecked((int)0xff000000 | ci));
                Color forecol = un
                                    ? ConvertColor.PerceivedBrightness(backcol) < 0.5
                                        ? Color.White
                                        : Color.Black
                                    : CmMatchData.ForeColor;

                if (mcn)
                {
                    // Passing -1 relabels all eight slot entries before the current slot is
                    // selected.
                    SetCmMatchColorNumItem(aui, -1);
                    CmMatchColorNum.SelectedIndex = aui.MatchColorNumI;
                }

                // 項目
                if (ety == EColorType.None)
                {
                    // With no colour yet, combo items 1 to 4 become input prompts. Otherwise they
                    // show the current colour in each notation.
                    CmMatchColor.Items[1] = "16 進で入力";
                    CmMatchColor.Items[2] = "R, G, B で入力";
                    CmMatchColor.Items[3] = "R, G, B % で入力";
                    CmMatchColor.Items[4] = "10 進で入力";
                }
                else
                {
                    // Combo items 1 to 4 show the same colour in each notation; index is the enum
                    // value minus 1, as EColorType runs Hexdecimal..Decimal as 2..5.
                    for (EColorType i = EColorType.Hexdecimal; i <= EColorType.Decimal; i++)
                    {
                        CmMatchColor.Items[(int)i - 1] = MatchColorStr(i, ci);
                    }
                }

                // 色
                CmMatchColor.SelectedIndex = non ? -1 : (int)ety - 1;
                CmMatchColorNum.Visible = mcn;
                CmMatchColor.ForeColor = forecol;
                CmMatchColor.BackColor = backcol;
                break;
        }

        // 色位置
        if (aui == null || (img ? aui.MatchImageBmp == null || aui.MatchImageBmp.Size != aui.MatchImageSize : ety == EColorType.None))
        {
            // The position shows 0, 0 when there is no item, when an image item has no stored
            // bitmap or its size differs from MatchImageSize, or when a colour item has no colour
            // set.
            NudMatchColorX.Value = 0;
            NudMatchColorY.Value = 0;
        }
        else
        {
            NudMatchColorX.Value = mcn ? mci.MatchColorX : aui.MatchColorX;
            NudMatchColorY.Value = mcn ? mci.MatchColorY : aui.MatchColorY;
        }

        // Clears any earlier pick result text.
        LaPickResult.Text = null;

        IgnoreEvent = ign;
    }

    /// <summary>
    /// Checks the colour typed into the dialog, but only when it closes with OK. Data.Tag holds the
    /// EColorType on entry. On success it is replaced with the RGB int and the close goes ahead. On
    /// failure a message is shown and the close is cancelled so the user can edit the text.
    /// </summary>
    private void InputAutoMatchColorClosing(object sender, FormClosingEventArgs e)
    {
        MsgBoxA a = (MsgBoxA)sender;
        if (a.DialogResult != DialogResult.OK) return;

        string s = a.tbMsg.Text.Trim();
        EColorType t = (EColorType)a.Data.Tag;
        int ip = 0; // RGB
        bool ok = false;
        bool re = false;

        switch (t)
        {
            case EColorType.Hexdecimal:
                // Accepts "#", "&", "0x" or "0X" before the hex digits. Example: "#FF8000" parses
                // to 0xFF8000.
                if (s.StartsWith("#") || s.StartsWith("&"))
                {
                    s = s.Substring(1);
                }
                else if (s.StartsWith("0x") || s.StartsWith("0X"))
                {
                    s = s.Substring(2);
                }
                ok = int.TryParse(s, System.Globalization.NumberStyles.HexNumber, null, out ip);
                break;

            case EColorType.Rgb255:
                {
                    // The split limit of 4 means input with more than three parts gives length 4
                    // and fails the check. Example: "255, 128, 0" gives 0xFF8000, since integer
                    // parsing allows surrounding spaces.
                    var rgb = s.Split(new[] { ',' }, 4);
                    if (rgb.Length == 3)
                    {
                        for (int i = 0; i < 3; i++)
                        {
                            ok = int.TryParse(rgb[i], System.Globalization.NumberStyles.Integer, null, out int v);
                            if (!ok) break;
                            ok = v is >= 0 and < 256;
                            // re is set only when a part parsed but was out of range, which
                            // selects the range message over the unreadable one.
                            re = !ok;
                            if (!ok) break;
                            ip |= v << (8 * (2 - i));
                        }
                    }
                }
                break;

            case EColorType.Rgb100:
                {
                    var rgb = s.Split(new[] { ',' }, 4);
                    if (rgb.Length == 3)
                    {
                        for (int i = 0; i < 3; i++)
                        {
                            ok = double.TryParse(rgb[i], System.Globalization.NumberStyles.Float, null, out double v);
                            if (!ok) break;
                            ok = v is >= 0 and <= 100;
                            re = !ok;
                            if (!ok) break;
                            // Scales a percentage to 0..255 using Math.Round's default to-even
                            // rounding. Example: "100, 50, 0" gives 255, 128 (127.5 rounds to
                            // even), 0, which is 0xFF8000.
                            int c = (int)Math.Round((v / 100) * 255);
                            ip |= c << (8 * (2 - i));
                        }
                    }
                }
                break;

            case EColorType.Decimal:
                // Any int is accepted here, including negative values or values above 24 bits. The
                // mask below trims it.
                ok = int.TryParse(s, System.Globalization.NumberStyles.Integer, null, out ip);
                break;

            default: throw new Exception($"InputAutoMatchColorClosing(): {t}");
        }

        if (ok)
        {
            // Keeps the low 24 bits. Example: 0x1FF8000 becomes 0xFF8000, and hex "FFFFFFFF",
            // which parses as -1, becomes 0xFFFFFF.
            a.Data.Tag = ip & 0xffffff;
            e.Cancel = false;
        }
        else
        {
            MsgBoxA.MBox(a, re ? "値が範囲外です。" : "入力された色の値を読み取れません。");
            e.Cancel = true;
        }
    }

    private void PickImage(int index)
    {
        // AuiIndex and Aui record the item being picked for the callbacks that run during and
        // after the pick.
        AuiIndex = index; 
        Aui = LsAutoTmp[index];
        bool img = Aui.MatchImage == EMatchImage.Image;

        // サイズチェック (2.7.0.2) 
        if (img)
        {
            string err = null;
            ref Size si = ref Aui.MatchImageSize;
            Rectangle d = Screen.FromControl(this).WorkingArea;
            // A square size is limited to the smaller side of the screen's working area. Otherwise
            // width and height are each checked against it. Example: with a 1920x1040 area,
            // 1100x1100 is rejected with a maximum of 1040. Any error returns before the form is
            // hidden.
            if (si.Width == si.Height)
            {
                int m = Math.Min(d.Width, d.Height);
                if (si.Width > m)
                {
                    err = $"値が大き過ぎます。最大は {m} です。";
                }
            }
            else if (si.Width > d.Width)
            {
                err = $"幅が大き過ぎます。最大は {d.Width} です。";
            }
            else if (si.Height > d.Height)
            {
                err = $"高さが大き過ぎます。最大は {d.Height} です。";
            }
            if (err != null)
            {
                MsgBoxA.MBox("ウインドウ条件、画像のサイズが不正です。\r\n" + err);
                return;
            }
        }

        // With event logging on, the form stays visible and the log tab is shown. Otherwise, when
        // the EExcept.My flag is set, window animation is disabled and the form is hidden during
        // the pick.
        bool LogEvent = FmPickImage.LogEventOn && FmPickImage.LogEvent != null;
        if (!LogEvent)
        {
            if (Stgs.Except.HasFlag(EExcept.My))  // (2.6.0.3)
            {
                Util.DwmDisableAnimation(Handle, true);  // (2.5.8.2) 
                Visible = false;  // (2.6.0.3)
            }
        }

        TipA.Enabled = false;
        TipA.Hide(); // (2.6.0.6)

        bool mcn = Aui.MatchImage == EMatchImage.ColorMulti;
        CAutoColorItem mci = mcn ? Aui.MatchColorNumA[Aui.MatchColorNumI] : null;
        // ColorTyp sets how FnInfoText formats the colour under the cursor.
        ColorTyp = mcn ? mci.MatchColorType : Aui.MatchColorType;

        // The pick form is built once and reused. Its static settings and develop-only log
        // callback are set only at creation.
        if (fmPickImage == null)
        {
            if (Program.develop)
            {
                FmPickImage.ShowMenu = true;  // (2.5.4.5)
            }
            FmPickImage.SetImgBorder(Stgs.ImageBorder);
            FmPickImage.LogEvent = Program.develop
                                    ? a => This.Log(a, ELog.Develop, default)
                                    : null;
            fmPickImage = new FmPickImage(this)
            {
                FnInfoText = FnInfoText,
                FnKeyDown = FnKeyDown,
            };
        }

        Size? prev = Program.develop ? Stgs.PickImageSize : null; // (2.6.0.4)
        // Colour picks pass SizeZero. FnInfoText and FnKeyDown treat a zero image width as a
        // colour pick.
        Size sz = img ? Aui.MatchImageSize : SizeZero;
        if (LogEvent)
        {
            TcAuto.SelectedTab = TpLog;
        }

        HelpText = img ? csPickImageKeyHelp : csPickColorKeyHelp;
        fmPickImage.LaInfo.Text = HelpText;
        fmPickImage.LaInfo.Padding = PaddingHelp;
        // For the first 0.7 s, FnInfoText returns the key help in place of colour information.
        EndHelp = DateTime.Now.AddSeconds(0.7);

        // LsWin is taken once here, and FindWin searches only this snapshot for the whole pick.
        LsWin = ListWindow(true);
        PickImageWin = null;

        var fix = img ? Stgs.PickImageFix : Stgs.PickColorFix;
        var done = new CPickImageDone { form = this, mcn = mcn, mci = mci, img = img, imgSz = sz };
        // The combined delegate runs StorePicked, then UpdateMatchColor, then PickImageClosed when
        // the pick ends.
        Action end = new Action(done.StorePicked) + new Action(done.UpdateMatchColor) + new Action(done.PickImageClosed);
        fmPickImage.Show(prev, sz, fix, end);
    }

    // 色の情報テキストを取得。
    private string FnInfoText(int sx, int sy)
    {
        // For an image pick, (sx, sy) is the image's bottom-right corner, so the "S" line shows
        // the top-left. Example: sx 500 with width 100 shows 401. A second "C" line gives the
        // client-relative position when a window is under it. The text is saved in Tag, and
        // Padding0 marks the label as showing info rather than help.
        int wi = FmPickImage.ImgSize.Width;
        int he = FmPickImage.ImgSize.Height;
        bool img = wi > 0;
        Label la = fmPickImage.LaInfo;
        string txt;
        if (DateTime.Now < EndHelp)
        {
            fmPickImage.LaInfo.Padding = PaddingHelp;
            return HelpText;
        }

        int mx, my;
        // Also refreshes PickImageWin, which the P keys in FnKeyDown read.
        PickImageWin = FindWin(sx, sy, wi, he, out mx, out my, false);
        string ib = FmPickImage.ImgBorderSet ? $" {FmPickImage.ImgBorder}" : null;
        string ex = FmPickImage.InfoColorFixSet ? $" {FmPickImage.InfoColorFix}" : null;
        txt = (img
                ? $"I {wi} x {he}{ib}{ex}\r\n"
                : MatchColorStr(ColorTyp, FmPickImage.Rgb) + ex + "\r\n");

        txt +=
               $"S {(img ? sx - wi + 1 : sx)}, {(img ? sy - he + 1 : sy)}" +
               (PickImageWin != null ? $"\r\nC {mx}, {my}" : null);

        la.Tag = txt;
        la.Padding = Padding0;

        return txt;
    }

    // [Program.develop] 色検出中にキー操作する。
    private bool FnKeyDown(object s, KeyEventArgs e, Point cp)
    {
        // Returns true when it handled the key. Ctrl+arrow jumps to that edge of the client area
        // of the window under the cursor. If the cursor is already on that edge or no window is
        // hit, it jumps to the working-area edge, and the result is clamped to the working area.
        int wi = FmPickImage.ImgSize.Width;

        switch (e.KeyData)
        {
            case Keys.Left | Keys.Control:
            case Keys.Right | Keys.Control:
            case Keys.Up | Keys.Control:
            case Keys.Down | Keys.Control:
                var a = FmPickImage.WorkingArea;
                bool pw = PickImageWin != null;
                var rc = pw ? PickImageWin.WinInfo.rcClient : new NativeMethods.RECT { Left = a.Left, Right = a.Right, Top = a.Top, Bottom = a.Bottom };
                int x = cp.X, y = cp.Y;
                switch (e.KeyData)
                {
                    case Keys.Left | Keys.Control:
                        x = pw && cp.X != rc.Left ? rc.Left : a.Left;
                        break;
                    case Keys.Right | Keys.Control:
                        x = pw && cp.X != rc.Right ? rc.Right : a.Right;
                        break;
                    case Keys.Up | Keys.Control:
                        y = pw && cp.Y != rc.Top ? rc.Top : a.Top;
                        break;
                    case Keys.Down | Keys.Control:
                        y = pw && cp.Y != rc.Bottom ? rc.Bottom : a.Bottom;
                        break;
                }
                x = Math.Min(Math.Max(x, a.Left), a.Right);
                y = Math.Min(Math.Max(y, a.Top), a.Bottom);
                Cursor.Position = new Point(x, y);
                return true;

            case Keys.P | Keys.Shift:
                // Shift+P is only for image picks. In colour mode it breaks out and returns false.
                if (wi <= 0) break; // 'return false;' としない。
                goto case Keys.P;
            case Keys.P:  // (2.6.0.0) 
                // 以下で `wi` は画像時に利用するだけ。
                int he = FmPickImage.ImgSize.Height;
                x = cp.X;
                y = cp.Y;
                PickImageWin = FindWin(x, y, wi, he, out _, out _, true);
                if (PickImageWin != null) // このウインドウ内が対象。
                {
                    bool img = e.KeyData == (Keys.P | Keys.Shift);  // Shift：画像を使用して位置進める。
                    if (img)
                    {
                        // Shift+P uses the item's saved image size and resizes the pick frame to
                        // it.
                        wi = Aui.MatchImageSize.Width;
                        he = Aui.MatchImageSize.Height;
                    }

                    ref var rcw = ref PickImageWin.WinInfo.rcClient;
                    if (wi > 0)
                    {
                        x = rcw.Left + Aui.MatchColorX + wi - 1;
                        y = rcw.Top + Aui.MatchColorY + he - 1; ;
                    }
                    else
                    {
                        x = rcw.Left + Aui.MatchColorX;
                        y = rcw.Top + Aui.MatchColorY;
                    }
                    // A target past the client's right or bottom edge is not moved to, and the key
                    // reports unhandled.
                    if (x <= rcw.Right && y <= rcw.Bottom) // このウインドウの範囲内で進める。
                    {
                        if (img)
                        {
                            fmPickImage.SetImageSize(Aui.MatchImageSize);
                        }
                        Cursor.Position = new Point(x, y);
                    }
                    else
                    {
                        // 次のウインドウへは進めない。
                        return false;
                    }
                    return true;
                }
                break;

            case Keys.H: // ヘルプと色情報の表示を切り替える。
            case Keys.OemQuestion | Keys.Shift:
                Label la = fmPickImage.LaInfo;
                // Padding0 means info is showing, so the key switches to help. Switching back
                // restores the text FnInfoText saved in Tag.
                bool hp = la.Padding == Padding0;
                la.Text = hp ? HelpText : (string)la.Tag;
                la.Padding = hp ? PaddingHelp : Padding0;
                fmPickImage.SetInfoLocation(cp.X, cp.Y);
                return true;
        }
        return false;
    }

    // 色のある位置を検索する。
    // x, y : 色のスクリーン座標。
    // wi, he : 色がある画像サイズ。
    // cx, cy : 対象のウインドウ上での位置。
    private CWin FindWin(int x, int y, int wi, int he, out int cx, out int cy, bool clientOnly)
    {
        // An image pick tests the box from (x-wi+1, y-he+1) to (x, y), while a colour pick tests a
        // single point. LsWin is walked in order, skipping hidden and child windows, and the first
        // whose ExtFrame holds the whole box wins. cx and cy are the box's top-left relative to
        // that window's client area. With clientOnly, a point outside the client area yields null.
        // With no hit, cx and cy are the plain screen coordinates.
        int minx, miny, maxx, maxy;
        if (wi == 0)
        {
            minx = x;
            miny = y;
            maxx = x;
            maxy = y;
        }
        else
        {
            minx = x - wi + 1;
            miny = y - he + 1;
            maxx = x;
            maxy = y;
        }
        for (int i = 0; i < LsWin.Count; i++)
        {
            CWin w = LsWin[i];
            if (!w.Visible || Util.IsFlag(w.WinInfo.dwStyle, Dic.WSChild)) continue;

            ref var rc = ref w.ExtFrame;
            if (minx >= rc.Left && maxx <= rc.Right && miny >= rc.Top && maxy <= rc.Bottom)
            {
                rc = ref w.WinInfo.rcClient;
                cx = minx - rc.Left;
                cy = miny - rc.Top;
                return clientOnly && (cx < 0 || cx > rc.Width || cy < 0 || cy > rc.Height)
                        ? null
                        : w;
            }
        }
        cx = x;
        cy = y;
        return null;
    }

    private void LaAutoEntryClick(object sender, EventArgs e)
    {
        // In develop mode, Shift+click clears the list selection.
        if (Program.develop && ModifierKeys == Keys.Shift) // (2.6.0.3)
            LvAuto.SelectedItems.Clear();
    }

    /// <summary>
    /// With opt, returns the first unused name in baseName, baseName1, baseName2 and so on, trying
    /// Count+1 candidates. Without it, returns one past the highest numeric suffix in use. Example:
    /// "Win", "Win2" and "Win7" give "Win8". Only "Win3" gives "Win4", and no matches give "Win".
    /// </summary>
    private string AutoItemDefaultName(string baseName, bool opt)
    {
        string name;
        if (opt)
        {
            for (int _ = 0; _ <= LsAutoTmp.Count; _++)
            {
                name = _ == 0 ? baseName : $"{baseName}{_}";
                if (!LsAutoTmp.Exists(a => a.Name == name))
                {
                    return name;
                }
            }
            return "???";
        }

        // 'baseName' & 'baseName + 数値' の名称を調べて新しい名称を割り当てる。
        int bnlen = baseName.Length;
        int no = -1;
        foreach (CAutoItem aui in LsAutoTmp)
        {
            string s = aui.Name;
            // An exact match counts as number 0, so a lone "Win" yields "Win1".
            if (no == -1 && s == baseName)
            {
                no = 0;
                continue;
            }
            else if (s.StartsWith(baseName))
            {
                var t = s.Substring(bnlen);
                // Only suffixes with no leading zero count, so "Win01" is ignored.
                if (Regex.IsMatch(t, @"^[1-9]\d*$"))
                {
                    no = Math.Max(no, int.Parse(t));
                }
            }
        }
        name = no == -1 ? baseName : baseName + (no + 1);

        return name;
    }

    /// <summary>
    /// 色を文字列に返す。
    /// </summary>
    private string MatchColorStr(EColorType typ, int rgb)
    {
        // Example for 0xFF8000: "#FF8000", "255, 128, 0", "100, 50.2, 0 %" (128/255 is 50.196 %)
        // and "16744448". Unknown types fall back to hex.
        static string P(int v) => (v / 255.0 * 100).ToString("0.#");

        string s = typ switch
        {
            EColorType.Hexdecimal => $"#{rgb:X6}",
            EColorType.Rgb255 => $"{rgb >> 16}, {(rgb >> 8) & 255}, {rgb & 255}",
            EColorType.Rgb100 => $"{P(rgb >> 16)}, {P((rgb >> 8) & 255)}, {P(rgb & 255)} %",
            EColorType.Decimal => $"{rgb}",
            _ => $"#{rgb:X6}"
        };
        return s;
    }

    private void CxModeAutoCheckedChanged(object sender, EventArgs e)
    {
        if (IgnoreEvent) return;
        SetModeAuto();
    }

    /// <summary>
    /// While auto is checked, the mode radio buttons are disabled and the mode is picked for the
    /// user: patrol when any active item has a match condition, window mode otherwise.
    /// </summary>
    private void SetModeAuto()
    {
        bool aut = CxModeAuto.Checked;
        bool b = !aut;
        RbModeWin.Enabled = b;
        RbModePatrol.Enabled = b;
        if (aut)
        {
            (IsModePatrol(LsAutoTmp) ? RbModePatrol : RbModeWin).Checked = true;
        }
    }

    private static bool IsModePatrol(List<CAutoItem> lsAuto)
    {
        // A null list means window mode. The loop stops at the first active item with size,
        // location, colour or data matching.
        if (lsAuto == null) return false;
        bool mp = false;
        foreach (var a in lsAuto)
        {
            if (a.IsOn)
            {
                mp = a.MatchSize || a.MatchLoc || a.MatchColor != EColor.Off || a.MatchData != EMatchData.None;
                if (mp) break;
            }
        }
        return mp;
    }

    private void SetAutoDesktopText(bool force)
    {
        // force updates the title even while IgnoreEvent is set.
        if (!force && IgnoreEvent) return;
        TabPage tp = TcAuto.SelectedTab;
        string st = null;
        if (tp == TpAuto)
        {
            int ai = LvAutoSelectedIndex();
            if (ai >= 0)
            {
                CAutoItem a = LsAutoTmp[ai];
                st = $" {a.ToString()}";  // 6.0.26
                if (a.RunCmd)
                {
                    st += "、コマンド";  // (2.6.0.2)

                    // The file name is added only when CheckAndPrepareRunCmd succeeds. Exceptions
                    // from GetFileName leave the title without it.
                    if (CheckAndPrepareRunCmd(a, out string _))
                    {
                        try
                        {
                            string s = Path.GetFileName(a.RunCmdPath);
                            st += " " + s;
                        }
                        catch { }
                    }
                }
            }
        }
        Text = "自動仮想デスクトップ設定" + st;
    }

    private void CmMatchColorNumSelectedIndexChanged(object sender, EventArgs e)
    {
        if (IgnoreEvent) return;

        int ind = CmMatchColorNum.SelectedIndex;
        if (ind < 0) return;
        int index = LvAutoSelectedIndex();
        if (index < 0) return;
        CAutoItem aui = LsAutoTmp[index];
        // Stores the chosen slot in the item and repaints from that slot.
        aui.MatchColorNumI = ind;
        SetMatchColorControls(aui);
    }

    private void SetCmMatchColorNumItem(CAutoItem aui, int index)
    {
        // Labels each slot 1-based as "色 n", with a check mark when the slot has a colour type. A
        // non-negative index relabels just that slot, and a negative one relabels all eight.
        var mca = aui.MatchColorNumA;
        void SetItem(int idx)
        {
            string s = mca[idx].MatchColorType != EColorType.None ? "✓" : null;
            CmMatchColorNum.Items[idx] = $"色 {idx + 1}{s}";
        }

        if (index >= 0)
        {
            SetItem(index);
            return;
        }
        for (int i = 0; i < 8; i++)
        {
            SetItem(i);
        }
    }

    private void PbMatchImageClick(object sender, EventArgs e)
    {
        int index = LvAutoSelectedIndex();
        if (index < 0) return;
        // Focus moves to CxMatchColor before the pick starts.
        CxMatchColor.Select();
        PickImage(index);
    }


    private void CmsPbMatchImageItemClicked(object sender, ToolStripItemClickedEventArgs e)
    {
        int ind = LvAutoSelectedIndex();
        PictureBoxSizeMode sm;
        // The menu item's Tag carries the size mode. Clicks with no selection or a non-mode Tag
        // are ignored.
        if (ind >= 0 && e.ClickedItem.Tag is PictureBoxSizeMode x)
        {
            sm = x;
        }
        else
        {
            return;
        }
        LsAutoTmp[ind].MatchImageSizeMode = sm;
        PbMatchImage.SizeMode = sm;
    }

    internal void SetPbMatchImageImage(Bitmap bmp)
    {
        PictureBox pb = PbMatchImage;
        Image im = pb.Image;
        // The picture box gets its own clone, so the caller keeps ownership of bmp. The old image
        // is disposed only after it has been replaced.
        pb.Image = bmp != null ? (Bitmap)bmp.Clone() : null;
        im?.Dispose();
    }
}
