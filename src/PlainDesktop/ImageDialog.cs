/*
 * Runs a modal picker for a desktop wallpaper image, backed by a history list that is kept with
 * the saved settings. The constructor sizes and creates the thumbnail buttons. ShowDialog sets up
 * the run and fills the controls through PrepareDialog, either before showing or in the Shown
 * event. UpdateItems drops missing files, sorts the history, loads thumbnails and refills cbPath
 * and cbTag in the same order, so a combo index is also a history index. Path, tag, thumbnail and
 * radio-button changes redraw the preview, and in direct mode they apply the wallpaper at once. On
 * OK the chosen file, style and tag are written back to the caller's CImage and to the history
 * entry. DisableEvents keeps handlers from reacting while the code sets controls itself.
 */
using Library;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization;
using System.Windows.Forms;

namespace PlainDesktop {
    internal partial class ImageDialog : Form {
        /// <summary>
        /// After UpdateItems, cbPath and cbTag items and the thumbnail buttons follow this list's
        /// order, and handlers index it directly with a combo's SelectedIndex.
        /// </summary>
        internal static List<CViewImage> DtViewImage;   //プログラム終了時に登録しておくこと
        /// <summary>
        /// When set, direct-mode changes also update the current desktop's stored view and refresh
        /// this panel. It also decides which icon the dialog takes.
        /// </summary>
        internal static DesktopPanel DtPanel = null;

        /// <summary>
        /// Used both to build the open-file filter and to accept extensions in CheckPath, where the
        /// comparison ignores case.
        /// </summary>
        string[] imageExts = new string[] {
            ".jpg", ".jpeg", ".bmp", ".dib", ".png",
            ".jfif", ".jpe", ".gif", ".tif", ".tiff", ".wdp" };

        private readonly dlVoidString ShowErrorTip = Program.ShowErrorTip;
        /// <summary>
        /// -32768 means no position has been saved yet. The static values keep the last closing
        /// position for the next dialog in the same process.
        /// </summary>
        private static int locationX = -32768;
        private static int locationY;
        /// <summary>
        /// When true, PrepareDialog, which may read image files, runs in the Shown event, and the
        /// title shows a loading counter. ShowDialog clears it when Program.ImageFileReadAll is
        /// set, so preparation then happens before the window appears.
        /// </summary>
        private bool prepAfterShown = true;
        /// <summary>
        /// The order must match EImageStyle, because SetRbStyle indexes this array with the enum
        /// value. It must also match the style table in ReadRbStyle.
        /// </summary>
        private RadioButton[] rbaStyle;
        private Program.CSave oSave;
        /// <summary>
        /// While true, selection and check handlers return early. UpdateItems saves and restores
        /// the previous value, so nested calls keep an outer suppression.
        /// </summary>
        private bool DisableEvents;
        private TooltipA tooltipA;
        /// <summary>
        /// Decides whether the direct-apply checkbox and menu item may appear at all. cxDirect is
        /// shown only when this is true.
        /// </summary>
        private bool direct;

        /// <summary>
        /// LayoutDialog adds buttons as needed and never removes them, so Count can exceed
        /// IDB.Number. The extra buttons stay hidden.
        /// </summary>
        private List<ButtonA> btViews;
        private static readonly Func<int, int> DpiScl = Program.DpiScl;
        private static readonly Func<int, int> DpiUnS = Program.DpiUnS;
        /// <summary>
        /// Same object as oSave.ImageDialogButton, so edits here are what gets saved.
        /// </summary>
        private CViewButton IDB;

        /// <summary>
        /// Position i matches EImageSort value i and cbSort item i, which lets a menu click be
        /// turned into a cbSort index and back.
        /// </summary>
        private ToolStripMenuItem[] tsmiSorts;
        private dlTsiS TsiNameS = DesktopPanel.TsiNameS;
        private dlTsiS TsiName = DesktopPanel.TsiName;
        private ToolStripItem[] tsiSets;

        private CImage initialView;
        /// <summary>
        /// pbView's design-time Top, taken before LayoutDialog moves pbView. The thumbnail row is
        /// always placed at this height.
        /// </summary>
        private int btViewTop;

        private delegate string dlTsiS(ToolStripItem tsi);

