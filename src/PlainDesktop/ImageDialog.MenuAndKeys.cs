/*
 * Holds the helpers behind the context menu's text boxes, the F1 key and path input.
 * NewViewImageAndAdd registers a path in the history and marks which desktop uses it.
 * ReadButtonSize turns the size text into IDB.Width and IDB.Height. TstbKeyPress sends Enter in a
 * settings text box to the matching Read method and then refreshes that box's text. CbPathText
 * gives the path from cbPath without surrounding quotes, and the OK, browse and Enter handlers all
 * use it.
 */
using Library;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PlainDesktop {
    internal partial class ImageDialog : Form {
        private static CViewImage NewViewImageAndAdd(string path) {
            CViewImage vi = Program.NewViewImageAndAdd(path);
            // Used is filled straight away so the new entry's border style and tooltip reflect its
            // desktop usage.
            string used = DesktopPanel.DesktopNameImage(path);
            vi.Used = used;

            return vi;
        }

        private void ReadButtonSize(string size, ref bool update, ref string error) {
            // ReadSize gets a third of the current screen's working area width and height, and the
            // area's width-to-height ratio. It writes IDB.Width and IDB.Height directly and
            // reports a change through update and a problem through error.
            Rectangle rect = Screen.FromControl(this).WorkingArea;

            float? retf = null;
            DesktopPanel.ReadSize(size, ref IDB.Width, ref IDB.Height, rect.Width / 3, rect.Height / 3,
                (float)rect.Width / rect.Height, ref update, ref error, false, ref retf);
        }

        internal void ShowTipDetailChanged() {
            CViewImage vii = (CViewImage)pbView.Tag;
            string tip = Program.oSave.ShowTipDetail && vii != null ? ImageInfo(vii) : null;
            tooltipA.SetTooltip(pbView, tip);

            ButtonTooltip();
            SetToolStripItem(tsmiTipDetail);
        }

        private void TstbKeyPress(object sender, KeyPressEventArgs e) {
            // Only Enter (character 13) commits a value; every other key is left to the text box.
            if (e.KeyChar != (char)13) {
                return;
            }

            contextMenuStrip.Close();
            ToolStripItem item = (ToolStripItem)sender;

            if (item == tsTbButtonNumber) {
                ReadViewButtonNumber();
            } else if (item == tsTbButtonSize) {
                ReadAndSetViewButtonSize();
            } else if (item == tsTbButtonMargin) {
                ReadViewButtonMargin();
            } else if (item == tsTbViewSize) {
                ReadAndSetViewSize();
            } else if (Program.develop) {
                MsgBoxA.MBox("TODO: tsKeyUp() !! " + item.Name);
            }

            // The box text is rewritten from the stored value, so an input that fails to parse
            // reverts to the current setting.
            SetToolStripItem(item);
            e.Handled = true;
        }

        private static void ShowHelp() {
            if (!Program.ShowHelpB("ImageDialog", null, out string error)) {
                MsgBoxA.MBox(error);
            }
        }

        private void ControlPreviewKeyDown(object sender, PreviewKeyDownEventArgs e) {
            if (e.KeyData == Keys.F1) {
                // dtHelp is static, so F1 in any control of any instance opens help at most once
                // every 5 seconds.
                if (dtHelp < DateTime.Now.AddSeconds(-5)) {
                    ShowHelp();
                    dtHelp = DateTime.Now;
                }
            }
        }

        private string CbPathText() {
            string text = cbPath.Text;

            int len = text.Length;

            // Strips one leading and/or one trailing double quote. For example "C:\a.jpg" with
            // quotes (length 10) loses both, giving Substring(1, 8). A lone quote has no end quote
            // because len > 1 fails, so it becomes an empty string.
            if (len != 0) {
                bool haveFQuote = text[0] == '"';
                bool haveEQuote = len > 1 && text[len - 1] == '"';

                if (haveFQuote | haveEQuote) {
                    len -= haveFQuote && haveEQuote ? 2 : 1;
                    text = text.Substring(haveFQuote ? 1 : 0, len);
                }
            }

            return text;
        }
    }
}
