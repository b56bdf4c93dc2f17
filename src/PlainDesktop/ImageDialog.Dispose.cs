/*
 * Frees everything the dialog owns when it is disposed: every thumbnail button and its image, the
 * preview image, and the context menu with its component container, before calling the base Form
 * disposal. DisposeImage works on either a ButtonA or a PictureBox and detaches the image from the
 * control before disposing it, so the control never keeps a disposed image.
 */
using Library;
using System.Drawing;
using System.Windows.Forms;

namespace PlainDesktop {
    internal partial class ImageDialog : Form {
        protected override void Dispose(bool disposing) {
            if (disposing) {
                foreach (ButtonA bt in btViews) {
                    DisposeImage(bt);
                    bt.Dispose();
                }
                DisposeImage(pbView);

                // components is null only if InitializeComponent never ran, so the menu is
                // released through Program.DisposeMenu only when the container exists.
                if (components != null) {
                    Program.DisposeMenu(contextMenuStrip);
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        private void DisposeImage(object btOrPb) {
            ButtonA bt = btOrPb as ButtonA;
            PictureBox pb = btOrPb as PictureBox;

            Image oImage = bt != null ? bt.Image : pb.Image;
            if (oImage != null) {
                if (bt != null) {
                    bt.Image = null;
                } else {
                    pb.Image = null;
                }
                oImage.Dispose();
            }
        }
    }
}
