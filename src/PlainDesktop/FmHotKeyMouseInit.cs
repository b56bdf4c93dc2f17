/*
 * Holds the settings window's state and setup: references to the shared hotkey and mouse lists in
 * Stay.oSave, the stored CFmHotKeyMouse settings, the sorter, default column widths, and the
 * command help parsed from an RTF resource. The constructor builds the form and keeps it in This.
 * Show unregisters hotkeys and the mouse hook before filling the list, and BtCancelClick registers
 * them again. Helpers turn commands into command-line text and back, fill the list and combo, and
 * keep menu check marks and header sort arrows in step with Stgs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Library;

namespace PlainDesktop {
#region 画面クラス
partial class FmHotKeyMouse:Form {
#region 内輪向け
/// <summary>
/// Mark shown in the save column; code compares the column text with it to read the save flag.
/// </summary>
private const string csSave = "✓";

//pri
private Stay stay;

//pri
private List<CHotKey> loHotKey;
//pri
private List<CMouse> loMouse;

//pri
private CFmHotKeyMouse Stgs;

//pri
private readonly LvHkMsItemComparer LvHkMsSorter;

//pri
private readonly int[] LvHkMsColWidth;

//pri
private readonly TooltipA TipA;
#endregion
//pub
/// <summary>
/// コマンドの説明（コマンド、RTF、パラメータ有無）のリスト。
/// </summary>
internal static List<(string cmdl, string rtf, bool r)> LsCmdHelp;

/// <summary>
/// The form instance, used by the comparer to reach columns and headers.
/// </summary>
internal static FmHotKeyMouse This;

//pri
private Padding RtHelpPadding;

//pri
private bool IgnoreEvent = false;

//pri
private bool KeepOpenMenu;

//pub　ソースの変更・確認で開く時がある
internal FmHotKeyMouse()
{
  InitializeComponent();

  This = this;
  Program.loDispose.Add(this);

  Program.loMenuAddAndSet(Cms);

  Icon       = Program.IconApp;
  stay      = Stay.stay;
  loHotKey  = Stay.oSave.loHotKey;
  loMouse   = Stay.oSave.loMouse;
  TipA      = Program.TipA;

  // Creating the settings object inside Program.oSave when missing keeps later changes in the
  // saved settings.
  ref CFmHotKeyMouse stgs = ref Program.oSave.FmHotKeyMouse;
  if (stgs == null) stgs = new CFmHotKeyMouse();
  Stgs = stgs;
  // A zero saved width means first use, so the list starts sorted by entry column.
  if (Stgs.Bounds.Width == 0) Stgs.SortColumn = ChEntry.Index;
  int ordCnt                  = LvHkMs.Columns.Count;
  LvHkMsColWidth              = new int[ordCnt];

  // Outside develop mode the code column gets width 0, and it is taken into LvHkMsColWidth so a
  // width reset keeps it hidden.
  if (!Program.develop)
    LvHkMs.Columns[ChCmdCode.Index].Width = 0;
  for (int i = 0; i < ordCnt; i++) 
    LvHkMsColWidth[i]           = LvHkMs.Columns[i].Width;

  // The sorter sets LvHkMsSorter through the ref.
  LvHkMs.ListViewItemSorter = new LvHkMsItemComparer(ref LvHkMsSorter,
      Stgs.SortColumn, Stgs.SortOrder);

  // LsCmdHelp must be filled before Load fills the combo and before rows look up help.
  ReadCmdHelp(); // LvHkMs.LsCmdHelp

  bool dv = Program.develop;
  TsmiResetSize.Visible    = dv;
  TsmiULKeyMouse.Visible   = dv;
  TsmiULParameter.Visible  = dv;

  // Default size; Load replaces it with the saved bounds when there are any.
  ResetSize();

  if (dv) TipA.SetTooltip(BtRemove, "Shift+ で全項目削除\r\nこの TipA は開発環境だけ");
}

//pri
internal void Show()
{
  // Hotkeys and the mouse hook are off while the window is open, so they cannot fire during
  // editing.
  stay.UnregisterHotKey();
  stay.DisposeMouseHook();
  // On first Show the list is filled after base.Show, once the handle exists and Load has run;
  // later openings fill it before showing.
  bool created = IsHandleCreated;
  if (created) SetLvHkMsItems();
  base.Show();
  if (!created) SetLvHkMsItems();

  if (Stay.DtPanel != null) {
    Stay.hotKeyList = null;
    Stay.DtPanel.SetTipKeyCmd();
  }
}

//pri
private void ReadCmdHelp()
{
  // The resource is loaded into RtHelp and its plain text walked line by line; a line whose first
  // character is bold starts an entry, which runs to the next empty line.
  RtHelp.Rtf = Properties.Resources.CmdHelp;
  string d    = RtHelp.Text;
  int    len  = d.Length;
  int    s    = 0;
  LsCmdHelp = new List<(string cmdl, string rtf, bool r)>();
  var rtBack = new RichTextBox();  // 書き出した RTF の読み戻し用
  while (true) {
    int index = d.IndexOf('\n',s);
    s = index + 1;
    if (index == -1 || s >= len) break;
    //行頭が太字（項目）なら読み取る。
    RtHelp.Select(s,1);

    if (RtHelp.SelectionFont.Bold) {
      int start = s;
      string cmdl = null;
      bool r = false;
      do {
        index = d.IndexOf('\n',s);
        s = index + 1;
        if (index == -1 || s >= len) break;
        if (cmdl == null) {
          //項目名。
          cmdl             = d.Substring(start, index - start);
          // A space in the title sets r, the parameter flag; a title starting with "-" keeps the
          // word before the space and becomes "-/+Name" when it contains "または", e.g. "-Icon x"
          // gives "-Icon"; other titles are cut before the first space.
          index   = cmdl.IndexOf(' ');
          r = index != -1;
          if (cmdl[0] == '-') {
            int n = r ? index - 1 : cmdl.Length - 1;
            cmdl  = (cmdl.Contains("または") ? "-/+" : "-") + cmdl.Substring(1, n);
          } else if (index != -1)
            cmdl = cmdl.Substring(0, index);
        }
      } while (d[s] != '\n');

      // The selection includes the closing empty line, and its RTF is stored as the entry's help.
      RtHelp.Select(start, s + 1 - start);
      string rtf = RtHelp.SelectedRtf;
      // 書き出した RTF が読み戻せないとき (Mono は ASCII 以外の文字を \'XXXX と書く) は \uN? に直す
      rtBack.Rtf = rtf;
      if (rtBack.Text.TrimEnd() != RtHelp.SelectedText.TrimEnd())
        rtf = System.Text.RegularExpressions.Regex.Replace(rtf, @"\\'([0-9A-F]{4})", m => $"\\u{(short)Convert.ToUInt16(m.Groups[1].Value, 16)}?");
      LsCmdHelp.Add((cmdl, rtf, r));
    }
  }
  rtBack.Dispose();
}

/// <summary>
/// Turns a command and its parameter into command-line text whose sign follows the parameter, e.g.
/// SwitchDt with Loop true gives "+SwitchDesktop"; unlisted commands or a parameter of the wrong
/// type give null. BtOkClick compares rows with this text.
/// </summary>
private string CmdString(CCommand cmd)
{
  string cmdl = null;
  switch (cmd.Cmd) {
  case ECmd.Panel:
    cmdl = "-Panel";
    break;
  case ECmd.CreateDt: {
    if (cmd.Param is CCreateDtParameter p)
      cmdl  = (p.Switch ? "-" : "+") + "CreateDesktop";
    break;
  }
  case ECmd.RemoveDt:
    cmdl  = "-RemoveDesktop";
    break;
  case ECmd.SwitchDt: {
    if (cmd.Param is CSwitchDtParameter p)
      cmdl  = (p.Loop ? "+" : "-") + "SwitchDesktop";
    break;
  }
  case ECmd.SwitchDepend: {
    if (cmd.Param is CSwitchDtParameter p)
      cmdl  = (p.Loop ? "+" : "-") + "DependMode";
    break;
  }
  case ECmd.SwDtWinApp:
    if (cmd.Param is bool win) {
      cmdl  = (win ? "-" : "+") + "SwDtWinApp";
    }
    break;
  case ECmd.PinApplication:
      if (cmd.Param is CPinParameter) cmdl = "-PinApplication";
    break;
  case ECmd.PinWindow:
      if (cmd.Param is CPinParameter) cmdl = "-PinWindow";
    break;
  case ECmd.TaskView:
    cmdl  = "-Taskview";
    break;
  case ECmd.InputColor:
      cmdl = "-Input";
    break;
  case ECmd.SelectColor:
      cmdl = "-Input";
    break;
  case ECmd.SelectImage:
      cmdl = "-Input";
    break;
  case ECmd.PlainDt: {
    //一応、誤データが入っていないか?チェック。
    if (cmd.Param is CPlainDtParameter p)
      cmdl  = (p.Icon ? "+" : "-") + "Plain";
    break;
  }
  case ECmd.Icon: {
    if (cmd.Param is CIconParameter p)
      cmdl  = (p.SimpleColor ? "+" : "-") + "Icon";
    break;
  }
  case ECmd.MoveIcon: {
    if (cmd.Param is CMoveIconParameter p)
      cmdl  = (p.One ? "+" : "-") + "MoveIcon";
    break;
  }
  case ECmd.FitIcon: {
    if (cmd.Param is CFitIconParameter p)
      cmdl  = (p.Left ? "+" : "-") + "FitIcon";
    break;
  }
  case ECmd.SimpleColor:
      cmdl = "-Color";
    break;
  case ECmd.KeyCode:
      cmdl = "-Keycode";
    break;
  case ECmd.Help:
    cmdl  = "-Help";
    break;
  case ECmd.AboutThis:
    cmdl  = "-Version";
    break;
  case ECmd.Exit:
    if (cmd.Param is bool stay) {
      cmdl  = (stay ? "+" : "-") + "Exit";
    }
    break;
  }
  return cmdl;
}

//pri
//未選択は-1。
private int LvHkMsSelectedIndex()
  => LvHkMs.SelectedIndices.Count == 0 ? -1 : LvHkMs.SelectedIndices[0];

//pri
internal void SelectAndVisibleLvi(ListViewItem lvi)
{
  // The list is focused first so the selection highlight shows.
  ListView lv = lvi.ListView;
  lv.Select();
  lvi.Selected = true;
  lvi.EnsureVisible();
}

//pri
private ListViewItem.ListViewSubItem LvHkMsSub(int index, ColumnHeader ch)
  => LvHkMs.Items[index].SubItems[ch.Index];

//pri
private void SetCmEntryItem()
{
  var items = CmEntry.Items;
  items.Clear();
  switch (Stgs.AddType) {
  case EAddType.Name:
    // Name mode lists the names of commands with values above 2 in enum order, which
    // CmEntrySelectedIndexChanged maps back with index + 3.
    foreach (ECmd ec in Enum.GetValues(typeof(ECmd)))
      if ((int)ec > 2) items.Add(Stay.CmdName[(int)ec]);
    break;
  case EAddType.CmdLine:
    // CmdLine mode lists help titles, leaving out the last two entries.
    for (int i = 0; i < LsCmdHelp.Count - 2; i++)
      items.Add(LsCmdHelp[i].cmdl);
    return;
  case EAddType.Cmd:
    foreach (ECmd ec in Enum.GetValues(typeof(ECmd)))
      if ((int)ec > 2) items.Add(ec);
    break;
  default:
    // An unknown add type throws.
    throw new Exception("SetCmEntryItem()");
  }
}

//pri
private void SetTsmiEntry()
{
  EAddType at = Stgs.AddType;
  TsmiAddCmdLine.Checked = at == EAddType.CmdLine;
  TsmiAddName.Checked    = at == EAddType.Name;
  TsmiAddCmd.Checked     = at == EAddType.Cmd;
}

//pri
private void SetLvHkMsItems()
{
  // The list is rebuilt from the stored lists, hotkeys first then mouse entries; each row gets a
  // clone, so editing never touches the stored objects.
  LvHkMs.Items.Clear();
  DateTime dtNow = DateTime.Now;
  ListViewItem itemSel = null;
  bool? ulkm = Stgs.ULKeyMouse;
  void AddItemAndSelectIf(CCommand cc, string km)
  {
    if (ulkm != null && km != null) {
      bool u = (bool)ulkm;
      km  = (u ? km.ToUpper() : km.ToLower());
    }
    var para = cc.ParaString(Stgs.ULParameter);
    var lvi = new ListViewItem(new string[] {km,
        CmdString(cc), para, Stay.CmdName[(int)cc.Cmd],
        cc.Cmd.ToString(), cc.Save ? "✓" : null,
        cc.Modify == DateTime.MinValue ? "-" :
            Util.sDateTimeSimple(cc.Modify, dtNow, false, false, false, true),
      Util.sDateTimeSimple(cc.Entry, dtNow, false, false, false, true)
    });
    lvi.Checked = cc.On;
    lvi.Tag     = cc;
    if (cc.Entry == Stgs.LvHkMsSelected) itemSel = lvi;
    LvHkMs.Items.Add(lvi);
  }
  foreach (var h in Stay.oSave.loHotKey) {
      var cc = h.Clone();
      //無効かつキー未設定は空欄。
      string str = (!cc.On && cc.Key == Keys.KeyCode) ? null : Program.HotkeyString(h);
      AddItemAndSelectIf(h.Clone(), str);
  }

  foreach (var m in Stay.oSave.loMouse) {
    var ms = m.Clone();
    string arg = m.Arg;
    var index  = arg.IndexOf(' ');
    // Cuts the mouse argument before the first space.
    if (index != -1) arg = arg.Substring(0, index);
    AddItemAndSelectIf(ms, arg);
  }

  // The saved sort is applied again after filling.
  if (LvHkMsSorter.Column != -1 && LvHkMsSorter.Order != SortOrder.None)
      LvHkMs.Sort();  //ソート指定ならソート。

  // Without a remembered row the edit controls are set to the unselected state.
  if (itemSel == null) {
    LvHkMsSelectedIndexChanged(LvHkMs, null);
    return;
  }
  SelectAndVisibleLvi(itemSel);  //上のソートで操作されてるかもしれないので、この直前に選択。
}

//pri
private void SetTsmiUL()
{
  SetTsmiUL(TsmiULKeyMouse, Stgs.ULKeyMouse);
  SetTsmiUL(TsmiULParameter, Stgs.ULParameter);
}

//pri
private void SetTsmiUL(ToolStripMenuItem tsmi, bool? ul)
{
  // The parent item is checked when either case conversion is on; children 0 to 2 stand for null,
  // true and false.
  tsmi.Checked = ul != null;
  var items = tsmi.DropDownItems;
  ((ToolStripMenuItem)items[0]).Checked = ul == null;
  ((ToolStripMenuItem)items[1]).Checked = ul == true;
  ((ToolStripMenuItem)items[2]).Checked = ul == false;
}

//pri
private void SetLvHkMsColHeader(bool setMark)
{
  // With setMark the arrow for the current order is appended; clearing removes it, e.g. "名前▵" back
  // to "名前", and sets Column to -1, except when Order is None, which returns early.
  if (LvHkMsSorter.Column == -1) return;

  ColumnHeader ch = LvHkMs.Columns[LvHkMsSorter.Column];
  string s = ch.Text;
  if (setMark) {
    s += LvHkMsSorter.Order == SortOrder.Ascending ? "▵" :
         LvHkMsSorter.Order == SortOrder.None ? null : "▿";
  } else {
    if (LvHkMsSorter.Order == SortOrder.None || String.IsNullOrEmpty(s)) return;
    s = s.Substring(0, s.Length - "▵".Length);
    LvHkMsSorter.Column = -1;
  }
  ch.Text = s;
}

//pri
private ECmd GetCmdFromCmdLine(string cmdl)
{
  // "-/+" becomes "+" and the text is lower-cased, e.g. "-/+Icon" gives "+icon" and then Icon;
  // options that are not commands give None, unknown text gives Error.
  switch ((cmdl.StartsWith("-/+") ? cmdl.Substring(2) : cmdl).ToLower()) {
  case "-panel": case "-pa":
    return ECmd.Panel;
  case "-input": case "-in":
    return ECmd.None;
  case "-icon": case "+icon": case "-ic": case "+ic":
    return ECmd.Icon;
  case "-moveicon": case "+moveicon": case "-mo": case "+mo":
    return ECmd.MoveIcon;
  case "-fiticon": case "+fiticon": case "-fi": case "+fi":
    return ECmd.FitIcon;
  case "-plain": case "+plain": case "-pl": case "+pl":
    return ECmd.PlainDt;
  case "-createdesktop": case "-createdt": case "-create": case "-crdt": case "-cr":
  case "+createdesktop": case "+createdt": case "+create": case "+crdt": case "+cr":
    return ECmd.CreateDt;
  case "-removedesktop": case "-removedt": case "-remove": case "-redt": case "-re":
    return ECmd.RemoveDt;
  case "-switchdesktop": case "-switchdt": case "-switch": case "-swdt": case "-sw":
  case "+switchdesktop": case "+switchdt": case "+switch": case "+swdt": case "+sw":
    return ECmd.SwitchDt;
  case "-dependmode": case "+dependmode": case "-de": case "+de":
    return ECmd.SwitchDepend;
  case "-pinapplication": case "-pinapp": case "-pina": case "-wa":
    return ECmd.PinApplication;
  case "-pinwindow": case "-pinwin": case "-pinw": case "-ww":
    return ECmd.PinWindow;
  case "-taskview": case "-task": case "-ta":
    // TaskView is accepted only when OsVersion is at least 61.
    return Program.OsVersion >= 61 ? ECmd.TaskView : ECmd.Error;
  case "-keycode": case "-ke":
    return ECmd.KeyCode;
  case "-stay": case "+stay": case "-st": case "+st":
    return ECmd.Stay;
  case "-exit": case "+exit": case "-ex": case "+ex":
    return ECmd.Exit;
  case "-error": case "+error": case "-er": case "+er":
    return ECmd.None;
  case "-tooltip": case "+tooltip": case "-to": case "+to":
    return ECmd.None;
  case "-help": case "-he": case "-?": case "/help": case "/h": case "/?":
    return ECmd.Help;
  case "-version": case "-ver": case "-ve":
    return ECmd.AboutThis;
  case "-adjust": case "+adjust": case "-ad": case "+ad":
    return ECmd.None;
  case "-noupdate": case "-no":
    return ECmd.None;
  case "-delay":
    return ECmd.None;
  case "-swdtwinapp": case "+swdtwinapp": case "-sd": case "+sd":
    return ECmd.SwDtWinApp;
  case "-color": case "-co":
    return ECmd.SimpleColor;
  case "-develop": case "+develop":
    return ECmd.None;
  default:
    return ECmd.Error;
  }
}

//pri
private void ResetSize()
{
  // Fixed default size used at construction and by the Reset Size menu.
  Width          = 596;
  Height         = 378;
  PnUpper.Height = 125;
}

//pri
private string DialogTitle(int index)
{
  EAddType at = Stgs.AddType;
  // In CmdLine mode a row with no command text falls back to its name for the dialog title.
  if (at == EAddType.CmdLine && LvHkMsSub(index, ChCmdLine).Text == "")
    at = EAddType.Name;
  ColumnHeader ch = at == EAddType.CmdLine ? ChCmdLine :
                    at == EAddType.Name ? ChName : ChCmdCode;
  return LvHkMsSub(index, ch).Text;
}

//pri
private bool ShowHelp()
{
  bool flag0B = Program.ShowHelpB("HotKeyMouse",null,out string msg);
  if (!flag0B) {
    MsgBoxA.MBox(this, "説明書を開けません。\r\n\r\n" + msg);
  }
  return flag0B;
}

//pri
private void SetShowCmdHelp(bool sch)
{
  // Hiding help also disables the splitter and calls the resize handler so the lower panel drops
  // to its minimum height.
  Stgs.ShowCmdHelp  = sch;
  RtHelp.Visible    = sch;
  TsmiShowCmdHelp.Checked = sch;
  TipA.SetTooltip(TsmiShowCmdHelp, sch ? null : "設定後、スプリッターを操作、または\r\n表示の高さを増やすと表示します。");
  SpHotKey.Enabled = sch;
  if (!sch) FmHotKeyMouseClientSizeChanged(this, null);
}

/// <summary>
/// Left padding of 5 applied to RtHelp in Load.
/// </summary>
internal static readonly Padding TbbPadding = new Padding(5,0,0,0);

//pri
private static readonly Size SizeZero = new Size(0,0);
}
#endregion
}
