using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace PlainDesktop {
partial class FmHotKeyMouse {
  private IContainer components;
  private Button BtOk;
  private Button BtCancel;
  private ContextMenuStrip Cms;
  private ListView LvHkMs;
  private ColumnHeader ChKeyMouse;
  private ColumnHeader ChParam;
  private Label LaParam;
  private TextBox TbParam;
  private Button BtKey;
  private ColumnHeader ChCmdCode;
  private ComboBox CmEntry;
  private Label LaEntry;
  private Panel PnLower;
  private RichTextBox RtHelp;
  private Button BtRemove;
  private Panel PnUpper;
  private CheckBox CxPlus;
  private Splitter SpHotKey;
  private Button BtMouse;
  private ColumnHeader ChName;
  private ToolStripMenuItem TsmiAddType;
  private ToolStripMenuItem TsmiAddName;
  private ToolStripMenuItem TsmiAddCmdLine;
  private ToolStripMenuItem TsmiAddCmd;
  private ColumnHeader ChCmdLine;
  private ColumnHeader ChEntry;
  private ColumnHeader ChSave;
  private CheckBox CxSave;
  private ToolStripMenuItem TsmiULParameter;
  private ColumnHeader ChModify;
  private Label LaDisable;
  private ToolStripMenuItem TsmiULKeyMouse;
  private ToolStripMenuItem TsmiULKMNone;
  private ToolStripMenuItem TsmiULKMUpper;
  private ToolStripMenuItem TsmiULKMLower;
  private ToolStripMenuItem TsmiULParaNone;
  private ToolStripMenuItem TsmiULParaUpper;
  private ToolStripMenuItem TsmiULParaLower;
  private ToolStripMenuItem TsmiUp;
  private ToolStripMenuItem TsmiDown;
  private ToolStripSeparator Tss0;
  private ToolStripMenuItem TsmiResetWidth;
  private ToolStripMenuItem TsmiResetOrder;
  private ToolStripSeparator Tss1;
  private ToolStripSeparator Tss2;
  private ToolStripMenuItem TsmiHelp;
  private ToolStripMenuItem TsmiResetSize;
  private ToolStripMenuItem TsmiErrorColor;
  private ToolStripMenuItem TsmiShowCmdHelp;

  protected override void Dispose(bool disposing)
  {
    if (disposing && components != null) components.Dispose();
    base.Dispose(disposing);
  }

  private void InitializeComponent()
  {
    this.components = new System.ComponentModel.Container();
    this.BtOk = new System.Windows.Forms.Button();
    this.BtCancel = new System.Windows.Forms.Button();
    this.Cms = new System.Windows.Forms.ContextMenuStrip(this.components);
    this.TsmiUp = new System.Windows.Forms.ToolStripMenuItem();
    this.TsmiDown = new System.Windows.Forms.ToolStripMenuItem();
    this.Tss0 = new System.Windows.Forms.ToolStripSeparator();
    this.TsmiResetWidth = new System.Windows.Forms.ToolStripMenuItem();
    this.TsmiResetOrder = new System.Windows.Forms.ToolStripMenuItem();
    this.TsmiResetSize = new System.Windows.Forms.ToolStripMenuItem();
    this.Tss1 = new System.Windows.Forms.ToolStripSeparator();
    this.TsmiAddType = new System.Windows.Forms.ToolStripMenuItem();
    this.TsmiAddName = new System.Windows.Forms.ToolStripMenuItem();
    this.TsmiAddCmd = new System.Windows.Forms.ToolStripMenuItem();
    this.TsmiAddCmdLine = new System.Windows.Forms.ToolStripMenuItem();
    this.TsmiShowCmdHelp = new System.Windows.Forms.ToolStripMenuItem();
    this.TsmiErrorColor = new System.Windows.Forms.ToolStripMenuItem();
    this.TsmiULKeyMouse = new System.Windows.Forms.ToolStripMenuItem();
    this.TsmiULKMNone = new System.Windows.Forms.ToolStripMenuItem();
    this.TsmiULKMUpper = new System.Windows.Forms.ToolStripMenuItem();
    this.TsmiULKMLower = new System.Windows.Forms.ToolStripMenuItem();
    this.TsmiULParameter = new System.Windows.Forms.ToolStripMenuItem();
    this.TsmiULParaNone = new System.Windows.Forms.ToolStripMenuItem();
    this.TsmiULParaUpper = new System.Windows.Forms.ToolStripMenuItem();
    this.TsmiULParaLower = new System.Windows.Forms.ToolStripMenuItem();
    this.Tss2 = new System.Windows.Forms.ToolStripSeparator();
    this.TsmiHelp = new System.Windows.Forms.ToolStripMenuItem();
    this.LvHkMs = new System.Windows.Forms.ListView();
    this.ChKeyMouse = new System.Windows.Forms.ColumnHeader();
    this.ChCmdLine = new System.Windows.Forms.ColumnHeader();
    this.ChParam = new System.Windows.Forms.ColumnHeader();
    this.ChName = new System.Windows.Forms.ColumnHeader();
    this.ChCmdCode = new System.Windows.Forms.ColumnHeader();
    this.ChSave = new System.Windows.Forms.ColumnHeader();
    this.ChModify = new System.Windows.Forms.ColumnHeader();
    this.ChEntry = new System.Windows.Forms.ColumnHeader();
    this.LaParam = new System.Windows.Forms.Label();
    this.TbParam = new System.Windows.Forms.TextBox();
    this.BtKey = new System.Windows.Forms.Button();
    this.CmEntry = new System.Windows.Forms.ComboBox();
    this.LaEntry = new System.Windows.Forms.Label();
    this.PnLower = new System.Windows.Forms.Panel();
    this.LaDisable = new System.Windows.Forms.Label();
    this.CxSave = new System.Windows.Forms.CheckBox();
    this.BtMouse = new System.Windows.Forms.Button();
    this.CxPlus = new System.Windows.Forms.CheckBox();
    this.RtHelp = new System.Windows.Forms.RichTextBox();
    this.BtRemove = new System.Windows.Forms.Button();
    this.PnUpper = new System.Windows.Forms.Panel();
    this.SpHotKey = new System.Windows.Forms.Splitter();
    this.Cms.SuspendLayout();
    this.PnLower.SuspendLayout();
    this.PnUpper.SuspendLayout();
    this.SuspendLayout();
    // 
    // BtOk
    // 
    this.BtOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
    this.BtOk.Location = new System.Drawing.Point(372, 209);
    this.BtOk.Margin = new System.Windows.Forms.Padding(6);
    this.BtOk.Name = "BtOk";
    this.BtOk.Size = new System.Drawing.Size(100, 38);
    this.BtOk.TabIndex = 7;
    this.BtOk.Text = "OK";
    this.BtOk.UseVisualStyleBackColor = true;
    this.BtOk.Click += new System.EventHandler(this.BtOkClick);
    // 
    // BtCancel
    // 
    this.BtCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
    this.BtCancel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
    this.BtCancel.Location = new System.Drawing.Point(484, 209);
    this.BtCancel.Margin = new System.Windows.Forms.Padding(6);
    this.BtCancel.Name = "BtCancel";
    this.BtCancel.Size = new System.Drawing.Size(100, 38);
    this.BtCancel.TabIndex = 8;
    this.BtCancel.Text = "キャンセル";
    this.BtCancel.UseVisualStyleBackColor = true;
    this.BtCancel.Click += new System.EventHandler(this.BtCancelClick);
    // 
    // Cms
    // 
    this.Cms.ImageScalingSize = new System.Drawing.Size(24, 24);
    this.Cms.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
    this.TsmiUp,
    this.TsmiDown,
    this.Tss0,
    this.TsmiResetWidth,
    this.TsmiResetOrder,
    this.TsmiResetSize,
    this.Tss1,
    this.TsmiAddType,
    this.TsmiShowCmdHelp,
    this.TsmiErrorColor,
    this.TsmiULKeyMouse,
    this.TsmiULParameter,
    this.Tss2,
    this.TsmiHelp});
    this.Cms.Name = "Cms";
    this.Cms.ShowCheckMargin = true;
    this.Cms.ShowImageMargin = false;
    this.Cms.Size = new System.Drawing.Size(269, 374);
    this.Cms.Closing += new System.Windows.Forms.ToolStripDropDownClosingEventHandler(this.CmsClosing);
    this.Cms.Opening += new System.ComponentModel.CancelEventHandler(this.CmsOpening);
    this.Cms.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.CmsItemClicked);
    // 
    // TsmiUp
    // 
    this.TsmiUp.Name = "TsmiUp";
    this.TsmiUp.Size = new System.Drawing.Size(268, 32);
    this.TsmiUp.Text = "上へ (&U)";
    // 
    // TsmiDown
    // 
    this.TsmiDown.Name = "TsmiDown";
    this.TsmiDown.Size = new System.Drawing.Size(268, 32);
    this.TsmiDown.Text = "下へ (&D)";
    // 
    // Tss0
    // 
    this.Tss0.Name = "Tss0";
    this.Tss0.Size = new System.Drawing.Size(265, 6);
    // 
    // TsmiResetWidth
    // 
    this.TsmiResetWidth.Name = "TsmiResetWidth";
    this.TsmiResetWidth.Size = new System.Drawing.Size(268, 32);
    this.TsmiResetWidth.Text = "列幅リセット (&W)";
    // 
    // TsmiResetOrder
    // 
    this.TsmiResetOrder.Name = "TsmiResetOrder";
    this.TsmiResetOrder.Size = new System.Drawing.Size(268, 32);
    this.TsmiResetOrder.Text = "列順リセット (&O)";
    // 
    // TsmiResetSize
    // 
    this.TsmiResetSize.Name = "TsmiResetSize";
    this.TsmiResetSize.Size = new System.Drawing.Size(268, 32);
    this.TsmiResetSize.Text = "Reset Size (&S)";
    this.TsmiResetSize.ToolTipText = "Shift でこのメニュー、大小文字メニュー非表示、\r\n及び大小小文字設定リセット";
    // 
    // Tss1
    // 
    this.Tss1.Name = "Tss1";
    this.Tss1.Size = new System.Drawing.Size(265, 6);
    // 
    // TsmiAddType
    // 
    this.TsmiAddType.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
    this.TsmiAddName,
    this.TsmiAddCmd,
    this.TsmiAddCmdLine});
    this.TsmiAddType.Name = "TsmiAddType";
    this.TsmiAddType.Size = new System.Drawing.Size(268, 32);
    this.TsmiAddType.Text = "追加で選ぶ内容 (&A)";
    this.TsmiAddType.DropDownItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.TsmiEntryDropDownItemClicked);
    // 
    // TsmiAddName
    // 
    this.TsmiAddName.Name = "TsmiAddName";
    this.TsmiAddName.Size = new System.Drawing.Size(242, 34);
    this.TsmiAddName.Text = "名前 (&N)";
    // 
    // TsmiAddCmd
    // 
    this.TsmiAddCmd.Name = "TsmiAddCmd";
    this.TsmiAddCmd.Size = new System.Drawing.Size(242, 34);
    this.TsmiAddCmd.Text = "コマンド・コード (&D)";
    // 
    // TsmiAddCmdLine
    // 
    this.TsmiAddCmdLine.Name = "TsmiAddCmdLine";
    this.TsmiAddCmdLine.Size = new System.Drawing.Size(242, 34);
    this.TsmiAddCmdLine.Text = "コマンド (&C)";
    // 
    // TsmiShowCmdHelp
    // 
    this.TsmiShowCmdHelp.Name = "TsmiShowCmdHelp";
    this.TsmiShowCmdHelp.Size = new System.Drawing.Size(268, 32);
    this.TsmiShowCmdHelp.Text = "コマンドの説明を表示 (&S)";
    // 
    // TsmiErrorColor
    // 
    this.TsmiErrorColor.Name = "TsmiErrorColor";
    this.TsmiErrorColor.Size = new System.Drawing.Size(268, 32);
    this.TsmiErrorColor.Text = "エラー表示色を選択 … (&E)";
    // 
    // TsmiULKeyMouse
    // 
    this.TsmiULKeyMouse.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
    this.TsmiULKMNone,
    this.TsmiULKMUpper,
    this.TsmiULKMLower});
    this.TsmiULKeyMouse.Name = "TsmiULKeyMouse";
    this.TsmiULKeyMouse.Size = new System.Drawing.Size(268, 32);
    this.TsmiULKeyMouse.Text = "キー/マウス大小文字 (&K)";
    this.TsmiULKeyMouse.DropDownItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.TsmiULDropDownItemClicked);
    // 
    // TsmiULKMNone
    // 
    this.TsmiULKMNone.Name = "TsmiULKMNone";
    this.TsmiULKMNone.Size = new System.Drawing.Size(238, 34);
    this.TsmiULKMNone.Text = "変更しない (&N)";
    // 
    // TsmiULKMUpper
    // 
    this.TsmiULKMUpper.Name = "TsmiULKMUpper";
    this.TsmiULKMUpper.Size = new System.Drawing.Size(238, 34);
    this.TsmiULKMUpper.Text = "大文字にする (&U)";
    // 
    // TsmiULKMLower
    // 
    this.TsmiULKMLower.Name = "TsmiULKMLower";
    this.TsmiULKMLower.Size = new System.Drawing.Size(238, 34);
    this.TsmiULKMLower.Text = "小文字にする (&L)";
    // 
    // TsmiULParameter
    // 
    this.TsmiULParameter.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
    this.TsmiULParaNone,
    this.TsmiULParaUpper,
    this.TsmiULParaLower});
    this.TsmiULParameter.Name = "TsmiULParameter";
    this.TsmiULParameter.Size = new System.Drawing.Size(268, 32);
    this.TsmiULParameter.Text = "パラメータ大小文字 (&P)";
    this.TsmiULParameter.DropDownItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.TsmiULDropDownItemClicked);
    // 
    // TsmiULParaNone
    // 
    this.TsmiULParaNone.Name = "TsmiULParaNone";
    this.TsmiULParaNone.Size = new System.Drawing.Size(238, 34);
    this.TsmiULParaNone.Text = "変更しない (&N)";
    // 
    // TsmiULParaUpper
    // 
    this.TsmiULParaUpper.Name = "TsmiULParaUpper";
    this.TsmiULParaUpper.Size = new System.Drawing.Size(238, 34);
    this.TsmiULParaUpper.Text = "大文字にする (&U)";
    // 
    // TsmiULParaLower
    // 
    this.TsmiULParaLower.Name = "TsmiULParaLower";
    this.TsmiULParaLower.Size = new System.Drawing.Size(238, 34);
    this.TsmiULParaLower.Text = "小文字にする (&L)";
    // 
    // Tss2
    // 
    this.Tss2.Name = "Tss2";
    this.Tss2.Size = new System.Drawing.Size(265, 6);
    // 
    // TsmiHelp
    // 
    this.TsmiHelp.Name = "TsmiHelp";
    this.TsmiHelp.Size = new System.Drawing.Size(268, 32);
    this.TsmiHelp.Text = "説明書を開く (&H)";
    // 
    // LvHkMs
    // 
    this.LvHkMs.AllowColumnReorder = true;
    this.LvHkMs.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
        | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right)));
    this.LvHkMs.CheckBoxes = true;
    this.LvHkMs.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
    this.ChKeyMouse,
    this.ChCmdLine,
    this.ChParam,
    this.ChName,
    this.ChCmdCode,
    this.ChSave,
    this.ChModify,
    this.ChEntry});
    this.LvHkMs.FullRowSelect = true;
    this.LvHkMs.HideSelection = false;
    this.LvHkMs.LabelEdit = true;
    this.LvHkMs.LabelWrap = false;
    this.LvHkMs.Location = new System.Drawing.Point(9, 57);
    this.LvHkMs.Margin = new System.Windows.Forms.Padding(4);
    this.LvHkMs.MultiSelect = false;
    this.LvHkMs.Name = "LvHkMs";
    this.LvHkMs.ShowItemToolTips = true;
    this.LvHkMs.Size = new System.Drawing.Size(588, 138);
    this.LvHkMs.TabIndex = 3;
    this.LvHkMs.UseCompatibleStateImageBehavior = false;
    this.LvHkMs.View = System.Windows.Forms.View.Details;
    this.LvHkMs.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.LvHkMsColumnClick);
    this.LvHkMs.SelectedIndexChanged += new System.EventHandler(this.LvHkMsSelectedIndexChanged);
    // 
    // ChKeyMouse
    // 
    this.ChKeyMouse.Text = "キー/マウス";
    this.ChKeyMouse.Width = 80;
    // 
    // ChCmdLine
    // 
    this.ChCmdLine.Text = "コマンド";
    this.ChCmdLine.Width = 100;
    // 
    // ChParam
    // 
    this.ChParam.Text = "パラメータ";
    this.ChParam.Width = 90;
    // 
    // ChName
    // 
    this.ChName.Text = "名前";
    this.ChName.Width = 100;
    // 
    // ChCmdCode
    // 
    this.ChCmdCode.Text = "コマンド・コード";
    this.ChCmdCode.Width = 90;
    // 
    // ChSave
    // 
    this.ChSave.Text = "保存";
    this.ChSave.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
    this.ChSave.Width = 37;
    // 
    // ChModify
    // 
    this.ChModify.Text = "更新";
    this.ChModify.Width = 70;
    // 
    // ChEntry
    // 
    this.ChEntry.Text = "追加";
    this.ChEntry.Width = 70;
    // 
    // LaParam
    // 
    this.LaParam.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
    this.LaParam.AutoSize = true;
    this.LaParam.Location = new System.Drawing.Point(9, 169);
    this.LaParam.Margin = new System.Windows.Forms.Padding(0);
    this.LaParam.Name = "LaParam";
    this.LaParam.Size = new System.Drawing.Size(78, 25);
    this.LaParam.TabIndex = 5;
    this.LaParam.Text = "パラメータ";
    // 
    // TbParam
    // 
    this.TbParam.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right)));
    this.TbParam.Location = new System.Drawing.Point(90, 167);
    this.TbParam.Margin = new System.Windows.Forms.Padding(6);
    this.TbParam.Name = "TbParam";
    this.TbParam.Size = new System.Drawing.Size(506, 31);
    this.TbParam.TabIndex = 6;
    this.TbParam.TextChanged += new System.EventHandler(this.TbParamTextChanged);
    // 
    // BtKey
    // 
    this.BtKey.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
    this.BtKey.Location = new System.Drawing.Point(9, 121);
    this.BtKey.Margin = new System.Windows.Forms.Padding(6);
    this.BtKey.Name = "BtKey";
    this.BtKey.Size = new System.Drawing.Size(100, 38);
    this.BtKey.TabIndex = 1;
    this.BtKey.Text = "キー";
    this.BtKey.UseVisualStyleBackColor = true;
    this.BtKey.Click += new System.EventHandler(this.BtKeyClick);
    // 
    // CmEntry
    // 
    this.CmEntry.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
    this.CmEntry.FormattingEnabled = true;
    this.CmEntry.Location = new System.Drawing.Point(56, 12);
    this.CmEntry.Margin = new System.Windows.Forms.Padding(4);
    this.CmEntry.Name = "CmEntry";
    this.CmEntry.Size = new System.Drawing.Size(223, 33);
    this.CmEntry.TabIndex = 1;
    this.CmEntry.SelectedIndexChanged += new System.EventHandler(this.CmEntrySelectedIndexChanged);
    // 
    // LaEntry
    // 
    this.LaEntry.AutoSize = true;
    this.LaEntry.Location = new System.Drawing.Point(4, 16);
    this.LaEntry.Margin = new System.Windows.Forms.Padding(4, 0, 0, 0);
    this.LaEntry.Name = "LaEntry";
    this.LaEntry.Size = new System.Drawing.Size(48, 25);
    this.LaEntry.TabIndex = 0;
    this.LaEntry.Text = "追加";
    // 
    // PnLower
    // 
    this.PnLower.Controls.Add(this.LaDisable);
    this.PnLower.Controls.Add(this.CxSave);
    this.PnLower.Controls.Add(this.BtMouse);
    this.PnLower.Controls.Add(this.CxPlus);
    this.PnLower.Controls.Add(this.RtHelp);
    this.PnLower.Controls.Add(this.BtKey);
    this.PnLower.Controls.Add(this.TbParam);
    this.PnLower.Controls.Add(this.LaParam);
    this.PnLower.Controls.Add(this.BtOk);
    this.PnLower.Controls.Add(this.BtCancel);
    this.PnLower.Dock = System.Windows.Forms.DockStyle.Fill;
    this.PnLower.Location = new System.Drawing.Point(0, 207);
    this.PnLower.Margin = new System.Windows.Forms.Padding(4);
    this.PnLower.MinimumSize = new System.Drawing.Size(0, 150);
    this.PnLower.Name = "PnLower";
    this.PnLower.Size = new System.Drawing.Size(608, 263);
    this.PnLower.TabIndex = 2;
    // 
    // LaDisable
    // 
    this.LaDisable.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
    this.LaDisable.AutoSize = true;
    this.LaDisable.Location = new System.Drawing.Point(230, 208);
    this.LaDisable.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
    this.LaDisable.Name = "LaDisable";
    this.LaDisable.Size = new System.Drawing.Size(84, 50);
    this.LaDisable.TabIndex = 9;
    this.LaDisable.Text = "表示中は\r\n動作無効";
    // 
    // CxSave
    // 
    this.CxSave.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
    this.CxSave.AutoSize = true;
    this.CxSave.Location = new System.Drawing.Point(325, 127);
    this.CxSave.Margin = new System.Windows.Forms.Padding(4);
    this.CxSave.Name = "CxSave";
    this.CxSave.Size = new System.Drawing.Size(74, 29);
    this.CxSave.TabIndex = 4;
    this.CxSave.Text = "保存";
    this.CxSave.UseVisualStyleBackColor = true;
    this.CxSave.CheckedChanged += new System.EventHandler(this.CxSaveCheckedChanged);
    // 
    // BtMouse
    // 
    this.BtMouse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
    this.BtMouse.Location = new System.Drawing.Point(121, 121);
    this.BtMouse.Margin = new System.Windows.Forms.Padding(6);
    this.BtMouse.Name = "BtMouse";
    this.BtMouse.Size = new System.Drawing.Size(100, 38);
    this.BtMouse.TabIndex = 2;
    this.BtMouse.Text = "マウス";
    this.BtMouse.UseVisualStyleBackColor = true;
    this.BtMouse.Click += new System.EventHandler(this.BtMouseClick);
    // 
    // CxPlus
    // 
    this.CxPlus.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
    this.CxPlus.AutoSize = true;
    this.CxPlus.Location = new System.Drawing.Point(255, 127);
    this.CxPlus.Margin = new System.Windows.Forms.Padding(4);
    this.CxPlus.Name = "CxPlus";
    this.CxPlus.Size = new System.Drawing.Size(50, 29);
    this.CxPlus.TabIndex = 3;
    this.CxPlus.Text = "+";
    this.CxPlus.UseVisualStyleBackColor = true;
    this.CxPlus.CheckedChanged += new System.EventHandler(this.CxPlusCheckedChanged);
    // 
    // RtHelp
    // 
    this.RtHelp.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
        | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right)));
    this.RtHelp.BorderStyle = System.Windows.Forms.BorderStyle.None;
    this.RtHelp.ContextMenuStrip = this.Cms;
    this.RtHelp.Location = new System.Drawing.Point(9, 0);
    this.RtHelp.Margin = new System.Windows.Forms.Padding(4);
    this.RtHelp.Name = "RtHelp";
    this.RtHelp.Size = new System.Drawing.Size(590, 110);
    this.RtHelp.TabIndex = 0;
    this.RtHelp.Text = "";
    // 
    // BtRemove
    // 
    this.BtRemove.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
    this.BtRemove.Location = new System.Drawing.Point(497, 10);
    this.BtRemove.Margin = new System.Windows.Forms.Padding(6);
    this.BtRemove.Name = "BtRemove";
    this.BtRemove.Size = new System.Drawing.Size(100, 38);
    this.BtRemove.TabIndex = 2;
    this.BtRemove.Text = "削除";
    this.BtRemove.UseVisualStyleBackColor = true;
    this.BtRemove.Click += new System.EventHandler(this.BtRemoveClick);
    // 
    // PnUpper
    // 
    this.PnUpper.Controls.Add(this.LvHkMs);
    this.PnUpper.Controls.Add(this.CmEntry);
    this.PnUpper.Controls.Add(this.BtRemove);
    this.PnUpper.Controls.Add(this.LaEntry);
    this.PnUpper.Dock = System.Windows.Forms.DockStyle.Top;
    this.PnUpper.Location = new System.Drawing.Point(0, 0);
    this.PnUpper.Margin = new System.Windows.Forms.Padding(4);
    this.PnUpper.Name = "PnUpper";
    this.PnUpper.Size = new System.Drawing.Size(608, 198);
    this.PnUpper.TabIndex = 0;
    // 
    // SpHotKey
    // 
    this.SpHotKey.Dock = System.Windows.Forms.DockStyle.Top;
    this.SpHotKey.Location = new System.Drawing.Point(0, 198);
    this.SpHotKey.Margin = new System.Windows.Forms.Padding(4);
    this.SpHotKey.MinExtra = 100;
    this.SpHotKey.MinSize = 85;
    this.SpHotKey.Name = "SpHotKey";
    this.SpHotKey.Size = new System.Drawing.Size(608, 9);
    this.SpHotKey.TabIndex = 3;
    this.SpHotKey.TabStop = false;
    // 
    // FmHotKeyMouse
    // 
    this.AutoScaleDimensions = new System.Drawing.SizeF(144F, 144F);
    this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
    this.ClientSize = new System.Drawing.Size(608, 470);
    this.ContextMenuStrip = this.Cms;
    this.Controls.Add(this.PnLower);
    this.Controls.Add(this.SpHotKey);
    this.Controls.Add(this.PnUpper);
    this.Font = new System.Drawing.Font("Yu Gothic UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
    this.KeyPreview = true;
    this.Margin = new System.Windows.Forms.Padding(6);
    this.MinimumSize = new System.Drawing.Size(402, 392);
    this.Name = "FmHotKeyMouse";
    this.Text = "ホットキー・マウス設定";
    this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FmHotKeyMouseFormClosing);
    this.Load += new System.EventHandler(this.FmHotKeyMouseLoad);
    this.ClientSizeChanged += new System.EventHandler(this.FmHotKeyMouseClientSizeChanged);
    this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FmHotKeyMouseKeyDown);
    this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.FmHotKeyMouseKeyUp);
    this.Cms.ResumeLayout(false);
    this.PnLower.ResumeLayout(false);
    this.PnLower.PerformLayout();
    this.PnUpper.ResumeLayout(false);
    this.PnUpper.PerformLayout();
    this.ResumeLayout(false);
  }
}
}
