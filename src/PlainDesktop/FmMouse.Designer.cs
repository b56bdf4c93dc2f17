namespace PlainDesktop
{
	partial class FmMouse
	{
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// 使用中のリソースをすべてクリーンアップします。
		/// </summary>
		/// <param name="disposing">マネージド リソースを破棄する場合は true を返します。</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region コンポーネント デザイナーで生成されたコード
		/// <summary>
		/// デザイナー サポートに必要なメソッドです。
		/// これを変更しないでください。
		/// 代わりに、デザイナーで変更を行うと、このコードがコード エディターで再生成されます。
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.BtOk = new System.Windows.Forms.Button();
			this.BtCancel = new System.Windows.Forms.Button();
			this.RtHelp = new System.Windows.Forms.RichTextBox();
			this.Cms = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.TsmiShorten = new System.Windows.Forms.ToolStripMenuItem();
			this.TbMouse = new System.Windows.Forms.TextBox();
			this.LaMouse = new System.Windows.Forms.Label();
			this.TcMouse = new System.Windows.Forms.TabControl();
			this.TpSimple = new System.Windows.Forms.TabPage();
			this.CxMouseButton = new System.Windows.Forms.CheckBox();
			this.GrContLoc = new System.Windows.Forms.GroupBox();
			this.CxChangeDelay = new System.Windows.Forms.CheckBox();
			this.RbContLocCont = new System.Windows.Forms.RadioButton();
			this.RbContLocOnce = new System.Windows.Forms.RadioButton();
			this.LaDelayUnit = new System.Windows.Forms.Label();
			this.GrMouseButton = new System.Windows.Forms.GroupBox();
			this.CxMouseDown = new System.Windows.Forms.CheckBox();
			this.RbMouseX2 = new System.Windows.Forms.RadioButton();
			this.RbMouseX1 = new System.Windows.Forms.RadioButton();
			this.RbMouseRight = new System.Windows.Forms.RadioButton();
			this.RbMouseMiddle = new System.Windows.Forms.RadioButton();
			this.RbMouseLeft = new System.Windows.Forms.RadioButton();
			this.GrPosition = new System.Windows.Forms.GroupBox();
			this.LaPosEdge = new System.Windows.Forms.Label();
			this.LaPosNoEdge = new System.Windows.Forms.Label();
			this.RbLocRB = new System.Windows.Forms.RadioButton();
			this.RbLocRT = new System.Windows.Forms.RadioButton();
			this.RbLocLB = new System.Windows.Forms.RadioButton();
			this.RbLocLT = new System.Windows.Forms.RadioButton();
			this.RbLocB = new System.Windows.Forms.RadioButton();
			this.RbLocT = new System.Windows.Forms.RadioButton();
			this.RbLocR = new System.Windows.Forms.RadioButton();
			this.RbLocL = new System.Windows.Forms.RadioButton();
			this.TpDetail = new System.Windows.Forms.TabPage();
			this.LaStatusLa = new System.Windows.Forms.Label();
			this.LaStatus = new System.Windows.Forms.Label();
			this.NudDelay = new Library.NumericUpDownB();
			this.Cms.SuspendLayout();
			this.TcMouse.SuspendLayout();
			this.TpSimple.SuspendLayout();
			this.GrContLoc.SuspendLayout();
			this.GrMouseButton.SuspendLayout();
			this.GrPosition.SuspendLayout();
			this.TpDetail.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.NudDelay)).BeginInit();
			this.SuspendLayout();
			// 
			// BtOk
			// 
			this.BtOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.BtOk.Location = new System.Drawing.Point(349, 530);
			this.BtOk.Margin = new System.Windows.Forms.Padding(6);
			this.BtOk.Name = "BtOk";
			this.BtOk.Size = new System.Drawing.Size(100, 38);
			this.BtOk.TabIndex = 5;
			this.BtOk.Text = "OK";
			this.BtOk.UseVisualStyleBackColor = true;
			this.BtOk.Click += new System.EventHandler(this.BtOkClick);
			// 
			// BtCancel
			// 
			this.BtCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.BtCancel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.BtCancel.Location = new System.Drawing.Point(461, 530);
			this.BtCancel.Margin = new System.Windows.Forms.Padding(6);
			this.BtCancel.Name = "BtCancel";
			this.BtCancel.Size = new System.Drawing.Size(100, 38);
			this.BtCancel.TabIndex = 6;
			this.BtCancel.Text = "キャンセル";
			this.BtCancel.UseVisualStyleBackColor = true;
			this.BtCancel.Click += new System.EventHandler(this.BtCancelClick);
			// 
			// RtHelp
			// 
			this.RtHelp.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.RtHelp.ContextMenuStrip = this.Cms;
			this.RtHelp.Dock = System.Windows.Forms.DockStyle.Fill;
			this.RtHelp.Location = new System.Drawing.Point(4, 4);
			this.RtHelp.Margin = new System.Windows.Forms.Padding(4);
			this.RtHelp.Name = "RtHelp";
			this.RtHelp.Size = new System.Drawing.Size(562, 432);
			this.RtHelp.TabIndex = 11;
			this.RtHelp.Text = "";
			// 
			// Cms
			// 
			this.Cms.ImageScalingSize = new System.Drawing.Size(24, 24);
			this.Cms.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { this.TsmiShorten });
			this.Cms.Name = "Cms";
			this.Cms.ShowCheckMargin = true;
			this.Cms.ShowImageMargin = false;
			this.Cms.Size = new System.Drawing.Size(211, 36);
			this.Cms.Opening += new System.ComponentModel.CancelEventHandler(this.CmsOpening);
			this.Cms.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.CmsItemClicked);
			// 
			// TsmiShorten
			// 
			this.TsmiShorten.Name = "TsmiShorten";
			this.TsmiShorten.Size = new System.Drawing.Size(210, 32);
			this.TsmiShorten.Text = "短縮形で返す (&S)";
			// 
			// TbMouse
			// 
			this.TbMouse.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
									| System.Windows.Forms.AnchorStyles.Right)));
			this.TbMouse.Location = new System.Drawing.Point(92, 483);
			this.TbMouse.Margin = new System.Windows.Forms.Padding(0, 4, 4, 4);
			this.TbMouse.Name = "TbMouse";
			this.TbMouse.Size = new System.Drawing.Size(482, 31);
			this.TbMouse.TabIndex = 2;
			this.TbMouse.TextChanged += new System.EventHandler(this.Changed);
			// 
			// LaMouse
			// 
			this.LaMouse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.LaMouse.AutoSize = true;
			this.LaMouse.Location = new System.Drawing.Point(10, 488);
			this.LaMouse.Margin = new System.Windows.Forms.Padding(0);
			this.LaMouse.Name = "LaMouse";
			this.LaMouse.Size = new System.Drawing.Size(66, 25);
			this.LaMouse.TabIndex = 1;
			this.LaMouse.Text = "指定用";
			// 
			// TcMouse
			// 
			this.TcMouse.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
									| System.Windows.Forms.AnchorStyles.Left)
									| System.Windows.Forms.AnchorStyles.Right)));
			this.TcMouse.Controls.Add(this.TpSimple);
			this.TcMouse.Controls.Add(this.TpDetail);
			this.TcMouse.Location = new System.Drawing.Point(4, 4);
			this.TcMouse.Margin = new System.Windows.Forms.Padding(4);
			this.TcMouse.Name = "TcMouse";
			this.TcMouse.SelectedIndex = 0;
			this.TcMouse.Size = new System.Drawing.Size(578, 472);
			this.TcMouse.SizeMode = System.Windows.Forms.TabSizeMode.Fixed;
			this.TcMouse.TabIndex = 0;
			this.TcMouse.SelectedIndexChanged += new System.EventHandler(this.Changed);
			// 
			// TpSimple
			// 
			this.TpSimple.Controls.Add(this.CxMouseButton);
			this.TpSimple.Controls.Add(this.GrContLoc);
			this.TpSimple.Controls.Add(this.GrMouseButton);
			this.TpSimple.Controls.Add(this.GrPosition);
			this.TpSimple.Location = new System.Drawing.Point(4, 34);
			this.TpSimple.Margin = new System.Windows.Forms.Padding(4);
			this.TpSimple.Name = "TpSimple";
			this.TpSimple.Padding = new System.Windows.Forms.Padding(4);
			this.TpSimple.Size = new System.Drawing.Size(570, 434);
			this.TpSimple.TabIndex = 0;
			this.TpSimple.Text = "シンプル";
			this.TpSimple.UseVisualStyleBackColor = true;
			// 
			// CxMouseButton
			// 
			this.CxMouseButton.AutoSize = true;
			this.CxMouseButton.Location = new System.Drawing.Point(9, 142);
			this.CxMouseButton.Margin = new System.Windows.Forms.Padding(4);
			this.CxMouseButton.Name = "CxMouseButton";
			this.CxMouseButton.Size = new System.Drawing.Size(207, 29);
			this.CxMouseButton.TabIndex = 1;
			this.CxMouseButton.Text = "ボタン操作で動作させる";
			this.CxMouseButton.UseVisualStyleBackColor = true;
			this.CxMouseButton.CheckedChanged += new System.EventHandler(this.Changed);
			// 
			// GrContLoc
			// 
			this.GrContLoc.Controls.Add(this.NudDelay);
			this.GrContLoc.Controls.Add(this.CxChangeDelay);
			this.GrContLoc.Controls.Add(this.RbContLocCont);
			this.GrContLoc.Controls.Add(this.RbContLocOnce);
			this.GrContLoc.Controls.Add(this.LaDelayUnit);
			this.GrContLoc.Location = new System.Drawing.Point(9, 306);
			this.GrContLoc.Margin = new System.Windows.Forms.Padding(4);
			this.GrContLoc.Name = "GrContLoc";
			this.GrContLoc.Padding = new System.Windows.Forms.Padding(4);
			this.GrContLoc.Size = new System.Drawing.Size(548, 116);
			this.GrContLoc.TabIndex = 3;
			this.GrContLoc.TabStop = false;
			this.GrContLoc.Text = "連続して指定位置の時";
			// 
			// CxChangeDelay
			// 
			this.CxChangeDelay.AutoSize = true;
			this.CxChangeDelay.Location = new System.Drawing.Point(21, 72);
			this.CxChangeDelay.Margin = new System.Windows.Forms.Padding(4);
			this.CxChangeDelay.Name = "CxChangeDelay";
			this.CxChangeDelay.Size = new System.Drawing.Size(351, 29);
			this.CxChangeDelay.TabIndex = 2;
			this.CxChangeDelay.Text = "位置に入ってから動作までの時間を変更する";
			this.CxChangeDelay.UseVisualStyleBackColor = true;
			this.CxChangeDelay.CheckedChanged += new System.EventHandler(this.Changed);
			// 
			// RbContLocCont
			// 
			this.RbContLocCont.AutoSize = true;
			this.RbContLocCont.Location = new System.Drawing.Point(194, 33);
			this.RbContLocCont.Margin = new System.Windows.Forms.Padding(4);
			this.RbContLocCont.Name = "RbContLocCont";
			this.RbContLocCont.Size = new System.Drawing.Size(322, 29);
			this.RbContLocCont.TabIndex = 1;
			this.RbContLocCont.TabStop = true;
			this.RbContLocCont.Tag = "Continuously";
			this.RbContLocCont.Text = "連続して動作（デスクトップ切替等用）";
			this.RbContLocCont.UseVisualStyleBackColor = true;
			this.RbContLocCont.CheckedChanged += new System.EventHandler(this.Changed);
			// 
			// RbContLocOnce
			// 
			this.RbContLocOnce.AutoSize = true;
			this.RbContLocOnce.Location = new System.Drawing.Point(21, 33);
			this.RbContLocOnce.Margin = new System.Windows.Forms.Padding(4);
			this.RbContLocOnce.Name = "RbContLocOnce";
			this.RbContLocOnce.Size = new System.Drawing.Size(134, 29);
			this.RbContLocOnce.TabIndex = 0;
			this.RbContLocOnce.TabStop = true;
			this.RbContLocOnce.Tag = "Once";
			this.RbContLocOnce.Text = "1 回だけ動作";
			this.RbContLocOnce.UseVisualStyleBackColor = true;
			this.RbContLocOnce.CheckedChanged += new System.EventHandler(this.Changed);
			// 
			// LaDelayUnit
			// 
			this.LaDelayUnit.AutoSize = true;
			this.LaDelayUnit.Location = new System.Drawing.Point(489, 74);
			this.LaDelayUnit.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.LaDelayUnit.Name = "LaDelayUnit";
			this.LaDelayUnit.Size = new System.Drawing.Size(54, 25);
			this.LaDelayUnit.TabIndex = 4;
			this.LaDelayUnit.Text = "ミリ秒";
			// 
			// GrMouseButton
			// 
			this.GrMouseButton.Controls.Add(this.CxMouseDown);
			this.GrMouseButton.Controls.Add(this.RbMouseX2);
			this.GrMouseButton.Controls.Add(this.RbMouseX1);
			this.GrMouseButton.Controls.Add(this.RbMouseRight);
			this.GrMouseButton.Controls.Add(this.RbMouseMiddle);
			this.GrMouseButton.Controls.Add(this.RbMouseLeft);
			this.GrMouseButton.Location = new System.Drawing.Point(9, 184);
			this.GrMouseButton.Margin = new System.Windows.Forms.Padding(4);
			this.GrMouseButton.Name = "GrMouseButton";
			this.GrMouseButton.Padding = new System.Windows.Forms.Padding(4);
			this.GrMouseButton.Size = new System.Drawing.Size(548, 108);
			this.GrMouseButton.TabIndex = 2;
			this.GrMouseButton.TabStop = false;
			this.GrMouseButton.Text = "ボタン";
			// 
			// CxMouseDown
			// 
			this.CxMouseDown.AutoSize = true;
			this.CxMouseDown.Location = new System.Drawing.Point(21, 70);
			this.CxMouseDown.Margin = new System.Windows.Forms.Padding(4);
			this.CxMouseDown.Name = "CxMouseDown";
			this.CxMouseDown.Size = new System.Drawing.Size(325, 29);
			this.CxMouseDown.TabIndex = 5;
			this.CxMouseDown.Text = "ボタンを押した時（解除時は離した時）";
			this.CxMouseDown.UseVisualStyleBackColor = true;
			this.CxMouseDown.CheckedChanged += new System.EventHandler(this.Changed);
			// 
			// RbMouseX2
			// 
			this.RbMouseX2.AutoSize = true;
			this.RbMouseX2.Location = new System.Drawing.Point(366, 33);
			this.RbMouseX2.Margin = new System.Windows.Forms.Padding(4);
			this.RbMouseX2.Name = "RbMouseX2";
			this.RbMouseX2.Size = new System.Drawing.Size(58, 29);
			this.RbMouseX2.TabIndex = 4;
			this.RbMouseX2.TabStop = true;
			this.RbMouseX2.Tag = "X2";
			this.RbMouseX2.Text = "X2";
			this.RbMouseX2.UseVisualStyleBackColor = true;
			this.RbMouseX2.CheckedChanged += new System.EventHandler(this.Changed);
			// 
			// RbMouseX1
			// 
			this.RbMouseX1.AutoSize = true;
			this.RbMouseX1.Location = new System.Drawing.Point(279, 33);
			this.RbMouseX1.Margin = new System.Windows.Forms.Padding(4);
			this.RbMouseX1.Name = "RbMouseX1";
			this.RbMouseX1.Size = new System.Drawing.Size(58, 29);
			this.RbMouseX1.TabIndex = 3;
			this.RbMouseX1.TabStop = true;
			this.RbMouseX1.Tag = "X1";
			this.RbMouseX1.Text = "X1";
			this.RbMouseX1.UseVisualStyleBackColor = true;
			this.RbMouseX1.CheckedChanged += new System.EventHandler(this.Changed);
			// 
			// RbMouseRight
			// 
			this.RbMouseRight.AutoSize = true;
			this.RbMouseRight.Location = new System.Drawing.Point(194, 33);
			this.RbMouseRight.Margin = new System.Windows.Forms.Padding(4);
			this.RbMouseRight.Name = "RbMouseRight";
			this.RbMouseRight.Size = new System.Drawing.Size(55, 29);
			this.RbMouseRight.TabIndex = 2;
			this.RbMouseRight.TabStop = true;
			this.RbMouseRight.Tag = "Right";
			this.RbMouseRight.Text = "右";
			this.RbMouseRight.UseVisualStyleBackColor = true;
			this.RbMouseRight.CheckedChanged += new System.EventHandler(this.Changed);
			// 
			// RbMouseMiddle
			// 
			this.RbMouseMiddle.AutoSize = true;
			this.RbMouseMiddle.Location = new System.Drawing.Point(108, 33);
			this.RbMouseMiddle.Margin = new System.Windows.Forms.Padding(4);
			this.RbMouseMiddle.Name = "RbMouseMiddle";
			this.RbMouseMiddle.Size = new System.Drawing.Size(55, 29);
			this.RbMouseMiddle.TabIndex = 1;
			this.RbMouseMiddle.TabStop = true;
			this.RbMouseMiddle.Tag = "Middle";
			this.RbMouseMiddle.Text = "中";
			this.RbMouseMiddle.UseVisualStyleBackColor = true;
			this.RbMouseMiddle.CheckedChanged += new System.EventHandler(this.Changed);
			// 
			// RbMouseLeft
			// 
			this.RbMouseLeft.AutoSize = true;
			this.RbMouseLeft.Location = new System.Drawing.Point(22, 33);
			this.RbMouseLeft.Margin = new System.Windows.Forms.Padding(4);
			this.RbMouseLeft.Name = "RbMouseLeft";
			this.RbMouseLeft.Size = new System.Drawing.Size(55, 29);
			this.RbMouseLeft.TabIndex = 0;
			this.RbMouseLeft.TabStop = true;
			this.RbMouseLeft.Tag = "Left";
			this.RbMouseLeft.Text = "左";
			this.RbMouseLeft.UseVisualStyleBackColor = true;
			this.RbMouseLeft.CheckedChanged += new System.EventHandler(this.Changed);
			// 
			// GrPosition
			// 
			this.GrPosition.Controls.Add(this.LaPosEdge);
			this.GrPosition.Controls.Add(this.LaPosNoEdge);
			this.GrPosition.Controls.Add(this.RbLocRB);
			this.GrPosition.Controls.Add(this.RbLocRT);
			this.GrPosition.Controls.Add(this.RbLocLB);
			this.GrPosition.Controls.Add(this.RbLocLT);
			this.GrPosition.Controls.Add(this.RbLocB);
			this.GrPosition.Controls.Add(this.RbLocT);
			this.GrPosition.Controls.Add(this.RbLocR);
			this.GrPosition.Controls.Add(this.RbLocL);
			this.GrPosition.Location = new System.Drawing.Point(9, 9);
			this.GrPosition.Margin = new System.Windows.Forms.Padding(4);
			this.GrPosition.Name = "GrPosition";
			this.GrPosition.Padding = new System.Windows.Forms.Padding(4);
			this.GrPosition.Size = new System.Drawing.Size(548, 114);
			this.GrPosition.TabIndex = 0;
			this.GrPosition.TabStop = false;
			this.GrPosition.Text = "スクリーン位置（端）";
			// 
			// LaPosEdge
			// 
			this.LaPosEdge.AutoSize = true;
			this.LaPosEdge.Location = new System.Drawing.Point(16, 74);
			this.LaPosEdge.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.LaPosEdge.Name = "LaPosEdge";
			this.LaPosEdge.Size = new System.Drawing.Size(134, 25);
			this.LaPosEdge.TabIndex = 5;
			this.LaPosEdge.Text = "四隅 XX 画素内";
			// 
			// LaPosNoEdge
			// 
			this.LaPosNoEdge.AutoSize = true;
			this.LaPosNoEdge.Location = new System.Drawing.Point(16, 36);
			this.LaPosNoEdge.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.LaPosNoEdge.Name = "LaPosNoEdge";
			this.LaPosNoEdge.Size = new System.Drawing.Size(91, 25);
			this.LaPosNoEdge.TabIndex = 0;
			this.LaPosNoEdge.Text = "四隅を除く";
			// 
			// RbLocRB
			// 
			this.RbLocRB.AutoSize = true;
			this.RbLocRB.Location = new System.Drawing.Point(426, 70);
			this.RbLocRB.Margin = new System.Windows.Forms.Padding(4);
			this.RbLocRB.Name = "RbLocRB";
			this.RbLocRB.Size = new System.Drawing.Size(73, 29);
			this.RbLocRB.TabIndex = 9;
			this.RbLocRB.TabStop = true;
			this.RbLocRB.Tag = "RightBottom";
			this.RbLocRB.Text = "右下";
			this.RbLocRB.UseVisualStyleBackColor = true;
			this.RbLocRB.CheckedChanged += new System.EventHandler(this.Changed);
			// 
			// RbLocRT
			// 
			this.RbLocRT.AutoSize = true;
			this.RbLocRT.Location = new System.Drawing.Point(339, 70);
			this.RbLocRT.Margin = new System.Windows.Forms.Padding(4);
			this.RbLocRT.Name = "RbLocRT";
			this.RbLocRT.Size = new System.Drawing.Size(73, 29);
			this.RbLocRT.TabIndex = 8;
			this.RbLocRT.TabStop = true;
			this.RbLocRT.Tag = "RightTop";
			this.RbLocRT.Text = "右上";
			this.RbLocRT.UseVisualStyleBackColor = true;
			this.RbLocRT.CheckedChanged += new System.EventHandler(this.Changed);
			// 
			// RbLocLB
			// 
			this.RbLocLB.AutoSize = true;
			this.RbLocLB.Location = new System.Drawing.Point(252, 70);
			this.RbLocLB.Margin = new System.Windows.Forms.Padding(4);
			this.RbLocLB.Name = "RbLocLB";
			this.RbLocLB.Size = new System.Drawing.Size(73, 29);
			this.RbLocLB.TabIndex = 7;
			this.RbLocLB.TabStop = true;
			this.RbLocLB.Tag = "LeftBottom";
			this.RbLocLB.Text = "左下";
			this.RbLocLB.UseVisualStyleBackColor = true;
			this.RbLocLB.CheckedChanged += new System.EventHandler(this.Changed);
			// 
			// RbLocLT
			// 
			this.RbLocLT.AutoSize = true;
			this.RbLocLT.Location = new System.Drawing.Point(165, 70);
			this.RbLocLT.Margin = new System.Windows.Forms.Padding(4);
			this.RbLocLT.Name = "RbLocLT";
			this.RbLocLT.Size = new System.Drawing.Size(73, 29);
			this.RbLocLT.TabIndex = 6;
			this.RbLocLT.TabStop = true;
			this.RbLocLT.Tag = "LeftTop";
			this.RbLocLT.Text = "左上";
			this.RbLocLT.UseVisualStyleBackColor = true;
			this.RbLocLT.CheckedChanged += new System.EventHandler(this.Changed);
			// 
			// RbLocB
			// 
			this.RbLocB.AutoSize = true;
			this.RbLocB.Location = new System.Drawing.Point(426, 33);
			this.RbLocB.Margin = new System.Windows.Forms.Padding(4);
			this.RbLocB.Name = "RbLocB";
			this.RbLocB.Size = new System.Drawing.Size(55, 29);
			this.RbLocB.TabIndex = 4;
			this.RbLocB.TabStop = true;
			this.RbLocB.Tag = "Bottom";
			this.RbLocB.Text = "下";
			this.RbLocB.UseVisualStyleBackColor = true;
			this.RbLocB.CheckedChanged += new System.EventHandler(this.Changed);
			// 
			// RbLocT
			// 
			this.RbLocT.AutoSize = true;
			this.RbLocT.Location = new System.Drawing.Point(339, 33);
			this.RbLocT.Margin = new System.Windows.Forms.Padding(4);
			this.RbLocT.Name = "RbLocT";
			this.RbLocT.Size = new System.Drawing.Size(55, 29);
			this.RbLocT.TabIndex = 3;
			this.RbLocT.TabStop = true;
			this.RbLocT.Tag = "Top";
			this.RbLocT.Text = "上";
			this.RbLocT.UseVisualStyleBackColor = true;
			this.RbLocT.CheckedChanged += new System.EventHandler(this.Changed);
			// 
			// RbLocR
			// 
			this.RbLocR.AutoSize = true;
			this.RbLocR.Location = new System.Drawing.Point(252, 33);
			this.RbLocR.Margin = new System.Windows.Forms.Padding(4);
			this.RbLocR.Name = "RbLocR";
			this.RbLocR.Size = new System.Drawing.Size(55, 29);
			this.RbLocR.TabIndex = 2;
			this.RbLocR.TabStop = true;
			this.RbLocR.Tag = "Right";
			this.RbLocR.Text = "右";
			this.RbLocR.UseVisualStyleBackColor = true;
			this.RbLocR.CheckedChanged += new System.EventHandler(this.Changed);
			// 
			// RbLocL
			// 
			this.RbLocL.AutoSize = true;
			this.RbLocL.Location = new System.Drawing.Point(165, 33);
			this.RbLocL.Margin = new System.Windows.Forms.Padding(4);
			this.RbLocL.Name = "RbLocL";
			this.RbLocL.Size = new System.Drawing.Size(55, 29);
			this.RbLocL.TabIndex = 1;
			this.RbLocL.TabStop = true;
			this.RbLocL.Tag = "Left";
			this.RbLocL.Text = "左";
			this.RbLocL.UseVisualStyleBackColor = true;
			this.RbLocL.CheckedChanged += new System.EventHandler(this.Changed);
			// 
			// TpDetail
			// 
			this.TpDetail.Controls.Add(this.RtHelp);
			this.TpDetail.Location = new System.Drawing.Point(4, 34);
			this.TpDetail.Margin = new System.Windows.Forms.Padding(4);
			this.TpDetail.Name = "TpDetail";
			this.TpDetail.Padding = new System.Windows.Forms.Padding(4);
			this.TpDetail.Size = new System.Drawing.Size(570, 434);
			this.TpDetail.TabIndex = 1;
			this.TpDetail.Text = "詳細";
			this.TpDetail.UseVisualStyleBackColor = true;
			// 
			// LaStatusLa
			// 
			this.LaStatusLa.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.LaStatusLa.AutoSize = true;
			this.LaStatusLa.Location = new System.Drawing.Point(10, 528);
			this.LaStatusLa.Margin = new System.Windows.Forms.Padding(0);
			this.LaStatusLa.Name = "LaStatusLa";
			this.LaStatusLa.Size = new System.Drawing.Size(80, 25);
			this.LaStatusLa.TabIndex = 3;
			this.LaStatusLa.Text = "ステータス";
			// 
			// LaStatus
			// 
			this.LaStatus.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
									| System.Windows.Forms.AnchorStyles.Right)));
			this.LaStatus.AutoEllipsis = true;
			this.LaStatus.Location = new System.Drawing.Point(92, 528);
			this.LaStatus.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.LaStatus.Name = "LaStatus";
			this.LaStatus.Size = new System.Drawing.Size(231, 51);
			this.LaStatus.TabIndex = 4;
			// 
			// NudDelay
			// 
			this.NudDelay.BackColor = System.Drawing.SystemColors.Window;
			this.NudDelay.Location = new System.Drawing.Point(372, 70);
			this.NudDelay.Margin = new System.Windows.Forms.Padding(0);
			this.NudDelay.Maximum = new decimal(new int[] { 600000, 0, 0, 0 });
			this.NudDelay.Name = "NudDelay";
			this.NudDelay.Size = new System.Drawing.Size(114, 31);
			this.NudDelay.SuppressZero = false;
			this.NudDelay.TabIndex = 3;
			this.NudDelay.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.NudDelay.ValueChanged += new System.EventHandler(this.Changed);
			// 
			// FmMouse
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(144F, 144F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(588, 582);
			this.ContextMenuStrip = this.Cms;
			this.Controls.Add(this.LaStatus);
			this.Controls.Add(this.LaStatusLa);
			this.Controls.Add(this.TcMouse);
			this.Controls.Add(this.TbMouse);
			this.Controls.Add(this.LaMouse);
			this.Controls.Add(this.BtOk);
			this.Controls.Add(this.BtCancel);
			this.Font = new System.Drawing.Font("Yu Gothic UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.KeyPreview = true;
			this.Margin = new System.Windows.Forms.Padding(6);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(601, 612);
			this.Name = "FmMouse";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "マウス";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FmMouseFormClosing);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FmMouseKeyDown);
			this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.FmMouseKeyUp);
			this.Cms.ResumeLayout(false);
			this.TcMouse.ResumeLayout(false);
			this.TpSimple.ResumeLayout(false);
			this.TpSimple.PerformLayout();
			this.GrContLoc.ResumeLayout(false);
			this.GrContLoc.PerformLayout();
			this.GrMouseButton.ResumeLayout(false);
			this.GrMouseButton.PerformLayout();
			this.GrPosition.ResumeLayout(false);
			this.GrPosition.PerformLayout();
			this.TpDetail.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.NudDelay)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		private System.Windows.Forms.Button BtOk;
		private System.Windows.Forms.Button BtCancel;
		private System.Windows.Forms.RichTextBox RtHelp;
		private System.Windows.Forms.TextBox TbMouse;
		private System.Windows.Forms.Label LaMouse;
		private System.Windows.Forms.TabControl TcMouse;
		private System.Windows.Forms.TabPage TpSimple;
		private System.Windows.Forms.TabPage TpDetail;
		private System.Windows.Forms.GroupBox GrPosition;
		private System.Windows.Forms.RadioButton RbLocLB;
		private System.Windows.Forms.RadioButton RbLocLT;

		private System.Windows.Forms.RadioButton RbLocB;
		private System.Windows.Forms.RadioButton RbLocT;
		private System.Windows.Forms.RadioButton RbLocR;
		private System.Windows.Forms.RadioButton RbLocL;
		private System.Windows.Forms.GroupBox GrMouseButton;
		private System.Windows.Forms.RadioButton RbLocRB;
		private System.Windows.Forms.RadioButton RbLocRT;
		private System.Windows.Forms.GroupBox GrContLoc;
		private System.Windows.Forms.RadioButton RbMouseX2;
		private System.Windows.Forms.RadioButton RbMouseX1;
		private System.Windows.Forms.RadioButton RbMouseRight;
		private System.Windows.Forms.RadioButton RbMouseMiddle;
		private System.Windows.Forms.RadioButton RbMouseLeft;
		private System.Windows.Forms.CheckBox CxMouseButton;
		private System.Windows.Forms.RadioButton RbContLocOnce;
		private System.Windows.Forms.RadioButton RbContLocCont;
		private System.Windows.Forms.CheckBox CxMouseDown;
		private System.Windows.Forms.Label LaDelayUnit;
		private System.Windows.Forms.CheckBox CxChangeDelay;
		private System.Windows.Forms.Label LaPosEdge;
		private System.Windows.Forms.Label LaPosNoEdge;
		private System.Windows.Forms.Label LaStatusLa;
		private System.Windows.Forms.Label LaStatus;
		private Library.NumericUpDownB NudDelay;
		private System.Windows.Forms.ContextMenuStrip Cms;
		private System.Windows.Forms.ToolStripMenuItem TsmiShorten;
	}
}