        /// <summary>
        /// Number, Size and Margin are serialized. Width and Height are not, and ReadButtonSize
        /// derives them from the Size text each time the dialog is built or the size is changed.
        /// </summary>
        [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/PlainDesktop")]
        internal class CViewButton {        //表示ボタン
            [DataMember] internal int Number = 16;   //表示数
            [DataMember] internal string Size = "B, 38"; //ボタンのサイズ
            [DataMember] internal int Margin = 1;   //ボタンの隙間
            internal int Width;
            internal int Height;
        }

        /// <summary>
        /// Auto lets SetPbViewBorderStyleAndTsmiSlideShow choose from the entry's slideshow and
        /// usage state. The other values force one border style.
        /// </summary>
        internal enum EViewBorder {
            Auto,
            None,
            Single,
            ThreeD,
        }

        /// <summary>
        /// Starts at MinValue so the first F1 press always opens help.
        /// </summary>
        private static DateTime dtHelp = DateTime.MinValue;


        internal ImageDialog() {
            InitializeComponent();
            SetTooltip();

            string filter = null;
            string sAll = null;
            // Each extension adds its own filter pair, for example "*.jpg|*.jpg|", and is appended
            // to sAll as "*.jpg;*.jpeg;…". With 11 extensions, FilterIndex 12 (one-based) selects
            // the "all image files" entry that follows them.
            foreach (string exts in imageExts) {
                filter += "*" + exts + "|*" + exts + "|";
                sAll += (sAll == null ? "*" : ";*") + exts;
            }
            filter += "すべての画像ファイル|" + sAll + "|すべてのファイル(*.*)|*.*";
            openFileDialog.Filter = filter;
            openFileDialog.FilterIndex = imageExts.Length + 1;

            rbaStyle = new RadioButton[] { rbFill, rbFit, rbStretch, rbTile, rbCenter, rbSpan };
            tsmiSorts = new ToolStripMenuItem[] {
                tsmiFilePath, tsmiFileSize,
                tsmiDateUpdate, tsmiDateEntry, tsmiDateDisplay,
                tsmiCountDisplay, tsmiImageSize,
                tsmiHue, tsmiSaturation, tsmiLightness, tsmiPBrightness };
            tsiSets = new ToolStripItem[] { tsTbButtonNumber, tsTbButtonSize, tsTbButtonMargin };
            oSave = Program.oSave;
            DtViewImage = oSave.DtViewImage;
            // Older or empty settings have no button block, so defaults are created and attached
            // to the settings.
            if (oSave.ImageDialogButton == null) {
                oSave.ImageDialogButton = new CViewButton();
            }
            IDB = oSave.ImageDialogButton;
            bool update = false;
            string error = null;
            // Only the computed Width and Height matter here; the update flag and any error text
            // are ignored.
            ReadButtonSize(IDB.Size, ref update, ref error);

            btViews = new List<ButtonA>();
            // Must be taken before LayoutDialog, which moves pbView according to the saved preview
            // size.
            btViewTop = pbView.Top;

            //デザイナーで設定したコントロールとサイズ値を使用して
            //List に表示ボタンをローカルコントロールとして追加するとともに必要なサイズ値を算出して
            //固定コントロールの位置・サイズ値を再設定する。
            LayoutDialog();

            // Buttons stay hidden until UpdateItems gives them entries and sets their visibility.
            foreach (ButtonA bt in btViews) {
                bt.Hide();
            }
        }

        //呼び出し元ウィンドウ、名前、採用中の画像、ドラッグアンドドロップによる呼び出しか
        internal DialogResult ShowDialog(IWin32Window owner, string title, CImage view, bool direct) {
            // The dialog takes the desktop panel's icon only when that panel is the owner.
            Icon = (owner != null && owner == (IWin32Window)DtPanel) ? DtPanel.Icon : Properties.Resources.Icon;
            Text = title;
            initialView = view;
            this. direct = direct;

            if (Program.ImageFileReadAll) {
                prepAfterShown = false;
            }

            // Every history entry's Used text is recomputed before display, because it drives the
            // thumbnail borders, the preview border and the tooltip line.
            foreach (CViewImage vi in DtViewImage) {
                vi.Used = DesktopPanel.DesktopNameImage(vi.File);
            }

            if (!prepAfterShown) {
                PrepareDialog();
            }

            // OK is only set by btOK_Click after CheckPath accepts the path, so the code below
            // gets an existing file with an accepted extension.
            DialogResult result = ShowDialog(owner);

            if (result != DialogResult.OK) {
                return result;
            }

            // A selected list item wins over typed text; typed text has its quotes stripped.
            string file = (cbPath.SelectedItem != null) ? cbPath.SelectedItem.ToString() : CbPathText();
            string tag = (cbTag.SelectedItem != null) ? cbTag.SelectedItem.ToString() : cbTag.Text;

            ReadRbStyle(out string style, out string tile);

            view.File = file;
            view.Style = style;
            view.Tile = tile;

            // A path that is not yet in the history is registered here, so the tag always has an
            // entry to be stored on.
            CViewImage realVi = Program.GetDtViewImage(file);

            if (realVi == null) {
                realVi = NewViewImageAndAdd(file);
            }
            realVi.Tag = tag;

            return result;
        }

        private void ImageDialog_FormClosing(object sender, FormClosingEventArgs e) {
            // Size is saved in DPI-unscaled units, and PrepareDialog scales it back with DpiScl.
            // The location is kept in raw pixels in the static fields.
            oSave.ImageDialogW = DpiUnS(Width);
            oSave.ImageDialogH = DpiUnS(Height);
            locationX = Left;
            locationY = Top;
        }

        private void btOK_Click(object sender, EventArgs e) {
            string error = CheckPath(CbPathText());
            if (error != null) {
                MsgBoxA.MBox(this, error, Text);
                return;
            }

            DialogResult = DialogResult.OK;
            Close();
        }

        private void btPath_Click(object sender, EventArgs e) {
            ShowOpenFileDialog();
        }

        private void ShowOpenFileDialog() {
            string path = CbPathText();

            // The current path seeds the file dialog: a directory becomes the start folder,
            // otherwise the folder and file name are split out. Exceptions from Path on malformed
            // text are swallowed and shown only in develop mode.
            if (path != "") {
                try {
                    string initialDirectory = null;
                    string fileName = null;

                    if (Directory.Exists(path)) {
                        initialDirectory = path;
                    } else {
                        initialDirectory = Path.GetDirectoryName(path);
                        fileName = Path.GetFileName(path);
                    }

                    openFileDialog.InitialDirectory = initialDirectory;
                    openFileDialog.FileName         = fileName;
                } catch (Exception ex) {
                    if (Program.develop) {
                        MsgBoxA.MBox("btPath_Click(): " + ex.Message);
                    }
                }
            }

            openFileDialog.Title = Text;

            if (openFileDialog.ShowDialog(this) != DialogResult.OK) {
                return;
            }

            string[] files = openFileDialog.FileNames;

            if (files.Length == 0) {
                return;
            }

            // Every selected file is checked before any is added, so one bad file cancels the
            // whole batch and shows an error tip.
            foreach (string file in files) {
                string error = CheckPath(file);
                if (error != null) {
                    ShowErrorTip(this, error);
                    return;
                }
            }

            string oText = Text;

            for (int i = 0; i < files.Length; i++) {
                Text = ImageReadingText(i, files.Length);
                string file = files[i];
                // Only files not yet in the history are added, and the title shows the progress.
                int index = Program.GetDtViewImageIndex(file);

                if (index == -1) {
                    NewViewImageAndAdd(file);
                }
            }

            // init = true clears the combo texts. The first chosen file is then selected by its
            // index after sorting, which fires cbPath_SelectedIndexChanged to redraw the preview.
            UpdateItems(true);
            int selectedIndex = Program.GetDtViewImageIndex(files[0]);
            cbPath.SelectedIndex = selectedIndex;

            Text = oText;
        }

        internal void UpdateItems(bool init) {
            // The previous flag is kept so that a caller that has already disabled events still
            // has them disabled after this returns.
            bool dw = DisableEvents;
            DisableEvents = true;

            /*
             * ファイルの存在しない画像を外したりソートしてからコントロールに読み込む。
             */
            string file = CbPathText();
            // The typed path and tag are captured before the combos are cleared, so a refresh with
            // init = false can restore them.
            string tag = cbTag.Text;

            // The loop runs backwards so that RemoveAt does not shift entries that have not been
            // checked yet.
            for (int i = DtViewImage.Count - 1; i >= 0; i--) {
                if (!File.Exists(DtViewImage[i].File)) {
                    DtViewImage.RemoveAt(i);
                }
            }

            Comparison<CViewImage> comp = null;

            // Each case builds a comparison for the saved sort key and direction. Dates are stored
            // as binary longs and are turned back into DateTime before comparing.
            switch (oSave.ImageDialogSort) {
            case EImageSort.FilePath:
                comp = oSave.ImageDialogSortAscend ?
                    delegate (CViewImage a, CViewImage b) {
                        return string.Compare(b.File, a.File, true); } : new Comparison<CViewImage>(delegate (CViewImage a, CViewImage b) {
                    return string.Compare(a.File, b.File, true);
                });
                break;

            case EImageSort.FileSize:
                comp = oSave.ImageDialogSortAscend ? new Comparison<CViewImage>(delegate (CViewImage a, CViewImage b) {
                    return a.FileSize.CompareTo(b.FileSize);
                }) : delegate (CViewImage a, CViewImage b) {
                    return b.FileSize.CompareTo(a.FileSize);
                };
                break;

            case EImageSort.DateUpdate:
                comp = oSave.ImageDialogSortAscend ? new Comparison<CViewImage>(delegate (CViewImage a, CViewImage b) {
                    return (DateTime.FromBinary(a.FileDate)).CompareTo(DateTime.FromBinary(b.FileDate));
                }) : delegate (CViewImage a, CViewImage b) {
                    return (DateTime.FromBinary(b.FileDate)).CompareTo(DateTime.FromBinary(a.FileDate));
                };
                break;

            case EImageSort.DateEntry:
                comp = oSave.ImageDialogSortAscend ? new Comparison<CViewImage>(delegate (CViewImage a, CViewImage b) {
                    return (DateTime.FromBinary(a.DateEntry)).CompareTo(DateTime.FromBinary(b.DateEntry));
                }) : delegate (CViewImage a, CViewImage b) {
                    return (DateTime.FromBinary(b.DateEntry)).CompareTo(DateTime.FromBinary(a.DateEntry));
                };
                break;

            case EImageSort.DateDisplay:
                comp = oSave.ImageDialogSortAscend ? new Comparison<CViewImage>(delegate (CViewImage a, CViewImage b) {
                    // Entries with the same last-display time are ordered by registration time.
                    // Two never-displayed entries, for example, fall back to DateEntry.
                    return a.DateUse != b.DateUse ?
                    (DateTime.FromBinary(a.DateUse)).CompareTo(DateTime.FromBinary(b.DateUse)) :
                    (DateTime.FromBinary(a.DateEntry)).CompareTo(DateTime.FromBinary(b.DateEntry));
                }) : delegate (CViewImage a, CViewImage b) {
                    return a.DateUse != b.DateUse ?
                    (DateTime.FromBinary(b.DateUse)).CompareTo(DateTime.FromBinary(a.DateUse)) :
                    (DateTime.FromBinary(b.DateEntry)).CompareTo(DateTime.FromBinary(a.DateEntry));
                };
                break;

            case EImageSort.CountDisplay:
                comp = oSave.ImageDialogSortAscend ? new Comparison<CViewImage>(delegate (CViewImage a, CViewImage b) {
                    // Equal view counts are ordered by registration time, in the same direction.
                    return a.Count != b.Count ?
                    a.Count.CompareTo(b.Count) :
                    (DateTime.FromBinary(a.DateEntry)).CompareTo(DateTime.FromBinary(b.DateEntry));
                }) : delegate (CViewImage a, CViewImage b) {
                    return a.Count != b.Count ?
                    b.Count.CompareTo(a.Count) :
                    (DateTime.FromBinary(b.DateEntry)).CompareTo(DateTime.FromBinary(a.DateEntry));
                };
                break;

            case EImageSort.ImageSize:
                comp = oSave.ImageDialogSortAscend ? new Comparison<CViewImage>(delegate (CViewImage a, CViewImage b) {
                    // CompareImageSize ranks larger areas first, so swapping its arguments gives
                    // smallest-first when ascending is on.
                    return CompareImageSize(b, a);
                }) : delegate (CViewImage a, CViewImage b) {
                    return CompareImageSize(a, b);
                };
                break;

            case EImageSort.Hue:
            case EImageSort.Saturation:
            case EImageSort.Lightness:
                // Hue, saturation and lightness share one comparison, which picks the component
                // from the saved sort key on every call. Colours are converted with a scale of
                // 1000, and identical Argb values return 0 without any conversion.
                comp = new Comparison<CViewImage>(delegate (CViewImage a, CViewImage b) {
                    if (a.Argb == b.Argb) {
                        return 0;
                    }
                    Color cA = Color.FromArgb(a.Argb);
                    Color cB = Color.FromArgb(b.Argb);
                    ConvertColor.HslFromColor(cA, out double aH, out double aS, out double aL, 1000d);
                    ConvertColor.HslFromColor(cB, out double bH, out double bS, out double bL, 1000d);
                    double dA = 0, dB = 0;

                    switch (oSave.ImageDialogSort) {
                    case EImageSort.Hue:
                        dA = aH;
                        dB = bH;
                        break;

                    case EImageSort.Saturation:
                        dA = aS;
                        dB = bS;
                        break;

                    case EImageSort.Lightness:
                        dA = aL;
                        dB = bL;
                        break;

                    default:
                        break;
                    }
                    // A smaller value returns 1, so larger values come first. For example, aL =
                    // 200 and bL = 700 give 1 and a sorts after b; with ascending on, the sign
                    // flips to -1.
                    int retv = dA == dB ? 0 : dA < dB ? 1 : -1;

                    if (oSave.ImageDialogSortAscend) {
                        retv *= -1;
                    }

                    return retv;
                });
                break;

            case EImageSort.PBrightness:
                // Same scheme as the HSL cases, using perceived brightness: larger first unless
                // ascending.
                comp = new Comparison<CViewImage>(delegate (CViewImage a, CViewImage b) {
                    if (a.Argb == b.Argb) {
                        return 0;
                    }
                    Color cA = Color.FromArgb(a.Argb);
                    Color cB = Color.FromArgb(b.Argb);
                    float dA = ConvertColor.PerceivedBrightness(cA);
                    float dB = ConvertColor.PerceivedBrightness(cB);
                    int retv = dA == dB ? 0 : dA < dB ? 1 : -1;

                    if (oSave.ImageDialogSortAscend) {
                        retv *= -1;
                    }

                    return retv;
                });
                break;

            default:
                break;
            }

            DtViewImage.Sort(comp);

            string oText = Text;
            // With Number 16 and 5 history entries this is 5: five buttons get images, and the
            // title counts "1 / 5" to "5 / 5".
            int imageMaxOfText = Math.Min(IDB.Number, DtViewImage.Count);

            //btViews と DtViewImage の数が必ず一致しているとは限らないので DtViewImage に
            //収まる分のみ画像を設定する（btViewClick() で Tag の内容を参照する）
            for (int i = 0; i < IDB.Number; i++) {
                // LayoutDialog grows btViews to at least IDB.Number buttons, so this index is in
                // range. Buttons past the history end get a null entry, which clears their image
                // and Tag.
                ButtonA bt = btViews[i];

                if (prepAfterShown && i < imageMaxOfText) {
                    Text = ImageReadingText(i, imageMaxOfText);
                }

                CViewImage vi = null;

                if (i < DtViewImage.Count) {
                    vi = DtViewImage[i];
                    // The bitmap is loaded only the first time an entry is shown; later refreshes
                    // reuse it.
                    if (vi.Bitmap == null) {
                        Program.ReadImageFile(vi);
                    }
                }
                SetPictureBox(bt, vi);
            }

            // Runs after the loop because ButtonTooltip reads each button's Tag, which
            // SetPictureBox has just set.
            ButtonTooltip();

            string[] paths = new string[DtViewImage.Count];
            string[] tags = new string[DtViewImage.Count];

            for (int i = 0; i < DtViewImage.Count; i++) {
                CViewImage vi = DtViewImage[i];
                paths[i] = vi.File;
                // Null tags become empty strings so cbTag keeps exactly one item per history
                // entry, in the same order as cbPath.
                tags[i] = vi.Tag ?? "";
            }

            cbPath.Items.Clear();
            cbTag.Items.Clear();
            cbPath.Items.AddRange(paths);
            cbTag.Items.AddRange(tags);

            // init clears both texts. Otherwise the typed path is matched again after the sort: an
            // unknown path is restored as text, and a known one is selected, keeping the typed tag
            // as text if it differs from the stored tag.
            if (init) {
                cbPath.Text = null;
                cbTag.Text  = null;
            } else {
                int index = Program.GetDtViewImageIndex(file);

                if (index == -1) {
                    cbPath.Text = file;
                    cbTag.Text = tag;
                } else {
                    cbPath.SelectedIndex = index;

                    if (DtViewImage[index].Tag == tag) {
                        cbTag.SelectedIndex = index;
                    } else {
                        cbTag.Text = tag;
                    }
                }
            }

            for (int i = 0; i < IDB.Number; i++) {
                // A button is visible only if it falls within both the configured count and the
                // history size.
                btViews[i].Visible = (i < imageMaxOfText && DtViewImage[i] != null);
            }

            // The title was only replaced by the loading counter when prepAfterShown is true.
            if (prepAfterShown) {
                Text = oText;
            }

            DisableEvents = dw;
        }

        private static string sDateTime(long date) {
            // 0 marks a date that was never set and prints as "-".
            if (date != 0) {
                return DesktopPanel.sDateTime(DateTime.FromBinary(date));
            }

            return "-";
        }

        //vii を最優先（ファイルチェックはしない）
        //vii が null で file が有効ならファイルチェックして見つからないときは新規登録
        internal bool DrawAndSetTipPbView(CViewImage vii, string file, bool search) {
            string tip = null;

            // When an entry is given its File overrides the file argument, and no lookup or file
            // check is done beyond the change test below.
            if (vii != null) {
                file = vii.File;
            }

            if (file != null && file != "") {
                // The history is searched only when no entry was passed and search is true. A path
                // that is still unknown after that is registered as a new entry.
                if (vii == null & search) {
                    vii = Program.GetDtViewImage(file);
                }

                if (vii == null) {
                    vii = NewViewImageAndAdd(file);
                } else {
                    //ファイル情報が異なる場合読み直し
                    bool exists = false;
                    // The old size and date are compared with fresh file information; the bitmap
                    // is reread only when the file exists and either value changed.
                    long oLen = vii.FileSize, oDate = vii.FileDate;

                    if (DesktopPanel.GetImageFileInfo(file, ref exists, ref vii.FileSize, ref vii.FileDate)) {
                        if (exists && (vii.FileSize != oLen || vii.FileDate != oDate)) {
                            Program.ReadImageFile(vii);
                        }
                    }
                }

                // In develop mode the detail tooltip is shown even when detail tips are off.
                if (oSave.ShowTipDetail || Program.develop) {
                    if (vii != null) {
                        tip = ImageInfo(vii);
                    }
                }
            }

            // Also sets pbView.Tag, which the slideshow toggle, border logic and view-size change
            // read later.
            SetPictureBox(pbView, vii);
            Program.SetTooltip(pbView, tip);

            return false;
        }

        private void cbPath_SelectedIndexChanged(object sender, EventArgs e) {
            if (DisableEvents) {
                return;
            }
            int index = cbPath.SelectedIndex;
            if (index == -1) {
                return;
            }
            // Both combos share indices, so the tag combo follows the path selection. Events are
            // suppressed so its handler does not run this work a second time.
            DisableEvents = true;
            cbTag.SelectedIndex = index;
            DisableEvents = false;

            CViewImage vii = DtViewImage[index];

            DrawAndSetTipPbView(vii, null, false);
            ApplyViewIfDirect();
        }

        private void cbTag_SelectedIndexChanged(object sender, EventArgs e) {
            if (DisableEvents) {
                return;
            }
            int index = cbTag.SelectedIndex;
            if (index == -1) {
                return;
            }

            CViewImage vii = DtViewImage[index];

            // Mirror of cbPath_SelectedIndexChanged: the path combo follows without re-entering
            // its handler.
            DisableEvents = true;
            cbPath.SelectedIndex = index;
            DisableEvents = false;

            DrawAndSetTipPbView(vii, null, false);
            ApplyViewIfDirect();
        }

        private void ImageDialog_SizeChanged(object sender, EventArgs e) {
            SetVisibleControl();
        }

        private void cbPath_KeyDown(object sender, KeyEventArgs e) {
            if (e.KeyData != Keys.Return) {
                // Any key other than Enter clears the tag text while no list item is selected, so
                // edited path text does not keep a stale tag.
                if (cbPath.SelectedItem == null) {
                    cbTag.Text = null;
                }
                return;
            }

            // Enter is consumed here so it triggers only the preview below.
            e.Handled = true;
            e.SuppressKeyPress = true;

            string file = CbPathText();
            string error = CheckPath(file);
            if (error != null) {
                ShowErrorTip(this, error);
                return;
            }

            // search = true reuses an existing history entry for the typed path and registers the
            // path otherwise.
            DrawAndSetTipPbView(null, file, true);
            ApplyViewIfDirect();
        }

        private void cbTag_KeyDown(object sender, KeyEventArgs e) {
            if (e.KeyData != Keys.Return) {
                return;
            }

            e.Handled = true;
            e.SuppressKeyPress = true;

            string file = CbPathText();
            string tag = cbTag.Text;
            string error = CheckPath(file);
            if (error != null) {
                ShowErrorTip(this, error);
                return;
            }

            CViewImage vii = Program.GetDtViewImage(file);
            if (vii == null) {
                vii = NewViewImageAndAdd(file);
            }
            vii.Tag = tag;

            UpdateItems(false);
            int index = Program.GetDtViewImageIndex(file);
            cbPath.SelectedIndex = index;
        }

        private void SetRbStyle(CImage view) {
            // Relies on EImageStyle values lining up with the rbaStyle order.
            EImageStyle style = Program.DtImageViewStyle(view);
            rbaStyle[(int)style].Checked = true;
        }

        private void ReadRbStyle(out string style, out string tile) {
            // index is the first checked radio button, in rbaStyle order.
            int index = 0;
            for (; index < rbaStyle.Length; index++) {
                if (rbaStyle[index].Checked) {
                    break;
                }
            }

            // Fill gives "10", Fit "6", Stretch "2", Span "22". Tile and Center both give "0" and
            // differ only in tile: rbTile (index 3) gives "1", every other button gives "0".
            style = new string[] { "10", "6", "2", "0", "0", "22" }[index];
            tile = index == 3 ? "1" : "0";
        }

        private void btDeleteHistory_Click(object sender, EventArgs e) {
            DeleteHistory();
        }

        private void DeleteHistory() {
            // Holding Shift clears the whole history after confirmation. Otherwise only the
            // selected entry is removed, and its cbPath index is also its history index.
            if (ModifierKeys == Keys.Shift) {
                if (MsgBoxA.MBox(this, "履歴の全項目を削除します。", MsgBoxA.MBBtns.OKCancel) != DialogResult.OK) {
                    return;
                }
                DtViewImage.Clear();
            } else {
                int index = cbPath.SelectedIndex;
                if (index == -1) {
                    return;
                }
                DtViewImage.RemoveAt(index);
            }

            // init = true also clears the path and tag texts, because the removed entry may have
            // been the one shown.
            UpdateItems(true);
        }

        private void btCancel_Click(object sender, EventArgs e) {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private string CheckPath(string file) {
            // Checks run in order: empty path, missing extension, extension not listed, file not
            // found; null means the path is accepted. For example "a.txt" fails on its extension,
            // while "A.JPG" passes the list check because case is ignored.
            if (file == "") {
                return "パス（画像ファイル）が指定されていません。";
            }

            try {
                string ext = Path.GetExtension(file);
                if (ext == "") {
                    return "拡張子のないファイルは指定できません。";
                }

                if (Array.Find(imageExts, delegate (string x) { return string.Compare(x, ext, true) == 0; }) == null) {
                    return "指定可能な画像ファイルではありません。\r\n拡張子 " + ext + " のファイルは指定できません。";
                }

                if (!File.Exists(file)) {
                    return "ファイルがありません。\r\n" + file;
                }
            } catch (Exception ex) {
                return "パスが不正です。" + ex.Message;
            }

            return null;
        }

        private void SetTooltip() {
            // Uses the program-wide tooltip object, which ShowTipDetailChanged also uses for the
            // preview.
            tooltipA = Program.TipA;
            tooltipA.SetTooltip(lbPath, "[↑], [↓] キーでも選択を変えられます。\r\n直接入力する場合は [Enter] キーで画像を\r\n表示します。");
            tooltipA.SetTooltip(btDeleteHistory, "選択している画像の履歴を削除します。\r\n全画像の履歴を削除するには［Shift］\r\nキーを押しながら操作します。");
            tooltipA.SetTooltip(lbTag, "[Enter] キーで［OK］を押さなくても\r\nタグを更新します。");
            tooltipA.SetTooltip(cbSort, "画像項目の並び順を設定します。");
            tooltipA.SetTooltip(tsmiDeleteHist, "選択している画像の履歴を削除します。\r\n全画像の履歴を削除するには［Shift］\r\nキーを押しながら操作します。");
            tooltipA.SetTooltip(tsmiSlideShow, "ファイルがスライドショー用であることを設定または解除\r\nします。（通常この項目を使うことはないでしょう。）");
            tooltipA.SetTooltip(tsmiPBrightness, "PB: Perceived Brightness\r\n色相を考慮した見た目の明るさ。");
            tooltipA.SetTooltip(tsmiTipDetail, "ツールチップで詳細を表示します。\r\n対象はデスクトップ(設定)切替ボタン、\r\n画像選択ダイアログの画像表示など。");
            tooltipA.SetTooltip(tsTbButtonNumber, "画像選択ボタン(小さい画像表示)数。");
            tooltipA.SetTooltip(tsTbButtonSize, "画像選択ボタンのサイズ\r\n“幅、高さ”または“幅：高さ”で画素数を指定。\r\n“幅：高さ”では幅と高さの比率を固定します。\r\nどちらかを A にするとワーキングエリアの比率、\r\nB で 1:1、C で 4:3、D で √2:1、E で 3:2、F で\r\n黄金比、G で 16:9 にします。V を前に付けると\r\n幅と高さの比率が入れ替わります。");
            tooltipA.SetTooltip(tsTbButtonMargin, "画像選択ボタンの隙間を画素数で指定。");
            tooltipA.SetTooltip(tsTbViewSize, "選択画像確認表示の大きさを画素数で指定。");
            tooltipA.SetTooltip(tsmiBorderAuto, "何れかのデスクトップ用に設定されている場合\r\nシングル枠、スライドショー時は 3D 枠。");
            tooltipA.SetTooltip(rbFill, "デスクトップに合わせて拡大/縮小し、隙間なく表示する。\r\n上下、または、左右がはみ出し、切れる場合がある。");
            tooltipA.SetTooltip(rbFit, "デスクトップに合わせて拡大/縮小し、画像全体を表示する。\r\n上下、または、左右が空く場合がある。");
            tooltipA.SetTooltip(rbStretch, "デスクトップに合わせて拡大/縮小し、画像全体を表示する。\r\n縦横の拡大率/縮小率が異なる場合がある。");
            tooltipA.SetTooltip(rbTile, "画像がデスクトップより小さい場合は、敷き詰める。");
            tooltipA.SetTooltip(rbSpan, "マルチ・ディスプレー環境で、マルチ・ディスプレー\r\n全体を 1 つのディスプレーとみなして表示する。");
        }

        private void cxDirect_CheckedChanged(object sender, EventArgs e) {
            // There is no DisableEvents check, so the programmatic change in PrepareDialog also
            // saves the value and relayouts.
            oSave.ImageDialogDirect = cxDirect.Checked;
            SetToolStripItem(tsmiDirect);
            SetDirect();
        }

        private void SetDirect() {
            bool direct = cxDirect.Checked;
            // Direct mode hides OK and relabels Cancel as a close button, because changes are
            // already applied.
            btOK.Visible = !direct;
            btCancel.Text = direct ? "閉じる" : "キャンセル";
            SetVisibleControl();
        }

        /// ウィンドウの幅に収まらないコントロールは隠す。
        private void SetVisibleControl() {
            //btPath cbSort cxAscend
            foreach (Control c in new Control[] { cxAscend, cbSort, btPath }) {
                // These controls are anchored to the right, so they move left as the dialog
                // narrows; each is hidden once its left edge reaches cbTag.
                c.Visible = c.Left > cbTag.Right;
            }

            //gb
            gbImageStyle.Visible = ClientSize.Width > gbImageStyle.Right;

            //cxDirect
            bool direct = cxDirect.Checked;
            // btA is the button whose left edge limits the bottom row: Cancel in direct mode,
            // where OK is hidden, and OK otherwise.
            Button btA = direct ? btCancel : btOK;
            Button btB = direct ? btOK : btCancel;
            // The direct checkbox appears only for a dialog opened in direct-capable mode and only
            // while it fits left of btA.
            cxDirect.Visible = this.direct && btA.Left > cxDirect.Right;

            //btDeleteHistory lbHistory
            bool show = btA.Left > btDeleteHistory.Right;
            btDeleteHistory.Visible = show;
            lbHistory.Visible = show;

            //btCancel btOK
            if (!direct) {
                // OK normally sits left of Cancel with the same gap Cancel has to the right edge.
                // With the design-time layout that is 375 - 65 - 7 = 303, clear of pbView's right
                // edge at 108. When it would overlap pbView, Cancel is hidden and OK takes
                // Cancel's place.
                show = btB.Left - btA.Width - (ClientSize.Width - btB.Right) > pbView.Right;

                btB.Visible = show;
                btA.Left = show ? btB.Left - btA.Width - (ClientSize.Width - btB.Right) : btB.Right - btA.Width;
            }
        }

        private void RadioButtonCheckedChanged(object sender, EventArgs e) {
            if (DisableEvents) {
                return;
            }
            // CheckedChanged fires for both the button being unchecked and the one being checked;
            // acting only on the checked one applies the change once.
            if (((RadioButton)sender).Checked) {
                ApplyViewIfDirect();
            }
        }

        private void ApplyViewIfDirect() {
            if (cxDirect.Checked) {
                // Builds the view from the current path text and radio buttons, not from the
                // selected list item.
                CImage view = new CImage {
                    File = CbPathText()
                };
                ReadRbStyle(out view.Style, out view.Tile);

                CImage dw = DesktopPanel.CurrentDesktopView(false, false) as CImage;

                // It is applied only when the file (ignoring case), style or tile differs from the
                // current desktop view, or when there is no current image view.
                if (dw == null || string.Compare(view.File, dw.File, true) != 0
                    || view.Style != dw.Style || view.Tile != dw.Tile) {
                    bool dtPanel = DtPanel != null;

                    // With a desktop panel open, the current desktop's stored view is replaced
                    // before the wallpaper is set, and the panel is refreshed afterwards.
                    if (dtPanel) {
                        DesktopPanel.CDesktop desktop = DesktopPanel.GetDesktop(Program.CurrentDesktopGuid);

                        if (desktop != null) {
                            desktop.View = view;
                        }
                    }

                    Program.SetWallPaperImage(view, 3);

                    if (dtPanel) {
                        DtPanel.UpdateDesktopPanel();
                    }
                }
            }
        }

        private void contextMenuStrip_Opening(object sender, System.ComponentModel.CancelEventArgs e) {
            // Items that act on the selected entry are disabled while nothing is selected. The
            // style checks are copied from the radio buttons each time the menu opens.
            bool selected = cbPath.SelectedIndex >= 0;

            tsmiDeleteHist.Enabled = selected;
            tsmiSlideShow.Enabled = selected;
            tsmiStyFill.Checked = rbFill.Checked;
            tsmiStyFit.Checked = rbFit.Checked;
            tsmiStyStretch.Checked = rbStretch.Checked;
            tsmiStyTile.Checked = rbTile.Checked;
            tsmiStyCenter.Checked = rbCenter.Checked;
            tsmiStySpan.Checked = rbSpan.Checked;
            // The advanced submenu appears only with Shift held, in develop mode or when the
            // Adjust setting is on.
            bool adjust = ModifierKeys == Keys.Shift || Program.develop || Program.oSave.Adjust;
            tss01.Visible = adjust;
            tsmiAdjust.Visible = adjust;
        }

        /// <summary>
        /// Also wired to the DropDownItemClicked of the sort, style and adjust submenus, so one
        /// handler serves both levels.
        /// </summary>
        private void contextMenuStrip_ItemClicked(object sender, ToolStripItemClickedEventArgs e) {
            ToolStripItem item = e.ClickedItem;

            // Clicking a submenu parent or a separator does nothing.
            if (item == tsmiSort || item == tsmiAdjust || item is ToolStripSeparator) {
                return;
            }

            if (item == tsmiSortAscend) {
                // Toggling the checkbox runs cxAscend_CheckedChanged, which saves the direction
                // and re-sorts.
                cxAscend.Checked = !cxAscend.Checked;
            } else if (
                item == tsmiFilePath || item == tsmiFileSize ||
                item == tsmiDateUpdate || item == tsmiDateDisplay ||
                item == tsmiDateEntry ||
                item == tsmiCountDisplay || item == tsmiImageSize ||
                item == tsmiHue || item == tsmiSaturation ||
                item == tsmiLightness || item == tsmiPBrightness) {
                contextMenuStrip.Close();
                // The menu item's position in tsmiSorts equals the cbSort index; setting it runs
                // cbSort_SelectedIndexChanged.
                int index = Array.FindIndex(tsmiSorts, delegate (ToolStripMenuItem t) { return t == item; });
                cbSort.SelectedIndex = index;
            } else if (item == tsmiPath) {
                contextMenuStrip.Close();
                ShowOpenFileDialog();
            } else if (item == tsmiStyle) {
                //何もしない
            } else if (item == tsmiStyFill) {
                rbFill.Checked = true;
            } else if (item == tsmiStyFit) {
                rbFit.Checked = true;
            } else if (item == tsmiStyStretch) {
                rbStretch.Checked = true;
            } else if (item == tsmiStyTile) {
                rbTile.Checked = true;
            } else if (item == tsmiStyCenter) {
                rbCenter.Checked = true;
            } else if (item == tsmiStySpan) {
                rbSpan.Checked = true;
            } else if (item == tsmiDeleteHist) {
                DeleteHistory();
            } else if (item == tsmiDirect) {
                cxDirect.Checked = !cxDirect.Checked;
            } else if (item == tsmiSlideShow) {
                // The slideshow flag belongs to the entry in the preview, not to the selected
                // combo item.
                CViewImage vii = (CViewImage)pbView.Tag;
                if (vii != null) {
                    vii.SlideShow = !vii.SlideShow;
                    SetPbViewBorderStyleAndTsmiSlideShow();
                }
            } else if (item == tsmiTipDetail) {
                // Returns without the common refresh below.
                Program.SwitchShowTipDetail();
                return;
            } else if (item == tsmiHelp) {
                contextMenuStrip.Close();
                ShowHelp();
                return;
            } else if (item == tsmiSet) {
                // The Set item applies all four text boxes in turn.
                ReadViewButtonNumber();
                ReadAndSetViewButtonSize();
                ReadViewButtonMargin();
                ReadAndSetViewSize();
            } else if (Program.develop) {
                contextMenuStrip.Close();
                MsgBoxA.MBox("contextMenuStrip_ItemClicked: !!! " + item.Name);
            }

            // Refreshes the clicked item's check or text from the saved state.
            SetToolStripItem(item);
        }

        private void SetToolStripItem(ToolStripItem item) {
            // null refreshes a fixed list of stateful items, which PrepareDialog uses once after
            // filling the controls.
            if (item == null) {
                foreach (ToolStripItem i in new ToolStripItem[] {
                    tsmiSortAscend, tsmiFilePath, tsmiTipDetail, tsmiDirect, tsTbButtonNumber,
                    tsTbButtonSize, tsTbButtonMargin, tsTbViewSize, tsmiViewBorder }) {
                    SetToolStripItem(i);
                }

                return;
            }

            // Items without their own check or text fall into this empty branch.
            if (item == tsmiPath ||
                item == tsmiSort ||
                item == tsmiStyle ||
                item == tsmiStyFill || item == tsmiStyFit || item == tsmiStyStretch ||
                item == tsmiStyTile || item == tsmiStyCenter || item == tsmiStySpan ||
                item == tsmiDeleteHist || item == tsmiSlideShow || item == tsmiAdjust) {
            } else if (item == tsmiSortAscend) {
                tsmiSortAscend.Checked = oSave.ImageDialogSortAscend;

            } else if (item == tsmiFilePath || item == tsmiFileSize ||
                item == tsmiDateUpdate || item == tsmiDateDisplay ||
                item == tsmiDateEntry ||
                item == tsmiCountDisplay || item == tsmiImageSize ||
                item == tsmiHue || item == tsmiSaturation ||
                item == tsmiLightness || item == tsmiPBrightness) {
                // Any sort item refreshes every sort check, so exactly one matches the saved key.
                for (int i = 0; i < tsmiSorts.Length; i++) {
                    tsmiSorts[i].Checked = (i == (int)oSave.ImageDialogSort);
                }
            } else if (item == tsmiTipDetail) {
                tsmiTipDetail.Checked = Program.oSave.ShowTipDetail;
            } else if (item == tsmiDirect) {
                tsmiDirect.Checked = Program.oSave.ImageDialogDirect;
            } else if (item == tsTbButtonNumber) {
                // The box text is the label from TsiNameS followed by the value. The Read methods
                // split it at the first half- or full-width space and require two parts.
                item.Text = TsiNameS(item) + IDB.Number.ToString();
            } else if (item == tsTbButtonSize) {
                item.Text = TsiNameS(item) + IDB.Size;
            } else if (item == tsTbButtonMargin) {
                item.Text = TsiNameS(item) + IDB.Margin.ToString();
            } else if (item == tsTbViewSize) {
                item.Text = TsiNameS(item) + oSave.ImageDialogViewSize.ToString();
            } else if (item == tsmiSet) {
                foreach (ToolStripItem i in tsiSets) {
                    SetToolStripItem(i);
                }
            } else if (item == tsmiViewBorder) {
                EViewBorder iviewBorder = oSave.ImageDialogViewBorder;
                tsmiBorderAuto.Checked = iviewBorder == EViewBorder.Auto;
                tsmiBorderNone.Checked = iviewBorder == EViewBorder.None;
                tsmiBorderSingle.Checked = iviewBorder == EViewBorder.Single;
                tsmiBorder3D.Checked = iviewBorder == EViewBorder.ThreeD;
                // The parent item is checked only for Auto.
                tsmiViewBorder.Checked = tsmiBorderAuto.Checked;
            } else if (Program.develop) {
                MsgBoxA.MBox("SetTsiTooltip(): " + item.Name);
            }
        }

        private void SetPbViewBorderStyleAndTsmiSlideShow() {
            CViewImage vi = (CViewImage)pbView.Tag;
            bool inUse = vi != null && vi.Used != null;
            bool slideShow = vi != null && vi.SlideShow;
            EViewBorder border = oSave.ImageDialogViewBorder;
            // Auto gives 3D for a slideshow entry, single for an entry used by a desktop, and none
            // otherwise. The explicit settings map directly.
            pbView.BorderStyle = border == EViewBorder.Auto ?
                (slideShow ? BorderStyle.Fixed3D : (inUse ? BorderStyle.FixedSingle : BorderStyle.None)) :
                (border == EViewBorder.ThreeD ? BorderStyle.Fixed3D : (border == EViewBorder.Single ? BorderStyle.FixedSingle : BorderStyle.None));

            tsmiSlideShow.Checked = slideShow;
        }

        //vii が実際にファイルに保存されている項目であることを前提
        internal void UpdateView(CViewImage vii) {
            // Acts only in visible direct mode, and only while both combos have a selection;
            // otherwise the dialog's state is left alone.
            if (cxDirect.Visible && cxDirect.Checked) {
                /*
                 * DtPanel から UpdateView() によって変更された画像項目をコントロールに反映させる
                 * cbPath の項目の選択で cbTag も更新される
                 */

                if (cbPath.SelectedIndex == -1 || cbTag.SelectedIndex == -1) {
                    return;
                }

                // Reloads and re-sorts the history, then reselects the changed entry; the
                // selection handler refreshes tag and preview.
                UpdateItems(true);
                int index = Program.GetDtViewImageIndex(vii.File);
                if (index != -1) {
                    cbPath.SelectedIndex = index;
                }
            }
        }

        private void SetPictureBox(Control control, CViewImage vii) {
            PictureBox pb = control as PictureBox;
            ButtonA bt = control as ButtonA;

            // The old image is kept so it can be disposed after the new one is in place, so the
            // control never shows a disposed image.
            Image oImage = bt != null ? bt.Image : pb.Image;
            Bitmap bmp = null;
            // Tag is set even when vii is null, which clears the entry that button clicks and
            // tooltips read.
            control.Tag = vii;
            if (vii != null && vii.Bitmap != null) {
                // The image is resized to the control's size, with the last argument true for the
                // thumbnails and false for the preview.
                bmp = Util.ResizeAndTrimImage(vii.Bitmap, control.Size,
                    control != pbView
                );
            }

            if (bt != null) {
                bt.Image = bmp;
                if (vii != null) {
                    // The button border reflects the entry: cross for a slideshow entry, outset
                    // for one in use, inset otherwise. It is left unchanged when vii is null.
                    bt.BorderStyle = vii.SlideShow ? EBorder.FixCross : vii.Used != null ? EBorder.FixOut : EBorder.Inside;
                }
            } else {
                pb.Image = bmp;
                SetPbViewBorderStyleAndTsmiSlideShow();
            }

            if (oImage != null) {
                oImage.Dispose();
            }
        }

        private void btViewClick(object sender, EventArgs e) {
            // The button's entry is looked up again by file. Selecting it in cbPath runs the usual
            // path handler, which updates the tag and preview.
            int index = Program.GetDtViewImageIndex(((CViewImage)((ButtonA)sender).Tag).File);
            if (index != -1) {
                cbPath.SelectedIndex = index;
            }
        }

        /// 表示ボタン数を得る。
        private bool ReadViewButtonNumber() {
            ToolStripTextBox tstb = tsTbButtonNumber;
            int oNumber = IDB.Number;
            // Splits into at most two parts at the first ASCII or ideographic space; text without
            // a space is rejected.
            string[] split = tstb.Text.Split(new char[] { ' ', '　' }, 2);

            if (split.Length != 2) {
                ShowErrorTip(this, TsiNameS(tstb) + "入力が不正です。値: " + tstb.Text);
                return false;
            }
            bool update = false;

            // The accepted range is 0 to 32, and update reports whether the stored number changed.
            if (!DesktopPanel.ParseInt(tstb, true, ref IDB.Number, 0, 32, ref update, TsiNameS(tstb))) {
                return false;
            }
            if (update) {
                LayoutDialog();
                // Only a larger count needs UpdateItems, to load images into the newly added
                // buttons; a smaller count only needs the relayout.
                if (IDB.Number > oNumber) {
                    UpdateItems(false);
                }
            }

            return true;
        }

        /// ボタンのサイズを得る。
        private bool ReadAndSetViewButtonSize() {
            ToolStripTextBox tstb = tsTbButtonSize;
            int oWidth = IDB.Width;
            int oHeight = IDB.Height;

            string[] split = tstb.Text.Split(new char[] { ' ', '　' }, 2);

            string error = null;

            if (split.Length != 2) {
                error = "入力が不正です。値: " + tstb.Text;
            } else {
                bool update = false;
                // Only the text after the label is parsed. The Size text is stored only when the
                // parse changed the computed dimensions.
                ReadButtonSize(split[1], ref update, ref error);
                if (update) {
                    IDB.Size = split[1];
                    LayoutDialog();

                    // When the buttons grow, the current thumbnails are disposed and rebuilt at
                    // the new size; shrinking keeps them.
                    if (IDB.Width > oWidth || IDB.Height > oHeight) {
                        foreach (ButtonA bt in btViews) {
                            DisposeImage(bt);
                        }

                        UpdateItems(false);
                    }
                }
            }

            if (error != null) {
                ShowErrorTip(this, TsiNameS(tstb) + error);
            } else {
                // On success a size notice may be shown for the new dimensions.
                Program.ShowImageSizeTipIf(this, IDB.Width, IDB.Height);
            }

            return error == null;
        }

        private bool ReadViewButtonMargin() {
            ToolStripTextBox tstb = tsTbButtonMargin;
            string[] split = tstb.Text.Split(new char[] { ' ', '　' }, 2);

            if (split.Length != 2) {
                ShowErrorTip(this, TsiNameS(tstb) + "入力が不正です。値: " + tstb.Text);
                return false;
            }
            bool update = false;

            // Accepts -3 to 100, so neighbouring buttons may overlap by up to 3 pixels.
            if (!DesktopPanel.ParseInt(tstb, true, ref IDB.Margin, -3, 100, ref update, TsiName(tstb))) {
                return false;
            }
            if (update) {
                LayoutDialog();
            }

            return true;
        }

        //追加抜去をそのたびに Suspend 操作
        private void LayoutDialog() {
            Size size = new Size(IDB.Width, IDB.Height);
            int top = cbPath.Top;

            SuspendLayout();

            // Runs to the larger of the configured count and the existing buttons, so surplus
            // buttons are also updated (they end up hidden). New buttons get tab order after
            // btPath, the click handler and F1 handling.
            for (int i = 0; i < Math.Max(IDB.Number, btViews.Count); i++) {
                ButtonA bt;
                if (i >= btViews.Count) {
                    bt = new ButtonA();
                    bt.TabIndex = btPath.TabIndex + i + 1;
                    bt.Click += new System.EventHandler(this.btViewClick);
                    bt.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.ControlPreviewKeyDown);
                    Controls.Add(bt);
                    btViews.Add(bt);
                } else {
                    bt = btViews[i];
                }

                // Within the count, a button stays hidden until UpdateItems has given it an entry.
                bt.Visible = i < IDB.Number && bt.Tag != null;

                if (i < IDB.Number) {
                    bt.Size = size;

                    // With pbView.Left 8, width 38 and margin 1, button 2 starts at 8 + 39 × 2 =
                    // 86.
                    bt.Left = pbView.Left + (size.Width + IDB.Margin) * i;
                    bt.Top = btViewTop;
                }
            }

            // xMove shifts the controls to the right of pbView by the change in its width.
            int oiViewSize = DpiScl(oSave.ImageDialogViewSize);
            int xMove = oiViewSize - pbView.Width;
            int piw = DpiScl(100);
            // The preview keeps its bottom edge while it grows past 100 scaled pixels. For
            // example, growing from 100 to 150 gives Top - 150 + 100, so it moves up 50. Sizes
            // under 100 do not move Top.
            int pbTop = pbView.Top - Math.Max(oiViewSize, piw) + Math.Max(pbView.Width, piw);
            // The group box's offset from pbView's top is taken before pbView moves, so the box
            // moves with it.
            int gmarginx = gbImageStyle.Top - pbView.Top;

            pbView.Width = oiViewSize;
            pbView.Height = oiViewSize;
            pbView.Top = pbTop;

            gbImageStyle.Top = pbView.Top + gmarginx;

            Control[] controls = new Control[] { gbImageStyle, lbHistory, btDeleteHistory, cxDirect };

            foreach (Control c in controls) {
                c.Left += xMove;
            }

            // Height is the thumbnail row (if any buttons) plus a gap, plus the taller of the
            // preview and 100 scaled pixels, plus a gap, converted from client to window size.
            int nowHeight = SizeFromClientSize(new Size(DpiScl(300),
                btViewTop + ((IDB.Number > 0) ? size.Height + top : 0)
               + Math.Max(pbView.Height, piw) + top)).Height;

            ResumeLayout();

            // Equal minimum and maximum heights fix the dialog's height; only the width can be
            // changed, up to the working area width.
            MinimumSize = new Size(MinimumSize.Width, nowHeight);
            MaximumSize = new Size(Screen.FromControl(this).WorkingArea.Width, nowHeight);
        }

        /// 表示項目のサイズを得る。
        private bool ReadAndSetViewSize() {
            ToolStripTextBox tstb = tsTbViewSize;
            string[] split = tstb.Text.Split(new char[] { ' ', '　' }, 2);
            if (split.Length != 2) {
                ShowErrorTip(this, TsiNameS(tstb) + "入力が不正です。値: " + tstb.Text);
                return false;
            }
            bool update = false;
            // The preview may be 1 pixel up to the working area width minus 400.
            int maxWidth = Screen.FromControl(this).WorkingArea.Width - 400;

            if (!DesktopPanel.ParseInt(tstb, true, ref oSave.ImageDialogViewSize, 1, maxWidth, ref update, TsiName(tstb))) {
                return false;
            }
            if (update) {
                LayoutDialog();
                // Redraws the current preview entry at the new size.
                DrawAndSetTipPbView((CViewImage)pbView.Tag, null, false);

                if (oSave.ImageDialogViewSize > Program.oSave.ImageCacheImgSz) {
                    //表示サイズより大きい場合通知
                    Program.ShowImageSizeTip(this);
                }
            }

            return true;
        }

        private void PrepareDialog() {
            // Events stay disabled for the whole setup, so the selections and checks made here do
            // not redraw twice or apply the wallpaper in direct mode.
            DisableEvents = true;

            UpdateItems(true);

            string file = initialView.File;

            // A file from the caller that is not in the history is shown as plain text with an
            // empty tag.
            int itemIndex = Program.GetDtViewImageIndex(file);

            if (itemIndex == -1) {
                cbPath.Text = file;
                cbTag.Text = null;
            } else {
                cbPath.SelectedIndex = itemIndex;
                cbTag.SelectedIndex = itemIndex;
            }

            cbPath.Show();
            cbTag.Show();
            DrawAndSetTipPbView(itemIndex == -1 ? null : DtViewImage[itemIndex], file, false);
            pbView.Show();

            // A saved width of 0 means no size has been saved yet, so the designer size is kept.
            if (oSave.ImageDialogW != 0) {
                Size = new Size(DpiScl(oSave.ImageDialogW), DpiScl(oSave.ImageDialogH));
            }

            // A saved location switches to manual placement; otherwise the form stays centred on
            // screen.
            if (locationX != -32768) {
                StartPosition = FormStartPosition.Manual;
                Left = locationX;
                Top = locationY;
            }

            cxAscend.Checked = oSave.ImageDialogSortAscend;
            cbSort.SelectedIndex = (int)oSave.ImageDialogSort;
            // Direct mode starts checked only if the dialog was opened with direct and the saved
            // preference is on. The menu item is hidden entirely otherwise.
            cxDirect.Checked = direct && oSave.ImageDialogDirect;
            tsmiDirect.Visible = direct;
            SetDirect();

            SetRbStyle(initialView);

            SetToolStripItem(null);

            // Clears the text highlight that selecting an item leaves in the editable combos.
            cbPath.Select(0, 0);
            cbTag.Select(0, 0);

            DisableEvents = false;
        }

        private void ImageDialog_Shown(object sender, EventArgs e) {
            // Cancel gets the focus, and the deferred preparation runs only once.
            btCancel.Focus();
            if (prepAfterShown) {
                PrepareDialog();
                prepAfterShown = false;
            }
        }
    }
}
