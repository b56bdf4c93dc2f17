using System;
using System.Drawing;
using System.Windows.Forms;

namespace PlainDesktop {
    internal partial class ImageDialog : Form {
        #region Designer
        private System.ComponentModel.IContainer components;
        private GroupBox gbImageStyle;
        private ComboBox cbPath;
        private Button btPath;
        private Button btOK;
        private RadioButton rbFill;
        private Label lbPath;
        private RadioButton rbSpan;
        private RadioButton rbCenter;
        private RadioButton rbTile;
        private RadioButton rbStretch;
        private RadioButton rbFit;
        private Button btDeleteHistory;
        private Label lbHistory;
        private OpenFileDialog openFileDialog;
        private CheckBox cxAscend;
        private Label lbTag;
        private ComboBox cbTag;
        private Button btCancel;
        private CheckBox cxDirect;
        private ToolStripMenuItem tsmiPath;
        private ToolStripMenuItem tsmiStyle;
        private ToolStripMenuItem tsmiStyFill;
        private ToolStripMenuItem tsmiStyFit;
        private ToolStripMenuItem tsmiStyStretch;
        private ToolStripMenuItem tsmiStyTile;
        private ToolStripMenuItem tsmiStyCenter;
        private ToolStripMenuItem tsmiStySpan;
        private ToolStripMenuItem tsmiDeleteHist;
        private ToolStripMenuItem tsmiDirect;
        private ToolStripMenuItem tsmiSlideShow;
        internal ContextMenuStrip contextMenuStrip;
        private ToolStripSeparator tss01;
        private ToolStripMenuItem tsmiAdjust;
        private ToolStripTextBox tsTbButtonNumber;
        private ToolStripTextBox tsTbButtonSize;
        private ToolStripTextBox tsTbButtonMargin;
        private ToolStripSeparator tss03;
        private ToolStripMenuItem tsmiSet;
        private ToolStripTextBox tsTbViewSize;
        private ToolStripMenuItem tsmiSort;
        private ToolStripMenuItem tsmiDateDisplay;
        private ToolStripMenuItem tsmiFilePath;
        private ToolStripMenuItem tsmiDateEntry;
        private ToolStripMenuItem tsmiCountDisplay;
        private ToolStripMenuItem tsmiHue;
        private ToolStripMenuItem tsmiSaturation;
        private ToolStripMenuItem tsmiLightness;
        private ToolStripMenuItem tsmiPBrightness;
        private ToolStripMenuItem tsmiFileSize;
        private ToolStripMenuItem tsmiDateUpdate;
        private ToolStripMenuItem tsmiImageSize;
        private ComboBox cbSort;
        private ToolStripMenuItem tsmiSortAscend;
        private ToolStripSeparator tss00;
        internal PictureBox pbView;
        private ToolStripMenuItem tsmiTipDetail;
        private ToolStripMenuItem tsmiHelp;
        private ToolStripMenuItem tsmiViewBorder;
        private ToolStripMenuItem tsmiBorderAuto;
        private ToolStripMenuItem tsmiBorderNone;
        private ToolStripMenuItem tsmiBorderSingle;
        private ToolStripMenuItem tsmiBorder3D;
        private ToolStripSeparator tss02;

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.gbImageStyle = new System.Windows.Forms.GroupBox();
            this.rbSpan = new System.Windows.Forms.RadioButton();
            this.rbCenter = new System.Windows.Forms.RadioButton();
            this.rbTile = new System.Windows.Forms.RadioButton();
            this.rbStretch = new System.Windows.Forms.RadioButton();
            this.rbFit = new System.Windows.Forms.RadioButton();
            this.rbFill = new System.Windows.Forms.RadioButton();
            this.cbPath = new System.Windows.Forms.ComboBox();
            this.btPath = new System.Windows.Forms.Button();
            this.pbView = new System.Windows.Forms.PictureBox();
            this.btOK = new System.Windows.Forms.Button();
            this.lbPath = new System.Windows.Forms.Label();
            this.btDeleteHistory = new System.Windows.Forms.Button();
            this.lbHistory = new System.Windows.Forms.Label();
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.cxAscend = new System.Windows.Forms.CheckBox();
            this.lbTag = new System.Windows.Forms.Label();
            this.cbTag = new System.Windows.Forms.ComboBox();
            this.btCancel = new System.Windows.Forms.Button();
            this.cxDirect = new System.Windows.Forms.CheckBox();
            this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.tsmiPath = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiSort = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiSortAscend = new System.Windows.Forms.ToolStripMenuItem();
            this.tss00 = new System.Windows.Forms.ToolStripSeparator();
            this.tsmiFilePath = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiFileSize = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiDateUpdate = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiDateEntry = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiDateDisplay = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiCountDisplay = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiImageSize = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiHue = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiSaturation = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiLightness = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiPBrightness = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiStyle = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiStyFill = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiStyFit = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiStyStretch = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiStyTile = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiStyCenter = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiStySpan = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiDeleteHist = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiDirect = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiSlideShow = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiTipDetail = new System.Windows.Forms.ToolStripMenuItem();
            this.tss01 = new System.Windows.Forms.ToolStripSeparator();
            this.tsmiAdjust = new System.Windows.Forms.ToolStripMenuItem();
            this.tsTbButtonNumber = new System.Windows.Forms.ToolStripTextBox();
            this.tsTbButtonSize = new System.Windows.Forms.ToolStripTextBox();
            this.tsTbButtonMargin = new System.Windows.Forms.ToolStripTextBox();
            this.tsTbViewSize = new System.Windows.Forms.ToolStripTextBox();
            this.tsmiViewBorder = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiBorderAuto = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiBorderNone = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiBorderSingle = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiBorder3D = new System.Windows.Forms.ToolStripMenuItem();
            this.tss03 = new System.Windows.Forms.ToolStripSeparator();
            this.tsmiSet = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiHelp = new System.Windows.Forms.ToolStripMenuItem();
            this.cbSort = new System.Windows.Forms.ComboBox();
            this.tss02 = new System.Windows.Forms.ToolStripSeparator();
            this.gbImageStyle.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbView)).BeginInit();
            this.contextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // gbImageStyle
            // 
            this.gbImageStyle.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.gbImageStyle.Controls.Add(this.rbSpan);
            this.gbImageStyle.Controls.Add(this.rbCenter);
            this.gbImageStyle.Controls.Add(this.rbTile);
            this.gbImageStyle.Controls.Add(this.rbStretch);
            this.gbImageStyle.Controls.Add(this.rbFit);
            this.gbImageStyle.Controls.Add(this.rbFill);
            this.gbImageStyle.Location = new System.Drawing.Point(116, 57);
            this.gbImageStyle.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.gbImageStyle.Name = "gbImageStyle";
            this.gbImageStyle.Padding = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.gbImageStyle.Size = new System.Drawing.Size(233, 80);
            this.gbImageStyle.TabIndex = 100;
            this.gbImageStyle.TabStop = false;
            // 
            // rbSpan
            // 
            this.rbSpan.AutoSize = true;
            this.rbSpan.Location = new System.Drawing.Point(146, 53);
            this.rbSpan.Margin = new System.Windows.Forms.Padding(0);
            this.rbSpan.Name = "rbSpan";
            this.rbSpan.Size = new System.Drawing.Size(53, 19);
            this.rbSpan.TabIndex = 5;
            this.rbSpan.TabStop = true;
            this.rbSpan.Text = "スパン";
            this.rbSpan.UseVisualStyleBackColor = true;
            this.rbSpan.CheckedChanged += new System.EventHandler(this.RadioButtonCheckedChanged);
            this.rbSpan.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.ControlPreviewKeyDown);
            // 
            // rbCenter
            // 
            this.rbCenter.AutoSize = true;
            this.rbCenter.Location = new System.Drawing.Point(146, 33);
            this.rbCenter.Margin = new System.Windows.Forms.Padding(0);
            this.rbCenter.Name = "rbCenter";
            this.rbCenter.Size = new System.Drawing.Size(82, 19);
            this.rbCenter.TabIndex = 4;
            this.rbCenter.TabStop = true;
            this.rbCenter.Text = "中央に表示";
            this.rbCenter.UseVisualStyleBackColor = true;
            this.rbCenter.CheckedChanged += new System.EventHandler(this.RadioButtonCheckedChanged);
            this.rbCenter.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.ControlPreviewKeyDown);
            // 
            // rbTile
            // 
            this.rbTile.AutoSize = true;
            this.rbTile.Location = new System.Drawing.Point(146, 14);
            this.rbTile.Margin = new System.Windows.Forms.Padding(0);
            this.rbTile.Name = "rbTile";
            this.rbTile.Size = new System.Drawing.Size(80, 19);
            this.rbTile.TabIndex = 3;
            this.rbTile.TabStop = true;
            this.rbTile.Text = "並べて表示";
            this.rbTile.UseVisualStyleBackColor = true;
            this.rbTile.CheckedChanged += new System.EventHandler(this.RadioButtonCheckedChanged);
            this.rbTile.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.ControlPreviewKeyDown);
            // 
            // rbStretch
            // 
            this.rbStretch.AutoSize = true;
            this.rbStretch.Location = new System.Drawing.Point(9, 53);
            this.rbStretch.Margin = new System.Windows.Forms.Padding(0);
            this.rbStretch.Name = "rbStretch";
            this.rbStretch.Size = new System.Drawing.Size(90, 19);
            this.rbStretch.TabIndex = 2;
            this.rbStretch.TabStop = true;
            this.rbStretch.Text = "拡大して表示";
            this.rbStretch.UseVisualStyleBackColor = true;
            this.rbStretch.CheckedChanged += new System.EventHandler(this.RadioButtonCheckedChanged);
            this.rbStretch.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.ControlPreviewKeyDown);
            // 
            // rbFit
            // 
            this.rbFit.AutoSize = true;
            this.rbFit.Location = new System.Drawing.Point(9, 33);
            this.rbFit.Margin = new System.Windows.Forms.Padding(0);
            this.rbFit.Name = "rbFit";
            this.rbFit.Size = new System.Drawing.Size(127, 19);
            this.rbFit.TabIndex = 1;
            this.rbFit.TabStop = true;
            this.rbFit.Text = "画面サイズに合わせる";
            this.rbFit.UseVisualStyleBackColor = true;
            this.rbFit.CheckedChanged += new System.EventHandler(this.RadioButtonCheckedChanged);
            this.rbFit.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.ControlPreviewKeyDown);
            // 
            // rbFill
            // 
            this.rbFill.AutoSize = true;
            this.rbFill.Location = new System.Drawing.Point(9, 14);
            this.rbFill.Margin = new System.Windows.Forms.Padding(0);
            this.rbFill.Name = "rbFill";
            this.rbFill.Size = new System.Drawing.Size(115, 19);
            this.rbFill.TabIndex = 0;
            this.rbFill.TabStop = true;
            this.rbFill.Text = "ページ幅に合わせる";
            this.rbFill.UseVisualStyleBackColor = true;
            this.rbFill.CheckedChanged += new System.EventHandler(this.RadioButtonCheckedChanged);
            this.rbFill.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.ControlPreviewKeyDown);
            // 
            // cbPath
            // 
            this.cbPath.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.cbPath.Location = new System.Drawing.Point(44, 7);
            this.cbPath.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.cbPath.Name = "cbPath";
            this.cbPath.Size = new System.Drawing.Size(396, 23);
            this.cbPath.TabIndex = 1;
            this.cbPath.Visible = false;
            this.cbPath.SelectedIndexChanged += new System.EventHandler(this.cbPath_SelectedIndexChanged);
            this.cbPath.KeyDown += new System.Windows.Forms.KeyEventHandler(this.cbPath_KeyDown);
            this.cbPath.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.ControlPreviewKeyDown);
            // 
            // btPath
            // 
            this.btPath.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btPath.Location = new System.Drawing.Point(375, 33);
            this.btPath.Margin = new System.Windows.Forms.Padding(0);
            this.btPath.Name = "btPath";
            this.btPath.Size = new System.Drawing.Size(65, 24);
            this.btPath.TabIndex = 6;
            this.btPath.Text = "参照(&R)";
            this.btPath.UseVisualStyleBackColor = true;
            this.btPath.Click += new System.EventHandler(this.btPath_Click);
            this.btPath.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.ControlPreviewKeyDown);
            // 
            // pbView
            // 
            this.pbView.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.pbView.Location = new System.Drawing.Point(8, 64);
            this.pbView.Name = "pbView";
            this.pbView.Size = new System.Drawing.Size(100, 100);
            this.pbView.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pbView.TabIndex = 4;
            this.pbView.TabStop = false;
            this.pbView.Visible = false;
            // 
            // btOK
            // 
            this.btOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btOK.Location = new System.Drawing.Point(305, 141);
            this.btOK.Name = "btOK";
            this.btOK.Size = new System.Drawing.Size(65, 24);
            this.btOK.TabIndex = 104;
            this.btOK.Text = "&OK";
            this.btOK.UseVisualStyleBackColor = true;
            this.btOK.Click += new System.EventHandler(this.btOK_Click);
            this.btOK.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.ControlPreviewKeyDown);
            // 
            // lbPath
            // 
            this.lbPath.AutoSize = true;
            this.lbPath.Location = new System.Drawing.Point(3, 10);
            this.lbPath.Margin = new System.Windows.Forms.Padding(0);
            this.lbPath.Name = "lbPath";
            this.lbPath.Size = new System.Drawing.Size(41, 15);
            this.lbPath.TabIndex = 0;
            this.lbPath.Text = "パス(&P)";
            // 
            // btDeleteHistory
            // 
            this.btDeleteHistory.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btDeleteHistory.Location = new System.Drawing.Point(144, 141);
            this.btDeleteHistory.Name = "btDeleteHistory";
            this.btDeleteHistory.Size = new System.Drawing.Size(65, 24);
            this.btDeleteHistory.TabIndex = 102;
            this.btDeleteHistory.Text = "削除(&D)";
            this.btDeleteHistory.UseVisualStyleBackColor = true;
            this.btDeleteHistory.Click += new System.EventHandler(this.btDeleteHistory_Click);
            this.btDeleteHistory.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.ControlPreviewKeyDown);
            // 
            // lbHistory
            // 
            this.lbHistory.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lbHistory.AutoSize = true;
            this.lbHistory.Location = new System.Drawing.Point(112, 146);
            this.lbHistory.Margin = new System.Windows.Forms.Padding(0);
            this.lbHistory.Name = "lbHistory";
            this.lbHistory.Size = new System.Drawing.Size(31, 15);
            this.lbHistory.TabIndex = 101;
            this.lbHistory.Text = "履歴";
            // 
            // openFileDialog
            // 
            this.openFileDialog.Multiselect = true;
            this.openFileDialog.RestoreDirectory = true;
            // 
            // cxAscend
            // 
            this.cxAscend.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cxAscend.AutoSize = true;
            this.cxAscend.Location = new System.Drawing.Point(212, 36);
            this.cxAscend.Margin = new System.Windows.Forms.Padding(0);
            this.cxAscend.Name = "cxAscend";
            this.cxAscend.Size = new System.Drawing.Size(64, 19);
            this.cxAscend.TabIndex = 4;
            this.cxAscend.Text = "昇順(&S)";
            this.cxAscend.UseVisualStyleBackColor = true;
            this.cxAscend.Visible = false;
            this.cxAscend.CheckedChanged += new System.EventHandler(this.cxAscend_CheckedChanged);
            this.cxAscend.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.ControlPreviewKeyDown);
            // 
            // lbTag
            // 
            this.lbTag.AutoSize = true;
            this.lbTag.Location = new System.Drawing.Point(3, 37);
            this.lbTag.Margin = new System.Windows.Forms.Padding(0);
            this.lbTag.Name = "lbTag";
            this.lbTag.Size = new System.Drawing.Size(39, 15);
            this.lbTag.TabIndex = 2;
            this.lbTag.Text = "タグ(&T)";
            // 
            // cbTag
            // 
            this.cbTag.Location = new System.Drawing.Point(44, 34);
            this.cbTag.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.cbTag.Name = "cbTag";
            this.cbTag.Size = new System.Drawing.Size(133, 23);
            this.cbTag.TabIndex = 3;
            this.cbTag.Visible = false;
            this.cbTag.SelectedIndexChanged += new System.EventHandler(this.cbTag_SelectedIndexChanged);
            this.cbTag.KeyDown += new System.Windows.Forms.KeyEventHandler(this.cbTag_KeyDown);
            this.cbTag.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.ControlPreviewKeyDown);
            // 
            // btCancel
            // 
            this.btCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btCancel.Location = new System.Drawing.Point(375, 141);
            this.btCancel.Name = "btCancel";
            this.btCancel.Size = new System.Drawing.Size(65, 24);
            this.btCancel.TabIndex = 105;
            this.btCancel.Text = "キャンセル";
            this.btCancel.UseVisualStyleBackColor = true;
            this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
            this.btCancel.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.ControlPreviewKeyDown);
            // 
            // cxDirect
            // 
            this.cxDirect.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cxDirect.AutoSize = true;
            this.cxDirect.Location = new System.Drawing.Point(217, 145);
            this.cxDirect.Margin = new System.Windows.Forms.Padding(0);
            this.cxDirect.Name = "cxDirect";
            this.cxDirect.Size = new System.Drawing.Size(85, 19);
            this.cxDirect.TabIndex = 103;
            this.cxDirect.Text = "直接設定(&I)";
            this.cxDirect.UseVisualStyleBackColor = true;
            this.cxDirect.CheckedChanged += new System.EventHandler(this.cxDirect_CheckedChanged);
            this.cxDirect.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.ControlPreviewKeyDown);
            // 
            // contextMenuStrip
            // 
            this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiPath,
            this.tsmiSort,
            this.tsmiStyle,
            this.tsmiDeleteHist,
            this.tsmiDirect,
            this.tsmiSlideShow,
            this.tsmiTipDetail,
            this.tss01,
            this.tsmiAdjust,
            this.tsmiHelp});
            this.contextMenuStrip.Name = "contextMenuStrip";
            this.contextMenuStrip.ShowCheckMargin = true;
            this.contextMenuStrip.ShowImageMargin = false;
            this.contextMenuStrip.Size = new System.Drawing.Size(169, 208);
            this.contextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip_Opening);
            this.contextMenuStrip.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.contextMenuStrip_ItemClicked);
            // 
            // tsmiPath
            // 
            this.tsmiPath.Name = "tsmiPath";
            this.tsmiPath.Size = new System.Drawing.Size(180, 22);
            this.tsmiPath.Text = "参照 (&R)";
            // 
            // tsmiSort
            // 
            this.tsmiSort.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiSortAscend,
            this.tss00,
            this.tsmiFilePath,
            this.tsmiFileSize,
            this.tsmiDateUpdate,
            this.tsmiDateEntry,
            this.tsmiDateDisplay,
            this.tsmiCountDisplay,
            this.tsmiImageSize,
            this.tsmiHue,
            this.tsmiSaturation,
            this.tsmiLightness,
            this.tsmiPBrightness});
            this.tsmiSort.Name = "tsmiSort";
            this.tsmiSort.Size = new System.Drawing.Size(180, 22);
            this.tsmiSort.Text = "項目の順番 (&O)";
            this.tsmiSort.DropDownItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.contextMenuStrip_ItemClicked);
            // 
            // tsmiSortAscend
            // 
            this.tsmiSortAscend.Name = "tsmiSortAscend";
            this.tsmiSortAscend.Size = new System.Drawing.Size(166, 22);
            this.tsmiSortAscend.Text = "昇順 (&A)";
            // 
            // tss00
            // 
            this.tss00.Name = "tss00";
            this.tss00.Size = new System.Drawing.Size(163, 6);
            // 
            // tsmiFilePath
            // 
            this.tsmiFilePath.Name = "tsmiFilePath";
            this.tsmiFilePath.Size = new System.Drawing.Size(166, 22);
            this.tsmiFilePath.Text = "パス (&P)";
            // 
            // tsmiFileSize
            // 
            this.tsmiFileSize.Name = "tsmiFileSize";
            this.tsmiFileSize.Size = new System.Drawing.Size(166, 22);
            this.tsmiFileSize.Text = "ファイル・サイズ (&Z)";
            // 
            // tsmiDateUpdate
            // 
            this.tsmiDateUpdate.Name = "tsmiDateUpdate";
            this.tsmiDateUpdate.Size = new System.Drawing.Size(166, 22);
            this.tsmiDateUpdate.Text = "更新日時 (&U)";
            // 
            // tsmiDateEntry
            // 
            this.tsmiDateEntry.Name = "tsmiDateEntry";
            this.tsmiDateEntry.Size = new System.Drawing.Size(166, 22);
            this.tsmiDateEntry.Text = "登録日時 (&E)";
            // 
            // tsmiDateDisplay
            // 
            this.tsmiDateDisplay.Name = "tsmiDateDisplay";
            this.tsmiDateDisplay.Size = new System.Drawing.Size(166, 22);
            this.tsmiDateDisplay.Text = "表示日時 (&D)";
            // 
            // tsmiCountDisplay
            // 
            this.tsmiCountDisplay.Name = "tsmiCountDisplay";
            this.tsmiCountDisplay.Size = new System.Drawing.Size(166, 22);
            this.tsmiCountDisplay.Text = "表示回数 (&C)";
            // 
            // tsmiImageSize
            // 
            this.tsmiImageSize.Name = "tsmiImageSize";
            this.tsmiImageSize.Size = new System.Drawing.Size(166, 22);
            this.tsmiImageSize.Text = "画像サイズ (&Z)";
            // 
            // tsmiHue
            // 
            this.tsmiHue.Name = "tsmiHue";
            this.tsmiHue.Size = new System.Drawing.Size(166, 22);
            this.tsmiHue.Text = "背景色 HSL H (&H)";
            // 
            // tsmiSaturation
            // 
            this.tsmiSaturation.Name = "tsmiSaturation";
            this.tsmiSaturation.Size = new System.Drawing.Size(166, 22);
            this.tsmiSaturation.Text = "背景色 HSL S (&S)";
            // 
            // tsmiLightness
            // 
            this.tsmiLightness.Name = "tsmiLightness";
            this.tsmiLightness.Size = new System.Drawing.Size(166, 22);
            this.tsmiLightness.Text = "背景色 HSL L (&L)";
            // 
            // tsmiPBrightness
            // 
            this.tsmiPBrightness.Name = "tsmiPBrightness";
            this.tsmiPBrightness.Size = new System.Drawing.Size(166, 22);
            this.tsmiPBrightness.Text = "背景色 PB (&B)";
            // 
            // tsmiStyle
            // 
            this.tsmiStyle.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiStyFill,
            this.tsmiStyFit,
            this.tsmiStyStretch,
            this.tsmiStyTile,
            this.tsmiStyCenter,
            this.tsmiStySpan});
            this.tsmiStyle.Name = "tsmiStyle";
            this.tsmiStyle.Size = new System.Drawing.Size(180, 22);
            this.tsmiStyle.Text = "表示スタイル (&S)";
            this.tsmiStyle.DropDownItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.contextMenuStrip_ItemClicked);
            // 
            // tsmiStyFill
            // 
            this.tsmiStyFill.Name = "tsmiStyFill";
            this.tsmiStyFill.Size = new System.Drawing.Size(190, 22);
            this.tsmiStyFill.Text = "ページ幅に合わせる (&F)";
            // 
            // tsmiStyFit
            // 
            this.tsmiStyFit.Name = "tsmiStyFit";
            this.tsmiStyFit.Size = new System.Drawing.Size(190, 22);
            this.tsmiStyFit.Text = "画面サイズに合わせる (&I)";
            // 
            // tsmiStyStretch
            // 
            this.tsmiStyStretch.Name = "tsmiStyStretch";
            this.tsmiStyStretch.Size = new System.Drawing.Size(190, 22);
            this.tsmiStyStretch.Text = "拡大して表示 (&S)";
            // 
            // tsmiStyTile
            // 
            this.tsmiStyTile.Name = "tsmiStyTile";
            this.tsmiStyTile.Size = new System.Drawing.Size(190, 22);
            this.tsmiStyTile.Text = "並べて表示 (&T)";
            // 
            // tsmiStyCenter
            // 
            this.tsmiStyCenter.Name = "tsmiStyCenter";
            this.tsmiStyCenter.Size = new System.Drawing.Size(190, 22);
            this.tsmiStyCenter.Text = "中央に表示 (&C)";
            // 
            // tsmiStySpan
            // 
            this.tsmiStySpan.Name = "tsmiStySpan";
            this.tsmiStySpan.Size = new System.Drawing.Size(190, 22);
            this.tsmiStySpan.Text = "スパン (&P)";
            // 
            // tsmiDeleteHist
            // 
            this.tsmiDeleteHist.Name = "tsmiDeleteHist";
            this.tsmiDeleteHist.Size = new System.Drawing.Size(180, 22);
            this.tsmiDeleteHist.Text = "履歴削除 (&D)";
            // 
            // tsmiDirect
            // 
            this.tsmiDirect.Name = "tsmiDirect";
            this.tsmiDirect.Size = new System.Drawing.Size(180, 22);
            this.tsmiDirect.Text = "直接設定 (&I)";
            // 
            // tsmiSlideShow
            // 
            this.tsmiSlideShow.Name = "tsmiSlideShow";
            this.tsmiSlideShow.Size = new System.Drawing.Size(180, 22);
            this.tsmiSlideShow.Text = "スライドショー (&L)";
            // 
            // tsmiTipDetail
            // 
            this.tsmiTipDetail.Name = "tsmiTipDetail";
            this.tsmiTipDetail.Size = new System.Drawing.Size(180, 22);
            this.tsmiTipDetail.Text = "詳細ツールチップ (&T)";
            // 
            // tss01
            // 
            this.tss01.Name = "tss01";
            this.tss01.Size = new System.Drawing.Size(177, 6);
            // 
            // tsmiAdjust
            // 
            this.tsmiAdjust.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsTbButtonNumber,
            this.tsTbButtonSize,
            this.tsTbButtonMargin,
            this.tsTbViewSize,
            this.tsmiViewBorder,
            this.tss03,
            this.tsmiSet});
            this.tsmiAdjust.Name = "tsmiAdjust";
            this.tsmiAdjust.Size = new System.Drawing.Size(168, 22);
            this.tsmiAdjust.Text = "詳細調整 (&A)";
            this.tsmiAdjust.DropDownItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.contextMenuStrip_ItemClicked);
            // 
            // tsTbButtonNumber
            // 
            this.tsTbButtonNumber.AutoSize = false;
            this.tsTbButtonNumber.Name = "tsTbButtonNumber";
            this.tsTbButtonNumber.Size = new System.Drawing.Size(100, 23);
            this.tsTbButtonNumber.Text = "ButtonNumber";
            this.tsTbButtonNumber.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.TstbKeyPress);
            // 
            // tsTbButtonSize
            // 
            this.tsTbButtonSize.AutoSize = false;
            this.tsTbButtonSize.Name = "tsTbButtonSize";
            this.tsTbButtonSize.Size = new System.Drawing.Size(100, 23);
            this.tsTbButtonSize.Text = "ButtonSize";
            this.tsTbButtonSize.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.TstbKeyPress);
            // 
            // tsTbButtonMargin
            // 
            this.tsTbButtonMargin.AutoSize = false;
            this.tsTbButtonMargin.Name = "tsTbButtonMargin";
            this.tsTbButtonMargin.Size = new System.Drawing.Size(100, 23);
            this.tsTbButtonMargin.Text = "ButtonMargin";
            this.tsTbButtonMargin.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.TstbKeyPress);
            // 
            // tsTbViewSize
            // 
            this.tsTbViewSize.AutoSize = false;
            this.tsTbViewSize.Name = "tsTbViewSize";
            this.tsTbViewSize.Size = new System.Drawing.Size(100, 23);
            this.tsTbViewSize.Text = "ViewSize";
            this.tsTbViewSize.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.TstbKeyPress);
            // 
            // tsmiViewBorder
            // 
            this.tsmiViewBorder.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiBorderAuto,
            this.tss02,
            this.tsmiBorderNone,
            this.tsmiBorderSingle,
            this.tsmiBorder3D});
            this.tsmiViewBorder.Name = "tsmiViewBorder";
            this.tsmiViewBorder.Size = new System.Drawing.Size(160, 22);
            this.tsmiViewBorder.Text = "ViewBorder";
            this.tsmiViewBorder.DropDownItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.ViewBorderDropDownItemClicked);
            // 
            // tsmiBorderAuto
            // 
            this.tsmiBorderAuto.Name = "tsmiBorderAuto";
            this.tsmiBorderAuto.Size = new System.Drawing.Size(106, 22);
            this.tsmiBorderAuto.Text = "Auto";
            // 
            // tsmiBorderNone
            // 
            this.tsmiBorderNone.Name = "tsmiBorderNone";
            this.tsmiBorderNone.Size = new System.Drawing.Size(106, 22);
            this.tsmiBorderNone.Text = "Current";
            // 
            // tsmiBorderSingle
            // 
            this.tsmiBorderSingle.Name = "tsmiBorderSingle";
            this.tsmiBorderSingle.Size = new System.Drawing.Size(106, 22);
            this.tsmiBorderSingle.Text = "Single";
            // 
            // tsmiBorder3D
            // 
            this.tsmiBorder3D.Name = "tsmiBorder3D";
            this.tsmiBorder3D.Size = new System.Drawing.Size(106, 22);
            this.tsmiBorder3D.Text = "3D";
            // 
            // tss03
            // 
            this.tss03.Name = "tss03";
            this.tss03.Size = new System.Drawing.Size(157, 6);
            // 
            // tsmiSet
            // 
            this.tsmiSet.Name = "tsmiSet";
            this.tsmiSet.Size = new System.Drawing.Size(160, 22);
            this.tsmiSet.Text = "設定 (&S)";
            // 
            // tsmiHelp
            // 
            this.tsmiHelp.Name = "tsmiHelp";
            this.tsmiHelp.Size = new System.Drawing.Size(180, 22);
            this.tsmiHelp.Text = "説明書を開く (&H)";
            // 
            // cbSort
            // 
            this.cbSort.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cbSort.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbSort.FormattingEnabled = true;
            this.cbSort.Items.AddRange(new object[] {
            "パス",
            "ファイル・サイズ",
            "更新日時",
            "登録日時",
            "表示日時",
            "表示回数",
            "画像サイズ",
            "背景色 H",
            "背景色 S",
            "背景色 L",
            "背景色 PB"});
            this.cbSort.Location = new System.Drawing.Point(277, 34);
            this.cbSort.Name = "cbSort";
            this.cbSort.Size = new System.Drawing.Size(91, 23);
            this.cbSort.TabIndex = 5;
            this.cbSort.SelectedIndexChanged += new System.EventHandler(this.cbSort_SelectedIndexChanged);
            this.cbSort.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.ControlPreviewKeyDown);
            // 
            // tss02
            // 
            this.tss02.Name = "tss02";
            this.tss02.Size = new System.Drawing.Size(103, 6);
            // 
            // ImageDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.btCancel;
            this.ClientSize = new System.Drawing.Size(447, 171);
            this.ContextMenuStrip = this.contextMenuStrip;
            this.Controls.Add(this.cbSort);
            this.Controls.Add(this.cxDirect);
            this.Controls.Add(this.btCancel);
            this.Controls.Add(this.cbTag);
            this.Controls.Add(this.cbPath);
            this.Controls.Add(this.btOK);
            this.Controls.Add(this.btPath);
            this.Controls.Add(this.btDeleteHistory);
            this.Controls.Add(this.lbTag);
            this.Controls.Add(this.lbPath);
            this.Controls.Add(this.lbHistory);
            this.Controls.Add(this.cxAscend);
            this.Controls.Add(this.pbView);
            this.Controls.Add(this.gbImageStyle);
            this.Font = new System.Drawing.Font("Yu Gothic UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(200, 210);
            this.Name = "ImageDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "ImageDialog";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ImageDialog_FormClosing);
            this.Shown += new System.EventHandler(this.ImageDialog_Shown);
            this.SizeChanged += new System.EventHandler(this.ImageDialog_SizeChanged);
            this.gbImageStyle.ResumeLayout(false);
            this.gbImageStyle.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbView)).EndInit();
            this.contextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
