/*
 * Builds and drives the context menu for an auto item's match image, plus the editors for that
 * image's size, the external command fields and the log date format on the auto-mode form.
 * SetCmsMatchImage creates the menu items once and wires their click handlers.
 * CmsMatchImageOpening runs before each display: it cancels the menu when no list row is selected,
 * sets the check marks, and stores the selected index in the Tag of the items whose handlers read
 * it back. Size edits flow from the label click through InputMatchImageSize and
 * CheckAndReadImageSize into CAutoItem.MatchImageSize, after which MatchImageSizeChanged refreshes
 * the label, spinner, picture and list row. Several handlers mark both Modified and Stgs.Modified
 * after changing an item.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using static System.Math;

using Library;
using static Library.MsgBoxA;
using static Library.FmPickImage;
using static Library.Util;

namespace PlainDesktop
{
    // 自動モード

    // ------------------------------------------------------------

    internal partial class AutoDesktop : System.Windows.Forms.Form
    {
        // --------------------------------

        private void
        SetCmsMatchImage()
        {
            // ********
            //  あらかじめ ContextMenuStrip & ToolStripXXX のプロパティで
            //  Enabled=false & ShowCheckMargin=true を入力しておく

            // ContextMenuStrip b CmsMatchImage

            var b = CmsMatchImage;
            // Top-level items are appended in a fixed order: display mode, background colour,
            // collection range, square, discard, copy. CmsMatchImageOpening reaches them by index,
            // so inserting or reordering items here must be mirrored there.
            var item1 = (ToolStripMenuItem)b.
            Items.Add("画像表示モード (&M)");
            TipA.SetTooltip(item1, "自動項目ごとの設定");

            // item2 画像表示モード v.

            foreach (PictureBoxSizeMode v in Enum.GetValues(
            typeof(PictureBoxSizeMode)))
            {
                // AutoSize is left out of the choices. Each remaining mode is labelled with its
                // own name and uses its first letter as the access key, e.g. Zoom becomes "Zoom
                // (&Z)".
                if (v == PictureBoxSizeMode.AutoSize) continue;
                var txt = v.ToString();
                var
                item2 = item1.DropDownItems.
                Add(txt + " (&" + txt.Substring(0, 1) + ")");
                // The enum value in Tag is what the click handler reads back; items without a
                // PictureBoxSizeMode tag are ignored there.
                item2.Tag = v;
            }
            item1.DropDownItemClicked += (s, e) =>
            {
                var item = e.ClickedItem;
                object objA = item.Tag;
                PictureBoxSizeMode v;
                if (objA is PictureBoxSizeMode)
                {
                    v = (PictureBoxSizeMode)objA;
                }
                else return;

                // The mode is stored on the selected auto item in LsAutoTmp. Choosing the mode it
                // already has returns before anything is marked modified.
                int index = LvAutoSelectedIndex();
                if (index < 0) return;
                var aui = LsAutoTmp[index];
                if (aui.MatchImageSizeMode == v) return;

                aui.MatchImageSizeMode = v;
                SetPbMatchImageSizes(aui.MatchImageBmp, v);
                Modified = Stgs.Modified = true;
            };
            // 

            item1 = (ToolStripMenuItem)b.
            Items.Add("画像背景色 (&B)");
            TipA.SetTooltip(item1, "全自動項目で共通の設定\r\n" +
                "この項目は即時反映\r\nⓈ はシステム色");

            // Color v

            var nm = new CNmAuto { form = this, nSck = 0, ls = new List<ToolStripItem>() };

            // The fixed colours are collected in nm.ls and added to the submenu as one batch, and
            // all of them share nm.BackColorClicked as the click handler.
            nm.AddColorItem(Color.White);
            nm.AddColorItem(Color.LightGray);
            nm.AddColorItem(Color.Gray);
            nm.AddColorItem(Color.DarkGray);
            nm.AddColorItem(Color.Black);

            // SystemColors.XXX は System名前空間にもあるので注意
            nm.AddColorItem(SystemColors.ControlLightLight);

            nm.AddColorItem(SystemColors.ControlLight);
            nm.AddColorItem(SystemColors.Control);
            nm.AddColorItem(SystemColors.ControlDark);
            nm.AddColorItem(SystemColors.ControlDarkDark);
            nm.AddColorItem(SystemColors.Desktop);

            item1.DropDownItems.AddRange(nm.ls.ToArray());
            item1.DropDownItemClicked += nm.BackColorClicked;
            // 

            item1 = (ToolStripMenuItem)item1.
            DropDownItems.Add("全名前付き色 (&Z)");

            // The counter is reset before each colour list is built. AddColorItem appends to ls, which is
            // cleared before it is reused.
            nm.nSck = -1;
            nm.ls.Clear();

            // Two passes over KnownColor: the first skips system colours and the second keeps only
            // them, so named colours are listed before system colours.
            for (int m = 0; m < 2; ++m)
            {
                foreach (KnownColor v in Enum.GetValues(
                         typeof(KnownColor)))
                {
                    var color = Color.FromKnownColor(v);
                    if (m == 0 ? color.IsSystemColor : !color.IsSystemColor)
                        continue;
                    nm.AddColorItem(color);
                }
            }

            // These colours go into the "全名前付き色" submenu. That submenu was added after the fixed
            // colours, so it is the last entry of the background-colour dropdown, the position
            // CmsMatchImageOpening reads with ts.Count - 1.
            item1.DropDownItems.AddRange(nm.ls.ToArray());
            item1.DropDownItemClicked += nm.BackColorClicked;
            //

            item1 = (ToolStripMenuItem)b.
            Items.Add("画像採取範囲表示 (&E)");
            TipA.SetTooltip(item1, "全自動項目で共通の設定\r\n" +
                "この項目は即時反映");

            // item2 画像採取範囲表示 v

            var vs = (EImgBorder[])Enum.GetValues(
                     typeof(EImgBorder));
            // Each range option gets its access key from cSck(m) and its tooltip from
            // SImgBorder[m], so SImgBorder is indexed in the same order as the EImgBorder values
            // returned by Enum.GetValues.
            for (int m = 0; m < vs.Length; ++m)
            {
                var v = vs[m];
                var item2 = item1.DropDownItems.
                    Add(v + " (&" + cSck(m) + ")");
                item2.Tag = v;
                TipA.SetTooltip(item2, SImgBorder[m]);
            }
            // 

            item1.DropDownItemClicked += (s, e) =>
            {
                var item = e.ClickedItem;
                object objA = item.Tag;
                EImgBorder v;
                if (objA is EImgBorder)
                {
                    v = (EImgBorder)objA;
                }
                else return;

                // The range choice is global: it goes straight into Stgs.ImageBorder and is
                // applied at once through SetImgBorder instead of being stored on an auto item.
                Stgs.ImageBorder = v;
                SetImgBorder(v);
            };
            // 

            b.Items.Add("画像サイズを正方にする (&S)").Click += (s, e) =>
            {
                // Tag holds the list index stored by CmsMatchImageOpening. The size is taken by
                // ref, so the item's field changes in place. For example, 40 x 30 becomes 30 x 30,
                // while an already square size returns unchanged.
                var aui = LsAutoTmp[(int)((ToolStripItem)s).Tag];
                ref var size = ref aui.MatchImageSize;
                if (size.Width == size.Height) return;

                size.Width = size.Height = Min(size.Width, size.Height);

                // Clearing the Tag makes MatchImageSizeChanged show the numeric spinner instead of
                // the text label, which the now square size allows.
                LaMatchImageSize.Tag = null;
                MatchImageSizeChanged(aui);

                Modified = Stgs.Modified = true;
            };
            // 

            var item3 = b.Items.Add("画像を破棄する (&D)");
            TipA.SetTooltip(item3, "Shift+ で全自動項目の画像を破棄\r\n" +
                                   "[OK] で適用");
            item3.Click += (s, e) =>
            {
                // Without Shift only the selected row is processed; with Shift held every item
                // that has an image is processed. The handler still returns early when the
                // selected item itself has no image.
                int iSel = (int)((ToolStripItem)s).Tag;
                var aui = LsAutoTmp[iSel];
                if (aui.MatchImageBmp == null) return;

                for (int m = 0; m < LsAutoTmp.Count; ++m)
                {
                    if (ModifierKeys != Keys.Shift && m != iSel) continue;

                    aui = LsAutoTmp[m];
                    if (aui.MatchImageBmp == null) continue;

                    DisposeMatchImage(aui);

                    // Other rows only need their list column refreshed. The selected row also
                    // refreshes the size controls and the picture through MatchImageSizeChanged.
                    if (m != iSel)
                        UpdateLvAuto(m, ColMatchColor);
                    else
                        MatchImageSizeChanged(aui);

                    // The modified flags are set here only in the Shift case.
                    if (ModifierKeys == Keys.Shift) Modified = Stgs.Modified = true;
                }
            };

            item3 = b.Items.Add("画像をコピーする (&C)");
            item3.Click += (s, e) =>
            {
                var aui = LsAutoTmp[(int)((ToolStripItem)s).Tag];
                var bmp = aui.MatchImageBmp;
                if (bmp == null) return;

                // 32 bit の DIB データとしてコピーします。

                // DIB 形式は下の行から上の行へ、左から右に配置され
                // Width のバイト数が 4 で割り切れない場合は端数がパディングされます。

                const int OFF_FILE_HEADER = 14;
                // The buffer is a 14-byte BMP file header, a 40-byte info header and 4 bytes per
                // pixel. At 32 bits per pixel each row is already a multiple of 4 bytes, so no
                // padding is written. For a 3 x 2 image: 40 + 3*2*4 = 64, file size 78, pixel
                // offset 54.
                const int OFF_INFO_HEADER = 40;

                byte[] bytes;

                unsafe
                {
                int szW = bmp.Width;
                int szH = bmp.Height;

                var szodw = OFF_INFO_HEADER + szW * szH * 4;
                var szFile = OFF_FILE_HEADER + szodw;

                // A new byte array is zero-filled, so every header field not written below
                // (compression, image size, resolution, palette counts) stays 0.
                bytes = new byte[szFile];
                fixed (byte* ptrByte = &bytes[0])
                {
                    // Bytes 0-1 hold the BM signature, 2-5 the file size and 10-13 the pixel data
                    // offset, all little-endian, lowest byte first; bytes 6-9 stay zero.
                    ptrByte[0] = (byte)'B';
                    ptrByte[1] = (byte)'M';

                    // ファイル全体のサイズ
                    ptrByte[2] = (byte)( szFile & 0xff);
                    ptrByte[3] = (byte)((szFile>>8) & 0xff);
                    ptrByte[4] = (byte)((szFile>>16) & 0xff);
                    ptrByte[5] = (byte)((szFile>>24) & 0xff);

                    // ファイル先頭から画像データの距離
                    ptrByte[10] = (byte)(OFF_FILE_HEADER + OFF_INFO_HEADER);
                    ptrByte[11] = (byte)(((OFF_FILE_HEADER + OFF_INFO_HEADER)) >> 8);
                    ptrByte[12] = (byte)(((OFF_FILE_HEADER + OFF_INFO_HEADER)) >> 16);
                    ptrByte[13] = (byte)(((OFF_FILE_HEADER + OFF_INFO_HEADER)) >> 24);

                    // Viewed as ints from offset 14, slots 0-2 are the info-header size, width and
                    // height. Viewed as shorts, slots 6 and 7 fall at bytes 12 and 14 of that
                    // header, which hold the plane count and the bit count.
                    var ptrOdw = (int*)(ptrByte + OFF_FILE_HEADER);
                    var ptrShort = (short*)ptrOdw;

                    ptrOdw[0] = OFF_INFO_HEADER;
                    ptrOdw[1] = bmp.Width;
                    ptrOdw[2] = bmp.Height;
                    ptrShort[6] = 1;
                    ptrShort[7] = 32;

                    // 画像データ - 記録は正規の下から上

                    byte* ptrData = ptrByte + (OFF_FILE_HEADER + OFF_INFO_HEADER);

                    for (int y = 0; y < szH; ++y)
                    {
                        for (int x = 0; x < szW; ++x)
                        {
                            // A positive height means rows are stored bottom-up, so output row y
                            // takes source row szH - 1 - y. ToArgb yields 0xAARRGGBB and the low
                            // byte is written first, giving the B, G, R, A byte order of a 32-bit
                            // DIB.
                            uint a = (uint)bmp.GetPixel(x, szH - 1 - y).ToArgb();

                            var n = (y * szW + x) * 4;
                            ptrData[n  ] = (byte)(a);
                            ptrData[n+1] = (byte)(a >> 8);
                            ptrData[n+2] = (byte)(a >> 16);
                            ptrData[n+3] = (byte)(a >> 24);
                        }
                    }
                }
                }
                // The bytes are placed on the clipboard under the DeviceIndependentBitmap format
                // name.
                var dataObj = new DataObject("DeviceIndependentBitmap", bytes);
                Clipboard.SetDataObject(dataObj);
            };
        }
        /// <summary>
        /// Cancels the opening when no row is selected, so the menu is only shown with an auto item
        /// to act on.
        /// </summary>
        void
        CmsMatchImageOpening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // 開く直前

            int iSel = LvAutoSelectedIndex();
            if (iSel < 0) { e.Cancel = true; return; }
            CAutoItem aui = LsAutoTmp[iSel];

            // ContextMenuStrip b CmsMatchImage //
            var b = CmsMatchImage;
            var mode = aui.MatchImageSizeMode;
            // k walks the top-level items in the order SetCmsMatchImage added them, and each
            // section below takes the next one.
            int k = 0;

            // ▼ 画像表示モード

            var ts = ((ToolStripMenuItem)b.
            Items[k++]).DropDownItems;
            foreach (var x in ts)
            {
                if (!(x is ToolStripMenuItem item)) continue;
                object objA = item.Tag;
                if (!(objA is PictureBoxSizeMode)) continue;
                var v = (PictureBoxSizeMode)objA;
                item.Checked = (v == mode);
            }
            // 

            // ▼ 画像背景色

            ts = ((ToolStripMenuItem)b.Items[k++]).DropDownItems;
            var ts2 = ((ToolStripMenuItem)ts[ts.Count - 1]).DropDownItems;
                                 //^ "全名前付き色 (&Z)"
            var color = PbMatchImage.BackColor;

            // Both the fixed colours and the named-colour submenu are scanned, so the current
            // background colour is checked wherever it appears, possibly in both lists.
            for (int m = 0; m < 2; ++m)
            foreach (var x in (m == 0) ? ts : ts2)
            {
                if (!(x is ToolStripMenuItem item)) continue;
                object objA = item.Tag;
                if (!(objA is Color)) continue;

                var v = (Color)objA;
                item.Checked = (v == color);
            }
            // 

            // ▼ 画像採取範囲表示

            ts = ((ToolStripMenuItem)b.Items[k++]).DropDownItems;
            foreach (var x in ts)
            {
                if (!(x is ToolStripMenuItem item)) continue;
                object objA = item.Tag;
                if (!(objA is EImgBorder)) continue;
                var v = (EImgBorder)objA;
                item.Checked = (v == Stgs.ImageBorder);
            }
            // 

            var item2 = (ToolStripMenuItem)b.
            Items[k++];
            // The square item is checked when the spinner is in use instead of the label, that is,
            // when LaMatchImageSize.Tag is null.
            item2.Checked = (LaMatchImageSize.Tag == null);
            // The selected index stored in the Tag of the square, discard and copy items is what
            // their Click handlers cast back with (int).
            item2.Tag = iSel;

            var it = b.Items[k++];
            it.Tag = iSel;

            // Copy is enabled only when the item has a bitmap; discard stays enabled and returns
            // early instead.
            item2 = (ToolStripMenuItem)b.Items[k++];
            // コピー
            item2.Enabled = (aui.MatchImageBmp != null);
            item2.Tag = iSel;
        }
        // --------

        void
        SetPbMatchImageEnabled(bool ena)
        {
            // The client rectangle is taken before the border changes, so the size difference can
            // be measured afterwards.
            var pb = PbMatchImage;
            var rc = pb.ClientRectangle;

            var bords = pb.BorderStyle;
            pb.BorderStyle = ena ? BorderStyle.FixedSingle :
                                   BorderStyle.None;

            pb.Enabled = ena;

            // Nothing is resized when the border style did not actually change.
            if (pb.BorderStyle == bords) return;

            var rc2 = pb.ClientRectangle;

            int dx = rc.Width - rc2.Width;
            int dy = rc.Height - rc2.Height;

            // Inflating by half the difference on each side keeps the client area the same size
            // and centred. A border taking 1 pixel per side shrinks the client by 2, so dx is 2
            // and the bounds grow by 1 on each side. Removing the border gives negative values and
            // shrinks the bounds.
            pb.Bounds = Rectangle.Inflate(pb.Bounds, dx / 2, dy / 2);
        }
        // --------

        void
        CheckAndReadImageSize(string txt, CAutoItem aui, out string err)
        {
            // Accepted separators are commas and x, in half- and full-width forms. Only when none
            // of them occurs are half- and full-width spaces used instead, so "100 x 50" splits on
            // x and "64 48" splits on the space.
            char[] seps = new char[] { ',', '、', '，', 'X', 'Ｘ', 'x', 'ｘ' };
            string txt2 = txt.Trim();
            string[] vals;

            // trim 済みゆえ
            vals = txt2.Split(txt2.IndexOfAny(seps) < 0 ?
                              new char[] { ' ', '　' } : seps,
                              3);

            // At most two values are allowed; a third part makes the split return 3 entries and is
            // rejected.
            if (vals.Length == 0 || 3 <= vals.Length)
            {
                err = "入力項目数が不正です。";
                return;
            }


            ref var size = ref aui.MatchImageSize;
            // vsi starts from the current size, so an empty part, as in "100 x ", keeps the
            // existing value for that dimension.
            int[] vsi = { size.Width, size.Height };

            // Limits come from the working area of the screen showing the form.
            var rcP = Screen.FromControl(this).WorkingArea;

            for (int j = 0; j < vals.Length; ++j)
            {
                string v = vals[j].Trim();
                if (v.Length == 0) continue;
                int n;
                if (!int.TryParse(v, NumberStyles.Integer, null, out n))
                {
                    err = "値が不正です。";
                    return;
                }
                if (n < 1)
                {
                    err = "値が小さすぎます。最小は 1 です。";
                    return;
                }
                // A single value must fit both directions, so its limit is the smaller of width
                // and height. With two values, the first is checked against width and the second
                // against height.
                var max = (vals.Length == 1) ?
                    Min(rcP.Width, rcP.Height) :
                    (j == 0) ? rcP.Width : rcP.Height;
                if (n > max)
                {
                    err = string.Format("{0}が大き過ぎます。最大は {1} です。",
                        (vals.Length == 1) ?
                        "値" : (j == 0) ? "幅" : "高さ", max);
                    return;
                }
                vsi[j] = n;
            }
            // The size is written only after every value has passed, so an error leaves
            // MatchImageSize untouched. A single value such as "64" sets 64 x 64.
            size.Width = vsi[0];
            size.Height = (vals.Length == 1) ? size.Width : vsi[1]; // 一個の場合
            err = null;
        }
        /// <summary>
        /// Produces text that CheckAndReadImageSize accepts back: 32 x 32 gives "32", and 40 x 30
        /// gives "40 x 30".
        /// </summary>
        static string
        MatchImageSizeText(CAutoItem aui)
        {
            ref var xy = ref aui.MatchImageSize;
            return xy.Width != xy.Height ?
                string.Format("{0} x {1}", xy.Width, xy.Height) :
                string.Format("{0}", xy.Width);
        }
        void
        LaMatchImageSizeClick(object sender, EventArgs e)
        {
            if (IgnoreEvent) return;

            int index = LvAutoSelectedIndex();
            if (index < 0) return;
            CAutoItem aui = LsAutoTmp[index];

            // The dialog's closing check has already stored the size by the time OK comes back, so
            // only the display needs refreshing; passing the known index spares the lookup.
            if (InputMatchImageSize(aui) != DialogResult.OK) return;
            MatchImageSizeChanged(aui, index);
        }
        DialogResult
        InputMatchImageSize(CAutoItem aui)
        {
            string msg = "自動項目「" + aui.Name + "」" +
                "ウインドウ条件画像の画像サイズを" +
                "入力します。" +
                "\r\n\r\n幅と高さが同じ場合は幅を、" +
                "異なる場合は「幅 x 高さ」で入力します。" +
                "\r\nx は , やスペースでも構いません。" +
                "\r\n\r\n（参考）画像採取画面でキー R を押すと" +
                "確認しながら設定できます。";

            // 数値チェック＆書式変更クロージャー

            var dlg = new MBDlgNew(mb =>
            {
                // The check runs as the dialog closes. On OK the text is parsed into the item
                // carried in Data.Tag, and an error shows a message and cancels the close; Cancel
                // skips the check.
                mb.FormClosing += (sender, e) =>
                {
                    var aui2 = (CAutoItem)mb.Data.Tag;
                    if (mb.DialogResult != DialogResult.OK) return;
                    string err;
                    CheckAndReadImageSize(mb.tbMsg.Text, aui2, out err);
                    if (err == null) return;
                    MBox(mb, err);
                    e.Cancel = true;
                };
            });

            // Tag carries the item to the closing handler, and TBox seeds the text box with the
            // current size text.
            return MBox(new MBData
            {
                Msg = msg,
                Btns = MBBtns.OKCancel,
                Icon = MBIcon.Question,
                Dlg = dlg,
                Owner = this,
                Tag = aui,
                TBox = MatchImageSizeText(aui), // 初期値
            });
        }
        /// <summary>
        /// A null item shows a zero size and no image. The default index -3 means the caller passed
        /// none, so the item's index is looked up in LsAutoTmp.
        /// </summary>
        void
        MatchImageSizeChanged(CAutoItem aui, int index = -3)
        {
            // LaMatchImageSize ラベル
            // NudMatchImageSize : NumericUpDownB

            bool nul = (aui == null);

            var size = (nul) ? SizeZero :
                               aui.MatchImageSize;

            // A non-square size can only be shown as text, so it forces the label and sets its Tag
            // flag. A square size keeps whichever control the Tag already selects.
            if (size.Width != size.Height)
            {
                LaMatchImageSize.Visible = true;
                LaMatchImageSize.Tag = true;
                NudMatchImageSize.Visible = false;
            }
            bool vis = (LaMatchImageSize.Tag != null);

            LaMatchImageSize.Visible = vis;
            NudMatchImageSize.Visible = !vis;

            if (vis)
            {
                LaMatchImageSize.Text = (nul) ? null :
                                        MatchImageSizeText(aui);
            }
            else
            {
                NudMatchImageSize.SetValue(nul ? 0 : aui.MatchImageSize.Width);
            }

            var bmp = (nul) ? null : aui.MatchImageBmp;
            // The picture shows the bitmap only when its pixel size equals the configured size;
            // otherwise the picture is cleared.
            SetPbMatchImageImage(bmp == null ||
                                 bmp.Width != size.Width ||
                                 bmp.Height != size.Height ?
                                 null : bmp);

            if (!nul)
            {
                if (index == -3)
                {
                    index = LsAutoTmp.FindIndex(a =>
                                    a == aui);
                }
                if (index >= 0) UpdateLvAuto(index, ColMatchColor);
            }

            // The label gets a border only while it is enabled.
            LaMatchImageSize.BorderStyle = (LaMatchImageSize.Enabled) ?
                BorderStyle.FixedSingle : BorderStyle.None;
        }
        // --------
        void
        RunCmdChanged(object sender, EventArgs e)
        {
            if (IgnoreEvent) return;

            var index = LvAutoSelectedIndex();
            if (index < 0) return;
            CAutoItem aui = LsAutoTmp[index];

            // One handler serves both check boxes and the text box, and sender picks the field to
            // update. Unchecking CxRunCmd disables CxRunCmdMin and TbRunCmd but keeps their stored
            // values.
            if (sender == CxRunCmd)
            {
                ref bool b = ref aui.RunCmd;
                b = CxRunCmd.Checked;
                CxRunCmdMin.Enabled = TbRunCmd.Enabled = b;
            }
            else if (sender == CxRunCmdMin)
            {
                aui.RunCmdMin = CxRunCmdMin.Checked;
            }
            else if (sender == TbRunCmd)
            {
                aui.RunCmdStr = TbRunCmd.Text;
            }
            // The run-command list column is refreshed after every change.
            UpdateLvAuto(index, ColRunCmd);
        }
        internal static bool
        CheckAndPrepareRunCmd(CAutoItem aui, out string err)
        {
            // Environment variables are expanded first and a null command is treated as empty, so
            // a command made only of spaces is reported as missing.
            string rcs = System.Environment.ExpandEnvironmentVariables(aui.RunCmdStr ?? "");
            if (rcs != null) rcs = rcs.Trim();
            if (string.IsNullOrEmpty(rcs))
            {
                err = "外部コマンドの実行が指定されていますが" +
                      "実行するコマンドが入力されていません。";
                return false;
            }

            string str = null,
                   str2 = null;

            bool quot = false; // quote
            bool sep = false; // space
            // Double quotes toggle quoted mode and are dropped. The first space outside quotes
            // ends the path, and everything after it, spaces included, becomes the arguments. E.g.
            // "C:\My Tools\a.exe" -v "b c" gives the path C:\My Tools\a.exe and the arguments -v b
            // c.
            for (int n = 0; n < rcs.Length; ++n)
            {
                char cPC = rcs[n];
                if (cPC == '"')
                {
                    quot = !quot;
                    continue;
                }
                if (!quot && !sep && cPC == ' ')
                {
                    sep = true;
                    continue;
                }
                if (sep)
                    str2 += cPC;
                else
                    str += cPC;
            }

            // An odd number of quotes leaves quot set, and the command is rejected without
            // touching RunCmdPath or RunCmdArgs.
            if (quot)
            {
                err = "起動するコマンド指定で \" が閉じていません。\r\n" +
                      "（\\ によるエスケープは使用できません。）";
                return false;
            }

            aui.RunCmdPath = str;
            aui.RunCmdArgs = str2;
            err = null;
            return true;
        }
        //---
        #region ログ - 日時の書式

        bool
        InputLogDateFormat()
        {
            string msg = "日時の書式を設定します。" +
                         "\r\n\r\n（例）yyyy年M月d日ddd曜日H時m分s秒" +
                         "\r\n（参考）先頭に E を付けると英語で変換します。" +
                         "\r\n（空白にするとこの設定をリセットします）";

            // The validator follows the same rules as the stored value. An empty entry is tested
            // as the default MM/dd HH:mm:ss, and a leading E is removed before the rest is tested
            // with the invariant culture. Formatting the current time with the pattern is the
            // test; an exception shows an error and returns false.
            Func<string, MsgBoxA, bool> f = (sNew, mb) =>
            {
                IFormatProvider fmt = null;

                if (string.IsNullOrEmpty(sNew))
                {
                    sNew = "MM/dd HH:mm:ss";
                }
                else if (sNew[0] == 'E')
                {
                    fmt = CultureInfo.InvariantCulture;
                    sNew = sNew.Substring(1);
                }

                try
                {
                    DateTime.Now.ToString(sNew, fmt);
                    return true;
                }
                catch { }

                MBox(mb, "入力が不正です。");
                return false;
            };

            ref string s = ref Stgs.LogDateFormat;
            string txt = s;

            if (!InputText(this, msg, null, txt, MBIcon.Question, f, out txt))
                return false;

            // The stored text keeps any leading E, since only the validator strips it, and an
            // empty entry is saved as the default.
            if (string.IsNullOrEmpty(txt))
                txt = "MM/dd HH:mm:ss";

            // Returns true only when the stored format actually changed.
            if (txt == s) return false;

            s = txt;
            return true;
        }
        #endregion
        // ================================

        protected override void
        Dispose(bool disposing)
        {
            // The components container is released only when disposing is true, before the base
            // form's own disposal.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
