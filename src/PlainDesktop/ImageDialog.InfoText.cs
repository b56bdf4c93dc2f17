/*
 * Builds the texts shown while images load and in the detail tooltips. ImageInfo turns one history
 * entry into multi-line text: file size, dates, view count, pixel size, background colour and its
 * usage marks. ButtonTooltip then sets that text, with path and tag, on each visible thumbnail
 * button when Program.oSave.ShowTipDetail is on.
 */
using Library;
using System.Drawing;
using System.Windows.Forms;

namespace PlainDesktop {
    internal partial class ImageDialog : Form {
        /// <summary>
        /// n is zero-based, so n = 0 with total = 5 gives the counter "1 / 5".
        /// </summary>
        private static string ImageReadingText(int n, int total) {
            return "画像読み込み中… " + (n + 1).ToString() + " / " + total.ToString();
        }

        private static string ImageInfo(CViewImage vii) {
            // A FileSize of 0 is shown as "-" rather than as a size; dates go through sDateTime,
            // which also prints "-" for an unset value of 0.
            string info
                = "ファイル・サイズ: " + (vii.FileSize == 0 ? "-" : Util.sLucidSize(vii.FileSize, 1024d, 3, " バイト", "#,0"))
                + "\r\n更新日時: " + sDateTime(vii.FileDate)
                + "\r\n登録日時: " + sDateTime(vii.DateEntry)
                + "\r\n最終表示: " + sDateTime(vii.DateUse)
                + "\r\n表示回数: " + vii.Count.ToString("#,0");
            // The pixel-size line is omitted while Width is 0 or less.
            if (vii.Width > 0) {
                info += "\r\n画像サイズ: " + vii.Width.ToString("#,0") + " x " + vii.Height.ToString("#,0");
            }
            Color c = Color.FromArgb(vii.Argb);
            // Argb is unpacked into RGB components, and perceived brightness is scaled by 100 and
            // printed with one decimal.
            info += "\r\n背景 RGB: " + c.R.ToString() + "," + c.G.ToString() + "," + c.B.ToString()
                + " PB: " + (ConvertColor.PerceivedBrightness(c) * 100f).ToString("0.0");

            if (vii.SlideShow) {
                info += "\r\nスライドショー用";
            }

            if (vii.Used != null) {
                info += "\r\n使用: " + vii.Used;
            }

            return info;
        }

        private void ButtonTooltip() {
            // Stops at the smaller of IDB.Number and the history count, because UpdateItems only
            // fills that many buttons. The tip stays null when detail tips are off or a button has
            // no entry in its Tag.
            for (int i = 0; i < IDB.Number; i++) {
                if (i >= DtViewImage.Count) {
                    break;
                }

                ButtonA btView = btViews[i];
                string tip = null;
                if (Program.oSave.ShowTipDetail) {
                    CViewImage vi = (CViewImage)btView.Tag;
                    if (vi != null) {
                        tip = Program.PathLimitLen(vi.File) + "\r\n";
                        string tag = vi.Tag;
                        if (tag != null && tag != "") {
                            tip += "タグ: " + tag + "\r\n";
                        }
                        tip += ImageInfo(vi);
                    }
                }
                Program.SetTooltip(btView, tip);
            }
        }
    }
}
