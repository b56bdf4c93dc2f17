/*
 * Implements the desktop-icon part of the panel's menu. It parses the distance and offset values
 * typed into menu text boxes and turns them into pixel spacing, and it moves, hides, selects and
 * re-sorts desktop icons. It also builds the tooltip and label text for those menu items. Settings
 * live in the shared oSave.DtIcon record, hidden icons are tracked in loHideIcon, and the desktop
 * list view is reached through DtIcon. Bulk moves usually hide the desktop view, set the new
 * positions, then show it again, unless the matching ShowProcess bit keeps the moves visible;
 * moves store the old positions through CLineupBack.Save first, and menu handlers set MenuKeepOpen
 * so the drop-down stays open.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Library;

namespace PlainDesktop
{
  internal partial class DesktopPanel : Form
  {
    #region DesktopIcon

    /// <summary>
    /// Parses the grid-offset text box and stores its four values only when all of them are valid;
    /// returns false, leaving the saved offsets untouched, when ReadDtIconValues rejects the text.
    /// </summary>
    private bool ReadDtIconGridOffset()
    {
      int width = Screen.FromControl(this).WorkingArea.Width;
      // The working-area width of the screen holding this form is the limit for each value's
      // magnitude, so on a 1920-pixel-wide area "2000" is rejected but "-1900" passes.
      decimal[] values1 = this.ReadDtIconValues(this.tsTbDtIconOffset, (decimal) width);
      if (values1 == null)
        return false;
      // A ref local writes straight into oSave.DtIcon, so the four assignments land in the saved
      // settings themselves.
      ref DesktopPanel.CSaveDesktopIcon local1 = ref DesktopPanel.oSave.DtIcon;
      local1.GridOffsetDX = values1[0];
      local1.GridOffsetDY = values1[1];
      local1.GridOffsetRX = values1[2];
      local1.GridOffsetRY = values1[3];
      return true;
    }

    /// <summary>
    /// Splits the text box's normalized text on commas and returns exactly four decimals, or null
    /// after showing an error tip; "0.5,1,-3,10" yields {0.5, 1, -3, 10} when max is at least 10.
    /// </summary>
    private decimal[] ReadDtIconValues(ToolStripTextBox tstb, decimal max)
    {
      string[] strArray = Program.NormalizeString(tstb.Text).Split(',');
      string msg = (string) null;
      // The error prefix quotes the menu text of the text box's owner item, so the tip names the
      // menu entry the user was editing.
      string errMseg = "「" + MenuText((ToolStripItem) tstb.OwnerItem) + "」";
      try {
        // Any count other than four fails, including a single empty entry from blank text.
        if (strArray.Length != 4)
        {
          msg = "指定された" + errMseg + "の項目数が 4 ではありません。\r\n項目数: " + strArray.Length.ToString();
          return (decimal[]) null;
        }
        decimal[] source = new decimal[4];
        for (int index = 0; index < 4; ++index)
        {
          if (!decimal.TryParse(strArray[index], out decimal num))
          {
            msg = errMseg + "の値を読み取れません。\r\n値: " + strArray[index];
            return (decimal[]) null;
          }
          // The check uses the absolute value, so max limits both directions; the message picks
          // "too large" or "too small" from the sign.
          if (Math.Abs(num) > max)
          {
            msg = errMseg + "の値が" + (num > 0M ? "大き" : "小さ") + "過ぎます。\r\n値: " + num.ToString();
            return (decimal[]) null;
          }
          source[index] = num;
        }
        return source;
      }
      finally
      {
        // The finally block shows the error tip on every early return that set msg, so each
        // failure path needs only to set the text and return null.
        if (msg != null)
          DesktopPanel.ShowErrorTip(this, msg);
      }
    }

    #region IconDistanceAndOffset

    /// <summary>
    /// Converts the saved icon distance into pixel steps for the current name layout; the rect
    /// argument is not read here.
    /// </summary>
    private void GetIconDistance(NativeMethods.RECT? rect, bool? right, out int dX, out int dY)
    {
      bool? nullable1 = right;
      // When right is null, the layout is asked from the desktop view; otherwise the caller's
      // value decides between the name-right and name-below settings.
      bool flag = !nullable1.HasValue ? DesktopPanel.DtIcon.IsNameRight(new int?()) : nullable1.Value;
      int width;
      int height;
      // The cell size uses the saved NameLines count, so a name-below layout grows taller with
      // more lines.
      this.GetDtIconSize(flag, DesktopPanel.oSave.DtIcon.NameLines, out width, out height);
      ref CSaveDesktopIcon local = ref DesktopPanel.oSave.DtIcon;
      decimal distanceDx;
      decimal distanceDy;
      if (flag)
      {
        distanceDx = local.DistanceRX;
        distanceDy = local.DistanceRY;
      }
      else
      {
        distanceDx = local.DistanceDX;
        distanceDy = local.DistanceDY;
      }
      // Magnitudes of 5 or more are taken as pixels, smaller ones as a multiple of the cell size;
      // with width 75, a value of 1.25 gives 93 after truncation, while 80 gives 80 pixels.
      dX = (int) (Math.Abs(distanceDx) >= 5M ? distanceDx : (Decimal) width * distanceDx);
      dY = (int) (Math.Abs(distanceDy) >= 5M ? distanceDy : (Decimal) height * distanceDy);
    }

    /// <summary>
    /// Returns both the icon distance and the grid offset in pixels; the offset scales by the icon
    /// image size, not the cell size.
    /// </summary>
    private void GetIconDistanceAndOffset(
      NativeMethods.RECT? rect,
      out int dX,
      out int dY,
      out int oX,
      out int oY)
    {
      NativeMethods.RECT? nullable = rect;
      // Without a rect, item 0's full bounds stand in, so at least one icon must exist;
      // GetIconDistance and GetDtIconSize make the same assumption.
      NativeMethods.RECT rc = nullable.HasValue ? nullable.GetValueOrDefault() : DesktopPanel.DtIcon.GetRect(0, DesktopIcon.ECode.LVIR_BOUNDS);
      bool dtRight;
      // ImageSize also reports whether names sit to the right, and that flag then selects the R or
      // D group of saved values.
      int imageSize = DesktopPanel.DtIcon.ImageSize(out dtRight);
      this.GetIconDistance(new NativeMethods.RECT?(rc), new bool?(dtRight), out dX, out dY);
      ref CSaveDesktopIcon local = ref DesktopPanel.oSave.DtIcon;
      decimal gridOffsetDx;
      decimal gridOffsetDy;
      if (dtRight)
      {
        gridOffsetDx = local.GridOffsetRX;
        gridOffsetDy = local.GridOffsetRY;
      }
      else
      {
        gridOffsetDx = local.GridOffsetDX;
        gridOffsetDy = local.GridOffsetDY;
      }
      // Same 5-pixel rule as the distance: an offset of 0.5 with a 48-pixel image gives 24, while
      // -12 stays -12 pixels.
      oX = (int) (Math.Abs(gridOffsetDx) >= 5M ? gridOffsetDx : (Decimal) imageSize * gridOffsetDx);
      oY = (int) (Math.Abs(gridOffsetDy) >= 5M ? gridOffsetDy : (Decimal) imageSize * gridOffsetDy);
    }
    #endregion IconDistanceAndOffset

    /// <summary>
    /// Tooltip callback for the fit-to-grid item that shows the computed pixel distance and offset
    /// next to the raw text the user entered.
    /// </summary>
    private void OnTsmiIconFitGrid(object sender, out string title, out string tip, out TooltipA.SHSTOCKICONID? eSIID)
    {
      title = (string) null;
      int dX;
      int dY;
      int oX;
      int oY;
      this.GetIconDistanceAndOffset(new NativeMethods.RECT?(), out dX, out dY, out oX, out oY);
      tip = MenuText((ToolStripItem) this.tsmiDtIconDistance) + "  " + dX.ToString() + " x " + dY.ToString() + " (" + this.tsTbDtIconDistance.Text + ")" + "\r\n" + MenuText((ToolStripItem) this.tsmiDtIconOffset) + "  " + oX.ToString() + ", " + oY.ToString() + " (" + this.tsTbDtIconOffset.Text + ")";

      eSIID = new TooltipA.SHSTOCKICONID?();
    }

    /// <summary>
    /// Tooltip callback for the lineup-back item; with no saved icons the tip is null, otherwise it
    /// names when the save was made, the operation, and how many icons would be restored.
    /// </summary>
    private void OnTsmiIconLineupBack(object sender, out string title, out string tip, out TooltipA.SHSTOCKICONID? eSIID)
    {
      title = (string) null;
      int length = DesktopPanel.CLineupBack.Icons == null ? 0 : DesktopPanel.CLineupBack.Icons.Length;
      tip = length <= 0 ? (string) null : Util.sDateTimeSimple(DesktopPanel.CLineupBack.Date, DateTime.Now, false, false, false, true) + " 「" + DesktopPanel.CLineupBack.By + "」での\r\n" + length.ToString() + " アイコンを戻します。";
      eSIID = new TooltipA.SHSTOCKICONID?();
    }

    /// <summary>
    /// Hides the tooltip and closes the nested drop-downs from the innermost out to the context
    /// menu, so no menu stays open behind a modal message box.
    /// </summary>
    private void CloseDtIconMenuAndTip()
    {
      DesktopPanel.TipA.Hide();
      this.tsmiIconHide.DropDown.Close();
      this.tsmiIconFitGrid.DropDown.Close();
      this.tsmiIcon.DropDown.Close();
      this.cmsButton.Close();
    }

    /// <summary>
    /// Summarizes a saved desktop snapshot: shown or hidden, hidden count over total, image size,
    /// name side and capture time; simple picks the short relative time format.
    /// </summary>
    private string DesktopIconsText(DesktopPanel.CDesktop dt, bool simple)
    {
      int num = 0;
      foreach (CDesktopIcon icon in dt.Icons)
      {
        if (icon.Hide)
          ++num;
      }
      string str = string.Format("{0}、個別非表示 {1}/{2}、サイズ ", dt.ShowIcon ? (object) "表示" : (object) "非表示", (object) num, (object) dt.Icons.Length) + string.Format("{0}、名前{1}、取得 ", (object) dt.IconImageSize, dt.IconNameRight ? (object) '右' : (object) '下');
      return str + (simple ? Util.sDateTimeSimple(dt.IconsDate, DateTime.Now, false, false, false, true) : sDateTime(dt.IconsDate));
    }

    /// <summary>
    /// Returns true only when the user cancels a move that would push icons out of the working
    /// area. min and max are the top-left corners of the group, w and h one cell, and mX and mY the
    /// move.
    /// </summary>
    private bool WarnDtIconOutAreaCancel(
      int minX,
      int minY,
      int maxX,
      int maxY,
      int w,
      int h,
      int mX,
      int mY)
    {
      Rectangle workingArea = Screen.FromControl(this).WorkingArea;
      // Every moved corner plus one cell must stay inside; with Right 1920, maxX 1800, w 75 and mX
      // 100, 1975 exceeds 1920, so the move is out of the area.
      if (minX + mX >= workingArea.Left && minY + mY >= workingArea.Top && maxX + mX + w <= workingArea.Right && maxY + mY + h <= workingArea.Bottom)
        return false;
      // The question is asked only when the warning is enabled and the group was fully inside
      // before the move; a group already outside, or a disabled warning, falls through to the info
      // tip and proceeds.
      if (DesktopPanel.oSave.DtIcon.WarnOutArea && minX >= workingArea.Left && minY >= workingArea.Top && maxX + w <= workingArea.Right && maxY + h <= workingArea.Bottom)
        return this.WarnDtIconOutAreaCancel();
      this.ShowInfoTipPanel("アイコンがはみ出しました。");
      return false;
    }

    /// <summary>
    /// Asks whether to allow icons outside the working area. Yes turns the warning off and updates
    /// its menu item, No allows it this time, and any other result cancels.
    /// </summary>
    private bool WarnDtIconOutAreaCancel()
    {
      this.CloseDtIconMenuAndTip();
      DialogResult result = MsgBoxA.MBox((IWin32Window) this, "画面ワーキング・エリアからはみ出すアイコンがあります。\r\n今後、はみ出すことを許可してこのメッセージを表示しないようにしますか？\r\n\r\n［はい(Y)］はみ出すことを許可して、今後この表示を省略する\r\n［いいえ(N)］はみ出すことを許可して、毎回この表示をする\r\n［キャンセル］キャンセルする", MsgBoxA.MBBtns.YesNoCancel, MsgBoxA.MBDBtn.Bt2);
      if (result == DialogResult.Yes)
      {
        DesktopPanel.oSave.DtIcon.WarnOutArea = false;
        this.SetToolStripItem(this.tsmiDtIconWarn);
      }
      else if (result != DialogResult.No)
        return true;
      return false;
    }

    /// <summary>
    /// Turns the lineup, multi-line and out-of-area warnings on or off together.
    /// </summary>
    private void SetDtIconWarn(bool enable)
    {
      DesktopPanel.oSave.DtIcon.WarnLineup = enable;
      DesktopPanel.oSave.DtIcon.WarnMultiLine = enable;
      DesktopPanel.oSave.DtIcon.WarnOutArea = enable;
    }

    /// <summary>
    /// Flips the individual hidden state of each selected icon; icons must be indexed the same way
    /// as the view's items, because selected item indexes address the array directly.
    /// </summary>
    private bool SwitchHideSelected(CDesktopIcon[] icons)
    {
      int[] selectedItems = DesktopPanel.DtIcon.SelectedItems();
      if (selectedItems.Length == 0)
        return false;
      // The view is hidden during the changes only for multi-icon selections and only when the
      // SwHideAllAndSelected bit is clear.
      bool flag = selectedItems.Length > 1 && !this.IsBitDtIconShowChange(EIconShPrc.SwHideAllAndSelected);
      if (flag)
        DesktopPanel.DtIcon.Hide();
      // On cancel the view is shown again before returning, so a hidden view is never left behind.
      if (this.MsgDtIconArrangeSnapIf("アイコンを個別に非表示に") == DialogResult.Cancel)
      {
        if (flag)
          DesktopPanel.DtIcon.Show();
        return false;
      }
      foreach (int item in selectedItems)
      {
        CDesktopIcon icon = icons[item];
        this.HideDesktopIcon(icon, !icon.Hide, icons);
      }
      if (flag)
        DesktopPanel.DtIcon.Show();
      return true;
    }

    /// <summary>
    /// Rebuilds the tooltips of the vertical, horizontal and diagonal alignment items so they name
    /// the current sort key and direction.
    /// </summary>
    private void SetTipDtIconLineup()
    {
      // LineupSort packs the key and a Descend flag; masking out Descend leaves the key, and an
      // unknown key is labeled as registration order.
      DesktopPanel.EDtIconSort eDtIconSort1 = DesktopPanel.oSave.DtIcon.LineupSort & ~DesktopPanel.EDtIconSort.Descend;
      bool flag = (DesktopPanel.oSave.DtIcon.LineupSort & DesktopPanel.EDtIconSort.Descend) == DesktopPanel.EDtIconSort.Descend;
      string str;
      switch (eDtIconSort1)
      {
        case DesktopPanel.EDtIconSort.Index:
          str = "登録番号";
          break;
        case DesktopPanel.EDtIconSort.Name:
          str = "名前";
          break;
        case DesktopPanel.EDtIconSort.X:
          str = "位置 X ";
          break;
        case DesktopPanel.EDtIconSort.Y:
          str = "位置 Y ";
          break;
        case DesktopPanel.EDtIconSort.Distance:
          str = "距離";
          break;
        default:
          str = "登録番号";
          break;
      }
      string text = str + (flag ? "降順" : "順");
      DesktopPanel.TipA.SetTooltip((object) this.tsmiIconTate, "選択されたアイコンを縦に整列します。最も上" + "\r\n" + "のアイコンを起点に" + text + "で配置します。" + "\r\n" + "[Shift] を押しながらでは最も上と下のアイコン" + "\r\n" + "間に均等に配置します。" + "\r\n" + "[Ctrl] を押しながらでは群れに整列します。" + "\r\n" + "[Shift] と [Ctrl] を押しながらでは横位置だけ" + "\r\n" + "を最も上のアイコンに揃えます。");
      DesktopPanel.TipA.SetTooltip((object) this.tsmiIconYoko, "選択されたアイコンを横に整列します。最も左" + "\r\n" + "のアイコンを起点に" + text + "で配置します。" + "\r\n" + "[Shift] を押しながらでは最も左と右のアイコン" + "\r\n" + "間に均等に配置します。" + "\r\n" + "[Ctrl] を押しながらでは群れに整列します。" + "\r\n" + "[Shift] と [Ctrl] を押しながらでは縦位置だけ" + "\r\n" + "を最も左のアイコンに揃えます。");
      DesktopPanel.TipA.SetTooltip((object) this.tsmiIconNaname, "選択されたアイコンを斜めに整列します。最も上" + "\r\n" + "のアイコンを起点に" + text + "で配置します。" + "\r\n" + "[Shift] を押しながらでは最も上と下のアイコン" + "\r\n" + "間に均等に配置します。" + "\r\n" + "[Ctrl] を押しながらでは群れに整列します。");
    }

    /// <summary>
    /// Picks the lineup sort key from the clicked item's position. Clicking the current key while
    /// ascending switches to descending; clicking it again, or clicking any other key, gives
    /// ascending order.
    /// </summary>
    private void LupSortDropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
    {
      ToolStripMenuItem clickedItem = (ToolStripMenuItem) e.ClickedItem;
      DesktopPanel.EDtIconSort eDtIconSort1 = DesktopPanel.oSave.DtIcon.LineupSort & ~DesktopPanel.EDtIconSort.Descend;
      bool flag = (DesktopPanel.oSave.DtIcon.LineupSort & DesktopPanel.EDtIconSort.Descend) == DesktopPanel.EDtIconSort.Descend;
      int index;
      // The item's position in the drop-down indexes iconSorts, so the two must stay in the same
      // order.
      for (index = 0; index < this.tsmiDtIconSort.DropDownItems.Count && (object) this.tsmiDtIconSort.DropDownItems[index] != (object) clickedItem; ++index)
        ;
      DesktopPanel.EDtIconSort eDtIconSort2 = DesktopPanel.iconSorts[index];
      if (eDtIconSort2 == eDtIconSort1 && !flag)
        eDtIconSort2 |= DesktopPanel.EDtIconSort.Descend;
      DesktopPanel.oSave.DtIcon.LineupSort = eDtIconSort2;
      this.SetTipDtIconLineup();
      this.SetToolStripItem((ToolStripItem) this.tsmiDtIconSort);
      this.tsmiDtIconSort.DropDown.Invalidate();
      this.SetToolStripItem((ToolStripItem) this.tsmiDtIconSort);
      // MenuKeepOpen keeps the drop-down open so the user can see the new check mark.
      this.MenuKeepOpen = true;
    }

    /// <summary>
    /// Moves one icon, matched by name, to the first free cell found from the bottom-right corner
    /// of the working area, scanning each row right to left and then rows upward.
    /// </summary>
    private void MoveToVisibleDesktopIcon(CDesktopIcon[] icons, CDesktopIcon icon)
    {
      int index = Array.FindIndex<CDesktopIcon>(icons, (Predicate<CDesktopIcon>) (i => i.Name == icon.Name));
      if (index == -1)
        return;
      CDesktopIcon cdesktopIcon = icons[index];
      bool dtRight = DesktopPanel.DtIcon.IsNameRight();
      int width;
      int height;
      // The cell height uses three name lines, giving a generous cell even when names wrap.
      this.GetDtIconSize(dtRight, 3, out width, out height);
      Rectangle workingArea = Screen.FromControl(this).WorkingArea;
      int length = icons.Length;
      NativeMethods.RECT nativeRect = new NativeMethods.RECT();
      int val1 = 0;
      bool ng = true;
      // With a 1920×1040 area and a 75×70 cell, the first candidate is (1845, 970), then (1770,
      // 970), and so on.
      int num1 = workingArea.Bottom - height;
      while (num1 >= workingArea.Top)
      {
        nativeRect.Top = num1;
        nativeRect.Bottom = nativeRect.Top + height;
        val1 = workingArea.Right - width;
        while (val1 >= workingArea.Left)
        {
          nativeRect.Left = val1;
          nativeRect.Right = nativeRect.Left + width;
          ng = false;
          // A candidate fails as soon as any other visible icon overlaps it; the icon being moved
          // and hidden icons are ignored, and each icon is assumed to occupy one full cell.
          for (int index2 = 0; !ng && index2 < length; ++index2)
          {
            if (index2 != index)
            {
              CDesktopIcon cdesktopIcon2 = icons[index2];
              if (!cdesktopIcon2.Hide)
                ng = cdesktopIcon2.X + width > nativeRect.Left && cdesktopIcon2.X < nativeRect.Right && cdesktopIcon2.Y + height > nativeRect.Top && cdesktopIcon2.Y < nativeRect.Bottom;
            }
          }
          if (!ng)
            break;
          val1 -= width;
        }
        if (!ng)
          break;
        num1 -= height;
      }
      // When every cell is taken, the icon goes to the bottom-right cell anyway and the user is
      // told why.
      if (ng)
      {
        val1 = workingArea.Right - width;
        num1 = workingArea.Bottom - height;
        this.ShowInfoTipPanel("空きがないので最右下に\r\n表示しました。");
      }
      // Both the view and the caller's record are updated, so later lookups in icons see the new
      // position.
      DesktopPanel.DtIcon.SetPosition(index, val1, num1);
      cdesktopIcon.X = val1;
      cdesktopIcon.Y = num1;
    }

    #region DtIconShowChange

    /// <summary>
    /// True only when every bit in shChg is set in ShowProcess, so a mask with several bits needs
    /// all of them.
    /// </summary>
    internal bool IsBitDtIconShowChange(
      DesktopPanel.EIconShPrc shChg)
    {
      return (DesktopPanel.oSave.DtIcon.ShowProcess & shChg) == shChg;
    }

    /// <summary>
    /// Each item toggles one ShowProcess bit by XOR; an unmatched item leaves the flags unchanged
    /// but is still refreshed.
    /// </summary>
    private void tsmiDtIconShowChange_DropDownItemClicked(
      object sender,
      ToolStripItemClickedEventArgs e)
    {
      ToolStripItem clickedItem = e.ClickedItem;
      if (clickedItem == this.tsmiDtIconShApply)
        DesktopPanel.oSave.DtIcon.ShowProcess ^= DesktopPanel.EIconShPrc.Apply;
      else if (clickedItem == this.tsmiDtIconShBackA)
        DesktopPanel.oSave.DtIcon.ShowProcess ^= DesktopPanel.EIconShPrc.BackApply;
      else if (clickedItem == this.tsmiDtIconShLup)
        DesktopPanel.oSave.DtIcon.ShowProcess ^= DesktopPanel.EIconShPrc.Lineup;
      else if (clickedItem == this.tsmiDtIconShMove)
        DesktopPanel.oSave.DtIcon.ShowProcess ^= DesktopPanel.EIconShPrc.Move;
      else if (clickedItem == this.tsmiDtIconShBackLF)
        DesktopPanel.oSave.DtIcon.ShowProcess ^= DesktopPanel.EIconShPrc.BackLineupFit;
      else if (clickedItem == this.tsmiDtIconShSize)
        DesktopPanel.oSave.DtIcon.ShowProcess ^= DesktopPanel.EIconShPrc.Resize;
      else if (clickedItem == this.tsmiDtIconShName)
        DesktopPanel.oSave.DtIcon.ShowProcess ^= DesktopPanel.EIconShPrc.SwNameRight;
      else if (clickedItem == this.tsmiDtIconShSwHide)
        DesktopPanel.oSave.DtIcon.ShowProcess ^= DesktopPanel.EIconShPrc.SwHideAllAndSelected;
      else if (clickedItem == this.tsmiDtIconShSwSelect)
        DesktopPanel.oSave.DtIcon.ShowProcess ^= DesktopPanel.EIconShPrc.SwSelectAll;
      else if (clickedItem == this.tsmiDtIconShHideMove)
        DesktopPanel.oSave.DtIcon.ShowProcess ^= DesktopPanel.EIconShPrc.HideMove;
      this.SetToolStripItem(clickedItem);
      this.MenuKeepOpen = true;
    }

    #endregion DtIconShowChange

    /// <summary>
    /// Marks each size item whose Tag is an int: the marker becomes "＝" when that size is one of
    /// the shell's own sizes and "≒" otherwise.
    /// </summary>
    private void SetMenuDtIconSize()
    {
      foreach (ToolStripItem dropDownItem in this.tsmiIconSize.DropDownItems)
      {
        if (dropDownItem.Tag is int)
        {
          string str = dropDownItem.Text;
          int num = str.IndexOf('≒');
          if (num == -1)
            num = str.IndexOf('＝');
          if (num != -1)
          {
            int size = (int) dropDownItem.Tag;
            // Only the first marker character is replaced; items without either marker are left as
            // they are.
            dropDownItem.Text = str.Substring(0, num) + (Array.FindIndex<int>(DesktopPanel.DtIcon.SizeShell, (Predicate<int>) (s => s == size)) == -1 ? '≒' : '＝').ToString() + str.Substring(num + 1);
          }
        }
      }
    }

    /// <summary>Desktop Icon の選択・表示を切り替える。</summary>
    private void DtIconSelectDropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
    {
      // Select All cycles through three states: a partial selection is saved and everything is
      // selected; a full selection is cleared; with nothing selected, the saved partial selection
      // is restored by name.
      ToolStripItem clickedItem = e.ClickedItem;
      this.MenuKeepOpen = true;
      if (clickedItem == this.tsmiIconSlSort || clickedItem is ToolStripSeparator)
        return;
      CDesktopIcon[] nameAndPositionAll = DesktopPanel.GetNameAndPositionAll();
      bool flag = false;
      try
      {
        if (clickedItem is ToolStripSeparator)
          return;
        if (clickedItem == this.tsmiIconSelectAll)
        {
          if (nameAndPositionAll.Length == 0)
            return;
          int[] selectedItems1 = DesktopPanel.DtIcon.SelectedItems();
          // Example with 10 icons and 3 selected: the three are cloned into selectIconsSave and
          // all ten are selected; the next click clears them, and the one after that reselects the
          // saved three.
          bool flag1 = selectedItems1.Length != 0 && selectedItems1.Length != nameAndPositionAll.Length;
          if (flag1)
          {
            this.selectIconsSave = new CDesktopIcon[selectedItems1.Length];
            for (int index = 0; index < selectedItems1.Length; ++index)
              this.selectIconsSave[index] = nameAndPositionAll[selectedItems1[index]].Clone();
          }
          // With nothing selected and no saved set, the first branch that applies is select-all.
          bool flag2 = selectedItems1.Length == nameAndPositionAll.Length;
          if (flag2)
            DesktopPanel.DtIcon.Select(-1, false);
          else if (flag1 || this.selectIconsSave == null)
            DesktopPanel.DtIcon.Select(-1, true);
          else {
            // While restoring, the view is hidden unless the SwSelectAll bit asks for the
            // selection changes to stay visible.
            bool flag4 = this.IsBitDtIconShowChange(DesktopPanel.EIconShPrc.SwSelectAll);
            if (!flag4)
              DesktopPanel.DtIcon.Hide();
            bool sh = !flag2;
            foreach (CDesktopIcon icon in nameAndPositionAll)
            {
              // Each icon is selected or deselected by whether its name is in the saved set, so
              // icons added or removed since the save are handled by name.
              sh = Array.Find<CDesktopIcon>(this.selectIconsSave, (Predicate<CDesktopIcon>) (i => i.Name == icon.Name)) != null;
              DesktopPanel.DtIcon.Select(icon.Index, sh);
            }
            if (!flag4)
              DesktopPanel.DtIcon.Show();
          }
          flag = true;
          return;
        }
        // The other items carry a CDesktopIcon in Tag; it is matched by name against the fresh
        // list so the current Index is used, and the check mark is inverted.
        CDesktopIcon icon1 = (CDesktopIcon) clickedItem.Tag;
        CDesktopIcon cdesktopIcon = Array.Find<CDesktopIcon>(nameAndPositionAll, (Predicate<CDesktopIcon>) (i => i.Name == icon1.Name));
        if (cdesktopIcon != null)
        {
          DesktopPanel.DtIcon.Select(cdesktopIcon.Index, !((ToolStripMenuItem) clickedItem).Checked);
          flag = true;
        }
      }
      finally
      {
        // The menu is rebuilt only when a selection change was applied, using the list already
        // read.
        if (flag)
          this.SetMenuIconHideAndSelect(nameAndPositionAll);
      }
    }

    /// <summary>
    /// Cell size taken from item 0; throws when the desktop has no icons. Name-right uses the full
    /// bounds, and name-below uses the icon rect plus room for the text lines.
    /// </summary>
    internal void GetDtIconSize(bool nameRight, int lines, out int width, out int height)
    {
      if (DesktopPanel.DtIcon.Count == 0)
        throw new Exception("Desktop Icon がありません。");
      NativeMethods.RECT rect;
      if (nameRight)
      {
        rect = DesktopPanel.DtIcon.GetRect(0, DesktopIcon.ECode.LVIR_BOUNDS);
        height = rect.Height;
      }
      else
      {
        rect = DesktopPanel.DtIcon.GetRect(0, DesktopIcon.ECode.LVIR_ICON);
        // Example: an icon rect height of 48, a font height of 15 and 2 lines give 48 + 1 + 14 × 2
        // = 77.
        height = rect.Height + 1 + (SystemFonts.IconTitleFont.Height - 1) * lines;
      }
      width = rect.Width;
    }

    /// <summary>
    /// Reads every icon from the view and merges in loHideIcon; matching icons are marked hidden
    /// and take their recorded coordinates.
    /// </summary>
    private static CDesktopIcon[] GetNameAndPositionAll()
    {
      CDesktopIcon[] nameAndPositionAll = DesktopPanel.DtIcon.GetNameAndPositionAll();
      // The loop runs backward so that RemoveAt on entries whose icon no longer exists does not
      // skip the next entry.
      for (int index = DesktopPanel.loHideIcon.Count - 1; index >= 0; --index)
      {
        CDesktopIcon h = DesktopPanel.loHideIcon[index];
        string name = h.Name;
        CDesktopIcon cdesktopIcon = Array.Find<CDesktopIcon>(nameAndPositionAll, (Predicate<CDesktopIcon>) (i => i.Name == name));
        if (cdesktopIcon == null)
          DesktopPanel.loHideIcon.RemoveAt(index);
        else
        {
          cdesktopIcon.Hide = true;
          cdesktopIcon.X = h.X;
          cdesktopIcon.Y = h.Y;
        }
      }
      return nameAndPositionAll;
    }

    /// <summary>
    /// Moves every icon listed in loHideIcon to the configured hide position; with HidePos None
    /// nothing happens, and an empty desktop clears the list.
    /// </summary>
    private void HideMoveDtIcon()
    {
      DesktopPanel.EHideIcon hidePos = DesktopPanel.oSave.DtIcon.HidePos;
      if (hidePos == DesktopPanel.EHideIcon.None)
        return;
      CDesktopIcon[] allPositionsOnly = DesktopPanel.DtIcon.GetNameAndPositionAll();
      if (allPositionsOnly.Length == 0)
      {
        DesktopPanel.loHideIcon.Clear();
      }
      else
      {
        bool ready = false;
        int x = 0;
        int num1 = 0;
        bool right1 = false;
        bool hided = false;
        // The preparation runs lazily and at most once, so the position is computed and the view
        // hidden only when at least one hidden icon is found.
        Action prepare = (Action) (() =>
        {
          right1 = DesktopPanel.DtIcon.IsNameRight();  
          this.GetDtIconHidePos(hidePos, right1, out x, out num1);
          // With names below, the item-to-image offset of item 0 is added, because
          // SetPositionImage places the image rather than the item.
          if (!right1)
          {
            DesktopPanel.DtIcon.GetPosition(0, out int posX, out int posY);
            DesktopPanel.DtIcon.GetPositionImage(0, out int num2, out int num3);
            x = x + (num2 - posX);
            num1 = num1 + (num3 - posY);
          }
          if (!this.IsBitDtIconShowChange(EIconShPrc.HideMove) && DesktopPanel.DtIcon.Visible)
          {
            DesktopPanel.DtIcon.Hide();
            hided = true;
          }
          ready = true;
        });
        foreach (CDesktopIcon cdesktopIcon in allPositionsOnly)
        {
          string name = cdesktopIcon.Name;
          if (DesktopPanel.loHideIcon.Find((Predicate<CDesktopIcon>) (i => i.Name == name)) != null)
          {
            if (!ready)
              prepare();
            DesktopPanel.DtIcon.SetPositionImage(cdesktopIcon.Index, x, num1);
          }
        }
        // The view is shown again only if this method hid it.
        if (!hided)
          return;
        DesktopPanel.DtIcon.Show();
      }
    }

    /// <summary>
    /// Steps one image size per click; Ctrl alone gives 1 pixel and Shift alone gives twice the
    /// image size, while other key combinations keep the default.
    /// </summary>
    private void IconMoveDropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
    {
      ToolStripItem clickedItem = e.ClickedItem;
      Keys modifierKeys = Control.ModifierKeys;
      int imageSize = DesktopPanel.DtIcon.ImageSize(out bool right);
      switch (modifierKeys)
      {
        case Keys.Control:
          imageSize = 1;
          break;
        case Keys.Shift:
          imageSize *= 2;
          break;
      }
      int dir = imageSize;
      DesktopPanel.EDtIconMove dir1 = clickedItem == this.tsmiIconMoveUp ? DesktopPanel.EDtIconMove.Up : (clickedItem == this.tsmiIconMoveDown ? DesktopPanel.EDtIconMove.Down : (clickedItem == this.tsmiIconMoveLeft ? DesktopPanel.EDtIconMove.Left : (clickedItem == this.tsmiIconMoveRight ? DesktopPanel.EDtIconMove.Right : DesktopPanel.EDtIconMove.None)));
      this.MoveDtIcon(dir1, dir, right);
      this.SetMenuIconHideAndSelect((CDesktopIcon[]) null);
      // The lineup-back item becomes available once MoveDtIcon has stored a restore point.
      this.tsmiIconLineupBack.Enabled = DesktopPanel.CLineupBack.Icons != null;
      this.MenuKeepOpen = true;
    }

    /// <summary>
    /// Moves the selected icons, or all icons when none are selected, by move pixels in one
    /// direction. Returns false when the direction is None, the user cancels, or no visible icon is
    /// left.
    /// </summary>
    internal bool MoveDtIcon(DesktopPanel.EDtIconMove dir, int move, bool right)
    {
      if (dir == DesktopPanel.EDtIconMove.None)
        return false;
      int[] selectedItems = DesktopPanel.DtIcon.SelectedItems();
      int length = selectedItems.Length;
      // Moving every icon asks for confirmation first when the lineup warning is enabled.
      bool flag = length == 0;
      if (flag && DesktopPanel.oSave.DtIcon.WarnLineup && this.WarnDtIconLineUpCancel(length))
        return false;
      if (this.MsgDtIconArrangeSnapIf("アイコンを指定の位置に移動することが") == DialogResult.Cancel)
        return false;
      int count = DesktopPanel.DtIcon.Count;
      List<CDesktopIcon> cdesktopIconList = new List<CDesktopIcon>();
      int val1 = 0;
      int val2 = 0;
      int posX;
      int num1;
      // For name-below layouts, item 0's image-to-item offset converts image positions to item
      // positions; with names to the right the offset stays 0.
      if (!right)
      {
        DesktopPanel.DtIcon.GetPosition(0, out posX, out num1);
        DesktopPanel.DtIcon.GetPositionImage(0, out int num3, out int num4);
        val1 = num3 - posX;
        val2 = num4 - num1;
      }
      for (int index = 0; index < (flag ? count : length); ++index)
      {
        int num5 = flag ? index : selectedItems[index];
        string name = DesktopPanel.DtIcon.GetName(num5);
        // Icons in loHideIcon are left out, so hidden icons keep their hide position.
        if (DesktopPanel.loHideIcon.Find((Predicate<CDesktopIcon>) (i => i.Name == name)) == null)
        {
          DesktopPanel.DtIcon.GetPositionImage(num5, out int num6, out int num7);
          cdesktopIconList.Add(new CDesktopIcon()
          {
            Index = num5,
            Name = name,
            X = num6 - val1,
            Y = num7 - val2
          });
        }
      }
      if (cdesktopIconList.Count == 0)
        return false;
      // The first icon sets both bounds; the else-if is enough because a value below the minimum
      // cannot also be above the maximum.
      int val1_1 = cdesktopIconList[0].X;
      int num9 = cdesktopIconList[0].Y;
      int val2_1 = cdesktopIconList[0].X;
      int num10 = cdesktopIconList[0].Y;
      for (int index = 1; index < cdesktopIconList.Count; ++index)
      {
        CDesktopIcon cdesktopIcon = cdesktopIconList[index];
        if (cdesktopIcon.X < val1_1)
          val1_1 = cdesktopIcon.X;
        else if (cdesktopIcon.X > val2_1)
          val2_1 = cdesktopIcon.X;
        if (cdesktopIcon.Y < num9)
          num9 = cdesktopIcon.Y;
        else if (cdesktopIcon.Y > num10)
          num10 = cdesktopIcon.Y;
      }
      int num11;
      // Up and Down change only Y and Left and Right only X; Right with move 48 gives a step of
      // (48, 0).
      switch (dir)
      {
        case DesktopPanel.EDtIconMove.Up:
          num11 = -move;
          break;
        case DesktopPanel.EDtIconMove.Down:
          num11 = move;
          break;
        default:
          num11 = 0;
          break;
      }
      int num12 = num11;
      int num13;
      switch (dir)
      {
        case DesktopPanel.EDtIconMove.Left:
          num13 = -move;
          break;
        case DesktopPanel.EDtIconMove.Right:
          num13 = move;
          break;
        default:
          num13 = 0;
          break;
      }
      int num14 = num13;
      this.GetDtIconSize(right, 3, out int width, out int height);
      if (this.WarnDtIconOutAreaCancel(val1_1, num9, val2_1, num10, width, height, num14, num12))
        return false;
      // The operation label takes the character at position (int)dir, so the order of this string
      // must follow the numeric values of EDtIconMove.
      string str = "移動 " + "-上下左右".Substring((int) dir, 1) + "へ";
      // Positions are saved before anything moves, so lineup-back can restore them.
      DesktopPanel.CLineupBack.Save(cdesktopIconList.ToArray(), str);
      bool flag1 = DesktopPanel.DtIcon.Visible && !this.IsBitDtIconShowChange(DesktopPanel.EIconShPrc.Move);
      if (flag1)
        DesktopPanel.DtIcon.Hide();
      foreach (CDesktopIcon cdesktopIcon in cdesktopIconList)
        DesktopPanel.DtIcon.SetPositionImage(cdesktopIcon.Index, cdesktopIcon.X + num14 + val1, cdesktopIcon.Y + num12 + val2);
      if (flag1)
        DesktopPanel.DtIcon.Show();
      // An optional layout refresh runs after all positions are set.
      if (DesktopPanel.oSave.DtIcon.RefreshLayout)
        DesktopPanel.DtIcon.Refresh();
      return true;
    }

    /// <summary>
    /// Copies modified and created times, size text, size and type from the desktop folder's item
    /// list into each icon, matched by name.
    /// </summary>
    private void SetShellDtFolderInfo(CDesktopIcon[] icons)
    {
      List<Program.CDtItemInfo> dtFolderItemsInfo = Program.GetDtFolderItemsInfo();
      foreach (CDesktopIcon cdesktopIcon in icons)
      {
        string name = cdesktopIcon.Name;
        Program.CDtItemInfo cdtItemInfo = dtFolderItemsInfo.Find((Predicate<Program.CDtItemInfo>) (i => i.Name == name));
        // An icon without a folder entry gets MinValue dates, null text and size -1, which
        // IconSortValue shows as empty.
        if (cdtItemInfo == null)
        {
          cdesktopIcon.Modify = DateTime.MinValue;
          cdesktopIcon.Create = DateTime.MinValue;
          cdesktopIcon.SizeText = (string) null;
          cdesktopIcon.Size = -1L;
          cdesktopIcon.ItemType = (string) null;
        }
        else
        {
          cdesktopIcon.Modify = cdtItemInfo.Modify;
          cdesktopIcon.Create = cdtItemInfo.Create;
          cdesktopIcon.SizeText = cdtItemInfo.SizeText;
          cdesktopIcon.Size = cdtItemInfo.Size;
          cdesktopIcon.ItemType = cdtItemInfo.ItemType;
        }
      }
    }

    /// <summary>
    /// Returns the text shown for one icon under a sort key; with a null key it builds a multi-line
    /// detail of index, position, distance, dates, size and type.
    /// </summary>
    private static string IconSortValue(CDesktopIcon icon, DesktopPanel.EDtIconSort? sort)
    {
      string str;
      int x = 0;
      DesktopPanel.EDtIconSort? nullable = sort;
      if (!nullable.HasValue)
      {
        // For hidden icons the Y value comes from the loHideIcon entry when one exists; X stays
        // the icon's own.
        CDesktopIcon cdesktopIcon = icon.Hide ? DesktopPanel.loHideIcon.Find((Predicate<CDesktopIcon>) (h => h.Name == icon.Name)) ?? icon : icon;
        x = cdesktopIcon.Y;
        // Distance from the origin: X 300 and Y 400 give 500.0.
        double num = Math.Sqrt((double) (icon.X * icon.X + x * x));
        string str2 = !(icon.Modify < DesktopPanel.DateTimeMin) ? icon.Modify.ToString("yyyy/MM/dd HH:mm:ss") : (string) null;
        string str3 = !(icon.Create == DateTime.MinValue) ? icon.Create.ToString("yyyy/MM/dd HH:mm:ss") : (string) null;
        string str4 = string.IsNullOrEmpty(icon.SizeText) ? (string) null : icon.SizeText;
        string str5 = string.IsNullOrEmpty(icon.ItemType) ? (string) null : icon.ItemType;

        str = string.Format("登録番号 {0}\r\n位置 {1}, {2}\r\n距離 {3:#,0.0}\r\n", new object[4]
        {
        (object) icon.Index,
        (object) icon.X,
        (object) x,
        (object) num
        }) + "更新日時 " + str2 + "\r\n作成日時 " + str3 + "\r\nサイズ " + str4 + "\r\n種類 " + str5;
      }
      else
      {
        DesktopPanel.EDtIconSort eDtIconSort = sort.Value & ~DesktopPanel.EDtIconSort.Descend;
        // Only the Y and Distance keys need the hidden-icon lookup, because only they use the Y
        // value.
        if (eDtIconSort == DesktopPanel.EDtIconSort.Y || eDtIconSort == DesktopPanel.EDtIconSort.Distance)
        {
          CDesktopIcon cdesktopIcon = icon.Hide ? DesktopPanel.loHideIcon.Find((Predicate<CDesktopIcon>) (h => h.Name == icon.Name)) ?? icon : icon;
          x = cdesktopIcon.Y;
        }
        switch (eDtIconSort)
        {
          case DesktopPanel.EDtIconSort.Index:
            str = icon.Index.ToString();
            break;
          case DesktopPanel.EDtIconSort.Name:
            str = icon.Name;
            break;
          case DesktopPanel.EDtIconSort.X:
            str = icon.X.ToString("#,0");
            break;
          case DesktopPanel.EDtIconSort.Y:
            str = x.ToString("#,0");
            break;
          case DesktopPanel.EDtIconSort.Distance:
            str = Math.Sqrt((double) (icon.X * icon.X + x * x)).ToString("#,0.0");
            break;
          case DesktopPanel.EDtIconSort.Modify:
            str = !(icon.Modify < DesktopPanel.DateTimeMin) ? icon.Modify.ToString("yyyy/MM/dd HH:mm:ss") : (string) null;
            break;
          case DesktopPanel.EDtIconSort.Create:
            str = !(icon.Create == DateTime.MinValue) ? icon.Create.ToString("yyyy/MM/dd HH:mm") : (string) null;
            break;
          case DesktopPanel.EDtIconSort.Size:
            // An empty size or type text becomes null, the same as a missing value.
            str = icon.SizeText;
            if (string.IsNullOrEmpty(str))
            {
              str = (string) null;
              break;
            }
            break;
          case DesktopPanel.EDtIconSort.Type:
            str = icon.ItemType;
            if (string.IsNullOrEmpty(str))
            {
              str = (string) null;
              break;
            }
            break;
          default:
            str = (string) null;
            break;
        }
      }
      return str;
    }

    #endregion DesktopIcon
  }
}
