using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Library;

namespace PlainDesktop
{
	partial class AutoDesktop : Form
	{
		#region  フォームデザイナ

		/// <summary>
		/// Designer-generated layout; edit through the Forms designer, since hand edits may be
		/// overwritten.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.LvAuto = new System.Windows.Forms.ListView();
			this.ColName = new System.Windows.Forms.ColumnHeader();
			this.ColMatchTitle = new System.Windows.Forms.ColumnHeader();
			this.ColMatchClass = new System.Windows.Forms.ColumnHeader();
			this.ColMatchPath = new System.Windows.Forms.ColumnHeader();
			this.ColMatchSize = new System.Windows.Forms.ColumnHeader();
			this.ColMatchLoc = new System.Windows.Forms.ColumnHeader();
			this.ColMatchColor = new System.Windows.Forms.ColumnHeader();
			this.ColMatchData = new System.Windows.Forms.ColumnHeader();
			this.ColDesktop = new System.Windows.Forms.ColumnHeader();
			this.ColRunCmd = new System.Windows.Forms.ColumnHeader();
			this.ColAtOff = new System.Windows.Forms.ColumnHeader();
			this.ColModify = new System.Windows.Forms.ColumnHeader();
			this.ColEntry = new System.Windows.Forms.ColumnHeader();
			this.CmsLvAuto = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.TsmiUp = new System.Windows.Forms.ToolStripMenuItem();
			this.TsmiDown = new System.Windows.Forms.ToolStripMenuItem();
			this.Tss0 = new System.Windows.Forms.ToolStripSeparator();
			this.TsmiFitColWidthA = new System.Windows.Forms.ToolStripMenuItem();
			this.TsmiFitColWidthB = new System.Windows.Forms.ToolStripMenuItem();
			this.TsmiResetColWidth = new System.Windows.Forms.ToolStripMenuItem();
			this.Tss2 = new System.Windows.Forms.ToolStripSeparator();
			this.TsmiResetColOrder = new System.Windows.Forms.ToolStripMenuItem();
			this.GrWindow = new System.Windows.Forms.GroupBox();
			this.LaMatchImageSize = new System.Windows.Forms.Label();
			this.CmsMatchImage = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.LaPickResult = new System.Windows.Forms.Label();
			this.PbMatchImage = new System.Windows.Forms.PictureBox();
			this.NudMatchImageSize = new Library.NumericUpDownB();
			this.CmMatchColorNum = new System.Windows.Forms.ComboBox();
			this.CmMatchData = new System.Windows.Forms.ComboBox();
			this.CxMatchPath = new System.Windows.Forms.CheckBox();
			this.NudMatchData = new Library.NumericUpDownB();
			this.TbMatchPath = new System.Windows.Forms.TextBox();
			this.TbMatchClass = new System.Windows.Forms.TextBox();
			this.CxMatchTitle = new System.Windows.Forms.CheckBox();
			this.TbMatchTitle = new System.Windows.Forms.TextBox();
			this.NudMatchColorY = new Library.NumericUpDownB();
			this.NudMatchY = new Library.NumericUpDownB();
			this.CxMatchClass = new System.Windows.Forms.CheckBox();
			this.CxMatchSize = new System.Windows.Forms.CheckBox();
			this.NudMatchColorX = new Library.NumericUpDownB();
			this.CxMatchData = new System.Windows.Forms.CheckBox();
			this.NudMatchX = new Library.NumericUpDownB();
			this.LaMatchColor = new System.Windows.Forms.Label();
			this.LaMatchLocation = new System.Windows.Forms.Label();
			this.CxMatchColor = new System.Windows.Forms.CheckBox();
			this.CxMatchLoc = new System.Windows.Forms.CheckBox();
			this.CmMatchColor = new System.Windows.Forms.ComboBox();
			this.LaMatchSize = new System.Windows.Forms.Label();
			this.CmMatchLoc = new System.Windows.Forms.ComboBox();
			this.CmMatchSize = new System.Windows.Forms.ComboBox();
			this.NudMatchWidth = new Library.NumericUpDownB();
			this.NudMatchHeight = new Library.NumericUpDownB();
			this.CmAutoEntry = new System.Windows.Forms.ComboBox();
			this.BtReset = new System.Windows.Forms.Button();
			this.BtOk = new System.Windows.Forms.Button();
			this.BtCancel = new System.Windows.Forms.Button();
			this.GrMode = new System.Windows.Forms.GroupBox();
			this.CxModeAuto = new System.Windows.Forms.CheckBox();
			this.LaDurationUnit = new System.Windows.Forms.Label();
			this.NudDuration = new Library.NumericUpDownB();
			this.LaDelayUnit = new System.Windows.Forms.Label();
			this.NudDelay = new Library.NumericUpDownB();
			this.LaDelay = new System.Windows.Forms.Label();
			this.LaIntervalUnit = new System.Windows.Forms.Label();
			this.NudInterval = new Library.NumericUpDownB();
			this.LaInterval = new System.Windows.Forms.Label();
			this.RbModePatrol = new System.Windows.Forms.RadioButton();
			this.RbModeWin = new System.Windows.Forms.RadioButton();
			this.CxDuration = new System.Windows.Forms.CheckBox();
			this.TcAuto = new System.Windows.Forms.TabControl();
			this.TpAuto = new System.Windows.Forms.TabPage();
			this.SpAuto = new System.Windows.Forms.Splitter();
			this.PnLower = new System.Windows.Forms.Panel();
			this.GrExecute = new System.Windows.Forms.GroupBox();
			this.GrRunCmd = new System.Windows.Forms.GroupBox();
			this.LaRunCmd = new System.Windows.Forms.Label();
			this.TbRunCmd = new System.Windows.Forms.TextBox();
			this.CxRunCmdMin = new System.Windows.Forms.CheckBox();
			this.CxRunCmd = new System.Windows.Forms.CheckBox();
			this.GrDtSet = new System.Windows.Forms.GroupBox();
			this.RbDtAll = new System.Windows.Forms.RadioButton();
			this.RbDtLast = new System.Windows.Forms.RadioButton();
			this.RbDtName = new System.Windows.Forms.RadioButton();
			this.RbDtNew = new System.Windows.Forms.RadioButton();
			this.RbDtNumber = new System.Windows.Forms.RadioButton();
			this.TbDtName = new System.Windows.Forms.TextBox();
			this.RbDtCurrent = new System.Windows.Forms.RadioButton();
			this.NudDtNumber = new Library.NumericUpDownB();
			this.CxAtOff = new System.Windows.Forms.CheckBox();
			this.panel1 = new System.Windows.Forms.Panel();
			this.PnUpper = new System.Windows.Forms.Panel();
			this.BtAutoRemove = new System.Windows.Forms.Button();
			this.LaAutoEntry = new System.Windows.Forms.Label();
			this.TpOther = new System.Windows.Forms.TabPage();
			this.GrDetect = new System.Windows.Forms.GroupBox();
			this.CmDetKeepUnit = new System.Windows.Forms.ComboBox();
			this.CmDetIntervalUnit = new System.Windows.Forms.ComboBox();
			this.NudDetKeep = new Library.NumericUpDownB();
			this.LaDetKeep = new System.Windows.Forms.Label();
			this.NudDetInterval = new Library.NumericUpDownB();
			this.LaDetInterval = new System.Windows.Forms.Label();
			this.CxDetRemove = new System.Windows.Forms.CheckBox();
			this.CxSavePage = new System.Windows.Forms.CheckBox();
			this.GrAutoExe = new System.Windows.Forms.GroupBox();
			this.LaAuto = new System.Windows.Forms.Label();
			this.CmErrorSound = new System.Windows.Forms.ComboBox();
			this.BtErrorSound = new System.Windows.Forms.Button();
			this.CxErrorNotify = new System.Windows.Forms.CheckBox();
			this.CxErrorTip = new System.Windows.Forms.CheckBox();
			this.LaError = new System.Windows.Forms.Label();
			this.CmAutoSound = new System.Windows.Forms.ComboBox();
			this.BtAutoSound = new System.Windows.Forms.Button();
			this.CxAutoNotify = new System.Windows.Forms.CheckBox();
			this.CxAutoTip = new System.Windows.Forms.CheckBox();
			this.GrExcept = new System.Windows.Forms.GroupBox();
			this.CxExceptNoTitle = new System.Windows.Forms.CheckBox();
			this.CxExceptMy = new System.Windows.Forms.CheckBox();
			this.LaExceptUnit = new System.Windows.Forms.Label();
			this.NudExceptShort = new Library.NumericUpDownB();
			this.CxExceptMinimized = new System.Windows.Forms.CheckBox();
			this.CxExceptShort = new System.Windows.Forms.CheckBox();
			this.CxExceptHidden = new System.Windows.Forms.CheckBox();
			this.TpLog = new System.Windows.Forms.TabPage();
			this.RtbLog = new System.Windows.Forms.RichTextBox();
			this.CmsAutoDt = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.TsmiLogCopy = new System.Windows.Forms.ToolStripMenuItem();
			this.TsmiLogFold = new System.Windows.Forms.ToolStripMenuItem();
			this.TsmiDateFormat = new System.Windows.Forms.ToolStripMenuItem();
			this.TsmiLogWritable = new System.Windows.Forms.ToolStripMenuItem();
			this.Tss3 = new System.Windows.Forms.ToolStripSeparator();
			this.TsmiLoad = new System.Windows.Forms.ToolStripMenuItem();
			this.TsmiOnOff = new System.Windows.Forms.ToolStripMenuItem();
			this.TsmiClearDetect = new System.Windows.Forms.ToolStripMenuItem();
			this.Tss1 = new System.Windows.Forms.ToolStripSeparator();
			this.TsmiHelp = new System.Windows.Forms.ToolStripMenuItem();
			this.TsmiLogViewChanged = new System.Windows.Forms.ToolStripMenuItem();
			this.BtStatus = new System.Windows.Forms.Button();
			this.BtClearLog = new System.Windows.Forms.Button();
			this.CxLogDisp = new System.Windows.Forms.CheckBox();
			this.LaLogLines = new System.Windows.Forms.Label();
			this.NudLogLines = new Library.NumericUpDownB();
			this.TmLvAuto = new System.Windows.Forms.Timer(this.components);
			this.LaDetecting = new System.Windows.Forms.Label();
			this.LaOK = new System.Windows.Forms.Label();
			this.CmsLvAuto.SuspendLayout();
			this.GrWindow.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.PbMatchImage)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.NudMatchImageSize)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.NudMatchData)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.NudMatchColorY)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.NudMatchY)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.NudMatchColorX)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.NudMatchX)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.NudMatchWidth)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.NudMatchHeight)).BeginInit();
			this.GrMode.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.NudDuration)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.NudDelay)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.NudInterval)).BeginInit();
			this.TcAuto.SuspendLayout();
			this.TpAuto.SuspendLayout();
			this.PnLower.SuspendLayout();
			this.GrExecute.SuspendLayout();
			this.GrRunCmd.SuspendLayout();
			this.GrDtSet.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.NudDtNumber)).BeginInit();
			this.PnUpper.SuspendLayout();
			this.TpOther.SuspendLayout();
			this.GrDetect.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.NudDetKeep)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.NudDetInterval)).BeginInit();
			this.GrAutoExe.SuspendLayout();
			this.GrExcept.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.NudExceptShort)).BeginInit();
			this.TpLog.SuspendLayout();
			this.CmsAutoDt.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.NudLogLines)).BeginInit();
			this.SuspendLayout();
			// 
			// LvAuto
			// 
			this.LvAuto.AllowColumnReorder = true;
			this.LvAuto.Anchor = ((System.Windows.Forms.AnchorStyles) ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.LvAuto.AutoArrange = false;
			this.LvAuto.CheckBoxes = true;
			this.LvAuto.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ColName,
            this.ColMatchTitle,
            this.ColMatchClass,
            this.ColMatchPath,
            this.ColMatchSize,
            this.ColMatchLoc,
            this.ColMatchColor,
            this.ColMatchData,
            this.ColDesktop,
            this.ColRunCmd,
            this.ColAtOff,
            this.ColModify,
            this.ColEntry});
			this.LvAuto.ContextMenuStrip = this.CmsLvAuto;
			this.LvAuto.FullRowSelect = true;
			this.LvAuto.GridLines = true;
			this.LvAuto.HideSelection = false;
			this.LvAuto.LabelEdit = true;
			this.LvAuto.LabelWrap = false;
			this.LvAuto.Location = new System.Drawing.Point(3, 36);
			this.LvAuto.MultiSelect = false;
			this.LvAuto.Name = "LvAuto";
			this.LvAuto.ShowItemToolTips = true;
			this.LvAuto.Size = new System.Drawing.Size(394, 101);
			this.LvAuto.TabIndex = 3;
			this.LvAuto.UseCompatibleStateImageBehavior = false;
			this.LvAuto.View = System.Windows.Forms.View.Details;
			this.LvAuto.AfterLabelEdit += new System.Windows.Forms.LabelEditEventHandler(this.LvAutoAfterLabelEdit);
			this.LvAuto.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.LvAutoItemChecked);
			this.LvAuto.SelectedIndexChanged += new System.EventHandler(this.LvAutoSelectedIndexChanged);
			// 
			// ColName
			// 
			this.ColName.Text = "\u3000 名前";
			this.ColName.Width = 110;
			// 
			// ColMatchTitle
			// 
			this.ColMatchTitle.Text = "タイトル";
			this.ColMatchTitle.Width = 120;
			// 
			// ColMatchClass
			// 
			this.ColMatchClass.Text = "クラス";
			this.ColMatchClass.Width = 90;
			// 
			// ColMatchPath
			// 
			this.ColMatchPath.Text = "パス";
			this.ColMatchPath.Width = 120;
			// 
			// ColMatchSize
			// 
			this.ColMatchSize.Text = "サイズ";
			this.ColMatchSize.Width = 75;
			// 
			// ColMatchLoc
			// 
			this.ColMatchLoc.Text = "位置";
			this.ColMatchLoc.Width = 75;
			// 
			// ColMatchColor
			// 
			this.ColMatchColor.Text = "画像/色";
			// 
			// ColMatchData
			// 
			this.ColMatchData.Text = "データ";
			this.ColMatchData.Width = 40;
			// 
			// ColDesktop
			// 
			this.ColDesktop.Text = "デスクトップ";
			this.ColDesktop.Width = 65;
			// 
			// ColRunCmd
			// 
			this.ColRunCmd.Text = "外部コマンド";
			this.ColRunCmd.Width = 120;
			// 
			// ColAtOff
			// 
			this.ColAtOff.Text = "オフ";
			this.ColAtOff.Width = 30;
			// 
			// ColModify
			// 
			this.ColModify.Text = "更新";
			this.ColModify.Width = 75;
			// 
			// ColEntry
			// 
			this.ColEntry.Text = "追加";
			this.ColEntry.Width = 75;
			// 
			// CmsLvAuto
			// 
			this.CmsLvAuto.ImageScalingSize = new System.Drawing.Size(20, 20);
			this.CmsLvAuto.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.TsmiUp,
            this.TsmiDown,
            this.Tss0,
            this.TsmiFitColWidthA,
            this.TsmiFitColWidthB,
            this.TsmiResetColWidth,
            this.Tss2,
            this.TsmiResetColOrder});
			this.CmsLvAuto.Name = "cmsLvAuto";
			this.CmsLvAuto.Size = new System.Drawing.Size(160, 148);
			this.CmsLvAuto.Closing += new System.Windows.Forms.ToolStripDropDownClosingEventHandler(this.CmsAutoSetLvAutoClosing);
			this.CmsLvAuto.Opening += new System.ComponentModel.CancelEventHandler(this.CmsLvAutoOpening);
			this.CmsLvAuto.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.CmsLvAutoItemClicked);
			// 
			// TsmiUp
			// 
			this.TsmiUp.Name = "TsmiUp";
			this.TsmiUp.Size = new System.Drawing.Size(159, 22);
			this.TsmiUp.Text = "上へ (&U)";
			// 
			// TsmiDown
			// 
			this.TsmiDown.Name = "TsmiDown";
			this.TsmiDown.Size = new System.Drawing.Size(159, 22);
			this.TsmiDown.Text = "下へ (&D)";
			// 
			// Tss0
			// 
			this.Tss0.Name = "Tss0";
			this.Tss0.Size = new System.Drawing.Size(156, 6);
			// 
			// TsmiFitColWidthA
			// 
			this.TsmiFitColWidthA.Name = "TsmiFitColWidthA";
			this.TsmiFitColWidthA.Size = new System.Drawing.Size(159, 22);
			this.TsmiFitColWidthA.Text = "列幅フィット A (&A)";
			this.TsmiFitColWidthA.ToolTipText = "値に合わせる";
			// 
			// TsmiFitColWidthB
			// 
			this.TsmiFitColWidthB.Name = "TsmiFitColWidthB";
			this.TsmiFitColWidthB.Size = new System.Drawing.Size(159, 22);
			this.TsmiFitColWidthB.Text = "列幅フィット B (&B)";
			this.TsmiFitColWidthB.ToolTipText = "見出しと値に合わせる";
			// 
			// TsmiResetColWidth
			// 
			this.TsmiResetColWidth.Name = "TsmiResetColWidth";
			this.TsmiResetColWidth.Size = new System.Drawing.Size(159, 22);
			this.TsmiResetColWidth.Text = "列幅リセット (&W)";
			// 
			// Tss2
			// 
			this.Tss2.Name = "Tss2";
			this.Tss2.Size = new System.Drawing.Size(156, 6);
			// 
			// TsmiResetColOrder
			// 
			this.TsmiResetColOrder.Name = "TsmiResetColOrder";
			this.TsmiResetColOrder.Size = new System.Drawing.Size(159, 22);
			this.TsmiResetColOrder.Text = "列順リセット (&O)";
			// 
			// GrWindow
			// 
			this.GrWindow.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.GrWindow.BackColor = System.Drawing.Color.FromArgb(((int) (((byte) (239)))), ((int) (((byte) (237)))), ((int) (((byte) (211)))));
			this.GrWindow.Controls.Add(this.LaMatchImageSize);
			this.GrWindow.Controls.Add(this.LaPickResult);
			this.GrWindow.Controls.Add(this.PbMatchImage);
			this.GrWindow.Controls.Add(this.NudMatchImageSize);
			this.GrWindow.Controls.Add(this.CmMatchColorNum);
			this.GrWindow.Controls.Add(this.CmMatchData);
			this.GrWindow.Controls.Add(this.CxMatchPath);
			this.GrWindow.Controls.Add(this.NudMatchData);
			this.GrWindow.Controls.Add(this.TbMatchPath);
			this.GrWindow.Controls.Add(this.TbMatchClass);
			this.GrWindow.Controls.Add(this.CxMatchTitle);
			this.GrWindow.Controls.Add(this.TbMatchTitle);
			this.GrWindow.Controls.Add(this.NudMatchColorY);
			this.GrWindow.Controls.Add(this.NudMatchY);
			this.GrWindow.Controls.Add(this.CxMatchClass);
			this.GrWindow.Controls.Add(this.CxMatchSize);
			this.GrWindow.Controls.Add(this.NudMatchColorX);
			this.GrWindow.Controls.Add(this.CxMatchData);
			this.GrWindow.Controls.Add(this.NudMatchX);
			this.GrWindow.Controls.Add(this.LaMatchColor);
			this.GrWindow.Controls.Add(this.LaMatchLocation);
			this.GrWindow.Controls.Add(this.CxMatchColor);
			this.GrWindow.Controls.Add(this.CxMatchLoc);
			this.GrWindow.Controls.Add(this.CmMatchColor);
			this.GrWindow.Controls.Add(this.LaMatchSize);
			this.GrWindow.Controls.Add(this.CmMatchLoc);
			this.GrWindow.Controls.Add(this.CmMatchSize);
			this.GrWindow.Controls.Add(this.NudMatchWidth);
			this.GrWindow.Controls.Add(this.NudMatchHeight);
			this.GrWindow.Location = new System.Drawing.Point(3, 11);
			this.GrWindow.Name = "GrWindow";
			this.GrWindow.Size = new System.Drawing.Size(394, 216);
			this.GrWindow.TabIndex = 0;
			this.GrWindow.TabStop = false;
			this.GrWindow.Text = "ウインドウ条件";
			// 
			// LaMatchImageSize
			// 
			this.LaMatchImageSize.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.LaMatchImageSize.ContextMenuStrip = this.CmsMatchImage;
			this.LaMatchImageSize.Location = new System.Drawing.Point(123, 157);
			this.LaMatchImageSize.Name = "LaMatchImageSize";
			this.LaMatchImageSize.Size = new System.Drawing.Size(72, 23);
			this.LaMatchImageSize.TabIndex = 31;
			this.LaMatchImageSize.Text = "16 x 16";
			this.LaMatchImageSize.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.LaMatchImageSize.Visible = false;
			this.LaMatchImageSize.Click += new System.EventHandler(this.LaMatchImageSizeClick);
			// 
			// CmsMatchImage
			// 
			this.CmsMatchImage.Name = "CmsPbMatchImage";
			this.CmsMatchImage.ShowCheckMargin = true;
			this.CmsMatchImage.ShowImageMargin = false;
			this.CmsMatchImage.Size = new System.Drawing.Size(61, 4);
			this.CmsMatchImage.Opening += new System.ComponentModel.CancelEventHandler(this.CmsMatchImageOpening);
			this.CmsMatchImage.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.CmsPbMatchImageItemClicked);
			// 
			// LaPickResult
			// 
			this.LaPickResult.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.LaPickResult.AutoEllipsis = true;
			this.LaPickResult.Location = new System.Drawing.Point(378, 160);
			this.LaPickResult.Margin = new System.Windows.Forms.Padding(0);
			this.LaPickResult.Name = "LaPickResult";
			this.LaPickResult.Size = new System.Drawing.Size(13, 50);
			this.LaPickResult.TabIndex = 30;
			this.LaPickResult.Text = "LaPickResult";
			// 
			// PbMatchImage
			// 
			this.PbMatchImage.ContextMenuStrip = this.CmsMatchImage;
			this.PbMatchImage.Location = new System.Drawing.Point(77, 159);
			this.PbMatchImage.Name = "PbMatchImage";
			this.PbMatchImage.Size = new System.Drawing.Size(39, 20);
			this.PbMatchImage.TabIndex = 26;
			this.PbMatchImage.TabStop = false;
			this.PbMatchImage.Click += new System.EventHandler(this.PbMatchImageClick);
			// 
			// NudMatchImageSize
			// 
			this.NudMatchImageSize.BackColor = System.Drawing.SystemColors.Window;
			this.NudMatchImageSize.ContextMenuStrip = this.CmsMatchImage;
			this.NudMatchImageSize.Location = new System.Drawing.Point(123, 157);
			this.NudMatchImageSize.Maximum = new decimal(new int[] {
            32767,
            0,
            0,
            0});
			this.NudMatchImageSize.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.NudMatchImageSize.Name = "NudMatchImageSize";
			this.NudMatchImageSize.Size = new System.Drawing.Size(72, 23);
			this.NudMatchImageSize.SuppressZero = false;
			this.NudMatchImageSize.TabIndex = 17;
			this.NudMatchImageSize.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.NudMatchImageSize.ThousandsSeparator = true;
			this.NudMatchImageSize.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.NudMatchImageSize.ValueChanged += new System.EventHandler(this.NudMatchColorValueChanged);
			// 
			// CmMatchColorNum
			// 
			this.CmMatchColorNum.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.CmMatchColorNum.FormattingEnabled = true;
			this.CmMatchColorNum.IntegralHeight = false;
			this.CmMatchColorNum.Location = new System.Drawing.Point(27, 157);
			this.CmMatchColorNum.MaxDropDownItems = 20;
			this.CmMatchColorNum.Name = "CmMatchColorNum";
			this.CmMatchColorNum.Size = new System.Drawing.Size(45, 23);
			this.CmMatchColorNum.TabIndex = 17;
			this.CmMatchColorNum.SelectedIndexChanged += new System.EventHandler(this.CmMatchColorNumSelectedIndexChanged);
			// 
			// CmMatchData
			// 
			this.CmMatchData.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.CmMatchData.FormattingEnabled = true;
			this.CmMatchData.IntegralHeight = false;
			this.CmMatchData.Items.AddRange(new object[] {
            " 等しい",
            " 以外",
            " 以下",
            " 以上"});
			this.CmMatchData.Location = new System.Drawing.Point(201, 184);
			this.CmMatchData.MaxDropDownItems = 20;
			this.CmMatchData.Name = "CmMatchData";
			this.CmMatchData.Size = new System.Drawing.Size(80, 23);
			this.CmMatchData.TabIndex = 24;
			this.CmMatchData.SelectedIndexChanged += new System.EventHandler(this.CmMatchDataSelectedIndexChanged);
			// 
			// CxMatchPath
			// 
			this.CxMatchPath.AutoSize = true;
			this.CxMatchPath.Location = new System.Drawing.Point(10, 80);
			this.CxMatchPath.Margin = new System.Windows.Forms.Padding(3, 3, 0, 3);
			this.CxMatchPath.Name = "CxMatchPath";
			this.CxMatchPath.Size = new System.Drawing.Size(45, 19);
			this.CxMatchPath.TabIndex = 4;
			this.CxMatchPath.Text = "パス";
			this.CxMatchPath.ThreeState = true;
			this.CxMatchPath.UseVisualStyleBackColor = true;
			this.CxMatchPath.CheckStateChanged += new System.EventHandler(this.CxMatchCheckStateChanged);
			// 
			// NudMatchData
			// 
			this.NudMatchData.BackColor = System.Drawing.SystemColors.Window;
			this.NudMatchData.Location = new System.Drawing.Point(76, 185);
			this.NudMatchData.Maximum = new decimal(new int[] {
            2147483647,
            0,
            0,
            0});
			this.NudMatchData.Minimum = new decimal(new int[] {
            -2147483648,
            0,
            0,
            -2147483648});
			this.NudMatchData.Name = "NudMatchData";
			this.NudMatchData.Size = new System.Drawing.Size(120, 23);
			this.NudMatchData.SuppressZero = false;
			this.NudMatchData.TabIndex = 23;
			this.NudMatchData.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.NudMatchData.ThousandsSeparator = true;
			this.NudMatchData.ValueChanged += new System.EventHandler(this.NudMatchDataValueChanged);
			// 
			// TbMatchPath
			// 
			this.TbMatchPath.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.TbMatchPath.Location = new System.Drawing.Point(76, 76);
			this.TbMatchPath.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
			this.TbMatchPath.MaxLength = 512;
			this.TbMatchPath.Name = "TbMatchPath";
			this.TbMatchPath.Size = new System.Drawing.Size(312, 23);
			this.TbMatchPath.TabIndex = 5;
			this.TbMatchPath.TextChanged += new System.EventHandler(this.TbMatchPathTextChanged);
			// 
			// TbMatchClass
			// 
			this.TbMatchClass.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.TbMatchClass.Location = new System.Drawing.Point(76, 47);
			this.TbMatchClass.MaxLength = 512;
			this.TbMatchClass.Name = "TbMatchClass";
			this.TbMatchClass.Size = new System.Drawing.Size(312, 23);
			this.TbMatchClass.TabIndex = 3;
			this.TbMatchClass.TextChanged += new System.EventHandler(this.TbMatchClassTextChanged);
			// 
			// CxMatchTitle
			// 
			this.CxMatchTitle.AutoSize = true;
			this.CxMatchTitle.Location = new System.Drawing.Point(10, 22);
			this.CxMatchTitle.Margin = new System.Windows.Forms.Padding(3, 3, 0, 3);
			this.CxMatchTitle.Name = "CxMatchTitle";
			this.CxMatchTitle.Size = new System.Drawing.Size(62, 19);
			this.CxMatchTitle.TabIndex = 0;
			this.CxMatchTitle.Text = "タイトル";
			this.CxMatchTitle.ThreeState = true;
			this.CxMatchTitle.UseVisualStyleBackColor = true;
			this.CxMatchTitle.CheckStateChanged += new System.EventHandler(this.CxMatchCheckStateChanged);
			// 
			// TbMatchTitle
			// 
			this.TbMatchTitle.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.TbMatchTitle.Location = new System.Drawing.Point(76, 20);
			this.TbMatchTitle.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
			this.TbMatchTitle.MaxLength = 512;
			this.TbMatchTitle.Name = "TbMatchTitle";
			this.TbMatchTitle.Size = new System.Drawing.Size(312, 23);
			this.TbMatchTitle.TabIndex = 1;
			this.TbMatchTitle.TextChanged += new System.EventHandler(this.TbMatchTitleTextChanged);
			// 
			// NudMatchColorY
			// 
			this.NudMatchColorY.BackColor = System.Drawing.SystemColors.Window;
			this.NudMatchColorY.Location = new System.Drawing.Point(296, 157);
			this.NudMatchColorY.Maximum = new decimal(new int[] {
            32767,
            0,
            0,
            0});
			this.NudMatchColorY.Name = "NudMatchColorY";
			this.NudMatchColorY.Size = new System.Drawing.Size(80, 23);
			this.NudMatchColorY.SuppressZero = false;
			this.NudMatchColorY.TabIndex = 21;
			this.NudMatchColorY.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.NudMatchColorY.ThousandsSeparator = true;
			this.NudMatchColorY.ValueChanged += new System.EventHandler(this.NudMatchColorValueChanged);
			// 
			// NudMatchY
			// 
			this.NudMatchY.BackColor = System.Drawing.SystemColors.Window;
			this.NudMatchY.Location = new System.Drawing.Point(296, 130);
			this.NudMatchY.Maximum = new decimal(new int[] {
            32767,
            0,
            0,
            0});
			this.NudMatchY.Minimum = new decimal(new int[] {
            32768,
            0,
            0,
            -2147483648});
			this.NudMatchY.Name = "NudMatchY";
			this.NudMatchY.Size = new System.Drawing.Size(80, 23);
			this.NudMatchY.SuppressZero = false;
			this.NudMatchY.TabIndex = 15;
			this.NudMatchY.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.NudMatchY.ThousandsSeparator = true;
			this.NudMatchY.ValueChanged += new System.EventHandler(this.NudMatchSizeLocChanged);
			// 
			// CxMatchClass
			// 
			this.CxMatchClass.AutoSize = true;
			this.CxMatchClass.Location = new System.Drawing.Point(10, 49);
			this.CxMatchClass.Margin = new System.Windows.Forms.Padding(3, 3, 0, 3);
			this.CxMatchClass.Name = "CxMatchClass";
			this.CxMatchClass.Size = new System.Drawing.Size(52, 19);
			this.CxMatchClass.TabIndex = 2;
			this.CxMatchClass.Text = "クラス";
			this.CxMatchClass.ThreeState = true;
			this.CxMatchClass.UseVisualStyleBackColor = true;
			this.CxMatchClass.CheckStateChanged += new System.EventHandler(this.CxMatchCheckStateChanged);
			// 
			// CxMatchSize
			// 
			this.CxMatchSize.AutoSize = true;
			this.CxMatchSize.Location = new System.Drawing.Point(10, 105);
			this.CxMatchSize.Margin = new System.Windows.Forms.Padding(3, 3, 0, 3);
			this.CxMatchSize.Name = "CxMatchSize";
			this.CxMatchSize.Size = new System.Drawing.Size(54, 19);
			this.CxMatchSize.TabIndex = 6;
			this.CxMatchSize.Text = "サイズ";
			this.CxMatchSize.UseVisualStyleBackColor = true;
			this.CxMatchSize.CheckedChanged += new System.EventHandler(this.CxMatchSizeCheckedChanged);
			// 
			// NudMatchColorX
			// 
			this.NudMatchColorX.BackColor = System.Drawing.SystemColors.Window;
			this.NudMatchColorX.Location = new System.Drawing.Point(201, 157);
			this.NudMatchColorX.Maximum = new decimal(new int[] {
            32767,
            0,
            0,
            0});
			this.NudMatchColorX.Name = "NudMatchColorX";
			this.NudMatchColorX.Size = new System.Drawing.Size(80, 23);
			this.NudMatchColorX.SuppressZero = false;
			this.NudMatchColorX.TabIndex = 19;
			this.NudMatchColorX.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.NudMatchColorX.ThousandsSeparator = true;
			this.NudMatchColorX.ValueChanged += new System.EventHandler(this.NudMatchColorValueChanged);
			// 
			// CxMatchData
			// 
			this.CxMatchData.AutoSize = true;
			this.CxMatchData.Location = new System.Drawing.Point(10, 186);
			this.CxMatchData.Margin = new System.Windows.Forms.Padding(3, 3, 0, 3);
			this.CxMatchData.Name = "CxMatchData";
			this.CxMatchData.Size = new System.Drawing.Size(52, 19);
			this.CxMatchData.TabIndex = 22;
			this.CxMatchData.Text = "データ";
			this.CxMatchData.ThreeState = true;
			this.CxMatchData.UseVisualStyleBackColor = true;
			this.CxMatchData.CheckStateChanged += new System.EventHandler(this.CxMatchDataCheckStateChanged);
			// 
			// NudMatchX
			// 
			this.NudMatchX.BackColor = System.Drawing.SystemColors.Window;
			this.NudMatchX.Location = new System.Drawing.Point(201, 130);
			this.NudMatchX.Maximum = new decimal(new int[] {
            32767,
            0,
            0,
            0});
			this.NudMatchX.Minimum = new decimal(new int[] {
            32768,
            0,
            0,
            -2147483648});
			this.NudMatchX.Name = "NudMatchX";
			this.NudMatchX.Size = new System.Drawing.Size(80, 23);
			this.NudMatchX.SuppressZero = false;
			this.NudMatchX.TabIndex = 13;
			this.NudMatchX.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.NudMatchX.ThousandsSeparator = true;
			this.NudMatchX.ValueChanged += new System.EventHandler(this.NudMatchSizeLocChanged);
			// 
			// LaMatchColor
			// 
			this.LaMatchColor.AutoSize = true;
			this.LaMatchColor.ImageAlign = System.Drawing.ContentAlignment.TopRight;
			this.LaMatchColor.Location = new System.Drawing.Point(283, 159);
			this.LaMatchColor.Margin = new System.Windows.Forms.Padding(0);
			this.LaMatchColor.Name = "LaMatchColor";
			this.LaMatchColor.Size = new System.Drawing.Size(10, 15);
			this.LaMatchColor.TabIndex = 20;
			this.LaMatchColor.Text = ",";
			// 
			// LaMatchLocation
			// 
			this.LaMatchLocation.AutoSize = true;
			this.LaMatchLocation.ImageAlign = System.Drawing.ContentAlignment.TopRight;
			this.LaMatchLocation.Location = new System.Drawing.Point(283, 132);
			this.LaMatchLocation.Margin = new System.Windows.Forms.Padding(0);
			this.LaMatchLocation.Name = "LaMatchLocation";
			this.LaMatchLocation.Size = new System.Drawing.Size(10, 15);
			this.LaMatchLocation.TabIndex = 14;
			this.LaMatchLocation.Text = ",";
			// 
			// CxMatchColor
			// 
			this.CxMatchColor.AutoSize = true;
			this.CxMatchColor.Location = new System.Drawing.Point(10, 159);
			this.CxMatchColor.Margin = new System.Windows.Forms.Padding(3, 3, 0, 3);
			this.CxMatchColor.Name = "CxMatchColor";
			this.CxMatchColor.Size = new System.Drawing.Size(38, 19);
			this.CxMatchColor.TabIndex = 16;
			this.CxMatchColor.Text = "色";
			this.CxMatchColor.ThreeState = true;
			this.CxMatchColor.UseVisualStyleBackColor = true;
			this.CxMatchColor.CheckStateChanged += new System.EventHandler(this.CxMatchColorCheckStateChanged);
			// 
			// CxMatchLoc
			// 
			this.CxMatchLoc.AutoSize = true;
			this.CxMatchLoc.Location = new System.Drawing.Point(10, 132);
			this.CxMatchLoc.Margin = new System.Windows.Forms.Padding(3, 3, 0, 3);
			this.CxMatchLoc.Name = "CxMatchLoc";
			this.CxMatchLoc.Size = new System.Drawing.Size(50, 19);
			this.CxMatchLoc.TabIndex = 11;
			this.CxMatchLoc.Text = "位置";
			this.CxMatchLoc.UseVisualStyleBackColor = true;
			this.CxMatchLoc.CheckedChanged += new System.EventHandler(this.CxMatchLocCheckedChanged);
			// 
			// CmMatchColor
			// 
			this.CmMatchColor.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.CmMatchColor.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.CmMatchColor.FormattingEnabled = true;
			this.CmMatchColor.IntegralHeight = false;
			this.CmMatchColor.Items.AddRange(new object[] {
            "画面から採取",
            "16 進で入力",
            "R, G, B で入力",
            "R, G, B % で入力",
            "10 進で入力",
            "リセット"});
			this.CmMatchColor.Location = new System.Drawing.Point(76, 157);
			this.CmMatchColor.MaxDropDownItems = 20;
			this.CmMatchColor.Name = "CmMatchColor";
			this.CmMatchColor.Size = new System.Drawing.Size(120, 23);
			this.CmMatchColor.TabIndex = 18;
			this.CmMatchColor.SelectedIndexChanged += new System.EventHandler(this.CmMatchColorSelectedIndexChanged);
			// 
			// LaMatchSize
			// 
			this.LaMatchSize.AutoSize = true;
			this.LaMatchSize.Location = new System.Drawing.Point(283, 105);
			this.LaMatchSize.Margin = new System.Windows.Forms.Padding(0);
			this.LaMatchSize.Name = "LaMatchSize";
			this.LaMatchSize.Size = new System.Drawing.Size(13, 15);
			this.LaMatchSize.TabIndex = 9;
			this.LaMatchSize.Text = "x";
			// 
			// CmMatchLoc
			// 
			this.CmMatchLoc.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.CmMatchLoc.FormattingEnabled = true;
			this.CmMatchLoc.IntegralHeight = false;
			this.CmMatchLoc.Items.AddRange(new object[] {
            "等しい",
            "異なる",
            "両方より大きい",
            "両方より小さい",
            "X が等しい",
            "X が異なる",
            "X がより大きい",
            "X がより小さい",
            "Y が等しい",
            "Y が異なる",
            "Y がより大きい",
            "Y がより小さい"});
			this.CmMatchLoc.Location = new System.Drawing.Point(76, 130);
			this.CmMatchLoc.MaxDropDownItems = 20;
			this.CmMatchLoc.Name = "CmMatchLoc";
			this.CmMatchLoc.Size = new System.Drawing.Size(120, 23);
			this.CmMatchLoc.TabIndex = 12;
			this.CmMatchLoc.SelectedIndexChanged += new System.EventHandler(this.CmMatchLocSelectedIndexChanged);
			// 
			// CmMatchSize
			// 
			this.CmMatchSize.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.CmMatchSize.FormattingEnabled = true;
			this.CmMatchSize.IntegralHeight = false;
			this.CmMatchSize.Items.AddRange(new object[] {
            "通常表示",
            "最小化",
            "最大化",
            "等しい",
            "異なる",
            "両方より大きい",
            "両方より小さい",
            "幅が等しい",
            "幅が異なる",
            "幅がより大きい",
            "幅がより小さい",
            "高さが等しい",
            "高さが異なる",
            "高さがより大きい",
            "高さがより小さい"});
			this.CmMatchSize.Location = new System.Drawing.Point(76, 103);
			this.CmMatchSize.MaxDropDownItems = 20;
			this.CmMatchSize.Name = "CmMatchSize";
			this.CmMatchSize.Size = new System.Drawing.Size(120, 23);
			this.CmMatchSize.TabIndex = 7;
			this.CmMatchSize.SelectedIndexChanged += new System.EventHandler(this.CmMatchSizeSelectedIndexChanged);
			// 
			// NudMatchWidth
			// 
			this.NudMatchWidth.BackColor = System.Drawing.SystemColors.Window;
			this.NudMatchWidth.Location = new System.Drawing.Point(201, 103);
			this.NudMatchWidth.Maximum = new decimal(new int[] {
            32767,
            0,
            0,
            0});
			this.NudMatchWidth.Minimum = new decimal(new int[] {
            32768,
            0,
            0,
            -2147483648});
			this.NudMatchWidth.Name = "NudMatchWidth";
			this.NudMatchWidth.Size = new System.Drawing.Size(80, 23);
			this.NudMatchWidth.SuppressZero = false;
			this.NudMatchWidth.TabIndex = 8;
			this.NudMatchWidth.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.NudMatchWidth.ThousandsSeparator = true;
			this.NudMatchWidth.ValueChanged += new System.EventHandler(this.NudMatchSizeLocChanged);
			// 
			// NudMatchHeight
			// 
			this.NudMatchHeight.BackColor = System.Drawing.SystemColors.Window;
			this.NudMatchHeight.Location = new System.Drawing.Point(296, 103);
			this.NudMatchHeight.Maximum = new decimal(new int[] {
            32767,
            0,
            0,
            0});
			this.NudMatchHeight.Minimum = new decimal(new int[] {
            32768,
            0,
            0,
            -2147483648});
			this.NudMatchHeight.Name = "NudMatchHeight";
			this.NudMatchHeight.Size = new System.Drawing.Size(80, 23);
			this.NudMatchHeight.SuppressZero = false;
			this.NudMatchHeight.TabIndex = 10;
			this.NudMatchHeight.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.NudMatchHeight.ThousandsSeparator = true;
			this.NudMatchHeight.ValueChanged += new System.EventHandler(this.NudMatchSizeLocChanged);
			// 
			// CmAutoEntry
			// 
			this.CmAutoEntry.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.CmAutoEntry.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.CmAutoEntry.FormattingEnabled = true;
			this.CmAutoEntry.IntegralHeight = false;
			this.CmAutoEntry.Location = new System.Drawing.Point(34, 7);
			this.CmAutoEntry.Margin = new System.Windows.Forms.Padding(0, 3, 0, 3);
			this.CmAutoEntry.MaxDropDownItems = 20;
			this.CmAutoEntry.Name = "CmAutoEntry";
			this.CmAutoEntry.Size = new System.Drawing.Size(318, 23);
			this.CmAutoEntry.TabIndex = 1;
			this.CmAutoEntry.SelectedIndexChanged += new System.EventHandler(this.CmAutoEntrySelectedIndexChanged);
			this.CmAutoEntry.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.CmAutoEntryKeyPress);
			// 
			// BtReset
			// 
			this.BtReset.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.BtReset.Location = new System.Drawing.Point(130, 697);
			this.BtReset.Name = "BtReset";
			this.BtReset.Size = new System.Drawing.Size(75, 25);
			this.BtReset.TabIndex = 2;
			this.BtReset.Text = "リセット";
			this.BtReset.UseVisualStyleBackColor = true;
			this.BtReset.Click += new System.EventHandler(this.BtResetClick);
			this.BtReset.MouseUp += new System.Windows.Forms.MouseEventHandler(this.BtResetMouseUp);
			// 
			// BtOk
			// 
			this.BtOk.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.BtOk.Location = new System.Drawing.Point(237, 697);
			this.BtOk.Name = "BtOk";
			this.BtOk.Size = new System.Drawing.Size(75, 25);
			this.BtOk.TabIndex = 4;
			this.BtOk.Text = "OK";
			this.BtOk.UseVisualStyleBackColor = true;
			this.BtOk.Click += new System.EventHandler(this.BtOkClick);
			this.BtOk.MouseUp += new System.Windows.Forms.MouseEventHandler(this.BtOkMouseUp);
			// 
			// BtCancel
			// 
			this.BtCancel.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.BtCancel.Location = new System.Drawing.Point(318, 697);
			this.BtCancel.Name = "BtCancel";
			this.BtCancel.Size = new System.Drawing.Size(75, 25);
			this.BtCancel.TabIndex = 5;
			this.BtCancel.Text = "キャンセル";
			this.BtCancel.UseVisualStyleBackColor = true;
			this.BtCancel.Click += new System.EventHandler(this.BtCancelClick);
			this.BtCancel.MouseUp += new System.Windows.Forms.MouseEventHandler(this.BtCancelMouseUp);
			// 
			// GrMode
			// 
			this.GrMode.BackColor = System.Drawing.Color.FromArgb(((int) (((byte) (218)))), ((int) (((byte) (229)))), ((int) (((byte) (238)))));
			this.GrMode.Controls.Add(this.CxModeAuto);
			this.GrMode.Controls.Add(this.LaDurationUnit);
			this.GrMode.Controls.Add(this.NudDuration);
			this.GrMode.Controls.Add(this.LaDelayUnit);
			this.GrMode.Controls.Add(this.NudDelay);
			this.GrMode.Controls.Add(this.LaDelay);
			this.GrMode.Controls.Add(this.LaIntervalUnit);
			this.GrMode.Controls.Add(this.NudInterval);
			this.GrMode.Controls.Add(this.LaInterval);
			this.GrMode.Controls.Add(this.RbModePatrol);
			this.GrMode.Controls.Add(this.RbModeWin);
			this.GrMode.Controls.Add(this.CxDuration);
			this.GrMode.Location = new System.Drawing.Point(5, 8);
			this.GrMode.Margin = new System.Windows.Forms.Padding(5);
			this.GrMode.Name = "GrMode";
			this.GrMode.Size = new System.Drawing.Size(375, 131);
			this.GrMode.TabIndex = 0;
			this.GrMode.TabStop = false;
			this.GrMode.Text = "検出モード";
			// 
			// CxModeAuto
			// 
			this.CxModeAuto.AutoSize = true;
			this.CxModeAuto.Location = new System.Drawing.Point(15, 22);
			this.CxModeAuto.Name = "CxModeAuto";
			this.CxModeAuto.Size = new System.Drawing.Size(230, 19);
			this.CxModeAuto.TabIndex = 0;
			this.CxModeAuto.Text = "自動項目の設定内容で自動的に選択する";
			this.CxModeAuto.UseVisualStyleBackColor = true;
			this.CxModeAuto.CheckedChanged += new System.EventHandler(this.CxModeAutoCheckedChanged);
			// 
			// LaDurationUnit
			// 
			this.LaDurationUnit.AutoSize = true;
			this.LaDurationUnit.Location = new System.Drawing.Point(149, 103);
			this.LaDurationUnit.Name = "LaDurationUnit";
			this.LaDurationUnit.Size = new System.Drawing.Size(19, 15);
			this.LaDurationUnit.TabIndex = 8;
			this.LaDurationUnit.Text = "秒";
			// 
			// NudDuration
			// 
			this.NudDuration.BackColor = System.Drawing.SystemColors.Window;
			this.NudDuration.DecimalPlaces = 1;
			this.NudDuration.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
			this.NudDuration.Location = new System.Drawing.Point(66, 99);
			this.NudDuration.Margin = new System.Windows.Forms.Padding(0, 3, 0, 3);
			this.NudDuration.Maximum = new decimal(new int[] {
            32767,
            0,
            0,
            0});
			this.NudDuration.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            65536});
			this.NudDuration.Name = "NudDuration";
			this.NudDuration.Size = new System.Drawing.Size(80, 23);
			this.NudDuration.SuppressZero = false;
			this.NudDuration.TabIndex = 7;
			this.NudDuration.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.NudDuration.ThousandsSeparator = true;
			this.NudDuration.Value = new decimal(new int[] {
            15,
            0,
            0,
            0});
			this.NudDuration.ValueChanged += new System.EventHandler(this.NudTimeValueChanged);
			// 
			// LaDelayUnit
			// 
			this.LaDelayUnit.AutoSize = true;
			this.LaDelayUnit.Location = new System.Drawing.Point(149, 75);
			this.LaDelayUnit.Name = "LaDelayUnit";
			this.LaDelayUnit.Size = new System.Drawing.Size(19, 15);
			this.LaDelayUnit.TabIndex = 5;
			this.LaDelayUnit.Text = "秒";
			// 
			// NudDelay
			// 
			this.NudDelay.BackColor = System.Drawing.SystemColors.Window;
			this.NudDelay.DecimalPlaces = 1;
			this.NudDelay.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
			this.NudDelay.Location = new System.Drawing.Point(66, 71);
			this.NudDelay.Margin = new System.Windows.Forms.Padding(0, 3, 0, 3);
			this.NudDelay.Maximum = new decimal(new int[] {
            32767,
            0,
            0,
            0});
			this.NudDelay.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            65536});
			this.NudDelay.Name = "NudDelay";
			this.NudDelay.Size = new System.Drawing.Size(80, 23);
			this.NudDelay.SuppressZero = false;
			this.NudDelay.TabIndex = 4;
			this.NudDelay.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.NudDelay.ThousandsSeparator = true;
			this.NudDelay.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.NudDelay.ValueChanged += new System.EventHandler(this.NudTimeValueChanged);
			// 
			// LaDelay
			// 
			this.LaDelay.AutoSize = true;
			this.LaDelay.Location = new System.Drawing.Point(32, 74);
			this.LaDelay.Margin = new System.Windows.Forms.Padding(0);
			this.LaDelay.Name = "LaDelay";
			this.LaDelay.Size = new System.Drawing.Size(30, 15);
			this.LaDelay.TabIndex = 3;
			this.LaDelay.Text = "遅れ";
			this.LaDelay.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// LaIntervalUnit
			// 
			this.LaIntervalUnit.AutoSize = true;
			this.LaIntervalUnit.Location = new System.Drawing.Point(319, 75);
			this.LaIntervalUnit.Name = "LaIntervalUnit";
			this.LaIntervalUnit.Size = new System.Drawing.Size(19, 15);
			this.LaIntervalUnit.TabIndex = 11;
			this.LaIntervalUnit.Text = "秒";
			// 
			// NudInterval
			// 
			this.NudInterval.BackColor = System.Drawing.SystemColors.Window;
			this.NudInterval.DecimalPlaces = 1;
			this.NudInterval.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
			this.NudInterval.Location = new System.Drawing.Point(236, 71);
			this.NudInterval.Margin = new System.Windows.Forms.Padding(0, 3, 0, 3);
			this.NudInterval.Maximum = new decimal(new int[] {
            32767,
            0,
            0,
            0});
			this.NudInterval.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            65536});
			this.NudInterval.Name = "NudInterval";
			this.NudInterval.Size = new System.Drawing.Size(80, 23);
			this.NudInterval.SuppressZero = false;
			this.NudInterval.TabIndex = 10;
			this.NudInterval.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.NudInterval.ThousandsSeparator = true;
			this.NudInterval.Value = new decimal(new int[] {
            5,
            0,
            0,
            0});
			this.NudInterval.ValueChanged += new System.EventHandler(this.NudTimeValueChanged);
			// 
			// LaInterval
			// 
			this.LaInterval.AutoSize = true;
			this.LaInterval.Location = new System.Drawing.Point(202, 74);
			this.LaInterval.Margin = new System.Windows.Forms.Padding(0);
			this.LaInterval.Name = "LaInterval";
			this.LaInterval.Size = new System.Drawing.Size(31, 15);
			this.LaInterval.TabIndex = 9;
			this.LaInterval.Text = "周期";
			this.LaInterval.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// RbModePatrol
			// 
			this.RbModePatrol.AutoSize = true;
			this.RbModePatrol.Location = new System.Drawing.Point(205, 47);
			this.RbModePatrol.Name = "RbModePatrol";
			this.RbModePatrol.Size = new System.Drawing.Size(135, 19);
			this.RbModePatrol.TabIndex = 2;
			this.RbModePatrol.TabStop = true;
			this.RbModePatrol.Text = "連続して周期的に巡回";
			this.RbModePatrol.UseVisualStyleBackColor = true;
			this.RbModePatrol.CheckedChanged += new System.EventHandler(this.RbModeCheckedChanged);
			// 
			// RbModeWin
			// 
			this.RbModeWin.AutoSize = true;
			this.RbModeWin.Location = new System.Drawing.Point(15, 47);
			this.RbModeWin.Name = "RbModeWin";
			this.RbModeWin.Size = new System.Drawing.Size(148, 19);
			this.RbModeWin.TabIndex = 1;
			this.RbModeWin.TabStop = true;
			this.RbModeWin.Text = "ウインドウ表示など変化時";
			this.RbModeWin.UseVisualStyleBackColor = true;
			this.RbModeWin.CheckedChanged += new System.EventHandler(this.RbModeCheckedChanged);
			// 
			// CxDuration
			// 
			this.CxDuration.AutoSize = true;
			this.CxDuration.Location = new System.Drawing.Point(15, 100);
			this.CxDuration.Margin = new System.Windows.Forms.Padding(3, 3, 0, 3);
			this.CxDuration.Name = "CxDuration";
			this.CxDuration.Size = new System.Drawing.Size(50, 19);
			this.CxDuration.TabIndex = 6;
			this.CxDuration.Text = "時間";
			this.CxDuration.UseVisualStyleBackColor = true;
			this.CxDuration.CheckedChanged += new System.EventHandler(this.CxDurationCheckedChanged);
			// 
			// TcAuto
			// 
			this.TcAuto.Controls.Add(this.TpAuto);
			this.TcAuto.Controls.Add(this.TpOther);
			this.TcAuto.Controls.Add(this.TpLog);
			this.TcAuto.ItemSize = new System.Drawing.Size(96, 24);
			this.TcAuto.Location = new System.Drawing.Point(0, 0);
			this.TcAuto.Name = "TcAuto";
			this.TcAuto.SelectedIndex = 0;
			this.TcAuto.ShowToolTips = true;
			this.TcAuto.Size = new System.Drawing.Size(410, 693);
			this.TcAuto.SizeMode = System.Windows.Forms.TabSizeMode.Fixed;
			this.TcAuto.TabIndex = 0;
			this.TcAuto.SelectedIndexChanged += new System.EventHandler(this.TcAutoSelectedIndexChanged);
			this.TcAuto.DoubleClick += new System.EventHandler(this.TcAutoDoubleClick);
			// 
			// TpAuto
			// 
			this.TpAuto.Controls.Add(this.SpAuto);
			this.TpAuto.Controls.Add(this.PnLower);
			this.TpAuto.Controls.Add(this.PnUpper);
			this.TpAuto.Location = new System.Drawing.Point(4, 28);
			this.TpAuto.Name = "TpAuto";
			this.TpAuto.Size = new System.Drawing.Size(402, 661);
			this.TpAuto.TabIndex = 0;
			this.TpAuto.Text = "対象と動作";
			this.TpAuto.UseVisualStyleBackColor = true;
			this.TpAuto.ClientSizeChanged += new System.EventHandler(this.TabPageClientSizeChanged);
			// 
			// SpAuto
			// 
			this.SpAuto.Dock = System.Windows.Forms.DockStyle.Top;
			this.SpAuto.Location = new System.Drawing.Point(0, 143);
			this.SpAuto.MinSize = 108;
			this.SpAuto.Name = "SpAuto";
			this.SpAuto.Size = new System.Drawing.Size(402, 5);
			this.SpAuto.TabIndex = 1;
			this.SpAuto.TabStop = false;
			// 
			// PnLower
			// 
			this.PnLower.AutoScroll = true;
			this.PnLower.Controls.Add(this.GrWindow);
			this.PnLower.Controls.Add(this.GrExecute);
			this.PnLower.Controls.Add(this.panel1);
			this.PnLower.Dock = System.Windows.Forms.DockStyle.Fill;
			this.PnLower.Location = new System.Drawing.Point(0, 143);
			this.PnLower.Name = "PnLower";
			this.PnLower.Size = new System.Drawing.Size(402, 518);
			this.PnLower.TabIndex = 8;
			// 
			// GrExecute
			// 
			this.GrExecute.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.GrExecute.BackColor = System.Drawing.Color.FromArgb(((int) (((byte) (217)))), ((int) (((byte) (238)))), ((int) (((byte) (255)))));
			this.GrExecute.Controls.Add(this.GrRunCmd);
			this.GrExecute.Controls.Add(this.GrDtSet);
			this.GrExecute.Controls.Add(this.CxAtOff);
			this.GrExecute.Location = new System.Drawing.Point(3, 239);
			this.GrExecute.Margin = new System.Windows.Forms.Padding(3, 3, 3, 30);
			this.GrExecute.Name = "GrExecute";
			this.GrExecute.Size = new System.Drawing.Size(395, 270);
			this.GrExecute.TabIndex = 1;
			this.GrExecute.TabStop = false;
			this.GrExecute.Text = "動作";
			// 
			// GrRunCmd
			// 
			this.GrRunCmd.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.GrRunCmd.Controls.Add(this.LaRunCmd);
			this.GrRunCmd.Controls.Add(this.TbRunCmd);
			this.GrRunCmd.Controls.Add(this.CxRunCmdMin);
			this.GrRunCmd.Controls.Add(this.CxRunCmd);
			this.GrRunCmd.Location = new System.Drawing.Point(6, 146);
			this.GrRunCmd.Name = "GrRunCmd";
			this.GrRunCmd.Size = new System.Drawing.Size(383, 79);
			this.GrRunCmd.TabIndex = 1;
			this.GrRunCmd.TabStop = false;
			this.GrRunCmd.Text = "外部コマンド";
			// 
			// LaRunCmd
			// 
			this.LaRunCmd.AutoSize = true;
			this.LaRunCmd.Location = new System.Drawing.Point(233, 23);
			this.LaRunCmd.Name = "LaRunCmd";
			this.LaRunCmd.Size = new System.Drawing.Size(145, 15);
			this.LaRunCmd.TabIndex = 4;
			this.LaRunCmd.Text = "スペースを含む場合 \"\" で括る";
			// 
			// TbRunCmd
			// 
			this.TbRunCmd.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.TbRunCmd.Location = new System.Drawing.Point(10, 47);
			this.TbRunCmd.MaxLength = 512;
			this.TbRunCmd.Name = "TbRunCmd";
			this.TbRunCmd.Size = new System.Drawing.Size(367, 23);
			this.TbRunCmd.TabIndex = 2;
			this.TbRunCmd.TextChanged += new System.EventHandler(this.RunCmdChanged);
			// 
			// CxRunCmdMin
			// 
			this.CxRunCmdMin.AutoSize = true;
			this.CxRunCmdMin.Location = new System.Drawing.Point(99, 22);
			this.CxRunCmdMin.Name = "CxRunCmdMin";
			this.CxRunCmdMin.Size = new System.Drawing.Size(96, 19);
			this.CxRunCmdMin.TabIndex = 1;
			this.CxRunCmdMin.Text = "最小化で起動";
			this.CxRunCmdMin.UseVisualStyleBackColor = true;
			this.CxRunCmdMin.CheckedChanged += new System.EventHandler(this.RunCmdChanged);
			// 
			// CxRunCmd
			// 
			this.CxRunCmd.AutoSize = true;
			this.CxRunCmd.Location = new System.Drawing.Point(10, 22);
			this.CxRunCmd.Name = "CxRunCmd";
			this.CxRunCmd.Size = new System.Drawing.Size(69, 19);
			this.CxRunCmd.TabIndex = 0;
			this.CxRunCmd.Text = "実行する";
			this.CxRunCmd.UseVisualStyleBackColor = true;
			this.CxRunCmd.CheckedChanged += new System.EventHandler(this.RunCmdChanged);
			// 
			// GrDtSet
			// 
			this.GrDtSet.Controls.Add(this.RbDtAll);
			this.GrDtSet.Controls.Add(this.RbDtLast);
			this.GrDtSet.Controls.Add(this.RbDtName);
			this.GrDtSet.Controls.Add(this.RbDtNew);
			this.GrDtSet.Controls.Add(this.RbDtNumber);
			this.GrDtSet.Controls.Add(this.TbDtName);
			this.GrDtSet.Controls.Add(this.RbDtCurrent);
			this.GrDtSet.Controls.Add(this.NudDtNumber);
			this.GrDtSet.Location = new System.Drawing.Point(6, 23);
			this.GrDtSet.Name = "GrDtSet";
			this.GrDtSet.Size = new System.Drawing.Size(383, 106);
			this.GrDtSet.TabIndex = 0;
			this.GrDtSet.TabStop = false;
			this.GrDtSet.Text = "表示する仮想デスクトップ";
			// 
			// RbDtAll
			// 
			this.RbDtAll.AutoSize = true;
			this.RbDtAll.Location = new System.Drawing.Point(10, 22);
			this.RbDtAll.Name = "RbDtAll";
			this.RbDtAll.Size = new System.Drawing.Size(46, 19);
			this.RbDtAll.TabIndex = 0;
			this.RbDtAll.TabStop = true;
			this.RbDtAll.Text = "全て";
			this.RbDtAll.UseVisualStyleBackColor = true;
			this.RbDtAll.CheckedChanged += new System.EventHandler(this.RbDtCheckedChanged);
			// 
			// RbDtLast
			// 
			this.RbDtLast.AutoSize = true;
			this.RbDtLast.Location = new System.Drawing.Point(209, 76);
			this.RbDtLast.Name = "RbDtLast";
			this.RbDtLast.Size = new System.Drawing.Size(49, 19);
			this.RbDtLast.TabIndex = 7;
			this.RbDtLast.TabStop = true;
			this.RbDtLast.Text = "最後";
			this.RbDtLast.UseVisualStyleBackColor = true;
			this.RbDtLast.CheckedChanged += new System.EventHandler(this.RbDtCheckedChanged);
			// 
			// RbDtName
			// 
			this.RbDtName.AutoSize = true;
			this.RbDtName.Location = new System.Drawing.Point(10, 49);
			this.RbDtName.Name = "RbDtName";
			this.RbDtName.Size = new System.Drawing.Size(49, 19);
			this.RbDtName.TabIndex = 3;
			this.RbDtName.TabStop = true;
			this.RbDtName.Text = "名前";
			this.RbDtName.UseVisualStyleBackColor = true;
			this.RbDtName.CheckedChanged += new System.EventHandler(this.RbDtCheckedChanged);
			// 
			// RbDtNew
			// 
			this.RbDtNew.AutoSize = true;
			this.RbDtNew.Location = new System.Drawing.Point(209, 22);
			this.RbDtNew.Name = "RbDtNew";
			this.RbDtNew.Size = new System.Drawing.Size(73, 19);
			this.RbDtNew.TabIndex = 2;
			this.RbDtNew.TabStop = true;
			this.RbDtNew.Text = "新規作成";
			this.RbDtNew.UseVisualStyleBackColor = true;
			this.RbDtNew.CheckedChanged += new System.EventHandler(this.RbDtCheckedChanged);
			// 
			// RbDtNumber
			// 
			this.RbDtNumber.AutoSize = true;
			this.RbDtNumber.Location = new System.Drawing.Point(10, 76);
			this.RbDtNumber.Name = "RbDtNumber";
			this.RbDtNumber.Size = new System.Drawing.Size(49, 19);
			this.RbDtNumber.TabIndex = 5;
			this.RbDtNumber.TabStop = true;
			this.RbDtNumber.Text = "番号";
			this.RbDtNumber.UseVisualStyleBackColor = true;
			this.RbDtNumber.CheckedChanged += new System.EventHandler(this.RbDtCheckedChanged);
			// 
			// TbDtName
			// 
			this.TbDtName.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.TbDtName.Location = new System.Drawing.Point(76, 47);
			this.TbDtName.MaxLength = 512;
			this.TbDtName.Name = "TbDtName";
			this.TbDtName.Size = new System.Drawing.Size(301, 23);
			this.TbDtName.TabIndex = 4;
			this.TbDtName.TextChanged += new System.EventHandler(this.TbDtNameTextChanged);
			// 
			// RbDtCurrent
			// 
			this.RbDtCurrent.AutoSize = true;
			this.RbDtCurrent.Location = new System.Drawing.Point(99, 22);
			this.RbDtCurrent.Name = "RbDtCurrent";
			this.RbDtCurrent.Size = new System.Drawing.Size(70, 19);
			this.RbDtCurrent.TabIndex = 1;
			this.RbDtCurrent.TabStop = true;
			this.RbDtCurrent.Text = "現在のみ";
			this.RbDtCurrent.UseVisualStyleBackColor = true;
			this.RbDtCurrent.CheckedChanged += new System.EventHandler(this.RbDtCheckedChanged);
			// 
			// NudDtNumber
			// 
			this.NudDtNumber.BackColor = System.Drawing.SystemColors.Window;
			this.NudDtNumber.Location = new System.Drawing.Point(76, 75);
			this.NudDtNumber.Maximum = new decimal(new int[] {
            256,
            0,
            0,
            0});
			this.NudDtNumber.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.NudDtNumber.Name = "NudDtNumber";
			this.NudDtNumber.Size = new System.Drawing.Size(80, 23);
			this.NudDtNumber.SuppressZero = false;
			this.NudDtNumber.TabIndex = 6;
			this.NudDtNumber.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.NudDtNumber.ThousandsSeparator = true;
			this.NudDtNumber.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.NudDtNumber.ValueChanged += new System.EventHandler(this.NudDtNumberValueChanged);
			// 
			// CxAtOff
			// 
			this.CxAtOff.AutoSize = true;
			this.CxAtOff.Location = new System.Drawing.Point(10, 241);
			this.CxAtOff.Name = "CxAtOff";
			this.CxAtOff.Size = new System.Drawing.Size(107, 19);
			this.CxAtOff.TabIndex = 2;
			this.CxAtOff.Text = "動作後オフにする";
			this.CxAtOff.UseVisualStyleBackColor = true;
			this.CxAtOff.CheckedChanged += new System.EventHandler(this.CxAtOffCheckedChanged);
			// 
			// panel1
			// 
			this.panel1.Location = new System.Drawing.Point(179, 495);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(162, 19);
			this.panel1.TabIndex = 2;
			// 
			// PnUpper
			// 
			this.PnUpper.Controls.Add(this.CmAutoEntry);
			this.PnUpper.Controls.Add(this.LvAuto);
			this.PnUpper.Controls.Add(this.BtAutoRemove);
			this.PnUpper.Controls.Add(this.LaAutoEntry);
			this.PnUpper.Dock = System.Windows.Forms.DockStyle.Top;
			this.PnUpper.Location = new System.Drawing.Point(0, 0);
			this.PnUpper.Margin = new System.Windows.Forms.Padding(0);
			this.PnUpper.MinimumSize = new System.Drawing.Size(396, 108);
			this.PnUpper.Name = "PnUpper";
			this.PnUpper.Size = new System.Drawing.Size(402, 143);
			this.PnUpper.TabIndex = 0;
			// 
			// BtAutoRemove
			// 
			this.BtAutoRemove.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.BtAutoRemove.Location = new System.Drawing.Point(355, 6);
			this.BtAutoRemove.Name = "BtAutoRemove";
			this.BtAutoRemove.Size = new System.Drawing.Size(43, 25);
			this.BtAutoRemove.TabIndex = 2;
			this.BtAutoRemove.Text = "削除";
			this.BtAutoRemove.UseVisualStyleBackColor = true;
			this.BtAutoRemove.Click += new System.EventHandler(this.BtAutoRemoveClick);
			// 
			// LaAutoEntry
			// 
			this.LaAutoEntry.AutoSize = true;
			this.LaAutoEntry.Location = new System.Drawing.Point(3, 10);
			this.LaAutoEntry.Margin = new System.Windows.Forms.Padding(0);
			this.LaAutoEntry.Name = "LaAutoEntry";
			this.LaAutoEntry.Size = new System.Drawing.Size(31, 15);
			this.LaAutoEntry.TabIndex = 0;
			this.LaAutoEntry.Text = "追加";
			this.LaAutoEntry.Click += new System.EventHandler(this.LaAutoEntryClick);
			// 
			// TpOther
			// 
			this.TpOther.AutoScroll = true;
			this.TpOther.Controls.Add(this.GrDetect);
			this.TpOther.Controls.Add(this.CxSavePage);
			this.TpOther.Controls.Add(this.GrAutoExe);
			this.TpOther.Controls.Add(this.GrExcept);
			this.TpOther.Controls.Add(this.GrMode);
			this.TpOther.Location = new System.Drawing.Point(4, 28);
			this.TpOther.Name = "TpOther";
			this.TpOther.Padding = new System.Windows.Forms.Padding(3);
			this.TpOther.Size = new System.Drawing.Size(402, 661);
			this.TpOther.TabIndex = 1;
			this.TpOther.Text = "その他設定";
			this.TpOther.UseVisualStyleBackColor = true;
			// 
			// GrDetect
			// 
			this.GrDetect.BackColor = System.Drawing.Color.FromArgb(((int) (((byte) (238)))), ((int) (((byte) (236)))), ((int) (((byte) (218)))));
			this.GrDetect.Controls.Add(this.CmDetKeepUnit);
			this.GrDetect.Controls.Add(this.CmDetIntervalUnit);
			this.GrDetect.Controls.Add(this.NudDetKeep);
			this.GrDetect.Controls.Add(this.LaDetKeep);
			this.GrDetect.Controls.Add(this.NudDetInterval);
			this.GrDetect.Controls.Add(this.LaDetInterval);
			this.GrDetect.Controls.Add(this.CxDetRemove);
			this.GrDetect.Location = new System.Drawing.Point(5, 396);
			this.GrDetect.Name = "GrDetect";
			this.GrDetect.Size = new System.Drawing.Size(375, 80);
			this.GrDetect.TabIndex = 3;
			this.GrDetect.TabStop = false;
			this.GrDetect.Text = "検出済み項目の整理";
			// 
			// CmDetKeepUnit
			// 
			this.CmDetKeepUnit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.CmDetKeepUnit.FormattingEnabled = true;
			this.CmDetKeepUnit.IntegralHeight = false;
			this.CmDetKeepUnit.Items.AddRange(new object[] {
            " 秒",
            " 分",
            " 時",
            " 日",
            " 週"});
			this.CmDetKeepUnit.Location = new System.Drawing.Point(205, 49);
			this.CmDetKeepUnit.MaxDropDownItems = 20;
			this.CmDetKeepUnit.Name = "CmDetKeepUnit";
			this.CmDetKeepUnit.Size = new System.Drawing.Size(55, 23);
			this.CmDetKeepUnit.TabIndex = 5;
			this.CmDetKeepUnit.SelectedIndexChanged += new System.EventHandler(this.CmTimeUnitSelectedIndexChanged);
			// 
			// CmDetIntervalUnit
			// 
			this.CmDetIntervalUnit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.CmDetIntervalUnit.FormattingEnabled = true;
			this.CmDetIntervalUnit.IntegralHeight = false;
			this.CmDetIntervalUnit.Items.AddRange(new object[] {
            " 秒",
            " 分",
            " 時",
            " 日",
            " 週"});
			this.CmDetIntervalUnit.Location = new System.Drawing.Point(205, 20);
			this.CmDetIntervalUnit.MaxDropDownItems = 20;
			this.CmDetIntervalUnit.Name = "CmDetIntervalUnit";
			this.CmDetIntervalUnit.Size = new System.Drawing.Size(55, 23);
			this.CmDetIntervalUnit.TabIndex = 2;
			this.CmDetIntervalUnit.SelectedIndexChanged += new System.EventHandler(this.CmTimeUnitSelectedIndexChanged);
			// 
			// NudDetKeep
			// 
			this.NudDetKeep.BackColor = System.Drawing.SystemColors.Window;
			this.NudDetKeep.DecimalPlaces = 1;
			this.NudDetKeep.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
			this.NudDetKeep.Location = new System.Drawing.Point(266, 49);
			this.NudDetKeep.Maximum = new decimal(new int[] {
            32767,
            0,
            0,
            0});
			this.NudDetKeep.Name = "NudDetKeep";
			this.NudDetKeep.Size = new System.Drawing.Size(80, 23);
			this.NudDetKeep.SuppressZero = false;
			this.NudDetKeep.TabIndex = 6;
			this.NudDetKeep.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.NudDetKeep.ThousandsSeparator = true;
			this.NudDetKeep.Value = new decimal(new int[] {
            30,
            0,
            0,
            0});
			this.NudDetKeep.ValueChanged += new System.EventHandler(this.NudTimeValueChanged);
			// 
			// LaDetKeep
			// 
			this.LaDetKeep.AutoSize = true;
			this.LaDetKeep.Location = new System.Drawing.Point(41, 51);
			this.LaDetKeep.Margin = new System.Windows.Forms.Padding(0);
			this.LaDetKeep.Name = "LaDetKeep";
			this.LaDetKeep.Size = new System.Drawing.Size(160, 15);
			this.LaDetKeep.TabIndex = 4;
			this.LaDetKeep.Text = "対象削除済み項目の保持時間";
			this.LaDetKeep.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// NudDetInterval
			// 
			this.NudDetInterval.BackColor = System.Drawing.SystemColors.Window;
			this.NudDetInterval.DecimalPlaces = 1;
			this.NudDetInterval.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
			this.NudDetInterval.Location = new System.Drawing.Point(266, 20);
			this.NudDetInterval.Maximum = new decimal(new int[] {
            32767,
            0,
            0,
            0});
			this.NudDetInterval.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            65536});
			this.NudDetInterval.Name = "NudDetInterval";
			this.NudDetInterval.Size = new System.Drawing.Size(80, 23);
			this.NudDetInterval.SuppressZero = false;
			this.NudDetInterval.TabIndex = 3;
			this.NudDetInterval.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.NudDetInterval.ThousandsSeparator = true;
			this.NudDetInterval.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.NudDetInterval.ValueChanged += new System.EventHandler(this.NudTimeValueChanged);
			// 
			// LaDetInterval
			// 
			this.LaDetInterval.AutoSize = true;
			this.LaDetInterval.Location = new System.Drawing.Point(170, 23);
			this.LaDetInterval.Margin = new System.Windows.Forms.Padding(0);
			this.LaDetInterval.Name = "LaDetInterval";
			this.LaDetInterval.Size = new System.Drawing.Size(31, 15);
			this.LaDetInterval.TabIndex = 1;
			this.LaDetInterval.Text = "周期";
			this.LaDetInterval.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// CxDetRemove
			// 
			this.CxDetRemove.AutoSize = true;
			this.CxDetRemove.Location = new System.Drawing.Point(15, 22);
			this.CxDetRemove.Name = "CxDetRemove";
			this.CxDetRemove.Size = new System.Drawing.Size(114, 19);
			this.CxDetRemove.TabIndex = 0;
			this.CxDetRemove.Text = "周期的に整理する";
			this.CxDetRemove.UseVisualStyleBackColor = true;
			this.CxDetRemove.CheckedChanged += new System.EventHandler(this.CxDetRemoveCheckedChanged);
			// 
			// CxSavePage
			// 
			this.CxSavePage.AutoSize = true;
			this.CxSavePage.Location = new System.Drawing.Point(8, 485);
			this.CxSavePage.Name = "CxSavePage";
			this.CxSavePage.Size = new System.Drawing.Size(214, 19);
			this.CxSavePage.TabIndex = 4;
			this.CxSavePage.Text = "設定画面の表示していたタブを記憶する";
			this.CxSavePage.ThreeState = true;
			this.CxSavePage.UseVisualStyleBackColor = true;
			// 
			// GrAutoExe
			// 
			this.GrAutoExe.BackColor = System.Drawing.Color.FromArgb(((int) (((byte) (223)))), ((int) (((byte) (238)))), ((int) (((byte) (218)))));
			this.GrAutoExe.Controls.Add(this.LaAuto);
			this.GrAutoExe.Controls.Add(this.CmErrorSound);
			this.GrAutoExe.Controls.Add(this.BtErrorSound);
			this.GrAutoExe.Controls.Add(this.CxErrorNotify);
			this.GrAutoExe.Controls.Add(this.CxErrorTip);
			this.GrAutoExe.Controls.Add(this.LaError);
			this.GrAutoExe.Controls.Add(this.CmAutoSound);
			this.GrAutoExe.Controls.Add(this.BtAutoSound);
			this.GrAutoExe.Controls.Add(this.CxAutoNotify);
			this.GrAutoExe.Controls.Add(this.CxAutoTip);
			this.GrAutoExe.Location = new System.Drawing.Point(5, 246);
			this.GrAutoExe.Margin = new System.Windows.Forms.Padding(5);
			this.GrAutoExe.Name = "GrAutoExe";
			this.GrAutoExe.Size = new System.Drawing.Size(375, 137);
			this.GrAutoExe.TabIndex = 2;
			this.GrAutoExe.TabStop = false;
			this.GrAutoExe.Text = "通知";
			// 
			// LaAuto
			// 
			this.LaAuto.AutoSize = true;
			this.LaAuto.Location = new System.Drawing.Point(14, 24);
			this.LaAuto.Name = "LaAuto";
			this.LaAuto.Size = new System.Drawing.Size(31, 15);
			this.LaAuto.TabIndex = 0;
			this.LaAuto.Text = "動作";
			// 
			// CmErrorSound
			// 
			this.CmErrorSound.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.CmErrorSound.FormattingEnabled = true;
			this.CmErrorSound.IntegralHeight = false;
			this.CmErrorSound.Location = new System.Drawing.Point(69, 106);
			this.CmErrorSound.MaxDropDownItems = 20;
			this.CmErrorSound.Name = "CmErrorSound";
			this.CmErrorSound.Size = new System.Drawing.Size(232, 23);
			this.CmErrorSound.TabIndex = 8;
			this.CmErrorSound.SelectedIndexChanged += new System.EventHandler(this.CmSoundSelectedIndexChanged);
			// 
			// BtErrorSound
			// 
			this.BtErrorSound.Font = new System.Drawing.Font("Yu Gothic UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte) (128)));
			this.BtErrorSound.Location = new System.Drawing.Point(307, 106);
			this.BtErrorSound.Name = "BtErrorSound";
			this.BtErrorSound.Size = new System.Drawing.Size(25, 25);
			this.BtErrorSound.TabIndex = 9;
			this.BtErrorSound.UseVisualStyleBackColor = false;
			this.BtErrorSound.Click += new System.EventHandler(this.BtSoundClick);
			this.BtErrorSound.Paint += new System.Windows.Forms.PaintEventHandler(this.BtSoundPaint);
			// 
			// CxErrorNotify
			// 
			this.CxErrorNotify.AutoSize = true;
			this.CxErrorNotify.Location = new System.Drawing.Point(205, 83);
			this.CxErrorNotify.Name = "CxErrorNotify";
			this.CxErrorNotify.Size = new System.Drawing.Size(97, 19);
			this.CxErrorNotify.TabIndex = 7;
			this.CxErrorNotify.Text = "システムの通知";
			this.CxErrorNotify.UseVisualStyleBackColor = true;
			// 
			// CxErrorTip
			// 
			this.CxErrorTip.AutoSize = true;
			this.CxErrorTip.Location = new System.Drawing.Point(69, 83);
			this.CxErrorTip.Name = "CxErrorTip";
			this.CxErrorTip.Size = new System.Drawing.Size(79, 19);
			this.CxErrorTip.TabIndex = 6;
			this.CxErrorTip.Text = "ツールチップ";
			this.CxErrorTip.UseVisualStyleBackColor = true;
			// 
			// LaError
			// 
			this.LaError.AutoSize = true;
			this.LaError.Location = new System.Drawing.Point(12, 84);
			this.LaError.Name = "LaError";
			this.LaError.Size = new System.Drawing.Size(32, 15);
			this.LaError.TabIndex = 5;
			this.LaError.Text = "エラー";
			// 
			// CmAutoSound
			// 
			this.CmAutoSound.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.CmAutoSound.FormattingEnabled = true;
			this.CmAutoSound.IntegralHeight = false;
			this.CmAutoSound.Location = new System.Drawing.Point(69, 46);
			this.CmAutoSound.MaxDropDownItems = 20;
			this.CmAutoSound.Name = "CmAutoSound";
			this.CmAutoSound.Size = new System.Drawing.Size(232, 23);
			this.CmAutoSound.TabIndex = 3;
			this.CmAutoSound.SelectedIndexChanged += new System.EventHandler(this.CmSoundSelectedIndexChanged);
			// 
			// BtAutoSound
			// 
			this.BtAutoSound.Font = new System.Drawing.Font("Yu Gothic UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte) (128)));
			this.BtAutoSound.Location = new System.Drawing.Point(307, 46);
			this.BtAutoSound.Name = "BtAutoSound";
			this.BtAutoSound.Size = new System.Drawing.Size(25, 25);
			this.BtAutoSound.TabIndex = 4;
			this.BtAutoSound.UseVisualStyleBackColor = false;
			this.BtAutoSound.Click += new System.EventHandler(this.BtSoundClick);
			this.BtAutoSound.Paint += new System.Windows.Forms.PaintEventHandler(this.BtSoundPaint);
			// 
			// CxAutoNotify
			// 
			this.CxAutoNotify.AutoSize = true;
			this.CxAutoNotify.Location = new System.Drawing.Point(205, 23);
			this.CxAutoNotify.Name = "CxAutoNotify";
			this.CxAutoNotify.Size = new System.Drawing.Size(97, 19);
			this.CxAutoNotify.TabIndex = 2;
			this.CxAutoNotify.Text = "システムの通知";
			this.CxAutoNotify.UseVisualStyleBackColor = true;
			// 
			// CxAutoTip
			// 
			this.CxAutoTip.AutoSize = true;
			this.CxAutoTip.Location = new System.Drawing.Point(69, 23);
			this.CxAutoTip.Name = "CxAutoTip";
			this.CxAutoTip.Size = new System.Drawing.Size(79, 19);
			this.CxAutoTip.TabIndex = 1;
			this.CxAutoTip.Text = "ツールチップ";
			this.CxAutoTip.UseVisualStyleBackColor = true;
			// 
			// GrExcept
			// 
			this.GrExcept.BackColor = System.Drawing.Color.FromArgb(((int) (((byte) (218)))), ((int) (((byte) (238)))), ((int) (((byte) (230)))));
			this.GrExcept.Controls.Add(this.CxExceptNoTitle);
			this.GrExcept.Controls.Add(this.CxExceptMy);
			this.GrExcept.Controls.Add(this.LaExceptUnit);
			this.GrExcept.Controls.Add(this.NudExceptShort);
			this.GrExcept.Controls.Add(this.CxExceptMinimized);
			this.GrExcept.Controls.Add(this.CxExceptShort);
			this.GrExcept.Controls.Add(this.CxExceptHidden);
			this.GrExcept.Location = new System.Drawing.Point(5, 153);
			this.GrExcept.Margin = new System.Windows.Forms.Padding(5);
			this.GrExcept.Name = "GrExcept";
			this.GrExcept.Size = new System.Drawing.Size(375, 78);
			this.GrExcept.TabIndex = 1;
			this.GrExcept.TabStop = false;
			this.GrExcept.Text = "除外ウインドウ";
			// 
			// CxExceptNoTitle
			// 
			this.CxExceptNoTitle.AutoSize = true;
			this.CxExceptNoTitle.Location = new System.Drawing.Point(15, 20);
			this.CxExceptNoTitle.Name = "CxExceptNoTitle";
			this.CxExceptNoTitle.Size = new System.Drawing.Size(80, 19);
			this.CxExceptNoTitle.TabIndex = 0;
			this.CxExceptNoTitle.Text = "タイトルなし";
			this.CxExceptNoTitle.UseVisualStyleBackColor = true;
			// 
			// CxExceptMy
			// 
			this.CxExceptMy.AutoSize = true;
			this.CxExceptMy.Location = new System.Drawing.Point(115, 48);
			this.CxExceptMy.Name = "CxExceptMy";
			this.CxExceptMy.Size = new System.Drawing.Size(74, 19);
			this.CxExceptMy.TabIndex = 6;
			this.CxExceptMy.Text = "自分自身";
			this.CxExceptMy.UseVisualStyleBackColor = true;
			// 
			// LaExceptUnit
			// 
			this.LaExceptUnit.AutoSize = true;
			this.LaExceptUnit.Location = new System.Drawing.Point(288, 51);
			this.LaExceptUnit.Name = "LaExceptUnit";
			this.LaExceptUnit.Size = new System.Drawing.Size(31, 15);
			this.LaExceptUnit.TabIndex = 4;
			this.LaExceptUnit.Text = "画素";
			// 
			// NudExceptShort
			// 
			this.NudExceptShort.BackColor = System.Drawing.SystemColors.Window;
			this.NudExceptShort.Location = new System.Drawing.Point(205, 47);
			this.NudExceptShort.Margin = new System.Windows.Forms.Padding(0, 3, 0, 3);
			this.NudExceptShort.Maximum = new decimal(new int[] {
            32767,
            0,
            0,
            0});
			this.NudExceptShort.Minimum = new decimal(new int[] {
            32768,
            0,
            0,
            -2147483648});
			this.NudExceptShort.Name = "NudExceptShort";
			this.NudExceptShort.Size = new System.Drawing.Size(80, 23);
			this.NudExceptShort.SuppressZero = false;
			this.NudExceptShort.TabIndex = 3;
			this.NudExceptShort.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.NudExceptShort.ThousandsSeparator = true;
			// 
			// CxExceptMinimized
			// 
			this.CxExceptMinimized.AutoSize = true;
			this.CxExceptMinimized.Location = new System.Drawing.Point(115, 20);
			this.CxExceptMinimized.Name = "CxExceptMinimized";
			this.CxExceptMinimized.Size = new System.Drawing.Size(62, 19);
			this.CxExceptMinimized.TabIndex = 1;
			this.CxExceptMinimized.Text = "最小化";
			this.CxExceptMinimized.UseVisualStyleBackColor = true;
			// 
			// CxExceptShort
			// 
			this.CxExceptShort.AutoSize = true;
			this.CxExceptShort.Location = new System.Drawing.Point(205, 20);
			this.CxExceptShort.Name = "CxExceptShort";
			this.CxExceptShort.Size = new System.Drawing.Size(133, 19);
			this.CxExceptShort.TabIndex = 2;
			this.CxExceptShort.Text = "幅/高さが指定値以下";
			this.CxExceptShort.UseVisualStyleBackColor = true;
			this.CxExceptShort.CheckedChanged += new System.EventHandler(this.CxExceptShortCheckedChanged);
			// 
			// CxExceptHidden
			// 
			this.CxExceptHidden.AutoSize = true;
			this.CxExceptHidden.Location = new System.Drawing.Point(15, 48);
			this.CxExceptHidden.Name = "CxExceptHidden";
			this.CxExceptHidden.Size = new System.Drawing.Size(62, 19);
			this.CxExceptHidden.TabIndex = 5;
			this.CxExceptHidden.Text = "非表示";
			this.CxExceptHidden.UseVisualStyleBackColor = true;
			// 
			// TpLog
			// 
			this.TpLog.Controls.Add(this.RtbLog);
			this.TpLog.Controls.Add(this.BtStatus);
			this.TpLog.Controls.Add(this.BtClearLog);
			this.TpLog.Controls.Add(this.CxLogDisp);
			this.TpLog.Controls.Add(this.LaLogLines);
			this.TpLog.Controls.Add(this.NudLogLines);
			this.TpLog.Location = new System.Drawing.Point(4, 28);
			this.TpLog.Name = "TpLog";
			this.TpLog.Size = new System.Drawing.Size(402, 661);
			this.TpLog.TabIndex = 2;
			this.TpLog.Text = "記録";
			this.TpLog.UseVisualStyleBackColor = true;
			// 
			// RtbLog
			// 
			this.RtbLog.Anchor = ((System.Windows.Forms.AnchorStyles) ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.RtbLog.ContextMenuStrip = this.CmsAutoDt;
			this.RtbLog.HideSelection = false;
			this.RtbLog.Location = new System.Drawing.Point(0, 3);
			this.RtbLog.Name = "RtbLog";
			this.RtbLog.ReadOnly = true;
			this.RtbLog.Size = new System.Drawing.Size(402, 625);
			this.RtbLog.TabIndex = 0;
			this.RtbLog.Text = "";
			this.RtbLog.WordWrap = false;
			// 
			// CmsAutoDt
			// 
			this.CmsAutoDt.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.TsmiLogCopy,
            this.TsmiLogFold,
            this.TsmiDateFormat,
            this.TsmiLogWritable,
            this.Tss3,
            this.TsmiLoad,
            this.TsmiOnOff,
            this.TsmiClearDetect,
            this.Tss1,
            this.TsmiHelp,
            this.TsmiLogViewChanged});
			this.CmsAutoDt.Name = "cmsAutoDt";
			this.CmsAutoDt.Size = new System.Drawing.Size(188, 214);
			this.CmsAutoDt.Opening += new System.ComponentModel.CancelEventHandler(this.CmsAutoDtOpening);
			this.CmsAutoDt.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.CmsAutoDtItemClicked);
			// 
			// TsmiLogCopy
			// 
			this.TsmiLogCopy.Name = "TsmiLogCopy";
			this.TsmiLogCopy.Size = new System.Drawing.Size(187, 22);
			this.TsmiLogCopy.Text = "コピー (&C)";
			// 
			// TsmiLogFold
			// 
			this.TsmiLogFold.Name = "TsmiLogFold";
			this.TsmiLogFold.Size = new System.Drawing.Size(187, 22);
			this.TsmiLogFold.Text = "右端で折りたたむ (&F)";
			// 
			// TsmiDateFormat
			// 
			this.TsmiDateFormat.Name = "TsmiDateFormat";
			this.TsmiDateFormat.Size = new System.Drawing.Size(187, 22);
			this.TsmiDateFormat.Text = "日時の書式設定 ... (&D)";
			// 
			// TsmiLogWritable
			// 
			this.TsmiLogWritable.Name = "TsmiLogWritable";
			this.TsmiLogWritable.Size = new System.Drawing.Size(187, 22);
			this.TsmiLogWritable.Text = "書込可能にする (&E)";
			// 
			// Tss3
			// 
			this.Tss3.Name = "Tss3";
			this.Tss3.Size = new System.Drawing.Size(184, 6);
			// 
			// TsmiLoad
			// 
			this.TsmiLoad.Name = "TsmiLoad";
			this.TsmiLoad.Size = new System.Drawing.Size(187, 22);
			this.TsmiLoad.Text = "表示にロードし直す (&L)";
			// 
			// TsmiOnOff
			// 
			this.TsmiOnOff.Name = "TsmiOnOff";
			this.TsmiOnOff.Size = new System.Drawing.Size(187, 22);
			this.TsmiOnOff.Text = "オン/オフ切替 (&S)";
			// 
			// TsmiClearDetect
			// 
			this.TsmiClearDetect.Name = "TsmiClearDetect";
			this.TsmiClearDetect.Size = new System.Drawing.Size(187, 22);
			this.TsmiClearDetect.Text = "検出済み解除 (&R)";
			// 
			// Tss1
			// 
			this.Tss1.Name = "Tss1";
			this.Tss1.Size = new System.Drawing.Size(184, 6);
			// 
			// TsmiHelp
			// 
			this.TsmiHelp.Name = "TsmiHelp";
			this.TsmiHelp.Size = new System.Drawing.Size(187, 22);
			this.TsmiHelp.Text = "説明書を開く (&H)";
			// 
			// TsmiLogViewChanged
			// 
			this.TsmiLogViewChanged.Name = "TsmiLogViewChanged";
			this.TsmiLogViewChanged.Size = new System.Drawing.Size(187, 22);
			this.TsmiLogViewChanged.Text = "LogViewChanged (&V)";
			this.TsmiLogViewChanged.Visible = false;
			// 
			// BtStatus
			// 
			this.BtStatus.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.BtStatus.Location = new System.Drawing.Point(270, 632);
			this.BtStatus.Name = "BtStatus";
			this.BtStatus.Size = new System.Drawing.Size(75, 25);
			this.BtStatus.TabIndex = 3;
			this.BtStatus.Text = "状況";
			this.BtStatus.UseVisualStyleBackColor = true;
			this.BtStatus.Click += new System.EventHandler(this.BtStatusClick);
			this.BtStatus.MouseUp += new System.Windows.Forms.MouseEventHandler(this.BtStatusMouseUp);
			// 
			// BtClearLog
			// 
			this.BtClearLog.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.BtClearLog.Location = new System.Drawing.Point(351, 632);
			this.BtClearLog.Name = "BtClearLog";
			this.BtClearLog.Size = new System.Drawing.Size(43, 25);
			this.BtClearLog.TabIndex = 4;
			this.BtClearLog.Text = "消去";
			this.BtClearLog.UseVisualStyleBackColor = true;
			this.BtClearLog.Click += new System.EventHandler(this.BtClearLogClick);
			// 
			// CxLogDisp
			// 
			this.CxLogDisp.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.CxLogDisp.AutoSize = true;
			this.CxLogDisp.Location = new System.Drawing.Point(11, 636);
			this.CxLogDisp.Name = "CxLogDisp";
			this.CxLogDisp.Size = new System.Drawing.Size(91, 19);
			this.CxLogDisp.TabIndex = 0;
			this.CxLogDisp.Text = "色で区別する";
			this.CxLogDisp.ThreeState = true;
			this.CxLogDisp.UseVisualStyleBackColor = true;
			// 
			// LaLogLines
			// 
			this.LaLogLines.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.LaLogLines.AutoSize = true;
			this.LaLogLines.Location = new System.Drawing.Point(116, 637);
			this.LaLogLines.Margin = new System.Windows.Forms.Padding(0);
			this.LaLogLines.Name = "LaLogLines";
			this.LaLogLines.Size = new System.Drawing.Size(79, 15);
			this.LaLogLines.TabIndex = 1;
			this.LaLogLines.Text = "保持行数目安";
			// 
			// NudLogLines
			// 
			this.NudLogLines.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.NudLogLines.BackColor = System.Drawing.SystemColors.Window;
			this.NudLogLines.Increment = new decimal(new int[] {
            10,
            0,
            0,
            0});
			this.NudLogLines.Location = new System.Drawing.Point(198, 633);
			this.NudLogLines.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
			this.NudLogLines.Maximum = new decimal(new int[] {
            50000,
            0,
            0,
            0});
			this.NudLogLines.Minimum = new decimal(new int[] {
            10,
            0,
            0,
            0});
			this.NudLogLines.Name = "NudLogLines";
			this.NudLogLines.Size = new System.Drawing.Size(65, 23);
			this.NudLogLines.SuppressZero = false;
			this.NudLogLines.TabIndex = 2;
			this.NudLogLines.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.NudLogLines.ThousandsSeparator = true;
			this.NudLogLines.Value = new decimal(new int[] {
            3000,
            0,
            0,
            0});
			// 
			// TmLvAuto
			// 
			this.TmLvAuto.Tick += new System.EventHandler(this.TmLvAutoTick);
			// 
			// LaDetecting
			// 
			this.LaDetecting.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.LaDetecting.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.LaDetecting.Location = new System.Drawing.Point(19, 698);
			this.LaDetecting.Name = "LaDetecting";
			this.LaDetecting.Size = new System.Drawing.Size(80, 22);
			this.LaDetecting.TabIndex = 1;
			this.LaDetecting.Text = "巡回停止中";
			this.LaDetecting.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.LaDetecting.Click += new System.EventHandler(this.LaDetectingClick);
			// 
			// LaOK
			// 
			this.LaOK.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.LaOK.AutoSize = true;
			this.LaOK.Location = new System.Drawing.Point(115, 702);
			this.LaOK.Name = "LaOK";
			this.LaOK.Size = new System.Drawing.Size(114, 15);
			this.LaOK.TabIndex = 3;
			this.LaOK.Text = "値は［OK］時に適用";
			// 
			// AutoDesktop
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(412, 729);
			this.ContextMenuStrip = this.CmsAutoDt;
			this.Controls.Add(this.LaOK);
			this.Controls.Add(this.LaDetecting);
			this.Controls.Add(this.TcAuto);
			this.Controls.Add(this.BtCancel);
			this.Controls.Add(this.BtReset);
			this.Controls.Add(this.BtOk);
			this.Font = new System.Drawing.Font("Yu Gothic UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte) (128)));
			this.KeyPreview = true;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(428, 346);
			this.Name = "AutoDesktop";
			this.Text = "自動仮想デスクトップ設定";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.AutoDesktopFormClosing);
			this.Load += new System.EventHandler(this.AutoDesktopLoad);
			this.Shown += new System.EventHandler(this.AutoDesktopShown);
			this.ResizeBegin += new System.EventHandler(this.AutoDesktopResizeBegin);
			this.ResizeEnd += new System.EventHandler(this.AutoDesktopResizeEnd);
			this.SizeChanged += new System.EventHandler(this.AutoDesktopSizeChanged);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.AutoDesktopKeyDown);
			this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.AutoDesktopKeyUp);
			this.CmsLvAuto.ResumeLayout(false);
			this.GrWindow.ResumeLayout(false);
			this.GrWindow.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.PbMatchImage)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.NudMatchImageSize)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.NudMatchData)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.NudMatchColorY)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.NudMatchY)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.NudMatchColorX)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.NudMatchX)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.NudMatchWidth)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.NudMatchHeight)).EndInit();
			this.GrMode.ResumeLayout(false);
			this.GrMode.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.NudDuration)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.NudDelay)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.NudInterval)).EndInit();
			this.TcAuto.ResumeLayout(false);
			this.TpAuto.ResumeLayout(false);
			this.PnLower.ResumeLayout(false);
			this.GrExecute.ResumeLayout(false);
			this.GrExecute.PerformLayout();
			this.GrRunCmd.ResumeLayout(false);
			this.GrRunCmd.PerformLayout();
			this.GrDtSet.ResumeLayout(false);
			this.GrDtSet.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.NudDtNumber)).EndInit();
			this.PnUpper.ResumeLayout(false);
			this.PnUpper.PerformLayout();
			this.TpOther.ResumeLayout(false);
			this.TpOther.PerformLayout();
			this.GrDetect.ResumeLayout(false);
			this.GrDetect.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.NudDetKeep)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.NudDetInterval)).EndInit();
			this.GrAutoExe.ResumeLayout(false);
			this.GrAutoExe.PerformLayout();
			this.GrExcept.ResumeLayout(false);
			this.GrExcept.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.NudExceptShort)).EndInit();
			this.TpLog.ResumeLayout(false);
			this.TpLog.PerformLayout();
			this.CmsAutoDt.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.NudLogLines)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}

}
