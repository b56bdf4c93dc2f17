/*
 * Saves the layout of all virtual desktops (names, backgrounds, icons) into one of several banks
 * in oSave.MyDesktop and restores it later. Clicks on the button and its context menu lead to the
 * register, reset, apply, append and revert actions. Before changing desktops, every apply path
 * calls SaveMyDtRevert, which snapshots the live layout into oSave.MyDesktop.Revert so the change
 * can be undone. Desktops are created, removed and switched through Program.VDManagerInternal, and
 * loDesktop holds the matching CDesktop records, found by Guid. Change notifications are paused
 * around this work and resumed only if they were on before, and the menus are refreshed through
 * SetMenuMyDesktop after changes.
 */
using System.Windows.Forms;
using System;
using System.IO;
using System.Diagnostics;
using System.Xml.Serialization;
using Library;
using Microsoft.Win32;
using System.Linq;
using static Library.MsgBoxA;

namespace PlainDesktop
{
    internal partial class DesktopPanel : Form
    {
        /// <summary>
        /// Middle click, or Shift with a left click, runs the full apply, which deletes and
        /// recreates every desktop. A plain left click applies the bank onto the existing desktops,
        /// or opens the bank menu in settings mode.
        /// </summary>
        private void BtMyDesktopMouseUp(object sender, MouseEventArgs e)
        {
            if (!BtMyDesktop.Enabled) return;
            Keys modKs = ModifierKeys;     // Note. IM-mode が ON のとき false になることがあるため、もっと早く調べる。
            MouseButtons btn = e.Button;
            // The comparison needs Shift alone. Shift combined with Ctrl falls through to the
            // plain left-click branch.
            if (btn == MouseButtons.Middle  ||  (btn == MouseButtons.Left  &&  modKs == Keys.Shift))
            {
                // Note. 登録の設定モードで開いているときはこれをしない。
                if (oSave.DtStgsMode) return;
                ApplyMyDesktop(MyDtItem, IsFlag(modKs, Keys.Shift));
            }
            else if (btn == MouseButtons.Left)
            {
                // A left button release that ends a drag of the panel must not trigger an apply.
                if (mouseMoving) return;
                if (oSave.DtStgsMode) cmsBtMyDt.Show(Cursor.Position);
                else ApplyMyDesktopCurrent(MyDtItem, IsFlag(modKs, Keys.Shift));
            }
        }

        /// <summary>
        /// Holding Shift while this menu opens shows the general panel menu instead and cancels
        /// this one.
        /// </summary>
        private void cmsBtMyDtOpening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if ((ModifierKeys & Keys.Shift) != 0)
            {
                cmsPanel.Show(Cursor.Position);
                e.Cancel = true;
                return;
            }
            TipA.HideAndCancel();
            // The desktop submenus are rebuilt here only when they are not prepared in advance and
            // a rebuild was requested. The request counter is cleared in either case.
            if (oSave.MyDesktop.PrepareMenu == false  &&  SetMenuMyDesktopReq > 0)
            {
                SetMenuMyDesktopBody();
            }
            SetMenuMyDesktopReq = 0;
        }

