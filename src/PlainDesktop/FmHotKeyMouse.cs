/*
 * Implements the hotkey and mouse settings window as an editable list view in which each row
 * stands for one command, a CHotKey, a CMouse or a plain CCommand, kept in the row's Tag, with
 * columns for key/mouse text, command line, parameter, name, code, save mark and dates. Rows are
 * added from the CmEntry combo, edited through the Key and Mouse dialogs, the parameter box and
 * the + and save check boxes, and sorted by LvHkMsItemComparer when a header is clicked. OK
 * rebuilds commands from the rows, validates them, replaces the shared loHotKey and loMouse lists
 * in list order, then goes through Cancel, which registers hotkeys and the mouse hook again and
 * closes. A user close stores bounds, column layout, selection and sort in Stgs and hides the
 * form. IgnoreEvent keeps the edit handlers from writing back while the code itself fills the
 * controls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Library;

namespace PlainDesktop {
#region FmHotKeyMouse Window
internal partial class FmHotKeyMouse:Form {
#region LvHkMsItemComparer
/// <summary>
/// Sorts list rows by one column; a Column of -1 or an Order of None means no sort, and Compare
/// then reports every pair as equal.
/// </summary>
internal class LvHkMsItemComparer : IComparer {
  internal SortOrder Order;
  internal int       Column = -1;

  /// <summary>
  /// The constructor writes itself into the caller's ref so the readonly LvHkMsSorter field can be
  /// set from FmHotKeyMouse's constructor; for a real sort it adds the arrow to that header through
  /// the static This, which must already be set.
  /// </summary>
  internal LvHkMsItemComparer(ref LvHkMsItemComparer sorter,
      int col, SortOrder odr)
  {
    Column = col;
    Order  = odr;
    sorter = this;

    if (col != -1 && odr != SortOrder.None) FmHotKeyMouse.This.SetLvHkMsColHeader(true);
  }

  /// <summary>
  /// 比較。
  /// </summary>
  public int Compare(object a, object b)
  {
    if (Column == -1 || Order == SortOrder.None) return 0;

    ListViewItem la = (ListViewItem)a;
    ListViewItem lb = (ListViewItem)b;
    int result;

    bool entry;
    // The entry and modify columns compare the dates held in the commands, not the displayed text;
    // in the modify column a row never modified (Modify is MinValue) sorts by its entry date.
    if ((entry = Column == FmHotKeyMouse.This.ChEntry.Index) || Column == FmHotKeyMouse.This.ChModify.Index) {
      CCommand ca = (CCommand)la.Tag;
      CCommand cb = (CCommand)lb.Tag;
      DateTime da = entry || ca.Modify == DateTime.MinValue ?
          ca.Entry : ca.Modify;
      DateTime db = entry || cb.Modify == DateTime.MinValue ?
          cb.Entry : cb.Modify;
      result = DateTime.Compare(da, db);
    }
    else if (Column == FmHotKeyMouse.This.ChKeyMouse.Index) {
      //「m?」をマウスとして順位高で、
      //「m?」の後に「k?」。
      string sa = la.SubItems[FmHotKeyMouse.This.ChKeyMouse.Index].Text;
      string sb = lb.SubItems[FmHotKeyMouse.This.ChKeyMouse.Index].Text;
      // Every key row gets a "K" prefix, so in ascending order all key rows come before mouse rows
      // starting with M, and keys still compare among themselves by their own text.
      if (!sa.StartsWith("M", StringComparison.CurrentCultureIgnoreCase)) sa = "K" + sa;
      if (!sb.StartsWith("M", StringComparison.CurrentCultureIgnoreCase)) sb = "K" + sb;
      result = String.Compare(sa, sb, true);
    }
    else if (Column == FmHotKeyMouse.This.ChCmdLine.Index) {
      //先頭の「+-」符号を末尾の方へ移動させて比較する。
      string sa = la.SubItems[FmHotKeyMouse.This.ChCmdLine.Index].Text;
      string sb = lb.SubItems[FmHotKeyMouse.This.ChCmdLine.Index].Text;
      // Moving the first character to the end sets the sign aside, e.g. "+Icon" compares as
      // "Icon+", so the "-" and "+" forms of a command sort next to each other.
      if (!String.IsNullOrEmpty(sa)) sa = sa.Substring(1) + sa[0];
      if (!String.IsNullOrEmpty(sb)) sb = sb.Substring(1) + sb[0];
      result = String.Compare(sa, sb, true);
    }
    else
      result = String.Compare(la.SubItems[Column].Text, lb.SubItems[Column].Text, true);

    if (Order == SortOrder.Descending) result *= -1;
    return result;
  }
}
#endregion

//pri
private void FmHotKeyMouseLoad(object sender, EventArgs e)
{
  // The help box fills the space above the Key button.
  RtHelp.Height = BtKey.Top - 10;

  SetCmEntryItem();
  SetTsmiEntry();
  SetTsmiUL();

  TextBoxBaseEx.SetPadding(RtHelp, TbbPadding, ref RtHelpPadding);

  SetShowCmdHelp(Stgs.ShowCmdHelp);

  //RtHelp用のPadding調整を先にやらないと、フォームサイズの記録を戻せないため、
  //位置・サイズの初期化はsetCmEntryItemより後にやる。
  if (Stgs.Bounds.Width > 0) {
    // A zero saved width means no size was ever stored, and the default from the constructor's
    // ResetSize stays.
    Bounds              = Stgs.Bounds;
    PnUpper.Height = Stgs.PnUpperHeight;
  }

  //列表示順をこの中で設定。
  int[] ws  = Stgs.LvHkMsColWidth;
  int[] ods = Stgs.LvHkMsColOrder;
  var cols = LvHkMs.Columns;
  int count = cols.Count;
  // Saved widths and display orders are applied only when the width count matches the column
  // count; both arrays are written together at closing.
  if (ws != null && ws.Length == count)
    for (int i = 0; i < count; i++) {
      var ch = cols[i];
      ch.Width        = ws[i];
      ch.DisplayIndex = ods[i];
    }
}

private void FmHotKeyMouseFormClosing(object sender, FormClosingEventArgs e)
{
  // A minimized window stores RestoreBounds so the next opening does not take the minimized
  // rectangle.
  Stgs.Bounds  = WindowState == FormWindowState.Minimized ?
                 RestoreBounds : Bounds;
  Stgs.PnUpperHeight = PnUpper.Height;

  // 列幅設定。
  ref int[] ws  = ref Stgs.LvHkMsColWidth;
  ref int[] ods = ref Stgs.LvHkMsColOrder;
  var cols = LvHkMs.Columns;
  int count = cols.Count;
  // The ref locals make these new arrays replace the ones held in Stgs.
  ws   = new int[count];
  ods  = new int[count];
  for (int i = 0; i < count; i++) {
    var ch = cols[i];
    ws[i]  = ch.Width;
    ods[i] = ch.DisplayIndex;
  }

  // The selection is remembered by its entry date, which SetLvHkMsItems uses to select the same
  // row on the next opening.
  int index = LvHkMsSelectedIndex();
  Stgs.LvHkMsSelected = index == -1 ?
      DateTime.MinValue : ((CCommand)LvHkMs.Items[index].Tag).Entry;

  //列ソート設定。
  Stgs.SortColumn = LvHkMsSorter.Column;
  Stgs.SortOrder  = LvHkMsSorter.Order;

  // Only a user close with stay set is turned into a hide: the HotkeyMouse busy flag is cleared,
  // the desktop panel's hotkey list is reset and its tip refreshed, and the close is cancelled;
  // other reasons let the form close.
  if (e.CloseReason == CloseReason.UserClosing && stay != null) {
    // ユーザーが閉じた時は、破棄せずに隠す。
    Hide();

    Program.cmdBusy[(int)ECmd.HotkeyMouse] = false;
    if (Stay.DtPanel != null) {
      Stay.hotKeyList = null;
      Stay.DtPanel.SetTipKeyCmd();
    }

    e.Cancel = true;
    return;
  }
}

/// <summary>
/// 項目選択変更。
/// </summary>
private void LvHkMsSelectedIndexChanged(object sender, EventArgs e)
{
  int  index    = LvHkMsSelectedIndex();
  bool selected = index != -1;
  BtRemove.Enabled = selected;
  // With no row selected the edit controls are disabled and their check boxes cleared, leaving
  // only OK, Cancel and the label usable.
  if (!selected) {
    //未選択ならOK・キャンセル・表示ラベル以外を無効にする。
    foreach (Control c in PnLower.Controls) {
      if (c == BtOk || c == BtCancel || c == LaDisable) continue;
      c.Enabled = false;
      if (c is CheckBox cx) cx.Checked = false;
    }
    RtHelp.Clear();
    return;
  }

  bool saveIe = IgnoreEvent;
  // IgnoreEvent stops the TbParam and check box handlers from writing these values back into the
  // row while they are filled.
  IgnoreEvent = true;
  string cmdl = LvHkMsSub(index, ChCmdLine).Text;
  // A leading "+" sets CxPlus; the sign is stripped only when text follows it.
  bool   plus = !String.IsNullOrEmpty(cmdl) && cmdl[0] == '+';
  if (cmdl != null && cmdl.Length > 1 && (cmdl[0] == '-' || cmdl[0] == '+'))
    cmdl = cmdl.Substring(1);
  string rtf      = null;
  bool   hasParam = false;
  if (!String.IsNullOrEmpty(cmdl)) {
    // The help entry is found by a case-insensitive suffix match, so "Icon" finds the first help
    // title ending in "Icon", such as "-Icon" or "-/+Icon".
    int i = LsCmdHelp.FindIndex(t =>
        t.cmdl.EndsWith(cmdl, StringComparison.CurrentCultureIgnoreCase));
    if (i != -1) {
      var help = LsCmdHelp[i];
      rtf      = help.rtf;
      hasParam = help.r;
    }
  }
  if (rtf == null) RtHelp.Clear(); else RtHelp.Rtf = rtf;
  CxPlus.Checked = plus;
  CCommand cmd = (CCommand)LvHkMs.Items[index].Tag;
  // When Plus reports a fixed sign the + check box is disabled.
  cmd.Plus(out bool fixedSign);
  CxPlus.Enabled  = !fixedSign;
  CxSave.Checked  = LvHkMsSub(index, ChSave).Text == csSave;
  CxSave.Enabled  = true;
  TbParam.Text    = LvHkMsSub(index, ChParam).Text;
  // With a help entry the parameter box follows that entry's parameter flag; without one it
  // follows cmd.NoParam.
  TbParam.Enabled = rtf != null ? hasParam : !cmd.NoParam();
  LaParam.Enabled = TbParam.Enabled;
  // Buttons and the help box, disabled by the unselected branch, are enabled again.
  foreach (Control c in PnLower.Controls)
    if (c == RtHelp || c is Button) c.Enabled = true;
  IgnoreEvent = saveIe;
}

/// <summary>
/// 「キー」ボタンクリック。
/// </summary>
private void BtKeyClick(object sender, EventArgs e)
{
  int index = LvHkMsSelectedIndex();
  if (index == -1) return;

  ListViewItem      lvi = LvHkMs.Items[index];
  ListViewItem.ListViewSubItem lvsi = lvi.SubItems[ChKeyMouse.Index];
  // If no FmKeyCode exists yet one is created; the instance in FmKeyCode.This is then used.
  if (FmKeyCode.This == null) new FmKeyCode();
  FmKeyCode fm = FmKeyCode.This;
  fm.Text = "ホットキー：" + DialogTitle(index);
  fm.LaKeyGeneral.Text = null;
  string s = lvsi.Text;
  CCommand c;
  // The dialog is prefilled only when the current text reads as a hotkey; mouse text or unreadable
  // text gives an empty field.
  if (!Program.ReadArgKeyMouse(s, out c, out _) || !(c is CHotKey)) s = null;
  fm.LaKeyCode.Text = s;

  if (fm.ShowDialog(false) != DialogResult.OK) return;

  string nar = fm.LaKeyCode.Text;
  CHotKey chkey;
  // The parser's message is added to the error box only in develop mode.
  if (!Program.ReadArgKeyMouse(nar, out c, out string msg) || (chkey = c as CHotKey) == null) {
    MsgBoxA.MBox(this, "ホットキーの指定が不正です。"
        + (msg != null && Program.develop ? "\r\n" + msg : null));
    return;
  }
  // The old Tag's CopyTo receives the new CHotKey, which then becomes the Tag; BtMouseClick swaps
  // in a CMouse the same way, so a row can change between key and mouse.
  lvsi.Text = nar;
  ((CCommand)lvi.Tag).CopyTo(chkey);
  lvi.Tag = chkey;
}

/// <summary>
/// 「マウス」ボタンクリック。
/// </summary>
private void BtMouseClick(object sender, EventArgs e)
{
  int index = LvHkMsSelectedIndex();
  if (index == -1) return;

  if (FmMouse.This == null) new FmMouse();
  FmMouse fm = FmMouse.This;
  fm.Text = "マウス：" + DialogTitle(index);
  string s = LvHkMsSub(index, ChKeyMouse).Text;
  if (fm.ShowDialog(s) != System.Windows.Forms.DialogResult.OK) return;
  string sm = fm.Smouse;
  // ULKeyMouse null keeps the mouse text, true upper-cases it, false lower-cases it.
  if (Stgs.ULKeyMouse != null)
    sm = (bool)Stgs.ULKeyMouse ? sm.ToUpper() : sm.ToLower();
  LvHkMsSub(index, ChKeyMouse).Text = sm;

  ListViewItem lvi = LvHkMs.Items[index];
  CCommand c = (CCommand)lvi.Tag;
  CMouse ms = fm.Cmouse;
  c.CopyTo(ms);
  lvi.Tag = ms;
}

/// <summary>
/// パラメータ欄内容変更。
/// </summary>
private void TbParamTextChanged(object sender, EventArgs e)
{
  if (IgnoreEvent) return;

  int  index = LvHkMsSelectedIndex();
  if (index == -1) return;

  // Only the displayed parameter changes here; BtOkClick reads the command again from this text.
  LvHkMs.Items[index].SubItems[ChParam.Index].Text = TbParam.Text;
}

/// <summary>
/// 「OK」ボタンクリック。
/// </summary>
private void BtOkClick(object sender, EventArgs e)
{
  var items = LvHkMs.Items;
  int count = items.Count;
  var cmds = new CCommand[count];
  string er = null;
  ListViewItem lviEr = null;
  DateTime dtNow = DateTime.Now;
  // Error colours from an earlier failed OK are cleared first.
  foreach (ListViewItem l in items) l.BackColor = LvHkMs.BackColor;
  for (int i = 0; i < count && er == null; i++) {
    ListViewItem lvi = items[i];
    CCommand org = (CCommand)lvi.Tag;
    // Clones are edited so the stored commands stay untouched until OK succeeds; a plain CCommand
    // row added from CmEntry becomes a CHotKey with Key set to Keys.KeyCode, meaning no key.
    CCommand c = org is CHotKey oh ? oh.Clone() : org is CMouse om ? om.Clone() : null;
    //キー／マウス未設定はキー無し（Keys.KeyCode）のホットキーとし、オフでだけ残せる。
    if (c == null) org.CopyTo(c = new CHotKey() { Key = Keys.KeyCode });
    // A row without a key or mouse is accepted only when it is unchecked.
    if (lvi.Checked && c is CHotKey nk && nk.Key == Keys.KeyCode) {
      er = "キー、またはマウスが設定されていません。";
      lviEr = lvi;
      break;
    }
    c.On   = lvi.Checked;
    c.Save = LvHkMsSub(i, ChSave).Text == csSave;
    // The command is read again only when its sign or parameter text differs from the stored one.
    string cmdl = LvHkMsSub(i, ChCmdLine).Text;
    string para = LvHkMsSub(i, ChParam).Text;
    if (!String.IsNullOrEmpty(cmdl) &&
        (String.Compare(cmdl, CmdString(org), true) != 0 ||
         String.Compare(para ?? "", org.ParaString(null) ?? "", true) != 0)) {
      Program.ErMsg = null;
      // The command and parameter are split on spaces into tokens, e.g. "-Icon" and "abc" give
      // ["-Icon","abc"]; a result of Error, Stay or None is rejected.
      ECmd ecmd = Program.ReadCommand((cmdl + " " + para).Split(new char[] { ' ' },
          StringSplitOptions.RemoveEmptyEntries), 0, c is CHotKey, out object op);
      if (ecmd == ECmd.Error || ecmd == ECmd.Stay || ecmd == ECmd.None) {
        er = Program.ErMsg ?? LvHkMsSub(i, ChKeyMouse).Text + " の実行内容が正しくありません。値: " + cmdl + " " + para;
        Program.ErMsg = null;
        lviEr = lvi;
        break;
      }
      c.Cmd   = ecmd;
      c.Param = op;
    }
    //保存済みの項目から変わっていれば更新日時。
    CCommand saved = (CCommand)loHotKey.Find(h => h.Entry == c.Entry) ?? loMouse.Find(m => m.Entry == c.Entry);
    // Modify is set to now only for a row whose stored counterpart, found by entry date, differs;
    // rows with no stored counterpart are left as they are.
    if (saved != null && !CCommand.Same(c, saved)) c.Modify = dtNow;
    cmds[i] = c;
  }

  //オンの項目の重複。
  for (int i = 0; i < count && er == null; i++) {
    CCommand a = cmds[i];
    if (!a.On) continue;
    for (int j = i + 1; j < count; j++) {
      CCommand b = cmds[j];
      if (!b.On) continue;
      if (a is CHotKey ha && b is CHotKey hb && CHotKey.SameKey(ha, hb))
        er = "ホットキーの指定でキーが重複しています。値: " + Program.HotkeyString(ha);
      else if (a is CMouse ma && b is CMouse mb && CMouse.Overlap(ma, mb))
        er = "マウス位置が重複しています。値: " + ma.Arg + " と " + mb.Arg;
      else continue;
      items[i].BackColor = Stgs.Error;
      lviEr = items[j];
      break;
    }
  }

  // On any error the rows are marked and selected, a message shown, and the form stays open with
  // the stored lists unchanged.
  if (er != null) {
    lviEr.BackColor = Stgs.Error;
    SelectAndVisibleLvi(lviEr);
    MsgBoxA.MBox(this, er);
    return;
  }

  //一覧の順に設定へ格納。
  loHotKey.Clear();
  loMouse.Clear();
  foreach (CCommand c in cmds) {
    if (c is CHotKey h) loHotKey.Add(h);
    else loMouse.Add((CMouse)c);
  }
  // Registering the stored set again and closing is what Cancel does.
  BtCancelClick(sender, e);
}

/// <summary>
/// 「ｷｬﾝｾﾙ」ボタンクリック。
/// </summary>
private void BtCancelClick(object sender, EventArgs e)
{
  // Each failed registration gives the index of the failing loHotKey entry; it is switched off,
  // its row selected, the message shown, and registration retried until it succeeds.
  if (!Stay.oSave.DisableHotKey) {
    while (true) {
      int index;
      if (stay.RegisterHotKey(false, out index)) break;
      var ch = loHotKey[index];
      ch.On = false;
      string er = Program.ErMsg;
      Program.ErMsg = null;
      DateTime entry = ch.Entry;
      ListViewItem lvi = null;
      foreach (ListViewItem l in LvHkMs.Items) {
        if (((CCommand)l.Tag).Entry == entry) {
          lvi = l;
          break;
        }
      }
      if (lvi != null) SelectAndVisibleLvi(lvi);
      MsgBoxA.MBox(er + "\r\n\r\nこのホットキーをオフにしました。");
    }
  }
  // Close then runs FmHotKeyMouseFormClosing, which hides the form on a user close.
  if (!Stay.oSave.DisableMouse) stay.SetMouseHook();
  Close();
}

/// <summary>
/// メニュー表示時に上下移動の可否を設定。
/// </summary>
private void CmsOpening(object sender, System.ComponentModel.CancelEventArgs e)
{
  int index = LvHkMsSelectedIndex();
  // Up is disabled on the first row and Down on the last; both are disabled with no selection.
  TsmiUp.Enabled   = index > 0;
  TsmiDown.Enabled = index >= 0 && index < LvHkMs.Items.Count - 1;
}

/// <summary>
/// コンテキストメニュークリック。
/// </summary>
private void CmsItemClicked(object sender, ToolStripItemClickedEventArgs e)
{
  var o = e.ClickedItem;
  int      index   = LvHkMsSelectedIndex();  // 未選択なら-1。

  if (o == TsmiUp || o == TsmiDown) {
    if (index == -1) return;
    // A manual move drops the sorter and header mark so the new order is not sorted back.
    LvHkMs.ListViewItemSorter = null;
    SetLvHkMsColHeader(false);

    int ti = index + (o == TsmiUp ? -1 : 1);
    var itm = LvHkMs.Items[index];
    bool saveLe = IgnoreEvent;
    IgnoreEvent = true;
    LvHkMs.Items.RemoveAt(index);
    LvHkMs.Items.Insert(ti, itm);
    IgnoreEvent = saveLe;
    itm.Selected = true;
    LvHkMs.EnsureVisible(itm.Index);
    TsmiUp.Enabled   = ti != 0;
    TsmiDown.Enabled = ti != LvHkMs.Items.Count - 1;
    LvHkMs.EndUpdate();
    // CmsClosing cancels the next close once, so the menu stays open for repeated moves.
    KeepOpenMenu = true;
    return;
  }
  if (o == TsmiResetWidth) {
    var cols = LvHkMs.Columns;
    for (int i = 0; i < cols.Count; i++)
      cols[i].Width = LvHkMsColWidth[i];
    return;
  }
  if (o == TsmiResetOrder) {
    var cols = LvHkMs.Columns;
    for (int i = 0; i < cols.Count; i++)
      cols[i].DisplayIndex = i;
    LvHkMs.Invalidate();
    return;
  }
  if (o == TsmiResetSize) {
    // Shift+click hides this menu and both case menus, sets key/mouse text to upper case and
    // leaves parameters unchanged.
    if (ModifierKeys == Keys.Shift) {
      TsmiResetSize.Visible   = false;
      TsmiULKeyMouse.Visible = false;
      TsmiULParameter.Visible = false;
      Stgs.ULKeyMouse = true;
      Stgs.ULParameter = null;
      return;
    }
    ResetSize();
    return;
  }
  if (o == TsmiShowCmdHelp) {
    SetShowCmdHelp(!Stgs.ShowCmdHelp);
    return;
  }
  if (o == TsmiErrorColor) {
    var cl = new Color?(Stgs.Error);
    if (Program.SelectColor(this, ref cl, "エラー色", false)
        && cl != null) Stgs.Error = (Color)cl;
    return;
  }
  // Parents of submenus do nothing themselves; their children go to TsmiULDropDownItemClicked.
  if (o == TsmiULKeyMouse || o == TsmiULParameter) return;
  if (o == TsmiHelp) {
    // The menu is closed before the manual opens.
    Cms.Close();
    ShowHelp();
    return;
  }
}

/// <summary>
/// 大小文字メニューの項目クリック。
/// </summary>
private void TsmiULDropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
{
  var tsmi = (ToolStripMenuItem)sender;
  // items[0..2] are None, Upper, Lower, matching null, true and false (SetTsmiUL).
  int i = tsmi.DropDownItems.IndexOf(e.ClickedItem);
  bool? ul = i == 0 ? null : i == 1;
  if (tsmi == TsmiULKeyMouse) Stgs.ULKeyMouse = ul;
  else Stgs.ULParameter = ul;
  // The new setting applies only to text filled later; rows already shown keep their case.
  SetTsmiUL();
}

/// <summary>
/// メニュー終了最中チェック。
/// </summary>
private void CmsClosing(object sender, ToolStripDropDownClosingEventArgs e)
{
  // One-shot flag: it holds the menu open once, then resets.
  e.Cancel = KeepOpenMenu;
  KeepOpenMenu = false;
}

/// <summary>
/// '+'チェックボックスチェック変更。
/// </summary>
private void CxPlusCheckedChanged(object sender, EventArgs e)
{
  if (IgnoreEvent) return;

  int index = LvHkMsSelectedIndex();
  if (index == -1) return;

  ListViewItem.ListViewSubItem si = LvHkMs.Items[index].SubItems[ChCmdLine.Index];
  string s = si.Text;
  // The first character is replaced by the sign, e.g. "-Icon" becomes "+Icon".
  si.Text = (CxPlus.Checked ? "+" : "-") + s.Substring(1);
}

/// <summary>
/// 保存チェックボックスチェック変更。
/// </summary>
private void CxSaveCheckedChanged(object sender, EventArgs e)
{
  if (IgnoreEvent) return;

  int index = LvHkMsSelectedIndex();
  if (index == -1) return;

  // The column holds csSave or nothing; BtOkClick and LvHkMsSelectedIndexChanged compare it with
  // csSave.
  LvHkMs.Items[index].SubItems[ChSave.Index].Text =
      (CxSave.Checked ? "✓" : null);
}

/// <summary>
/// 追加する項目選択変更。
/// </summary>
private void CmEntrySelectedIndexChanged(object sender, EventArgs e)
{
  if (IgnoreEvent) return;

  // New rows are appended, so any sort other than ascending entry order is dropped;
  // SetLvHkMsColHeader(false) also resets the sort column to -1.
  if (LvHkMsSorter.Column != ChEntry.Index ||
      LvHkMsSorter.Order  != SortOrder.Ascending) {
    //強制的に追加順に並び替え。
    LvHkMs.ListViewItemSorter = null;
    SetLvHkMsColHeader(false);
  }

  int index = CmEntry.SelectedIndex;
  if (index == -1) return;
  DateTime dt = DateTime.Now;
  // Entry is the current time, which later identifies the row and its stored command.
  CCommand c = new CCommand() { Entry = dt, On = true, Save = true };
  string key  = null;
  string para = null;
  // Assigning ecmd writes c.Cmd through this ref.
  ref ECmd ecmd = ref c.Cmd;
  // name/code/cmdline
  switch (Stgs.AddType) {
  case EAddType.Name:
  case EAddType.Cmd:
    // In Name mode index + 3 maps the combo position back to the command, since SetCmEntryItem
    // lists only values above 2; in Cmd mode the item is the ECmd value itself.
    ecmd = Stgs.AddType == EAddType.Name ?
        (ECmd)(index + 3) : (ECmd)CmEntry.SelectedItem;
    key  = Stay.CmdLine[(int)ecmd];
    //-で追加したお手軽登録では値を削る。
    if (key[0] == '-') {
      // E.g. "-/+Icon abc" becomes "-Icon abc", then key "-Icon" and parameter "abc" with the
      // ULParameter case applied.
      if (key.StartsWith("-/+")) key = "-" + key.Substring(3);
      int i = key.IndexOf(' ');
      if (i != -1) {
        para = key.Substring(i + 1);
        if (Stgs.ULParameter != null) {
          bool u = (bool)Stgs.ULParameter;
          para = u ? para.ToUpper() : para.ToLower();
        }
        key = key.Substring(0, i);
      }
    } else
      key = null;
    break;
  case EAddType.CmdLine:
    key = CmEntry.SelectedItem.ToString();
    if (key.StartsWith("-/+")) key = "-" + key.Substring(3);
    // In CmdLine mode the combo item is a help title, turned into a command by GetCmdFromCmdLine.
    ecmd = GetCmdFromCmdLine(key);
    break;
  }
  // Subitems follow the designer's column order: key/mouse, command, parameter, name, code, save,
  // modify ("-" for never) and entry date.
  var lvi = new ListViewItem(new string[] {
    null,     //キー／マウス。あとで設定する。
    key, 
    para,
    Stay.CmdName[(int)ecmd],
    ecmd.ToString(),
    "✓",
    "-",
    Util.sDateTimeSimple(dt, dt, false, false, false, true)
  });
  lvi.Checked = true;
  lvi.Tag     = c;
  LvHkMs.Items.Add(lvi);

  SelectAndVisibleLvi(lvi);
}

/// <summary>
/// フォーム内容のサイズ変更。
/// </summary>
private void FmHotKeyMouseClientSizeChanged(object sender, EventArgs e)
{
  // Layout is adjusted only for a visible window in the normal state.
  if (!Visible || WindowState != FormWindowState.Normal) return;

  if (Stgs.ShowCmdHelp) {
    // With help shown the splitter moves up by any overflow, e.g. panels 125 + 9 + 263 in a 380
    // client give 17, so the upper panel shrinks by 17.
    int over = PnUpper.Height + SpHotKey.Height + PnLower.Height
        - ClientSize.Height;
    if (over > 0) SpHotKey.SplitPosition -= over;
  } else
    SpHotKey.SplitPosition = ClientSize.Height - SpHotKey.Height
        - PnLower.MinimumSize.Height;
}

/// <summary>
/// 「追加で選ぶ内容」の項目クリック。
/// </summary>
private void TsmiEntryDropDownItemClicked(object sender,
    ToolStripItemClickedEventArgs e)
{
  ToolStripMenuItem d = e.ClickedItem as ToolStripMenuItem;
  if (d == null) return;

  EAddType eat =
      d == TsmiAddName ? EAddType.Name : d == TsmiAddCmdLine ? EAddType.CmdLine :
      d == TsmiAddCmd ? EAddType.Cmd : (EAddType)(-1);
  // Any other clicked item throws.
  if (eat == (EAddType)(-1)) throw new Exception("TsmiEntryDropDownItemClicked():");

  // エントリを作り直して更新。
  Stgs.AddType = eat;
  // The combo and check marks are rebuilt for the new add type.
  SetCmEntryItem();
  SetTsmiEntry();
}

/// <summary>
/// 項目削除。
/// </summary>
private void BtRemoveClick(object sender, EventArgs e)
{
  // Shift with more than one row removes in bulk: with no unchecked rows only all rows or cancel
  // is offered, otherwise OK removes all, Yes removes unchecked rows, and Cancel does nothing.
  if (ModifierKeys == Keys.Shift && LvHkMs.Items.Count > 1) {
    int cntAll = 0;
    foreach (ListViewItem lvi in LvHkMs.Items)
      if (!lvi.Checked) cntAll++;
    string msg = "全 " + LvHkMs.Items.Count + " 項目を削除します";
    msg += (cntAll == 0 ? "。" : "か？\r\nオフの " + cntAll + " 項目を削除しましか？");
    var mbd = new MsgBoxA.MBData() {Owner = this, Msg = msg,
        Btns  = cntAll == 0 ?
                MsgBoxA.MBBtns.Ok | MsgBoxA.MBBtns.Cancel :
                MsgBoxA.MBBtns.Ok | MsgBoxA.MBBtns.Yes | MsgBoxA.MBBtns.Cancel,
        BtnsS = cntAll == 0 ? null :
                new string[] { "全項目", "全オフ項目", "キャンセル" } 
    };
    switch (MsgBoxA.MBox(mbd)) {
    case DialogResult.OK:
      LvHkMs.Items.Clear();
      break;
    case DialogResult.Yes:
      foreach (ListViewItem lvi in LvHkMs.Items)
          if (!lvi.Checked) lvi.Remove();
      break;
    default:
      return;
    }

    // The selection may be gone, so the controls are refreshed as for no selection.
    LvHkMsSelectedIndexChanged(LvHkMs, null);
    return;
  }

  int index = LvHkMsSelectedIndex();
  if (index == -1) return;

  // Removal changes only the list; the stored settings change at OK.
  LvHkMs.Items.RemoveAt(index);
}

/// <summary>
/// 列ヘッダークリックにてソート。
/// </summary>
private void LvHkMsColumnClick(object sender, ColumnClickEventArgs e)
{
  //並び順記号更新。
  int oldCol = LvHkMsSorter.Column;
  // The old header's arrow is removed; this also sets Column to -1, which is why oldCol was read
  // first.
  SetLvHkMsColHeader(false);

  int col   = e.Column;
  ref SortOrder odr = ref LvHkMsSorter.Order;
  // Clicking the sorted column switches between ascending and descending, with None going to
  // ascending; a new column starts ascending.
  if (col == oldCol)
    odr = odr == SortOrder.None ? SortOrder.Ascending :
          odr == SortOrder.Ascending ? SortOrder.Descending :
              SortOrder.Ascending;
  else
    odr = SortOrder.Ascending;
  LvHkMsSorter.Column = col;
  LvHkMs.ListViewItemSorter = LvHkMsSorter;
  LvHkMs.Sort();
  SetLvHkMsColHeader(true);
  // After sorting the view scrolls back to the first row.
  if (LvHkMs.Items.Count > 1) LvHkMs.EnsureVisible(0);
}

// KeyDown/KeyUp
// F1以外も、この2つのイベントハンドラでKeyPreview=trueにしないと動かない。
internal void FmHotKeyMouseKeyUp(object sender, KeyEventArgs e)
{
  // F1 key-up is marked handled as well as key-down.
  if (e.KeyCode == Keys.F1) e.Handled = true;
}

internal void FmHotKeyMouseKeyDown(object sender, KeyEventArgs e)
{
  // Modifier bits are masked, so Shift+F1 or Ctrl+F1 also opens the manual.
  if ((e.KeyCode & Keys.KeyCode) == Keys.F1) {
    ShowHelp();
    e.Handled = true;
  }
}
}
#endregion
}
