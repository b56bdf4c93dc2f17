/*
 * Lets the user edit a mouse trigger string of the form "M+position,button-or-mode[,extra]" in two
 * ways: through radio buttons and check boxes, or as raw text in TbMouse. ShowDialog parses the
 * incoming string into the controls while IgnoreEvent is set, so none of those changes fire
 * handlers. After that, each control change goes through Changed to UpdateTbMouse, which rebuilds
 * the text, and then to UpdateStatus, which validates it and fills Cmouse, Smouse and the status
 * label. OK closes the form only when that validation passed. The caller then reads Smouse, which
 * may be shortened.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Library;

namespace PlainDesktop
{
    partial class FmMouse : Form
    {
        /// <summary>
        /// Set to the most recently constructed instance.
        /// </summary>
        internal static FmMouse This;
        /// <summary>
        /// Holds the same object as Program.oSave.FmMouse, so Bounds, PageIndex and Shorten written
        /// here are kept on that object.
        /// </summary>
        internal static CFmMouse Stgs;

        private readonly TooltipA TipA;
        private Padding RtHelpPadding;

        /// <summary>
        /// Null whenever validation fails, because ReadArgMouse sets its out value to null in that
        /// case.
        /// </summary>
        internal CMouse Cmouse;//ステータスOK時に値あり
        internal string Smouse;//ステータスOK時に値不定

        private const string csOk = "OK";

        #region 開閉処理

        //プログラムからの変更中は、イベントを無視するためのクラス変数
        private bool IgnoreEvent;

        internal FmMouse()
        {
            InitializeComponent();

            This = this;
            Program.loDispose.Add(this);
            Program.loMenuAddAndSet(Cms);

            //Settingsがnullの（記憶フォームなし）場合は初期値で new して保存側にも設定
            Stgs = Program.oSave.FmMouse ??= new CFmMouse();

            //ここで宣言するのは、CA1859 警告対応
            TipA = Program.TipA;

            //先に行わないと初期値が消える
            This.RtHelp.SetPadding(FmHotKeyMouse.TbbPadding, ref RtHelpPadding);
            // The help text is the RTF of the last entry in FmHotKeyMouse.LsCmdHelp.
            RtHelp.Rtf = FmHotKeyMouse.LsCmdHelp[FmHotKeyMouse.LsCmdHelp.Count - 1].Item2;

            //前回位置を回復、ディスプレイサイズ変更済みの場合はデフォルト位置
            if (Stgs.Bounds.Width > 0)
            {
                // A width above zero means an earlier close saved the bounds, so the saved tab is
                // restored along with them.
                StartPosition = FormStartPosition.Manual;
                Bounds = Stgs.Bounds;
                TcMouse.SelectedIndex = Stgs.PageIndex;
            }

            //ReadOnlyに応じて、色を変える
            TbMouse.ReadOnly = TcMouse.SelectedTab == TpSimple;
            Icon = Program.IconApp;

            // Shows the corner size from Stay.oSave.MouseCorner in the label.
            LaPosEdge.Text = $"四隅 {Stay.oSave.MouseCorner} 画素内";
            TsmiShorten.Checked = Stgs.Shorten;

            //Helpを作るのが面倒なので、直接記載する
            TipA.SetTooltip(TsmiShorten, "[OK] 時に短縮形します。");
            TipA.SetTooltip(RbMouseMiddle, "2 ボタンマウスでは同時押しで\r\n代用できる場合があります。");
            const string cp = "拡張ボタン。マウスによります。";
            TipA.SetTooltip(RbMouseX1, cp);
            TipA.SetTooltip(RbMouseX2, cp);
        }

        /// <summary>
        /// Saves the window bounds and selected tab into Stgs, so the next construction can restore
        /// them.
        /// </summary>
        private void FmMouseFormClosing(object sender, FormClosingEventArgs e)
        {
            Stgs.Bounds = Bounds;
            Stgs.PageIndex = TcMouse.SelectedIndex;
        }
        #endregion

        /// <summary>
        /// An invalid argument is replaced by "M+Left,Left". Substring(2) drops the "M+" prefix,
        /// and the rest splits on commas: ls[0] is the position, ls[1] a button or
        /// Once/Continuously, and ls[2] either "down" or a delay. A position token that matches
        /// nothing selects RbLocRB.
        /// </summary>
        internal DialogResult ShowDialog(string ms)
        {
            if (!ReadArgMouse(ms, out var cc, out _))
            {
                ms = "M+Left,Left";
                ReadArgMouse(ms, out cc, out _);
            }

            IgnoreEvent = true;//イベントを没にする

            TbMouse.Text = ms;
            List<string> ls = Program.NormalizeString(ms).Substring(2).Split(',').ToList();
            if (ls.Count == 1) ls.Add("o"); // 位置だけの指定 (M+Left) は Once

            //位置
            var st = ls[0];
            ((st == "l" || st == "left" ? RbLocL
              : (st == "r" || st == "right" ? RbLocR
              : (st == "t" || st == "top" ? RbLocT
              : (st == "b" || st == "bottom" ? RbLocB
              : (st == "lt" || st == "lefttop" ? RbLocLT
              : (st == "lb" | st == "leftbottom" ? RbLocLB
              : (st == "rt" || st == "righttop" ? RbLocRT : RbLocRB)))))))).Checked = true;

            //マウスボタン
            st = ls[1];
            // A null result means ls[1] is not a button name, so the string is in position mode
            // (once or continuous) instead of button mode.
            RadioButton rb = st == "l" || st == "left" ? RbMouseLeft
                           : st == "m" || st == "middle" ? RbMouseMiddle
                           : st == "r" || st == "right" ? RbMouseRight
                           : st == "1" || st == "x1" ? RbMouseX1
                           : (st == "2" || st == "x2" ? RbMouseX2 : null);
            var lc = rb != null;
            if (lc) rb.Checked = true;
            CxMouseButton.Checked = lc;
            GrMouseButton.Enabled = lc;
            GrContLoc.Enabled = !lc;

            //遅延時間
            var ldc = (decimal)Stay.oSave.MouseTime;
            if (lc)
            {
                CxMouseDown.Checked = ls.Count > 2 && (ls[2] == "d" || ls[2] == "down");
            }
            else
            {
                ((ls[1] == "o" || ls[1] == "one" || ls[1] == "once"
                    ? RbContLocOnce : RbContLocCont)).Checked = true;

                var llChangeDelay = ls.Count > 2;
                CxChangeDelay.Checked = llChangeDelay;
                if (llChangeDelay)
                    Decimal.TryParse(ls[2], NumberStyles.Number, null, out ldc);
            }
            NudDelay.Value = ldc;
            NudDelay.Enabled = LaDelayUnit.Enabled = CxChangeDelay.Checked;
            // IgnoreEvent is cleared before UpdateStatus so the status reflects the text that was
            // just set, and later user edits are handled.
            IgnoreEvent = false;

            UpdateStatus();

            // Blocks until BtOkClick or BtCancelClick closes the form. The shortening below runs
            // whatever the result, e.g. "M+Left,Right,Down" becomes "M+L,R,D".
            var ldr = base.ShowDialog();

            //短縮形で返す
            if (Stgs.Shorten)
                Smouse = Smouse.Replace("Left", "L")
                               .Replace("Right", "R")
                               .Replace("Top", "T")
                               .Replace("Bottom", "B")
                               .Replace("Middle", "M")
                               .Replace("X1", "1").Replace("X2", "2")
                               .Replace("Up", "U")
                               .Replace("Down", "D")
                               .Replace("Once", "O")
                               .Replace("Continuously", "C");

            return ldr;
        }
        /// <summary>
        /// Program.ReadArgKeyMouse accepts key strings as well, so a parse that succeeds without
        /// yielding a CMouse is turned into an error. The method returns true only for a valid
        /// mouse string.
        /// </summary>
        private bool ReadArgMouse(string sms, out CMouse cms, out string err)
        {
            bool lcReadOk = Program.ReadArgKeyMouse(sms, out var cc, out err);
            cms = lcReadOk ? cc as CMouse : null;
            if (lcReadOk && cms == null)
                err = "マウス指定は M+ で始まります。";

            return lcReadOk && cms != null;
        }

        //イベントを受けるラジオボタン
        private void Changed(object sender, EventArgs e)
        {
            // Changing a radio selection fires CheckedChanged twice, and only the newly checked
            // button passes this test. Changes made by code are skipped while IgnoreEvent is set.
            if (IgnoreEvent || sender is RadioButton { Checked: false }) return;

            if (sender == TcMouse)
            {
                TbMouse.ReadOnly = TcMouse.SelectedTab == TpSimple;
            }
            else if (sender == CxMouseButton)
            {
                //ボタン操作の可否により、モード変更
                var lc = CxMouseButton.Checked;
                GrMouseButton.Enabled = lc;
                GrContLoc.Enabled = !lc;
                // Switching to position mode with neither mode button checked quietly selects
                // Once, so UpdateTbMouse has a mode tag to emit.
                if (!lc && !RbContLocOnce.Checked && !RbContLocCont.Checked)
                {
                    IgnoreEvent = true;
                    RbContLocOnce.Checked = true;
                    IgnoreEvent = false;
                }
            }
            else if (sender != RbContLocOnce && sender != RbContLocCont)
            {
                if (sender == CxChangeDelay)
                {
                    //遅延時間の可否により、モード変更
                    NudDelay.Enabled = LaDelayUnit.Enabled = CxChangeDelay.Checked;
                }
                else if (sender == TbMouse)
                {
                    //最後にTbMouseの変更で、ステータス検証
                    UpdateStatus(); return;
                }
            }
            // Radio buttons, mode switches and NudDelay all rebuild the text from the controls.
            // Edits typed into TbMouse return earlier, so the typed text is validated without
            // being overwritten.
            UpdateTbMouse();
        }

        //ステータス以外の部品の変更イベントに到達して、テキストを更新
        private void UpdateTbMouse()
        {
            // Joins the Tag strings of the checked controls. For example, Top with button Middle
            // and Down gives "M+Top,Middle,Down", and Top with Continuously and a 500 delay gives
            // "M+Top,Continuously,500".
            List<string> ls = new();
            // If no position is checked, Left is used, so the string always has a position token.
            string lrb = (string)(GetCheckedRbInGr(GrPosition) ?? RbLocL).Tag;
            ls.Add(lrb);

            if (CxMouseButton.Checked)
            {
                string l = (string)(GetCheckedRbInGr(GrMouseButton) ?? RbMouseLeft).Tag;
                ls.Add(l);
                if (CxMouseDown.Checked) ls.Add("Down");
            }
            else
            {
                string l = (string)(GetCheckedRbInGr(GrContLoc) ?? RbContLocOnce).Tag;
                ls.Add(l);
                if (CxChangeDelay.Checked)
                    ls.Add(NudDelay.Value.ToString("0"));
            }

            //最初に設定されている場合はイベントないので、テキストイベントに飛ばす
            IgnoreEvent = true;
            // The guard stops this TextChanged from re-entering Changed, so UpdateStatus is called
            // directly instead.
            TbMouse.Text = "M+" + string.Join(",", ls);
            IgnoreEvent = false;
            UpdateStatus();
        }

        //引数Stringから、テキストボックス指定が OK か判定して、ステータスに反映する
        private void UpdateStatus()
        {
            // LaStatus.Tag carries the validity flag that BtOkClick checks. The label shows the
            // parse error, or "OK" when there is none.
            Smouse = TbMouse.Text;
            var lcOk = ReadArgMouse(Smouse, out Cmouse, out var err);
            LaStatus.Tag = lcOk;
            LaStatus.Text = err ?? (lcOk ? csOk : null);
        }

        //グループ内チェック
        private RadioButton GetCheckedRbInGr(GroupBox gr)
        {
            // Returns the first checked radio button directly inside the group, or null if none is
            // checked.
            foreach (Control lo in gr.Controls)
                if (lo is RadioButton lrb && lrb.Checked) return lrb;

            return null;
        }

        //OK/Cancel 処理
        private void BtOkClick(object sender, EventArgs e)
        {
            // Revalidates so the result matches the current text even if no change event ran.
            UpdateStatus();

            //パターンを switch パターンにすると、指定が2つです、などに対応し難い
            if (LaStatus.Tag is bool lc and true)
            {
                DialogResult = DialogResult.OK;
                Close();
            }
            else
                MsgBoxA.MBox(this, $"指定に誤りがあります。［OK］できません。\r\n\r\n{LaStatus.Text}");
        }
        /// <summary>
        /// Leaves Smouse as it was after the last UpdateStatus.
        /// </summary>
        private void BtCancelClick(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        #region ContextMenuStrip
        /// <summary>
        /// Does nothing; the shortening check state is set in the constructor and in
        /// CmsItemClicked.
        /// </summary>
        private void CmsOpening(object sender, CancelEventArgs e) { }
        private void CmsItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            // Flips the setting and keeps the menu check mark in step with Stgs.Shorten.
            if (e.ClickedItem == TsmiShorten)
                TsmiShorten.Checked = Stgs.Shorten = !Stgs.Shorten;
        }
        #endregion ContextMenuStrip

        //このフォームは FmHotKeyMouse 用を利用するので、キーイベントはそちらに丸投げ
        private void FmMouseKeyDown(object sender, KeyEventArgs e)
            => FmHotKeyMouse.This.FmHotKeyMouseKeyDown(sender, e);

        /// <summary>
        /// KeyPreview is on, so keys reach these handlers before the focused control and are passed
        /// to FmHotKeyMouse.This.
        /// </summary>
        private void FmMouseKeyUp(object sender, KeyEventArgs e)
            => FmHotKeyMouse.This.FmHotKeyMouseKeyUp(sender, e);
    }
}