        /// <summary>
        /// Dispatches each My Desktop menu command. Commands that change the stored data set
        /// refreshBefore, so the panel and menus are updated once at the end.
        /// </summary>
        private void cmsBtMyDtItemClicked(object sender, System.Windows.Forms.ToolStripItemClickedEventArgs e)
        {
            Keys modKs = ModifierKeys;     // Note. IM-mode が ON のとき false になることがあるため、もっと早く調べる。
            cmsBtMyDt.Close();
            ToolStripItem tsi = e.ClickedItem;
            bool refreshBefore = false;
            if (tsi == tsmiMyDtRegist  ||  tsi == tsmiMyDtRegistWith)
            {
                // Shift forces the confirmation dialog. null lets RegistMyDesktop fall back to the
                // saved ShowRegist choice.
                bool? forceIndividual = modKs == Keys.Shift ? (bool?)true : null;
                // RegistMyDesktop replaces MyDtItem with a new instance, so it must be written
                // back into the bank slot afterwards.
                refreshBefore = RegistMyDesktop(ref MyDtItem, tsi == tsmiMyDtRegistWith, forceIndividual);
                oSave.MyDesktop.Items[oSave.MyDesktop.Bank] = MyDtItem;
                BtMyDesktop.Enabled = IsRegistedMyDtItem();
            }
            else if (tsi == tsmiMyDtAdd)
            {
                MyDtAddCurrentDesktop(false);
                refreshBefore = true;
            }
            else if (tsi == tsmiMyDtReset)
            {
                // The reset confirmation is only asked when the bank holds a layout. An
                // unregistered bank goes straight to the reset steps.
                bool isRegisted = IsRegistedMyDtItem();
                // Note. IsFlag() だと Ctrl も同じ扱いになる。
                bool withNameToo = modKs.HasFlag(Keys.Shift) && MyDtItem != null && MyDtItem.NameSpecification != null;
                if (isRegisted)
                {
                    if (MBox("マイ・デスクトップ " + MyDtName() + " の内容" + (withNameToo ? "と名前" : "") + "をリセットします。\r\n\r\n" + MyDesktopText(MyDtItem),
                        MBBtns.OKCancel) != DialogResult.OK)
                    {
                        return;
                    }
                }
                if (oSave.DtStgsMode)
                {
                    // In settings mode the reset goes through MyDtRemoveExceptCurrent, whose
                    // result decides whether a refresh follows.
                    refreshBefore = MyDtRemoveExceptCurrent();
                }
                else
                {
                    // Outside settings mode the bank becomes unregistered by clearing Dts, while
                    // its name specification stays. The revert snapshot is dropped as well.
                    refreshBefore = isRegisted;
                    if (refreshBefore)
                    {
                        MyDtItem.Dts = null;
                        MyDtItem.Date = DateTime.Now.ToBinary();
                    }
                    oSave.MyDesktop.Revert = null;
                    BtMyDesktop.Enabled = false;
                }
                if (withNameToo) SetMyDtName(null);
            }
            else if (tsi == tsmiMyDtApply)
            {
                ApplyMyDesktop(MyDtItem, IsFlag(modKs, Keys.Shift));
            }
            else if (tsi == tsmiMyDtApplyCurrent)
            {
                ApplyMyDesktopCurrent(MyDtItem, IsFlag(modKs, Keys.Shift));
            }
            else if (tsi == tsmiMyDtAppend)
            {
                AppendMyDesktop(IsFlag(modKs, Keys.Shift));
            }
            else if (tsi == tsmiMyDtRevert)
            {
                // Revert is applied onto the existing desktops like a normal current apply. Any
                // desktops beyond the snapshot's count are then removed from the end. Example: 5
                // desktops and a 3-entry snapshot remove indexes 4 and then 3.
                var mydt = oSave.MyDesktop.Revert;
                // A cancelled confirmation returns false, which stops the removal loop from
                // running.
                if (!ApplyMyDesktopCurrent(mydt, IsFlag(modKs, Keys.Shift))) return;
                for (int i = Program.DesktopCount;  i > mydt.Dts.Length;  i--)
                {
                    Program.VDManagerInternal.RemoveDesktopTh(i - 1);
                }
            }
            else if (tsi == tsmiMyDtNameSet)
            {
                SetMyDtName(tsTbMyDtName.Text);
            }
            else if (tsi == tsmiMyDtNameReset)
            {
                SetMyDtName(null);
            }
            if (refreshBefore)
            {
                // The panel view, taskbar text and app icon reflect the stored data only in
                // settings mode, so they are refreshed only there.
                if (oSave.DtStgsMode)
                {
                    UpdateDesktopPanel();
                    SetTaskbarText();
                    if ((Program.oSave.IconNum & EIconNum.App) != 0) Program.SetAppIcon();    // Note. MyDesktop では selected だけが対象
                }
                SetMenuMyDesktop();      // 後始末
            }
        }

        /// <summary>
        /// The Tag of each bank menu item holds its zero-based bank index, set when
        /// SetMenuMyDesktopBody creates the item.
        /// </summary>
        private void MyDtBankDropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            int bank = (int)e.ClickedItem.Tag;
            if (bank == oSave.MyDesktop.Bank) return;
            oSave.MyDesktop.Bank = bank;
            MyDtItem = oSave.MyDesktop.Items[bank];

