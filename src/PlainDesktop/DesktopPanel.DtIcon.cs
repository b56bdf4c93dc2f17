/*
 * Builds the desktop-icon context submenus, lines desktop icons up vertically, horizontally or
 * diagonally, snaps them to a grid, and undoes those moves. Icon snapshots come from
 * GetNameAndPositionAll as CDesktopIcon arrays, and moves go through DtIcon.SetPosition. The
 * lineup and grid code store the pre-move positions in CLineupBack, and BackLineupFitGridDtIcon
 * restores them later. CompareIcon orders icons both for the menu lists and for the lineup. The
 * menu click handlers change the saved sort or grid mode in oSave.DtIcon and then call
 * SetMenuIconHideAndSelect again to rebuild the lists.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Library;

namespace PlainDesktop
{
  partial class DesktopPanel : Form
  {
    /// <summary>
    /// コンテキストメニューのアイコン非表示に関するタグ付きTSMIの作成と
    /// コンテキストメニューのアイコン選択に関する個別TSMIの作成
    /// </summary>
    /// <param name="icons">判らなくて新規取得しなければならないときだけnullを渡す</param>
    private void SetMenuIconHideAndSelect(CDesktopIcon[] icons)
    {
      // cur is true when no IconHideDesktop object exists. In that case the live desktop (DtIcon)
      // is queried; otherwise the snapshot and flags held by IconHideDesktop are used.
      bool cur = IconHideDesktop == null;
      EDtIconSort sort = oSave.DtIcon.MenuSort;
      // ShowMenuSortValue set to true forces a sort value beside each item, and false suppresses
      // it. Left null, a value is shown for every sort except Name.
      bool sortV = oSave.DtIcon.ShowMenuSortValue.GetValueOrDefault()
        || (!oSave.DtIcon.ShowMenuSortValue.HasValue && sort != EDtIconSort.Name);

      // IconHideDesktop's snapshot is filled once from the live desktop here, and later calls
      // reuse it instead of re-reading.
      if (!cur && IconHideDesktop.Icons == null)
      {//ソートやアイコン数の表示のためにここで保存しておく
        IconHideDesktop.Icons = GetNameAndPositionAll();
      }
      if (icons == null)
      {
        icons = cur ? GetNameAndPositionAll() : IconHideDesktop.Icons;
      }

      // Shell folder data is loaded only when the sort needs it or sort values will be displayed.
      if ((sort & EDtIconSort.NeedShellInfo) != 0 || oSave.DtIcon.ShowMenuSortValue.GetValueOrDefault()
        || (!oSave.DtIcon.ShowMenuSortValue.HasValue && sort != EDtIconSort.Name))
      {
        SetShellDtFolderInfo(icons);
      }

      bool showIcon = cur ? DtIcon.Visible : IconHideDesktop.ShowIcon;
      bool rightName = cur ? DtIcon.IsNameRight() : IconHideDesktop.IconNameRight;
      // Lists can be built only while icons are shown and at least one icon exists.
      bool enhide = showIcon && icons != null && icons.Length != 0;
      bool hide = oSave.DtIcon.Hide & enhide;
      tsmiIconHide.Enabled = hide;
      // The select list exists only for the live desktop and only when the setting allows it. Its
      // visibility follows the setting, while its enabled state follows enhide.
      bool select = oSave.DtIcon.ShowMenuSelect & cur;
      tsmiIconSelect.Visible = select;
      tsmiIconSelect.Enabled = enhide;
      select &= enhide;
      // Nothing has been suspended yet, so returning here needs no ResumeLayout.
      if (!(hide | select))
        return;

      // Each SuspendLayout here is paired with a ResumeLayout at the end under the same
      // hide/select flag.
      if (hide)
      {
        tsmiIconHide.DropDown.SuspendLayout();
        tsmiIconSort.DropDown.SuspendLayout();
      }
      if (select)
      {
        tsmiIconSelect.DropDown.SuspendLayout();
        tsmiIconSlSort.DropDown.SuspendLayout();
      }

      int selcount = 0;
      int[] curSel = null;
      if (cur)
      {
        // curSel holds desktop item indexes and is matched against icon.Index further down.
        curSel = DtIcon.SelectedItems();
        selcount = curSel.Length;
        if (select)
        {
          // Only the text before the first space is kept, so a count such as " 3/20" appended by
          // an earlier call is replaced rather than stacked.
          string name = MenuText(tsmiIconSelect, out string accKey);
          int ind = name.IndexOf(value: ' ');
          if (0 <= ind)
            name = name.Substring(startIndex: 0, length: ind);
          tsmiIconSelect.Text = name + " " + selcount.ToString() + "/" + icons.Length.ToString() + " " + accKey;
        }
        else
        {
          // Without the select list, a tooltip reports the selection instead: the icon's name for
          // one, "count/total" for several, and no tooltip for none.
          tsmiIconSwSelected.Enabled = selcount > 0;
          string tip = selcount == 1 ? "選択アイコン " + DtIconNameText(icons[curSel[0]].Name)
            : selcount == 0 ? null : "選択アイコン数 " + selcount.ToString() + "/" + icons.Length.ToString();
          TipA.SetTooltip(tsmiIconSwSelected, tip);
        }
      }
      // enhide is reused here and now means only that the list is non-empty.
      enhide = icons.Length != 0;
      tsmiIconAll.Enabled = enhide;
      if (select)
        tsmiIconSelectAll.Enabled = enhide;

      // The array is sorted in place, so a passed-in array such as IconHideDesktop.Icons is
      // reordered as well. curr is false, so hidden icons are compared by their own Y.
      Array.Sort(icons,
        delegate (CDesktopIcon a, CDesktopIcon b)
        {
          return CompareIcon(a, b, oSave.DtIcon.MenuSort, curr: false);
        });

      // The first four hide-menu entries and the first three select-menu entries are fixed items.
      // Icon i goes into slot i+4 or i+3 respectively.
      var mcoll = tsmiIconHide.DropDownItems;
      var scoll = select ? tsmiIconSelect.DropDownItems : null;

      int cntHIcon = 0;
      int nSnInner = 0;
      int iW = 0;
      int iH = 0;
      Rectangle wa = new Rectangle(0, 0, 0, 0);

      // The work area and icon size are needed only for the overflow check on the live desktop.
      if (cur && icons != null && icons.Length != 0)
      {
        wa = Screen.FromControl(this).WorkingArea;
        GetDtIconSize(rightName, oSave.DtIcon.NameLines, out iW, out iH);
      }
      bool keyAcc = Program.oSave.MenuAccessKey == EAccessKey.Full;
      // A null ShowMenuSortValue turns on the margin mode of TextSortMrgn.
      bool margin = !oSave.DtIcon.ShowMenuSortValue.HasValue;
      for (int i = 0; i < icons.Length; ++i)
      {
        var icon = icons[i];
        // Each "&" is doubled so the menu shows it literally instead of treating it as an
        // access-key marker. The name is then capped by DtIconNameText.
        string name = DtIconNameText(icon.Name.Replace(oldValue: "&", newValue: "&&"));
        // When ShowMenuSortValue is explicitly true, IconSortValue receives a null sort; otherwise
        // it receives the current menu sort.
        string sortVal = !sortV ? null : IconSortValue(icon, oSave.DtIcon.ShowMenuSortValue.GetValueOrDefault() ? default(EDtIconSort?) : sort);
        if (keyAcc)
          name += Util.Ack(i, "1234567890BCDFGHIJKLMNOPQRTUVWXYZ");
        if (hide)
        {
          // i grows by one per pass, so adding at most one item keeps slot i+4 valid. Existing
          // items are reused.
          if (i + 4 >= mcoll.Count)
            mcoll.Add(new ToolStripMenuItem());
          ToolStripMenuItem mtsmi = (ToolStripMenuItem)mcoll[i + 4];
          mtsmi.Text = name;
          mtsmi.Tag = icon;
          CheckState cs = icon.Hide ? CheckState.Checked : CheckState.Unchecked;
          string tip = null;
          // A visible icon whose bounds leave the work area gets an Indeterminate check and an
          // explanatory tip, and it is counted in nSnInner. For example, with a work area 1920
          // wide, iW 76 and X 1900, 1900+76 > 1920, so the icon is marked.
          if (cur && !icon.Hide)
          {
            if (icon.X < wa.Left || icon.X + iW > wa.Right || icon.Y < wa.Top || icon.Y + iH > wa.Bottom)
            {//はみ出したアイコンを画面右下に退避して操作できるようにする用
              tip = "はみ出したアイコンを画面右下に" + "\r\n" + "移動して操作できるようにします。";
              cs = CheckState.Indeterminate;
              ++nSnInner;
            }
          }
          mtsmi.CheckState = cs;
          TipA.SetTooltip(mtsmi, tip);
          if (icon.Hide)
            ++cntHIcon;
          mtsmi.Visible = true;
          mtsmi.TextSortMrgn(sortVal, margin);
        }
        if (select)
        {
          if (i + 3 >= scoll.Count)
            scoll.Add(new ToolStripMenuItem());
          ToolStripMenuItem stsmi = (ToolStripMenuItem)scoll[i + 3];
          stsmi.Text = name;
          stsmi.Tag = icon;
          // The item is checked when the icon's desktop index is among the selected indexes.
          int j = Array.FindIndex(curSel, s => s == icon.Index);
          stsmi.Checked = j >= 0;
          stsmi.Visible = true;
          stsmi.TextSortMrgn(sortVal, margin);
        }
      }

      //アイコンのあるメニュー初期化し終わっていないものがあれば非表示に戻す
      int num = icons.Length + 4;
      // Items beyond the current icon count, left over from an earlier call with more icons, are
      // hidden rather than removed.
      while (num < mcoll.Count)
        mcoll[num++].Visible = false;
      if (select)
      {
        num = icons.Length + 3;
        while (num < scoll.Count)
          scoll[num++].Visible = false;
      }

      // The title becomes base text plus the hidden count, the shown count and, if any, the
      // overflow count. For example, 20 icons with 3 hidden and 2 overflowing gives "3(表示 17) はみ出し
      // 2".
      string text = MenuText(tsmiIconHide, out string acckey);
      int indx = text.IndexOf(' ');
      if (0 <= indx)
        text = text.Substring(startIndex: 0, length: indx);
      if (hide)
        text += " " + (showIcon && icons != null ? cntHIcon.ToString() + "(表示 " + (icons.Length - cntHIcon).ToString() + ")" + (0 != nSnInner ? " はみ出し " + nSnInner.ToString() : null) : null);
      tsmiIconHide.Text = text + " " + acckey;
      if (hide)
      {
        tsmiIconHide.DropDown.ResumeLayout();
        tsmiIconSort.DropDown.ResumeLayout();
        tsmiIconHide.DropDown.Invalidate();
        tsmiIconSort.DropDown.Invalidate();
      }
      if (select)
      {
        tsmiIconSelect.DropDown.ResumeLayout();
        tsmiIconSlSort.DropDown.ResumeLayout();
        tsmiIconSelect.DropDown.Invalidate();
        tsmiIconSlSort.DropDown.Invalidate();
      }
    }

    private void LoHideIconRemoveNotExist(CDesktopIcon[] cur)
    {
      // The loop runs backwards so RemoveAt does not shift entries not yet visited. A remembered
      // hidden icon is dropped when no icon in cur has the same name; matching is by name only.
      for (int i = loHideIcon.Count - 1; 0 <= i; --i)
      {
        string name = loHideIcon[i].Name;
        if (Array.Find(cur, d => d.Name == name) == null)
          loHideIcon.RemoveAt(i);
      }
    }

    private string DtIconNameText(string name)
    {
      // Passes a 28-character limit and "…" as the marker to Util.sLimit.
      return Util.sLimit(name, 28, "…");
    }
    private string DtIconImageSizeText(int size)
    {
      string sz1 = "画像サイズ";
      // The size is shown only when positive, and "(&Z)" is added unless access keys are turned
      // off.
      if (size > 0) { sz1 += "  " + size.ToString(); }
      if (Program.oSave.MenuAccessKey != EAccessKey.None) { sz1 += " (&Z)"; }
      return sz1;
    }

    private void LineupDesktopIcon(EDtIconLineup lineup, EDtIconLineupOpt opt)
    {
      // Only one of divide, group or justify can be true, since each compares the same option.
      bool divide = opt == EDtIconLineupOpt.Divide;
      bool group = opt == EDtIconLineupOpt.Group;
      bool justify = opt == EDtIconLineupOpt.Justify;

      int[] selected = DtIcon.SelectedItems();
      int selnum = selected.Length;
      // The whole desktop is targeted when at most 1 icon is selected, or at most 2 for the
      // diagonal lineup.
      bool tgAll = selnum <= (lineup == EDtIconLineup.Naname ? 2 : 1);
      EDtIconSort iconSort = oSave.DtIcon.LineupSort;

      if (tgAll && oSave.DtIcon.WarnLineup && WarnDtIconLineUpCancel(selnum))
        return;
      if (MsgDtIconArrangeSnapIf("アイコンを整列することが") == DialogResult.Cancel)
        return;

      // A fresh snapshot is taken; selected indexes are used directly as positions in this array.
      CDesktopIcon[] icons = GetNameAndPositionAll();
      if ((iconSort & EDtIconSort.NeedShellInfo) != 0)
        SetShellDtFolderInfo(icons);

      //非表示ではないアイコンのインデックス
      List<int> ascIcons = new List<int>();
      // Hidden icons are excluded whether all icons or only the selection is targeted.
      if (tgAll)
      {
        for (int i = 0; i < icons.Length; ++i)
        {
          if (!icons[i].Hide)
            ascIcons.Add(i);
        }
      }
      else
      {
        foreach (var val in selected)
        {
          if (!icons[val].Hide)
            ascIcons.Add(val);
        }
      }
      if (ascIcons.Count == 0)
        return;

      // This first sort picks the anchor. For Yoko it is the leftmost icon, then the topmost;
      // otherwise the topmost, then the leftmost. Ties fall back to array index so the order is
      // total.
      ascIcons.Sort(
        delegate (int a, int b)
        {
          CDesktopIcon sa = icons[a], sb = icons[b];
          int clp = 0;
          if (lineup == EDtIconLineup.Yoko)
          {
            clp = sa.X - sb.X;
            if (clp != 0)
              return clp;
            else
              clp = sa.Y - sb.Y;
          }
          else//縦横は同じ動作、斜めは縦横どちらでも行けるので縦を
          {
            clp = sa.Y - sb.Y;
            if (clp != 0)
              return clp;
            else
              clp = sa.X - sb.X;
          }
          if (clp != 0)
            return clp;

          return a - b;
        });

      // The anchor's position (oX, oY) is the origin of the layout. hX and hY give the offset from
      // the icon position to its item bounds rectangle, and are used for work-area tests.
      int iLeftTop = ascIcons[index: 0];
      var curInfo = icons[iLeftTop];
      Rectangle wa = Screen.FromControl(this).WorkingArea;
      Library.NativeMethods.RECT rct = DtIcon.GetRect(iLeftTop, Library.DesktopIcon.ECode.LVIR_BOUNDS);

      bool rightName = DtIcon.IsNameRight();
      int iW = 0, iH = 0;
      GetDtIconSize(rightName, oSave.DtIcon.NameLines, out iW, out iH);

      int oX = curInfo.X;
      int oY = curInfo.Y;
      int hX = rct.Left - oX;
      int hY = rct.Top - oY;

      double sX = 0d, sY = 0d;
      int dx = 0, dy = 0, line = 0, grLine = 0;
      bool tate = lineup == EDtIconLineup.Tate;

      int max = ascIcons.Count - 1;
      var maxData = icons[ascIcons[max]];

      // Divide spreads icons evenly from the anchor to the last icon of the first sort. For
      // example, X 100 to 700 with 4 icons gives max 3 and sX 200, so the icons land at 100, 300,
      // 500 and 700.
      if (divide)
      {
        sX = (icons[ascIcons[max]].X - oX) / (double)max;
        sY = (icons[ascIcons[max]].Y - oY) / (double)max;
      }
      else
      {
        GetIconDistance(null, null, out dx, out dy);
        // The diagonal slope sX is the horizontal shift per dy step. For example, the last icon
        // 300 right and 600 below with dy 100 gives 50. When the last icon shares oY, sX is dx.
        if (lineup == EDtIconLineup.Naname)
          sX = icons[ascIcons[max]].Y == oY ? dx : (icons[ascIcons[max]].X - oX) / (double)(icons[ascIcons[max]].Y - oY) * dy;

        // Group mode picks the column count x whose i-by-x block, measured in dy and dx, is
        // closest to square. For 10 icons with dx=dy=100: i=1 gives ratio 10, i=2 gives 2.5, i=3
        // (x=4) gives 1.33 and is kept, so 4 icons per row, or ceil(10/4)=3 per column for
        // vertical and diagonal.
        if (group)
        {
          int l = ascIcons.Count;
          decimal minval = decimal.MaxValue;
          int ggLine = 0;
          for (int i = 1; i <= l; ++i)
          {
            int x = (int)Math.Ceiling((decimal)l / i);
            int a, b;
            a = i * dy; b = x * dx;
            decimal value = a < b ? (decimal)b / a : (decimal)a / b;
            if (value < minval)
            {
              minval = value;
              ggLine = x;
            }
          }
          grLine = tate || lineup == EDtIconLineup.Naname ? (int)Math.Ceiling((decimal)l / ggLine) : ggLine;
        }
      }

      //移動順序(ソート移動の際に移動先が移動対象アイコンの配置位置と重なって移動後に移動先を再チェックして移動しないと無駄に移動量が多くなる)
      ascIcons.Sort(delegate (int a, int b) { return CompareIcon(icons[a], icons[b], iconSort, true); });

      // lsBack stays null during the test pass, because only the real pass (test false) adds to
      // it. It is created just before that pass.
      var lsBack = (List<CDesktopIcon>)null;
      int luCount = 0;
      bool walk = false;
      // walk records whether any target is already outside the work area. If so, the out-of-area
      // warning is skipped later.
      for (int i = 0; i < ascIcons.Count && !walk; ++i)
      {
        var data = icons[ascIcons[i]];
        int x = data.X + hX;
        int y = data.Y + hY;
        walk = x < wa.Left || x + iW > wa.Right || y < wa.Top || y + iH > wa.Bottom;
      }
      // hide says whether the desktop is hidden during moves. It is hidden lazily before the first
      // real move and shown again afterwards.
      bool hided = false, hide = !IsBitDtIconShowChange(EIconShPrc.Lineup);
      // With test true the closure only computes slots and reports whether all of them fit. With
      // false it also moves the icons and records them. Both passes leave the row or column count
      // in line.
      var DoLineup = new dlgLineup(
        delegate (bool test)//bool=Check Only
        {
          bool outArea = false;
          int xcp = oX;
          int ycp = oY;

          int ckcnt = 0;
          line = 1;

          if (!test)
          {//整列前の表示位置を記憶して移動しているアイコンのみを戻すためにUndoに使う
            // After the second sort, the first icon in sort order takes the anchor position, so a
            // move is counted if that icon is not the original anchor.
            iLeftTop = ascIcons[0];
            curInfo = icons[iLeftTop];
            lsBack.Add(curInfo);
            if (xcp != curInfo.X || ycp != curInfo.Y)
            {
              DtIcon.SetPosition(iLeftTop, xcp, ycp);
              ++luCount;
            }
          }

          int ygcp = 0;
          for (int i = 1; i < ascIcons.Count; ++i)
          {
            int iAscd = ascIcons[i];
            curInfo = icons[iAscd];
            // In group mode, ygcp counts up and resets to 0 on reaching grLine, which forces a
            // wrap. With grLine 3, steps 1 and 2 continue and step 3 wraps.
            bool gr = group && (++ygcp >= grLine ? (ygcp = 0) == 0 : false);

            // Each icon goes dy further down. On a group wrap, or when the bottom (the top for
            // negative dy) leaves the work area, it restarts at oY one column of dx over.
            if (lineup == EDtIconLineup.Tate)
            {
              if (divide)
                ycp = oY + (int)(sY * i);
              else if (justify)
              {
                // Justify keeps each icon's own Y and aligns it to the anchor's X.
                xcp = oX;
                ycp = curInfo.Y;
              }
              else
              {
                ycp += dy;
                if (gr || (!group && (dy < 0 ? ycp + hY < wa.Top : ycp + hY + iH > wa.Bottom)))
                {
                  ++line;
                  ycp = oY;
                  xcp += dx;
                }
              }
            }
            else if (lineup == EDtIconLineup.Yoko)
            {
              if (divide)
                xcp = oX + (int)(sX * i);
              else if (justify)
              {
                // Justify keeps each icon's own X and aligns it to the anchor's Y.
                xcp = curInfo.X;
                ycp = oY;
              }
              else
              {
                // Each icon goes dx further along. On a wrap it restarts at oX one row of dy
                // lower.
                xcp += dx;
                if (gr || (!group && (dx < 0 ? xcp + hX < wa.Left : xcp + hX + iW > wa.Right)))
                {
                  ++line;
                  xcp = oX;
                  ycp += dy;
                }
              }
            }
            else
            {
              ++ckcnt;
              if (divide)
              {
                xcp = oX + (int)(sX * i);
                ycp = oY + (int)(sY * i);
              }
              else
              {
                ycp += dy;
                if (gr || (!group && (dy < 0 ? ycp + hY < wa.Top : ycp + hY + iH > wa.Bottom)))
                {
                  ++line;
                  ckcnt = 0;
                  ycp = oY;
                }
                xcp = oX + (int)(sX * ckcnt + dx * (line - 1));
              }
            }

            // The return value inverts outArea, so true means every slot fits.
            if (!outArea)
            {
              // Once one slot is out of the area, later slots are no longer checked.
              int x = xcp + hX;
              int y = ycp + hY;
              outArea = x < wa.Left || x + iW > wa.Right || y < wa.Top || y + iH > wa.Bottom;
            }

            if (!test)
            {
              // Every target is recorded, moved or not, so the undo list covers the whole group.
              lsBack.Add(curInfo);
              if (xcp != curInfo.X || ycp != curInfo.Y)
              {
                if (hide && !hided)
                { DtIcon.Hide(); hided = true; }
                DtIcon.SetPosition(iAscd, xcp, ycp);
                ++luCount;
              }
            }
          }
          return !outArea;
        }
      );

      if (divide)
      {
        if (oX == maxData.X && oY == maxData.Y
          && MsgBoxA.MBox(this, "アイコンが同一位置に重なります。", MsgBoxA.MBBtns.OKCancel) != DialogResult.OK)
          return;
      }
      else
      {
        // A dry run warns when some slot would leave the work area, unless an icon was already
        // outside before the lineup.
        var okLup = DoLineup(true);
        if (!okLup && !walk)
        {
          if (oSave.DtIcon.WarnOutArea)
          {
            if (WarnDtIconOutAreaCancel())
              return;
          }
          else
            ShowInfoTipPanel(text: "はみ出すアイコンがあります。");
        }
        // line comes from the dry run. Group mode is exempt because it wraps by design.
        if (line != 1 && oSave.DtIcon.WarnMultiLine && !group)
        {
          string message = line.ToString() + " 列になります。" + "\r\n" +
            "今後、複数行になることを許容して、この表示を省略しますか？" + "\r\n\r\n" +
            "［はい(Y)］複数行を許容して、今後この表示を省略する" + "\r\n" +
            "［いいえ(N)］複数行を許容して、毎回この表示をする" + "\r\n" +
            "［キャンセル］キャンセルする";
          DialogResult dlgval = MsgBoxA.MBox(this, message, MsgBoxA.MBBtns.YesNoCancel, MsgBoxA.MBDBtn.Bt2);
          if (dlgval == DialogResult.Yes)
          {
            oSave.DtIcon.WarnMultiLine = false;
            SetToolStripItem(tsmiDtIconWarn);
          }
          else if (dlgval != DialogResult.No)
            return;
        }
      }

      lsBack = new List<CDesktopIcon>();
      DoLineup(false);
      if (hided)
        DtIcon.Show();

      // Undo data is saved only when something moved, and it is labelled with the lineup
      // direction.
      if (luCount != 0)
      {
        string by = lineup == EDtIconLineup.Tate ? "縦に整列"
          : lineup == EDtIconLineup.Yoko ? "横に整列" : lineup == EDtIconLineup.Naname ? "斜めに整列" : "?";
        CLineupBack.Save(lsBack.ToArray(), by);
      }
      else
        ShowInfoTipPanel("既に整列しています。");
    }
    /// <summary>
    /// Returns true only when the dialog result is neither Yes nor No. Yes also turns this warning
    /// off for the future.
    /// </summary>
    private bool WarnDtIconLineUpCancel(int count)
    {
      CloseDtIconMenuAndTip();
      bool cancel = false;
      string message = "対象のアイコンが";
      if (count != 0)
        message += " " + count.ToString() + " つしか";
      message += "選択されていません。" + "\r\n" +
        "今後このように選択数が少ない場合、すべて(非表示を除く)を対象にして、この表示を省略しますか？" + "\r\n\r\n" +
        "［はい(Y)］すべてを対象にして、今後この表示を省略する" + "\r\n" +
        "［いいえ(N)］すべてを対象にして、毎回この表示をする" + "\r\n" +
        "［キャンセル］キャンセルする";
      DialogResult question = MsgBoxA.MBox(message, MsgBoxA.MBBtns.YesNoCancel, MsgBoxA.MBDBtn.Bt2);
      if (question == DialogResult.Yes)
      {
        oSave.DtIcon.WarnLineup = false;
        SetToolStripItem(tsmiDtIconWarn);
      }
      else if (question != DialogResult.No)
        cancel = true;
      return cancel;
    }
    private void BackDtIconLineupAndTip()
    {
      string text;
      if (CLineupBack.Icons == null)
        text = "整列や格子に合わせて移動を戻すための記憶は" + "\r\n" + "空です。消去されたか、まだ整列や格子に合わ" + "\r\n" + "せて移動を実行していません。";
      else
      {
        // The count is read before BackLineupFitGridDtIcon, because that call replaces
        // CLineupBack.Icons. A partial restore reads like "3/5".
        int gCnt = CLineupBack.Icons.Length;
        text = Util.sDateTimeSimple(CLineupBack.Date, DateTime.Now, false, false, false, true) + " 「" + CLineupBack.By + "」での" + "\r\n";
        int bcount = BackLineupFitGridDtIcon();//座標リストと移動先座標が同じならここではカウントされない
        text += bcount == 0 ? "戻すアイコンはありません。" + "\r\n" + "位置は変わっていません。" :
          bcount.ToString() + (bcount == gCnt ? null : "/" + gCnt.ToString()) + " アイコンを戻しました。";
      }
      ShowInfoTipPanel(text);
    }
    private int BackLineupFitGridDtIcon()
    {
      //非表示アイコンの復元についてここでは特に考慮しない
      int bcount = 0;
      if (CLineupBack.Icons == null)
        return bcount;

      // rls collects the positions from before this restore, because all was read before any
      // SetPosition. Saving them makes the next undo return the icons to where they were, and the
      // list is cleared if no icon name was found.
      List<CDesktopIcon> rls = new List<CDesktopIcon>();
      CDesktopIcon[] all = GetNameAndPositionAll();
      bool wasKeptShow = !IsBitDtIconShowChange(EIconShPrc.BackLineupFit);
      bool wasHide = false;
      foreach (var d in CLineupBack.Icons)
      {
        //アイコンの名前が変わっているときを考慮して、見つからないときは無視する
        int index = Array.FindIndex(all, ic => ic.Name == d.Name);
        if (index != -1)
        {
          rls.Add(all[index]);
          DtIcon.GetPosition(index, out int x, out int y);
          if (d.X != x || d.Y != y)
          {
            if (wasKeptShow && !wasHide)
            { DtIcon.Hide(); wasHide = true; }
            DtIcon.SetPosition(index, d.X, d.Y);
            ++bcount;
          }
        }
      }
      if (wasHide)
        DtIcon.Show();

      if (rls.Count == 0)
        CLineupBack.Icons = null;
      else
        CLineupBack.Save(rls.ToArray(), MenuText(tsmiIconLineupBack));
      return bcount;
    }

    /// <summary>
    /// アイコンのソートで使用
    /// </summary>
    private static int CompareIcon(CDesktopIcon a, CDesktopIcon b, EDtIconSort iconSort, bool curr)
    {
      int getY(CDesktopIcon icon)
      {
        // For comparisons with curr true, a hidden icon uses the Y remembered in loHideIcon under
        // its name, falling back to its own Y.
        return curr && icon.Hide ? (loHideIcon.Find(h => h.Name == icon.Name) ?? icon).Y : icon.Y;
      }

      // Descend is stripped to pick the key and applied at the end by negating the result.
      EDtIconSort sortVal = iconSort & ~EDtIconSort.Descend;
      int result = 0;
      int ay = 0, by = 0;
      switch (sortVal)
      {
        case EDtIconSort.X:
        case EDtIconSort.Y:
        case EDtIconSort.Distance:
          ay = getY(a);
          by = getY(b);
          break;
      }

      switch (sortVal)
      {
        case EDtIconSort.Index:
          result = a.Index - b.Index;
          break;
        case EDtIconSort.Name:
          result = Library.NativeMethods.StrCmpLogicalW(a.Name, b.Name);
          break;
        case EDtIconSort.X:
          result = a.X - b.X;
          if (result == 0)
            result = ay - by;
          break;
        case EDtIconSort.Y:
          result = ay - by;
          if (result == 0)
            result = a.X - b.X;
          break;
        case EDtIconSort.Distance:
          // Compares squared distances from (0,0). For example, (3,4) and (5,0) both give 25, and
          // the Y tie-break puts (5,0) first.
          result = a.X * a.X + ay * ay - (b.X * b.X + by * by);
          if (result == 0)
            result = ay - by;
          break;
        case EDtIconSort.Modify:
          result = a.Modify == b.Modify ? 0 : a.Modify > b.Modify ? 1 : -1;
          break;
        case EDtIconSort.Create:
          result = a.Create == b.Create ? 0 : a.Create > b.Create ? 1 : -1;
          break;
        case EDtIconSort.Size:
          result = a.Size == b.Size ? 0 : a.Size > b.Size ? 1 : -1;
          break;
        case EDtIconSort.Type:
          result = Library.NativeMethods.StrCmpLogicalW(a.ItemType, b.ItemType);
          break;
      }
      // Remaining ties are broken by a logical name comparison, except for Name itself.
      if (result == 0 && sortVal != EDtIconSort.Name)
        result = Library.NativeMethods.StrCmpLogicalW(a.Name, b.Name);
      return (iconSort & EDtIconSort.Descend) == 0 ? result : -result;
    }

    private void IconSortDropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
    {
      ToolStripMenuItem clicked = (ToolStripMenuItem)e.ClickedItem;
      EDtIconSort iconSortOld = oSave.DtIcon.MenuSort & ~EDtIconSort.Descend;
      bool descOld = (oSave.DtIcon.MenuSort & EDtIconSort.Descend) == EDtIconSort.Descend;
      var items = tsmiIconSort.DropDownItems;
      int index = 0;
      // The clicked item is looked up in the hide-menu sort list, then in the select-menu one. Its
      // index selects from iconSorts, so both lists must follow the order of iconSorts.
      for (; index < items.Count; ++index)
      {
        if (items[index] == clicked)
          break;
      }
      if (index == items.Count)
      {
        items = tsmiIconSlSort.DropDownItems;
        for (index = 0; index < items.Count; ++index)
        {
          if (items[index] == clicked)
            break;
        }
      }
      EDtIconSort iconSort = iconSorts[index];

      // Clicking the current ascending sort switches it to descending. Clicking it again, or
      // clicking any other sort, gives ascending.
      if (iconSort == iconSortOld && !descOld)
        iconSort |= EDtIconSort.Descend;
      oSave.DtIcon.MenuSort = iconSort;
      SetToolStripItem(tsmiIconSort);

      MenuKeepOpen = true;
      bool curr = IconHideDesktop == null;
      // The lists are rebuilt with the stored snapshot when one exists, so they stay open and show
      // the new order.
      SetMenuIconHideAndSelect(curr ? null : IconHideDesktop.Icons);//非表示アイコンと選択のソート対策
    }


    internal void FitGridDesktopIcon(EDtIconFitGrid pos, bool left)
    {
      int[] selected = DtIcon.SelectedItems();
      int selnum = selected.Length;
      // Unlike the lineup, only an empty selection targets all icons.
      bool tgAll = selnum == 0;
      if (tgAll && oSave.DtIcon.WarnLineup && WarnDtIconLineUpCancel(selnum))
        return;
      if (MsgDtIconArrangeSnapIf("アイコンを格子に合わせることが") == DialogResult.Cancel)
        return;

      CDesktopIcon[] icons = GetNameAndPositionAll();
      List<int> ascIcons = new List<int>();
      if (tgAll)
      {
        for (int i = 0; i < icons.Length; ++i)
        {
          if (!icons[i].Hide)
            ascIcons.Add(i);
        }
      }
      else
      {
        foreach (var val in selected)
        {
          if (!icons[val].Hide)
            ascIcons.Add(val);
        }
      }
      if (ascIcons.Count == 0)
        return;

      // The first icon after sorting is the anchor that snaps to the grid. With left (Shift) it is
      // the leftmost icon, otherwise the topmost.
      ascIcons.Sort(
        delegate (int a, int b)
        {
          CDesktopIcon ca = icons[a];
          CDesktopIcon cb = icons[b];
          int d;
          if (left)
          {
            d = ca.X - cb.X;
            if (d == 0)
              d = ca.Y - cb.Y;
          }
          else
          {
            d = ca.Y - cb.Y;
            if (d == 0)
              d = ca.X - cb.X;
          }
          if (d == 0)
            d = ca.Index - cb.Index;
          return d;
        });

      int iLeftTop = ascIcons[0];
      var curInfo = icons[iLeftTop];
      int minX = curInfo.X, minY = curInfo.Y;
      int maxX = minX, maxY = minY;
      // Computes the bounding box of the targets' positions for the out-of-area warning.
      for (int i = 1; i < ascIcons.Count; ++i)
      {
        var curData = icons[ascIcons[i]];
        if (curData.X < minX)
          minX = curData.X;
        else if (curData.X > maxX)
          maxX = curData.X;

        if (curData.Y < minY)
          minY = curData.Y;
        else if (curData.Y > maxY)
          maxY = curData.Y;
      }

      Library.NativeMethods.RECT rct = DtIcon.GetRect(iLeftTop, Library.DesktopIcon.ECode.LVIR_BOUNDS);
      GetIconDistanceAndOffset(rct, out int dx, out int dy, out int ofsX, out int ofsY);
      // curX and curY are the anchor's coordinates relative to the grid offset.
      int curX = rct.Left - ofsX;
      int curY = rct.Top - ofsY;
      int hdX = dx / 2, hdY = dy / 2;
      // The adjustments feed the floor division below. For dx 100 and curX 250: Near gives
      // 300→300, Left gives 250→200, and Right gives 350→300. Left steps back only when the value
      // already sits on a line.
      switch (pos)
      {
        case EDtIconFitGrid.Near:
          curX += hdX;
          curY += hdY;
          break;
        case EDtIconFitGrid.Left:
          if (curX % dx == 0) curX -= dx;
          curY += hdY;
          break;
        case EDtIconFitGrid.Right:
          curX += dx;
          curY += hdY;
          break;
        case EDtIconFitGrid.Up:
          curX += hdX;
          if (curY % dy == 0) curY -= dy;
          break;
        case EDtIconFitGrid.Down:
          curX += hdX;
          curY += dy;
          break;
      }
      // The move is the snapped grid line plus the offset, minus the current left edge. With dx 0
      // the target is simply the offset.
      int moveX = (dx == 0 ? ofsX : dx * (curX / dx) + ofsX) - rct.Left;
      int moveY = (dy == 0 ? ofsX : dy * (curY / dy) + ofsY) - rct.Top;
      if (moveX == 0 && moveY == 0)
      {
        ShowInfoTipPanel(text: "既に格子に合っています。");
        return;
      }
      // Every target moves by the same offset, so their relative layout is kept. The warning
      // checks the shifted bounding box.
      if (WarnDtIconOutAreaCancel(minX, minY, maxX, maxY, rct.Width, rct.Height, moveX, moveY))
        return;

      // Undo positions are saved before any move, labelled by fitGrid for this mode.
      var lsBack = new CDesktopIcon[ascIcons.Count];
      for (int i = 0; i < ascIcons.Count; ++i)
        lsBack[i] = icons[ascIcons[i]];
      CLineupBack.Save(lsBack, fitGrid[(int)pos]);

      bool hide = DtIcon.Visible && !IsBitDtIconShowChange(EIconShPrc.Move);
      if (hide)
        DtIcon.Hide();
      foreach (var d in ascIcons)
      {
        var data = icons[d];
        // Moves are addressed by the icon's own Index, not by its array position.
        DtIcon.SetPosition(data.Index, data.X + moveX, data.Y + moveY);
      }
      if (hide)
        DtIcon.Show();

      if (oSave.DtIcon.RefreshLayout)
        DtIcon.Refresh();
    }//FitGridDesktopIcon
    private void IconFitGridDropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
    {
      ToolStripItem clicked = e.ClickedItem;
      Keys modKeys = ModifierKeys;

      EDtIconFitGrid pos = EDtIconFitGrid.Near;
      if (clicked == tsmiIconFitNear)
        pos = EDtIconFitGrid.Near;
      else if (clicked == tsmiIconFitUp)
        pos = EDtIconFitGrid.Up;
      else if (clicked == tsmiIconFitDown)
        pos = EDtIconFitGrid.Down;
      else if (clicked == tsmiIconFitLeft)
        pos = EDtIconFitGrid.Left;
      else if (clicked == tsmiIconFitRight)
        pos = EDtIconFitGrid.Right;

      // Holding Shift sorts by X first, which makes the leftmost icon the anchor.
      FitGridDesktopIcon(pos, (modKeys & Keys.Shift) == Keys.Shift);

      SetMenuIconHideAndSelect(null);
      // The undo item is enabled only while saved positions exist.
      tsmiIconLineupBack.Enabled = CLineupBack.Icons != null;
      MenuKeepOpen = true;
    }//IconFitGridDropDownItemClicked

    private bool ReadDtIconDistance()
    {//return = 数値変換できたか
      // Half the work-area width is passed to ReadDtIconValues as its default.
      int defaultX = Screen.FromControl(this).WorkingArea.Width / 2;
      decimal[] values = ReadDtIconValues(tsTbDtIconDistance, defaultX);
      // On a failed read nothing is stored; otherwise all four distances are written together.
      if (values == null)
        return false;
      var dtIcon = oSave.DtIcon;
      dtIcon.DistanceDX = values[0];
      dtIcon.DistanceDY = values[1];
      dtIcon.DistanceRX = values[2];
      dtIcon.DistanceRY = values[3];
      return true;
    }
  }//class
}
