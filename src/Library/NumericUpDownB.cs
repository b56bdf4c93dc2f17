/*
 * Extends the up-down control in three ways: a zero value can be shown blank, one wheel notch can
 * step by exactly one Increment, and values can be typed into a TextBox laid over the control.
 * SetTbNumberRecur gathers every NumericUpDownB under a parent through FindRecur, then SetTbNumber
 * places a TextBox at each control's bounds and hides the control. While tbNumber is non-null,
 * TbNumberValidated moves typed values into Value and NudValueChanged copies Value's text back.
 * The two static flags are shared by every instance.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Library {
	/// <summary>
	/// NumericUpDown の拡張。ゼロの非表示、ホイール 1 ノッチで Increment 1 つ分の増減、
	/// TextBox での数値入力、範囲内に収めた値の設定。
	/// </summary>
	class NumericUpDownB : NumericUpDown {
		/// <summary>true: 全ての NumericUpDownB でホイール 1 ノッチの増減を Increment 1 つ分にする。</summary>
		internal static bool AdjustIncrementCom;
		/// <summary>true: 数値を NumericUpDownB の代わりの TextBox で入力する（SetTbNumberRecur）。</summary>
		internal static bool UseTbNumeric;
		bool suppressZero;
		/// <summary>true: 値が 0 の時は何も表示しない。</summary>
		internal bool SuppressZero {
			get { return suppressZero; }
			set { suppressZero = value; UpdateEditText(); }
		}
		/// <summary>ホイールの端数（WHEEL_DELTA 未満）。</summary>
		int wheelDelta;
		/// <summary>SetTbNumber で代わりに表示する TextBox。Tag はこの NumericUpDownB。</summary>
		TextBox tbNumber;

		/// <summary>
		/// Minimum ～ Maximum に収めて Value に設定する。
		/// </summary>
		internal void SetValue(int value) {
			// Value throws when given a value outside Minimum..Maximum, so the int is clamped as a
			// decimal first. With Minimum 0 and Maximum 10, 15 becomes 10 and -3 becomes 0.
			Value = Math.Max(Minimum, Math.Min(Maximum, value));
		}

		protected override void UpdateEditText() {
			// Text is cleared instead of formatted. The SuppressZero setter calls this so the
			// change shows at once.
			if (suppressZero && Value == 0) Text = "";
			else base.UpdateEditText();
		}

		protected override void OnMouseWheel(MouseEventArgs e) {
			if (!AdjustIncrementCom) { base.OnMouseWheel(e); return; }
			// Marking the event handled keeps the notch from also going on to default processing.
			if (e is HandledMouseEventArgs he) he.Handled = true;
			wheelDelta += e.Delta;
			// Small deltas build up across events. Three 40-unit deltas from a fine-grained wheel
			// reach 120, which gives one UpButton and leaves 0. A single -240 gives two DownButton
			// calls.
			for (; wheelDelta >= SystemInformation.MouseWheelScrollDelta; wheelDelta -= SystemInformation.MouseWheelScrollDelta) UpButton();
			for (; wheelDelta <= -SystemInformation.MouseWheelScrollDelta; wheelDelta += SystemInformation.MouseWheelScrollDelta) DownButton();
		}

		/// <summary>
		/// parent 以下の全ての NumericUpDownB を、on: TextBox での入力にする、off: 元に戻す。
		/// </summary>
		internal static void SetTbNumberRecur(Control parent, bool on) {
			var ls = new List<NumericUpDownB>();
			// FindRecur does not descend into a NumericUpDownB's own child controls.
			FindRecur(parent, ls);
			// The list is built before any change because SetTbNumber adds controls to the
			// collections being walked.
			foreach (NumericUpDownB nud in ls) nud.SetTbNumber(on);
		}

		static void FindRecur(Control parent, List<NumericUpDownB> ls) {
			foreach (Control c in parent.Controls) {
				if (c is NumericUpDownB nud) ls.Add(nud);
				else if (c.HasChildren) FindRecur(c, ls);
			}
		}

		/// <summary>
		/// 同じ位置に TextBox を置いて自身は隠す。TextBox の入力は確定時に範囲内に収めて Value にする。
		/// </summary>
		void SetTbNumber(bool on) {
			// Returns when the requested state already holds, so repeated calls do nothing. It
			// also returns when there is no parent to host the TextBox.
			if (on == (tbNumber != null) || Parent == null) return;
			if (on) {
				tbNumber = new TextBox() { Tag = this, Bounds = Bounds, Anchor = Anchor, Font = Font,
					TextAlign = TextAlign, TabIndex = TabIndex, Enabled = Enabled, Text = Text };
				tbNumber.Validated += TbNumberValidated;
				ValueChanged += NudValueChanged;
				Parent.Controls.Add(tbNumber);
				// Giving the TextBox this control's child index puts it at the same z-order place,
				// in front of the hidden control.
				Parent.Controls.SetChildIndex(tbNumber, Parent.Controls.GetChildIndex(this));
				Visible = false;
			} else {
				ValueChanged -= NudValueChanged;
				Parent.Controls.Remove(tbNumber);
				tbNumber.Dispose();
				tbNumber = null;
				Visible = true;
			}
		}

		void TbNumberValidated(object sender, EventArgs e) {
			// Text that does not parse leaves Value unchanged. Parsed text is clamped, so "12.5"
			// with Maximum 10 sets 10.
			if (decimal.TryParse(tbNumber.Text, out decimal d)) Value = Math.Max(Minimum, Math.Min(Maximum, d));
			// This runs even when Value did not change. It puts back the control's own text, for
			// example blank for zero with SuppressZero, after invalid input such as "abc".
			tbNumber.Text = Text;
		}

		void NudValueChanged(object sender, EventArgs e) {
			tbNumber.Text = Text;
		}
	}
}