            // Note. 以下は MyDtAddCurrentDtIf() の effective は MyDtItem.Dts == null のとき
            if (oSave.DtStgsMode)
            {
                // In settings mode the saved current desktop takes the live view and icons. A bank
                // not registered has none; MyDtAddCurrentDtIf then adds the current desktop.
                var d = IsRegistedMyDtItem() ? MyDtItem.Dts[MyDtItem.CurrentIndex] : null;
                if (d != null)
                {
                    d.View = CurrentDesktopView(true, false);
                    SaveDesktopIcon(d);
                }
                MyDtAddCurrentDtIf(d);
                if (Visible) UpdateDesktopPanel();
            }
            SetMenuMyDesktop();      // 後始末
            BtMyDesktop.Enabled = IsRegistedMyDtItem();
        }

        /// <summary>
        /// Builds a new CMyDesktopItem from the live desktops and stores it through the ref
        /// parameter. It returns false only when the user cancels the confirmation, and in that
        /// case item is left untouched.
        /// </summary>
        private bool RegistMyDesktop(ref CMyDesktopItem item, bool withDefaultView, bool? showForce)
        {
            // The snapshot has one entry per current desktop, in desktop order.
            int count = Program.DesktopCount;
            var ds = new CDesktop[count];
            for (int i = 0;  i < count;  i++)
            {
                var d = GetDesktop(i);
                CDesktop newD;
                // A desktop with no CDesktop record gets a new one, which is added to loDesktop so
                // it is shared with the panel.
                if (d == null)
                {
                    // 無い Desktop は MyDesktop を解除時などに残った png から取り出す。
                    newD = new CDesktop() { Guid = Program.DesktopGuids[i] };
                    loDesktop.Add(newD);
                    SaveDesktopIcon(newD);
                }
                else if (i == Program.CurrentDesktopIndex)
                {
                    // The current desktop's live view and icons may differ from its record, so a
                    // fresh copy is made and its icons are saved now.
                    newD = new CDesktop() { Guid = d.Guid, Name = d.Name, View = NewView(d.View) };    // icon は NewView() に含まれている
                    SaveDesktopIcon(newD);
                }
                else newD = NewDesktop(d);

                ds[i] = newD;
            }
            object defaultView = null;
            // The default background is copied only when asked for, and only if it is a CColor or
            // a CImage. Any other value leaves it null.
            if (withDefaultView)
            {
                object dv = oDefaultView;
                if (dv is CColor cColor) defaultView = NewCColor(cColor);
                else if (dv is CImage cImage) defaultView = NewCImage(cImage);
            }
            var newItem = new CMyDesktopItem()
            {
                Date = DateTime.Now.ToBinary(),
                NameSpecification = item?.NameSpecification,    // 本体以外は Name は NameSpecification を参考に再設定
                Dts = ds,
                CurrentIndex = Program.CurrentDesktopIndex,
                DefaultView = defaultView
            };

            // options の状態に合わせて MyDesktop を登録する
            if (IsRegistedMyDtItem(item)  &&  (showForce ?? oSave.MyDesktop.ShowRegist))
            {
                int pos = tsmiMyDtRevert.Text.LastIndexOf("(");    // Note. 何故か "&" が足されることがあるらしい
                string cRevert = (pos == -1 ? tsmiMyDtRevert.Text : tsmiMyDtRevert.Text.Substring(0, pos)).Trim();
                                  // & は次の項目のショートカットキーを差すところ。意味のない & が「(D)」の左間にできることがある？ 要確認かも
                string text = "マイ・デスクトップ" + (oSave.MyDesktop.BankSize > 1 ? " " + MyDtName() + " に" : "を") + (withDefaultView ? "既定背景を含めて" : null) + "登録します。\r\n"
                    + "今後も、この確認を表示しますか？\r\n\r\n"
                    + "［はい］登録し、今後も表示する。\r\n［いいえ］削登録し、今後表示を省略する。\r\n［キャンセル］キャンセルする。\r\n\r\n"
                    + (MyDtItem == null ? null : "現在の内容：\r\n" + MyDesktopText(MyDtItem) + "\r\n\r\n")
                    + "登録する内容：\r\n" + MyDesktopText(newItem);
                // The dialog width limit is the larger of the default label width and a third of
                // the primary screen width passed through DpiUnS.
                int wiMax = Math.Max(MBLaWiMaxDefault, DpiUnS(Screen.PrimaryScreen.Bounds.Width / 3));
                switch (MBox(new MBData() { Msg = text, Btns = MBBtns.YesNoCancel, WiMax = wiMax }))
                {
                    // Yes and No both register. They differ only in whether the dialog is shown
                    // next time.
                    case DialogResult.Yes: oSave.MyDesktop.ShowRegist = true; break;
                    case DialogResult.No: oSave.MyDesktop.ShowRegist = false; break;
                    default: return false;
                }
            }
            item = newItem;    // 呼元で item を破棄しても別の MyDtItem を参照している場合を避けるよう、一応、別インスタンスにしておく。
            UpdateMyDtName(newItem);
            return true;
        }
        /// <summary>
        /// Sets Name from NameSpecification, replacing the text between the csMyDtDate marker and
        /// the next occurrence of that marker's first character with Date formatted by that text.
        /// Example: "A" + marker + "yyyy" + that character + "B" becomes "A", then the year of
        /// Date, then "B".
        /// </summary>
        private static void UpdateMyDtName(CMyDesktopItem mydt)
        {
            if (mydt == null) return;
            string orgN = mydt.NameSpecification;
            mydt.Name = orgN;
            int idxLt = orgN == null ? -1 : orgN.IndexOf(csMyDtDate);
            if (idxLt >= 0)
            {
                // The search for the closing character starts after the marker, so the marker
                // itself does not end the format.
                int idxRt = orgN.IndexOf(csMyDtDate[0], idxLt + csMyDtDate.Length);
                if (idxRt >= 0)
                {
                    string format = orgN.Substring(idxLt + csMyDtDate.Length, idxRt - idxLt - csMyDtDate.Length);
                    // An invalid format string throws inside ToString. The exception is caught,
                    // and Name stays equal to NameSpecification, which was set above.
                    try
                    {
                        string d = orgN.Substring(0, idxLt) + DateTime.FromBinary(mydt.Date).ToString(format) + orgN.Substring(idxRt + 1);
                        mydt.Name = d;
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Replaces every virtual desktop with newly created ones that carry the bank's names,
        /// views and icons. The revert snapshot is taken first, so the change can be undone from
        /// the menu.
        /// </summary>
        private void ApplyMyDesktop(CMyDesktopItem item, bool showForce)
        {
            // The non-short-circuit | has the same result here as || because both operands are
            // plain bools.
            if (oSave.MyDesktop.ShowApply | showForce)
            {
                int pos = tsmiMyDtRevert.Text.LastIndexOf("(");    // Note. 何故か "&" が足されることがあるらしい
                string cRevert = (pos == -1 ? tsmiMyDtRevert.Text : tsmiMyDtRevert.Text.Substring(0, pos)).Trim();
                                  // & は次の項目のショートカットキーを差すところ。意味のない & が「(D)」の左間にできることがある？ 要確認かも
                string text = "全デスクトップを削除後、新たに作成してマイ・デスクトップ" + (oSave.MyDesktop.BankSize > 1 ? " " + MyDtName() + " " : null) + "を適用します。\r\n"
                    + "今後も、この確認を表示しますか？\r\n\r\n"
                    + "［はい］削除作成適用し、今後も表示する。\r\n［いいえ］削除作成適用し、今後表示を省略する。\r\n［キャンセル］キャンセルする。\r\n\r\n"
                    + MyDesktopText(MyDtItem) + "\r\n\r\n"
                    + "参考：\r\n"
                    + "・右クリックして「" + cRevert + "」で適用は戻せます。\r\n"
                    + "・再度これを表示するにはメニューで Shift キーを押しながら要求します。";
                int wiMax = Math.Max(MBLaWiMaxDefault, DpiUnS(Screen.PrimaryScreen.Bounds.Width / 3));
                switch (MBox(null, text, btns: MBBtns.YesNoCancel, wiMax: wiMax))
                {
                    case DialogResult.Yes:
                        oSave.MyDesktop.ShowApply = true;
                        break;
                    case DialogResult.No:
                        oSave.MyDesktop.ShowApply = false;
                        break;
                    default: return;
                }
            }

            SaveMyDtRevert();

            // 現在の Desktop を削除し、新しいために作成する。
            bool notifNoUse = Program.VDNotificationDisable();    // 基本的に deskband 使用時にメインスレッドで Program の notif使用を disable にする
            // The records of the current desktops are dropped by Guid before the desktops are
            // deleted, so the new desktops do not inherit them.
            int cur = Program.DesktopCount;

            // Note. Virtual Desktop Id(Guid) はデスクトップ数が変わると変る場合があるようだ。Guid で保存していると適用後に Desktop が見付からない！？
            foreach (var guid in Program.DesktopGuids)
            {
                int pos = loDesktop.FindLastIndex(d => d.Guid == guid);
                if (pos != -1) loDesktop.RemoveAt(pos);
            }
                                                    // 元の真ん中のデスクトップを削除すると Windows 10 は新しいデスクトップを削除されたデスクトップと同じ場所に作る。
            // Note. この削除はスレッドを生成して、スレッド内でイベント処理をしないと正常に動かない。Switch()/MoveTo(int) も同様。win10 のバグの可能性あり
            Program.VDManagerInternal.RemoveDesktopAllTh(-1);

            // Exactly one new desktop is created for each saved entry.
            int count = item.Dts.Length;
            for (int i = 0;  i < count;  i++)
            {
                Program.VDManagerInternal.CreateDesktopTh(false);
            }

            // Note. 作成できていると、Program.DesktopGuids が正しく作れる。VD API で定められているかは不明。
            // Note. VD API の SwitchTo(IVirtualDesktop) は guid が要らない。が、先にそうではない自前の Switch() を作っていたので。
            //       MoveToDesktop() も guid が要らないが、作るのが面倒だし、load などの場所では通常は切替える。
            //       そして、Switch() と IVirtualDesktop が一致しないとたまにエラーが出る（無作為。IVirtualDesktop を caller で参照しないと出ない）ので、やはり構築はしない。
            var guids = Program.VDManagerInternal.GetGuids();
            // A saved CurrentIndex that is out of range falls back to the first desktop.
            int backupCurrentIndex = item.CurrentIndex < item.Dts.Length ? item.CurrentIndex : 0;    // 保存中に desktops[] を変更することがあったかもしれない？
            var preGuid = guids[backupCurrentIndex + 1];
            bool indZero = backupCurrentIndex == 0;
            // Notifications that arrive before the switch are ignored until the desktop that will
            // end up current is reached. This depends on whether that desktop is index 0.
            Program.VDNotifIgnoreUntil(indZero ? EVDtChanged.Switch : 0, indZero ? guids[0] : preGuid);    // Note. 作成後, 切替え前に通知が来ることがある。
            if (!notifNoUse) Program.VDNotificationResume();
            // 削除前までのデスクトップを削除する。
            Program.VDManagerInternal.RemoveDesktopTh(0);
            for (int i = 0;  i < count;  i++)
            {
                var old = item.Dts[i];
                // Only entries with a name or a view get a record and a name. Others keep the
                // defaults of a newly created desktop.
                if (old.Name != null  ||  old.View != null)    // 変更不要な場合省略したため、既定値と異なる場合のみ実行すればよい。
                {
                    var d = NewDesktop(old);
                    d.Guid = guids[i + 1];
                    if (old.Name != null)
                    {
                        // Name failures are reported only in develop builds. The record is added
                        // either way.
                        SetVirtualDtName(i, old.Name, out string errmsg);
                        if (errmsg != null  &&  Program.develop)
                        {
                            MBox("ApplyMyDesktop(): VirtualDtManager.SetName() failed.\r\nName: " + RegexEscape(old.Name) + "\r\n" + errmsg);
                        }
                    }
                    loDesktop.Add(d);
                }
            }
            // No switch is needed for index 0, because deleting the old desktop leaves the first
            // new desktop current.
            if (item.CurrentIndex != 0)
            {
                // Note. Switch() は createしたスレッド内でしないと正常に動かない。
                Program.VDManagerInternal.SwitchDesktopTh(preGuid);    // 削除すると新しいデスクトップを element[0] に移動するので、切替え先はそれに
            }

            ApplyMyDesktopDefaultView(item);    // 各デスクトップの view が MyDesktop に保存されていない場合、既定背景にする
        }

        /// <summary>
        /// Appends the bank's desktops after the existing ones instead of replacing them. Unlike
        /// the other apply paths, it reads the selected bank from MyDtItem.
        /// </summary>
        private void AppendMyDesktop(bool showForce)
        {
            if (oSave.MyDesktop.ShowApply | showForce)
            {
                int pos = tsmiMyDtRevert.Text.LastIndexOf("(");    // Note. 何故か "&" が足されることがあるらしい
                string cRevert = (pos == -1 ? tsmiMyDtRevert.Text : tsmiMyDtRevert.Text.Substring(0, pos)).Trim();
                                  // & は次の項目のショートカットキーを差すところ。意味のない & が「(D)」の左間にできることがある？ 要確認かも
                string text = "現在のデスクトップ構成にマイ・デスクトップ" + (oSave.MyDesktop.BankSize > 1 ? " " + MyDtName() + " " : "を追加適用します。\r\n") + "今後も、この確認を表示しますか？\r\n\r\n"
                    + "［はい］追加適用し、今後も表示する。\r\n［いいえ］追加適用し、今後表示を省略する。\r\n［キャンセル］キャンセルする。\r\n\r\n"
                    + MyDesktopText(MyDtItem) + "\r\n\r\n"
                    + "参考：\r\n"
                    + "・右クリックして「" + cRevert + "」で戻せます。\r\n"
                    + "・再度これを表示するにはメニューで Shift キーを押しながら要求します。";
                int wiMax = Math.Max(MBLaWiMaxDefault, DpiUnS(Screen.PrimaryScreen.Bounds.Width / 3));
                switch (MBox(null, text, btns: MBBtns.YesNoCancel, wiMax: wiMax))
                {
                    case DialogResult.Yes:
                        oSave.MyDesktop.ShowApply = true;
                        break;
                    case DialogResult.No:
                        oSave.MyDesktop.ShowApply = false;
                        break;
                    default: return;
                }
            }

            SaveMyDtRevert();

            // デスクトップを追加して、アイコンを追加して保存する。
            bool notifNoUse = Program.VDNotificationDisable();    // 基本的に deskband 使用時にメインスレッドで Program の notif使用を disable にする
            // One desktop is created for each saved entry, whatever the current count.
            int itemCount = MyDtItem.Dts.Length;
            int origCnt = Program.DesktopCount;
            for (int i = 0;  i < itemCount;  i++)
            {
                Program.VDManagerInternal.CreateDesktopTh(false);
            }
            var guids = Program.VDManagerInternal.GetGuids();
            // Note. NotifData を使用・保持する Notification-Manager に割込みをされないよう、ここで一連処理する。
            for (int i = 0;  i < itemCount;  i++)
            {
                var old = MyDtItem.Dts[i];
                var name = old.Name;
                var d = NewDesktop(old);
                // The appended desktops are the last itemCount guids. Example: 3 existing desktops
                // plus 2 saved entries give 5 guids, so the new indexes are 3 and 4.
                int newIndex = guids.Length - itemCount + i;
                d.Guid = guids[newIndex];
                if (name != null)
                {
                    SetVirtualDtName(newIndex, name, out string errmsg);
                    if (errmsg != null)
                    {
                        MBox("Windows はデスクトップ名の設定を拒否しました。\r\n名前：" + RegexEscape(old.Name) + "\r\n拒否理由：" + errmsg);
                    }
                }
                loDesktop.Add(d);
            }
            ignoreMultiUpdateView = true;
            if (!notifNoUse) Program.VDNotificationResume();
        }

        /// <summary>
        /// Applies the bank onto the existing desktops by index, creating desktops only when there
        /// are fewer than the bank's entries. Extra desktops are kept. It returns false only on a
        /// cancelled confirmation.
        /// </summary>
        private bool ApplyMyDesktopCurrent(CMyDesktopItem item, bool showForce)
        {
            if (oSave.MyDesktop.ShowApply | showForce)
            {
                int pos = tsmiMyDtRevert.Text.LastIndexOf("(");    // Note. 何故か "&" が足されることがあるらしい
                string cRevert = (pos == -1 ? tsmiMyDtRevert.Text : tsmiMyDtRevert.Text.Substring(0, pos)).Trim();
                                  // & は次の項目のショートカットキーを差すところ。意味のない & が「(D)」の左間にできることがある？ 要確認かも
                string text = "現在のデスクトップ構成にマイ・デスクトップ" + (oSave.MyDesktop.BankSize > 1 ? " " + MyDtName() + " " : null) + "を適用します。\r\n"
                    + "今後も、この確認を表示しますか？\r\n\r\n"
                    + "［はい］適用し、今後も表示する。\r\n［いいえ］適用し、今後表示を省略する。\r\n［キャンセル］キャンセルする。\r\n\r\n"
                    + MyDesktopText(MyDtItem) + "\r\n\r\n"
                    + "参考：\r\n"
                    + "・右クリックして「" + cRevert + "」で戻せます。\r\n"
                    + "・再度これを表示するにはメニューで Shift キーを押しながら要求します。";
                int wiMax = Math.Max(MBLaWiMaxDefault, DpiUnS(Screen.PrimaryScreen.Bounds.Width / 3));
                switch (MBox(null, text, btns: MBBtns.YesNoCancel, wiMax: wiMax))
                {
                    case DialogResult.Yes:
                        oSave.MyDesktop.ShowApply = true;
                        break;
                    case DialogResult.No:
                        oSave.MyDesktop.ShowApply = false;
                        break;
                    default: return false;
                }
            }

            SaveMyDtRevert();

            // デスクトップを選択して、アイコンを保守して保存する。
            bool notifNoUse = Program.VDNotificationDisable();    // 基本的に deskband 使用時にメインスレッドで Program の notif使用を disable にする
            int itemCount = item.Dts.Length;
            int cur = Program.DesktopCount;
            // Example: 2 desktops and 4 saved entries create 2 more. With 5 desktops, none are
            // created.
            for (int i = cur;  i < itemCount;  i++)
            {
                Program.VDManagerInternal.CreateDesktopTh(false);
            }
            var guids = Program.VDManagerInternal.GetGuids();
            // Note. NotifData を使用・保持する Notification-Manager に割込みをされないよう、ここで一連処理する。
            for (int i = 0;  i < itemCount;  i++)
            {
                var old = item.Dts[i];
                var guid = guids[i];
                // A desktop with a record has the record updated in place, so other references to
                // it see the change. One without a record gets a new record.
                var d = GetDesktop(guid);
                if (d == null)
                {
                    d = NewDesktop(old);
                    d.Guid = guid;
                    loDesktop.Add(d);
                }
                else
                {
                    d.Name = old.Name;
                    d.View = NewView(old.View);
                    d.ShowIcon = old.ShowIcon;
                    // The saved icons are cloned one by one so the bank's copies are not shared
                    // with the live record. When the entry has no icons, the existing icon data
                    // stays as it was.
                    if (old.Icons != null)
                    {
                        d.Icons = new CDesktopIcon[old.Icons.Length];
                        for (int j = 0;  j < old.Icons.Length;  j++)
                        {
                            CDesktopIcon newIcon = old.Icons[j];
                            d.Icons[j] = newIcon.Clone();
                        }
                        d.IconsDate = old.IconsDate;
                        d.IconImageSize = old.IconImageSize;
                        d.IconNameRight = old.IconNameRight;
                    }
                }
                // The name is set even when it is null, so a desktop whose entry has no name gets
                // the entry's value too.
                SetVirtualDtName(i, old.Name, out string errmsg);
                if (errmsg != null)
                {
                    MBox("Windows はデスクトップ名の設定を拒否しました。\r\n名前：" + RegexEscape(old.Name) + "\r\n拒否理由：" + errmsg);
                }

                // Only the current desktop is visible, so only its view and icons are applied
                // immediately. The line-up icon cache is cleared after that.
                if (i == Program.CurrentDesktopIndex)
                {
                    ApplyDesktopView(d.View);
                    ApplyDesktopIcon(d, false, IsBitDtIconShowChange(EIconShPrc.Apply));    // d.ShowIcon != false によらない
                    CLineupBack.Icons = null;
                }
            }

            ApplyMyDesktopDefaultView(item);    // 各デスクトップの view が MyDesktop に保存されていない場合、既定背景にする
            if (!notifNoUse) Program.VDNotificationResume();
            SetTaskbarText();
            Program.SetAppIcon();
            return true;
        }
        /// <summary>
        /// Restores the bank's default background, if there is one. It is applied to the current
        /// desktop only when that desktop's saved entry has no view of its own.
        /// </summary>
        private void ApplyMyDesktopDefaultView(CMyDesktopItem item)
        {
            // An image default whose file no longer exists is dropped from the item, so it is not
            // tried again.
            if (item.DefaultView is CImage cImage  &&  !File.Exists(cImage.File)) item.DefaultView = null;
            if (item.DefaultView != null)
            {
                oDefaultView = item.DefaultView;
                int cur = Program.VDManagerInternal.GetCurrentDesktopIndexAndCount(out int desktopCount);
                // The bounds check covers desktops that lie beyond the saved entries, for example
                // after a current apply onto more desktops than the bank holds.
                if (cur < item.Dts.Length  &&  item.Dts[cur].View == null) ApplyDesktopView(oDefaultView);    // タスクバーのツールチップテキストを再設定する必要はない。
            }
        }

        /// <summary>
        /// Returns "(not registered)" text for an empty bank. Otherwise it returns the registration
        /// time, then one line per desktop, marking the saved current one with a square and using "
        /// - " for unnamed ones.
        /// </summary>
        private string MyDesktopText(CMyDesktopItem item)
        {
            string text = null;
            if (!IsRegistedMyDtItem(item)) text = "（未登録）";
            else
            {
                DateTime d = DateTime.FromBinary(item.Date);
                // The year is left out when it matches the year one hour from now.
                text += "登録日時: " + d.ToString(d.Year == DateTime.Now.AddHours(1).Year ? "M/d (ddd) H:mm" : "yyyy/MM/dd (ddd) HH:mm");
                int count = item.Dts.Length;
                for (int i = 0;  i < count;  i++)
                {
                    CDesktop d2 = item.Dts[i];
                    text += "\r\n" + (i == item.CurrentIndex ? "□ " : "　 ") + (RegexUnescapeOne(d2.Name) ?? " - ");
                    text += "、" + DtViewAndIconText(d2, true, false);
                }
            }
            return text;
        }

        /// <summary>
        /// Rebuilds the per-desktop submenus and the bank submenu from the selected bank. Dropdown
        /// items are reused and added as needed, and surplus ones are hidden rather than removed.
        /// </summary>
        private void SetMenuMyDesktopBody()
        {
            bool isRegistered = IsRegistedMyDtItem();

            var dtMenus = new ToolStripMenuItem[] { tsmiMyDtDelete, tsmiMyDtOrder, tsmiMyDtApplyDt };
            // The delete, order and apply-desktop submenus are enabled only when the bank holds at
            // least one desktop.
            bool hasDt = isRegistered && MyDtItem.Dts.Length != 0;
            foreach (var tsmi in dtMenus) tsmi.Enabled = hasDt;
            if (hasDt)
            {
                int count = MyDtItem.Dts.Length;
                for (int i = 0;  i < count;  i++)
                {
                    string name = MyDtItem.Dts[i].Name ?? DefaultDesktopHeader + (i + 1);
                    // "&" is doubled so a desktop name cannot create an accidental menu access
                    // key.
                    string text = RegexUnescapeOne(name).Replace("&", "&&");
                    if (Program.oSave.MenuAccessKey != EAccessKey.None) text += Util.Ack(i);

                    foreach (var tsmi in dtMenus)
                    {
                        var c = tsmi.DropDownItems;
                        if (i >= c.Count) c.Add(new ToolStripMenuItem());
                        var tsi = (ToolStripMenuItem)c[i];
                        tsi.Text = text;
                        tsi.Tag = i;
                        if (oSave.DtStgsMode) tsi.CheckState = i == MyDtItem.CurrentIndex ? CheckState.Checked : CheckState.Unchecked;
                        tsi.Visible = true;
                    }
                }
                foreach (var tsmi in dtMenus)
                {
                    var c = tsmi.DropDownItems;
                    // The order submenu keeps the item just past the desktop entries, so hiding
                    // starts one index later for it.
                    for (int i = tsmi == tsmiMyDtOrder ? count + 1 : count;  i < c.Count;  i++)
                    {
                        c[i].Visible = false;
                    }
                }
            }

            // mark: MyDesktop
            tsmiMyDtApply.Enabled = isRegistered;
            tsmiMyDtApplyCurrent.Enabled = isRegistered;
            tsmiMyDtAppend.Enabled = isRegistered;
            // Reset stays available while a revert snapshot exists, even when the bank is empty.
            tsmiMyDtReset.Enabled = isRegistered || IsRegistedMyDtItem(oSave.MyDesktop.Revert);

            int bankSize = oSave.MyDesktop.BankSize;
            bool manyBankSize = bankSize > 1;
            tsmiMyDtName.Visible = manyBankSize;
            if (manyBankSize)
            {
                tsmiMyDtName.Enabled = isRegistered;
                tsmiMyDtName.ToolTipText = isRegistered ? null : "登録後に設定";
            }
            tsmiMyDtBank.Visible = manyBankSize;
            if (manyBankSize)
            {
                string currN = MyDtName();
                tsTbMyDtName.Text = MyDtItem?.NameSpecification;
                tsmiMyDtBank.Text = "バンク " + (Program.oSave.MenuAccessKey == EAccessKey.None ? currN : currN + " (&B)");
                var items = tsmiMyDtBank.DropDownItems;
                // The loop runs over the larger of the bank count and the existing items, so
                // missing items are created and surplus ones hidden.
                int max = Math.Max(bankSize, items.Count);
                for (int i = 0;  i < max;  i++)
                {
                    ToolStripMenuItem tsi;
                    if (i >= items.Count)
                    {
                        tsi = new ToolStripMenuItem() { Tag = i };
                        items.Add(tsi);
                    }
                    else tsi = (ToolStripMenuItem)items[i];
                    if (i < bankSize)
                    {
                        var item = oSave.MyDesktop.Items[i];
                        string text = MyDtName(i).Replace("&", "&&")
                            + (IsRegistedMyDtItem(item) ? "  数 " + item.Dts.Length : "  未登録");
                        if (Program.oSave.MenuAccessKey != EAccessKey.None) text += Util.Ack(i);
                        tsi.Text = text;
                        tsi.Checked = i == oSave.MyDesktop.Bank;
                        GetMyDesktopText(item, out string t1, out string t2);
                        TipA.SetTooltip(tsi, t2);
                    }
                    tsi.Visible = i < bankSize;
                }
            }
            SetTss21Visible();
        }
        private static string MyDtName()            { return MyDtName(oSave.MyDesktop.Bank); }
        /// <summary>
        /// A bank with no item or no name is shown by its one-based number. Example: bank index 2
        /// shows "3".
        /// </summary>
        private static string MyDtName(int bank)    { return oSave.MyDesktop.Items[bank] == null || oSave.MyDesktop.Items[bank].Name == null ? (bank + 1).ToString() : oSave.MyDesktop.Items[bank].Name; }
        private void GetMyDesktopText(CMyDesktopItem item, out string text, out string textVi)
        {
            bool isRegisted = IsRegistedMyDtItem(item);
            text = isRegisted ? MyDesktopText(item) : null;
            // textVi equals text, with a default-background line added when the bank is registered
            // and has one.
            textVi = !isRegisted || item.DefaultView == null ? text : text + "\r\n既定背景: " + DtViewAndIconText(item.DefaultView, true, false);
        }
        /// <summary>
        /// Reads a new bank count from the toolbar text box. It returns false when parsing fails or
        /// the change is refused. It returns true when nothing changed, when the change was
        /// applied, or when discarding was cancelled.
        /// </summary>
        private bool ReadAndSetMyDtBankSize()
        {
            var tsi = tsTbMyDtBankSize;
            var mdt = oSave.MyDesktop;
            bool valueNew = false;
            int valueI = mdt.BankSize;
            // Accepted values range from 1 to DefaultIconImageSize, and valueNew reports whether
            // the value differs from the current one.
            bool parsedOk = ParseInt(tsi, true, ref valueI, 1, DefaultIconImageSize, ref valueNew, TsiName(tsi));
            if (!parsedOk) return false;
            if (!valueNew) return true;

            // The selected bank must remain inside the new range. Example: with bank index 3
            // selected, a count of 3 is refused.
            if (mdt.Bank >= valueI)
            {
                ShowErrorTip(this, "使用中のバンク " + (mdt.Bank + 1) + " より小さい値が指定されました。\r\nバンクを変更するか、値の変更が必要です。");
                return false;
            }
            if (valueI < mdt.BankSize)
            {
                // When shrinking, any non-null item at or beyond the new count leads to a
                // confirmation before it is discarded. Cancelling keeps the old count.
                int pos = Array.FindIndex(mdt.Items, valueI, i => i != null);
                if (pos != -1)
                {
                    if (MBox(this, "登録済みのバンク " + (pos + 1) + " 以降は破棄します。\r\n良いですか？", MBBtns.OKCancel) != DialogResult.OK) return true;
                }
            }
            var newL = new CMyDesktopItem[valueI];
            // Growing copies every old item and leaves the new slots null. Shrinking copies only
            // the first valueI items.
            Array.Copy(mdt.Items, newL, Math.Min(valueI, mdt.BankSize));
            mdt.Items = newL;
            MyDtItem = mdt.Items[mdt.Bank];
            mdt.BankSize = valueI;
            SetMenuMyDesktop();
            BtMyDesktop.Enabled = IsRegistedMyDtItem();
            return true;
        }
        /// <summary>
        /// An empty bank gets an item with no desktops just to hold the name, so it stays
        /// unregistered.
        /// </summary>
        private void SetMyDtName(string name)
        {
            var item = oSave.MyDesktop.Items[oSave.MyDesktop.Bank];
            if (item == null)
            {
                item = new CMyDesktopItem();
                oSave.MyDesktop.Items[oSave.MyDesktop.Bank] = item;
            }
            item.NameSpecification = name;
            UpdateMyDtName(item);
            SetMenuMyDesktop();
        }
        private static bool IsRegistedMyDtItem()                 { return IsRegistedMyDtItem(MyDtItem); }
        /// <summary>
        /// A bank counts as registered once its item has a Dts array, even if that array is empty.
        /// </summary>
        private static bool IsRegistedMyDtItem(CMyDesktopItem item) { return item != null && item.Dts != null; }
        /// <summary>
        /// The snapshot is taken without a dialog because false is passed explicitly. It includes
        /// the default background.
        /// </summary>
        private void SaveMyDtRevert()
        {
            if (!RegistMyDesktop(ref oSave.MyDesktop.Revert, true, false)) return;
            oSave.MyDesktop.Revert.Date = DateTime.Now.ToBinary();
            SetToolStripItem(tsmiMyDtRevert);
        }

        /// <summary>
        /// The Tag holds the desktop's index within the bank, and the refresh runs only when the
        /// delete reports a change.
        /// </summary>
        private void MyDtDeleteDropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            if (MyDtDeleteDesktop((int)e.ClickedItem.Tag))
            {
                if (oSave.DtStgsMode)
                {
                    UpdateDesktopPanel();
                    SetTaskbarText();
                    if ((Program.oSave.IconNum & EIconNum.App) != 0) Program.SetAppIcon();    // Note. MyDesktop では selected だけが対象
                }
                SetMenuMyDesktop();      // 後始末
            }
        }
    }
}
