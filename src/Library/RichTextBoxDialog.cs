/*
 * Shows read-only rich text in a form that is reused instead of recreated. Show records which
 * command the text belongs to, shows the form modelessly with an owner if hidden, and activates
 * it. When the user closes it, closing is cancelled and the form hidden. That command's entry in
 * Program.cmdBusy is then cleared under Program.oBusyLock so the command can run again.
 */
using System.Drawing;
using System.Windows.Forms;
using PlainDesktop;

namespace Library {
	/// <summary>
	/// 読み取り専用の RichTextBox を表示する Form。閉じても破棄せずに隠す。
	/// </summary>
	class RichTextBoxDialog : Form {
		/// <summary>表示するテキスト。</summary>
		internal ReadOnlyRichTextBox textBox;
		/// <summary>表示したコマンド。隠したら Program.cmdBusy のこれを解除する。</summary>
		ECmd cmd;

		internal RichTextBoxDialog() {
			textBox = new ReadOnlyRichTextBox();
			SuspendLayout();
			textBox.Dock = DockStyle.Fill;
			textBox.BackColor = SystemColors.Window;
			Controls.Add(textBox);
			AutoScaleDimensions = new SizeF(96F, 96F);
			AutoScaleMode = AutoScaleMode.Dpi;
			StartPosition = FormStartPosition.CenterScreen;
			FormClosing += RichTextBoxDialogFormClosing;
			ResumeLayout(false);
		}

		/// <summary>
		/// モードレスで表示する。表示中なら前面に出す。
		/// </summary>
		/// <param name="kind">表示するコマンド。</param>
		internal void Show(ECmd kind, IWin32Window owner) {
			cmd = kind;
			// A form that is already visible only needs Activate to come to the front.
			if (!Visible) Show(owner);
			Activate();
		}

		void RichTextBoxDialogFormClosing(object sender, FormClosingEventArgs e) {
			// Closes not started by the user, such as application exit, go ahead and dispose the
			// form.
			if (e.CloseReason != CloseReason.UserClosing) return;
			e.Cancel = true;
			Hide();
			// The ECmd value is the index into cmdBusy, so each command has its own busy flag.
			lock (Program.oBusyLock) { Program.cmdBusy[(int)cmd] = false; }
		}
	}
}
