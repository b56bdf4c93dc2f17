/*
 * Captures a key press and shows it three ways: as modifier-plus-key text, as a compact code such
 * as "C+F5", and, in develop or adjust mode, as the raw KeyData number. The static StandAlone
 * flag, set by Show(bool) or ShowDialog(bool), picks between two modes. Standalone, the first
 * button copies to the clipboard and a user close hides the form. In dialog mode, the first button
 * accepts Key and KeyMod with OK. Prepare resets labels, button texts and the captured keys before
 * each showing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Library;

namespace PlainDesktop {
    class FmKeyCode:Form {
        //--------

    //外部参照用
    internal static FmKeyCode This=null;	//唯一のインスタンス

    //スタンドアロン状態か
    private static bool StandAlone=true;	//Control.ModifierKeys はShift キー状態を取得できないのでコントロールを正常にフォーカスオンできない。このクラスのshow でキーの制御を変更することもあるのでダイアログ表示かスタンドアロンか一時的にページプロパティで示すため。

    //Constructor
	internal FmKeyCode() {
	InitializeComponent();
        // This always refers to the most recently constructed instance.
        This=this;
	Program.loDispose.Add(this);

	//フォーム準備
	base.Icon=Program.IconApp;//フォームのアイコン
	base.DialogResult=DialogResult.None;//ダイアログ戻り値

	TipA=Program.TipA;

	//フォーム上の位置設定
	Point loc=Program.oSave.FmKeyCodeLoc;
	// An empty saved point means no position was saved, so the designer's CenterScreen start is
	// kept.
	if(!loc.IsEmpty) {
		StartPosition=FormStartPosition.Manual;
		Location=loc;
	}
    }

    //キー押されたʱイベントハンドラ	//KeyDown では(F4 だと)Shift キー押下状態を取得できず
    private void KeyCode_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e) {
        // Marking every key as an input key stops keys such as Tab or the arrows being used for
        // focus navigation, so they reach this handler.
        e.IsInputKey=true;//PreviewKeyDown でのみ設定可能

        Keys code=e.KeyCode;//実際のキーコード	//対になるのは Modifiers
        // KeyData holds the key code plus modifier flags. Control+A gives 0x20041, shown as
        // "131,137  (0x20041)".
        int kd=(int)e.KeyData;//Modifire の情報がハッシュに含まれている

        //Shift,Control,Alt ではコードは表示しない
        if(code==Keys.ShiftKey||code==Keys.ControlKey||code==Keys.Menu||(int)code==0x0) return;

        // Modifier-only presses returned above, so a lone Shift press leaves the previous capture
        // on screen.
        KeyMod=e.Modifiers;
        Key=code;

        string generalKeyText=sKeyText(KeyMod,Key,out string keyCodeText);
        LaKeyGeneral.Text=generalKeyText;
        LaKeyCode.Text=keyCodeText;

        LaKeyData.Text=kd.ToString("#,0")+"  (0x"+kd.ToString("X5")+")";
        // The first button starts disabled in the designer and is enabled once a key has been
        // captured.
        BtCopy.Enabled=(keyCodeText!=null);
    } //private void KeyCode_PreviewKeyDown(object sender, KeyEventArgs e) {}

    //コピーボタンハンドラ
    private void btCopy_Click(object sender,EventArgs e) {
        if(StandAlone) {
            //クリップボードにキーコードを登録するʱ
            string copyText=(ModifierKeys==Keys.Shift
                ?LaKeyGeneralLb.Text+": "+LaKeyGeneral.Text+"\r\n"+LaKeyCodeLb.Text+": "+LaKeyCode.Text+"\r\n"+LaKeyDataLb.Text+": "+LaKeyData.Text+"\r\n"
                :LaKeyCode.Text
            );

            // A clipboard failure closes the form instead of letting the exception escape.
            try {//なぜか? ときどきエラー
                Clipboard.SetText(copyText);
            } catch { this.Close(); }
        } else {
            //ダイアログ表示で main でこのフォームを表示するʱ

            //修飾キーなしチェック
            if(this.KeyMod==Keys.None) {
                // A hotkey without a modifier is rejected, and the form stays open for another
                // key.
                MsgBoxA.MBox(this,"修飾キーの指定がありません。\r\n通常の文章入力に支障をきたす恐れがあるためホットキーには設定できないようにしています。");
                return;
            }

            this.DialogResult=DialogResult.OK;
            this.Close();
        }
    } //private void btCopy_Click(object sender,EventArgs e) {}

    //閉じるʱハンドラ
    private void btClose_Click(object sender,EventArgs e) {
        // Dialog callers see OK only through the first button; closing in dialog mode yields
        // Cancel.
        this.DialogResult=StandAlone?DialogResult.OK:DialogResult.Cancel;//ダイアログ表示かスタンドアロンか
        this.Close();
    } //private void btClose_Click(object sender,EventArgs e) {}

    //Shownʱ（表示準備完了ʱ
    private void KeyCode_Shown(object sender,EventArgs e) { this.Activate(); }//他のフォームとの関係で表示されなくなることがあるか

    //表示処理付ダイアログ
	internal void Show(bool sta) {
		StandAlone=sta;
		Prepare();
		base.Show();this.Activate();
	}

	internal DialogResult ShowDialog() {
		// The parameterless overloads throw, so callers using this type must choose a mode
		// explicitly.
		throw new NotSupportedException("FmKeyCode.ShowDialog()");
	}

	internal new void Show() {
		throw new NotSupportedException("FmKeyCode.Show()");
	}

	internal DialogResult ShowDialog(bool sta) {
		// Calling ShowDialog on an already visible form is not allowed, so a visible instance is
		// closed first.
		if(this.Visible) Close();
		StandAlone=sta;
		Prepare();
		return base.ShowDialog();
	}
	private void Prepare() {
		bool develop=(Program.develop||Program.oSave.Adjust);
		// The raw-value row appears only in develop or adjust mode.
		LaKeyDataLb.Visible=develop;//開発用Ins キーコード取得
		LaKeyData.Visible=develop;
		LaKeyData.Text=null;
		LaKeyGeneral.Text=null;

		BtCopy.Text=(StandAlone?"コピー":"OK");
		TipA.SetTooltip(BtCopy,!StandAlone?null:"「"+LaKeyCodeLb.Text+"」の値をクリップボードにコピーします。\r\nShift キーを押しながら押すと他の値も含めてコピーします。");

		BtClose.Text=(StandAlone?"閉じる":"キャンセル");
		if(StandAlone) {
			// In dialog mode the compact code label and the title keep their previous values.
			LaKeyCode.Text=null;//Ctrl クリック（マウス）などで Show() したʱに前回の値が見えているのも微妙なので
			Text=Program.myName+" キーコード";
		}

		// After this reset, OK pressed without a key press still holds None and is refused by the
		// modifier check.
		Key=Keys.None;
		KeyMod=Keys.None;
	}

	//閉じるʱ
	private void KeyCode_FormClosing(object sender,FormClosingEventArgs e) {
		// Setting Manual keeps the saved location when this same instance is shown again.
		Program.oSave.FmKeyCodeLoc=Location;
		StartPosition=FormStartPosition.Manual;
		// Dialog mode returns here, so it closes normally and the shared busy flags are not
		// touched.
		if(!StandAlone) return;

		lock(Program.cmdBusy) {
			Program.cmdBusy[(int)ECmd.KeyCode]=false;
		}
		// Cancelling a user close and hiding keeps the single instance alive for reuse.
		if(e.CloseReason==CloseReason.UserClosing) {//スタンドアロンでは閉じずに隠す
			e.Cancel=true;
			this.Hide();
		}
	}

    //過去の同じ趣旨のメソッドとは動作に非互換あり（戻り値の整理等

    //All of Keys are valid as Modifires, so there must be no timing issue.
    internal static string sKeyText(Keys eMod,Keys eCode,out string text) {
        //"Control, Shift" などの文字列
        string generalText=((int)eMod!=0)?eMod.ToString():null;

        //キーコードを追加
        if((int)eCode!=0) {
            // Example: eMod Control and eCode F5 give "Control, F5", which is returned as "Control
            // + F5".
            if(generalText!=null) generalText+=", ";
            generalText+=eCode.ToString();
        }

        //簡易表記への転換
        text=((eMod&Keys.Shift)==0?null:"S");
        // Modifier letters are always added in the order S, C, A. Shift and Control with F5 give
        // "SC+F5".
        if((eMod&Keys.Control)!=0) text+="C";
        if((eMod&Keys.Alt)!=0) text+="A";
        if((int)eCode!=0) {
            if(text!=null) text+="+";
            text+=eCode.ToString();
        }

        //表記カンマ→" + "
        return (generalText!=null)?generalText.Replace(", "," + "):null;
    }

	protected override void Dispose(bool disposing) {
		if(disposing&&components!=null) {
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	#region Windows フォーム デザイナで生成されたコード

	#region デザイン
	/// <summary>
	/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
	/// コード エディタで変更しないでください。
	/// </summary>
	private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FmKeyCode));
		this.LaKeyGeneralLb = new System.Windows.Forms.Label();
		this.BtClose = new System.Windows.Forms.Button();
		this.BtCopy = new System.Windows.Forms.Button();
		this.LaKeyCodeLb = new System.Windows.Forms.Label();
		this.LaKeyGeneral = new System.Windows.Forms.Label();
		this.LaKeyCode = new System.Windows.Forms.Label();
		this.LaExplanation = new System.Windows.Forms.Label();
		this.LaKeyData = new System.Windows.Forms.Label();
		this.LaKeyDataLb = new System.Windows.Forms.Label();
		this.SuspendLayout();
		//
		// LaKeyGeneralLb
		//
		this.LaKeyGeneralLb.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
		this.LaKeyGeneralLb.AutoSize = true;
		this.LaKeyGeneralLb.Location = new System.Drawing.Point(9, 124);
		this.LaKeyGeneralLb.Margin = new System.Windows.Forms.Padding(4,0,4,0);
		this.LaKeyGeneralLb.Name = "LaKeyGeneralLb";
		this.LaKeyGeneralLb.Padding = new System.Windows.Forms.Padding(4,4,4,4);
		this.LaKeyGeneralLb.Size = new System.Drawing.Size(84, 33);
		this.LaKeyGeneralLb.TabIndex = 1;
		this.LaKeyGeneralLb.Text = "キーコード";
		//
		// BtClose
		//
		this.BtClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
		this.BtClose.AutoSize = true;
		this.BtClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
		this.BtClose.Location = new System.Drawing.Point(394, 212);
		this.BtClose.Margin = new System.Windows.Forms.Padding(4,6,4,6);
		this.BtClose.Name = "BtClose";
		this.BtClose.Size = new System.Drawing.Size(90, 38);
		this.BtClose.TabIndex = 6;
		this.BtClose.TabStop = false;
		this.BtClose.Text = "閉じる";
		this.BtClose.UseVisualStyleBackColor = true;
		this.BtClose.Click += new System.EventHandler(this.btClose_Click);
		this.BtClose.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.KeyCode_PreviewKeyDown);
		//
		// BtCopy
		//
		this.BtCopy.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
		this.BtCopy.AutoSize = true;
		this.BtCopy.Enabled = false;
		this.BtCopy.Location = new System.Drawing.Point(296, 212);
		this.BtCopy.Margin = new System.Windows.Forms.Padding(4,6,4,6);
		this.BtCopy.Name = "BtCopy";
		this.BtCopy.Size = new System.Drawing.Size(90, 38);
		this.BtCopy.TabIndex = 5;
		this.BtCopy.TabStop = false;
		this.BtCopy.Text = "コピー";
		this.BtCopy.UseVisualStyleBackColor = true;
		this.BtCopy.Click += new System.EventHandler(this.btCopy_Click);
		this.BtCopy.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.KeyCode_PreviewKeyDown);
		//
		// LaKeyCodeLb
		//
		this.LaKeyCodeLb.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
		this.LaKeyCodeLb.AutoSize = true;
		this.LaKeyCodeLb.Location = new System.Drawing.Point(9, 165);
		this.LaKeyCodeLb.Margin = new System.Windows.Forms.Padding(4,0,4,0);
		this.LaKeyCodeLb.Name = "LaKeyCodeLb";
		this.LaKeyCodeLb.Padding = new System.Windows.Forms.Padding(4,4,4,4);
		this.LaKeyCodeLb.Size = new System.Drawing.Size(74, 33);
		this.LaKeyCodeLb.TabIndex = 3;
		this.LaKeyCodeLb.Text = "指定用";
		//
		// LaKeyGeneral
		//
		this.LaKeyGeneral.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
		this.LaKeyGeneral.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
		this.LaKeyGeneral.Location = new System.Drawing.Point(92, 123);
		this.LaKeyGeneral.Margin = new System.Windows.Forms.Padding(4,0,4,0);
		this.LaKeyGeneral.Name = "LaKeyGeneral";
		this.LaKeyGeneral.Padding = new System.Windows.Forms.Padding(4,4,4,4);
		this.LaKeyGeneral.Size = new System.Drawing.Size(393, 39);
		this.LaKeyGeneral.TabIndex = 2;
		//
		// LaKeyCode
		//
		this.LaKeyCode.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
		this.LaKeyCode.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
		this.LaKeyCode.Location = new System.Drawing.Point(92, 164);
		this.LaKeyCode.Margin = new System.Windows.Forms.Padding(4,0,4,0);
		this.LaKeyCode.Name = "LaKeyCode";
		this.LaKeyCode.Padding = new System.Windows.Forms.Padding(4,4,4,4);
		this.LaKeyCode.Size = new System.Drawing.Size(393, 39);
		this.LaKeyCode.TabIndex = 4;
		//
		// LaExplanation
		//
		this.LaExplanation.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
		this.LaExplanation.Location = new System.Drawing.Point(4, 14);
		this.LaExplanation.Margin = new System.Windows.Forms.Padding(4,0,4,0);
		this.LaExplanation.Name = "LaExplanation";
		this.LaExplanation.Padding = new System.Windows.Forms.Padding(4,0,4,0);
		this.LaExplanation.Size = new System.Drawing.Size(492, 111);
		this.LaExplanation.TabIndex = 0;
		this.LaExplanation.Text = "押したキーのコードを表示します。Shift など修飾キーと共に入力できます。他のアプリを含め既に使用されているホットキーは入力できません(指定されたその動作を行います)。キーを押しても表示されない場合は、既に使用されている可能性があります。";
		//
		// LaKeyData
		//
		this.LaKeyData.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
		this.LaKeyData.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
		this.LaKeyData.Location = new System.Drawing.Point(90, 204);
		this.LaKeyData.Margin = new System.Windows.Forms.Padding(4,0,4,0);
		this.LaKeyData.Name = "LaKeyData";
		this.LaKeyData.Padding = new System.Windows.Forms.Padding(4,4,4,4);
		this.LaKeyData.Size = new System.Drawing.Size(188, 34);
		this.LaKeyData.TabIndex = 8;
		//
		// LaKeyDataLb
		//
		this.LaKeyDataLb.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
		this.LaKeyDataLb.AutoSize = true;
		this.LaKeyDataLb.Location = new System.Drawing.Point(8, 206);
		this.LaKeyDataLb.Margin = new System.Windows.Forms.Padding(4,0,4,0);
		this.LaKeyDataLb.Name = "LaKeyDataLb";
		this.LaKeyDataLb.Padding = new System.Windows.Forms.Padding(4,4,4,4);
		this.LaKeyDataLb.Size = new System.Drawing.Size(38, 33);
		this.LaKeyDataLb.TabIndex = 7;
		this.LaKeyDataLb.Text = "値";
		//
		// FmKeyCode
		//
		this.AutoScaleDimensions = new System.Drawing.SizeF(144F, 144F);
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
		this.CancelButton = this.BtClose;
		this.ClientSize = new System.Drawing.Size(502, 261);
		this.Controls.Add(this.LaKeyData);
		this.Controls.Add(this.LaKeyDataLb);
		this.Controls.Add(this.LaKeyCode);
		this.Controls.Add(this.LaKeyGeneral);
		this.Controls.Add(this.LaKeyCodeLb);
		this.Controls.Add(this.BtCopy);
		this.Controls.Add(this.BtClose);
		this.Controls.Add(this.LaKeyGeneralLb);
		this.Controls.Add(this.LaExplanation);
		this.Font = new System.Drawing.Font("Yu Gothic UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
		this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
		this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
		this.KeyPreview = true;
		this.Margin = new System.Windows.Forms.Padding(4,6,4,6);
		this.MaximizeBox = false;
		this.MinimizeBox = false;
		this.Name = "FmKeyCode";
		this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
		this.Text = "KeyCode";
		this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.KeyCode_FormClosing);
		this.Shown += new System.EventHandler(this.KeyCode_Shown);
		this.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.KeyCode_PreviewKeyDown);
		this.ResumeLayout(false);
		this.PerformLayout();

	}
	#endregion
	#region コントロールの参照変数
	private TooltipA TipA;
	/// <summary>
	/// Last captured key and modifiers, cleared by Prepare; in dialog mode these are what OK
	/// accepts.
	/// </summary>
	internal Keys Key;
	internal Keys KeyMod;
		private System.ComponentModel.IContainer components;
	private System.Windows.Forms.Label LaKeyGeneralLb;
	private System.Windows.Forms.Button BtClose;
	private System.Windows.Forms.Button BtCopy;
	private System.Windows.Forms.Label LaKeyCodeLb;
	private System.Windows.Forms.Label LaExplanation;
	private System.Windows.Forms.Label LaKeyData;
	private System.Windows.Forms.Label LaKeyDataLb;
	internal System.Windows.Forms.Label LaKeyGeneral;
	internal System.Windows.Forms.Label LaKeyCode;
	#endregion
	#endregion
	}
	}
