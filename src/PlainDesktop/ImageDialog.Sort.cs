/*
 * Handles changes to the sort direction and the sort key. Each handler stores its choice in the
 * saved settings, syncs the matching menu checks and re-sorts through UpdateItems(false), which
 * keeps the typed path and tag. CompareImageSize ranks by pixel area for the image-size sort.
 */
using System;
using System.Windows.Forms.VisualStyles;
using System.Windows.Forms;

namespace PlainDesktop {
    internal partial class ImageDialog : Form {
        private static int CompareImageSize(CViewImage a, CViewImage b) {
            // Ranks the larger area first. For a 10x10 and b 20x20, 400.CompareTo(100) is 1, so a
            // sorts after b. Equal areas such as 100x100 and 200x50 compare as 0.
            return (b.Width * b.Height).CompareTo(a.Width * a.Height);
        }

        private void cxAscend_CheckedChanged(object sender, EventArgs e) {
            if (DisableEvents) {
                return;
            }

            oSave.ImageDialogSortAscend = cxAscend.Checked;
            SetToolStripItem(tsmiSortAscend);
            UpdateItems(false);
        }

        private void cbSort_SelectedIndexChanged(object sender, EventArgs e) {
            if (DisableEvents) {
                return;
            }

            int index = cbSort.SelectedIndex;
            if (index == -1) {
                return;
            }

            oSave.ImageDialogSort = (EImageSort)index;
            SetToolStripItem(tsmiFilePath);
            UpdateItems(false);
        }
    }
}
