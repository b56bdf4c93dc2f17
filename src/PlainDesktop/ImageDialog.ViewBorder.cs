/*
 * Maps a click in the preview-border submenu to an EViewBorder value, saves it, then restyles
 * pbView and updates the submenu's check marks.
 */
using Library;
using System;
using System.Windows.Forms;

namespace PlainDesktop {
    internal partial class ImageDialog : Form {
        private void ViewBorderDropDownItemClicked(object sender, ToolStripItemClickedEventArgs e) {
            ToolStripItem item = e.ClickedItem;
            int value = item == tsmiBorderAuto ? (int)EViewBorder.Auto : item == tsmiBorderNone ? (int)EViewBorder.None :
                item == tsmiBorderSingle ? (int)EViewBorder.Single : item == tsmiBorder3D ? (int)EViewBorder.ThreeD : -1;

            // The submenu also holds the separator tss02; clicking it yields -1 and changes
            // nothing.
            if (value != -1) {
                oSave.ImageDialogViewBorder = (EViewBorder)value;
                SetPbViewBorderStyleAndTsmiSlideShow();
                SetToolStripItem(tsmiViewBorder);
            }
        }
    }
}
