/*
 * Designer half of the hidden tray form. It builds the notification icon, its context menu with
 * the Auto, Etc and Help submenus, and four timers, and wires their events to the handlers in
 * Stay.cs. The icon, menu and timers are added to the components container, which Dispose releases
 * together with the form.
 */
namespace PlainDesktop
{
    partial class Stay
    {
        /// <summary>
        /// 必要なデザイナー変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 使用されているリソースに後処理を実行します。
        /// </summary>
        /// <param name="disposing">マネージ リソースを破棄する場合は true を、破棄しない場合は false を指定します。</param>
        protected override void Dispose(bool disposing)
        {
            // Disposing the container also disposes the icon, menu and timers it holds.
            if(disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region コンポーネント デザイナーで生成されたコード

        /// <summary>
        /// デザイナー サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディターで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.NiStay = new System.Windows.Forms.NotifyIcon(this.components);
            this.Cms = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.TsmiPlain = new System.Windows.Forms.ToolStripMenuItem();
            this.TsmiSimple = new System.Windows.Forms.ToolStripMenuItem();
            this.TsmiIcon = new System.Windows.Forms.ToolStripMenuItem();
            this.TsmiColor = new System.Windows.Forms.ToolStripMenuItem();
            this.TsmiColorName = new System.Windows.Forms.ToolStripMenuItem();
            this.TsmiImage = new System.Windows.Forms.ToolStripMenuItem();
            this.TsmiPanel = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiShowArgs = new System.Windows.Forms.ToolStripMenuItem();
            this.TsmiHotKyeMouse = new System.Windows.Forms.ToolStripMenuItem();
            this.TsmiAuto = new System.Windows.Forms.ToolStripMenuItem();
            this.TsmiAutoStgs = new System.Windows.Forms.ToolStripMenuItem();
            this.TsmiAutoOnOff = new System.Windows.Forms.ToolStripMenuItem();
            this.TsmiAutoClear = new System.Windows.Forms.ToolStripMenuItem();
            this.TsmiEtc = new System.Windows.Forms.ToolStripMenuItem();
            this.TsmiReset = new System.Windows.Forms.ToolStripMenuItem();
            this.TsmiRestart = new System.Windows.Forms.ToolStripMenuItem();
            this.TsmiAdmin = new System.Windows.Forms.ToolStripMenuItem();
            this.TsmiDtUser = new System.Windows.Forms.ToolStripMenuItem();
            this.TsmiTooltip = new System.Windows.Forms.ToolStripMenuItem();
            this.TsmiShowError = new System.Windows.Forms.ToolStripMenuItem();
            this.tss0 = new System.Windows.Forms.ToolStripSeparator();
            this.TsmiHelp = new System.Windows.Forms.ToolStripMenuItem();
            this.TsmiOpenHelp = new System.Windows.Forms.ToolStripMenuItem();
            this.TsmiOpenLatest = new System.Windows.Forms.ToolStripMenuItem();
            this.TsmiAboutThis = new System.Windows.Forms.ToolStripMenuItem();
            this.TsmiExit = new System.Windows.Forms.ToolStripMenuItem();
            this.TmMouse = new System.Windows.Forms.Timer(this.components);
            this.TmIcon = new System.Windows.Forms.Timer(this.components);
            this.TmAutoDt = new System.Windows.Forms.Timer(this.components);
            this.TmAutoDtDelay = new System.Windows.Forms.Timer(this.components);
            this.Cms.SuspendLayout();
            this.SuspendLayout();
            // 
            // NiStay
            // 
            this.NiStay.ContextMenuStrip = this.Cms;
            this.NiStay.BalloonTipClicked += new System.EventHandler(this.NotifyIconBalloonTipClicked);
            this.NiStay.MouseUp += new System.Windows.Forms.MouseEventHandler(this.NotifyIconMouseUp);
            // 
            // Cms
            // 
            this.Cms.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.TsmiPlain,
            this.TsmiSimple,
            this.TsmiIcon,
            this.TsmiColor,
            this.TsmiColorName,
            this.TsmiImage,
            this.TsmiPanel,
            this.tsmiShowArgs,
            this.TsmiHotKyeMouse,
            this.TsmiAuto,
            this.TsmiEtc,
            this.tss0,
            this.TsmiHelp,
            this.TsmiExit});
            this.Cms.Name = "contextMenuStrip";
            this.Cms.ShowCheckMargin = true;
            this.Cms.ShowImageMargin = false;
            this.Cms.Size = new System.Drawing.Size(202, 318);
            this.Cms.Opening += new System.ComponentModel.CancelEventHandler(this.CmsOpening);
            this.Cms.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.CmsItemClicked);
            // 
            // TsmiPlain
            // 
            this.TsmiPlain.Name = "TsmiPlain";
            this.TsmiPlain.Size = new System.Drawing.Size(201, 22);
            this.TsmiPlain.Text = "プレーンにする (&N)";
            // 
            // TsmiSimple
            // 
            this.TsmiSimple.Name = "TsmiSimple";
            this.TsmiSimple.Size = new System.Drawing.Size(201, 22);
            this.TsmiSimple.Text = "単色にする (&S)";
            // 
            // TsmiIcon
            // 
            this.TsmiIcon.Name = "TsmiIcon";
            this.TsmiIcon.Size = new System.Drawing.Size(201, 22);
            this.TsmiIcon.Text = "アイコン表示切替 (&M)";
            // 
            // TsmiColor
            // 
            this.TsmiColor.Name = "TsmiColor";
            this.TsmiColor.Size = new System.Drawing.Size(201, 22);
            this.TsmiColor.Text = "色を入力する (&O)";
            // 
            // TsmiColorName
            // 
            this.TsmiColorName.Name = "TsmiColorName";
            this.TsmiColorName.Size = new System.Drawing.Size(201, 22);
            this.TsmiColorName.Text = "色を選択する (&C)";
            // 
            // TsmiImage
            // 
            this.TsmiImage.Name = "TsmiImage";
            this.TsmiImage.Size = new System.Drawing.Size(201, 22);
            this.TsmiImage.Text = "画像を選択する (&I)";
            // 
            // TsmiPanel
            // 
            this.TsmiPanel.Name = "TsmiPanel";
            this.TsmiPanel.Size = new System.Drawing.Size(201, 22);
            this.TsmiPanel.Text = "パネルを表示する (&P)";
            // 
            // tsmiShowArgs
            // 
            this.tsmiShowArgs.Name = "tsmiShowArgs";
            this.tsmiShowArgs.Size = new System.Drawing.Size(201, 22);
            this.tsmiShowArgs.Text = "引数を表示する (&R)";
            // 
            // TsmiHotKyeMouse
            // 
            this.TsmiHotKyeMouse.Name = "TsmiHotKyeMouse";
            this.TsmiHotKyeMouse.Size = new System.Drawing.Size(201, 22);
            this.TsmiHotKyeMouse.Text = "ホットキー・マウス設定 … (&J)";
            // 
            // TsmiAuto
            // 
            this.TsmiAuto.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.TsmiAutoStgs,
            this.TsmiAutoOnOff,
            this.TsmiAutoClear});
            this.TsmiAuto.Name = "TsmiAuto";
            this.TsmiAuto.Size = new System.Drawing.Size(201, 22);
            this.TsmiAuto.Text = "自動仮想デスクトップ (&A)";
            this.TsmiAuto.DropDownItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.CmsItemClicked);
            // 
            // TsmiAutoStgs
            // 
            this.TsmiAutoStgs.Name = "TsmiAutoStgs";
            this.TsmiAutoStgs.Size = new System.Drawing.Size(163, 22);
            this.TsmiAutoStgs.Text = "設定 … (&P)";
            // 
            // TsmiAutoOnOff
            // 
            this.TsmiAutoOnOff.Name = "TsmiAutoOnOff";
            this.TsmiAutoOnOff.Size = new System.Drawing.Size(163, 22);
            this.TsmiAutoOnOff.Text = "オン/オフ切替 (&S)";
            // 
            // TsmiAutoClear
            // 
            this.TsmiAutoClear.Name = "TsmiAutoClear";
            this.TsmiAutoClear.Size = new System.Drawing.Size(163, 22);
            this.TsmiAutoClear.Text = "検出済み解除 (&R)";
            // 
            // TsmiEtc
            // 
            this.TsmiEtc.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.TsmiReset,
            this.TsmiRestart,
            this.TsmiAdmin,
            this.TsmiDtUser,
            this.TsmiTooltip,
            this.TsmiShowError});
            this.TsmiEtc.Name = "TsmiEtc";
            this.TsmiEtc.Size = new System.Drawing.Size(201, 22);
            this.TsmiEtc.Text = "その他 (&E)";
            this.TsmiEtc.DropDownItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.CmsItemClicked);
            // 
            // TsmiReset
            // 
            this.TsmiReset.Name = "TsmiReset";
            this.TsmiReset.Size = new System.Drawing.Size(196, 22);
            this.TsmiReset.Text = "リセットする (&R)";
            this.TsmiReset.ToolTipText = "ホットキーとマウス受信を登録し直します。";
            // 
            // TsmiRestart
            // 
            this.TsmiRestart.Name = "TsmiRestart";
            this.TsmiRestart.Size = new System.Drawing.Size(196, 22);
            this.TsmiRestart.Text = "再起動 (&Z)";
            // 
            // TsmiAdmin
            // 
            this.TsmiAdmin.Name = "TsmiAdmin";
            this.TsmiAdmin.Size = new System.Drawing.Size(196, 22);
            this.TsmiAdmin.Text = "管理者権限取得 (&A)";
            // 
            // TsmiDtUser
            // 
            this.TsmiDtUser.Name = "TsmiDtUser";
            this.TsmiDtUser.Size = new System.Drawing.Size(196, 22);
            this.TsmiDtUser.Text = "通常権限に戻る (&N)";
            // 
            // TsmiTooltip
            // 
            this.TsmiTooltip.Name = "TsmiTooltip";
            this.TsmiTooltip.Size = new System.Drawing.Size(196, 22);
            this.TsmiTooltip.Text = "ツールチップを表示する (&T)";
            // 
            // TsmiShowError
            // 
            this.TsmiShowError.Name = "TsmiShowError";
            this.TsmiShowError.Size = new System.Drawing.Size(196, 22);
            this.TsmiShowError.Text = "エラーを表示する (&E)";
            // 
            // tss0
            // 
            this.tss0.Name = "tss0";
            this.tss0.Size = new System.Drawing.Size(198, 6);
            // 
            // TsmiHelp
            // 
            this.TsmiHelp.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.TsmiOpenHelp,
            this.TsmiAboutThis,
            this.TsmiOpenLatest});
            this.TsmiHelp.Name = "TsmiHelp";
            this.TsmiHelp.Size = new System.Drawing.Size(201, 22);
            this.TsmiHelp.Text = "ヘルプ (&H)";
            this.TsmiHelp.DropDownItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.CmsItemClicked);
            // 
            // TsmiOpenHelp
            // 
            this.TsmiOpenHelp.Name = "TsmiOpenHelp";
            this.TsmiOpenHelp.Size = new System.Drawing.Size(208, 22);
            this.TsmiOpenHelp.Text = "説明書を開く (&H)";
            // 
            // TsmiOpenLatest
            // 
            this.TsmiOpenLatest.Name = "TsmiOpenLatest";
            this.TsmiOpenLatest.Size = new System.Drawing.Size(208, 22);
            this.TsmiOpenLatest.Text = "アプリ最新情報 WEB へ (&N)";
            // 
            // TsmiAboutThis
            // 
            this.TsmiAboutThis.Name = "TsmiAboutThis";
            this.TsmiAboutThis.Size = new System.Drawing.Size(208, 22);
            this.TsmiAboutThis.Text = "このアプリについて (&A)";
            // 
            // TsmiExit
            // 
            this.TsmiExit.Name = "TsmiExit";
            this.TsmiExit.Size = new System.Drawing.Size(201, 22);
            this.TsmiExit.Text = "終了する (&X)";
            // 
            // TmMouse
            // 
            this.TmMouse.Tick += new System.EventHandler(this.TmMouseTick);
            // 
            // TmIcon
            // 
            this.TmIcon.Tick += new System.EventHandler(this.TmIconTick);
            // 
            // TmAutoDt
            // 
            this.TmAutoDt.Interval = 5000;
            this.TmAutoDt.Tick += new System.EventHandler(this.TmAutoDtTick);
            // 
            // TmAutoDtDelay
            // 
            this.TmAutoDtDelay.Interval = 1000;
            this.TmAutoDtDelay.Tick += new System.EventHandler(this.TmAutoDtDelayTick);
            // 
            // Stay
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(120, 23);
            this.Font = new System.Drawing.Font("Meiryo UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.Name = "Stay";
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.StayFormClosing);
            this.Load += new System.EventHandler(this.StayLoad);
            this.Cms.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
        private System.Windows.Forms.ToolStripMenuItem TsmiIcon;
        private System.Windows.Forms.ToolStripMenuItem TsmiColor;
        private System.Windows.Forms.ToolStripMenuItem TsmiColorName;
        private System.Windows.Forms.ToolStripMenuItem TsmiHotKyeMouse;
        private System.Windows.Forms.ToolStripMenuItem TsmiHelp;
        private System.Windows.Forms.ToolStripMenuItem TsmiExit;
        private System.Windows.Forms.ToolStripMenuItem TsmiReset;
        private System.Windows.Forms.ToolStripSeparator tss0;
        /// <summary>
        /// TmMouse has no interval set here; MouseProc sets it from each entry's Time before
        /// starting it.
        /// </summary>
        private System.Windows.Forms.Timer TmMouse;
        private System.Windows.Forms.ToolStripMenuItem TsmiPlain;
        internal System.Windows.Forms.Timer TmIcon;
        private System.Windows.Forms.ToolStripMenuItem TsmiShowError;
        internal System.Windows.Forms.ContextMenuStrip Cms;
        private System.Windows.Forms.ToolStripMenuItem tsmiShowArgs;
        internal System.Windows.Forms.NotifyIcon NiStay;
        private System.Windows.Forms.ToolStripMenuItem TsmiPanel;
        private System.Windows.Forms.ToolStripMenuItem TsmiImage;
        private System.Windows.Forms.ToolStripMenuItem TsmiOpenHelp;
        private System.Windows.Forms.ToolStripMenuItem TsmiAboutThis;
        internal System.Windows.Forms.ToolStripMenuItem TsmiSimple;
        internal System.Windows.Forms.ToolStripMenuItem TsmiTooltip;
        internal System.Windows.Forms.ToolStripMenuItem TsmiAuto;
        private System.Windows.Forms.ToolStripMenuItem TsmiEtc;
        internal System.Windows.Forms.ToolStripMenuItem TsmiAutoOnOff;
        private System.Windows.Forms.ToolStripMenuItem TsmiAutoStgs;
        /// <summary>
        /// TmAutoDt repeats every 5000 ms. TmAutoDtDelay's 1000 ms from the designer is replaced in
        /// the constructor by WinDelay.
        /// </summary>
        internal System.Windows.Forms.Timer TmAutoDt;
        private System.Windows.Forms.ToolStripMenuItem TsmiAutoClear;
        internal System.Windows.Forms.Timer TmAutoDtDelay;
        private System.Windows.Forms.ToolStripMenuItem TsmiRestart;
        private System.Windows.Forms.ToolStripMenuItem TsmiAdmin;
        private System.Windows.Forms.ToolStripMenuItem TsmiDtUser;
        private System.Windows.Forms.ToolStripMenuItem TsmiOpenLatest;
    }
}
