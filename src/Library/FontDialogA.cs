/*
 * Shows a modal dialog that lets the user pick a font from a caller-supplied name list, a point
 * size and style flags, and edits a CFont in place. The constructor builds every control once and
 * indexes the families of the given FontCollection by name, so the preview can render the listed
 * fonts. Entry 0 of the list stands for the default font and is previewed with the dialog's own
 * font. Every control change goes to UpdateSample, which swaps in a new preview Font and disposes
 * the one before it. The ShowDialog overload loads the CFont into the controls, runs the modal
 * loop, and writes index, size and style back only on OK.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;
using PlainDesktop;

namespace Library {
	/// <summary>
	/// フォントの名前（先頭は既定）、サイズ（0 は既定）、スタイルを選ぶダイアログ。
	/// </summary>
	class FontDialogA : Form {
		/// <summary>タイトル。</summary>
		internal string sTitle;
		/// <summary>下部に表示する説明。</summary>
		internal string sInfo;
		/// <summary>サイズ（ポイント）。0.0 は既定のサイズ。</summary>
		internal NumericUpDown nudSize;
		/// <summary>直前の ShowDialog で OK して CFont が変わったかどうか。</summary>
		internal bool FontUpdated;

		/// <summary>
		/// Maps a family name to its FontFamily and is filled once from the collection.
		/// UpdateSample looks up the selected list text here; a name that is not found falls back
		/// to the dialog's own font family.
		/// </summary>
		readonly Dictionary<string, FontFamily> dcFamily = new Dictionary<string, FontFamily>();
		ListBox lbFont;
		CheckBox cxBold, cxItalic, cxUnderline, cxStrikeout;
		Label laSample, laInfo;
		Font fontSample;

		/// <param name="fonts">フォント名の一覧。先頭は既定のフォント。</param>
		/// <param name="collection">fonts の FontFamily を持つコレクション（見本の表示用）。</param>
		internal FontDialogA(string[] fonts, FontCollection collection) {
			// A later family with the same Name overwrites an earlier one, so each name maps to
			// the last family enumerated.
			foreach (FontFamily ff in collection.Families) dcFamily[ff.Name] = ff;

			SuspendLayout();
			var laFont = new Label() { Text = "フォント(&F):", AutoSize = true, Location = new Point(12, 12) };
			lbFont = new ListBox() { Location = new Point(12, 32), Size = new Size(220, 244), IntegralHeight = false };
			// Item order matters: the selected index is what ShowDialog stores in CFont.Index, and
			// index 0 is kept for the default entry.
			lbFont.Items.AddRange(fonts);
			var laSize = new Label() { Text = "サイズ(&S):", AutoSize = true, Location = new Point(244, 12) };
			// Range 0 to 72 in steps of 0.5 with one decimal; 0 means the default size, which the
			// preview shows at the dialog's own size.
			nudSize = new NumericUpDown() { Location = new Point(244, 32), Size = new Size(80, 23), DecimalPlaces = 1,
				Increment = 0.5m, Minimum = 0m, Maximum = 72m };
			cxBold = new CheckBox() { Text = "太字(&B)", AutoSize = true, Location = new Point(244, 68) };
			cxItalic = new CheckBox() { Text = "斜体(&I)", AutoSize = true, Location = new Point(244, 94) };
			cxUnderline = new CheckBox() { Text = "下線(&U)", AutoSize = true, Location = new Point(244, 120) };
			cxStrikeout = new CheckBox() { Text = "取り消し線(&K)", AutoSize = true, Location = new Point(244, 146) };
			laSample = new Label() { Text = "AaBbYyZz 012 あいうアイウ亜宇", AutoSize = false, AutoEllipsis = true,
				Location = new Point(12, 286), Size = new Size(392, 64), BorderStyle = BorderStyle.Fixed3D,
				TextAlign = ContentAlignment.MiddleCenter, UseMnemonic = false };
			laInfo = new Label() { AutoSize = false, AutoEllipsis = true, Location = new Point(12, 358), Size = new Size(392, 20),
				UseMnemonic = false };
			var btOk = new Button() { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(248, 386), Size = new Size(75, 25) };
			var btCancel = new Button() { Text = "キャンセル", DialogResult = DialogResult.Cancel, Location = new Point(329, 386), Size = new Size(75, 25) };
			Controls.AddRange(new Control[] { laFont, lbFont, laSize, nudSize, cxBold, cxItalic, cxUnderline, cxStrikeout,
				laSample, laInfo, btOk, btCancel });
			AcceptButton = btOk;
			CancelButton = btCancel;
			AutoScaleDimensions = new SizeF(96F, 96F);
			AutoScaleMode = AutoScaleMode.Dpi;
			ClientSize = new Size(416, 423);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ResumeLayout(false);
			PerformLayout();

			// Handlers are attached after the controls are built, so building the form triggers no
			// previews; ShowDialog calls UpdateSample itself after loading values.
			lbFont.SelectedIndexChanged += (sender, e) => UpdateSample();
			nudSize.ValueChanged += (sender, e) => UpdateSample();
			foreach (CheckBox cx in new CheckBox[] { cxBold, cxItalic, cxUnderline, cxStrikeout })
				cx.CheckedChanged += (sender, e) => UpdateSample();
		}

		FontStyle Style() {
			return (cxBold.Checked ? FontStyle.Bold : 0) | (cxItalic.Checked ? FontStyle.Italic : 0) |
				(cxUnderline.Checked ? FontStyle.Underline : 0) | (cxStrikeout.Checked ? FontStyle.Strikeout : 0);
		}

		/// <summary>
		/// 選択中のフォントで見本を表示する。既定のフォント・サイズはこのダイアログのもので表す。
		/// </summary>
		void UpdateSample() {
			// Index 0, or no selection (-1), uses the dialog's family. A listed name missing from
			// dcFamily, for example at index 3, also falls back to it.
			FontFamily ff = lbFont.SelectedIndex > 0 && dcFamily.TryGetValue((string)lbFont.SelectedItem, out FontFamily f) ? f : Font.FontFamily;
			float size = nudSize.Value == 0 ? Font.SizeInPoints : (float)nudSize.Value;
			FontStyle st = Style();
			// The last valid sample font stays in place, so the preview can lag behind the check
			// boxes until a style the family has is chosen.
			if (!ff.IsStyleAvailable(st)) return;	// 無いスタイルは見本を変えない
			// The new font is assigned to the label before the old one is disposed, so the label
			// never holds a disposed Font.
			Font old = fontSample;
			fontSample = new Font(ff, size, st);
			laSample.Font = fontSample;
			if (old != null) old.Dispose();
		}

		/// <summary>
		/// font を初期値にして表示し、OK なら font を選んだ内容に書き換える。
		/// </summary>
		/// <param name="defaultName">先頭（既定のフォント）に表示する名前。</param>
		internal DialogResult ShowDialog(IWin32Window owner, CFont font, string defaultName) {
			Text = sTitle;
			laInfo.Text = sInfo;
			lbFont.Items[0] = defaultName;
			// An out-of-range Index, such as -1 or one past the end of the list, selects the
			// default entry 0.
			lbFont.SelectedIndex = font.Index >= 0 && font.Index < lbFont.Items.Count ? font.Index : 0;
			// Clamps the stored size into 0..72 so the NumericUpDown accepts it; for example 96
			// becomes 72 and a negative size becomes 0.
			nudSize.Value = Math.Max(nudSize.Minimum, Math.Min(nudSize.Maximum, (decimal)font.Size));
			cxBold.Checked = (font.Style & FontStyle.Bold) != 0;
			cxItalic.Checked = (font.Style & FontStyle.Italic) != 0;
			cxUnderline.Checked = (font.Style & FontStyle.Underline) != 0;
			cxStrikeout.Checked = (font.Style & FontStyle.Strikeout) != 0;
			UpdateSample();
			// Reset before showing, so a Cancel leaves it false.
			FontUpdated = false;
			lbFont.Select();

			DialogResult r = ShowDialog(owner);
			if (r != DialogResult.OK) return r;
			// Math.Max turns no selection (-1) into 0, the default entry.
			int index = Math.Max(0, lbFont.SelectedIndex);
			float size = (float)nudSize.Value;
			FontStyle st = Style();
			// Compares the values after clamping, so a stored size of 96 that comes back as 72
			// counts as a change.
			FontUpdated = index != font.Index || size != font.Size || st != font.Style;
			font.Index = index;
			font.Size = size;
			font.Style = st;
			return r;
		}

		protected override void Dispose(bool disposing) {
			if (disposing) {
				// The preview font is owned by this dialog and is released together with the
				// families collected in the constructor.
				if (fontSample != null) { fontSample.Dispose(); fontSample = null; }
				foreach (FontFamily ff in dcFamily.Values) ff.Dispose();
				dcFamily.Clear();
			}
			base.Dispose(disposing);
		}
	}
}
